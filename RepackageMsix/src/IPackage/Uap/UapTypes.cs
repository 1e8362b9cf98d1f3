/*
 * Models several UAP package-manifest elements as classes. Each class is built from an XmlNode,
 * checked, copied and written back out as XML. Each constructor calls Clear and then reads the
 * node's attributes and child nodes, keeping a string attribute only when its validating setter
 * accepts it. IsBadEntry is set, with a DumpManifestEventToEventLog call, for any refused value,
 * unexpected child, caught exception or missing required attribute, and in most classes also for
 * an unknown attribute. XML comments inside an element are kept in XmlCommentList and re-emitted
 * by CreateNode, which first makes sure the uap namespace (and uap4 or uap5 where a flag needs it)
 * is in the shared NameSpaces list. AppointmentsProvider holds AppointmentsProviderLaunchAction
 * entries, which hold LaunchAction_Appointment entries, and DeepClone, CreateNode and the CLSID
 * queries recurse down that chain.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
    /// <summary>
    /// Holds one uap Rule element with Type, Match, WindowsRuntimeAccess and a uap5 ServiceWorker
    /// flag. Type and Match must both end up set for the entry to count as good.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Set during parsing whenever anything in the node is refused, and reset only by Clear.
        /// Callers read it after construction to decide whether to keep the entry, as the
        /// AppointmentsProvider classes do with their children.
        /// </summary>
        public bool IsBadEntry;

        #region Type
        private string _Type;
        /// <summary>
        /// A non-null value that fails Validate_RuleType_String is ignored and the previous value
        /// stays, while null is always accepted. ReadInXmlNodeData detects a refusal by comparing
        /// the stored value with the attribute text afterwards.
        /// </summary>
        public string Type
        {
            get { return _Type; }
            set { if ((value == null) || GeneralTypes.Statics.Validate_RuleType_String(value)) _Type = value; }
        }
        #endregion

        #region Match
        private string _Match;
        /// <summary>
        /// Same accept-or-keep rule as Type, checked with Validate_URI_String.
        /// </summary>
        public string Match
        {
            get { return _Match; }
            set { if ((value == null) || GeneralTypes.Statics.Validate_URI_String(value)) _Match = value; }
        }
        #endregion

        #region WindowsRuntimeAccess
        private string _WindowsRuntimeAccess;
        /// <summary>
        /// Same accept-or-keep rule, checked with
        /// Validate_ApplicationContentUriRunTimeAccess_Uap_String.
        /// </summary>
        public string WindowsRuntimeAccess
        {
            get { return _WindowsRuntimeAccess; }
            set { if ((value == null) || GeneralTypes.Statics.Validate_ApplicationContentUriRunTimeAccess_Uap_String(value)) _WindowsRuntimeAccess = value; }
        }
        #endregion

        #region Uap5:ServiceWorker
        private bool? _Uap5_ServiceWorker;
        /// <summary>
        /// Not validated on set. Null means the attribute was absent, and CreateNode then leaves it
        /// out.
        /// </summary>
        public bool? Uap5_ServiceWorker
        {
            get { return _Uap5_ServiceWorker; }
            set { _Uap5_ServiceWorker = value; }
        }
        #endregion

        #region XmlCommentList
        /// <summary>
        /// Holds comment text already passed through FormatComment. CreateNode appends these after
        /// the attributes and after any child elements, so a comment's original position among
        /// siblings is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion

        /// <summary>
        /// A null node gives an empty Rule with nothing parsed and no requirement check; DeepClone
        /// starts its copy from such an instance.
        /// </summary>
        public Rule(XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        #region Class Utilities
        /// <summary>
        /// Writes the backing fields directly, so no setter validation runs here.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            _Type = null;
            _Match = null;
            _WindowsRuntimeAccess = null;
            _Uap5_ServiceWorker = null;
            XmlCommentList.Clear();
        }

        /// <summary>
        /// Starts from an empty instance and assigns each present value through the public setters,
        /// so the copy's values are validated again. string.Clone returns the same string instance,
        /// so the cast does not produce a separate string. The copy's IsBadEntry starts false.
        /// </summary>
        public Rule DeepClone()
        {
            Rule d = new Rule(null);
            if (_Type != null) d.Type = (string)_Type.Clone();
            if (_Match != null) d.Match = (string)_Match.Clone();
            if (_WindowsRuntimeAccess != null) d.WindowsRuntimeAccess = (string)_WindowsRuntimeAccess.Clone();
            if (_Uap5_ServiceWorker != null) d.Uap5_ServiceWorker = _Uap5_ServiceWorker;

            return (d);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the uap namespace by its URI. If the shared list does not have it yet, it
            // is added under the prefix "uap" and looked up again, so every later element reuses
            // that one entry.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns is null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The element takes ns.Key as its prefix and ns.Value as its namespace URI.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Rule", ns.Value);
            if (Type != null)
            {
                // Type, Match and WindowsRuntimeAccess are written as unprefixed attributes with
                // no namespace, in this fixed order whatever their order in the source.
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("Type");
                ota.Value = Type;
                node.Attributes.Append(ota);
            }
            if (Match != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("Match");
                ota.Value = Match;
                node.Attributes.Append(ota);
            }
            if (WindowsRuntimeAccess != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("WindowsRuntimeAccess");
                ota.Value = WindowsRuntimeAccess;
                node.Attributes.Append(ota);
            }
            if (Uap5_ServiceWorker != null)
            {
                // ServiceWorker belongs to the uap5 namespace, which is registered under the
                // prefix "uap5" on first use, in the same way as uap above.
                NameSpace ns5 = NameSpaceDefinitions.FindByUrl(Uap5.DeclareNameSpace.uri);
                if (ns5 is null)
                {
                    NameSpaceDefinitions.AddToList("uap5", Uap5.DeclareNameSpace.uri);
                    ns5 = NameSpaceDefinitions.FindByUrl(Uap5.DeclareNameSpace.uri);
                }

                XmlAttribute ota = WriteManifestDoc.CreateAttribute(ns5.Key, "ServiceWorker", ns5.Value);
                // bool.ToString gives "True" or "False", so lowering it yields "true" or "false".
                ota.Value = Uap5_ServiceWorker.ToString().ToLower();
                node.Attributes.Append(ota);
            }
            if (XmlCommentList != null)
            {
                foreach (string commentText in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(commentText);
                    node.AppendChild(comment);
                }
            }

            return (node);
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Each attribute and each child node is handled in its own try block. An exception is
        /// logged and flags the entry, while the remaining attributes and children are still read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    // The switch compares the name returned by Trim_NS, so its labels carry no
                    // prefix.
                    string attName = att.Name.Trim_NS();

                    switch (attName)
                    {
                        case "Type":
                            // Clear left the property null, so a value the setter refuses leaves
                            // it null and Equals returns false. For example, an invalid Type is
                            // flagged here and again by the requirements check below, since Type
                            // is still null.
                            Type = att.Value; if (!att.Value.Equals(Type)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        case "Match":
                            Match = att.Value; if (!att.Value.Equals(Match)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        case "WindowsRuntimeAccess":
                            WindowsRuntimeAccess = att.Value; if (!att.Value.Equals(WindowsRuntimeAccess)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        case "ServiceWorker":
                            // Stored without a comparison. If Convert_To_Boolean throws, the catch
                            // below flags the entry.
                            Uap5_ServiceWorker = att.Value.Convert_To_Boolean();
                            break;
                        default:
                            // In Rule an unknown attribute is only passed to the logging call, and
                            // IsBadEntry is left as it was.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    string xnName = xn.Name.Trim_NS();
                    // Only a child whose trimmed name is "#comment" is accepted. Every other child
                    // marks the entry bad.
                    if (xnName == "#comment")
                    {
                        XmlCommentList.Add(Statics.StaticClass.FormatComment(xn.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Runs after all attributes and children are read, so values refused above count as
            // missing here.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Returns false when either Type or Match is null, and ReadInXmlNodeData then flags the
        /// entry.
        /// </summary>
        private bool VerifyRequirements()
        {
            //Per https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-rule
            //Type and Match are required attributes
            if ((Type == null) || (Match == null)) return (false);

            return (true);
        }
        #endregion
    }

    /// <summary>
    /// Holds a uap LockScreen element with Notification and BadgeLogo. Parsing is done inline in
    /// the constructor and there is no requirements check, so an element with neither attribute is
    /// still a good entry.
    /// </summary>
    public class LockScreen
    {
        /// <summary>
        /// Set for refused values, unknown attributes, unexpected children or caught exceptions,
        /// and reset by Clear.
        /// </summary>
        public bool IsBadEntry;

        #region Notification
        private string _Notification;
        public string Notification
        {
            get { return _Notification; }
            // A non-null value failing Validate_LockScreenNotification_String is ignored and the
            // previous value stays.
            set { if ((value == null) || GeneralTypes.Statics.Validate_LockScreenNotification_String(value)) _Notification = value; }
        }
        #endregion

        #region BadgeLogo
        private string _BadgeLogo;
        public string BadgeLogo
        {
            get { return _BadgeLogo; }
            // Validated with Validate_ImageFile_String under the same accept-or-keep rule.
            set { if ((value == null) || GeneralTypes.Statics.Validate_ImageFile_String(value)) _BadgeLogo = value; }
        }
        #endregion

        #region XmlCommentList
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion

        #region Constructor
        /// <summary>
        /// A null node returns right after Clear, which gives the empty instance that DeepClone
        /// builds on.
        /// </summary>
        public LockScreen(XmlNode node)
        {
            Clear();

            if (node == null) return;

            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    // Matches att.Name as written, without Trim_NS. A prefixed attribute name
                    // therefore falls to the default case and flags the entry.
                    switch (att.Name)
                    {
                        case "Notification":
                            // Same set-then-compare check as in Rule: a refused value leaves the
                            // property null, so the comparison fails and the entry is flagged.
                            Notification = att.Value; if (!att.Value.Equals(Notification)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        case "BadgeLogo":
                            BadgeLogo = att.Value; if (!att.Value.Equals(BadgeLogo)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        default:
                            // Here an unknown attribute marks the entry bad as well as being
                            // logged.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    string xnName = xn.Name.Trim_NS();
                    // Comment children are kept, and any other child marks the entry bad.
                    if (xnName == "#comment")
                    {
                        XmlCommentList.Add(Statics.StaticClass.FormatComment(xn.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
        }
        #endregion

        #region Class Utilities
        /// <summary>
        /// Clears through the setters, which always accept null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Notification = null;
            BadgeLogo = null;
        }

        /// <summary>
        /// Copies only the two attribute values, through the validating setters.
        /// </summary>
        public LockScreen DeepClone()
        {
            LockScreen d = new LockScreen(null);
            if (_Notification != null) d.Notification = (string)_Notification.Clone();
            if (_BadgeLogo != null) d.BadgeLogo = (string)_BadgeLogo.Clone();
            return (d);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the uap namespace under "uap" if it is missing, then reuses it for the
            // element. Both attributes are written unprefixed.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns is null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "LockScreen", ns.Value);

            if (Notification != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("Notification");
                ota.Value = Notification;
                node.Attributes.Append(ota);
            }
            if (BadgeLogo != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("BadgeLogo");
                ota.Value = BadgeLogo;
                node.Attributes.Append(ota);
            }
            if (XmlCommentList != null)
            {
                foreach (string commentText in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(commentText);
                    node.AppendChild(comment);
                }
            }

            return (node);
        }
        #endregion
    }

    /// <summary>
    /// Holds a uap TileUpdate element with Recurrence and UriTemplate. It is parsed inline like
    /// LockScreen and has no requirements check.
    /// </summary>
    public class TileUpdate
    {
        /// <summary>
        /// Set for refused values, unknown attributes, unexpected children or caught exceptions,
        /// and reset by Clear.
        /// </summary>
        public bool IsBadEntry;

        #region Recurrence
        private string _Recurrence;
        public string Recurrence
        {
            get { return _Recurrence; }
            // A non-null value failing Validate_Recurrence_String is ignored and the previous
            // value stays.
            set { if ((value == null) || GeneralTypes.Statics.Validate_Recurrence_String(value)) _Recurrence = value; }
        }
        #endregion

        #region UriTemplate
        private string _UriTemplate;
        public string UriTemplate
        {
            get { return _UriTemplate; }
            // Validated with Validate_URI_String under the same accept-or-keep rule.
            set { if ((value == null) || GeneralTypes.Statics.Validate_URI_String(value)) _UriTemplate = value; }
        }
        #endregion

        #region XmlCommentList
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion

        #region Constructor
        public TileUpdate(XmlNode node)
        {
            Clear();

            // A null node stops after Clear, leaving an empty, good entry.
            if (node == null) return;

            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    // Matches the raw attribute name, not the Trim_NS form, so prefixed names go
                    // to the default case.
                    switch (att.Name)
                    {
                        case "Recurrence":
                            // A refused value leaves the property null, so Equals fails and the
                            // entry is flagged and logged.
                            Recurrence = att.Value; if (!att.Value.Equals(Recurrence)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        case "UriTemplate":
                            UriTemplate = att.Value; if (!att.Value.Equals(UriTemplate)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    string xnName = xn.Name.Trim_NS();
                    // Comment children are kept, and every other child flags the entry.
                    if (xnName == "#comment")
                    {
                        XmlCommentList.Add(Statics.StaticClass.FormatComment(xn.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
        }
        #endregion

        #region Class Utilities
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Recurrence = null;
            UriTemplate = null;
        }

        /// <summary>
        /// Copies Recurrence and UriTemplate through the validating setters into a fresh empty
        /// instance.
        /// </summary>
        public TileUpdate DeepClone()
        {
            TileUpdate d = new TileUpdate(null);
            if (_Recurrence != null) d.Recurrence = (string)_Recurrence.Clone();
            if (_UriTemplate != null) d.UriTemplate = (string)_UriTemplate.Clone();
            return (d);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers "uap" on first use, then writes Recurrence and UriTemplate as unprefixed
            // attributes, followed by the stored comments.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns is null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "TileUpdate", ns.Value);
            if (Recurrence != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("Recurrence");
                ota.Value = Recurrence;
                node.Attributes.Append(ota);
            }
            if (UriTemplate != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("UriTemplate");
                ota.Value = UriTemplate;
                node.Attributes.Append(ota);
            }
            if (XmlCommentList != null)
            {
                foreach (string commentText in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(commentText);
                    node.AppendChild(comment);
                }
            }

            return (node);
        }
        #endregion
    }

    /// <summary>
    /// Container for AppointmentsProviderLaunchActions children. It accepts no attributes and has
    /// no required content.
    /// </summary>
    public class AppointmentsProvider
    {
        public bool IsBadEntry;

        #region AppointmentsProviderLaunchAction
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Each entry comes from one AppointmentsProviderLaunchActions child element that parsed
        /// without errors. Children with IsBadEntry set are never added.
        /// </summary>
        public List<AppointmentsProviderLaunchAction> AppointmentsProviderLaunchActionList { get; set; } = new List<AppointmentsProviderLaunchAction>();
        #endregion

        #region Constructor
        public AppointmentsProvider(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion

        #region Class Utilities
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            AppointmentsProviderLaunchActionList.Clear();
        }

        public AppointmentsProvider DeepClone()
        {
            AppointmentsProvider d = new AppointmentsProvider(null);

            // Copies each child through its own DeepClone, so the two lists share no entry
            // objects.
            foreach (AppointmentsProviderLaunchAction sp in AppointmentsProviderLaunchActionList) d.AppointmentsProviderLaunchActionList.Add(sp.DeepClone());

            return (d);
        }

        /// <summary>
        /// Returns true as soon as any child reports the CLSID and false for an empty list. The
        /// check goes down through AppointmentsProviderLaunchAction to LaunchAction_Appointment.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (AppointmentsProviderLaunchAction sp in AppointmentsProviderLaunchActionList)
            {
                if (sp.HasClsidReference(clsid)) return (true);
            }

            return (false);
        }
        /// <summary>
        /// Same short-circuit search as HasClsidReference, asking each child about a definition
        /// instead.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (AppointmentsProviderLaunchAction sp in AppointmentsProviderLaunchActionList)
            {
                if (sp.HasClsidDefinition(clsid)) return (true);
            }

            return (false);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the uap namespace under "uap" if it is missing, before the element is
            // created.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns is null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "AppointmentsProvider", ns.Value);
            if (AppointmentsProviderLaunchActionList != null)
            {
                // Children are written before the comments, so all comments land after the child
                // elements. Each child uses the same NameSpaces list, so any namespace it
                // registers is shared.
                foreach (AppointmentsProviderLaunchAction LaunchAction in AppointmentsProviderLaunchActionList)
                {
                    XmlNode n = LaunchAction.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }
            if (XmlCommentList != null)
            {
                foreach (string commentText in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(commentText);
                    node.AppendChild(comment);
                }
            }

            return (node);
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    string attName = att.Name.Trim_NS();
                    // Every attribute is unexpected on this element, so each one flags the entry
                    // and is logged.
                    IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    string xnName = xn.Name.Trim_NS();
                    switch (xnName)
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(xn.InnerText));
                            break;
                        // Each AppointmentsProviderLaunchActions element becomes one list entry. A
                        // bad one flags this entry and is dropped, so the list holds only good
                        // children.
                        case "AppointmentsProviderLaunchActions":
                            AppointmentsProviderLaunchAction alaPLA = new AppointmentsProviderLaunchAction(xn);
                            if (alaPLA.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                            }
                            else AppointmentsProviderLaunchActionList.Add(alaPLA);
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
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
            //Nothing required

            return (true);
        }
        #endregion
    }
    /// <summary>
    /// Models one AppointmentsProviderLaunchActions element: an optional DesiredView attribute and
    /// up to ten LaunchAction children parsed as LaunchAction_Appointment.
    /// </summary>
    public class AppointmentsProviderLaunchAction
    {
        public bool IsBadEntry;

        #region DesiredView
        private string _DesiredView;
        public string DesiredView
        {
            get { return _DesiredView; }
            // A non-null value failing Validate_DesiredView_String is ignored and the previous
            // value stays.
            set { if ((value == null) || GeneralTypes.Statics.Validate_DesiredView_String(value)) _DesiredView = value; }
        }
        #endregion

        #region LaunchAction
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds at most ten entries when filled by parsing. CreateNode writes each entry back as a
        /// "LaunchAction" element.
        /// </summary>
        public List<LaunchAction_Appointment> LaunchActionList { get; set; } = new List<LaunchAction_Appointment>();
        #endregion

        #region Constructor
        public AppointmentsProviderLaunchAction(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion

        #region Class Utilities
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            DesiredView = null;

            LaunchActionList.Clear();
        }

        /// <summary>
        /// Copies DesiredView through its setter and each LaunchAction_Appointment through its own
        /// DeepClone.
        /// </summary>
        public AppointmentsProviderLaunchAction DeepClone()
        {
            AppointmentsProviderLaunchAction d = new AppointmentsProviderLaunchAction(null);
            if (_DesiredView != null) d.DesiredView = (string)_DesiredView.Clone();

            foreach (LaunchAction_Appointment sp in LaunchActionList) d.LaunchActionList.Add(sp.DeepClone());

            return (d);
        }

        /// <summary>
        /// Returns true at the first child that reports the CLSID and false when the list is empty.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (LaunchAction_Appointment sp in LaunchActionList)
            {
                if (sp.HasClsidReference(clsid)) return (true);
            }

            return (false);
        }
        /// <summary>
        /// Same short-circuit search as HasClsidReference, asking each child about a definition
        /// instead.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (LaunchAction_Appointment sp in LaunchActionList)
            {
                if (sp.HasClsidDefinition(clsid)) return (true);
            }

            return (false);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns is null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Uses the element name that AppointmentsProvider looks for when reading, so a written
            // node can be parsed back into this class.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "AppointmentsProviderLaunchActions", ns.Value);

            if (DesiredView != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("DesiredView");
                ota.Value = DesiredView;
                node.Attributes.Append(ota);
            }

            if (LaunchActionList != null)
            {
                foreach (LaunchAction_Appointment LaunchAction in LaunchActionList)
                {
                    // The element name is passed in because LaunchAction_Appointment.CreateNode
                    // takes it as an argument.
                    XmlNode n = LaunchAction.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "LaunchAction");
                    node.AppendChild(n);
                }
            }
            if (XmlCommentList != null)
            {
                foreach (string commentText in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(commentText);
                    node.AppendChild(comment);
                }
            }

            return (node);
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    // Attributes are matched after Trim_NS. DesiredView is the only accepted one,
                    // and any other flags the entry.
                    string attName = att.Name.Trim_NS();
                    switch (attName)
                    {
                        case "DesiredView":
                            DesiredView = att.Value; if (!att.Value.Equals(DesiredView)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    string xnName = xn.Name.Trim_NS();
                    switch (xnName)
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(xn.InnerText));
                            break;
                        // A child that parses with errors flags this entry and is dropped without
                        // counting toward the limit of ten.
                        case "LaunchAction":
                            LaunchAction_Appointment alaLA = new LaunchAction_Appointment(xn);
                            // The count is checked before each add. With twelve good LaunchAction
                            // children, counts 0 through 9 pass and ten are added, while the
                            // eleventh and twelfth each flag the entry as "Too many entries." and
                            // are not kept.
                            if (alaLA.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                            }
                            else if (LaunchActionList.Count() < 10) LaunchActionList.Add(alaLA);
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", xn.Name);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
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
            //Nothing required

            return (true);
        }
        #endregion
    }

    /// <summary>
    /// Models a uap AppService element with a required Name, an optional ServerName and a uap4
    /// SupportsMultipleInstances flag. It has no children besides comments.
    /// </summary>
    public class AppService
    {
        public bool IsBadEntry;

        #region Name
        private string _Name;
        public string Name
        {
            get { return _Name; }
            // A non-null value failing Validate_AppServiceName_String is ignored and the previous
            // value stays.
            set { if ((value == null) || GeneralTypes.Statics.Validate_AppServiceName_String(value)) _Name = value; }
        }
        #endregion

        #region ServerName
        private string _ServerName;
        public string ServerName
        {
            get { return _ServerName; }
            // Validated with Validate_AsciiWindowsId_String under the same accept-or-keep rule.
            set { if ((value == null) || GeneralTypes.Statics.Validate_AsciiWindowsId_String(value)) _ServerName = value; }
        }
        #endregion

        #region Uap4:SupportsMultipleInstances
        /// <summary>
        /// Not validated on set. Null means absent, and CreateNode then writes no attribute.
        /// </summary>
        public bool? SupportsMultipleInstances_uap4{ get; set; }
        #endregion

        #region XmlCommentList
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion

        #region Constructor
        public AppService(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion

        #region Class Utilities
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Name = null;
            ServerName = null;
            SupportsMultipleInstances_uap4 = null;
        }

        public AppService DeepClone()
        {
            AppService d = new AppService(null);
            if (_Name != null) d.Name = (string)_Name.Clone();
            if (_ServerName != null) d.ServerName = (string)_ServerName.Clone();
            // Copied as it is, null included.
            d.SupportsMultipleInstances_uap4 = SupportsMultipleInstances_uap4;

            return (d);
        }

        /// <summary>
        /// Returns false whatever the argument, since the class stores no CLSID value.
        /// HasClsidDefinition below behaves the same way.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return (false);
        }
        public bool HasClsidDefinition(string clsid)
        {
            return (false);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the uap namespace under "uap" if it is missing. Name and ServerName are
            // then written unprefixed.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns is null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "AppService", ns.Value);

            if (Name != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("Name");
                ota.Value = Name;
                node.Attributes.Append(ota);
            }
            if (ServerName != null)
            {
                XmlAttribute ota = WriteManifestDoc.CreateAttribute("ServerName");
                ota.Value = ServerName;
                node.Attributes.Append(ota);
            }
            if (SupportsMultipleInstances_uap4 != null)
            {
                // SupportsMultipleInstances goes in the uap4 namespace, registered under "uap4" on
                // first use. It is written as "true" or "false".
                NameSpace nsu4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
                if (nsu4 is null)
                {
                    NameSpaceDefinitions.AddToList("uap4", Uap4.DeclareNameSpace.uri);
                    nsu4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
                }

                XmlAttribute ota = WriteManifestDoc.CreateAttribute(nsu4.Key, "SupportsMultipleInstances", nsu4.Value);
                ota.Value = SupportsMultipleInstances_uap4.ToString().ToLower();
                node.Attributes.Append(ota);
            }
            if (XmlCommentList != null)
            {
                foreach (string commentText in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(commentText);
                    node.AppendChild(comment);
                }
            }

            return (node);
        }
        #endregion

        #region Utilities
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    // Matching uses the Trim_NS form of the name, so the switch labels carry no
                    // prefix.
                    string attName = att.Name.Trim_NS();

                    switch (attName)
                    {
                        case "Name":
                            // A refused Name leaves the property null, so Equals fails here and
                            // the requirements check below fails as well.
                            Name = att.Value; if (!att.Value.Equals(Name)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        case "ServerName":
                            ServerName = att.Value; if (!att.Value.Equals(ServerName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value); }
                            break;
                        case "SupportsMultipleInstances":
                            // Stored without a comparison. An exception from Convert_To_Boolean is
                            // caught below and flags the entry.
                            SupportsMultipleInstances_uap4 = att.Value.Convert_To_Boolean();
                            break;
                        default:
                            // As in Rule, an unknown attribute here is only logged and IsBadEntry
                            // is left unchanged.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    string xnName = xn.Name.Trim_NS();
                    // Only comment children are kept, and anything else flags the entry.
                    if (xnName == "#comment")
                    {
                        XmlCommentList.Add(Statics.StaticClass.FormatComment(xn.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            // Runs after all attributes are read, so a missing Name or one refused by its setter
            // flags the entry here.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            //Per https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-appservice
            //Name attribute is required. 
            if (Name == null) return (false);

            return (true);
        }
        #endregion
    }
}
