/*
 * Reads one desktop7 ShadowCopyExcludeFile entry with Name, File and Recursive attributes, plus
 * any XML comments inside it. The constructor clears the object and, given a node, reads the
 * attributes through validating setters and keeps the comment children. It then checks that Name
 * and File are present, setting IsBadEntry and logging on any problem. CreateNode writes the same
 * data back as a desktop7 element with unprefixed attributes, followed by the saved comments.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop7
{
    public class ShadowCopyExcludeFile
    {
        /// <summary>
        /// Set during reading on any refused or unknown attribute, exception or missing
        /// requirement; Clear resets it.
        /// </summary>
        public bool IsBadEntry = false; //Don't write bad entries out

        private string? _Name;
        private string? _File;
        private string? _Recursive;

        public string? Name {
            get => _Name;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Name = value;
                }
            }
        }
        /// <summary>
        /// File is checked with Validate_ShadowCopyExcludeFile_String rather than a general string
        /// check.
        /// </summary>
        public string? File {
            get => _File;
            set {
                if ((value == null) || Statics.Validate_ShadowCopyExcludeFile_String(value))
                {
                    _File = value;
                }
            }
        }
        /// <summary>
        /// Recursive keeps the text as given, not a parsed bool, and accepts it only when
        /// Convert_To_Boolean returns non-null. A null result or an exception during conversion
        /// leaves the previous value, so ReadInXmlNodeData sees the mismatch and flags the
        /// attribute.
        /// </summary>
        public string? Recursive {
            get => _Recursive;
            set {
                if (value == null)
                {
                    _Recursive = value;
                    return;
                }
                try
                {
                    if (GeneralTypes.Statics.Convert_To_Boolean(value) != null)
                    {
                        _Recursive = value;
                    }
                }
                catch
                {
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// A null node gives an empty entry; DeepClone builds its copy this way.
        /// </summary>
        public ShadowCopyExcludeFile(XmlNode? node)
        { // Clear
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// Null passes every setter, so all three attributes end up null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Name =
                (string?)null;
            File =
                (string?)null;
            Recursive =
                (string?)null;
        }

        /// <summary>
        /// Values are copied through the setters and checked again. The copy gets no comments and
        /// has IsBadEntry false.
        /// </summary>
        public ShadowCopyExcludeFile DeepClone()
        {
            ShadowCopyExcludeFile t = new ShadowCopyExcludeFile(null);
            if (_Name != null)
            {
                t.Name = (string)_Name.Clone();
            }
            if (_File != null)
            {
                t.File = (string)_File.Clone();
            }
            if (_Recursive != null)
            {
                t.Recursive = (string)_Recursive.Clone();
            }
            return t;
        }

        /// <summary>
        /// Registers the desktop7 namespace when it is missing, then writes Name, File and
        /// Recursive, in that order and only when set, and appends the saved comments as comment
        /// children.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Add namespace
            NameSpace curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            if (curNS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", Desktop7.DeclareNameSpace.uri);
                curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            }
            //
            //Each "node" is a XmlElement
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, curNS.Key, "ShadowCopyExcludeFile", curNS.Value);
            //
            //Each XmlElement may have attributes and/or text "child node"(s).
            if (Name != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("Name");
                typeAttribute.Value = Name;
                node.Attributes!.Append(typeAttribute);
            }
            if (File != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("File");
                typeAttribute.Value = File;
                node.Attributes!.Append(typeAttribute);
            }
            if (Recursive != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("Recursive");
                typeAttribute.Value = Recursive;
                node.Attributes!.Append(typeAttribute);
            }
            if (XmlCommentList != null)
            {
                foreach (var obj in XmlCommentList)
                {
                    XmlComment newNode = WriteManifestDoc.CreateComment(obj);
                    node.AppendChild(newNode);
                }
            }
            //
            return node;
        }

        /// <summary>
        /// Grab the values from the XmlNode
        /// </summary>
        /// <param name="node"></param>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute is stored through its setter and then compared with the source text.
            // For example, if Convert_To_Boolean gives null for a Recursive value, Recursive stays
            // null, the comparison fails, and the entry is flagged and logged.
            foreach (XmlAttribute attribute in node.Attributes!)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "Name":
                            Name = attribute.Value;
                            if (!(attribute.Value.Equals(Name)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "File":
                            File = attribute.Value;
                            if (!(attribute.Value.Equals(File)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "Recursive":
                            Recursive = attribute.Value;
                            if (!(attribute.Value.Equals(Recursive)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        // Any attribute other than Name, File or Recursive marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes!)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;
                        // Unknown child elements are only logged and do not set IsBadEntry;
                        // exceptions while reading a child still do.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            // Checked after all attributes are read, so a refused Name or File is reported here a
            // second time.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText );
            }
        }

        /// <summary>
        /// Make sure required attributes/elements/elements' children are here
        /// </summary>
        /// <returns></returns>
        private bool VerifyRequirements()
        {
            // Name and File are required; Recursive is optional.
            if (Name == null)
            {
                return false;
            }
            if (File == null)
            {
                return false;
            }
            return true;
        }
    }
}
