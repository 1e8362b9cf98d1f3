/*
 * Holds an ImplementedCategories element as a list of ImplementedCategory children plus its
 * comments. Reading builds each child through the ImplementedCategory constructor. Children that
 * come back flagged are left out of the list and flag this parent instead, and unknown attributes
 * or elements are logged and flagged. CreateNode writes the com-prefixed element, then each
 * child's own node, then the comments. DeepClone copies the list by cloning each child.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
    public class ImplementedCategories
    {
        public bool IsBadEntry = false;

        #region Comments
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion Comments


        #region ImplementedCategory
        /// <summary>
        /// Holds only children that read without IsBadEntry, in the order they appear in the source
        /// document.
        /// </summary>
        public List<ImplementedCategory> ImplementedCategoryList { get; set; } = new List<ImplementedCategory>();
        #endregion ImplementedCategory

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

        public ImplementedCategories DeepClone()
        {
            // Children are cloned one by one, so the copy shares no ImplementedCategory objects;
            // comments and IsBadEntry are not carried over.
            ImplementedCategories duplicate = new ImplementedCategories(null);

            foreach (ImplementedCategory entryItem in ImplementedCategoryList)
            {
                duplicate.ImplementedCategoryList.Add(entryItem.DeepClone());
            }

            return duplicate;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (match == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, match.Key, "ImplementedCategories", match.Value);

            // Child elements are written before comments, so comments end up after all categories
            // whatever their original position.
            foreach (ImplementedCategory item in ImplementedCategoryList)
            {
                XmlNode xmlItemNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlNode.AppendChild(xmlItemNode);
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


        /// <summary>
        /// An exception from a child's constructor or from logging is caught per child, so later
        /// siblings are still read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // This element takes no attributes: every attribute, whatever its name,
                    // reaches the default case and flags the entry.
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

            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Child names pass through Trim_NS before matching, so a prefixed
                    // ImplementedCategory element is still recognised.
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(child.InnerText));
                            break;
                        case "ImplementedCategory":
                            // A rejected child is logged with its inner XML and dropped, so the
                            // list never holds a flagged entry, while this parent is flagged.
                            ImplementedCategory item = new ImplementedCategory(child);
                            if (item.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                ImplementedCategoryList.Add(item);
                            }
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

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }




        /// <summary>
        /// No requirement is checked, so an empty ImplementedCategories element passes and the call
        /// in ReadInXmlNodeData never flags.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;    //Success
        }
    }
}
