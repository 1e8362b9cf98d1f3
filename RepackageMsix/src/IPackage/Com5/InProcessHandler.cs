/*
 * Models one com5 InProcessHandler manifest element: its Path attribute and its Class,
 * InProcessHandlerDll and ClassReference children are parsed into typed lists and written back out
 * as XML. The constructor clears all state and, when given a node, runs ReadInXmlNodeData. That
 * method hands each child to its own type's constructor, keeps only children that parse cleanly,
 * caps the combined child count, and ends with VerifyRequirements. Problems found while reading
 * set IsBadEntry and are logged instead of ending the parse, so callers should check IsBadEntry
 * after construction. CreateNode and DeepClone walk the same three lists, and the Has* queries
 * search the parsed classes for CLSID matches.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Com5
{
    public class InProcessHandler
    {

        /// <summary>
        /// Holds comments found among the element's children, after FormatComment. CreateNode
        /// writes them after all child elements, so their position among siblings is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Set by parsing when an attribute, child or requirement check fails; within this class
        /// only Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;

        #region Children

        /// <summary>
        /// The setter accepts null or a string that passes Validate_FileName_String. Any other
        /// value is ignored and the previous value stays. ReadInXmlNodeData relies on this by
        /// comparing Path with the attribute afterwards to spot a rejected value.
        /// </summary>
        private string _Path;
        public string Path
        {
            get { return _Path; }
            set
            {
                if (null == value)
                {
                    _Path = value;
                }
                else if (true == GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Path = value;
                }
            }
        }
        /// <summary>
        /// The three child lists share one limit of 4000 entries in total, enforced while parsing.
        /// </summary>
        public List<InProcessClass> ClassList { get; set; } = new List<InProcessClass>();
        public List<InProcessServerDll> InProcessHandlerDllList { get; set; } = new List<InProcessServerDll>();
        public List<InProcessClassReference> ClassReferenceList { get; set; } = new List<InProcessClassReference>();

        #endregion

        #region Constructor - Destructor

        public InProcessHandler(System.Xml.XmlNode node)
        {
            // Clear runs first, so a null node yields an empty object with IsBadEntry false;
            // DeepClone depends on this.
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// Resets to the empty state. XmlCommentList is emptied in place, but the three child lists
        /// are replaced with new instances. A reference taken earlier to ClassList still holds the
        /// old entries, while one taken to XmlCommentList is now empty.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Path = null;
            ClassList = new List<InProcessClass>();
            InProcessHandlerDllList = new List<InProcessServerDll>();
            ClassReferenceList = new List<InProcessClassReference>();
        }
        /// <summary>
        /// Builds a copy from an empty instance and clones each child through its own DeepClone.
        /// Path goes through the setter and is validated again. XmlCommentList and IsBadEntry are
        /// not copied, so the clone has no comments and IsBadEntry is false.
        /// </summary>
        public InProcessHandler DeepClone()
        {
            InProcessHandler r = new InProcessHandler(null);
            if (null != _Path) { r.Path = (string)this._Path.Clone(); }
            foreach (InProcessClass l in ClassList)
            {
                r.ClassList.Add(l.DeepClone());
            }
            foreach (InProcessServerDll h in InProcessHandlerDllList)
            {
                r.InProcessHandlerDllList.Add(h.DeepClone());
            }
            foreach (InProcessClassReference j in ClassReferenceList)
            {
                r.ClassReferenceList.Add(j.DeepClone());
            }
            return r;
        }

        /// <summary>
        /// Reuses the namespace entry registered for DeclareNameSpace.uri, or else registers it
        /// under the prefix com5 and looks it up again. ns.Key becomes the element prefix and
        /// ns.Value its namespace URI. Children are written grouped by kind in a fixed order:
        /// Class, then InProcessHandlerDll, then ClassReference, then comments, whatever their
        /// order in the source.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (null == ns)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            var NDThis = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, ns.Key, "InProcessHandler", ns.Value);

            if (null != Path)
            {
                // The Path attribute is created without a namespace, and it is left out entirely
                // when Path is null.
                System.Xml.XmlAttribute a = WriteManifestDoc.CreateAttribute("Path");
                a.Value = Path;
                NDThis.Attributes.Append(a);
            }

            foreach (InProcessClass inProcessClass in ClassList)
            {
                System.Xml.XmlNode n = inProcessClass.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class");
                NDThis.AppendChild(n);
            }

            foreach (InProcessServerDll handlerDll in InProcessHandlerDllList)
            {
                System.Xml.XmlNode n = handlerDll.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "InProcessHandlerDll");
                NDThis.AppendChild(n);
            }

            foreach (var teh in ClassReferenceList)
            {
                System.Xml.XmlNode n = teh.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassReference");
                NDThis.AppendChild(n);
            }

            if (null != XmlCommentList)
            {
                foreach (var comment in XmlCommentList)
                {
                    System.Xml.XmlComment commentNode = WriteManifestDoc.CreateComment(comment);
                    NDThis.AppendChild(commentNode);
                }
            }

            return NDThis;
        }
        /// <summary>
        /// Searches ClassList and then ClassReferenceList, returning true at the first match;
        /// InProcessHandlerDllList is not consulted.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var c in ClassList)
            {
                if (true == c.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            foreach (var c in ClassReferenceList)
            {
                if (true == c.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only ClassList entries count as defining a CLSID; class references are not checked here.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var c in ClassList)
            {
                if (true == c.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false for every input; Path is not compared here.
        /// </summary>
        public bool HasFilePathDefinition(string filePath)
        {
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads attributes and then children, each inside its own try. A failing item is logged
        /// and marks the entry bad, and the loop moves on to the next item.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute nodeAttr in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(nodeAttr.Name))
                    {
                        case "Path":
                            {
                                // After assignment, a mismatch means the setter rejected the
                                // value. Example: Path is null and the attribute holds a string
                                // that fails validation, so Path stays null, null != value is
                                // true, and the entry is flagged bad.
                                Path = nodeAttr.Value;
                                if (Path != nodeAttr.Value)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nodeAttr.Name, nodeAttr.Value);
                                }
                            }
                            break;
                        default:
                            {
                                // Any attribute other than Path makes the entry bad.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (System.Xml.XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            }
                            break;


                        case "Class":
                            {
                                // Each child constructor parses its own node. A child reporting
                                // IsBadEntry is dropped instead of added, and it marks this
                                // handler bad too.
                                InProcessClass classElement = new InProcessClass(childNode);
                                if (true == classElement.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else if ((ClassList.Count + InProcessHandlerDllList.Count + ClassReferenceList.Count) >= 4000)
                                {
                                    // The limit is checked before adding and counts all three
                                    // lists. With 4000 entries already held, the next valid child
                                    // of any kind is rejected, so at most 4000 are kept.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                }
                                else
                                {
                                    ClassList.Add(classElement);
                                }
                            }
                            break;
                        case "InProcessHandlerDll":
                            {
                                InProcessServerDll InProcessServerDllElement = new InProcessServerDll(childNode);
                                if (true == InProcessServerDllElement.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else if ((ClassList.Count + InProcessHandlerDllList.Count + ClassReferenceList.Count) >= 4000)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                }
                                else
                                {
                                    InProcessHandlerDllList.Add(InProcessServerDllElement);
                                }
                            }
                            break;
                        case "ClassReference":
                            {
                                InProcessClassReference ClassReferenceElement = new InProcessClassReference(childNode);
                                if (true == ClassReferenceElement.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else if ((ClassList.Count + InProcessHandlerDllList.Count + ClassReferenceList.Count) >= 4000)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                }
                                else
                                {
                                    ClassReferenceList.Add(ClassReferenceElement);
                                }
                            }
                            break;
                        default:
                            {
                                // Unknown child elements are logged, but unlike unknown attributes
                                // they do not set IsBadEntry.
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }


            // This final check runs once, after all children are read; a failure is logged along
            // with the node's InnerText.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Fails when Path is set but does not pass Validate_FileName_String, or when the three
        /// lists together hold more than 4000 entries. An element with no Path and no children
        /// passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Path != null)
            {
                if (!GeneralTypes.Statics.Validate_FileName_String(Path))
                {
                    return false;
                }
            }


            if ((ClassList.Count + InProcessHandlerDllList.Count + ClassReferenceList.Count) > 4000)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
