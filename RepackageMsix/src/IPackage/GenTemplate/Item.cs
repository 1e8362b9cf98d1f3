/*
 * Represents a genTemplate Item element with optional Name, Version and Value attributes and its
 * comments. Reading is lenient: recognised attributes are copied as they are, others are skipped,
 * and among children only comment nodes are kept, all without logging. Metadata.DeepClone uses
 * DeepClone to copy items. CreateNode writes the element under the genTemplate namespace,
 * registering that namespace in NameSpaceDefinitions the first time it is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.GenTemplate
{
    public class Item
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public string Name { get; set; }
        public string Version { get; set; }
        public string Value { get; set; }

        public Item(XmlNode node)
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
            Version = null;
            Value = null;
        }

        /// <summary>
        /// Starts from an empty Item via the null-node constructor, then copies the three attribute
        /// strings. Comments and IsBadEntry keep their cleared state.
        /// </summary>
        public Item DeepClone()
        {
            var o = new Item(null);

            if (Name != null)
            {
                o.Name = (String)Name.Clone();
            }
            if (Version != null)
            {
                o.Version = (String)Version.Clone();
            }
            if (Value != null)
            {
                o.Value = (String)Value.Clone();
            }
            return o;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            // Registers the prefix on first use and looks it up again, so the element below uses
            // the registered entry; later Items and Metadata reuse the same entry.
            if (nameSpace == null) { NameSpaceDefinitions.AddToList("genTemplate", DeclareNameSpace.uri); nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            // nameSpace.Key is passed as the prefix and nameSpace.Value as the namespace URI of
            // the new element.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "Item", nameSpace.Value);

            // -- Write node elements here if Any -- //
            if (Name != null)
            {
                // Attributes are written without a namespace, in the order Name, Version, Value,
                // and each is left out when null.
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Name");
                attribute.Value = Name;

                // -- add our attribute to our element -- //
                node.Attributes.Append(attribute);
            }

            if (Version != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Version");
                attribute.Value = Version;

                // -- add our attribute to our element -- //
                node.Attributes.Append(attribute);
            }

            if (Value != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Value");
                attribute.Value = Value;

                // -- add our attribute to our element -- //
                node.Attributes.Append(attribute);
            }

            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment xml_comment = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(xml_comment);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
            }

            return node;
        }

        void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            // Attributes is null for nodes that are not elements, so this guard lets the loop be
            // skipped for those.
            if (node.Attributes != null)
            {
                foreach (XmlAttribute att in node.Attributes)
                {
                    // Attribute names are matched exactly; any other attribute is skipped without
                    // flagging the entry.
                    switch (att.Name)
                    {
                        case "Name":
                            {
                                Name = att.Value;
                                break;
                            }
                        case "Version":
                            {
                                Version = att.Value;
                                break;
                            }
                        case "Value":
                            {
                                Value = att.Value;
                                break;
                            }
                    }
                }

            }

            foreach (XmlNode Inode in node.ChildNodes)
            {
                if (Inode.NodeType == XmlNodeType.Comment)
                {
                    // Unlike Metadata, the raw comment Value is stored without
                    // StaticClass.FormatComment. Element and text children are ignored.
                    XmlCommentList.Add(Inode.Value);
                }
            }

        }

        bool VerifyRequirements()
        {
            return true;
        }
    }
}
