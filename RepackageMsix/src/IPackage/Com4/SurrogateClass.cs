/*
 * Models a SurrogateClass COM entry with a required Id and ThreadingModel and optional
 * DisplayName, EnableOleDefaultHandler, Path and Virtualization attributes. Construction clears
 * state and, given a node, parses attributes and comment children through validating setters. A
 * rejected value, unknown attribute, exception or missing requirement sets IsBadEntry and logs an
 * event. CreateNode writes the values back under a caller-chosen element name, and DeepClone
 * copies them through the setters. The two CLSID queries report this entry as a definition only
 * when its Id matches and Path is set, and never as a reference.
 */
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com4
{
    public class SurrogateClass
    {
        /// <summary>
        /// Set on any parse problem; only Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Id;
        public string Id
        {
            get
            {
                return _Id;
            }
            // Null clears the Id; otherwise it is stored only if the GUID check passes, and a
            // rejected value keeps the previous one.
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
            // The value is trimmed and blank becomes null before the display-name check, so " Host
            // " is stored as "Host".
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

        private string _EnableOleDefaultHandler;
        public string EnableOleDefaultHandler
        {
            get
            {
                return _EnableOleDefaultHandler;
            }
            // The original text is stored only when Convert_To_Boolean yields a value, so the
            // converted boolean is never kept. If it yields null or throws, the previous value
            // remains; any exception is swallowed, so this branch never throws.
            set
            {
                if (value == null)
                {
                    _EnableOleDefaultHandler = null;
                }
                else
                {
                    try
                    {
                        if (GeneralTypes.Statics.Convert_To_Boolean(value).HasValue)
                        {
                            _EnableOleDefaultHandler = value;
                        }
                    }
                    catch { }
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
            // A rejected file name keeps the previous value, which is null right after Clear.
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

        private string _ThreadingModel;
        public string ThreadingModel
        {
            get
            {
                return _ThreadingModel;
            }
            // A value the threading-model check rejects is still accepted when it equals APARTMENT
            // ignoring case, and it is normalized to STA; "Apartment" is stored as "STA". Other
            // rejected values keep the previous one.
            set
            {
                if (value == null)
                {
                    _ThreadingModel = null;
                }
                else if (GeneralTypes.Statics.Validate_ThreadingModelCom_String(value))
                {
                    _ThreadingModel = value;
                }
                else if (value.ToUpper().Equals("APARTMENT"))
                {
                    _ThreadingModel = "STA";
                }
            }
        }

        private string _Virtualization;
        public string Virtualization
        {
            get
            {
                return _Virtualization;
            }
            // This uses the Com4 check, which accepts only lowercase enabled and disabled, so
            // "Enabled" is rejected and the previous value is kept.
            set
            {
                if (value == null)
                {
                    _Virtualization = null;
                }
                else if (Statics.Validate_Virtualization_String(value))
                {
                    _Virtualization = value;
                }
            }
        }

        /// <summary>
        /// Clearing first lets DeepClone build an empty, not-bad instance by passing null.
        /// </summary>
        public SurrogateClass(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
            return;
        }

        /// <summary>
        /// Every setter accepts null, so the reset cannot be refused by validation.
        /// </summary>
        public void Clear()
        {
            this.IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.Id = null;
            this.DisplayName = null;
            this.EnableOleDefaultHandler = null;
            this.Path = null;
            this.ThreadingModel = null;
            this.Virtualization = null;
        }

        /// <summary>
        /// Each non-null value is copied through the setters into an empty instance.
        /// </summary>
        public SurrogateClass DeepClone()
        {
            SurrogateClass clone = new SurrogateClass(null);

            if (this._Id != null) { clone.Id = (string)this._Id.Clone(); }
            if (this._DisplayName != null) { clone.DisplayName = (string)this._DisplayName.Clone(); }
            if (this.EnableOleDefaultHandler != null) { clone.EnableOleDefaultHandler = (string)this._EnableOleDefaultHandler.Clone(); }
            if (this._Path != null) { clone.Path = (string)this._Path.Clone(); }
            if (this._ThreadingModel != null) { clone.ThreadingModel = (string)this._ThreadingModel.Clone(); }
            if (this._Virtualization != null) { clone.Virtualization = (string)this._Virtualization.Clone(); }

            return clone;
        }

        /// <summary>
        /// Always reports false, so CLSID reference searches never treat a surrogate as referencing
        /// one.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }

        /// <summary>
        /// Matches case-insensitively by lowering both strings, so an Id of ABCD matches the
        /// argument abcd. The match counts as a definition only when Path is also set. Both Id and
        /// clsid must be non-null before calling.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower()) && Path != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a detached element named by the caller, with attributes for non-null properties
        /// only, followed by the stored comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // Check/Create the namespace
            NameSpace nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // The com4 prefix is registered only when the URI is absent, so repeated calls reuse
            // one entry.
            if (nsNamespace == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xnWrite = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsNamespace.Key, NodeName, nsNamespace.Value);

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

            if (this.EnableOleDefaultHandler != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("EnableOleDefaultHandler");
                xaWrite.Value = this.EnableOleDefaultHandler;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.Path != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("Path");
                xaWrite.Value = this.Path;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.ThreadingModel != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("ThreadingModel");
                xaWrite.Value = this.ThreadingModel;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.Virtualization != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("Virtualization");
                xaWrite.Value = this.Virtualization;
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
        /// Attributes are parsed first, then children, then requirements. Each item has its own try
        /// block, so an exception marks the entry bad but parsing continues.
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
                                // A stored value differing from the raw text means the setter
                                // rejected it. After Clear the field is null, so a rejected Id
                                // compares unequal and is logged.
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
                                if (!xa.Value.Equals(this.DisplayName))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "EnableOleDefaultHandler":
                            {
                                this.EnableOleDefaultHandler = xa.Value;
                                // Because the setter keeps the raw text when conversion succeeds,
                                // an accepted value always equals xa.Value. Only a value that does
                                // not convert trips this check.
                                if (!xa.Value.Equals(this.EnableOleDefaultHandler))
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
                        case "ThreadingModel":
                            {
                                this.ThreadingModel = xa.Value;
                                // "Apartment" is stored as "STA", which differs from the raw text,
                                // so that spelling is also reported as a bad value and marks the
                                // entry bad.
                                if (!xa.Value.Equals(this.ThreadingModel))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "Virtualization":
                            {
                                this.Virtualization = xa.Value;
                                if (!xa.Value.Equals(this.Virtualization))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        // Any attribute outside the six known names marks the entry bad.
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
                                // Comments are formatted and kept so CreateNode can write them
                                // back after the attributes.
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
                // This check runs after all attributes, so a missing or rejected Id or
                // ThreadingModel is reported once, with the node text as context.
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

            return;
        }

        #region "Private Functions"
        /// <summary>
        /// Id and ThreadingModel are required; DisplayName, EnableOleDefaultHandler, Path and
        /// Virtualization may all be absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Id == null || ThreadingModel == null) { return false; }

            return true;
        }
        #endregion
    }
}
