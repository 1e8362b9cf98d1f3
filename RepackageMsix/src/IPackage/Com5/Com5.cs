/*
 * Reads, checks, copies and writes back a family of XML manifest elements: an icon reference, a
 * clipboard-style format, a category list, a status flag with aspects and a wrapper of formats.
 * Each class takes its element in the constructor, which calls Clear and then ReadInXmlNodeData.
 * Attribute setters silently ignore values their validator rejects, and the reader spots that by
 * comparing the property with the raw attribute afterwards, sets IsBadEntry and logs. Container
 * classes build each child from its XmlNode and keep it only if the child did not set IsBadEntry.
 * CreateNode registers the namespace found through DeclareNameSpace.uri under prefix "com5" if
 * needed and rebuilds the element from the stored values.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    /// <summary>
    /// Holds a DefaultIcon element. Path is required and must pass the file-name check;
    /// ResourceIndex is optional and must parse as a 32-bit integer.
    /// </summary>
    public class DefaultIcon
    {
        /// <summary>
        /// Set by ReadInXmlNodeData on a rejected value, an unknown attribute, a caught exception
        /// or a failed requirement. Container classes read it right after construction to decide
        /// whether to keep the object. Only Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;
        private string _Path = null;
        private string _ResourceIndex = null;


        public string Path
        {
            get => _Path;
            set
            {
                // A rejected value leaves _Path as it was, with no exception. ReadInXmlNodeData
                // relies on this to detect the rejection. Null is always accepted so Clear can
                // reset the field.
                if ((value == null) || (GeneralTypes.Statics.Validate_FileName_String(value)))
                {
#pragma warning disable S1848
                    _Path = value;
#pragma warning restore S1848
                }
            }
        }

        public string ResourceIndex
        {
            get => _ResourceIndex;
            set
            {

                // Null resets the index. Convert.ToInt32 is never called with null here.
                if (value == null)
                {
#pragma warning disable S1848
                    _ResourceIndex = null;
#pragma warning restore S1848
                }
                else
                {
                    try
                    {
#pragma warning disable S1481 // Unused local variables should be removed
                        // The parse is only a test; the original string is stored, not the number.
                        // "7" and "-7" are stored as given, and " 7 " passes too because integer
                        // parsing allows surrounding white space. "abc" throws FormatException and
                        // "3000000000" throws OverflowException; the empty catch swallows both, so
                        // the old value stays.
                        int _ = Convert.ToInt32(value);
#pragma warning restore S1481
#pragma warning disable S1848
                        _ResourceIndex = value;
#pragma warning restore S1848
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Text of the element's XML comments, each run through StaticClass.FormatComment on read.
        /// CreateNode writes them back as child comments. The list property has a public setter, so
        /// CreateNode checks it for null before use.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();


        /// <summary>
        /// A null node gives an empty object without parsing or requirement logging. DeepClone
        /// relies on this.
        /// </summary>
        public DefaultIcon(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }


        /// <summary>
        /// Resets through the property setters; they accept null, so each value is cleared.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Path = null;
            ResourceIndex = null;

        }

        /// <summary>
        /// Copies only Path and ResourceIndex, and it does so through the setters, so the values
        /// are validated again. XmlCommentList and IsBadEntry are not carried over: the clone
        /// starts with no comments and IsBadEntry false.
        /// </summary>
        public DefaultIcon DeepClone()
        {
            DefaultIcon result = new DefaultIcon(null);

            if (_Path != null) result.Path = (string)_Path.Clone();
            if (_ResourceIndex != null) result.ResourceIndex = (string)_ResourceIndex.Clone();
            return result;
        }



        /// <summary>
        /// Builds a new element from the stored values. IsBadEntry and the requirements are not
        /// consulted, so an object without Path is still written, as a bare element. Attributes are
        /// created without a namespace, and any null property is left out.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks the namespace up by URI. If it is not yet registered, it is added under the
            // prefix "com5" and looked up again, so the prefix and URI come from the stored entry.
            NameSpace NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDef == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // NameSpaceDef.Key is used as the element prefix and NameSpaceDef.Value as its
            // namespace URI.
            XmlNode rootN = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDef.Key, "DefaultIcon", NameSpaceDef.Value);

            if (Path != null)
            {
                XmlAttribute XmlA = WriteManifestDoc.CreateAttribute("Path");
                XmlA.Value = Path;
                rootN.Attributes.Append(XmlA);
            }

            if (ResourceIndex != null)
            {
                XmlAttribute XmlA = WriteManifestDoc.CreateAttribute("ResourceIndex");
                XmlA.Value = ResourceIndex;
                rootN.Attributes.Append(XmlA);
            }

            // Comments are appended after the attributes are set. In elements that have children,
            // they come after all child elements, so their original position among the children is
            // not kept.
            if (XmlCommentList != null)
            {
                foreach (string Comment in XmlCommentList)
                {
                    XmlComment XmlC = WriteManifestDoc.CreateComment(Comment);
                    rootN.AppendChild(XmlC);
                }
            }

            return rootN;
        }

        /// <summary>
        /// Runs two passes, first over the attributes and then over the child nodes, and checks the
        /// requirements last. Each item has its own try, so an exception on one attribute or child
        /// flags the entry and the remaining items are still read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {

                    // Matching uses the name returned by Trim_NS, not the raw attribute name.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {

                        case "Path":
                            // Assign first, then compare with the raw value. For example, "bad"
                            // rejected by the setter leaves Path null on a fresh object, so
                            // "bad".Equals(null) is false: the entry is flagged and the bad value
                            // is logged. An accepted value equals itself, so nothing is logged.
                            this.Path = attr.Value;
                            if (!attr.Value.Equals(this.Path)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "ResourceIndex":
                            // The same check applies here: "abc" fails the integer parse,
                            // ResourceIndex stays null, and the mismatch flags the entry.
                            this.ResourceIndex = attr.Value;
                            if (!attr.Value.Equals(this.ResourceIndex)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        // Any other attribute name marks the whole entry bad, not just logs it.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Child pass. Comments are kept and anything else is only logged. Unlike an unknown
            // attribute, an unknown child element does not set IsBadEntry.
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        // "#comment" is the Name that XmlNode reports for comment nodes.
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }

            }

            // Runs after both passes, so every attribute has been applied. The node's InnerText is
            // passed to the log.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Path is the only required value; ResourceIndex may be absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Path == null) return false;
            return true;
        }
    }

    /// <summary>
    /// Holds a Format element. FormatName must pass the non-empty check and StandardFormat the
    /// hexadecimal check; both are required.
    /// </summary>
    public class Format
    {
        public bool IsBadEntry = false;

        public string FormatName
        {
            get => _FormatName;
            set
            {
                // A value is stored only when it is null or Validate_NonEmpty_String accepts it.
                // Otherwise _FormatName keeps its previous value and no error is raised.
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
#pragma warning disable S1848
                    _FormatName = value;
#pragma warning restore S1848
                }
            }
        }

        public string StandardFormat
        {
            get => _StandardFormat;
            set
            {
                // The same guard, using Validate_HexadecimalCom_String. A rejected string leaves
                // _StandardFormat unchanged.
                if ((value == null) || (GeneralTypes.Statics.Validate_HexadecimalCom_String(value)))
                {
#pragma warning disable S1848
                    _StandardFormat = value;
#pragma warning restore S1848
                }
            }
        }

        private string _FormatName = null;
        private string _StandardFormat = null;


        public List<string> XmlCommentList { get; set; } = new List<string>();



        public Format(XmlNode node)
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
            FormatName = null;
            StandardFormat = null;

        }

        /// <summary>
        /// Copies both values through the setters, so they are validated again. Comments and
        /// IsBadEntry are not copied.
        /// </summary>
        public Format DeepClone()
        {
            Format result = new Format(null);

            if (_FormatName != null) result.FormatName = (string)_FormatName.Clone();
            if (_StandardFormat != null) result.StandardFormat = (string)_StandardFormat.Clone();
            return result;
        }



        /// <summary>
        /// Writes the FormatName and StandardFormat attributes only when they are set, and does not
        /// check the requirements first.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDef == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode rootN = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDef.Key, "Format", NameSpaceDef.Value);

            if (FormatName != null)
            {
                XmlAttribute XmlA = WriteManifestDoc.CreateAttribute("FormatName");
                XmlA.Value = FormatName;
                rootN.Attributes.Append(XmlA);
            }

            if (StandardFormat != null)
            {
                XmlAttribute XmlA = WriteManifestDoc.CreateAttribute("StandardFormat");
                XmlA.Value = StandardFormat;
                rootN.Attributes.Append(XmlA);
            }

            if (XmlCommentList != null)
            {
                foreach (string Comment in XmlCommentList)
                {
                    XmlComment XmlC = WriteManifestDoc.CreateComment(Comment);
                    rootN.AppendChild(XmlC);
                }
            }

            return rootN;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {

                        case "FormatName":
                            // A rejected FormatName leaves the property null, so the Equals test
                            // fails and the entry is flagged.
                            this.FormatName = attr.Value;
                            if (!attr.Value.Equals(this.FormatName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "StandardFormat":
                            // The same compare-after-assign detection for StandardFormat.
                            this.StandardFormat = attr.Value;
                            if (!attr.Value.Equals(this.StandardFormat)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Only comment children are kept. Other elements are logged without flagging the
            // entry.
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }

            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // Both values are required. For example, an element with only FormatName fails here
            // and is flagged, and a Readable parent then drops it.
            if ((this.FormatName == null) || (this.StandardFormat == null)) return false;
            return true;
        }
    }

    /// <summary>
    /// Container for ImplementedCategory children. It takes no attributes of its own and keeps only
    /// children that pass their own checks.
    /// </summary>
    public class ImplementedCategories
    {
        public bool IsBadEntry = false;


        public List<string> XmlCommentList { get; set; } = new List<string>();


        /// <summary>
        /// Filled only with children whose IsBadEntry stayed false, in document order.
        /// </summary>
        public List<ImplementedCategory> ImplementedCategoryList { get; set; } = new List<ImplementedCategory>();



        public ImplementedCategories(XmlNode node)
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
            ImplementedCategoryList.Clear();

        }

        /// <summary>
        /// Each category is copied through its own DeepClone. The container's comments and
        /// IsBadEntry are not copied.
        /// </summary>
        public ImplementedCategories DeepClone()
        {
            ImplementedCategories result = new ImplementedCategories(null);

            foreach (ImplementedCategory node in ImplementedCategoryList)
            {
                result.ImplementedCategoryList.Add(node.DeepClone());
            }
            return result;
        }



        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDef == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode rootN = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDef.Key, "ImplementedCategories", NameSpaceDef.Value);

            // Child elements are written in list order, before the stored comments.
            foreach (ImplementedCategory node in ImplementedCategoryList)
            {
                XmlNode n = node.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                rootN.AppendChild(n);
            }

            if (XmlCommentList != null)
            {
                foreach (string Comment in XmlCommentList)
                {
                    XmlComment XmlC = WriteManifestDoc.CreateComment(Comment);
                    rootN.AppendChild(XmlC);
                }
            }

            return rootN;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {

                    // The switch has only a default case, so any attribute on this element flags
                    // it.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;

                        case "ImplementedCategory":
                            // The child parses itself in its constructor. A flagged child is
                            // dropped, its InnerXml is logged, and the container is flagged too.
                            ImplementedCategory cap = new ImplementedCategory(n);
                            if (cap.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else
                            {
                                // Valid children are kept up to 4000 entries. The 4001st and any
                                // later ones are dropped, and each is logged as "Too many entries"
                                // and flags the entry.
                                if (ImplementedCategoryList.Count < 4000)
                                {
                                    ImplementedCategoryList.Add(cap);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }

            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // The limit here is lower than the 4000 kept while reading. For example, 1500 valid
            // children are all added to the list, then 1500 > 1000 fails this check: the entry is
            // flagged and logged, but the list still holds all 1500. Zero children passes.
            if (this.ImplementedCategoryList.Count > 1000) return false;
            return true;
        }
    }

    /// <summary>
    /// Holds a single ImplementedCategory element whose Id must pass the GUID check and is
    /// required.
    /// </summary>
    public class ImplementedCategory
    {
        public bool IsBadEntry = false;

        public string Id
        {
            get => _Id;
            set
            {
                // A value is stored only if it is null or Validate_GUID_String accepts it. A
                // rejected string leaves _Id unchanged, and ReadInXmlNodeData detects that through
                // the Equals comparison.
                if ((value == null) || (GeneralTypes.Statics.Validate_GUID_String(value)))
                {
#pragma warning disable S1848
                    _Id = value;
#pragma warning restore S1848
                }
            }
        }

        private string _Id = null;


        public List<string> XmlCommentList { get; set; } = new List<string>();


        public ImplementedCategory(XmlNode node)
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
            Id = null;

        }

        public ImplementedCategory DeepClone()
        {
            ImplementedCategory result = new ImplementedCategory(null);

            // Copies Id through the setter. Comments and IsBadEntry start fresh in the clone.
            if (_Id != null) result.Id = (string)_Id.Clone();
            return result;
        }



        /// <summary>
        /// Writes the Id attribute when it is set, then any stored comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDef == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode rootN = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDef.Key, "ImplementedCategory", NameSpaceDef.Value);

            if (Id != null)
            {
                XmlAttribute XmlA = WriteManifestDoc.CreateAttribute("Id");
                XmlA.Value = Id;
                rootN.Attributes.Append(XmlA);
            }

            if (XmlCommentList != null)
            {
                foreach (string Comment in XmlCommentList)
                {
                    XmlComment XmlC = WriteManifestDoc.CreateComment(Comment);
                    rootN.AppendChild(XmlC);
                }
            }

            return rootN;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {

                        case "Id":
                            this.Id = attr.Value;
                            // An Id the GUID check rejects leaves Id null, so the raw value does
                            // not equal it and the entry is flagged. ImplementedCategories then
                            // leaves it out of its list.
                            if (!attr.Value.Equals(this.Id)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }

            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // Without an Id the entry is bad, including when the attribute was present but
            // rejected.
            if (this.Id == null) return false;
            return true;
        }
    }

    /// <summary>
    /// Holds a MiscStatus element: a required OleMiscFlag attribute checked by
    /// Validate_OleMiscCom_String, plus up to 1000 Aspect children.
    /// </summary>
    public class MiscStatus
    {
        public bool IsBadEntry = false;

        public string OleMiscFlag
        {
            get => _OleMiscFlag;
            set
            {
                // A value is stored only if it is null or the validator accepts it; otherwise the
                // previous value stays.
                if ((value == null) || (GeneralTypes.Statics.Validate_OleMiscCom_String(value)))
                {
#pragma warning disable S1848
                    _OleMiscFlag = value;
#pragma warning restore S1848
                }
            }
        }

        private string _OleMiscFlag = null;


        public List<string> XmlCommentList { get; set; } = new List<string>();


        public List<Aspect> AspectList { get; set; } = new List<Aspect>();



        public MiscStatus(XmlNode node)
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
            OleMiscFlag = null;
            // Replaces AspectList with a new list instead of emptying it, so a reference to the
            // old list taken before Clear keeps its entries. XmlCommentList, by contrast, is
            // emptied in place.
            AspectList = new List<Aspect>();

        }

        public MiscStatus DeepClone()
        {
            MiscStatus result = new MiscStatus(null);

            // The flag passes through the setter again. Each Aspect is copied through its own
            // DeepClone.
            result.OleMiscFlag = OleMiscFlag;
            foreach (Aspect node in AspectList)
            {
                result.AspectList.Add(node.DeepClone());
            }
            return result;
        }



        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDef == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode rootN = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDef.Key, "MiscStatus", NameSpaceDef.Value);

            if (OleMiscFlag != null)
            {
                XmlAttribute XmlA = WriteManifestDoc.CreateAttribute("OleMiscFlag");
                XmlA.Value = OleMiscFlag;
                rootN.Attributes.Append(XmlA);
            }

            // Aspects are written after the OleMiscFlag attribute and before the comments.
            foreach (Aspect node in AspectList)
            {
                XmlNode n = node.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                rootN.AppendChild(n);
            }

            if (XmlCommentList != null)
            {
                foreach (string Comment in XmlCommentList)
                {
                    XmlComment XmlC = WriteManifestDoc.CreateComment(Comment);
                    rootN.AppendChild(XmlC);
                }
            }

            return rootN;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {

                        case "OleMiscFlag":
                            this.OleMiscFlag = attr.Value;
                            if (!attr.Value.Equals(this.OleMiscFlag)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;

                        case "Aspect":
                            // The Aspect parses itself from n. If it reports IsBadEntry, it is
                            // dropped and logged with its InnerXml, and this entry is flagged.
                            Aspect cap = new Aspect(n);
                            if (cap.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else
                            {
                                // Valid Aspects are kept up to 1000. The 1001st and later ones are
                                // dropped, and each is logged and flags the entry.
                                if (AspectList.Count < 1000)
                                {
                                    AspectList.Add(cap);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }

            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // A missing or rejected OleMiscFlag fails this check. Reading keeps at most 1000
            // Aspects, but AspectList is public, so entries added outside ReadInXmlNodeData can
            // push the count past 1000 and fail the count test.
            if ((this.OleMiscFlag == null) || (this.AspectList.Count > 1000)) return false;
            return true;
        }
    }

    /// <summary>
    /// Container for Format children that needs at least one valid Format. Its element name is not
    /// fixed but supplied to CreateNode.
    /// </summary>
    public class Readable
    {
        public bool IsBadEntry = false;


        public List<string> XmlCommentList { get; set; } = new List<string>();


        public List<Format> FormatList { get; set; } = new List<Format>();



        public Readable(XmlNode node)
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
            // Like MiscStatus, this replaces FormatList with a new list rather than clearing the
            // existing one.
            FormatList = new List<Format>();

        }

        /// <summary>
        /// Copies each Format through its own DeepClone. Comments are not copied.
        /// </summary>
        public Readable DeepClone()
        {
            Readable result = new Readable(null);

            foreach (Format node in FormatList)
            {
                result.FormatList.Add(node.DeepClone());
            }
            return result;
        }



        /// <summary>
        /// NodeName becomes the element's local name, so the same class can write elements with
        /// different names. No attributes are written, only the Format children and then the
        /// comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDef == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                NameSpaceDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode rootN = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDef.Key, NodeName, NameSpaceDef.Value);

            foreach (Format node in FormatList)
            {
                XmlNode n = node.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                rootN.AppendChild(n);
            }

            if (XmlCommentList != null)
            {
                foreach (string Comment in XmlCommentList)
                {
                    XmlComment XmlC = WriteManifestDoc.CreateComment(Comment);
                    rootN.AppendChild(XmlC);
                }
            }

            return rootN;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {

                        // Readable accepts no attributes; any attribute flags it.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {

                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;

                        case "Format":
                            // The Format parses itself. A Format missing either required value is
                            // dropped and logged, and this entry is flagged. Unlike the other
                            // containers, there is no cap on the count.
                            Format cap = new Format(n);
                            if (cap.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else
                            {
                                this.FormatList.Add(cap);
                            }
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }

            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // At least one Format must survive. For example, a single Format without
            // StandardFormat is dropped, the list stays empty, and this check fails too, so the
            // entry gets both a bad-value log and a requirements log.
            if (this.FormatList.Count < 1) return false;
            return true;
        }
    }

}
