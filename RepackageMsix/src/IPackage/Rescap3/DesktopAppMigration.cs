/*
 * Reads and writes the rescap3 DesktopAppMigration element, with one optional AcquisitionUri
 * attribute and a list of DesktopApp children. Parsing builds a DesktopApp for each child of that
 * name, keeps only those that parsed cleanly, and caps the list at 10000 entries. Any rejected
 * child, value or exception sets IsBadEntry on the parent. Writing registers the rescap3 namespace
 * if needed, adds the attribute, then asks each DesktopApp to write itself as a "DesktopApp"
 * child. The class-id queries and DeepClone pass through to the list entries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Rescap3
{
    /// <summary>
    /// Serves every type in the Rescap3 namespace, including DdeExecAttributes, DesktopApp and
    /// MigrationProgIds.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/3";
        /// <summary>
        /// Static fields initialize in declaration order, so uri is already set when ToUpper runs.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "rescap3";
    }





    public class DesktopAppMigration
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _AcquisitionUri;
        public string AcquisitionUri
        {
            get
            {
                return _AcquisitionUri;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
                    _AcquisitionUri = value;
                }
            }
        }
        /// <summary>
        /// Holds only children that parsed without problems; parsing adds at most 10000 of them.
        /// </summary>
        public List<DesktopApp> DesktopAppList { get; set; } = new List<DesktopApp>();

        public DesktopAppMigration(XmlNode node)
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
            AcquisitionUri = null;
            // The list is emptied in place, so any other holder of a reference to it sees it
            // cleared too.
            DesktopAppList.Clear();
            return;
        }


        public DesktopAppMigration DeepClone()
        {
            // Each DesktopApp is deep-cloned as well, so the clone's list and entries are separate
            // objects from this one's.
            DesktopAppMigration MyClone = new DesktopAppMigration(null);
            if(_AcquisitionUri != null)
            {
                MyClone.AcquisitionUri = (string)_AcquisitionUri.Clone();
            }
            foreach (DesktopApp DesktopAppEntry in DesktopAppList)
            {
                MyClone.DesktopAppList.Add(DesktopAppEntry.DeepClone());
            }
            return MyClone;
        }

        /// <summary>
        /// Returns true on the first matching entry, and false for an empty list.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (DesktopApp DesktopAppEntry in DesktopAppList)
            {
                if (DesktopAppEntry.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            foreach (DesktopApp DesktopAppEntry in DesktopAppList)
            {
                if (DesktopAppEntry.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element name is fixed here, while each child's name comes from the argument
            // passed to DesktopApp.CreateNode.
            XmlNode CreatedNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "DesktopAppMigration", ns.Value);
            if (AcquisitionUri != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("AcquisitionUri");
                attribute.Value = AcquisitionUri;
                CreatedNode.Attributes.Append(attribute);
            }

            foreach (DesktopApp DesktopAppEntry in DesktopAppList)
            {
                // Each child looks up the rescap3 entry that the lookup above has already
                // registered, so parent and children share its prefix.
                XmlNode AppNode = DesktopAppEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "DesktopApp");
                CreatedNode.AppendChild(AppNode);
            }

            return CreatedNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "AcquisitionUri":
                            {
                                // A rejected value leaves AcquisitionUri null, so the comparison
                                // fails and the attribute is logged as bad.
                                AcquisitionUri = attribute.Value;
                                if (!attribute.Value.Equals(AcquisitionUri))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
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
                        case "DesktopApp":
                            {
                                // The child is fully parsed first and logs its own problems; here
                                // the parent only takes on the bad flag and leaves the child out
                                // of the list.
                                DesktopApp Item = new DesktopApp(childNode);
                                if (Item.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                }
                                else
                                {
                                    // Example: with 10000 entries already kept, the next valid
                                    // DesktopApp is refused and logged as too many entries, so
                                    // parsing never grows the list past 10000.
                                    if (DesktopAppList.Count < 10000)
                                    {
                                        DesktopAppList.Add(Item);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                    }
                                }
                            }
                            break;
                        // Unknown child elements are logged but do not set IsBadEntry.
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
        /// Parsing stops adding at 10000, so this fails only when more entries were put into the
        /// public list some other way; an empty list passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (DesktopAppList.Count > 10000)
            {
                return false;
            }
            return true;
        }

    }
}
