/*
 * Metadata models a build Metadata element that holds any number of Item children plus comments.
 * While reading, comment children are formatted and kept, Item or build:Item children are parsed
 * into Item objects, and any other child marks IsBadEntry and is logged. While writing, it creates
 * a build-namespaced Metadata element, appends each item's node, and then appends the comments.
 * This means comments always follow the items, whatever their original position.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Build
{
    public class Metadata
    {
        /// <summary>
        /// Set during reading when a child is unknown, when a parsed Item is flagged, or when
        /// handling a child throws.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Item> ItemList { get; set; } = new List<Item>();
        public Metadata(XmlNode node)
        {
            Clear();
            if (null != node)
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
        /// Items are copied through Item.DeepClone. Comments and IsBadEntry are not carried over.
        /// </summary>
        public Metadata DeepClone()
        {
            Metadata returnItem = new Metadata(null);
            foreach (var item in this.ItemList)
            {
                returnItem.ItemList.Add(item.DeepClone());
            }
            return returnItem;
        }


        public System.Xml.XmlNode? CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Uses the same lookup-or-register step as Item.CreateNode. Because it runs here
            // first, the item nodes below find the existing entry.
            NameSpace? internalType = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (null == internalType)
            {
                NameSpaceDefinitions.AddToList("build", DeclareNameSpace.uri);
                internalType = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode returnNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, internalType.Key, "Metadata", internalType.Value);
            // Each item's node is appended even when its own CreateNode sets IsBadEntry for a
            // missing Name. This method does not inspect that flag.
            foreach (var item in ItemList)
            {
                var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                returnNode.AppendChild(newNode);
            }
            // Comments are appended after all items, so the original interleaving of comments and
            // items is not kept.
            if (null != XmlCommentList)
            {
                foreach (var a in XmlCommentList)
                {
                    var NewComment = WriteManifestDoc.CreateComment(a);
                    returnNode.AppendChild(NewComment);
                }
            }
            return returnNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlNode ChildNode in node.ChildNodes)
            {
                // The try block sits inside the loop, so a child that throws is logged and marks
                // this Metadata bad, and the remaining children are still read.
                try
                {
                    switch (ChildNode.Name)
                    {
                        // "#comment" is the DOM Name of every comment node, so comments are
                        // recognised by their name.
                        case @"#comment":
                            {
                                //Process Comment;
                                XmlCommentList.Add(Statics.StaticClass.FormatComment(ChildNode.InnerText));
                                break;
                            }
                        case @"Item":
                        // Accepts both the unprefixed name and the build: prefixed name. Any other
                        // prefix falls through to the default case and is rejected.
                        case @"build:Item":
                            {
                                Item loadItem = new Item(ChildNode);
                                // A flagged Item is logged as an unknown element and dropped
                                // rather than added to ItemList.
                                if (loadItem.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, ChildNode.Name);
                                }
                                else
                                {
                                    ItemList.Add(loadItem);
                                }
                                break;
                            }
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, ChildNode.Name);
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

        }

        private bool VerifyRequirements()
        {
            //0..n
            return true;
        }
    }
}
