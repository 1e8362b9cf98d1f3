/*
 * Models a desktop7 application extension: a Category and an optional prefixed Scope on top of the
 * fields inherited from ExtensionBase, plus eight lists of child declarations. Reading runs the
 * base reader first, then takes the two own attributes and builds each child through its own
 * constructor; children reporting IsBadEntry are dropped and this extension is marked bad. Writing
 * builds the element, adds the own attributes, passes it to the inherited AddToCreatedNode and
 * appends children in a fixed order. The CLSID queries fan out over every list, and DeepClone
 * rebuilds the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop7
{
    public class ApplicationExtension : ExtensionBase
    {
        private string _Category;
        private string _D7_Scope;

        /// <summary>
        /// Each list keeps children in document order and holds only children whose own parse
        /// succeeded.
        /// </summary>
        public List<ApprovedShellExtension> ApprovedShellExtensionList { get; set; } = new List<ApprovedShellExtension>();
        public List<ControlPanelItem> ControlPanelItemList { get; set; } = new List<ControlPanelItem>();
        public List<Service> ServiceList { get; set; } = new List<Service>();
        public List<Shortcut> ShortcutList { get; set; } = new List<Shortcut>();
        public List<ApplicationRegistration> ApplicationRegistrationList { get; set; } = new List<ApplicationRegistration>();
        public List<MailProvider> MailProviderList { get; set; } = new List<MailProvider>();
        public List<DesktopAppMigration> DesktopAppMigrationList { get; set; } = new List<DesktopAppMigration>();
        public List<SystemFileAssociation> SystemFileAssociationList { get; set; } = new List<SystemFileAssociation>();
        /// <summary>
        /// Category is required by VerifyRequirements. The validator's two flags are passed as
        /// shown, and a rejected value leaves the previous one in place.
        /// </summary>
        public string Category { get => _Category; set { if (value == null || GeneralTypes.Statics.Validate_ExtensionCategory_Desktop7_String(value, true, false)) _Category = value; } }
        /// <summary>
        /// D7_Scope holds only the Scope attribute read with the desktop7 prefix. It is a separate
        /// property from the inherited Desktop7_Scope, which DeepClone copies on its own.
        /// </summary>
        public string D7_Scope { get => _D7_Scope; set { if (value == null || GeneralTypes.Statics.Validate_ExtensionCategory_Desktop7_Scope_String(value)) _D7_Scope = value; } }

        /// <summary>
        /// Clear runs first so a null node yields an empty extension, as DeepClone relies on; the
        /// override runs the base reader first, then its own.
        /// </summary>
        public ApplicationExtension(XmlNode node) { Clear(); if (node != null) { this.ReadInXmlNodeData(node); } }

        /// <summary>
        /// Inherited state is reset by the base call; the eight lists are then emptied in place, so
        /// references obtained earlier see them empty.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            D7_Scope = null;
            ApprovedShellExtensionList.Clear();
            ControlPanelItemList.Clear();
            ServiceList.Clear();
            ShortcutList.Clear();
            ApplicationRegistrationList.Clear();
            MailProviderList.Clear();
            DesktopAppMigrationList.Clear();
            SystemFileAssociationList.Clear();
        }

        public ApplicationExtension DeepClone()
        {
            // The inherited values come from the base Clone and are copied one by one, because
            // Clone returns an ExtensionBase rather than an ApplicationExtension.
            ApplicationExtension retVal = new ApplicationExtension(null);

            ExtensionBase thisClone = this.Clone();

            retVal.IsBadEntry = thisClone.IsBadEntry;
            // Wrapping the strings in a new list means comments later added to the clone do not
            // reach thisClone's list.
            retVal.XmlCommentList = new List<string>(thisClone.XmlCommentList);
            retVal.Executable = thisClone.Executable;
            retVal.EntryPoint = thisClone.EntryPoint;
            retVal.RuntimeType = thisClone.RuntimeType;
            retVal.StartPage = thisClone.StartPage;
            retVal.ResourceGroup = thisClone.ResourceGroup;
            retVal.Uap10_TrustLevel = thisClone.Uap10_TrustLevel;
            retVal.Uap10_RuntimeBehavior = thisClone.Uap10_RuntimeBehavior;
            retVal.Uap10_HostId = thisClone.Uap10_HostId;
            retVal.Uap10_Parameters = thisClone.Uap10_Parameters;
            retVal.Uap11_Id = thisClone.Uap11_Id;
            retVal.Uap11_Subsystem = thisClone.Uap11_Subsystem;
            retVal.Uap11_SupportsMultipleInstances = thisClone.Uap11_SupportsMultipleInstances;
            retVal.Uap11_ResourceGroup = thisClone.Uap11_ResourceGroup;
            retVal.Uap11_CurrentDirectoryPath = thisClone.Uap11_CurrentDirectoryPath;
            retVal.Uap11_Parameters = thisClone.Uap11_Parameters;
            retVal.Desktop7_CompatMode = thisClone.Desktop7_CompatMode;
            retVal.Desktop7_Scope = thisClone.Desktop7_Scope;

            // The own attributes go back through the setters, which re-run validation; values
            // already stored passed it once, so they carry over.
            if (this._Category != null) retVal.Category = (string)this._Category.Clone();
            if (this._D7_Scope != null) retVal.D7_Scope = (string)this._D7_Scope.Clone();

            // Each child is cloned through its own DeepClone, keeping list order.
            foreach (ApprovedShellExtension val in this.ApprovedShellExtensionList)
            {
                retVal.ApprovedShellExtensionList.Add(val.DeepClone());
            }

            foreach (ControlPanelItem val in this.ControlPanelItemList)
            {
                retVal.ControlPanelItemList.Add(val.DeepClone());
            }

            foreach (Service val in this.ServiceList)
            {
                retVal.ServiceList.Add(val.DeepClone());
            }

            foreach (Shortcut val in this.ShortcutList)
            {
                retVal.ShortcutList.Add(val.DeepClone());
            }

            foreach (ApplicationRegistration val in this.ApplicationRegistrationList)
            {
                retVal.ApplicationRegistrationList.Add(val.DeepClone());
            }

            foreach (MailProvider val in this.MailProviderList)
            {
                retVal.MailProviderList.Add(val.DeepClone());
            }

            foreach (DesktopAppMigration val in this.DesktopAppMigrationList)
            {
                retVal.DesktopAppMigrationList.Add(val.DeepClone());
            }

            foreach (SystemFileAssociation val in this.SystemFileAssociationList)
            {
                retVal.SystemFileAssociationList.Add(val.DeepClone());
            }

            return retVal;
        }
        public bool HasClsidReference(string clsid)
        {
            // Lists are searched in a fixed order, and the first child reporting a match ends the
            // search; with every list empty the result is false. ApplicationRegistration answers
            // false for any CLSID, so registrations never produce a match.
            foreach (ApprovedShellExtension item in ApprovedShellExtensionList) { if (item.HasClsidReference(clsid)) { return true; } }
            foreach (ControlPanelItem item in ControlPanelItemList) { if (item.HasClsidReference(clsid)) { return true; } }
            foreach (Service item in ServiceList) { if (item.HasClsidReference(clsid)) { return true; } }
            foreach (Shortcut item in ShortcutList) { if (item.HasClsidReference(clsid)) { return true; } }
            foreach (ApplicationRegistration item in ApplicationRegistrationList) { if (item.HasClsidReference(clsid)) { return true; } }
            foreach (MailProvider item in MailProviderList) { if (item.HasClsidReference(clsid)) { return true; } }
            foreach (DesktopAppMigration item in DesktopAppMigrationList) { if (item.HasClsidReference(clsid)) { return true; } }
            foreach (SystemFileAssociation item in SystemFileAssociationList) { if (item.HasClsidReference(clsid)) { return true; } }
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            // Runs the same search as HasClsidReference, but asks each child whether it defines
            // the CLSID rather than refers to it.
            foreach (ApprovedShellExtension item in ApprovedShellExtensionList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            foreach (ControlPanelItem item in ControlPanelItemList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            foreach (Service item in ServiceList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            foreach (Shortcut item in ShortcutList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            foreach (ApplicationRegistration item in ApplicationRegistrationList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            foreach (MailProvider item in MailProviderList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            foreach (DesktopAppMigration item in DesktopAppMigrationList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            foreach (SystemFileAssociation item in SystemFileAssociationList) { if (item.HasClsidDefinition(clsid)) { return true; } }
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Reuses an already declared desktop7 prefix found by URI; otherwise it registers one
            // and looks it up again to get the entry.
            NameSpace declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (declareNameSpace_ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The tag name comes from the caller, while the prefix and namespace URI are always
            // the desktop7 ones found above.
            XmlNode retVal = WriteManifestDoc.CreateNode(XmlNodeType.Element, declareNameSpace_ns.Key, Node_Name, declareNameSpace_ns.Value);

            if (Category != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category"); attr.Value = Category; retVal.Attributes.Append(attr); }
            // Category is written unprefixed, while Scope is written with the desktop7 prefix and
            // namespace, which is the only form the reader accepts back.
            if (D7_Scope != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute(declareNameSpace_ns.Key, "Scope", declareNameSpace_ns.Value); attr.Value = D7_Scope; retVal.Attributes.Append(attr); }
            // The inherited part of the element is added before any child element is appended.
            this.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, declareNameSpace_ns, retVal);

            //Only one of these can be defined per extension
            if (ApprovedShellExtensionList != null)
            {
                int cnt = 0;
                foreach (ApprovedShellExtension item in ApprovedShellExtensionList)
                {
                    // cnt++ == 0 is true only on the first pass. For example, with three approved
                    // shell extensions the first becomes an element and the other two become
                    // Skipping extension comments naming their Name and Clsid.
                    if (cnt++ == 0)
                    {
                        XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                        retVal.AppendChild(node);
                    }
                    else
                    {
                        string cmt = "Skipping extension for '" + item.Name + "' and clsid " + item.Clsid;
                        XmlComment comment = WriteManifestDoc.CreateComment(cmt);
                        retVal.AppendChild(comment);
                    }

                }
            }

            // The remaining lists are written in full, in this order; the null checks cover lists
            // set to null through their public setters.
            if (ControlPanelItemList != null)
            {
                foreach (ControlPanelItem item in ControlPanelItemList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retVal.AppendChild(node);
                }
            }

            if (ServiceList != null)
            {
                foreach (Service item in ServiceList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retVal.AppendChild(node);
                }
            }

            if (ShortcutList != null)
            {
                foreach (Shortcut item in ShortcutList)
                {
                    // Shortcut and DesktopAppMigration take the element name as an argument, so it
                    // is given explicitly here.
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Shortcut");
                    retVal.AppendChild(node);
                }
            }

            if (ApplicationRegistrationList != null)
            {
                foreach (ApplicationRegistration item in ApplicationRegistrationList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retVal.AppendChild(node);
                }
            }

            if (MailProviderList != null)
            {
                foreach (MailProvider item in MailProviderList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retVal.AppendChild(node);
                }
            }

            if (DesktopAppMigrationList != null)
            {
                foreach (DesktopAppMigration item in DesktopAppMigrationList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "DesktopAppMigration");
                    retVal.AppendChild(node);
                }
            }

            if (SystemFileAssociationList != null)
            {
                foreach (SystemFileAssociation item in SystemFileAssociationList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retVal.AppendChild(node);
                }
            }

            return retVal;
        }
        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader runs first on the same node. Attributes and children not named below
            // get no handling in this method, as neither switch has a default.
            base.ReadInXmlNodeData(node);
            foreach (XmlAttribute attr in node.Attributes) 
            { 
                try 
                {
                    switch (attr.Name.Trim_NS())
                    {
                        // A mismatch after assignment means the validator rejected the value. It
                        // marks the entry bad, and the Category left null then also fails
                        // VerifyRequirements.
                        case "Category": Category = attr.Value; if (!attr.Value.Equals(Category)) { IsBadEntry = true; } break;
                        case "Scope": 
                        {
                            // Scope is taken only when the raw name splits on colons into exactly
                            // two parts whose first, lower-cased, equals DeclareNameSpace.prefix.
                            // A bare Scope, or one with any other prefix, is skipped without
                            // flagging, and a value the setter rejects leaves D7_Scope null.
                            if (attr.Name.Contains(":"))
                            {
                                string[] segments = attr.Name.Split(':');
                                if (segments.Count() == 2)
                                {
                                    if (segments[0].ToLower().Equals(DeclareNameSpace.prefix)) { D7_Scope = attr.Value; }
                                }
                            }
                            break; }
                    }
                }
                catch (Exception ex)
                {
                    // Catching per attribute keeps one failure from stopping the loop, so the
                    // remaining attributes are still read.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    switch (n.Name.Trim_NS())
                    {
                        case "ApprovedShellExtension":
                            {
                                // Each child is parsed by its own constructor. A child with
                                // IsBadEntry is logged with its inner XML, dropped, and marks this
                                // extension bad; good children are appended in document order.
                                var v = new ApprovedShellExtension(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); } else { ApprovedShellExtensionList.Add(v); }
                                break;
                            }
                        case "ControlPanelItem":
                            {
                                var v = new ControlPanelItem(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); } else { ControlPanelItemList.Add(v); }
                                break;
                            }
                        case "Service":
                            {
                                var v = new Service(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); } else { ServiceList.Add(v); }
                                break;
                            }
                        case "Shortcut":
                            {
                                var v = new Shortcut(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); } else { ShortcutList.Add(v); }
                                break;
                            }
                        case "ApplicationRegistration":
                            {
                                var v = new ApplicationRegistration(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); } else { ApplicationRegistrationList.Add(v); }
                                break;
                            }
                        case "MailProvider":
                            {
                                var v = new MailProvider(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); } else { MailProviderList.Add(v); }
                                break;
                            }
                        case "DesktopAppMigration":
                            {
                                var v = new DesktopAppMigration(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); } else { DesktopAppMigrationList.Add(v); }
                                break;
                            }
                        case "SystemFileAssociation":
                            {
                                var v = new SystemFileAssociation(n);
                                if (v.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); }
                                else { SystemFileAssociationList.Add(v); }
                                break;
                            }
                    }
                }
                catch (Exception ex) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Category must be present, while Scope is optional but must pass the scope validator
        /// again when set.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Category == null) { return false; }
            if (this.D7_Scope != null) { if (!GeneralTypes.Statics.Validate_ExtensionCategory_Desktop7_Scope_String(D7_Scope)) { return false; } }
            return true;
        }
    }
}
