/*
 * Models the PropertyLists container that groups PropertyList entries, and converts it between XML
 * and objects. Reading builds a PropertyList from each PropertyList child and keeps it only if
 * that child is not flagged. Comments are stored, and every attribute or other child is logged as
 * unknown, setting IsBadEntry. CreateNode and DeepClone walk the stored entries and call the same
 * methods on each one. The CLSID queries also delegate to the entries.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    /*
     *  <desktop3:PropertyLists>
     *      <desktop3:PropertyList Property="fullDetails" Value="prop:System.PKey1;System.FileName;System.Title"/>
     *      <desktop3:PropertyList Property="previewDetails" Value="prop:System.PKey1;prop:System.Title;prop:System.Thumbnail"/>
     *  </desktop3:PropertyLists>
     */
    public class PropertyLists
    {
        /// <summary>
        /// This is raised by any problem here or in a child entry, and stays set until Clear.
        /// </summary>
        public bool IsBadEntry;

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();
        /// <summary>
        /// The list holds only the entries that parsed without error; flagged children never reach
        /// it.
        /// </summary>
        public System.Collections.Generic.List<PropertyList> PropertyList { get; set; } = new System.Collections.Generic.List<PropertyList>();

        //  Constructor

        public PropertyLists(XmlNode node)
        {
            // A null node leaves both lists empty, which DeepClone uses to build its copy.
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        //  Clear

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            PropertyList.Clear();
        }

        //  Deep Clone

        public PropertyLists DeepClone()
        {
            // Each entry is copied with its own DeepClone, so the lists share no objects. The
            // container's comments are not copied.
            PropertyLists destination = new PropertyLists(null);

            foreach (var entry in PropertyList)
                destination.PropertyList.Add(entry.DeepClone());

            return destination;
        }

        //  Has CLSID

        public bool HasClsidReference(string clsid)
        {
            // Returns true as soon as any entry matches. With PropertyList entries, which always
            // answer false, the result is false.
            foreach (var entry in PropertyList)
            {
                if (entry.HasClsidReference(clsid))
                    return true;
            }

            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            foreach (var entry in PropertyList)
            {
                if (entry.HasClsidDefinition(clsid))
                    return true;
            }

            return false;
        }

        //  Create Xml Node

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The desktop3 namespace is found or, if missing, registered under "desktop3" in the
            // shared list; child entries then find the same entry.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode entryNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "PropertyLists", nameSpace.Value);

            foreach (var entry in PropertyList)
            {
                // Child elements are appended first and comments after them, so on write all
                // comments follow the PropertyList elements, whatever their order in the source.
                var node = entry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                entryNode.AppendChild(node);
            }

            if (XmlCommentList != null)
            {
                foreach (var line in XmlCommentList)
                {
                    var comment = WriteManifestDoc.CreateComment(line);
                    entryNode.AppendChild(comment);
                }
            }

            return entryNode;
        }

        //  Read In Xml Node Data

        private void ReadInXmlNodeData(XmlNode node)
        {
            // This container has no known attributes, so every attribute present is logged as
            // unknown and marks it bad.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    GeneralTypes.Statics.Trim_NS(attribute.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode Childnode in node.ChildNodes)
            {
                try
                {
                    // Child names go through Trim_NS before matching; "#comment" is the Name
                    // XmlNode gives to comment nodes.
                    switch (GeneralTypes.Statics.Trim_NS(Childnode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(Childnode.InnerText));
                            break;

                        case "PropertyList":
                            // The local variable shares the property's name, which is why the
                            // stored list is reached through this.PropertyList below.
                            var PropertyList = new PropertyList(Childnode);
                            // A flagged child is logged with its inner XML and skipped, so it is
                            // not added and will not be written back.
                            if (PropertyList.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Childnode.Name, Childnode.InnerXml);
                                break;
                            }

                            if (this.PropertyList.Count() > 2)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Childnode.Name, Childnode.InnerXml);
                                break;
                            }

                            this.PropertyList.Add(PropertyList);
                            break;

                        default:
                            // Any other element or text child is reported as unknown.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Childnode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// No minimum applies: a container with no entries passes this check.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (PropertyList.Count() > 2)
                return false;

            return true;
        }

    }
}
