/*
 * Models one ShowNameOnTiles manifest element as a list of ShowOn children plus XML comments, read
 * from an XmlNode and rebuilt by CreateNode. Each ShowOn parses itself. A bad one is logged and
 * left out, and the parent sets IsBadEntry. After parsing, the element must hold between one and
 * four ShowOn entries or it is flagged for missing requirements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap
{
    public class ShowNameOnTiles
    {
        // Public Vars
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<String>();                     // '#Comment'                   - Optional.

        //	ShowOn                       - (Required) Min Occurrences = 1. Max Occurrences = 4.
        public List<ShowOn> ShowOnList { get; set; } = new List<ShowOn>();






        #region == Constructors ==
        /// <summary>
        /// A null node gives an empty instance, which DeepClone uses as a blank copy target.
        /// </summary>
        public ShowNameOnTiles(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion


        #region == Methods ==
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ShowOnList.Clear();
        }

        /// <summary>
        /// Only the ShowOn entries are copied, each through its own DeepClone; the clone has no
        /// comments and IsBadEntry false.
        /// </summary>
        public ShowNameOnTiles DeepClone()
        {
            ShowNameOnTiles clone = new ShowNameOnTiles(null);

            foreach (ShowOn i in ShowOnList) {
                clone.ShowOnList.Add(i.DeepClone());
            }

            return clone;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the uap namespace under the prefix uap when it is not yet known, then
            // looks it up again.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ShowNameOnTiles", ns.Value);



            // ShowOn nodes are written before any comment, regardless of their order in the
            // source.
            if (ShowOnList != null)
            {
                foreach (ShowOn item in ShowOnList)
                {
                    XmlNode subNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(subNode);
                }
            }

            if (XmlCommentList != null)
            {
                foreach (String i in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(i);
                    node.AppendChild(commentNode);
                }
            }
            return node;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            // Attribute names are only trimmed here and never matched, so any attribute is dropped
            // without a log entry; only an exception flags the entry.
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    string AttributeName = item.Name.Trim_NS();
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }



            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    string NodeName = subNode.Name.Trim_NS();
                    switch (NodeName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        case "ShowOn":
                            // A good ShowOn is added without a cap here; a count above four is
                            // caught after the loop by VerifyRequirements, not at add time.
                            ShowOn newShowOn = new ShowOn(subNode);
                            if (newShowOn.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            else
                            {
                                ShowOnList.Add(newShowOn);
                            }
                            break;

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

            // With five good ShowOn children, all five stay in the list but the entry is flagged;
            // with none, for example when every ShowOn was bad, it is flagged as well.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }







        // Verify All Child Elements and Required Attributes Exist
        private bool VerifyRequirements()
        {
            // The allowed range is 1 to 4 inclusive: 0 or 5 returns false.
            if (ShowOnList.Count < 1 ||
                ShowOnList.Count > 4 ) {
                    return false;
            }
            return true;
        }
        #endregion
    }
}
