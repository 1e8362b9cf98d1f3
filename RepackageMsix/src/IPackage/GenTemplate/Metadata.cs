/*
 * Wraps a genTemplate Metadata element as a list of Item objects plus comment strings. Reading
 * walks only the child nodes; attributes are not read. Comments are formatted and kept, Item
 * children become Item objects, and anything else is logged and flags the entry. DeepClone copies
 * each Item. CreateNode registers the genTemplate namespace if needed before writing the element,
 * its Items, and then its comments.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.GenTemplate
{
    public class Metadata
    {
        public bool IsBadEntry;

        public List<Item> ItemList { get; set; } = new List<Item>();

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Metadata(XmlNode node)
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
            ItemList.Clear();
        }

        /// <summary>
        /// Items are copied through Item.DeepClone; the clone's comment list starts empty.
        /// </summary>
        public Metadata DeepClone()
        {
            var o = new Metadata(null);

            foreach (Item item in ItemList)
            {
                o.ItemList.Add(item.DeepClone());
            }

            return o;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // Registering the namespace here means each Item.CreateNode call below finds it
            // already present and uses the same prefix.
            if (nameSpace == null) { NameSpaceDefinitions.AddToList("genTemplate", DeclareNameSpace.uri); nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "Metadata", nameSpace.Value);

            // -- Write node elements here if Any -- //
            foreach (var item in ItemList)
            {
                // Items are written in list order, and all comments follow them.
                XmlNode item_node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(item_node);
            }

            // -- finally, add comments -- //
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment xml_comment = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(xml_comment);
                }
            }

            return node;
        }

        void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (XmlNode Inode in node.ChildNodes)
            {
                try
                {
                    // Unlike the Foundation classes, the raw name is matched without Trim_NS, so
                    // only an unprefixed Item or one with exactly the genTemplate prefix is
                    // accepted; e.g. gt:Item goes to default.
                    switch (Inode.Name)
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(Inode.InnerText));
                                break;
                            }
                        case "Item":
                        case "genTemplate:Item":
                            {
                                // -- Create our element object -- //
                                var element_named = new Item(Inode);

                                // A flagged Item is logged as an unknown element of this node and
                                // is not added to ItemList.
                                if (element_named.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Inode.Name);
                                    break;
                                }
                                else
                                {
                                    ItemList.Add(element_named);
                                }

                                break;
                            }
                        default:
                            {
                                // Any other child, such as a text node or a differently prefixed
                                // element, flags the Metadata and is logged.
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Inode.Name);

                                break;
                            }
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions are caught per child, so one bad node does not stop the rest from
                    // loading.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

        }

        bool VerifyRequirements()
        {
            return true;
        }
    }
}
