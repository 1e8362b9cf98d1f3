/*
 * Models a com4 SurrogateServer manifest element. The constructor parses an XmlNode into validated
 * attribute properties and three child lists, CreateNode writes the same data back out as an
 * element, and DeepClone copies it. Each string property setter silently ignores values its
 * validator rejects, so ReadInXmlNodeData detects a rejection by comparing what was stored with
 * the raw attribute, then sets IsBadEntry and logs. Child elements are parsed by their own classes
 * and kept only if they are not bad themselves and the three lists together hold fewer than 10000
 * entries. The two Clsid queries delegate to the children, depending on whether a custom or system
 * surrogate is set.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class SurrogateServer
    {
        /// <summary>
        /// Set while parsing when an attribute, child or requirement check fails. This class drops
        /// any child whose own flag is set. Clear resets it, and DeepClone does not carry it over.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Text of the XML comments found among the children. CreateNode writes them after all
        /// child elements, not in their original position.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _CustomSurrogateExecutable;
        /// <summary>
        /// Accepts null or a value that passes the executable validator. Any other value leaves the
        /// previous value in place and raises no error.
        /// </summary>
        public string CustomSurrogateExecutable { get => _CustomSurrogateExecutable; set { if (value == null || GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value)) { _CustomSurrogateExecutable = value; } } }
        private string _DisplayName;
        /// <summary>
        /// Trims the input and turns an all-blank string into null before validating. So "  My
        /// Server " is stored as "My Server", and "   " clears the property. Because the stored
        /// value then differs from the raw attribute, ReadInXmlNodeData marks such a padded
        /// attribute as bad even though a value was kept.
        /// </summary>
        public string DisplayName
        {
            get => _DisplayName;

            set
            {
                string formattedValue = value;
                if (formattedValue != null)
                {
                    formattedValue = formattedValue.Trim();
                    if (formattedValue.Length == 0)
                    {
                        formattedValue = null;
                    }
                }
                if (formattedValue == null || GeneralTypes.Statics.Validate_DisplayName_String(formattedValue))
                {
                    _DisplayName = formattedValue;
                }
            }
        }
        private string _LaunchAndActivationPermission;
        /// <summary>
        /// As with the other validated properties, an invalid assignment is a silent no-op rather
        /// than an exception.
        /// </summary>
        public string LaunchAndActivationPermission { get => _LaunchAndActivationPermission; set { if (value == null || GeneralTypes.Statics.Validate_PermissionsCom_String(value)) { _LaunchAndActivationPermission = value; } } }
        private string _AppId;
        public string AppId { get => _AppId; set { if (value == null || GeneralTypes.Statics.Validate_GUID_String(value)) { _AppId = value; } } }
        private string _SystemSurrogate;
        public string SystemSurrogate { get => _SystemSurrogate; set { if (value == null || GeneralTypes.Statics.Validate_SystemSurrogateCom_String(value)) { _SystemSurrogate = value; } } }
        /// <summary>
        /// During parsing, the three child lists share one combined cap of 10000 entries.
        /// </summary>
        public List<SurrogateClass> ClassList { get; set; } = new List<SurrogateClass>();
        public List<SurrogateServerInProcessServerClassReference> InProcessServerClassReferenceList { get; set; } = new List<SurrogateServerInProcessServerClassReference>();
        public List<SurrogateServerClassReference> ClassReferenceList { get; set; } = new List<SurrogateServerClassReference>();

        /// <summary>
        /// Passing null gives an empty instance, which DeepClone relies on. A non-null node is
        /// parsed at once, so check IsBadEntry after construction.
        /// </summary>
        public SurrogateServer(XmlNode node)
        {
            Clear();
            if(node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// The setters always accept null, so every property ends up null. The child lists are
        /// replaced with new instances, while XmlCommentList is emptied in place.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            CustomSurrogateExecutable = null;
            DisplayName = null;
            LaunchAndActivationPermission = null;
            AppId = null;
            SystemSurrogate = null;
            ClassList = new List<SurrogateClass>();
            InProcessServerClassReferenceList = new List<SurrogateServerInProcessServerClassReference>();
            ClassReferenceList = new List<SurrogateServerClassReference>();
        }

        /// <summary>
        /// Builds a fresh empty instance and reassigns each set property through its validating
        /// setter, then deep-clones every child in order. XmlCommentList and IsBadEntry are not
        /// copied, so the clone writes no comments and starts unflagged.
        /// </summary>
        public SurrogateServer DeepClone()
        {
            SurrogateServer surrogateServer = new SurrogateServer(null);

            if (_CustomSurrogateExecutable != null)
            {
                surrogateServer.CustomSurrogateExecutable = (string)_CustomSurrogateExecutable.Clone();
            }
            if (_DisplayName != null)
            {
                surrogateServer.DisplayName = (string)_DisplayName.Clone();
            }
            if (_LaunchAndActivationPermission != null)
            {
                surrogateServer.LaunchAndActivationPermission = (string)_LaunchAndActivationPermission.Clone();
            }
            if (_AppId != null)
            {
                surrogateServer.AppId = (string)_AppId.Clone();
            }
            if (_SystemSurrogate != null)
            {
                surrogateServer.SystemSurrogate = (string)_SystemSurrogate.Clone();
            }
            foreach (SurrogateClass item in ClassList)
            {
                surrogateServer.ClassList.Add(item.DeepClone());
            }
            foreach (SurrogateServerInProcessServerClassReference item in InProcessServerClassReferenceList)
            {
                surrogateServer.InProcessServerClassReferenceList.Add(item.DeepClone());
            }
            foreach (SurrogateServerClassReference item in ClassReferenceList)
            {
                surrogateServer.ClassReferenceList.Add(item.DeepClone());
            }

            return surrogateServer;
        }

        /// <summary>
        /// Searches the children only when neither CustomSurrogateExecutable nor SystemSurrogate is
        /// set; if either is set, the result is false without looking. It returns on the first
        /// child that reports the clsid, checking classes, then in-process references, then class
        /// references.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if(CustomSurrogateExecutable == null && SystemSurrogate == null)
            {
                foreach (SurrogateClass item in ClassList)
                {
                    if(item.HasClsidReference(clsid) == true)
                    {
                        return true;
                    }
                }
                foreach (SurrogateServerInProcessServerClassReference item in InProcessServerClassReferenceList)
                {
                    if (item.HasClsidReference(clsid) == true)
                    {
                        return true;
                    }
                }
                foreach (SurrogateServerClassReference item in ClassReferenceList)
                {
                    if (item.HasClsidReference(clsid) == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The mirror of HasClsidReference: children are consulted only when a custom or system
        /// surrogate is set. Each child type applies its own rule; for example, a class reference
        /// counts only when it also has a Path, and an in-process reference never counts.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (CustomSurrogateExecutable != null || SystemSurrogate != null)
            {
                foreach (SurrogateClass item in ClassList)
                {
                    if (item.HasClsidDefinition(clsid) == true)
                    {
                        return true;
                    }
                }
                foreach (SurrogateServerInProcessServerClassReference item in InProcessServerClassReferenceList)
                {
                    if (item.HasClsidDefinition(clsid) == true)
                    {
                        return true;
                    }
                }
                foreach (SurrogateServerClassReference item in ClassReferenceList)
                {
                    if (item.HasClsidDefinition(clsid) == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the com4 namespace by its URI and, if it is absent, registers it under the
            // prefix com4. The element therefore always gets a prefix, even when nothing declared
            // the namespace before.
            NameSpace ns_Com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if(ns_Com4 == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns_Com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node;

            node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns_Com4.Key, "SurrogateServer", ns_Com4.Value);

            // Attributes are written only when non-null, in a fixed order that does not depend on
            // the order they were read in.
            if (CustomSurrogateExecutable != null)
            {
                XmlAttribute attr_CustomSurrogateExecutable = WriteManifestDoc.CreateAttribute("CustomSurrogateExecutable");
                attr_CustomSurrogateExecutable.Value = CustomSurrogateExecutable;
                node.Attributes.Append(attr_CustomSurrogateExecutable);
            }
            if (DisplayName != null)
            {
                XmlAttribute attr_DisplayName = WriteManifestDoc.CreateAttribute("DisplayName");
                attr_DisplayName.Value = DisplayName;
                node.Attributes.Append(attr_DisplayName);
            }
            if (LaunchAndActivationPermission != null)
            {
                XmlAttribute attr_LaunchAndActivationPermission = WriteManifestDoc.CreateAttribute("LaunchAndActivationPermission");
                attr_LaunchAndActivationPermission.Value = LaunchAndActivationPermission;
                node.Attributes.Append(attr_LaunchAndActivationPermission);
            }
            if (AppId != null)
            {
                XmlAttribute attr_AppId = WriteManifestDoc.CreateAttribute("AppId");
                attr_AppId.Value = AppId;
                node.Attributes.Append(attr_AppId);
            }
            if (SystemSurrogate != null)
            {
                XmlAttribute attr_SystemSurrogate = WriteManifestDoc.CreateAttribute("SystemSurrogate");
                attr_SystemSurrogate.Value = SystemSurrogate;
                node.Attributes.Append(attr_SystemSurrogate);
            }

            // Children are written grouped by kind, classes first. A document that interleaved the
            // kinds therefore comes back reordered.
            foreach (SurrogateClass item in ClassList)
            {
                XmlNode NodeSub = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class");
                node.AppendChild(NodeSub);
            }
            foreach (SurrogateServerInProcessServerClassReference item in InProcessServerClassReferenceList)
            {
                XmlNode NodeSub = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "InProcessServerClassReference");
                node.AppendChild(NodeSub);
            }
            foreach (SurrogateServerClassReference item in ClassReferenceList)
            {
                XmlNode NodeSub = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassReference");
                node.AppendChild(NodeSub);
            }

            // Comments are appended last, after every child element.
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment NodeSub = WriteManifestDoc.CreateComment(item);
                    node.AppendChild(NodeSub);
                }
            }
            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute gets its own try, so one failure logs and flags the entry but does
            // not stop the remaining attributes from being read.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "CustomSurrogateExecutable":
                            // Assign first, then compare. The setter ignores invalid values, so an
                            // inequality means the value was rejected or, for DisplayName,
                            // trimmed.
                            CustomSurrogateExecutable = attribute.Value;
                            if (attribute.Value.Equals(CustomSurrogateExecutable) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "DisplayName":
                            DisplayName = attribute.Value;
                            if (attribute.Value.Equals(DisplayName) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "LaunchAndActivationPermission":
                            LaunchAndActivationPermission = attribute.Value;
                            if (attribute.Value.Equals(LaunchAndActivationPermission) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "AppId":
                            AppId = attribute.Value;
                            if (attribute.Value.Equals(AppId) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "SystemSurrogate":
                            SystemSurrogate = attribute.Value;
                            if (attribute.Value.Equals(SystemSurrogate) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        // Any attribute not listed here is treated as an error, unlike unknown
                        // child elements below.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case "#comment":
                            // Comment text is stored after passing through
                            // StaticClass.FormatComment, and CreateNode later writes it out.
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        case "Class":
                            // The child parses itself in its constructor. A bad child is dropped,
                            // its inner XML is logged, and this server is marked bad too.
                            SurrogateClass class0 = new SurrogateClass(subNode);
                            if (class0.IsBadEntry == false)
                            {
                                // Counts all three lists together. With 9999 entries already kept,
                                // the next child is added and the total reaches 10000; every later
                                // child of any kind is refused as too many.
                                if(ClassList.Count + InProcessServerClassReferenceList.Count + ClassReferenceList.Count < 10000)
                                {
                                    ClassList.Add(class0);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, "Too many entries");
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            break;

                        case "InProcessServerClassReference":
                            SurrogateServerInProcessServerClassReference SurrogateServerInProcessServerClassReference = new SurrogateServerInProcessServerClassReference(subNode);
                            if (SurrogateServerInProcessServerClassReference.IsBadEntry == false)
                            {
                                if (ClassList.Count + InProcessServerClassReferenceList.Count + ClassReferenceList.Count < 10000)
                                {
                                    InProcessServerClassReferenceList.Add(SurrogateServerInProcessServerClassReference);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, "Too many entries");
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            break;

                        case "ClassReference":
                            SurrogateServerClassReference SurrogateServerClassReference = new SurrogateServerClassReference(subNode);
                            if (SurrogateServerClassReference.IsBadEntry == false)
                            {
                                if (ClassList.Count + InProcessServerClassReferenceList.Count + ClassReferenceList.Count < 10000)
                                {
                                    ClassReferenceList.Add(SurrogateServerClassReference);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, "Too many entries");
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            break;

                        // Unknown child elements are only logged. They do not set IsBadEntry and
                        // are not kept for output.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Runs once, after all attributes and children have been read.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// There are no required attributes. The only rule checked is that the combined child count
        /// stays at or below 10000.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (ClassList.Count + InProcessServerClassReferenceList.Count + ClassReferenceList.Count > 10000)
            {
                return false;
            }
            return true;
        }
    }
}
