/*
 * Holds a MiscStatus element: an optional OleMiscFlag attribute, a list of Aspect children and any
 * comments. Reading checks OleMiscFlag through its validating setter and builds each Aspect from
 * its child node. An Aspect is kept only if it isn't flagged and fewer than 1000 are already held.
 * Anything rejected flags IsBadEntry here and is logged through RepackageMsix. CreateNode writes
 * the com-prefixed element with the attribute, then every Aspect's node, then the comments;
 * DeepClone copies the flag and clones each Aspect.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
    public class MiscStatus
    {
        public bool IsBadEntry = false;

        #region Comments
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion Comments


        #region OleMiscFlag
        private string _OleMiscFlag = null;
        public string OleMiscFlag
        {
            get { return _OleMiscFlag; }
            set
            {
                // Only null or a value Validate_OleMiscCom_String accepts is stored; anything else
                // is ignored silently and the old value stays.
                if (value == null || GeneralTypes.Statics.Validate_OleMiscCom_String(value))
                {
                    _OleMiscFlag = value;
                }
            }
        }
        #endregion OleMiscFlag

        #region Aspect
        /// <summary>
        /// Filled during reading with accepted Aspect children only, capped at 1000.
        /// </summary>
        public List<Aspect> AspectList { get; set; } = new List<Aspect>();
        #endregion Aspect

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

            AspectList.Clear();
        }

        public MiscStatus DeepClone()
        {
            // Built from an empty instance. OleMiscFlag is copied and each Aspect is cloned, so
            // the copy shares no Aspect objects, but its comments and IsBadEntry start fresh.
            MiscStatus duplicate = new MiscStatus(null);

            if (_OleMiscFlag != null)
            {
               duplicate.OleMiscFlag = (String)_OleMiscFlag.Clone();
            }

            foreach (Aspect entryItem in AspectList)
            {
                duplicate.AspectList.Add(entryItem.DeepClone());
            }

            return duplicate;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Adds the com namespace under the "com" prefix when its URI is not yet registered,
            // then looks it up again for the element's prefix and URI.
            NameSpace match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (match == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, match.Key, "MiscStatus", match.Value);

            if (OleMiscFlag != null)
            {
                XmlAttribute xmlAttr = WriteManifestDoc.CreateAttribute("OleMiscFlag");
                xmlAttr.Value = OleMiscFlag;
                xmlNode.Attributes.Append(xmlAttr);
            }


            // Aspects are written before comments, so comments land after the last Aspect
            // regardless of where they appeared.
            if (AspectList != null)
            {
                foreach (Aspect item in AspectList)
                {
                    XmlNode xmlItemNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlNode.AppendChild(xmlItemNode);
                }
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
                    // OleMiscFlag is optional. When it is present but rejected by the setter, the
                    // stored value stays null and the comparison below flags the entry.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "OleMiscFlag":
                            OleMiscFlag = attr.Value;
                            if (!(attr.Value.Equals(OleMiscFlag)))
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
                    // Element names are matched after Trim_NS: comments are kept, Aspect is
                    // parsed, and anything else is unknown.
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(child.InnerText));
                            break;
                        case "Aspect":
                            Aspect item = new Aspect(child);
                            // A flagged Aspect is logged with its inner XML and dropped rather
                            // than added.
                            if (item.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                // Caps the list at 1000. With 1000 already held, the 1001st and
                                // every later valid Aspect is rejected, flagged and logged as too
                                // many entries.
                                if (AspectList.Count < 1000)
                                {
                                    AspectList.Add(item);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", child.Name);
                                }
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
        /// Fails only when more than 1000 Aspects are held; a missing OleMiscFlag and an empty
        /// AspectList are both allowed.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (AspectList.Count > 1000)
            {
                return false;
            }

            return true;    //Success
        }
    }
}
