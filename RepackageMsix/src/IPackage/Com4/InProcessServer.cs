/*
 * Models a com4 InProcessServer manifest element and follows the same flow as the handler type.
 * Construction clears state and, when given an XmlNode, parses an optional Path, three child lists
 * and formatted XML comments. Problems are reported through IsBadEntry and event-log entries
 * rather than exceptions. CreateNode writes the element back under the com4 namespace, and
 * HasClsidReference and HasClsidDefinition search the children for a CLSID. Unlike the handler, a
 * server with no Path attribute still meets its requirements.
 */
namespace RepackageMsix.IPackage.Com4 {
    using global::RepackageMsix.IPackage.GeneralTypes;
    using global::RepackageMsix.Statics;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class InProcessServer {
        /// <summary>
        /// Any failed attribute, child or requirement check during parsing sets this; the valid
        /// parts are kept anyway, and only Clear resets it.
        /// </summary>
        public bool IsBadEntry;
        private string _Path;
        public string Path {
            get => _Path;
            // A value that is not null and fails Statics.Validate_DllFile_String is ignored
            // without an error, so the old value stays in place.
            set {
                if (value == null || Statics.Validate_DllFile_String(value)) {
                    _Path = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<InProcessServerClass> ClassList { get; set; } = new List<InProcessServerClass>();
        public List<InProcessServerDll> InProcessServerDllList { get; set; } = new List<InProcessServerDll>();
        public List<InProcessServerClassReference> ClassReferenceList { get; set; } = new List<InProcessServerClassReference>();
        public InProcessServer(XmlNode node) {
            // Clearing first leaves Path null, so a Path attribute rejected by the setter is
            // caught by the Equals test during parsing.
            Clear();

            if (node != null) {
                this.ReadInXmlNodeData(node);
            }
        }
        public void Clear() {
            this.IsBadEntry = false;
            // Comments are cleared in place, while the child lists are replaced by new list
            // objects.
            this.XmlCommentList.Clear();

            this.Path = null;

            this.ClassList = new List<InProcessServerClass>();
            this.InProcessServerDllList = new List<InProcessServerDll>();
            this.ClassReferenceList = new List<InProcessServerClassReference>();
        }
        public InProcessServer DeepClone() {
            // Passing null gives an empty server without parsing. XmlCommentList and IsBadEntry
            // are not carried over, so the copy has no comments and IsBadEntry false.
            InProcessServer NewServer = new InProcessServer(null);

            if (this._Path != null) {
                // Assigning through the setter runs the DLL-path validation again on the copied
                // value.
                NewServer.Path = (string)this._Path.Clone();
            }

            foreach (InProcessServerClass xml in this.ClassList) {
                NewServer.ClassList.Add(xml.DeepClone());
            }

            foreach (InProcessServerDll xml in this.InProcessServerDllList) {
                NewServer.InProcessServerDllList.Add(xml.DeepClone());
            }

            foreach (InProcessServerClassReference xml in this.ClassReferenceList) {
                NewServer.ClassReferenceList.Add(xml.DeepClone());
            }

            return NewServer;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions) {
            // If the com4 URI has not been declared for this output yet, it is added under the
            // "com4" prefix and looked up again so the element can be created in that namespace.
            NameSpace NewNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NewNameSpace == null) {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NewNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode serverNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NewNameSpace.Key, "InProcessServer", NewNameSpace.Value);

            if (this.Path != null) {
                XmlAttribute pathAttribute = WriteManifestDoc.CreateAttribute("Path");
                pathAttribute.Value = this.Path;
                _ = serverNode.Attributes.Append(pathAttribute);
            }

            // Output order is fixed by kind (Class, then InProcessServerDll, then ClassReference),
            // and any interleaving in the source is not kept.
            foreach (InProcessServerClass xml in this.ClassList) {
                XmlNode childNode = xml.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class");
                _ = serverNode.AppendChild(childNode);
            }

            foreach (InProcessServerDll xml in this.InProcessServerDllList) {
                XmlNode childNode = xml.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "InProcessServerDll");
                _ = serverNode.AppendChild(childNode);
            }

            foreach (InProcessServerClassReference xml in this.ClassReferenceList) {
                XmlNode childNode = xml.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassReference");
                _ = serverNode.AppendChild(childNode);
            }

            // Comments go after every child element, so their original placement is not preserved.
            if (this.XmlCommentList != null) {
                foreach (string XmlComment in this.XmlCommentList) {
                    XmlComment CommentNode = WriteManifestDoc.CreateComment(XmlComment);
                    _ = serverNode.AppendChild(CommentNode);
                }
            }

            return serverNode;
        }
        /// <summary>
        /// Looks through Class children, then ClassReference children, and returns true on the
        /// first hit; empty lists give false.
        /// </summary>
        public bool HasClsidReference(string clsid) {
            foreach (InProcessServerClass xml in this.ClassList) {
                if (xml.HasClsidReference(clsid)) {
                    return true;
                }
            }

            foreach (InProcessServerClassReference xml in this.ClassReferenceList) {
                if (xml.HasClsidReference(clsid)) {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// ClassReference children are not consulted here, so a CLSID that is only referenced is
        /// not reported as defined.
        /// </summary>
        public bool HasClsidDefinition(string clsid) {
            foreach (InProcessServerClass xml in this.ClassList) {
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
        private void ReadInXmlNodeData(XmlNode node) {

            // The try sits inside the loop, so an exception on one attribute is logged and flagged
            // and the remaining attributes are still read.
            foreach (XmlAttribute attr in node.Attributes) {
                try {
                    switch (Statics.Trim_NS(attr.Name)) {
                        case "Path":
                            this.Path = attr.Value;
                            // For example, if the setter rejects the attribute text, Path stays
                            // null, the text does not equal null, and the attribute is logged as a
                            // bad value.
                            if (!attr.Value.Equals(this.Path)) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        default:
                            // Any attribute other than Path makes the whole entry bad.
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
                    // The "#comment" case catches comment nodes; their text is stored after
                    // StaticClass.FormatComment.
                    switch (Statics.Trim_NS(xml.Name)) {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(xml.InnerText));
                            break;
                        case "Class":
                            InProcessServerClass NewProcessClass = new InProcessServerClass(xml);
                            // A child that reports itself bad is logged with its inner XML and is
                            // not added to any list.
                            if (NewProcessClass.IsBadEntry) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, xml.InnerXml);
                            }
                            else {
                                // The limit applies to the three lists combined. At 3,999 entries
                                // the child is added, bringing the total to 4,000, and each later
                                // child is rejected as "Too many entries".
                                if (this.ClassList.Count + this.InProcessServerDllList.Count + this.ClassReferenceList.Count < 4000) {
                                    this.ClassList.Add(NewProcessClass);
                                }
                                else {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, "Too many entries");
                                }
                            }
                            break;
                        case "InProcessServerDll":
                            InProcessServerDll NewProcessServerDll = new InProcessServerDll(xml);
                            if (NewProcessServerDll.IsBadEntry) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, xml.InnerXml);
                            }
                            else {
                                if (this.ClassList.Count + this.InProcessServerDllList.Count + this.ClassReferenceList.Count < 4000) {
                                    this.InProcessServerDllList.Add(NewProcessServerDll);
                                }
                                else {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, "Too many entries");
                                }
                            }
                            break;
                        case "ClassReference":
                            InProcessServerClassReference NewProcessClassReference = new InProcessServerClassReference(xml);
                            if (NewProcessClassReference.IsBadEntry) {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, xml.InnerXml);
                            }
                            else {
                                if (this.ClassList.Count + this.InProcessServerDllList.Count + this.ClassReferenceList.Count < 4000) {
                                    this.ClassReferenceList.Add(NewProcessClassReference);
                                }
                                else {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xml.Name, "Too many entries");
                                }
                            }
                            break;
                        default:
                            // Unrecognised child elements are logged but, unlike unknown
                            // attributes, leave IsBadEntry unchanged.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xml.Name);
                            break;
                    }
                }
                catch (Exception e) {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // Runs once after all attributes and children are read, and logs the element's inner
            // text when the final state fails.
            if (!this.VerifyRequirements()) {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements() {

            // A missing Path is accepted here; only a Path that is present but not accepted by
            // Statics.Validate_DllFile_String fails.
            if (this.Path != null && !Statics.Validate_DllFile_String(this.Path)) {
                return false;
            }

            if (this.ClassList.Count + this.InProcessServerDllList.Count + this.ClassReferenceList.Count > 4000) {
                return false;
            }

            return true;
        }
    }
} // End namespace RepackageMsix.IPackage.Com4
