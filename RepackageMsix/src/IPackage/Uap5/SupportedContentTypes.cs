/*
 * Models a uap5 SupportedContentTypes element, a wrapper that accepts no attributes and holds up
 * to 1000 ContentType children plus comments. Reading builds a ContentType from each child element
 * and keeps only clean ones while the cap allows. It flags the entry for every attribute, unknown
 * child, bad or surplus ContentType, or exception. CreateNode writes the children and then the
 * comments under the uap5 namespace, and the CLSID queries ask each ContentType in turn.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Xml;
using RepackageMsix.Statics;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Uap5
{
    // V6 manifest, Schemas\Extensions\uap5\uap5_Extensions.xsd
    public class SupportedContentTypes
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds only ContentType entries that parsed cleanly, at most 1000 of them.
        /// </summary>
        public List<ContentType> ContentTypeList { get; set; } = new List<ContentType>();

        public SupportedContentTypes(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ContentTypeList.Clear();
        }
        /// <summary>
        /// Each ContentType is copied by its own DeepClone; comments and IsBadEntry are not carried
        /// over.
        /// </summary>
        public SupportedContentTypes DeepClone()
        {
            SupportedContentTypes clone = new SupportedContentTypes(null);
            foreach (ContentType item in ContentTypeList)
                clone.ContentTypeList.Add(item.DeepClone());
            return clone;
        }
        /// <summary>
        /// Returns true at the first ContentType that refers to the CLSID; an empty list gives
        /// false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (ContentType item in ContentTypeList)
                if (item.HasClsidReference(clsid))
                    return true;
            return false;
        }
        /// <summary>
        /// Same walk, asking each ContentType whether it defines the CLSID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (ContentType item in ContentTypeList)
                if (item.HasClsidDefinition(clsid))
                    return true;
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the uap5 namespace by URI, adding it under uap5 if absent; each ContentType's
            // CreateNode receives the same list.
            NameSpace uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (uProtocol_NS == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode xmlOut = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "SupportedContentTypes", uProtocol_NS.Value);
            if (ContentTypeList != null)
            {
                // Content types are written in list order, and comments follow all of them.
                foreach (ContentType item in ContentTypeList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlOut.AppendChild(child);
                }
            }
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(comment);
                    xmlOut.AppendChild(commentNode);
                }
            }
            return xmlOut;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    // The switch has only a default branch, so every attribute, whatever its name,
                    // is logged and marks the entry bad.
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                                break;
                            }
                        case "ContentType":
                            {
                                // The ContentType parses its node in its constructor; a bad one is
                                // logged and dropped.
                                ContentType Temp = new ContentType(item);
                                if (Temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerText);
                                }
                                else
                                {
                                    // Cap check: with 999 stored, the next entry is accepted as
                                    // the 1000th. With 1000 stored, that entry and every later one
                                    // is logged as Too many entries and dropped, and the wrapper
                                    // is flagged.
                                    if (ContentTypeList.Count() >= 1000)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                    else
                                    {
                                        ContentTypeList.Add(Temp);
                                    }
                                }
                                break;
                            }
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // VerifyRequirements always succeeds, so an element with no ContentType children is
            // not flagged for that reason.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
