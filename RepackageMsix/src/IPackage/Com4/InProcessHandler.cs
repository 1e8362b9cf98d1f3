/*
 * Models a com4 InProcessHandler manifest element. The constructor clears state and, when given an
 * XmlNode, parses its Path attribute and its Class, InProcessHandlerDll and ClassReference
 * children into three lists, keeping XML comments as formatted text. Parsing problems do not
 * escape as exceptions: each one sets IsBadEntry and writes an event-log entry, and the children
 * that parsed cleanly are still kept. CreateNode rebuilds the element for a manifest being written
 * and registers the com4 namespace if needed. The HasClsid queries search the children for a
 * CLSID.
 */
namespace RepackageMsix.IPackage.Com4 {
    using global::RepackageMsix.IPackage.GeneralTypes;
    using global::RepackageMsix.Statics;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class InProcessHandler {
        /// <summary>
        /// Becomes true when any attribute, child or requirement check fails during parsing, and
        /// only Clear sets it back to false.
        /// </summary>
        public bool IsBadEntry;
        private string _Path;
        public string Path {
            get => _Path;
            // A value that is neither null nor accepted by Statics.Validate_DllFile_String is
            // dropped without an error, so the previous path stays in place; ReadInXmlNodeData
            // detects this by comparing the stored value with the attribute text.
            set {
                if (value == null || Statics.Validate_DllFile_String(value)) {
                    _Path = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<InProcessClass> ClassList { get; set; } = new List<InProcessClass>();
        public List<InProcessServerDll> InProcessHandlerDllList { get; set; } = new List<InProcessServerDll>();
        public List<InProcessClassReference> ClassReferenceList { get; set; } = new List<InProcessClassReference>();
        public InProcessHandler(XmlNode node) {
            // Clear runs before parsing so Path starts as null, which the Path check in
            // ReadInXmlNodeData relies on to spot a rejected value.
            Clear();

            if (node != null) {
                this.ReadInXmlNodeData(node);
            }
        }
        public void Clear() {
            this.IsBadEntry = false;
            // The comment list is emptied in place, whereas the three child lists below are
            // replaced by new instances, so a caller still holding an old ClassList reference
            // keeps its contents after Clear.
            this.XmlCommentList.Clear();

            this.Path = null;

            this.ClassList = new List<InProcessClass>();
            this.InProcessHandlerDllList = new List<InProcessServerDll>();
            this.ClassReferenceList = new List<InProcessClassReference>();
        }
        public InProcessHandler DeepClone() {
            // Passing null skips parsing and gives an empty handler to fill. The copy carries Path
            // and all three child lists but not XmlCommentList or IsBadEntry, so the clone starts
            // with no comments and IsBadEntry false.
            InProcessHandler NewHandler = new InProcessHandler(null);

            if (this._Path != null) {
                NewHandler.Path = (string)this._Path.Clone();
            }

            foreach (InProcessClass xml in this.ClassList) {
                NewHandler.ClassList.Add(xml.DeepClone());
            }

            foreach (InProcessServerDll xml in this.InProcessHandlerDllList) {
                NewHandler.InProcessHandlerDllList.Add(xml.DeepClone());
            }

            foreach (InProcessClassReference xml in this.ClassReferenceList) {
                NewHandler.ClassReferenceList.Add(xml.DeepClone());
            }

            return NewHandler;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions) {
            // The namespace is looked up by URI; if the manifest being written has not declared it
            // yet, it is registered under the "com4" prefix and looked up again so that
            // NewNameSpace is set for the element below.
            NameSpace NewNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NewNameSpace == null) {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NewNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode handlerNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NewNameSpace.Key, "InProcessHandler", NewNameSpace.Value);

            if (this.Path != null) {
                XmlAttribute pathAttribute = WriteManifestDoc.CreateAttribute("Path");
                pathAttribute.Value = this.Path;
                _ = handlerNode.Attributes.Append(pathAttribute);
            }

            // Children are written grouped by kind (Class, then InProcessHandlerDll, then
            // ClassReference), whatever their order was in the source manifest.
            foreach (InProcessClass xml in this.ClassList) {
                XmlNode childNode = xml.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class");
                _ = handlerNode.AppendChild(childNode);
            }

            foreach (InProcessServerDll xml in this.InProcessHandlerDllList) {
                // The DLL child reuses InProcessServerDll; only the element name passed here makes
                // it an InProcessHandlerDll.
                XmlNode childNode = xml.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "InProcessHandlerDll");
                _ = handlerNode.AppendChild(childNode);
            }

            foreach (InProcessClassReference xml in this.ClassReferenceList) {
                XmlNode childNode = xml.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassReference");
                _ = handlerNode.AppendChild(childNode);
            }

            // Comments are appended after all child elements, so their original positions among
            // the children are lost.
            if (this.XmlCommentList != null) {
                foreach (string XmlComment in this.XmlCommentList) {
                    XmlComment CommentNode = WriteManifestDoc.CreateComment(XmlComment);
                    _ = handlerNode.AppendChild(CommentNode);
                }
            }

            return handlerNode;
        }
        /// <summary>
        /// Searches Class children and then ClassReference children, returning on the first match,
        /// and gives false when both lists are empty.
        /// </summary>
        public bool HasClsidReference(string clsid) {
            foreach (InProcessClass xml in this.ClassList) {
                if (xml.HasClsidReference(clsid)) {
                    return true;
                }
            }

            foreach (InProcessClassReference xml in this.ClassReferenceList) {
                if (xml.HasClsidReference(clsid)) {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Only Class children count as definitions, so a CLSID that appears only in a
        /// ClassReference makes HasClsidReference true but this false.
        /// </summary>
        public bool HasClsidDefinition(string clsid) {
            foreach (InProcessClass xml in this.ClassList) {
                if (xml.HasClsidDefinition(clsid)) {
                    return true;
                }
            }

            return false;
        }
        public bool HasFilePathDefinition(string filePath) {
            //There is no file defined in this class.
            //No files has been defined thru the Extensions tag.
            //Therfore return false.
            return false;
        }
        /// <summary>
        /// Each attribute and child has its own try block, so an exception on one is logged and
        /// marks the entry bad, while the loop goes on with the next.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node) {

            foreach (XmlAttribute attr in node.Attributes) {
                try {
                    switch (Statics.Trim_NS(attr.Name)) {
                        case "Path":
                            // Because Clear left Path null, a value the setter rejects leaves it
                            // null, and the Equals test below then fails and flags the attribute
                            // as a bad value.
                            this.Path = attr.Value;
                            if (!attr.Value.Equals(this.Path)) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e) {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode xml in node.ChildNodes) {
                try {
                    // The "#comment" case catches XML comment nodes by the name returned from
                    // Statics.Trim_NS.
                    switch (Statics.Trim_NS(xml.Name)) {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(xml.InnerText));
                            break;
                        case "Class":
                            InProcessClass NewProcessClass = new InProcessClass(xml);
                            // A child that reports itself bad is logged with its inner XML and is
                            // not added to any list.
                            if (NewProcessClass.IsBadEntry) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, xml.InnerXml);
                            }
                            else {
                                // The cap counts all three lists together. With 3,999 entries
                                // held, the next valid child is added, making 4,000; every later
                                // one fails this test and is rejected as "Too many entries".
                                if (this.ClassList.Count + this.InProcessHandlerDllList.Count + this.ClassReferenceList.Count < 4000) {
                                    this.ClassList.Add(NewProcessClass);
                                }
                                else {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, "Too many entries");
                                }
                            }
                            break;
                        case "InProcessHandlerDll":
                            InProcessServerDll NewProcessServerDll = new InProcessServerDll(xml);
                            if (NewProcessServerDll.IsBadEntry) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, xml.InnerXml);
                            }
                            else {
                                if (this.ClassList.Count + this.InProcessHandlerDllList.Count + this.ClassReferenceList.Count < 4000) {
                                    this.InProcessHandlerDllList.Add(NewProcessServerDll);
                                }
                                else {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, "Too many entries");
                                }
                            }
                            break;
                        case "ClassReference":
                            InProcessClassReference NewProcessClassReference = new InProcessClassReference(xml);
                            if (NewProcessClassReference.IsBadEntry) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, xml.InnerXml);
                            }
                            else {
                                if (this.ClassList.Count + this.InProcessHandlerDllList.Count + this.ClassReferenceList.Count < 4000) {
                                    this.ClassReferenceList.Add(NewProcessClassReference);
                                }
                                else {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, "Too many entries");
                                }
                            }
                            break;
                        default:
                            // Unknown child elements are only logged and, unlike unknown
                            // attributes, do not set IsBadEntry.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xml.Name);
                            break;
                    }
                }
                catch (Exception e) {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // Runs after every attribute and child has been read, so it sees the final Path and
            // list sizes.
            if (!this.VerifyRequirements()) {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements() {

            // A handler has no Path when the attribute was missing or when the setter rejected it,
            // and either case fails the requirements.
            if (this.Path == null) {
                return false;
            }

            if (this.ClassList.Count + this.InProcessHandlerDllList.Count + this.ClassReferenceList.Count > 4000) {
                return false;
            }

            return true;
        }
    }
} // End namespace RepackageMsix.IPackage.Com4
