/*
 * Represents a 32-bit toolbox bitmap reference made of a file Path and a positive ResourceIndex.
 * It is read from an XML element and written back as a ToolboxBitmap32 element in the com
 * namespace. Construction clears state and then parses the node. Each attribute goes through a
 * validating setter, and the stored value is compared with the raw text to detect a refusal. Only
 * comment children are allowed, and both attributes must end up set or the entry is marked bad.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

/////
///// THIS CLASS IS NOT SIMILAR TO OTHER <TYPE>CLASS IN OTHER ISSUES
/////
///// It stores it contents such that when RePackageAgent.cs is reading in original manifest, all info is directly copied
///// into dataclasses versus its tradition of serializing into said dataclasses.
/////
///// For this instance, ToolboxBitmap32 class is held within the various "[VARIOUS].ToolboxBitmap32" elements--structurally at that point
///// in the MSIX manifest.
/////
///// The block of data read in is not considered an external, but instead handled as elements within a block of code for a new DLL... Sucking it in
///// is how we tie it to that new MSIX DLL.
/////
///// Tradition of 'TYPE'Class.cs is to provide custom handling for the data block found: still has attributes/elements of an array to describe its internal nature.
/////

namespace RepackageMsix.IPackage.Com
{
    public class ToolboxBitmap32
    {
        /// <summary>
        /// Set when an attribute is refused, unknown or throws, when a child other than a comment
        /// appears, or when either required attribute is missing.
        /// </summary>
        public bool IsBadEntry = false;

        //[Attribute]
        private string _Path = null;
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                // Null or text that passes Validate_FileName_String is stored. Anything else
                // leaves the previous Path in place.
                if ((value == null) || (GeneralTypes.Statics.Validate_FileName_String(value)))
                {
                    this._Path = value;
                }
            }

        }

        //[Attribute]
        private string _ResourceIndex = null;
        /// <summary>
        /// Kept as the original text rather than as a number, so the output repeats exactly what
        /// was read.
        /// </summary>
        public string ResourceIndex
        {
            get
            {
                return this._ResourceIndex;
            }
            // Null is stored directly. Other text is stored only if Convert.ToInt64 parses it to a
            // value above zero. Examples: "3" is stored; "0" and "-2" are refused; "abc" and a
            // number too large for Int64 throw and are refused in the catch. A refused value
            // leaves the previous one in place.
            set
            {
                if (value == null)
                {
                    this._ResourceIndex = value;
                    return;
                }

                try
                {
                    if (Convert.ToInt64(value) > 0)
                    {
                        this._ResourceIndex = value;
                    }
                }
                catch
                {
                    ;//Incorrect XML type (or emulate error)
                }
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>(); //#comment

        public ToolboxBitmap32(XmlNode node)
        {
            this.Clear();

            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            this.IsBadEntry = false;

            // Every setter accepts null, so these lines reset both attributes.
            this.XmlCommentList.Clear();
            this.Path = null;
            this.ResourceIndex = null;
        }

        /// <summary>
        /// Copies Path and ResourceIndex through their setters, which check them again. Comments
        /// and IsBadEntry are not copied.
        /// </summary>
        public ToolboxBitmap32 DeepClone()
        {
            ToolboxBitmap32 newClass = new ToolboxBitmap32(null);

            if (this._Path != null)
            {
                newClass.Path = (string)this._Path.Clone();
            }

            if (this._ResourceIndex != null)
            {
                newClass.ResourceIndex = (string)this._ResourceIndex.Clone();
            }

            return newClass;
        }

        /// <summary>
        /// Registers the com namespace with the prefix com if it is not present and creates the
        /// element in it. It then writes Path, ResourceIndex and finally the comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace genericNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (genericNs == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                genericNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, genericNs.Key, "ToolboxBitmap32", genericNs.Value);

            if (this.Path != null)
            {
                XmlAttribute att2 = WriteManifestDoc.CreateAttribute("Path");
                att2.Value = this.Path;
                root.Attributes.Append(att2);
            }

            if (this.ResourceIndex != null)
            {
                XmlAttribute att3 = WriteManifestDoc.CreateAttribute("ResourceIndex");
                att3.Value = this.ResourceIndex;
                root.Attributes.Append(att3);
            }

            if (this.XmlCommentList != null)
            {
                foreach (string cm in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(cm);
                    root.AppendChild(comment);
                }
            }

            return root;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute x in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(x.Name))
                    {
                        case "Path":
                        {
                            // A refused Path stays at its earlier value, normally null after
                            // Clear, so the comparison with the raw text fails and the entry is
                            // flagged.
                            this.Path = x.Value;
                            if (x.Value.Equals(this.Path) != true)
                            {
                                IsBadEntry = true;
                            }
                        }
                        break;
                        case "ResourceIndex":
                        {
                            // Same check for the index. For example, ResourceIndex="0" is refused,
                            // the field stays null, and IsBadEntry is set.
                            this.ResourceIndex = x.Value;
                            if (x.Value.Equals(this.ResourceIndex) != true)
                            {
                                IsBadEntry = true;
                            }
                        }
                        break;
                        // Attributes other than Path and ResourceIndex are flagged and logged, and
                        // they are not kept for output.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(x.Name, x.Value, node.Name);
                        break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    // Any child other than a comment flags the entry, including text content,
                    // whose node name is #text.
                    if (x.Name == "#comment")
                    {
                        this.XmlCommentList.Add(StaticClass.FormatComment(x.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, x.Name);
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after both loops, so a refused or missing attribute is reported here a second
            // time as missing requirements.
            if (this.VerifyRequirements() != true)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// Both attributes are required. A missing attribute and a refused one look the same here,
        /// because both leave the field null.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((this.Path == null) || (this.ResourceIndex == null))
            {
                return (false);
            }

            return (true);
        }
    }
}
