/*
 * Holds one COM class served by a surrogate and converts it between XML and objects. It reads an
 * XML element into an OutOfProcessClass for the shared class data, adds its own Path and
 * ThreadingModel attributes and comments, and writes the same data back out as an element. Parsing
 * runs from the constructor: Clear resets state, ReadInXmlNodeData fills it, and
 * VerifyRequirements decides whether IsBadEntry is set. Each property setter validates what it is
 * given and keeps the old value without error when it refuses. The reader detects a refusal by
 * comparing the stored value with the attribute text. CreateNode takes the element name and
 * namespace from the caller, so the same data can be written under whatever parent the caller
 * builds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Com3;//Messy-ish
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

/////
///// THIS CLASS IS NOT SIMILAR TO OTHER <TYPE>CLASS IN OTHER ISSUES
/////
///// It stores it contents such that when RePackageAgent.cs is reading in original manifest, all info is directly copied
///// into dataclasses versus its tradition of serializing into said dataclasses.
/////
///// For this instance, SurrogateClass class is held within the "Applications.Application.Extensions.Extension.SurrogateServer.Class" element--structurally at that point
///// in the MSIX manifest.
/////
///// The block of data read in is not considered an external, but instead handled as elements within a block of code for a new DLL... Sucking it in
///// is how we tie it to that new MSIX DLL.
/////
///// Tradition of 'TYPE'Class.cs is to provide custom handling for the data block found: still has attributes/elements of an array to describe its internal nature.
/////

namespace RepackageMsix.IPackage.Com
{
    public class SurrogateClass
    {
        /// <summary>
        /// Set during parsing when the base class fails, when an attribute is refused by its setter
        /// or throws, or when required values are missing. Callers read it after construction to
        /// decide whether to keep the entry.
        /// </summary>
        public bool IsBadEntry = false;

        //[Attribute] [REQUIRED] Valid file name containing Path (or Path2) to UPDATED mapping from OLD exe to NEW exe.
        private string _Path = null;
        /// <summary>
        /// The setter accepts null or text that passes Validate_FileName_String. Any other value is
        /// ignored with no exception, and the previous value stays.
        /// </summary>
        public string Path
        {
            get
            {
                return this._Path;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_FileName_String(value)))
                {
                    this._Path = value;
                }
            }
        }

        //[Attribute] Values: "STA", "APARTMENT", "FREE", "BOTH", "NEUTRAL"
        private string _ThreadingModel = null;
        /// <summary>
        /// Besides plain validation, this setter has one fallback. If the validator rejects the
        /// text and its upper-case form is APARTMENT, STA is stored instead, so "Apartment" becomes
        /// "STA". Any other rejected text leaves the previous value in place.
        /// </summary>
        public string ThreadingModel
        {
            get
            {
                return this._ThreadingModel;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_ThreadingModelCom_String(value)))
                {
                    this._ThreadingModel = value;
                }
                else
                {
                    // ToUpper makes the fallback case-insensitive, so apartment, Apartment and
                    // APARTMENT all reach this branch.
                    if (value.ToUpper().Equals("APARTMENT"))
                    {
                        this._ThreadingModel = "STA";
                    }
                }
            }
        }
        /// <summary>
        /// Built from the same XML node that this class parses. CreateNode reads its Id,
        /// DisplayName, ProgId and child lists. It stays null until ReadInXmlNodeData or DeepClone
        /// assigns it.
        /// </summary>
        public OutOfProcessClass BaseClass { get; set; } //xml:node
        /// <summary>
        /// Text of the element's own comment children, kept in document order. CreateNode writes
        /// these after every other child.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>(); //#comment

        /// <summary>
        /// Passing null builds an empty entry and skips parsing and validation. DeepClone relies on
        /// this before it copies fields across.
        /// </summary>
        public SurrogateClass(XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Each setter accepts null, so assigning null through the properties resets the fields.
        /// </summary>
        public void Clear()
        {
            this.IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.Path = null;
            this.ThreadingModel = null;
        }

        /// <summary>
        /// Copies go through the property setters, so each string is checked again by its
        /// validator. IsBadEntry and XmlCommentList are not copied and keep the values the
        /// constructor gave them: false and empty.
        /// </summary>
        public SurrogateClass DeepClone()
        {
            SurrogateClass newClass = new SurrogateClass(null);

            if (this._Path != null)
            {
                newClass.Path = (string)this._Path.Clone();
            }

            if (this._ThreadingModel != null)
            {
                newClass.ThreadingModel = (string)this._ThreadingModel.Clone();
            }

            if (this.BaseClass != null)
            {
                newClass.BaseClass = this.BaseClass.DeepClone();
            }

            return newClass;
        }

        /// <summary>
        /// Builds an element named Node_Name in Node_Ns. It writes the BaseClass attributes first,
        /// then Path and ThreadingModel. Children follow in this order: BaseClass comments,
        /// ImplementedCategories, Conversions, DataFormats, MiscStatus, Verbs, DefaultIcons,
        /// ToolboxBitmap32s, and finally this object's own comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            // Registers the com3 namespace under the prefix com3 when the definitions do not yet
            // hold its URI, so later lookups by that URI find it.
            NameSpace genericNs = NameSpaceDefinitions.FindByUrl(Com3.DeclareNameSpace.uri);
            if (genericNs == null)
            {
                NameSpaceDefinitions.AddToList("com3", Com3.DeclareNameSpace.uri);
                genericNs = NameSpaceDefinitions.FindByUrl(Com3.DeclareNameSpace.uri);
            }

            // The element name and namespace come from the caller, not from genericNs.
            // SurrogateServer passes "Class" with the com namespace.
            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (this.BaseClass != null)
            {
                if (this.BaseClass.Id != null)
                {
                    XmlAttribute att1 = WriteManifestDoc.CreateAttribute("Id");
                    att1.Value = this.BaseClass.Id;
                    root.Attributes.Append(att1);
                }

                if (this.BaseClass.DisplayName != null)
                {
                    XmlAttribute att3 = WriteManifestDoc.CreateAttribute("DisplayName");
                    att3.Value = this.BaseClass.DisplayName;
                    root.Attributes.Append(att3);
                }

                // Written in lower case: ToString gives text such as True, which is written as
                // true.
                if (this.BaseClass.EnableOleDefaultHandler != null)
                {
                    XmlAttribute att4 = WriteManifestDoc.CreateAttribute("EnableOleDefaultHandler");
                    att4.Value = this.BaseClass.EnableOleDefaultHandler.ToString().ToLower();
                    root.Attributes.Append(att4);
                }

                if (this.BaseClass.ProgId != null)
                {
                    XmlAttribute att5 = WriteManifestDoc.CreateAttribute("ProgId");
                    att5.Value = this.BaseClass.ProgId;
                    root.Attributes.Append(att5);
                }

                if (this.BaseClass.VersionIndependentProgId != null)
                {
                    XmlAttribute att6 = WriteManifestDoc.CreateAttribute("VersionIndependentProgId");
                    att6.Value = this.BaseClass.VersionIndependentProgId;
                    root.Attributes.Append(att6);
                }

                if (this.BaseClass.AutoConvertTo != null)
                {
                    XmlAttribute att7 = WriteManifestDoc.CreateAttribute("AutoConvertTo");
                    att7.Value = this.BaseClass.AutoConvertTo;
                    root.Attributes.Append(att7);
                }

                if (this.BaseClass.InsertableObject != null)
                {
                    XmlAttribute att8 = WriteManifestDoc.CreateAttribute("InsertableObject");
                    att8.Value = this.BaseClass.InsertableObject.ToString().ToLower();
                    root.Attributes.Append(att8);
                }

                if (this.BaseClass.ShortDisplayName != null)
                {
                    XmlAttribute att9 = WriteManifestDoc.CreateAttribute("ShortDisplayName");
                    att9.Value = this.BaseClass.ShortDisplayName;
                    root.Attributes.Append(att9);
                }

                // The BaseClass lists are iterated without null checks, so any BaseClass assigned
                // here must have every one of them non-null.
                foreach (string x in this.BaseClass.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(x);
                    root.AppendChild(comment);
                }

                foreach (ImplementedCategories binaryEvent in this.BaseClass.ImplementedCategories)
                {
                    XmlNode binaryEventNode = binaryEvent.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(binaryEventNode);
                }

                foreach (Conversion conversion in this.BaseClass.Conversions)
                {
                    XmlNode conversionNode = conversion.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(conversionNode);
                }

                foreach (DataFormats comMap in this.BaseClass.DataFormats)
                {
                    XmlNode comMapNode = comMap.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(comMapNode);
                }

                foreach (MiscStatus logo in this.BaseClass.MiscStatus)
                {
                    XmlNode logoNode = logo.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(logoNode);
                }

                foreach (Verbs verb in this.BaseClass.Verbs)
                {
                    XmlNode verbNode = verb.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(verbNode);
                }

                foreach (DefaultIcon icon in this.BaseClass.DefaultIcons)
                {
                    XmlNode iconNode = icon.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(iconNode);
                }

                foreach (ToolboxBitmap32 tool in this.BaseClass.ToolboxBitmap32s)
                {
                    XmlNode toolNode = tool.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(toolNode);
                }
            }

            // These attributes are appended after all BaseClass attributes, so on output Path and
            // ThreadingModel come after ShortDisplayName.
            if (this.Path != null)
            {
                XmlAttribute att2 = WriteManifestDoc.CreateAttribute("Path");
                att2.Value = this.Path;
                root.Attributes.Append(att2);
            }

            if (this.ThreadingModel != null)
            {
                XmlAttribute att3 = WriteManifestDoc.CreateAttribute("ThreadingModel");
                att3.Value = this.ThreadingModel;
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

        /// <summary>
        /// Order matters here. BaseClass parses the whole node first. This method then reads only
        /// Path and ThreadingModel from the same attributes and passes over the rest without
        /// flagging them. It collects comments and checks requirements last.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            this.BaseClass = new OutOfProcessClass(node);
            if (BaseClass.IsBadEntry == true)
            {
                this.IsBadEntry = true;
                // A failed base class flags this entry, but parsing continues, so the log may also
                // show later attribute or requirement messages for the same node.
                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, "BaseClass", "Failed to parse.");
            }

            foreach (XmlAttribute x in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(x.Name))
                    {
                        case "Path":
                        {
                            // The setter may refuse the text without error, and comparing the
                            // attribute with the stored value exposes that. Example: if
                            // Validate_FileName_String rejects the text, Path stays null,
                            // Equals(null) is false, and the entry is marked bad.
                            this.Path = x.Value;
                            if (x.Value.Equals(this.Path) != true)
                            {
                                IsBadEntry = true;
                            }
                        }
                        break;
                        case "ThreadingModel":
                        {
                            // Same refusal check. It compares exact text, so any value the setter
                            // stores in a changed form, such as Apartment stored as STA, also sets
                            // IsBadEntry.
                            this.ThreadingModel = x.Value;
                            if (x.Value.Equals(this.ThreadingModel) != true)
                            {
                                IsBadEntry = true;
                            }
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    // An exception on one attribute is logged and flagged, and the loop moves on
                    // to the next attribute.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Only comment children are kept. Any other child node is passed over by this loop
            // without being flagged.
            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    switch (x.Name)
                    {
                        case "#comment":
                        {
                            this.XmlCommentList.Add(StaticClass.FormatComment(x.InnerText));
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after both loops, so it sees the final Path and ThreadingModel values.
            if (this.VerifyRequirements() != true)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// Both Path and ThreadingModel must be set. A missing attribute and one refused by its
        /// setter both leave the field null and fail here.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((this.Path == null) || (this.ThreadingModel == null))
            {
                return (false);
            }

            return (true);
        }
    }
}
