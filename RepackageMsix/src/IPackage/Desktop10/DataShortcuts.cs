/*
 * Holds a desktop10 DataShortcuts element as a list of DataShortcut children, read from an XmlNode
 * and written back by CreateNode. Reading keeps only the children that DataShortcut leaves
 * unflagged; each rejected child sets IsBadEntry and is logged. Children with any other name are
 * skipped without notice. VerifyRequirements then needs at least one kept child and rechecks each
 * one.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop10
{
    public class DataShortcuts
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Only entries whose IsBadEntry was false at read time are added here.
        /// </summary>
        public List<DataShortcut> DataShortcutList { get; set; } = new List<DataShortcut>();
        public bool IsBadEntry;

        public DataShortcuts(XmlNode node)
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
            DataShortcutList.Clear();
        }

        /// <summary>
        /// Clones each DataShortcut into a fresh list. XmlCommentList and IsBadEntry are not
        /// carried over.
        /// </summary>
        public DataShortcuts DeepClone()
        {
            DataShortcuts newNode = new DataShortcuts(null);
            newNode.DataShortcutList = new List<DataShortcut>();
            foreach (DataShortcut targetNode in DataShortcutList)
            {
                newNode.DataShortcutList.Add(targetNode.DeepClone());
            }
            return newNode;
        }

        /// <summary>
        /// Comments are appended before the DataShortcut children, so they appear first inside the
        /// element. Each child's CreateNode receives the same NameSpaces list and may add the uap10
        /// namespace to it.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsDefinition == null)
            {
                NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri);
                nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode targetNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                nsDefinition.Key, "DataShortcuts", nsDefinition.Value);
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
                    targetNode.AppendChild(xmlComment);
                }
            }
            foreach (DataShortcut targetDataShortcut in DataShortcutList)
            {
                XmlNode thisNode = targetDataShortcut.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                targetNode.AppendChild(thisNode);
            }
            return targetNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // ChildNodes includes comments and text. The switch has no default, so those nodes and
            // unknown elements are ignored, and XmlCommentList is not filled.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                    {
                        case "DataShortcut":
                            DataShortcut test = new DataShortcut(subNode);
                            if (test.IsBadEntry)
                            {
                                IsBadEntry = true;
                                // The rejected child is logged with its inner XML and left out.
                                // For example, three DataShortcut children with one bad among them
                                // give a list of two and IsBadEntry true.
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            else
                            {
                                DataShortcutList.Add(test);
                            }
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
            // An element with no usable DataShortcut fails here and is logged as missing
            // requirements. This includes an element whose children were all rejected.
            if (DataShortcutList.Count < 1)
            {
                return false;
            }
            foreach (DataShortcut targetData in DataShortcutList)
            {
                if (!targetData.VerifyRequirements())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
