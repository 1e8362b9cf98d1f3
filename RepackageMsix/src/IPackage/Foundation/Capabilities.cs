/*
 * Holds the contents of a manifest Capabilities element in separate lists: one per capability
 * namespace, plus lists for custom capabilities, device capabilities and XML comments. The
 * constructor clears the lists and, when given a node, sorts each child into the matching list by
 * its name and prefix. Anything it cannot place sets IsBadEntry and is logged as an event.
 * CreateNode later writes the lists back out as a new Capabilities element in a fixed order.
 * Between reading and writing, callers can use the Find and Add pairs to check for named
 * capabilities and insert them.
 */
namespace RepackageMsix.IPackage.Foundation
{
    using IPackage = global::RepackageMsix.IPackage;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    public class Capabilities
    {
        /// <summary>
        /// Parsing sets this to true whenever any attribute, child or nested capability fails, and
        /// nothing in the reading code sets it back. One failure therefore marks the whole element.
        /// Only Clear resets it to false.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Holds comment texts found among the children, already passed through FormatComment.
        /// CreateNode writes them after every capability element, so their original position among
        /// the capabilities is not kept on output.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Unprefixed Capability children go here. Each prefixed namespace has its own list below,
        /// chosen in ReadInXmlNodeData by comparing the lowercased prefix with that namespace's
        /// declared prefix.
        /// </summary>
        public List<Capability> Capability_Foundation_List { get; set; } = new List<Capability>();
        public List<IPackage.Iot.Capability> Capability_Iot_List { get; set; } = new List<IPackage.Iot.Capability>();
        public List<IPackage.Mobile.Capability> Capability_Mobile_List { get; set; } = new List<IPackage.Mobile.Capability>();
        public List<IPackage.Uap.Capability> Capability_Uap_List { get; set; } = new List<IPackage.Uap.Capability>();
        public List<IPackage.Uap2.Capability> Capability_Uap2_List { get; set; } = new List<IPackage.Uap2.Capability>();
        public List<IPackage.Uap3.Capability> Capability_Uap3_List { get; set; } = new List<IPackage.Uap3.Capability>();
        public List<IPackage.Uap4.Capability> Capability_Uap4_List { get; set; } = new List<IPackage.Uap4.Capability>();
        public List<IPackage.Uap6.Capability> Capability_Uap6_List { get; set; } = new List<IPackage.Uap6.Capability>();
        public List<IPackage.Uap7.Capability> Capability_Uap7_List { get; set; } = new List<IPackage.Uap7.Capability>();
        public List<IPackage.Uap11.Capability> Capability_Uap11_List { get; set; } = new List<IPackage.Uap11.Capability>();
        public List<IPackage.Rescap.Capability> Capability_Rescap_List { get; set; } = new List<IPackage.Rescap.Capability>();
        public List<IPackage.Wincap.Capability> Capability_Wincap_List { get; set; } = new List<IPackage.Wincap.Capability>();
        /// <summary>
        /// Filled from CustomCapability children whose prefix matches the Uap4 declared prefix, and
        /// by the classicAppCompat adders.
        /// </summary>
        public List<IPackage.Uap4.CustomCapability> CustomCapability_Uap4_List { get; set; } = new List<IPackage.Uap4.CustomCapability>();
        /// <summary>
        /// DeviceCapability children are stored here with or without a prefix, because the switch
        /// matches them on the trimmed name alone.
        /// </summary>
        public List<DeviceCapability> DeviceCapability_List { get; set; } = new List<DeviceCapability>();

        /// <summary>
        /// Clear runs first, so both a fresh object and a parsed one start from the same empty,
        /// not-bad state. A null node skips parsing and leaves an empty object, which the Add
        /// methods and CreateNode can still fill and write.
        /// </summary>
        public Capabilities(XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Empties each list in place rather than replacing it, so any reference a caller holds to
        /// a list also sees it empty, and resets IsBadEntry. ReadInXmlNodeData is private and only
        /// the constructor calls it, so reading a node again needs a new object.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            Capability_Foundation_List.Clear();
            Capability_Iot_List.Clear();
            Capability_Mobile_List.Clear();
            Capability_Uap_List.Clear();
            Capability_Uap2_List.Clear();
            Capability_Uap3_List.Clear();
            Capability_Uap4_List.Clear();
            Capability_Uap6_List.Clear();
            Capability_Uap7_List.Clear();
            Capability_Uap11_List.Clear();
            Capability_Rescap_List.Clear();
            Capability_Wincap_List.Clear();
            CustomCapability_Uap4_List.Clear();
            DeviceCapability_List.Clear();
        }

        /// <summary>
        /// Builds a new Capabilities element owned by WriteManifestDoc without attaching it; the
        /// caller appends the returned node. The element itself is created with no namespace URI.
        /// NameSpaceDefinitions is only passed through to each child's own CreateNode.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Capabilities
            System.Xml.XmlNode NewNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Capabilities", null);

            // Children are appended in this fixed order: Foundation, Iot, Mobile, Uap, Uap2, Uap3,
            // Uap4, Uap6, Uap7, Uap11, Rescap, Wincap, Uap4 custom, device, then comments. For
            // example, if a Rescap allowElevation is added before an internetClient,
            // allowElevation is still written after it. Insertion order only matters within one
            // list.
            if (Capability_Foundation_List != null)
            {
                foreach (Capability item in Capability_Foundation_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            // Each list is a settable property, so a caller may have replaced it with null. These
            // checks skip such a list instead of throwing, and the remaining lists are still
            // written.
            if (Capability_Iot_List != null)
            {
                foreach (IPackage.Iot.Capability item in Capability_Iot_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Mobile_List != null)
            {
                foreach (IPackage.Mobile.Capability item in Capability_Mobile_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Uap_List != null)
            {
                foreach (IPackage.Uap.Capability item in Capability_Uap_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Uap2_List != null)
            {
                foreach (IPackage.Uap2.Capability item in Capability_Uap2_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Uap3_List != null)
            {
                foreach (IPackage.Uap3.Capability item in Capability_Uap3_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Uap4_List != null)
            {
                foreach (IPackage.Uap4.Capability item in Capability_Uap4_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Uap6_List != null)
            {
                foreach (IPackage.Uap6.Capability item in Capability_Uap6_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Uap7_List != null)
            {
                foreach (IPackage.Uap7.Capability item in Capability_Uap7_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Uap11_List != null)
            {
                foreach (IPackage.Uap11.Capability item in Capability_Uap11_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Rescap_List != null)
            {
                foreach (IPackage.Rescap.Capability item in Capability_Rescap_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (Capability_Wincap_List != null)
            {
                foreach (IPackage.Wincap.Capability item in Capability_Wincap_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (CustomCapability_Uap4_List != null)
            {
                foreach (IPackage.Uap4.CustomCapability item in CustomCapability_Uap4_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            if (DeviceCapability_List != null)
            {
                foreach (DeviceCapability item in DeviceCapability_List)
                {
                    XmlNode newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NewNode.AppendChild(newNode);
                }
            }

            // Stored comment texts are recreated as XmlComment nodes owned by the same document
            // and placed after every capability element.
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    NewNode.AppendChild(comment);
                }
            }

            return NewNode;
        }

        /// <summary>
        /// Uses string.Equals, which is ordinal and case-sensitive, so an entry named
        /// InternetClient would not match. Only the Foundation list is searched, so the same name
        /// stored under a prefix is not found.
        /// </summary>
        public bool FindCapability_InternetClient()
        {
            foreach (Capability item in Capability_Foundation_List)
            {
                if (item.Name.Equals("internetClient"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends without checking for an existing entry, so two calls write two internetClient
        /// elements; callers pair it with FindCapability_InternetClient. The fixed name still
        /// passes through the Capability Name setter and its Validate_Capability_Foundation_String
        /// check, and Name stays null if that check rejects it.
        /// </summary>
        public void AddCapability_InternetClient()
        {
            Capability newCapability = new Capability(null);
            newCapability.Name = "internetClient";

            Capability_Foundation_List.Add(newCapability);
        }

        /// <summary>
        /// Searches only the Foundation list, with an exact ordinal match on internetClientServer.
        /// An entry named internetClient does not satisfy this check, nor the reverse.
        /// </summary>
        public bool FindCapability_InternetClientServer()
        {
            foreach (Capability item in Capability_Foundation_List)
            {
                if (item.Name.Equals("internetClientServer"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends with no duplicate check, like the internetClient adder; call
        /// FindCapability_InternetClientServer first to keep a single entry.
        /// </summary>
        public void AddCapability_InternetClientServer()
        {
            Capability newCapability = new Capability(null);
            newCapability.Name = "internetClientServer";

            Capability_Foundation_List.Add(newCapability);
        }

        /// <summary>
        /// Exact, case-sensitive search of the Foundation list only.
        /// </summary>
        public bool FindCapability_PrivateNetworkClientServer()
        {
            foreach (Capability item in Capability_Foundation_List)
            {
                if (item.Name.Equals("privateNetworkClientServer"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends unconditionally, so repeated calls add repeated privateNetworkClientServer
        /// entries to the written manifest.
        /// </summary>
        public void AddCapability_PrivateNetworkClientServer()
        {
            Capability newCapability = new Capability(null);
            newCapability.Name = "privateNetworkClientServer";

            Capability_Foundation_List.Add(newCapability);
        }

        /// <summary>
        /// Looks only in the Rescap list. An allowElevation entry held in any other list is not
        /// counted.
        /// </summary>
        public bool FindCapability_AllowElevation()
        {
            foreach (IPackage.Rescap.Capability item in Capability_Rescap_List)
            {
                if (item.Name.Equals("allowElevation"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends unconditionally, unlike the uiAccess and uiAutomation adders, which test first.
        /// Callers that need one entry check FindCapability_AllowElevation before calling.
        /// </summary>
        public void AddCapability_AllowElevation()
        {
            IPackage.Rescap.Capability newCapability = new IPackage.Rescap.Capability(null);
            newCapability.Name = "allowElevation";

            Capability_Rescap_List.Add(newCapability);
        }

        /// <summary>
        /// Exact ordinal match on uiAccess in the Rescap list; used by AddCapability_uiAccess as
        /// its guard.
        /// </summary>
        public bool FindCapability_uiAccess()
        {
            foreach (IPackage.Rescap.Capability item in Capability_Rescap_List)
            {
                if (item.Name.Equals("uiAccess"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Guarded by its Find method, so repeated calls leave one uiAccess entry. An entry of the
        /// same exact name read from the manifest also prevents the add.
        /// </summary>
        public void AddCapability_uiAccess()
        {
            if (FindCapability_uiAccess() == false)
            {
                IPackage.Rescap.Capability newCapability = new IPackage.Rescap.Capability(null);
                newCapability.Name = "uiAccess";

                Capability_Rescap_List.Add(newCapability);
            }
        }

        /// <summary>
        /// Exact ordinal match on uiAutomation in the Rescap list; used by
        /// AddCapability_uiAutomation as its guard.
        /// </summary>
        public bool FindCapability_uiAutomation()
        {
            foreach (IPackage.Rescap.Capability item in Capability_Rescap_List)
            {
                if (item.Name.Equals("uiAutomation"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds only when FindCapability_uiAutomation reports no match, so calling it after parsing
        /// a manifest that already declares uiAutomation changes nothing.
        /// </summary>
        public void AddCapability_uiAutomation()
        {
            if (FindCapability_uiAutomation() == false)
            {
                IPackage.Rescap.Capability newCapability = new IPackage.Rescap.Capability(null);
                newCapability.Name = "uiAutomation";

                Capability_Rescap_List.Add(newCapability);
            }
        }

        /// <summary>
        /// Exact ordinal match in the Rescap list on the full string
        /// packageWriteRedirectionCompatibilityShim.
        /// </summary>
        public bool FindCapability_packageWriteRedirectionCompatibilityShim()
        {
            foreach (IPackage.Rescap.Capability item in Capability_Rescap_List)
            {
                if (item.Name.Equals("packageWriteRedirectionCompatibilityShim"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends without a duplicate check; pair with
        /// FindCapability_packageWriteRedirectionCompatibilityShim to avoid a second entry.
        /// </summary>
        public void AddCapability_packageWriteRedirectionCompatibilityShim()
        {
            IPackage.Rescap.Capability newCapability = new IPackage.Rescap.Capability(null);
            newCapability.Name = "packageWriteRedirectionCompatibilityShim";

            Capability_Rescap_List.Add(newCapability);
        }

        /// <summary>
        /// The string searched is unvirtualizedResources, without the package prefix that appears
        /// in the method name.
        /// </summary>
        public bool FindCapability_packageUnvirtualizedResources()
        {
            foreach (IPackage.Rescap.Capability item in Capability_Rescap_List)
            {
                if (item.Name.Equals("unvirtualizedResources"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the name unvirtualizedResources, the same string its Find method looks for. It
        /// appends without a duplicate check.
        /// </summary>
        public void AddCapability_packageUnvirtualizedResources()
        {
            IPackage.Rescap.Capability newCapability = new IPackage.Rescap.Capability(null);
            newCapability.Name = "unvirtualizedResources";

            Capability_Rescap_List.Add(newCapability);
        }

        /// <summary>
        /// Matches the whole custom capability string, including the part after the underscore,
        /// against the Uap4 custom list only. The ordinal comparison means any difference in case
        /// or suffix fails the match.
        /// </summary>
        public bool FindCapability_classicAppCompat()
        {
            foreach (IPackage.Uap4.CustomCapability item in CustomCapability_Uap4_List)
            {
                if (item.Name.Equals("Microsoft.classicAppCompat_8wekyb3d8bbwe"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends to the Uap4 custom list, which CreateNode writes after the Wincap capabilities.
        /// There is no duplicate check.
        /// </summary>
        public void AddCapability_classicAppCompat()
        {
            IPackage.Uap4.CustomCapability newCustomCapability = new IPackage.Uap4.CustomCapability(null);
            newCustomCapability.Name = "Microsoft.classicAppCompat_8wekyb3d8bbwe";

            CustomCapability_Uap4_List.Add(newCustomCapability);
        }

        /// <summary>
        /// Same exact match as the classicAppCompat finder, against the Elevated string. Neither
        /// finder matches the other's entry, because the strings differ.
        /// </summary>
        public bool FindCapability_classicAppCompatElevated()
        {
            foreach (IPackage.Uap4.CustomCapability item in CustomCapability_Uap4_List)
            {
                if (item.Name.Equals("Microsoft.classicAppCompatElevated_8wekyb3d8bbwe"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends without checking; calling it alongside AddCapability_classicAppCompat yields two
        /// separate custom entries.
        /// </summary>
        public void AddCapability_classicAppCompatElevated()
        {
            IPackage.Uap4.CustomCapability newCustomCapability = new IPackage.Uap4.CustomCapability(null);
            newCustomCapability.Name = "Microsoft.classicAppCompatElevated_8wekyb3d8bbwe";

            CustomCapability_Uap4_List.Add(newCustomCapability);
        }


        /// <summary>
        /// Only the constructor calls this, after Clear. It never throws to the caller: each
        /// attribute and each child is handled in its own try block. An exception is therefore
        /// logged, marks the entry bad, and the loop continues with the next item.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element accepts no attributes. Every attribute present is reported as unknown
            // and marks the entry bad, whatever its name.
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string value = attrib.Name;

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // Cases are matched on the name after Trim_NS, and the case labels carry no
                    // prefix. The Capability and CustomCapability branches go back to the full
                    // childNode.Name to read the prefix. Comment nodes arrive under the name
                    // #comment.
                    string item = IPackage.GeneralTypes.Statics.Trim_NS(childNode.Name);
                    switch (item)
                    {
                        case "#comment":
                            // Comments are formatted once here and stored as text; CreateNode
                            // turns them back into comment nodes.
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        case "Capability":
                            // A name without a colon is an unprefixed Foundation capability,
                            // handled in the else branch. A prefixed name must split into exactly
                            // two parts. For example, rescap:Capability gives rescap and
                            // Capability, while a:b:Capability gives three parts and is logged as
                            // a bad value.
                            if (childNode.Name.Contains(':'))
                            {
                                string[] stringSplit = childNode.Name.Split(':');
                                if (stringSplit.Count() == 2)
                                {
                                    string prefix_Mobile = IPackage.Mobile.DeclareNameSpace.prefix;
                                    string prefix_Iot = IPackage.Iot.DeclareNameSpace.prefix;
                                    string prefix_Uap = IPackage.Uap.DeclareNameSpace.prefix;
                                    string prefix_Uap2 = IPackage.Uap2.DeclareNameSpace.prefix;
                                    string prefix_Uap3 = IPackage.Uap3.DeclareNameSpace.prefix;
                                    string prefix_Uap4 = IPackage.Uap4.DeclareNameSpace.prefix;
                                    string prefix_Uap6 = IPackage.Uap6.DeclareNameSpace.prefix;
                                    string prefix_Uap7 = IPackage.Uap7.DeclareNameSpace.prefix;
                                    string prefix_Uap11 = IPackage.Uap11.DeclareNameSpace.prefix;
                                    string prefix_Rescap = IPackage.Rescap.DeclareNameSpace.prefix;
                                    string prefix_Wincap = IPackage.Wincap.DeclareNameSpace.prefix;

                                    // The prefix is lowercased before comparing. RESCAP:Capability
                                    // therefore reaches the same branch as rescap:Capability, as
                                    // long as the declared prefix strings are lowercase. Branches
                                    // are tried in order, and the first match wins.
                                    if (stringSplit[0].ToLower().Equals(prefix_Mobile))
                                    {
                                        // Each typed Capability parses its child node in its own
                                        // constructor. A result flagged bad is logged with the
                                        // parent name, child name and inner XML, then dropped.
                                        // Only good entries reach the lists that CreateNode
                                        // writes.
                                        IPackage.Mobile.Capability new_Node = new IPackage.Mobile.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Mobile_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Iot))
                                    {
                                        IPackage.Iot.Capability new_Node = new IPackage.Iot.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Iot_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Uap))
                                    {
                                        IPackage.Uap.Capability new_Node = new IPackage.Uap.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Uap_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Uap2))
                                    {
                                        IPackage.Uap2.Capability new_Node = new IPackage.Uap2.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Uap2_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Uap3))
                                    {
                                        IPackage.Uap3.Capability new_Node = new IPackage.Uap3.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Uap3_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Uap4))
                                    {
                                        IPackage.Uap4.Capability new_Node = new IPackage.Uap4.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Uap4_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Uap6))
                                    {
                                        IPackage.Uap6.Capability new_Node = new IPackage.Uap6.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Uap6_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Uap7))
                                    {
                                        IPackage.Uap7.Capability new_Node = new IPackage.Uap7.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Uap7_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Uap11))
                                    {
                                        IPackage.Uap11.Capability new_Node = new IPackage.Uap11.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Uap11_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Rescap))
                                    {
                                        IPackage.Rescap.Capability new_Node = new IPackage.Rescap.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Rescap_List.Add(new_Node);
                                        }
                                    }
                                    else if (stringSplit[0].ToLower().Equals(prefix_Wincap))
                                    {
                                        IPackage.Wincap.Capability new_Node = new IPackage.Wincap.Capability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            Capability_Wincap_List.Add(new_Node);
                                        }
                                    }
                                    else
                                    {
                                        // This is an error condition.
                                        IsBadEntry = true;
                                        // A two-part name whose prefix matches none of the
                                        // declared prefixes above is logged as a bad value and not
                                        // stored.
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                    }
                                }
                                else
                                {
                                    // This is an error condition.
                                    IsBadEntry = true;
                                    // Reached when the name has more than one colon, so the prefix
                                    // cannot be taken from a single split.
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                            }
                            else
                            {
                                // The name goes through the Foundation Capability validation. A
                                // name the validator rejects comes back with IsBadEntry set and is
                                // logged rather than added.
                                Capability new_Node = new Capability(childNode);
                                if (new_Node.IsBadEntry)
                                {
                                    // This is an error condition.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else
                                {
                                    Capability_Foundation_List.Add(new_Node);
                                }
                            }
                            break;

                        case "CustomCapability":
                            // A CustomCapability is read into CustomCapability_Uap4_List only when
                            // its name splits into two parts and the lowercased prefix equals the
                            // Uap4 declared prefix.
                            if (childNode.Name.Contains(':'))
                            {
                                string[] stringSplit = childNode.Name.Split(':');
                                if (stringSplit.Count() == 2)
                                {
                                    string prefix_Uap4 = IPackage.Uap4.DeclareNameSpace.prefix;
                                    if (stringSplit[0].ToLower().Equals(prefix_Uap4))
                                    {
                                        IPackage.Uap4.CustomCapability new_Node = new IPackage.Uap4.CustomCapability(childNode);
                                        if (new_Node.IsBadEntry)
                                        {
                                            // This is an error condition.
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                        }
                                        else
                                        {
                                            CustomCapability_Uap4_List.Add(new_Node);
                                        }
                                    }
                                }
                            }
                            break;

                        case "DeviceCapability":
                            // Accepted on the trimmed name alone, so a DeviceCapability is parsed
                            // whether or not it carries a prefix.
                            DeviceCapability new_DeviceCapability = new DeviceCapability(childNode);
                            if (new_DeviceCapability.IsBadEntry)
                            {
                                // This is an error condition.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                            else
                            {
                                DeviceCapability_List.Add(new_DeviceCapability);
                            }
                            break;

                        // Any other element is logged as unknown and skipped, including one whose
                        // trimmed name is not among the cases, while IsBadEntry is set for the
                        // whole Capabilities element.
                        default:
                            // This is an error condition.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (VerifyRequirements() == false)
            {
                // This is an error condition.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
