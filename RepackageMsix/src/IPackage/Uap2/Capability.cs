/*
 * Holds one uap2 Capability manifest entry: the constructor reads its Name attribute and XML
 * comments from a node, and CreateNode writes the same element into a new manifest document.
 * Problems found while reading are logged through the RepackageMsix event-log helpers and set
 * IsBadEntry, and reading carries on. Name passes through a validating setter that silently keeps
 * the old value on rejection, so the reader compares the stored value with the source text to
 * notice a rejection.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Windows.Input;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap2
{
    // This is stored in the Design View on the Capabilities pane.
    // Specifically in the Application Capabilities "It's required for LockApp apps or file type associations that require ..."
    // Description: Some features, like alternate app lifecycles (LockApp) or file type associations, will not work without extra consent from the user. Declare the extended consent for these features here.

    public class Capability
    {
        public bool IsBadEntry = false;
        private string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            // Null is always stored. Any other value is stored only when
            // Validate_Capability_Uap2_String returns true; otherwise the previous value silently
            // stays, so callers must read Name back to learn whether the assignment took.
            set
            {
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_Capability_Uap2_String(value))
                {
                    _Name = value;
                }
            }
        }
        
        /// <summary>
        /// This is a #comment that was found in the xml. This will be written to a file
        /// </summary>
        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// A null node yields an empty entry, which DeepClone relies on. A real node is read at
        /// once and may leave IsBadEntry set.
        /// </summary>
        public Capability(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Name = null;
        }

        /// <summary>
        /// Only Name is copied, so the copy starts with no comments and IsBadEntry false.
        /// </summary>
        public Capability DeepClone()
        {
            Capability c = new Capability(null);

            if (_Name != null)
            {
                c.Name = (string)_Name.Clone();
            }

            return c;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // If no entry has the uap2 URI yet, one is added under the prefix uap2 and looked up
            // again. ns.Key becomes the element prefix and ns.Value its namespace URI.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap2", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode capability = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Capability", ns.Value);

            // A null or empty Name writes no Name attribute, but the element is still returned.
            if (Name != null && Name.Length > 0)
            {
                XmlAttribute newXA = WriteManifestDoc.CreateAttribute("Name");
                newXA.Value = Name;
                capability.Attributes.Append(newXA);
            }

            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    var newXC = WriteManifestDoc.CreateComment(item);
                    capability.AppendChild(newXC);
                }
            }

            return capability;
        }

        private void ReadInXmlNodeData(XmlNode capability)
        {
            foreach (XmlAttribute attribute in capability.Attributes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        // This is found in the Capabilities GUI tab under "Application Capabilities"
                        case "Name":
                            {
                                // The assignment goes through the validating setter, so the
                                // comparison after it detects a rejected value. For example, if
                                // the validator refuses "abc", Name keeps its prior value (null
                                // after Clear), "abc".Equals(null) is false, and the entry is
                                // flagged and logged.
                                Name = attribute.Value;
                                if (attribute.Value.Equals(Name) == false)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(capability.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, capability.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one attribute is logged and the loop moves on, so later
                    // attributes are still read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, capability.Name);
                    continue;
                }
            }

            // Only XML comments are accepted as children, and they are kept through FormatComment
            // so CreateNode can write them back. Any other child node flags the entry.
            foreach (XmlNode node in capability.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(node.Name))
                    {
                        // This is a comment inside of the xml document.
                        // This will be written to a file.
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(node.InnerText));
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(capability.Name, node.Name);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, capability.Name);
                    continue;
                }
            }


            // A missing Name attribute, or one the setter rejected, leaves Name null after Clear,
            // so the entry is flagged here as well.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;

                RepackageMsix.DumpManifestEventToEventLog_Requirements(capability.Name, "Missing Requirements.", capability.InnerText);
            }

        }



        private bool VerifyRequirements()
        {
            if (Name == null) { return false; }

            return true;
        }
    }
}
