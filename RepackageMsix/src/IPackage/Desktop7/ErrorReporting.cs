/*
 * Holds a parsed ErrorReporting manifest element: its RuntimeExceptionHelperModule children and
 * any XML comments found inside it. The constructor clears state and, when given a node, reads it.
 * Each child module is built from its own node and kept only if it did not flag itself bad;
 * otherwise this object is flagged through IsBadEntry instead. CreateNode writes the kept modules
 * back as child elements under the desktop7 namespace, followed by the saved comments. DeepClone
 * gives a new instance holding cloned modules.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using static RepackageMsix.RepackageMsix;

namespace RepackageMsix.IPackage.Desktop7
{
    public class ErrorReporting
        {
        /// <summary>
        /// Comment texts read from inside the element, in document order. CreateNode emits them
        /// after all module children, so their original position among the elements is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>() ;
     
        public List<RuntimeExceptionHelperModule> RuntimeExceptionHelperModuleList { get; set; } = new List<RuntimeExceptionHelperModule>();

        /// <summary>
        /// Set whenever reading meets something it rejects. A parent checks it after construction
        /// to decide whether to keep this object.
        /// </summary>
        public bool IsBadEntry = false;

        public ErrorReporting(XmlNode node)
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
            RuntimeExceptionHelperModuleList = new List<RuntimeExceptionHelperModule>();
        }

        public ErrorReporting DeepClone()
        {
            // Passing null skips reading, so the copy starts empty. Only the module list is
            // filled, so the source's comments and IsBadEntry are not carried over.
            ErrorReporting var = new ErrorReporting(null);

            foreach (var item in RuntimeExceptionHelperModuleList)
            {
                var.RuntimeExceptionHelperModuleList.Add(item.DeepClone());
            }

            return var;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName = "ErrorReporting")
        {
            // Looks up the prefix registered for the desktop7 URI and registers it as desktop7 on
            // first use, so later elements reuse it. NS.Key is passed as the prefix and NS.Value
            // as the namespace URI.
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode elem = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, NodeName, NS.Value);

            //Add Children to Node

            foreach (var item in RuntimeExceptionHelperModuleList)
            {
                XmlNode newnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                elem.AppendChild(newnode);
            }

            //Add Comments to Node
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment c = WriteManifestDoc.CreateComment(item);
                    elem.AppendChild(c);
                }
            }



            return elem;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element takes no attributes. Every attribute, whatever its name, marks the
            // object bad and is reported as unknown.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attr = attribute.Name.Trim_NS();
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            foreach (XmlNode childnode in node.ChildNodes)
            {
                // Each child is handled in its own try block, so one failing child is reported and
                // the remaining children are still read.
                try
                {
                    switch (childnode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
                            break;
                        case "RuntimeExceptionHelperModule":
                            RuntimeExceptionHelperModule newrtehm = new RuntimeExceptionHelperModule(childnode);
                            if (newrtehm.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            else
                            {
                                // Caps the list at 10000 modules. Once it holds 10000, each
                                // further valid module (for example the 10001st child) is rejected
                                // and the object is flagged.
                                if (RuntimeExceptionHelperModuleList.Count >= 10000)
                                {
                                    IsBadEntry = true;
                                    DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, "Too many entries");
                                }
                                else
                                {
                                    RuntimeExceptionHelperModuleList.Add(newrtehm);
                                }
                            }
                            break;
                        // Unknown child elements are reported but, unlike unknown attributes, do
                        // not set IsBadEntry.
                        default:
                            DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// Runs after reading. Only a module count above 10000 makes it fail.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (RuntimeExceptionHelperModuleList.Count > 10000)
            {
                return false;
            }

            return true;

        }
    }
}
