/*
 * Represents a DesktopApp entry of the rescap3 migration element, with two optional strings, AumId
 * and ShortcutPath. DesktopAppMigration builds one per DesktopApp child through the constructor
 * and checks IsBadEntry to decide whether to keep it. It later asks each kept entry to write
 * itself under the name "DesktopApp". Reading validates each attribute through its setter, keeps
 * comment children and reports anything else. Writing reverses this, with attributes for non-null
 * values followed by the comments.
 */
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;

namespace RepackageMsix.IPackage.Rescap3
{
    public class DesktopApp
    {
        /// <summary>
        /// The parent reads this right after construction; a true value makes the parent drop this
        /// entry and mark itself bad.
        /// </summary>
        public bool IsBadEntry;
        private string _AumId;
        public string AumId
        {
            get
            {
                return _AumId;
            }
            set
            {
                // Null resets the field; any other value must pass Validate_NonEmpty_String, or
                // the assignment is silently ignored. ShortcutPath follows the same rule.
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
                    _AumId = value;
                }
            }
        }
        private string _ShortcutPath;
        public string ShortcutPath
        {
            get
            {
                return _ShortcutPath;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
                    _ShortcutPath = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public DesktopApp(XmlNode node)
        {
            // Clear runs first, so parsing starts from null values, an empty comment list and a
            // false IsBadEntry.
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
            AumId = null;
            ShortcutPath = null;
            return;
        }
        public DesktopApp DeepClone()
        {
            // Only the two strings are carried over; the clone's flag and comment list are the
            // ones Clear set.
            DesktopApp MyClone = new DesktopApp(null);
            if(_AumId != null)
            {
                MyClone.AumId = (string)_AumId.Clone();
            }
            if(_ShortcutPath != null)
            {
                MyClone.ShortcutPath = (string)_ShortcutPath.Clone();
            }
            return MyClone;
        }

        /// <summary>
        /// Both class-id queries return false for any input, so DesktopAppMigration's queries,
        /// which only ask these entries, also return false whatever its list holds.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            string PackageNs = DeclareNameSpace.uri
                ;
            // The uri is looked up and, on first use, registered with the rescap3 prefix, then
            // looked up again to get the entry whose prefix and uri the element uses.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(PackageNs);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, PackageNs);
                ns = NameSpaceDefinitions.FindByUrl(PackageNs);
            }
            XmlNode CreatedNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);

            if (AumId != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("AumId");
                attribute.Value = AumId;
                CreatedNode.Attributes.Append(attribute);
            }
            if (ShortcutPath != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("ShortcutPath");
                attribute.Value = ShortcutPath;
                CreatedNode.Attributes.Append(attribute);
            }

            // XmlCommentList has a public setter, so it is checked for null before its comments
            // are written as children.
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment CreatedComment = WriteManifestDoc.CreateComment(comment);
                    CreatedNode.AppendChild(CreatedComment);
                }
            }
            return CreatedNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute is read inside its own try block, so an exception is logged and the
            // loop moves on.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "AumId":
                            {
                                // If the setter rejects the value, AumId stays null from Clear,
                                // the comparison with the attribute text fails, and the value is
                                // logged as bad rather than stored.
                                AumId = attribute.Value;
                                if (!attribute.Value.Equals(AumId))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        case "ShortcutPath":
                            {
                                ShortcutPath = attribute.Value;
                                if (!attribute.Value.Equals(ShortcutPath))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        // Any attribute other than AumId and ShortcutPath is unknown and marks the
                        // entry bad, which makes the parent discard it.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            }
                            break;
                    }
                }

                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            }
                            break;
                        // Any child that is not a comment is reported and marks the entry bad.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            }
                            break;
                    }
                }
                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            // VerifyRequirements always returns true, so this report is never raised for
            // DesktopApp.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Neither attribute is required.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
