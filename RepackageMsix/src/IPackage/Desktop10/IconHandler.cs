/*
 * Holds one desktop10 IconHandler element, whose only attribute is a class ID validated as a GUID.
 * Reading records the Clsid attribute and logs and flags any other attribute. It keeps child
 * comments in XmlCommentList through FormatComment, flags any other child, and then requires a
 * valid Clsid. CreateNode writes the element back with the comments as children, and
 * HasClsidReference lets callers match the stored class ID.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop10
{
    public class IconHandler
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _Clsid = null;
        /// <summary>
        /// Non-null values are stored only if Validate_GUID_String accepts them. A rejected value
        /// leaves the old one in place.
        /// </summary>
        public string Clsid
        {
            get
            {
                return _Clsid;
            }
            set
            {
                if (value == null)
                {
                    _Clsid = value;
                }
                else if (GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _Clsid = value;
                }
            }
        }
        /// <summary>
        /// Set during reading by any rejected or unknown attribute, unexpected child, exception or
        /// missing Clsid.
        /// </summary>
        public bool IsBadEntry;

        public IconHandler(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }


        /// <summary>
        /// Resets IsBadEntry and Clsid only; XmlCommentList keeps any entries it had.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            _Clsid = null;
        }


        /// <summary>
        /// The clone gets the Clsid through the validating setter, but neither the comments nor
        /// IsBadEntry.
        /// </summary>
        public IconHandler DeepClone()
        {
            IconHandler newNode = new IconHandler(null);
            if (_Clsid != null)
            {
                newNode.Clsid = (string)_Clsid.Clone();
            }
            return newNode;
        }


        /// <summary>
        /// Compares both strings in lower case, so GUID case does not matter. A null _Clsid matches
        /// nothing; clsid must be non-null, or ToLower throws.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (_Clsid != null && _Clsid.ToLower().Equals(clsid.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for any clsid, so this element never counts as defining a class ID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsDefinition == null)
            {
                NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri);
                nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode targetNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                nsDefinition.Key, "IconHandler", nsDefinition.Value);
            if (Clsid != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("Clsid");
                imageAttribute.Value = Clsid;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
                    targetNode.AppendChild(xmlComment);
                }
            }
            return targetNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute subNode in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                    {
                        case "Clsid":
                            Clsid = subNode.Value;
                            // If Validate_GUID_String rejected the value, Clsid stays null and the
                            // comparison fails, which flags the entry.
                            if (!subNode.Value.Equals(Clsid))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(subNode.Name, subNode.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Walks child nodes after the attributes. The switch uses the raw node name, so a
            // comment is recognized by its "#comment" name.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;
                        // Any child other than a comment marks the entry bad, including text,
                        // whose node name is "#text".
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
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

        /// <summary>
        /// Public, so callers can recheck the entry. Clsid must be set and must pass the GUID check
        /// again.
        /// </summary>
        public bool VerifyRequirements()
        {
            if (Clsid == null)
            {
                return false;
            }
            if (!GeneralTypes.Statics.Validate_GUID_String(Clsid))
            {
                return false;
            }
            return true;
        }
    }
}
