/*
 * Item models one build Item element: it reads the Name, Version and Value attributes and any
 * comment children from an XmlNode, and writes them back as an element in the build namespace.
 * Passing a node to the constructor parses it, while passing null leaves a cleared item; DeepClone
 * relies on the null case. CreateNode uses the shared NameSpaces list, registering the build URI
 * on first use so that later Item and Metadata nodes reuse the same prefix. Only CreateNode sets
 * IsBadEntry, which happens when Name is missing.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Build
{
    public class Item
    {
        /// <summary>
        /// Set to true by CreateNode when VerifyRequirements fails. Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;
        public string? Name { get; set; }

        public string? Version { get; set; }
        public string? Value { get; set; }

        /// <summary>
        /// Holds the raw text of each comment child found while reading. CreateNode emits each
        /// entry again, in list order, as an XML comment inside the element.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// The node may be null, which leaves every property null and the comment list empty.
        /// </summary>
        public Item(XmlNode node)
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
            Name = null;
            Version = null;
            Value = null;
        }

        /// <summary>
        /// Copies only Name, Version and Value, so the clone starts with an empty comment list and
        /// IsBadEntry set to false. String.Clone returns the same immutable instance, so the clone
        /// shares those strings.
        /// </summary>
        public Item DeepClone()
        {
            Item returnItem = new Item(null);
            if (this.Name != null)
            {
                returnItem.Name = (string?)this.Name.Clone();
            }
            if (this.Version != null)
            {
                returnItem.Version = (string?)this.Version.Clone();
            }
            if (this.Value != null)
            {
                returnItem.Value = (string?)this.Value.Clone();
            }
            return returnItem;
        }


        public System.Xml.XmlNode? CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the prefix registered for the build URI. If there is none, it adds the URI
            // under "build" and looks it up again, so every node written with the same NameSpaces
            // list shares one entry.
            NameSpace? internalType = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (null == internalType)
            {
                NameSpaceDefinitions.AddToList("build", DeclareNameSpace.uri);
                internalType = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Creates the element with the registered prefix and URI, for example build:Item.
            XmlNode returnNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, internalType.Key, "Item", internalType.Value);

            if (Name != null)
            {
                // The attributes are unqualified. A null property is left out entirely, but an
                // empty string is still written as an empty attribute.
                var newAttribute = WriteManifestDoc.CreateAttribute("Name");
                newAttribute.Value = this.Name;
                returnNode.Attributes.Append(newAttribute);
            }
            if (Version != null)
            {
                var newAttribute = WriteManifestDoc.CreateAttribute("Version");
                newAttribute.Value = this.Version;
                returnNode.Attributes.Append(newAttribute);
            }
            if (Value != null)
            {
                var newAttribute = WriteManifestDoc.CreateAttribute("Value");
                newAttribute.Value = this.Value;
                returnNode.Attributes.Append(newAttribute);
            }
            if (null != XmlCommentList)
            {
                foreach (var a in XmlCommentList)
                {
                    var NewComment = WriteManifestDoc.CreateComment(a);
                    returnNode.AppendChild(NewComment);
                }
            }

            // The check runs after the node is built, and the node is returned even when it fails,
            // so a caller must read IsBadEntry to learn that Name was absent.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
            }



            return returnNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            if (node.Attributes != null)
            {
                // Matching uses the full attribute name, so a prefixed name such as build:Name,
                // and any other attribute, is skipped without being logged.
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    switch (attribute.Name)
                    {
                        case "Name":
                            {
                                Name = attribute.Value;
                                break;
                            }
                        case "Version":
                            {
                                Version = attribute.Value;
                                break;
                            }
                        case "Value":
                            {
                                Value = attribute.Value;
                                break;
                            }
                    }
                }
            }
            foreach (XmlNode ChildNode in node.ChildNodes)
            {
                if (ChildNode.NodeType == XmlNodeType.Comment)
                {
                    // Stores the comment's Value unchanged. Metadata, by contrast, passes
                    // InnerText through FormatComment.
                    XmlCommentList.Add(ChildNode.Value);
                }
            }

        }

        /// <summary>
        /// Only Name is required. Version and Value may be absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            //maximum of 0..n
            if (Name == null)
            {
                return false;
            }
            return true;
        }
    }
}
