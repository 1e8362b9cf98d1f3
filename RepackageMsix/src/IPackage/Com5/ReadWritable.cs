/*
 * Parses a com5 element whose only allowed children are Format elements, keeps the accepted Format
 * objects and XML comments, and writes them back under an element name the caller picks. The
 * constructor calls Clear and then ReadInXmlNodeData. Parsing validates attributes and children,
 * logs each problem through the RepackageMsix event-log helpers, and sets IsBadEntry instead of
 * throwing. CreateNode registers the com5 namespace in the shared NameSpaces list if it is absent,
 * then has each Format build its own child node.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    public class ReadWritable
    {
        /// <summary>
        /// Only Clear resets this to false; parsing can set it but never clears it.
        /// </summary>
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<System.String>();
        public List<Format> FormatList { get; set; } = new List<Com5.Format>();

        /// <summary>
        /// Passing null gives an empty instance, which DeepClone uses to build its copy without
        /// parsing anything.
        /// </summary>
        public ReadWritable(XmlNode node)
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
            // FormatList gets a new list while XmlCommentList is emptied in place, so a FormatList
            // reference taken earlier keeps its old items.
            FormatList = new List<Format>();
        }

        public ReadWritable DeepClone()
        {
            // Only Format entries are copied, each through its own DeepClone; comments and
            // IsBadEntry start from the cleared state.
            ReadWritable rc = new ReadWritable(null);
            foreach (Format item in this.FormatList)
            { rc.FormatList.Add(item.DeepClone()); }
            return rc;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // The first writer that needs the namespace registers it under the prefix "com5";
            // later calls reuse whatever entry already holds that URI.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var me = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, NodeName, ns.Value);
            // Children are appended before comments, so every comment ends up after all Format
            // elements, wherever it stood in the source.
            foreach (var item in this.FormatList)
            {
                var node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                me.AppendChild(node);
            }
            if (XmlCommentList != null)
            {
                foreach (String comment in XmlCommentList)
                {
                    var aa = WriteManifestDoc.CreateComment(comment);
                    me.AppendChild(aa);
                }
            }
            return me;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element takes no attributes, so every attribute is logged as unknown and marks
            // the entry bad.
            foreach (XmlAttribute at in node.Attributes) // Process each attribute
            {
                try
                {
                    string attributeName = GeneralTypes.Statics.Trim_NS(at.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(at.Name, at.Value, node.Name);
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }
            foreach (XmlNode nd in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(nd.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(nd.InnerText));
                            break;
                        // A Format whose own parse failed is logged with its inner XML and
                        // dropped.
                        case "Format":
                            Com5.Format fmt = new Com5.Format(nd);
                            if (fmt.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nd.Name, nd.InnerXml);
                            }
                            else
                            {
                                FormatList.Add(fmt);
                            }
                            break;
                        // Unknown child elements are logged but, unlike unknown attributes, leave
                        // IsBadEntry unchanged.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nd.Name);
                            break;
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// At least one accepted Format is required; an element with none, or with every Format
        /// rejected, fails.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (1 > FormatList.Count)
            { return false; }
            return true;
        }
    }
}
