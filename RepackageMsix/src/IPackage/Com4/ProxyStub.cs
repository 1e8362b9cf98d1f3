/*
 * Models a ProxyStub manifest element. The constructor clears all state and then, when given a
 * node, parses its attributes, comments and up to four ProxyStubDll children into validated
 * properties. CreateNode writes the same data back out as a new element. Each property setter
 * quietly keeps its old value when validation fails, and the parser detects that by comparing the
 * raw attribute text with what was stored. A rejected or unknown attribute, a bad child, an
 * exception or a missing Id sets IsBadEntry and logs an event. Parsing still continues, so later
 * problems are also reported.
 */
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com4
{
    public class ProxyStub
    {
        /// <summary>
        /// Set true while parsing on a rejected value, an unknown attribute, a bad or surplus
        /// child, a caught exception or a failed requirement check; only Clear sets it back to
        /// false.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Text of the XML comments found among the node's children, after
        /// StaticClass.FormatComment; CreateNode writes each one back as a comment child.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Id;
        public string Id
        {
            get
            {
                return _Id;
            }
            // Null clears the Id. A non-null string is stored only if the GUID check accepts it;
            // otherwise the previous value stays, and that unchanged value is what
            // ReadInXmlNodeData uses to detect a rejected attribute.
            set
            {
                if (value == null)
                {
                    _Id = null;
                }
                else if (GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _Id = value;
                }
            }
        }

        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            // The value is trimmed and an all-blank string becomes null before validation, so "
            // Viewer " is stored as "Viewer". Text that fails the display-name check leaves the
            // previous value unchanged.
            set
            {
                string test = value;
                if (test != null)
                {
                    test = test.Trim();
                    if (test.Length == 0)
                    {
                        test = null;
                    }
                }

                if (test == null)
                {
                    _DisplayName = null;
                }
                else if (GeneralTypes.Statics.Validate_DisplayName_String(test))
                {
                    _DisplayName = test;
                }
            }
        }

        private string _Path;
        public string Path
        {
            get
            {
                return _Path;
            }
            // Null clears the path; any other string is stored only if the file-name check accepts
            // it, otherwise the old value is kept.
            set
            {
                if (value == null)
                {
                    _Path = null;
                }
                else if (GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Path = value;
                }
            }
        }

        /// <summary>
        /// Nested DLL entries. Each one has already passed its own constructor's checks, and
        /// parsing caps the list at four.
        /// </summary>
        public List<ProxyStubDll> ProxyStubDllList = new List<ProxyStubDll>();

        /// <summary>
        /// Clear runs first, so a construction without a node, as DeepClone uses, yields an empty
        /// object with IsBadEntry false.
        /// </summary>
        public ProxyStub(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
            return;
        }

        /// <summary>
        /// Properties are reset through their setters, which always accept null. The DLL list is
        /// replaced with a new instance rather than emptied, so a list reference taken earlier
        /// keeps its contents.
        /// </summary>
        public void Clear()
        {
            this.IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.Id = null;
            this.DisplayName = null;
            this.Path = null;
            this.ProxyStubDllList = new List<ProxyStubDll>();
        }

        /// <summary>
        /// Starts from an empty instance and assigns each non-null backing field through the public
        /// setters, then deep-clones each DLL so the copy shares no child objects with this one.
        /// </summary>
        public ProxyStub DeepClone()
        {
            ProxyStub clone = new ProxyStub(null);

            if (this._Id != null) { clone.Id = (string)this._Id.Clone(); }
            if (this._DisplayName != null) { clone.DisplayName = (string)this._DisplayName.Clone(); }
            if (this._Path != null) { clone.Path = (string)this._Path.Clone(); }

            foreach (var item in this.ProxyStubDllList)
            {
                clone.ProxyStubDllList.Add(item.DeepClone());
            }

            return clone;
        }

        /// <summary>
        /// Builds a detached com4 ProxyStub element in the target document, which the caller must
        /// append. It writes attributes for non-null properties only, then the stored comments,
        /// then one child per DLL entry in list order, so comments always come before the DLL
        /// children whatever their original position.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Check/Create the namespace
            NameSpace nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // If the com4 URI is not yet registered it is added under the com4 prefix and looked
            // up again, so later elements reuse the same prefix entry.
            if (nsNamespace == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Prefix and URI come from the registered entry, so the element is
            // namespace-qualified, while the attributes below are created without a namespace.
            XmlNode xnWrite = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsNamespace.Key, "ProxyStub", nsNamespace.Value);

            if (this.Id != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("Id");
                xaWrite.Value = this.Id;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.DisplayName != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("DisplayName");
                xaWrite.Value = this.DisplayName;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.Path != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("Path");
                xaWrite.Value = this.Path;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.XmlCommentList != null)
            {
                foreach (var item in this.XmlCommentList)
                {
                    XmlComment xcWrite = WriteManifestDoc.CreateComment(item);
                    xnWrite.AppendChild(xcWrite);
                }
            }

            foreach (var item in ProxyStubDllList)
            {
                // The element name is passed in because ProxyStubDll writes whatever name its
                // caller gives it.
                XmlNode xn = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ProxyStubDll");
                xnWrite.AppendChild(xn);
            }

            return xnWrite;
        }

        /// <summary>
        /// Attributes are parsed first, then children, then requirements. Each attribute and each
        /// child is handled in its own try block, so an exception flags the entry without stopping
        /// the rest.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            #region Parse Attributes

            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xa.Name))
                    {
                        case "Id":
                            {
                                this.Id = xa.Value;
                                // The setter drops invalid input, so a stored value that differs
                                // from the raw text means the attribute was rejected. After Clear
                                // the field is null, and Equals(null) is false, so the entry is
                                // flagged and the raw value logged.
                                if (!xa.Value.Equals(this.Id))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "DisplayName":
                            {
                                this.DisplayName = xa.Value;
                                // Because the setter trims, " Viewer " is stored as "Viewer" but
                                // still differs from the raw text, so it is reported as a bad
                                // value. A blank value becomes null and is reported the same way.
                                if (!xa.Value.Equals(this.DisplayName))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "Path":
                            {
                                this.Path = xa.Value;
                                if (!xa.Value.Equals(this.Path))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        // Any attribute other than Id, DisplayName and Path makes the whole entry
                        // bad.
                        default:
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                                break;
                            }
                    }
                }
                catch (System.Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            #endregion

            #region Parse Children Data
            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xn.Name))
                    {
                        // Comments are kept so CreateNode can write them back out.
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(xn.InnerText));
                                break;
                            }
                        case "ProxyStubDll":
                            {
                                // The child parses itself in its constructor and logs its own
                                // problems. A bad child is dropped here, logged with its inner
                                // XML, and marks this entry bad.
                                ProxyStubDll psd = new ProxyStubDll(xn);
                                if (psd.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                }
                                else if (ProxyStubDllList.Count < 4)
                                {
                                    // The count is checked before adding, so entries one to four
                                    // are kept; the fifth and later are dropped with a "Too many
                                    // entries" event.
                                    ProxyStubDllList.Add(psd);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, "Too many entries");
                                }
                                break;
                            }
                        // Unknown child elements are logged but, unlike unknown attributes, do not
                        // mark the entry bad.
                        default:
                            {
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                                break;
                            }
                    }
                }
                catch (System.Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            #endregion

            // Were the requirements met?
            if (!VerifyRequirements())
            {
                // The requirement check runs after all attributes and children are read, so a
                // missing Id is reported once, with the node's inner text as context.
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

            return;
        }

        #region "Private Functions"
        /// <summary>
        /// Id is the only required attribute. The count test uses the same limit of four as the cap
        /// applied while parsing.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Id == null) { return false; }
            if (ProxyStubDllList.Count > 4) { return false; }

            return true;
        }
        #endregion
    }
}
