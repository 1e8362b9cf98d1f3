/*
 * Holds one ImplementedCategory element: an Id attribute, which must pass Validate_GUID_String,
 * and any comments inside it. Reading flags IsBadEntry for a rejected or missing Id, unknown
 * attributes and any non-comment child, logging each through RepackageMsix. ImplementedCategories
 * discards instances that end up flagged. CreateNode writes the element under the com namespace
 * prefix, with the Id attribute when it is set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
    public class ImplementedCategory
    {
        /// <summary>
        /// Read by ImplementedCategories right after construction to decide whether to keep this
        /// instance.
        /// </summary>
        public bool IsBadEntry = false;

        #region Comments
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion Comments

        #region Id
        private string _Id = null;
        public string Id
        {
            get { return _Id; }
            set
            {
                // Values the validator rejects are ignored with no exception, leaving the previous
                // Id; null is let through so Clear can reset the field.
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _Id = value;
                }
            }
        }
        #endregion Id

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
            // The copy is built from an empty instance and only Id is carried over, so its
            // comments are empty and its IsBadEntry is false.
            ImplementedCategory duplicate = new ImplementedCategory(null);

            if (_Id != null)
            {
               duplicate.Id = (String)_Id.Clone();
            }

            return duplicate;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the com namespace under the "com" prefix only when its URI isn't already
            // listed, then uses the stored prefix and URI for the element.
            NameSpace match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (match == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, match.Key, "ImplementedCategory", match.Value);

            if (Id != null)
            {
                XmlAttribute xmlAttr = WriteManifestDoc.CreateAttribute("Id");
                xmlAttr.Value = Id;
                xmlNode.Attributes.Append(xmlAttr);
            }


            if (XmlCommentList != null)
            {
                foreach (String commentItem in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(commentItem);
                    xmlNode.AppendChild(xmlComment);
                }
            }

            return xmlNode;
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
                            Id = attr.Value;
                            // The setter may have dropped the value, so comparing the read text
                            // with Id detects a rejected GUID; Id then stays null and the entry is
                            // flagged.
                            if (!(attr.Value.Equals(Id)))
                            {
                                IsBadEntry = true;
                            }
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

            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Child names are matched raw, so only comment nodes pass; any element or text
                    // child flags the entry.
                    switch (child.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(child.InnerText));
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Runs last, so an Id that was rejected or absent is reported, with the node's inner
            // text, once all attributes are read.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Id == null)
            {
                return false;
            }

            return true;    //Success
        }
    }
}
