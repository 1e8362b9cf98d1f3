/*
 * Models one ProxyStubDll manifest entry, made of a Path and a ProcessorArchitecture, both
 * required. The constructor clears state and, given a node, parses attributes and comment children
 * through validating setters. IsBadEntry is set and an event logged whenever a value is rejected,
 * an attribute is unknown, an exception is thrown or a requirement is missing. ProxyStub builds
 * these entries, reads IsBadEntry to decide whether to keep each one, and later calls CreateNode
 * with the element name and DeepClone to copy.
 */
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com4
{
    public class ProxyStubDll
    {
        /// <summary>
        /// ProxyStub reads this flag right after construction and drops the entry when it is set.
        /// </summary>
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Path;
        public string Path
        {
            get
            {
                return _Path;
            }
            // A rejected file name leaves the previous value, which is null right after Clear.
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

        private string _ProcessorArchitecture;
        public string ProcessorArchitecture
        {
            get
            {
                return _ProcessorArchitecture;
            }
            // Null clears the value. Any other string is stored only if the non-neutral
            // architecture check accepts it; otherwise the previous value is kept, and the parser
            // flags the mismatch.
            set
            {
                if (value == null)
                {
                    _ProcessorArchitecture = null;
                }
                else if (GeneralTypes.Statics.Validate_ArchitectureNonNeutral_String(value))
                {
                    _ProcessorArchitecture = value;
                }
            }
        }

        public ProxyStubDll(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
            return;
        }

        /// <summary>
        /// Both properties accept null through their setters, so validation can never stop the
        /// reset.
        /// </summary>
        public void Clear()
        {
            this.IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.Path = null;
            this.ProcessorArchitecture = null;
        }

        /// <summary>
        /// Values are copied through the setters into a fresh empty instance.
        /// </summary>
        public ProxyStubDll DeepClone()
        {
            ProxyStubDll clone = new ProxyStubDll(null);

            if (this._Path != null) { clone.Path = (string)this._Path.Clone(); }
            if (this._ProcessorArchitecture != null) { clone.ProcessorArchitecture = (string)this._ProcessorArchitecture.Clone(); }

            return clone;
        }

        /// <summary>
        /// The caller supplies NodeName, so the parent chooses the element name. The result is a
        /// detached element holding attributes for non-null properties, followed by the comment
        /// children.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // Check/Create the namespace
            NameSpace nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // The com4 prefix is registered only when the URI is absent, so repeated calls reuse
            // the first entry.
            if (nsNamespace == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xnWrite = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsNamespace.Key, NodeName, nsNamespace.Value);

            if (this.Path != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("Path");
                xaWrite.Value = this.Path;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.ProcessorArchitecture != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("ProcessorArchitecture");
                xaWrite.Value = this.ProcessorArchitecture;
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

            return xnWrite;
        }

        /// <summary>
        /// Each attribute is processed in its own try block. An exception marks the entry bad and
        /// is logged, but later attributes are still read.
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
                        case "Path":
                            {
                                this.Path = xa.Value;
                                // The setter drops invalid input without error, so comparing the
                                // raw text with the stored value is how a rejection is found. A
                                // rejected value leaves null, which never equals the text.
                                if (!xa.Value.Equals(this.Path))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "ProcessorArchitecture":
                            {
                                this.ProcessorArchitecture = xa.Value;
                                if (!xa.Value.Equals(this.ProcessorArchitecture))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        // Any attribute name besides Path and ProcessorArchitecture marks the
                        // entry bad.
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
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(xn.InnerText));
                                break;
                            }
                        // Only comments are expected as children; any other child is logged
                        // without marking the entry bad.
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
                // The requirement check runs last, so an omitted or rejected Path or
                // ProcessorArchitecture is reported once.
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }


            return;
        }

        #region "Private Functions"
        private bool VerifyRequirements()
        {
            // Both attributes are required, so an entry that omits either one, or whose value was
            // rejected, fails here.
            if (Path == null || ProcessorArchitecture == null) { return false; }

            return true;
        }
        #endregion
    }
}
