/*
 * Models a build Metadata element as a list of Item children plus any comments inside it. The
 * constructor parses an existing node, keeping Items and flagging IsBadEntry for anything else.
 * CreateNode rebuilds the element in a new document under the build namespace, delegating each
 * Item to Item.CreateNode with the same NameSpaces collection. Attributes on the Metadata element
 * itself are not read.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Xml;

namespace RepackageMsix.IBundle.Build
{
    public class Metadata
    {
        /// <summary>
        /// Set true during parsing by any unknown child, rejected Item or exception; each such case
        /// is also logged.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public List<Item> ItemList { get; set; } = new List<Item>();

        public Metadata(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            ItemList.Clear();
        }

        public Metadata DeepClone()
        {
            // Only Items are cloned, each through Item.DeepClone; comments are not carried over.
            Metadata clone = new Metadata(null);

            foreach (Item de in ItemList)
            {
                clone.ItemList.Add(de.DeepClone());
            }

            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Make sure the name space is valid
            NameSpace theNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // Registers the build namespace on first use, so this element and its Items share one
            // prefix.
            if (theNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri); theNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, theNameSpace.Key, "Metadata", theNameSpace.Value);

            // Write out child nodes
            foreach (Item ide in ItemList)
            {
                XmlNode ide_Node = ide.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(ide_Node);
            }

            // Write out child node comments
            if (XmlCommentList != null)
            {
                // Comments are appended after all Items, so on output they follow the Items
                // regardless of where they sat originally.
                foreach (string childnodeComment in XmlCommentList)
                {
                    XmlComment commentEntry = WriteManifestDoc.CreateComment(childnodeComment); node.AppendChild(commentEntry);
                }
            }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    // Names match exactly: Item and build:Item are accepted, but an Item under any
                    // other prefix, such as b:Item, falls to the default case and marks the
                    // element bad.
                    switch (childnode.Name)
                    {   //---------------//------------------------------------------//---------------------------
                        case "#comment": XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText)); break;
                        //---------------//------------------------------------------//---------------------------
                        case "Item":
                        case "build:Item":
                            Item itm = new Item(childnode);

                            // A rejected Item is logged and left out of ItemList, but parsing
                            // continues with the next child.
                            if (itm.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            }
                            else { ItemList.Add(itm); }

                            break;


                        //---------------//------------------------------------------//---------------------------
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name); break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception affects only the current child; the loop goes on to the rest.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
        }

        private bool VerifyRequirements()
        {
            return true;
        }

    }
}
