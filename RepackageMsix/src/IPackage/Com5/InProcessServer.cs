/*
 * Represents a com5 InProcessServer manifest element as a Path plus lists of server classes,
 * InProcessServerDll entries and class references, and converts between that model and XML.
 * Construction clears state and, when a node is supplied, parses attributes and child elements.
 * Each child goes to its own class and is kept only if it reports no error. Failures are recorded
 * in IsBadEntry and sent to the event log instead of stopping the parse. CreateNode writes the
 * lists back under the com5 namespace, and the Has* methods answer lookups for a CLSID, ProgID or
 * file path across the parsed data.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Com5
{
    public class InProcessServer
    {

        /// <summary>
        /// Comment text gathered while parsing, formatted by FormatComment; CreateNode appends
        /// these after every child element.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// True once any attribute, child, exception or final requirement check has failed; Clear
        /// puts it back to false.
        /// </summary>
        public bool IsBadEntry = false;

        #region Children

        /// <summary>
        /// Backing field for Path. The setter stores null, or a value that Validate_FileName_String
        /// accepts, and leaves the field unchanged for anything else, without logging or throwing.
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
        /// ClassList, InProcessServerDllList and ClassReferenceList together may hold at most 4000
        /// entries after parsing.
        /// </summary>
        public List<InProcessServerClass> ClassList { get; set; } = new List<InProcessServerClass>();
        public List<InProcessServerDll> InProcessServerDllList { get; set; } = new List<InProcessServerDll>();
        public List<InProcessServerClassReference> ClassReferenceList { get; set; } = new List<InProcessServerClassReference>();
        #endregion

        #region Constructor - Destructor

        public InProcessServer(System.Xml.XmlNode node)
        {
            // Clearing before parsing means the object starts from the same empty state whether or
            // not a node is given.
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// The child lists get fresh instances, but XmlCommentList is cleared in place. Code
        /// holding the old list objects keeps seeing the old child entries but an emptied comment
        /// list.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Path = null;
            ClassList = new List<InProcessServerClass>();
            InProcessServerDllList = new List<InProcessServerDll>();
            ClassReferenceList = new List<InProcessServerClassReference>();
        }
        /// <summary>
        /// Starts from new InProcessServer(null), so no parsing happens, then copies Path through
        /// its validating setter and deep-clones every entry of the three lists. Comments and
        /// IsBadEntry are not carried over.
        /// </summary>
        public InProcessServer DeepClone()
        {
            InProcessServer r = new InProcessServer(null);
            if (null != _Path) { r.Path = (string)this._Path.Clone(); }
            foreach (InProcessServerClass l in ClassList)
            {
                r.ClassList.Add(l.DeepClone());
            }
            foreach (InProcessServerDll h in InProcessServerDllList)
            {
                r.InProcessServerDllList.Add(h.DeepClone());
            }
            foreach (InProcessServerClassReference j in ClassReferenceList)
            {
                r.ClassReferenceList.Add(j.DeepClone());
            }
            return r;
        }

        /// <summary>
        /// The namespace for DeclareNameSpace.uri is registered under the com5 prefix only if it is
        /// absent, then fetched again so ns is set on both paths.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (null == ns)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // ns.Key is passed as the prefix and ns.Value as the namespace URI to
            // XmlDocument.CreateNode.
            var NDThis = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, ns.Key, "InProcessServer", ns.Value);

            if (null != Path)
            {
                System.Xml.XmlAttribute a = WriteManifestDoc.CreateAttribute("Path");
                a.Value = Path;
                NDThis.Attributes.Append(a);
            }

            // Output order is fixed by kind: all classes, then all InProcessServerDll entries,
            // then class references, and comments last.
            foreach (InProcessServerClass inProcessClass in ClassList)
            {
                System.Xml.XmlNode n = inProcessClass.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class");
                NDThis.AppendChild(n);
            }

            foreach (InProcessServerDll serverDll in InProcessServerDllList)
            {
                System.Xml.XmlNode n = serverDll.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "InProcessServerDll");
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
        /// Returns true as soon as either ClassList or ClassReferenceList reports the CLSID.
        /// InProcessServerDllList is never searched.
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
        /// Unlike HasClsidReference, only ClassList is searched, since only classes are treated as
        /// definitions.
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
        /// A null ProgID returns false without asking any class.
        /// </summary>
        public bool HasProgIdDefinition(string progid)
        {
            if (null != progid)
            {
                foreach (var c in ClassList)
                {
                    if (true == c.HasProgIdDefinition(progid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches when Path equals filePath, ignoring case under the invariant culture. Example: a
        /// stored path of bin\Server.dll matches BIN\SERVER.DLL. A null Path or a null filePath
        /// gives false.
        /// </summary>
        public bool HasFilePathDefinition(string filePath)
        {

            if (Path != null)
            {
                if (true == Path.Equals(filePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Attributes are handled before children, and each one sits in its own try block. A single
        /// malformed item is logged and marks the entry bad, and the remaining items are still
        /// read.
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
                                // The setter may reject the value silently, so reading Path back
                                // and comparing it with the raw attribute is how a rejected path
                                // is detected and logged.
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
                                // Only Path is recognised; every other attribute name, after
                                // Trim_NS, marks the entry bad.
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
                                // Comment children are not elements; they are kept so CreateNode
                                // can write them back.
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            }
                            break;

                        case "Class":
                            {
                                // A child is kept only when it parsed without errors and the
                                // combined total is still below 4000. Example: with 3999 entries
                                // held, one more is added; at 4000 the next valid child is logged
                                // as Too many entries and dropped.
                                InProcessServerClass classElement = new InProcessServerClass(childNode);
                                if (true == classElement.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else if ((ClassList.Count + InProcessServerDllList.Count + ClassReferenceList.Count) >= 4000)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                }
                                else
                                {
                                    ClassList.Add(classElement);
                                }
                            }
                            break;
                        case "InProcessServerDll":
                            {
                                // Same rule as for Class: a bad entry is logged with its inner XML
                                // and left out of the list.
                                InProcessServerDll InProcessServerDllElement = new InProcessServerDll(childNode);
                                if (true == InProcessServerDllElement.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else if ((ClassList.Count + InProcessServerDllList.Count + ClassReferenceList.Count) >= 4000)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                }
                                else
                                {
                                    InProcessServerDllList.Add(InProcessServerDllElement);
                                }
                            }
                            break;
                        case "ClassReference":
                            {
                                // Same rule again; all three kinds share the same 4000-entry
                                // count, not a separate limit each.
                                InProcessServerClassReference ClassReferenceElement = new InProcessServerClassReference(childNode);
                                if (true == ClassReferenceElement.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else if ((ClassList.Count + InProcessServerDllList.Count + ClassReferenceList.Count) >= 4000)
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
                                // An unrecognised child element is only logged; it does not set
                                // IsBadEntry.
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


            // Runs after all attributes and children are read, so it checks the final state of the
            // object.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Returns false when a non-null Path fails Validate_FileName_String or the combined list
        /// count exceeds 4000. Having no Path and no children is allowed.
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

            // The three lists are summed, so the limit applies to all children together.
            if ((ClassList.Count + InProcessServerDllList.Count + ClassReferenceList.Count) > 4000)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
