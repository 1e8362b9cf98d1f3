/*
 * Reads and writes the uap13 manifest elements: a HostRuntimeDependency with three required
 * attributes, a Category-bearing ApplicationExtension built on ExtensionBase, and an AutoUpdate
 * element that owns one AppInstaller child whose File must end in an .appinstaller extension. Each
 * constructor clears its object, then reads an XmlNode through property setters that keep a value
 * only when its validator accepts it. The readers then compare the stored value with the attribute
 * text to decide IsBadEntry. AutoUpdate's reader builds an AppInstaller from its child node and
 * keeps it only when that child read cleanly. Each CreateNode writes its element into a
 * caller-supplied XmlDocument and registers the uap13 prefix in the shared NameSpaceDefinitions on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace RepackageMsix.IPackage.Uap13
{
    public static class Statics
    {

        /// <summary>
        /// not sure what can be here, just limit to *.appinstaller.
        /// </summary>
        public static bool Validate_AppInstallerFilePath_String(string test)
        {
            // The general file-name check must pass first. Only then is the extension tested.
            if (!global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_FileName_String(test)) return false;

            // The pattern needs at least one character before ".appinstaller" and spells each
            // letter as a two-case class. So "Setup.AppInstaller" matches, but ".appinstaller"
            // alone does not. The pattern is not anchored, so IsMatch also succeeds when the
            // extension appears mid-name, as in "a.appinstaller.txt".
            System.Text.RegularExpressions.Regex find_dotExtension = new System.Text.RegularExpressions.Regex(@".+\.([Aa][Pp][Pp][Ii][Nn][Ss][Tt][Aa][Ll][Ll][Ee][Rr])");
            if (find_dotExtension.IsMatch(test)) return true;

            // Any name the pattern does not match is rejected here, for example "setup.msix".
            return false;
        }

    }

    public static class DeclareNameSpace
    {
        /// <summary>
        /// CreateNode in each class below looks up or registers this URI in NameSpaceDefinitions.
        /// </summary>
        public static string uri = @"http://schemas.microsoft.com/appx/manifest/uap/windows10/13";
        /// <summary>
        /// This relies on uri being initialized first, because static fields initialize in textual
        /// order.
        /// </summary>
        public static string URI = DeclareNameSpace.uri.ToUpper();
        public static string prefix = @"uap13";
    }

    /// <summary>
    /// Holds one HostRuntimeDependency element. Name, Publisher and MinVersion are all required.
    /// Unknown attributes mark it bad, while unknown child elements are only logged.
    /// </summary>
    public class HostRuntimeDependency
    {
        /// <summary>
        /// The reader sets this when a value is rejected, an attribute is unknown, a read throws or
        /// a requirement is missing. Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Holds comment children in document order, as returned by FormatComment. CreateNode
        /// writes them back after the attributes.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Name;
        /// <summary>
        /// Null is always stored. A non-null value is kept only when
        /// Validate_AsciiIdentifier_String accepts it; otherwise the earlier value stays.
        /// </summary>
        public string Name
        {
            get { return this._Name; }
            set
            {
                if (value == null) { this._Name = value; }
                else
                {
                    if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_AsciiIdentifier_String(value)) this._Name = value;
                }
            }
        }
        private string _Publisher;
        /// <summary>
        /// Same rule as Name, with Validate_Publisher_2010_v2_String as the check.
        /// </summary>
        public string Publisher
        {
            get { return this._Publisher; }
            set
            {
                if (value == null) { this._Publisher = value; }
                else
                {
                    if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_Publisher_2010_v2_String(value)) this._Publisher = value;
                }
            }
        }
        private string _MinVersion;
        /// <summary>
        /// Same rule, with Validate_VersionQuad_String as the check. The version is kept as text
        /// and never parsed into numbers here.
        /// </summary>
        public string MinVersion
        {
            get { return this._MinVersion; }
            set
            {
                if (value == null) { this._MinVersion = value; }
                else
                {
                    if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value)) this._MinVersion = value;
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Constructs a HostRuntimeDependency from an XmlNode or makes an empty class.
        /// </summary>
        public HostRuntimeDependency(System.Xml.XmlNode node) { this.Clear(); if (node != null) this.ReadInXmlNodeData(node); return; }

        //-------------------------------------------------------------------
        public void Clear()
        {
            // The constructor calls Clear before reading, so every value the reader compares
            // against starts null.
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();

            // Null passes each setter without validation, so these assignments always clear the
            // fields.
            this.Name = null;
            this.Publisher = null;
            this.MinVersion = null;

            return;
        }

        //-------------------------------------------------------------------
        public HostRuntimeDependency DeepClone()
        {
            // The new instance starts empty, and the three attribute values are copied into it
            // through their validating setters.
            HostRuntimeDependency instance = new HostRuntimeDependency(null);

            if (this._Name != null) instance.Name = (string)this._Name.Clone();
            if (this._Publisher != null) instance.Publisher = (string)this._Publisher.Clone();
            if (this._MinVersion != null) instance.MinVersion = (string)this._MinVersion.Clone();

            return instance;
        }

        #region Output as XmlNode
        //-------------------------------------------------------------------
        /// <summary>
        /// This takes in an existing XmlDocument, and outputs this class as an XmlNode created by that input XmlDocument.
        /// </summary>
        public System.Xml.XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The uap13 prefix is taken from the caller's definitions, or registered under "uap13"
            // and looked up again. Its Key and Value then name the element.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null) { NameSpaceDefinitions.AddToList("uap13", DeclareNameSpace.uri); thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        thisNameSpace.Key, "HostRuntimeDependency", thisNameSpace.Value);

            // Each attribute is written unqualified and only when non-null. A dependency whose
            // value was rejected on read is therefore written without that attribute.
            if (this.Name != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Name");
                attribute.Value = this.Name;
                thisNode.Attributes.Append(attribute);
            }

            if (this.Publisher != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Publisher");
                attribute.Value = this.Publisher;
                thisNode.Attributes.Append(attribute);
            }

            if (this.MinVersion != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("MinVersion");
                attribute.Value = this.MinVersion;
                thisNode.Attributes.Append(attribute);
            }

            // Comments are appended as child nodes after all the attributes, in list order.
            if (this.XmlCommentList != null)
            {
                foreach (string value in this.XmlCommentList)
                {
                    XmlComment xmlValue = WriteManifestDoc.CreateComment(value);
                    thisNode.AppendChild(xmlValue);
                }
            }

            return thisNode;
        }

        #endregion Output as XmlNode

        #region Input an XmlNode
        //-------------------------------------------------------------------
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            // Each attribute is read inside its own try block, so one failure does not stop the
            // rest.
            foreach (System.Xml.XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case @"Name":
                            this.Name = attribute.Value;
                            // This comparison detects a rejected value. Name started null, so a
                            // rejected value leaves it null, Equals returns false, and the entry
                            // is flagged and logged as a bad value.
                            if (!attribute.Value.Equals(this.Name))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case @"Publisher":
                            this.Publisher = attribute.Value;
                            if (!attribute.Value.Equals(this.Publisher))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case @"MinVersion":
                            this.MinVersion = attribute.Value;
                            if (!attribute.Value.Equals(this.MinVersion))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        // Any attribute other than the three known ones flags the entry. The
                        // ApplicationExtension reader, by contrast, leaves unmatched attributes
                        // unflagged.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        // Comment children are kept, after passing through FormatComment, so
                        // CreateNode can write them back.
                        case @"#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        // Unknown child elements are logged, but unlike unknown attributes they do
                        // not set IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // This runs after every attribute and child has been read. A missing attribute and a
            // rejected one both end up null here, and both add a requirements event to the log.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, @"Missing Requirements.", node.InnerText);
            }

            return;
        }
        //-------------------------------------------------------------------
        private bool VerifyRequirements()
        {
            // All three attributes are required, and any null one fails the check.
            if ((this.Name == null) ||
                (this.Publisher == null) ||
                (this.MinVersion == null)) return false;

            return true;
        }
        #endregion Input an XmlNode


    }

    public class ApplicationExtension : ExtensionBase
    {
        private string _Category;
        /// <summary>
        /// A non-null value is kept only when Validate_ExtensionCategory_Uap13_String accepts it.
        /// Null always clears the field.
        /// </summary>
        public string Category
        {
            get { return this._Category; }
            set
            {
                if (value == null) { this._Category = value; }
                else
                {
                    if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ExtensionCategory_Uap13_String(value, true, false)) this._Category = value;
                }
            }
        }

        #region Constructor
        //-------------------------------------------------------------------
        /// <summary>
        /// Constructs a ApplicationExtension from an XmlNode or makes an empty class.
        /// </summary>
        public ApplicationExtension(System.Xml.XmlNode node) {  this.Clear(); if (node != null) { this.ReadInXmlNodeData(node); } return; }

        //-------------------------------------------------------------------
        public override void Clear() {  base.Clear(); this.Category = null; return; }

        //-------------------------------------------------------------------
        public ApplicationExtension DeepClone()
        {
            // The null-node constructor only clears, so copying starts from IsBadEntry false and
            // Category null.
            ApplicationExtension instance = new ApplicationExtension(null);

            // The base values come from Clone and are copied one field at a time onto the new
            // instance.
            ExtensionBase inherited = this.Clone();
            instance.IsBadEntry = inherited.IsBadEntry;

            // A fresh list keeps the clone's comments separate from the source's.
            instance.XmlCommentList = new List<string>(inherited.XmlCommentList);
            instance.Executable = inherited.Executable;
            instance.EntryPoint = inherited.EntryPoint;
            instance.RuntimeType = inherited.RuntimeType;
            instance.StartPage = inherited.StartPage;
            instance.ResourceGroup = inherited.ResourceGroup;
            instance.Uap10_TrustLevel = inherited.Uap10_TrustLevel;
            instance.Uap10_RuntimeBehavior = inherited.Uap10_RuntimeBehavior;
            instance.Uap10_HostId = inherited.Uap10_HostId;
            instance.Uap10_Parameters = inherited.Uap10_Parameters;
            instance.Uap11_Id = inherited.Uap11_Id;
            instance.Uap11_Subsystem = inherited.Uap11_Subsystem;
            instance.Uap11_SupportsMultipleInstances = inherited.Uap11_SupportsMultipleInstances;
            instance.Uap11_ResourceGroup = inherited.Uap11_ResourceGroup;
            instance.Uap11_CurrentDirectoryPath = inherited.Uap11_CurrentDirectoryPath;
            instance.Uap11_Parameters = inherited.Uap11_Parameters;
            instance.Desktop7_CompatMode = inherited.Desktop7_CompatMode;
            instance.Desktop7_Scope = inherited.Desktop7_Scope;
            // Category runs through the uap13 validator again on assignment.
            if (this._Category != null) instance.Category = (string)this._Category.Clone();

            return instance;
        }

        //-------------------------------------------------------------------
        public bool HasClsidReference(string clsid) { return false; }

        //-------------------------------------------------------------------
        public bool HasClsidDefinition(string clsid) { return false; }

        #endregion Constructor

        #region Output as XmlNode
        //-------------------------------------------------------------------
        /// <summary>
        /// This takes in an existing XmlDocument, and outputs this class as an XmlNode created by that input XmlDocument.
        /// </summary>
        public System.Xml.XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // The uap13 prefix from the caller's definitions is reused. It is registered only when
            // the URI is not yet present.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null) { NameSpaceDefinitions.AddToList("uap13", DeclareNameSpace.uri); thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode thisNode;
            if (thisNameSpace != null)
            {
                thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        thisNameSpace.Key, Node_Name, thisNameSpace.Value);
            }
            else
            {
                // This fallback runs when the lookup still fails. It uses the built-in prefix and
                // URI, and AddToCreatedNode then receives a null namespace.
                thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }

            // Category is omitted when null.
            if (this.Category != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Category");
                attribute.Value = this.Category;
                thisNode.Attributes.Append(attribute);
            }

            // The inherited attributes and children are added after Category.
            this.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, thisNameSpace, thisNode);

            return thisNode;
        }
        #endregion Output as XmlNode

        #region Input an XmlNode
        //-------------------------------------------------------------------
        public override void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            // Base values are read first. This reader then handles Category alone and leaves every
            // other attribute unflagged.
            base.ReadInXmlNodeData(node);

            foreach (System.Xml.XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case @"Category":
                            this.Category = attribute.Value;
                            // A rejected Category stays null from Clear, so the mismatch sets
                            // IsBadEntry without a bad-value log entry.
                            if (!attribute.Value.Equals(this.Category))
                            {
                                this.IsBadEntry = true;
                                // Do not warn about BadValue. It is simple to already be corrected during Import.
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception on one attribute flags the entry, and reading continues with
                    // the next attribute.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // No child case exists, so only an exception while reading a child changes state.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Category is the sole requirement checked here.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, @"Missing Requirements.", node.InnerText);
            }

            return;
        }
        //-------------------------------------------------------------------
        private bool VerifyRequirements()
        {
            if (this.Category == null) return false;

            return true;
        }
        #endregion Input an XmlNode
    }

    /// <summary>
    /// Holds one AppInstaller element. Its only attribute, File, is required and must pass
    /// Validate_AppInstallerFilePath_String.
    /// </summary>
    public class AppInstaller
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _File;
        /// <summary>
        /// A non-null path is kept only when it passes the .appinstaller check. For example,
        /// "Update.msix" never is.
        /// </summary>
        public string File
        {
            get { return this._File; }
            set
            {
                if (value == null) { this._File = value; }
                else
                {
                    if (global::RepackageMsix.IPackage.Uap13.Statics.Validate_AppInstallerFilePath_String(value)) this._File = value;
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Constructs a AppInstaller from an XmlNode or makes an empty class.
        /// </summary>
        public AppInstaller(System.Xml.XmlNode node) { this.Clear(); if (node != null) this.ReadInXmlNodeData(node); return; }

        //-------------------------------------------------------------------
        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();

            this.File = null;

            return;
        }

        //-------------------------------------------------------------------
        public AppInstaller DeepClone()
        {
            // File is copied through its validating setter into an instance that starts cleared.
            AppInstaller instance = new AppInstaller(null);

            if (this._File != null) instance.File = (string)this._File.Clone();

            return instance;
        }

        #region Output as XmlNode
        //-------------------------------------------------------------------
        /// <summary>
        /// This takes in an existing XmlDocument, and outputs this class as an XmlNode created by that input XmlDocument.
        /// </summary>
        public System.Xml.XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The caller's uap13 prefix is reused, or "uap13" is registered on first use.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null) { NameSpaceDefinitions.AddToList("uap13", DeclareNameSpace.uri); thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        thisNameSpace.Key, "AppInstaller", thisNameSpace.Value);

            // File is written unqualified and only when non-null.
            if (this.File != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("File");
                attribute.Value = this.File;
                thisNode.Attributes.Append(attribute);
            }

            if (this.XmlCommentList != null)
            {
                foreach (string value in this.XmlCommentList)
                {
                    XmlComment xmlValue = WriteManifestDoc.CreateComment(value);
                    thisNode.AppendChild(xmlValue);
                }
            }

            return thisNode;
        }

        #endregion Output as XmlNode

        #region Input an XmlNode
        //-------------------------------------------------------------------
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case @"File":
                            this.File = attribute.Value;
                            // File started null, so a rejected path leaves it null. The mismatch
                            // then flags the entry and logs the original text.
                            if (!attribute.Value.Equals(this.File))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        // Any attribute besides File flags the entry.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Comments are collected. Other child elements are logged without setting IsBadEntry.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case @"#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // A missing File and a rejected one both fail here, so a rejected path is logged
            // twice: once as a bad value and once for missing requirements.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, @"Missing Requirements.", node.InnerText);
            }

            return;
        }
        //-------------------------------------------------------------------
        private bool VerifyRequirements()
        {
            // File is the only requirement.
            if (this.File == null) return false;

            return true;
        }
        #endregion Input an XmlNode
    }

    /// <summary>
    /// Holds an AutoUpdate element. It has no attributes of its own, and its single required child
    /// is an AppInstaller.
    /// </summary>
    public class AutoUpdate
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Stays null until a clean AppInstaller child is read. CreateNode writes it as the only
        /// child element.
        /// </summary>
        public AppInstaller AppInstaller { get; set; }

        //-------------------------------------------------------------------
        /// <summary>
        /// Constructs a AutoUpdate from an XmlNode or makes an empty class.
        /// </summary>
        public AutoUpdate(System.Xml.XmlNode node) { this.Clear(); if (node != null) this.ReadInXmlNodeData(node); return; }

        //-------------------------------------------------------------------
        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();

            this.AppInstaller = null;

            return;
        }

        //-------------------------------------------------------------------
        public AutoUpdate DeepClone()
        {
            AutoUpdate instance = new AutoUpdate(null);

            // The child is deep-cloned rather than shared, so changing the copy's AppInstaller
            // leaves the source's untouched.
            if (this.AppInstaller != null) instance.AppInstaller = this.AppInstaller.DeepClone();

            return instance;
        }

        #region Output as XmlNode
        //-------------------------------------------------------------------
        /// <summary>
        /// This takes in an existing XmlDocument, and outputs this class as an XmlNode created by that input XmlDocument.
        /// </summary>
        public System.Xml.XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // The uap13 prefix is resolved the same way as for the AppInstaller child, so both
            // elements share one registered entry.
            if (thisNameSpace == null) { NameSpaceDefinitions.AddToList("uap13", DeclareNameSpace.uri); thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        thisNameSpace.Key, "AutoUpdate", thisNameSpace.Value);

            // The AppInstaller child is written before the comments. Comments that preceded it in
            // the source therefore come out after it.
            if (this.AppInstaller != null)
            {
                XmlNode childNode = this.AppInstaller.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                thisNode.AppendChild(childNode);
            }

            if (this.XmlCommentList != null)
            {
                foreach (string value in this.XmlCommentList)
                {
                    XmlComment xmlValue = WriteManifestDoc.CreateComment(value);
                    thisNode.AppendChild(xmlValue);
                }
            }

            return thisNode;
        }

        #endregion Output as XmlNode

        #region Input an XmlNode
        //-------------------------------------------------------------------
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            // AutoUpdate accepts no attributes, so every attribute falls to the default branch and
            // flags the entry.
            foreach (System.Xml.XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case @"#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        // If several AppInstaller children are present, each clean one replaces
                        // the previous, so the last clean one is kept.
                        case @"AppInstaller":
                            // The child node is parsed into a fresh AppInstaller. A bad child is
                            // logged with its inner XML and discarded, which leaves AppInstaller
                            // null so the requirement check fails too.
                            global::RepackageMsix.IPackage.Uap13.AppInstaller appInstallerNode = new AppInstaller(childNode);
                            if (appInstallerNode.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                            else
                                this.AppInstaller = appInstallerNode;
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // This runs after all children are read, so a rejected AppInstaller child is reported
            // both as a bad value and as a missing requirement.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, @"Missing Requirements.", node.InnerText);
            }

            return;
        }
        //-------------------------------------------------------------------
        private bool VerifyRequirements()
        {
            // Fails whenever no clean AppInstaller was read, whether the child was missing or
            // rejected.
            if (this.AppInstaller == null) return false;

            return true;
        }
        #endregion Input an XmlNode
    }
}
