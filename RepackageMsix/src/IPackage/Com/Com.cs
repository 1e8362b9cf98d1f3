using RepackageMsix.IPackage.Com3;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com
{
    /// <summary>
    /// Namespace constants for the base COM manifest schema. URI is the upper-cased form of uri,
    /// for comparisons that ignore case.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/com/windows10";
        public static string URI = uri.ToUpper();
        public static string prefix = "com";
    }

    /// <summary>
    /// Holds one ComServer element, with the children split by namespace prefix into regular lists
    /// and Com3_ lists. IsBadEntry is set if anything is unknown, invalid or throws during reading.
    /// </summary>
    public class ComServer
    {
        #region Declarations
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<ExeServer> ExeServers { get; set; } = new List<ExeServer>();
        public List<SurrogateServer> SurrogateServers { get; set; } = new List<SurrogateServer>();
        public List<TreatAsClass> TreatAsClasses { get; set; } = new List<TreatAsClass>();
        public List<ProgId> ProgIds { get; set; } = new List<ProgId>();

        public List<ServiceServer> Com3_ServiceServers { get; set; } = new List<ServiceServer>();
        public List<ExeServer> Com3_ExeServers { get; set; } = new List<ExeServer>();
        public List<SurrogateServer> Com3_SurrogateServers { get; set; } = new List<SurrogateServer>();
        public List<TreatAsClass> Com3_TreatAsClasses { get; set; } = new List<TreatAsClass>();
        public List<ProgId> Com3_ProgIds { get; set; } = new List<ProgId>();

        #endregion Declarations
        #region Constructors
        public ComServer(XmlNode node)
        {
            // Clear runs before reading so that a constructed instance never carries flags or
            // entries from field initialisers into the parse.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion Constructors
        #region Methods
        public void Clear()
        {
            IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.ExeServers.Clear();
            this.SurrogateServers.Clear();
            this.TreatAsClasses.Clear();

            this.Com3_ServiceServers.Clear();
            this.Com3_ExeServers.Clear();
            this.Com3_SurrogateServers.Clear();
            this.Com3_TreatAsClasses.Clear();
            this.Com3_ProgIds.Clear();
        }
        public ComServer DeepClone()
        {
            // Passing null skips parsing and yields an empty, unflagged instance. The lists are
            // then filled with independent clones, so editing the clone never changes this
            // object's servers.
            ComServer it = new ComServer(null);
            foreach (var var in this.ExeServers)
            {
                it.ExeServers.Add(var.DeepClone());
            }
            foreach (var var in this.SurrogateServers)
            {
                it.SurrogateServers.Add(var.DeepClone());
            }
            foreach (var var in this.TreatAsClasses)
            {
                it.TreatAsClasses.Add(var.DeepClone());
            }
            foreach (var var in this.ProgIds)
            {
                it.ProgIds.Add(var.DeepClone());
            }
            foreach (var var in this.Com3_ServiceServers)
            {
                it.Com3_ServiceServers.Add(var.DeepClone());
            }
            foreach (var var in this.Com3_ExeServers)
            {
                it.Com3_ExeServers.Add(var.DeepClone());
            }
            foreach (var var in this.Com3_SurrogateServers)
            {
                it.Com3_SurrogateServers.Add(var.DeepClone());
            }
            foreach (var var in this.Com3_TreatAsClasses)
            {
                it.Com3_TreatAsClasses.Add(var.DeepClone());
            }
            foreach (var var in this.Com3_ProgIds)
            {
                it.Com3_ProgIds.Add(var.DeepClone());
            }
            return it;
        }

        /// <summary>
        /// Returns false for a null clsid without searching. Service servers are not searched here,
        /// unlike in HasClsidDefinition.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (clsid != null)
            {
                foreach (var ss in this.SurrogateServers)
                {
                    if (ss.HasClsidReference(clsid))
                        return true;
                }
                foreach (var ss in this.Com3_SurrogateServers)
                {
                    if (ss.HasClsidReference(clsid))
                        return true;
                }
                foreach (var es in this.ExeServers)
                {
                    if (es.HasClsidReference(clsid))
                        return true;
                }
                foreach (var es in this.Com3_ExeServers)
                {
                    if (es.HasClsidReference(clsid))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike HasClsidReference, this search also covers Com3_ServiceServers, since those
        /// servers can define classes. Returns false for null.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (clsid != null)
            {
                foreach (var ss in this.SurrogateServers)
                {
                    if (ss.HasClsidDefinition(clsid))
                        return true;
                }
                foreach (var ss in this.Com3_SurrogateServers)
                {
                    if (ss.HasClsidDefinition(clsid))
                        return true;
                }
                foreach (var es in this.ExeServers)
                {
                    if (es.HasClsidDefinition(clsid))
                        return true;
                }
                foreach (var es in this.Com3_ExeServers)
                {
                    if (es.HasClsidDefinition(clsid))
                        return true;
                }
                foreach (var ss in this.Com3_ServiceServers)
                {
                    if (ss.HasClsidDefinition(clsid))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Whether an exe server's executable or a surrogate class's path is the given file path.
        /// </summary>
        public bool HasFilePathDefinition(string filePath)
        {
            foreach (var es in this.ExeServers.Concat(this.Com3_ExeServers))
            {
                if (es.HasFilePathDefinition(filePath))
                    return true;
            }
            foreach (var ss in this.SurrogateServers.Concat(this.Com3_SurrogateServers))
            {
                if (ss.HasFilePathDefinition(filePath))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// There is no null guard here, so how a null progid is handled depends on
        /// ProgId.HasProgIdDefinition.
        /// </summary>
        public bool HasProgIdDefinition(string progid)
        {
            foreach (var ss in this.ProgIds)
            {
                if (ss.HasProgIdDefinition(progid))
                    return true;
            }
            foreach (var ss in this.Com3_ProgIds)
            {
                if (ss.HasProgIdDefinition(progid))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// List.Remove drops only the first matching item. Comparing counts reports whether
        /// anything was removed; false means the server was not in the regular list. The Com3_ list
        /// is not searched.
        /// </summary>
        public bool TryRemoveSurrogateServer(SurrogateServer oldSS)
        {
            var countWas = SurrogateServers.Count;
            SurrogateServers.Remove(oldSS);
            return (countWas != SurrogateServers.Count);
        }
        /// <summary>
        /// Same count-comparison rule as TryRemoveSurrogateServer, applied only to the regular
        /// ExeServers list.
        /// </summary>
        public bool TryRemoveExeServer(ExeServer oldES)
        {
            var countWas = ExeServers.Count;
            ExeServers.Remove(oldES);
            return (countWas != ExeServers.Count);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The namespace is registered on first use so that the prefix is declared before any
            // element uses it. The lookup is repeated to get the stored entry back.
            NameSpace workingNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (workingNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                workingNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The com3 namespace is ensured even when no Com3_ list has entries, so writing any
            // ComServer declares both prefixes.
            NameSpace workingNameSpace3 = NameSpaceDefinitions.FindByUrl(Com3.DeclareNameSpace.uri);
            if (workingNameSpace3 == null)
            {
                NameSpaceDefinitions.AddToList("com3", Com3.DeclareNameSpace.uri);
                workingNameSpace3 = NameSpaceDefinitions.FindByUrl(Com3.DeclareNameSpace.uri);
            }

            // The element is written under the "com" namespace. The Com3_ lists pass
            // workingNameSpace3 to their children where a child takes the namespace it should use.
            XmlNode R = WriteManifestDoc.CreateNode(XmlNodeType.Element, workingNameSpace.Key, "ComServer", workingNameSpace.Value);

            if (ExeServers != null)
            {
                foreach (var it in ExeServers)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ExeServer", workingNameSpace);
                    R.AppendChild(tNode);
                }
            }
            if (Com3_ExeServers != null)
            {
                foreach (var it in Com3_ExeServers)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ExeServer", workingNameSpace3);
                    R.AppendChild(tNode);
                }
            }
            if (SurrogateServers != null)
            {
                foreach (var it in SurrogateServers)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, workingNameSpace);
                    R.AppendChild(tNode);
                }
            }
            if (Com3_SurrogateServers != null)
            {
                foreach (var it in Com3_SurrogateServers)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, workingNameSpace3);
                    R.AppendChild(tNode);
                }
            }
            if (ProgIds != null)
            {
                foreach (var it in ProgIds)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, workingNameSpace);
                    R.AppendChild(tNode);
                }
            }
            if (Com3_ProgIds != null)
            {
                foreach (var it in Com3_ProgIds)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, workingNameSpace3);
                    R.AppendChild(tNode);
                }
            }
            if (TreatAsClasses != null)
            {
                foreach (var it in TreatAsClasses)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, workingNameSpace);
                    R.AppendChild(tNode);
                }
            }
            if (Com3_TreatAsClasses != null)
            {
                foreach (var it in Com3_TreatAsClasses)
                {
                    var tNode = it.CreateNode(WriteManifestDoc, NameSpaceDefinitions, workingNameSpace3);
                    R.AppendChild(tNode);
                }
            }

            // Comments collected while reading are appended after all child elements. Their
            // original position among the children is not kept.
            if (XmlCommentList != null)
            {
                foreach (var it in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(it);
                    R.AppendChild(comment); comment = null;
                }
            }

            return R;
        }

        #endregion Methods
        #region Helpers
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute it in node.Attributes)
            {
                try
                {
                    // ComServer accepts no attributes. Every attribute found is logged as unknown
                    // and marks the entry bad; the trimmed name is not used for matching.
                    var itName = GeneralTypes.Statics.Trim_NS(it.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(it.Name, it.Value, node.Name);
                }
                catch (Exception exc)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            foreach (XmlNode it in node.ChildNodes)
            {
                try
                {
                    string[] tParse = null;
                    var itName = GeneralTypes.Statics.Trim_NS(it.Name);
                    switch (itName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(it.InnerText));
                            break;
                        case "ExeServer":
                            // The prefix decides which list the child goes to. "com" goes to the
                            // regular list, and the Com3 prefix goes to the Com3_ list. Any other
                            // prefix is reported as an unknown element. Prefixes are compared
                            // lowercased, so "COM:ExeServer" counts as regular.
                            tParse = it.Name.Split(':');
                            if (tParse.Count() == 2)
                            {
                                string regularPrefix = DeclareNameSpace.prefix;
                                string com3Prefix = Com3.DeclareNameSpace.prefix;
                                if (tParse[0].ToLower().Equals(regularPrefix))
                                {
                                    var workComNode = new ExeServer(it);
                                    // A child that reports itself bad is not kept. Its XML is
                                    // logged and the whole ComServer is marked bad, so the caller
                                    // can see that data was dropped.
                                    if (!workComNode.IsBadEntry)
                                        ExeServers.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else if (tParse[0].ToLower().Equals(com3Prefix))
                                {
                                    var workComNode = new ExeServer(it);
                                    if (!workComNode.IsBadEntry)
                                        Com3_ExeServers.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                                }
                            }
                            else
                            {
                                var workComNode = new ExeServer(it);
                                if (!workComNode.IsBadEntry)
                                    ExeServers.Add(workComNode);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                }
                            }
                            break;
                        case "SurrogateServer":
                            tParse = it.Name.Split(':');
                            if (tParse.Count() == 2)
                            {
                                string regularPrefix = DeclareNameSpace.prefix;
                                string com3Prefix = Com3.DeclareNameSpace.prefix;
                                if (tParse[0].ToLower().Equals(regularPrefix))
                                {
                                    var workComNode = new SurrogateServer(it);
                                    if (!workComNode.IsBadEntry)
                                        SurrogateServers.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else if (tParse[0].ToLower().Equals(com3Prefix))
                                {
                                    var workComNode = new SurrogateServer(it);
                                    if (!workComNode.IsBadEntry)
                                        Com3_SurrogateServers.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                                }
                            }
                            else
                            {
                                var workComNode = new SurrogateServer(it);
                                if (!workComNode.IsBadEntry)
                                    SurrogateServers.Add(workComNode);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                }
                            }
                            break;
                        case "TreatAsClass":
                            tParse = it.Name.Split(':');
                            if (tParse.Count() == 2)
                            {
                                string regularPrefix = DeclareNameSpace.prefix;
                                string com3Prefix = Com3.DeclareNameSpace.prefix;
                                if (tParse[0].ToLower().Equals(regularPrefix))
                                {
                                    var workComNode = new TreatAsClass(it);
                                    if (!workComNode.IsBadEntry)
                                        TreatAsClasses.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else if (tParse[0].ToLower().Equals(com3Prefix))
                                {
                                    var workComNode = new TreatAsClass(it);
                                    if (!workComNode.IsBadEntry)
                                        Com3_TreatAsClasses.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                                }
                            }
                            else
                            {
                                var workComNode = new TreatAsClass(it);
                                if (!workComNode.IsBadEntry)
                                    TreatAsClasses.Add(workComNode);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                }
                            }
                            break;
                        case "ProgId":
                            tParse = it.Name.Split(':');
                            if (tParse.Count() == 2)
                            {
                                string regularPrefix = DeclareNameSpace.prefix;
                                string com3Prefix = Com3.DeclareNameSpace.prefix;
                                if (tParse[0].ToLower().Equals(regularPrefix))
                                {
                                    var workComNode = new ProgId(it);
                                    if (!workComNode.IsBadEntry)
                                        ProgIds.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else if (tParse[0].ToLower().Equals(com3Prefix))
                                {
                                    var workComNode = new ProgId(it);
                                    if (!workComNode.IsBadEntry)
                                        Com3_ProgIds.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                                }
                            }
                            else
                            {
                                var workComNode = new ProgId(it);
                                if (!workComNode.IsBadEntry)
                                    Com3_ProgIds.Add(workComNode);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                }
                            }
                            break;
                        case "ServiceServer":
                            // ServiceServer is accepted only under the Com3 prefix. Both an
                            // unprefixed element and a "com:" element are reported as unknown.
                            tParse = it.Name.Split(':');
                            if (tParse.Count() == 2)
                            {
                                string com3Prefix = Com3.DeclareNameSpace.prefix;
                                if (tParse[0].ToLower().Equals(com3Prefix))
                                {
                                    var workComNode = new ServiceServer(it);
                                    if (!workComNode.IsBadEntry)
                                        Com3_ServiceServers.Add(workComNode);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            // VerifyRequirements always returns true here, so this check never fires for
            // ComServer.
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
        #endregion Helpers
    }

    /// <summary>
    /// Holds one typelib Version element. Its attribute setters validate their input, and
    /// VersionNumber is required.
    /// </summary>
    public class ComTypeLibVersion
    {
        #region Declarations
        public bool IsBadEntry = false;

        private string _VersionNumber;
        private string _LocaleId;
        private string _LibraryFlag;
        private string _HelpDirectory;
        private string _DisplayName;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public string VersionNumber
        {
            get
            {
                return _VersionNumber;
            }
            set
            {
                // null is always accepted so that Clear can reset the field. A non-null string is
                // stored only when it passes the COM version format check; otherwise the previous
                // value stays.
                if (value == null || GeneralTypes.Statics.Validate_VersionCom_String(value))
                    _VersionNumber = value;
            }
        }
        public string LocaleId
        {
            get
            {
                return _LocaleId;
            }
            set
            {
                // Same rule as VersionNumber: null resets the field, and a string is kept only if
                // it passes the hexadecimal check.
                if (value == null || GeneralTypes.Statics.Validate_HexadecimalCom_String(value))
                    _LocaleId = value;
            }
        }
        public string LibraryFlag
        {
            get
            {
                return _LibraryFlag;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_LibFlagCom_String(value))
                    _LibraryFlag = value;
            }
        }
        public string HelpDirectory
        {
            get
            {
                return _HelpDirectory;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _HelpDirectory = value;
            }
        }
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                // Surrounding whitespace is trimmed, and a string that is empty after trimming
                // becomes null. For example, "  Lib  " is stored as "Lib", while "   " clears the
                // field. Because of this, the read-back check in ReadInXmlNodeData flags an
                // untrimmed attribute as bad even when the trimmed value was kept.
                string val = value;
                if (val != null)
                {
                    val = val.Trim();
                    if (val.Length == 0)
                        val = null;
                }
                if (val == null || GeneralTypes.Statics.Validate_DisplayName_String(val))
                    _DisplayName = val;
            }
        }
        public TypelibPath Win32Path { get; set; }
        public TypelibPath Win64Path { get; set; }

        #endregion Declarations
        #region Constructors
        public ComTypeLibVersion(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        #endregion Constructors
        #region Methods
        public void Clear()
        {
            IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.VersionNumber = null;
            this.LocaleId = null;
            this.LibraryFlag = null;
            this.HelpDirectory = null;
            this.DisplayName = null;
            this.Win32Path = null;
            this.Win64Path = null;
        }
        public ComTypeLibVersion DeepClone()
        {
            ComTypeLibVersion it = new ComTypeLibVersion(null);
            // Each string is copied through its public setter, so it is validated again. The
            // values already passed validation when first stored, so they are kept.
            if (this._VersionNumber != null)
            {
                it.VersionNumber = (string)this._VersionNumber.Clone();
            }
            if (this._LocaleId != null)
            {
                it.LocaleId = (string)this._LocaleId.Clone();
            }
            if (this._LibraryFlag != null)
            {
                it.LibraryFlag = (string)this._LibraryFlag.Clone();
            }
            if (this._HelpDirectory != null)
            {
                it.HelpDirectory = (string)this._HelpDirectory.Clone();
            }
            if (this._DisplayName != null)
            {
                it.DisplayName = (string)this._DisplayName.Clone();
            }
            if (this.Win32Path != null)
            {
                it.Win32Path = this.Win32Path.DeepClone();
            }
            if (this.Win64Path != null)
            {
                it.Win64Path = this.Win64Path.DeepClone();
            }
            foreach (string comment in this.XmlCommentList)
            {
                it.XmlCommentList.Add(comment);
            }
            return it;
        }

        /// <summary>
        /// Attributes are written only when non-null, so a rejected or cleared value is simply
        /// omitted from the output.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace workingNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (workingNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                workingNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode R = WriteManifestDoc.CreateNode(XmlNodeType.Element, workingNameSpace.Key, "Version", workingNameSpace.Value);

            if (this.VersionNumber != null)
            {
                XmlAttribute writeNode1 = WriteManifestDoc.CreateAttribute("VersionNumber");
                writeNode1.Value = this.VersionNumber;
                R.Attributes.Append(writeNode1);
            }
            if (this.LocaleId != null)
            {
                XmlAttribute writeNode1 = WriteManifestDoc.CreateAttribute("LocaleId");
                writeNode1.Value = this.LocaleId;
                R.Attributes.Append(writeNode1);
            }
            if (this.LibraryFlag != null)
            {
                XmlAttribute writeNode1 = WriteManifestDoc.CreateAttribute("LibraryFlag");
                writeNode1.Value = this.LibraryFlag;
                R.Attributes.Append(writeNode1);
            }
            if (this.HelpDirectory != null)
            {
                XmlAttribute writeNode1 = WriteManifestDoc.CreateAttribute("HelpDirectory");
                writeNode1.Value = this.HelpDirectory;
                R.Attributes.Append(writeNode1);
            }
            if (this.DisplayName != null)
            {
                XmlAttribute writeNode1 = WriteManifestDoc.CreateAttribute("DisplayName");
                writeNode1.Value = this.DisplayName;
                R.Attributes.Append(writeNode1);
            }

            // The path children are written after the attributes. The element name is passed in
            // because TypelibPath serves both Win32Path and Win64Path.
            if (Win32Path != null)
            {
                var tNode = Win32Path.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Win32Path");
                R.AppendChild(tNode);
            }

            if (Win64Path != null)
            {
                var tNode = Win64Path.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Win64Path");
                R.AppendChild(tNode);
            }

            if (XmlCommentList != null)
            {
                foreach (var it in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(it);
                    R.AppendChild(comment); comment = null;
                }
            }

            return R;
        }
        #endregion Methods
        #region Helpers
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute it in node.Attributes)
            {
                try
                {
                    var itName = GeneralTypes.Statics.Trim_NS(it.Name);
                    switch (itName)
                    {
                        case "VersionNumber":
                            this.VersionNumber = it.Value;
                            // Each setter silently keeps the old value when validation fails, so
                            // reading the property back and comparing it with the raw attribute
                            // text is how a rejected value is detected. Because the constructor
                            // cleared the field to null first, a rejected value leaves it null and
                            // the comparison fails.
                            if (!it.Value.Equals(this.VersionNumber))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.Value);
                                break;
                            }
                            break;
                        case "LocaleId":
                            this.LocaleId = it.Value;
                            if (!it.Value.Equals(this.LocaleId))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.Value);
                                break;
                            }
                            break;
                        case "LibraryFlag":
                            this.LibraryFlag = it.Value;
                            if (!it.Value.Equals(this.LibraryFlag))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.Value);
                                break;
                            }
                            break;
                        case "HelpDirectory":
                            this.HelpDirectory = it.Value;
                            if (!it.Value.Equals(this.HelpDirectory))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.Value);
                                break;
                            }
                            break;
                        case "DisplayName":
                            this.DisplayName = it.Value;
                            if (!it.Value.Equals(this.DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.Value);
                                break;
                            }
                            break;
                        // Any attribute other than the five known ones marks the version as bad
                        // and is not stored.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(it.Name, it.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            foreach (XmlNode it in node.ChildNodes)
            {
                try
                {
                    var itName = GeneralTypes.Statics.Trim_NS(it.Name);
                    switch (itName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(it.InnerText));
                            break;
                        case "Win32Path":
                            // If a second Win32Path appears, it replaces the first; only the last
                            // one read is kept.
                            Win32Path = new TypelibPath(it);
                            if (Win32Path.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                break;
                            }
                            break;
                        case "Win64Path":
                            // If a second Win64Path appears, it replaces the first; only the last
                            // one read is kept.
                            Win64Path = new TypelibPath(it);
                            if (Win64Path.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, it.Name, it.InnerXml);
                                break;
                            }
                            break;
                        // Only comments and the two path elements are allowed as children.
                        // Anything else is logged as unknown.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, it.Name);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {
            // VersionNumber is the only required field. A Version element without a valid
            // VersionNumber is marked bad after all attributes and children have been read.
            if (this.VersionNumber == null) return false;

            return true;
        }
        #endregion Helpers
    }

}
