/*
 * Holds one MediaPlayBack manifest element as a list of Codec children plus any XML comments. It
 * is read from an XmlNode and written back into a new document. The constructor clears all state
 * and then parses the node. Each unknown attribute, unknown child, rejected Codec or count problem
 * is logged and sets IsBadEntry instead of throwing. CreateNode rebuilds the element by asking
 * each Codec for its own node, and the two CLSID searches likewise pass the question to the
 * codecs. After parsing, the element must hold between 1 and 100 codecs.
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
    public class MediaPlayBack
    {
        // MediaPlayBack
        //		* Unknown Child Elements Are Not Permitted.
        //		* 1 - 100 Codecs


        // Public Vars
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<String>();                     // '#Comment'                   - Optional.

        //	Codecs
        //		* 1 - 100
        public List<Codec> CodecList { get; set; } = new List<Codec>();


        #region == Constructors ==
        /// <summary>
        /// A null node gives an empty instance with IsBadEntry false; DeepClone uses this to get a
        /// blank object to fill.
        /// </summary>
        public MediaPlayBack(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion


        #region == Methods ==
        /// <summary>
        /// The existing lists are emptied in place rather than replaced, so a list reference a
        /// caller took from CodecList or XmlCommentList is emptied as well.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            CodecList.Clear();
        }

        /// <summary>
        /// Only the codecs are copied, each through its own DeepClone; the clone starts with no XML
        /// comments and IsBadEntry false, whatever this instance holds.
        /// </summary>
        public MediaPlayBack DeepClone()
        {
            MediaPlayBack clone = new MediaPlayBack(null);

            foreach (Codec i in CodecList) {
                clone.CodecList.Add(i.DeepClone());
            }

            return clone;
        }


        // Search For CLSID References.     Recurse Through Child Nodes.
        // Return True When Found.
        public bool HasClsidReference(string clsid)
        {
            // Stops at the first codec that reports the CLSID; an empty CodecList gives false.
            foreach (Codec i in CodecList) {
                if (i.HasClsidReference(clsid)) {
                    return true;
                }
            } 
            return false;
        }

        // Search For CLSID Definitions. Recurse Through Child Nodes.
        // Return True When Found
        public bool HasClsidDefinition(string clsid)
        {
            // Same short-circuit as the reference search, but each codec is asked for a definition
            // instead.
            foreach (Codec i in CodecList) {
                if (i.HasClsidDefinition(clsid)) {
                    return true;
                }
            } 
            return false;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the prefix bound to the uap namespace URI; when none is registered yet, it
            // is added under the prefix uap and then looked up again.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "MediaPlayBack", ns.Value);



            if (CodecList != null)
            {
                // Codec nodes are appended before any comment, so comments that sat between codecs
                // in the source end up after all of them in the written element.
                foreach (Codec item in CodecList)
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
            // MediaPlayBack takes no attributes: every attribute reaches the default branch, is
            // logged as unknown and marks the entry bad.
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    string AttributeName = item.Name.Trim_NS();
                    switch (AttributeName)
                    {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }



            // Each child is handled inside its own try, so an exception from one child is logged
            // and flagged without stopping the others from being read.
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

                        // A Codec that flags itself bad is logged and dropped. A good one is kept
                        // only while fewer than 100 are held: at Count 99 it is added, and the
                        // next good one at Count 100 is logged as too many and discarded.
                        case "Codec":
                            Codec newCodec = new Codec(subNode);
                            if (newCodec.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            else if (CodecList.Count() < 100)
                            {
                                CodecList.Add(newCodec);
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name);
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

            // Runs after every child has been read; if no codec was accepted, for example because
            // each one was bad, the element is flagged a second time for missing requirements.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }







        // Verify All Child Elements and Required Attributes Exist
        private bool VerifyRequirements()
        {
            // The range is inclusive: 0 codecs returns false, while 1 or 100 return true.
            if (CodecList.Count < 1 ||
                CodecList.Count > 100 ) {
                    return false;
            }
            return true;
        }
        #endregion
    }
}
