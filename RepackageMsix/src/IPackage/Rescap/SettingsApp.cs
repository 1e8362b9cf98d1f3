/*
 * Parses and writes a SettingsApp element from the restricted-capability namespace, made of two
 * validated attributes, optional AppLinks and SearchTerms collections and preserved XML comments.
 * The constructor clears state and then reads the node. Each failed value, unknown attribute or
 * caught exception sets IsBadEntry and logs an event, and parsing carries on, so callers such as
 * ApplicationExtension inspect that flag. CreateNode registers the rescap prefix when it is
 * missing and writes attributes before the child collections. DeepClone produces a separate copy
 * through the validating setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;


namespace RepackageMsix.IPackage.Rescap
{
    using GeneralTypes;
    public class SettingsApp
    {
        /// <summary>
        /// Defined true if the IsBadEntry flag is set during the ReadInXmlNodeData process.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Both backing fields are written only through their setters, so each holds null or a
        /// value its validator accepted.
        /// </summary>
        private string _SettingsPageUri = null;

        private string _Category = null;

        public string SettingsPageUri
        {
            get { return (_SettingsPageUri); }
            // An invalid non-null value is dropped without an exception, and the field keeps what
            // it had.
            set
            {
                if ((value == null) || (Statics.Validate_SettingsPageUri_String(value) == true))
                {
                    _SettingsPageUri = value;
                }
            }
        }

        public string Category
        {
            get { return _Category; }
            set
            {
                if ((value == null) || (Statics.Validate_SettingsAppCategories_String(value) == true))
                {
                    _Category = value;
                }
            }
        }

        /// <summary>
        /// Set only from an AppLinks child that parsed without errors; it stays null when the child
        /// is absent or bad.
        /// </summary>
        public SettingsExtensionAppLinkCollection settingsExtensionAppLinkCollection { get; set; }

        public SettingsExtensionAppSearchTermsCollection settingsExtensionAppSearchTermsCollection { get; set; }

        /// <summary>
        /// Initialised here so that Clear, which runs from the constructor, can empty the list
        /// without a null check.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();


        public SettingsApp(XmlNode node)
        {
            this.Clear();

            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            SettingsPageUri = null;
            Category = null;
            this.settingsExtensionAppLinkCollection = null;
            this.settingsExtensionAppSearchTermsCollection = null;
        }

        public SettingsApp DeepClone()
        {
            // The copy starts from the constructor's reset state, so its comment list is empty and
            // IsBadEntry is false; only the values below are carried over.
            var retVal = new SettingsApp(null);

            if (this._SettingsPageUri != null)
            {
                retVal.SettingsPageUri = (string)this._SettingsPageUri.Clone();
            }

            if (this._Category != null)
            {
                // Assigned through the setter, so the copy passes the same category validation.
                retVal.Category = (string)this._Category.Clone();
            }

            if (this.settingsExtensionAppLinkCollection != null)
            {
                // Each collection supplies its own DeepClone, so the copy shares no collection
                // object with this instance.
                retVal.settingsExtensionAppLinkCollection = this.settingsExtensionAppLinkCollection.DeepClone();
            }

            if (this.settingsExtensionAppSearchTermsCollection != null)
            {
                retVal.settingsExtensionAppSearchTermsCollection = this.settingsExtensionAppSearchTermsCollection.DeepClone();
            }

            return (retVal);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            // When the rescap URI is not declared yet, it is added under the 'rescap' prefix and
            // looked up again so ns refers to the registered entry; later elements in the same
            // manifest then find it directly.
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("rescap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The element name is fixed here, while ApplicationExtension.CreateNode takes its name
            // from the caller.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "SettingsApp", ns.Value);

            if (this.SettingsPageUri != null)
            {
                var attribute = WriteManifestDoc.CreateAttribute("SettingsPageUri");
                attribute.Value = this.SettingsPageUri;
                node.Attributes.Append(attribute);
            }

            if (this.Category != null)
            {
                var attribute = WriteManifestDoc.CreateAttribute("Category");
                attribute.Value = this.Category;
                node.Attributes.Append(attribute);
            }


            if (this.settingsExtensionAppLinkCollection != null)
            {
                // The child element names are passed in, so the collections decide only the
                // content.
                XmlNode node1 = this.settingsExtensionAppLinkCollection.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "AppLinks");
                node.AppendChild(node1);
            }

            if (this.settingsExtensionAppSearchTermsCollection != null)
            {
                XmlNode node1 = this.settingsExtensionAppSearchTermsCollection.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "SearchTerms");
                node.AppendChild(node1);
            }

            return (node);
        }


        /// <summary>
        /// Attributes are read first, then child nodes, then requirements are checked; each loop
        /// body has its own try, so one failure does not stop the rest.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute option in node.Attributes)
            {
                try
                {
                    string NameMinusNS = Statics.Trim_NS(option.Name);

                    switch (NameMinusNS)
                    {
                        case "SettingsPageUri":
                            this.SettingsPageUri = option.Value;

                            // Detects a value the setter rejected: a rejected string leaves the
                            // property null, Equals(null) is false, and the entry is flagged with
                            // the offending value logged.
                            if (!option.Value.Equals(this.SettingsPageUri))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, option.Name, option.Value);
                            }
                            break;

                        case "Category":
                            this.Category = option.Value;

                            if (!option.Value.Equals(this.Category))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, option.Name, option.Value);
                            }
                            break;

                        // Any attribute other than the two known names marks the entry bad.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(option.Name, option.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    string NameMinusNS = Statics.Trim_NS(subNode.Name);

                    switch (NameMinusNS)
                    {
                        // XML comments are kept, after formatting, in XmlCommentList instead of
                        // being treated as unknown elements.
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;

                        case "AppLinks":
                            SettingsExtensionAppLinkCollection slc = new SettingsExtensionAppLinkCollection(subNode);

                            // A bad collection is logged and discarded, so the property keeps any
                            // earlier AppLinks value, or null if there was none.
                            if (slc.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerText);
                            }
                            else
                            {
                                settingsExtensionAppLinkCollection = slc;
                            }
                            break;

                        case "SearchTerms":
                            SettingsExtensionAppSearchTermsCollection sss = new SettingsExtensionAppSearchTermsCollection(subNode);

                            if (sss.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerText);
                            }
                            else
                            {
                                settingsExtensionAppSearchTermsCollection = sss;
                            }
                            break;

                        // Unknown child elements are logged, but unlike unknown attributes they do
                        // not set IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// No attribute or child is required, so this check passes for every node.
        /// </summary>
        private bool VerifyRequirements()
        {
            return (true);
        }
    }
}
