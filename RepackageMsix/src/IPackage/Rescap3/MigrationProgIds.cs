/*
 * Reads and writes the rescap3 MigrationProgIds element, whose content is a list of
 * MigrationProgId child elements, each holding one ProgId as text. Parsing accepts no attributes
 * at all and keeps comments. It adds each child's text that passes Validate_ProgId_String, up to
 * 10000 entries. CreateNode writes each stored string back as the text of a MigrationProgId
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Rescap3
{
    public class MigrationProgIds
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Entries keep document order, and duplicates are not filtered out.
        /// </summary>
        public List<string> MigrationProgIdList { get; set; } = new List<string>();


        public MigrationProgIds(XmlNode node)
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
            MigrationProgIdList.Clear();
            return;
        }


        public MigrationProgIds DeepClone()
        {
            // The new list gets the same strings; the clone's comment list and flag are the ones
            // Clear set.
            MigrationProgIds MyClone = new MigrationProgIds(null);
            foreach (string fileEntry in MigrationProgIdList)
            {
                MyClone.MigrationProgIdList.Add((string)fileEntry.Clone());
            }
            return MyClone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element gets no attributes; its content is only the MigrationProgId children
            // built below.
            XmlNode CreatedNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "MigrationProgIds", ns.Value);
            foreach (string item in MigrationProgIdList)
            {
                // The child is made in the same namespace and with the same prefix as its
                // parent.
                XmlNode itemNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "MigrationProgId", ns.Value);
                // Setting InnerText stores the string as a text node, so markup characters in it
                // are escaped when written.
                itemNode.InnerText = item;
                CreatedNode.AppendChild(itemNode);
            }
            return CreatedNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // No attribute name is accepted: every attribute is logged as unknown and
                    // marks the entry bad, and the try block still catches exceptions raised while
                    // reading it.
                    attribute.Name.Trim_NS();
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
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

                        case "MigrationProgId":
                            {
                                // InnerText joins all text below the child, so a child with nested
                                // markup is checked as its combined text.
                                string Text = childNode.InnerText;
                                // A ProgId that fails validation is dropped and logged with a
                                // fixed message rather than its value.
                                if (!GeneralTypes.Statics.Validate_ProgId_String(Text))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Invalid data format");
                                }
                                else
                                {
                                    // Example: the 10001st valid ProgId finds Count at 10000, is
                                    // refused and is logged as too many entries.
                                    if (MigrationProgIdList.Count < 10000)
                                    {
                                        MigrationProgIdList.Add(Text);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                    }
                                }
                            }
                            break;
                        // Unknown child elements are only logged; they do not set IsBadEntry.
                        default:
                            {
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
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Since parsing caps the count, only entries added directly to the public list can push it
        /// past 10000.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (MigrationProgIdList.Count > 10000)
            {
                return false;
            }
            return true;
        }

    }
}
