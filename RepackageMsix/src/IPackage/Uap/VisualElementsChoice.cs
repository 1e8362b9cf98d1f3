/*
 * Holds the visual settings of one application entry read from a package manifest element, and
 * writes them back as a VisualElements element. The constructor clears every property and then
 * parses the given node. Attributes go through validating setters, recognized children become
 * DefaultTile, LockScreen, SplashScreen and InitialRotationPreference objects, and comment nodes
 * are kept as text. A rejected value, unknown child, exception or missing required attribute sets
 * IsBadEntry and is logged rather than thrown. CreateNode turns the stored values back into XML in
 * a fixed order, and DeepClone builds a separate copy through the same setters.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Uap
{
    public class VisualElementsChoice
    {
        /// <summary>
        /// Set by parsing whenever something in the node could not be taken as it is, and read by
        /// callers after construction. Only Clear resets it, so once set during a parse it stays
        /// set.
        /// </summary>
        public bool IsBadEntry = false;
        /// <summary>
        /// Filled from the element's comment children and written back by CreateNode after all
        /// child elements, so the comments' original position among the children is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Set to false only during parsing, when AppListEntry reads "none" in any letter case.
        /// Clear and a new instance start it at true, and DeepClone copies it.
        /// </summary>
        public bool Enabled { get; set; } = true; // This applies when AppListEntry == None.

        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            // Trims the value and turns a blank result into null before validation. A value that
            // fails Validate_DisplayName_String is dropped silently and the previous value stays.
            // Example: " My App " is stored as "My App", which no longer equals the raw attribute,
            // so ReadInXmlNodeData flags it even though it was kept.
            set
            {
                string newValue;
                if (value != null)
                {
                    newValue = value.Trim();
                    if (newValue.Length == 0)
                    {
                        newValue = null;
                    }
                }
                else
                {
                    newValue = null;
                }
                // Null skips the validator, so Clear and blank input can always reset the field.
                if ((newValue == null) || (GeneralTypes.Statics.Validate_DisplayName_String(newValue)))
                {
                    _DisplayName = newValue;
                }
            }
        }
        private string _Description;
        public string Description
        {
            get
            {
                return _Description;
            }
            // Unlike DisplayName there is no trimming: the value is validated as given, and a
            // rejected value leaves the old one in place.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_Description_String(value)))
                {
                    _Description = value;
                }
            }
        }
        private string _BackgroundColor;
        public string BackgroundColor
        {
            get
            {
                return _BackgroundColor;
            }
            // Null is always accepted, and any other value only if Validate_Color_String returns
            // true. A rejection is silent, so callers detect it by reading the property back.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_Color_String(value)))
                {
                    _BackgroundColor = value;
                }
            }
        }
        private string _Square150x150Logo;
        public string Square150x150Logo
        {
            get
            {
                return _Square150x150Logo;
            }
            // Both logo setters use Validate_ImageFile_String, and a rejected path keeps the old
            // value.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_ImageFile_String(value)))
                {
                    _Square150x150Logo = value;
                }
            }
        }
        private string _Square44x44Logo;
        public string Square44x44Logo
        {
            get
            {
                return _Square44x44Logo;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_ImageFile_String(value)))
                {
                    _Square44x44Logo = value;
                }
            }
        }
        private string _AppListEntry;
        public string AppListEntry
        {
            get
            {
                return _AppListEntry;
            }
            // Validated by Validate_AppList_String. Setting it here does not change Enabled, which
            // only the parser updates.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_AppList_String(value)))
                {
                    _AppListEntry = value;
                }
            }
        }
        /// <summary>
        /// Child parts parsed from the element. Each stays null when its child is absent, and
        /// CreateNode writes out only the non-null ones.
        /// </summary>
        public DefaultTile DefaultTile { get; set; }
        public LockScreen LockScreen {  get; set; }
        public SplashScreen SplashScreen { get; set; }
        public InitialRotationPreference InitialRotationPreference { get; set; }

        /// <summary>
        /// Null or empty shows as "(yes)", so an entry without the attribute reads as listed. Any
        /// other value is shown unchanged, e.g. "none" stays "none".
        /// </summary>
        public string GetAppListEntry_Display => (_AppListEntry == null || _AppListEntry.Length == 0) ? "(yes)" : _AppListEntry;
        /// <summary>
        /// True only when the stored value lowercases to "none", so "None" and "NONE" both count.
        /// Null gives false.
        /// </summary>
        public bool GetIsAppListEntryNone
        {
            get
            {
                if (_AppListEntry != null)
                {
                    if (_AppListEntry.ToLower().Equals("none"))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        

        /// <summary>
        /// Passing null yields an empty object with all defaults, which is how DeepClone starts its
        /// copy. A non-null node is parsed right after Clear.
        /// </summary>
        public VisualElementsChoice(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// Resets state so the object can be reused. The setters accept null unconditionally, so
        /// every property ends up null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            DisplayName = null;
            Description = null;
            BackgroundColor = null;
            Square150x150Logo = null;
            Square44x44Logo = null;
            AppListEntry = null;
            DefaultTile = null;
            LockScreen = null;
            SplashScreen = null;
            InitialRotationPreference = null;

            Enabled = true;
        }
        /// <summary>
        /// Strings are copied into a fresh instance through the public setters, and child objects
        /// through each child's own DeepClone. The copy starts from Clear, so its IsBadEntry is
        /// false.
        /// </summary>
        public VisualElementsChoice DeepClone()
        {
            VisualElementsChoice tempElement = new VisualElementsChoice(null);

            // String.Clone returns the same instance, which does no harm because strings are
            // immutable. The value still passes through the setter and its validator.
            if (this._DisplayName != null) { tempElement.DisplayName = (string)this._DisplayName.Clone(); }
            if (this._Description != null) { tempElement.Description = (string)this._Description.Clone(); }
            if (this._BackgroundColor != null) { tempElement.BackgroundColor = (string)this._BackgroundColor.Clone(); }
            if (this._Square150x150Logo != null) { tempElement.Square150x150Logo = (string)this._Square150x150Logo.Clone(); }
            if (this._Square44x44Logo != null) { tempElement.Square44x44Logo = (string)this._Square44x44Logo.Clone(); }
            if (this._AppListEntry != null) { tempElement.AppListEntry = (string)this._AppListEntry.Clone(); }

            if (this.DefaultTile != null) { tempElement.DefaultTile = this.DefaultTile.DeepClone(); }
            if (this.LockScreen != null) { tempElement.LockScreen = this.LockScreen.DeepClone(); }
            if (this.SplashScreen != null) { tempElement.SplashScreen = this.SplashScreen.DeepClone(); }
            if (this.InitialRotationPreference != null) { tempElement.InitialRotationPreference = this.InitialRotationPreference.DeepClone(); }

            // Copied directly because on this path it is not worked out again from AppListEntry.
            tempElement.Enabled = this.Enabled;

            return tempElement;
        }
        /// <summary>
        /// Builds the element in the caller-chosen namespace Node_Ns. Attributes are written only
        /// for non-null values, in the order BackgroundColor, DisplayName, Square150x150Logo,
        /// Square44x44Logo, Description, AppListEntry, followed by the child elements and then the
        /// comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, NameSpace Node_Ns)
        {
            XmlNode NodeElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "VisualElements", Node_Ns.Value);

            // Registers the uap namespace in the shared definitions when it is missing, so later
            // lookups by that URI find it. The result of the second lookup is not needed here.
            if (NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            if (this.BackgroundColor != null)
            {
                // Attributes are created with no namespace, so they are written unprefixed.
                XmlAttribute aBackgroundColor = WriteManifestDoc.CreateAttribute("BackgroundColor");
                aBackgroundColor.Value = this.BackgroundColor;
                NodeElement.Attributes.Append(aBackgroundColor);
            }
            if (this.DisplayName != null)
            {
                XmlAttribute aDisplayName = WriteManifestDoc.CreateAttribute("DisplayName");
                aDisplayName.Value = DisplayName;
                NodeElement.Attributes.Append(aDisplayName);
            }
            if (this.Square150x150Logo != null)
            {
                XmlAttribute aLogo = WriteManifestDoc.CreateAttribute("Square150x150Logo");
                aLogo.Value = this.Square150x150Logo;
                NodeElement.Attributes.Append(aLogo);
            }
            if (this.Square44x44Logo != null)
            {
                XmlAttribute aSquare44x44Logo = WriteManifestDoc.CreateAttribute("Square44x44Logo");
                aSquare44x44Logo.Value = this.Square44x44Logo;
                NodeElement.Attributes.Append(aSquare44x44Logo);
            }
            if (this.Description != null)
            {
                XmlAttribute aDescription = WriteManifestDoc.CreateAttribute("Description");
                aDescription.Value = Description;
                NodeElement.Attributes.Append(aDescription);
            }
            if (this.AppListEntry != null)
            {
                XmlAttribute aAppListEntry = WriteManifestDoc.CreateAttribute("AppListEntry");
                aAppListEntry.Value = AppListEntry;
                NodeElement.Attributes.Append(aAppListEntry);
            }

            // Each child builds its own node against the same document and namespace definitions,
            // which it may add to.
            if (this.DefaultTile != null)
            {
                XmlNode node = DefaultTile.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                NodeElement.AppendChild(node);
            }
            if (LockScreen != null)
            {
                XmlNode node = LockScreen.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                NodeElement.AppendChild(node);
            }
            if (this.SplashScreen != null)
            {
                XmlNode node = SplashScreen.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                NodeElement.AppendChild(node);
            }
            if (this.InitialRotationPreference != null)
            {
                XmlNode node = InitialRotationPreference.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                NodeElement.AppendChild(node);
            }

            // Comments follow all child elements, wherever they appeared in the input.
            if (XmlCommentList != null)
            {
                foreach (string cmnt in XmlCommentList)
                {
                    XmlNode comment = WriteManifestDoc.CreateComment(cmnt);
                    NodeElement.AppendChild(comment);
                }
            }

            return NodeElement;
        }

        /// <summary>
        /// True only when a LockScreen is present and its BadgeLogo is a non-empty string. A
        /// LockScreen with a null or empty BadgeLogo counts as not visible.
        /// </summary>
        public bool IsVisibilityLockScreen
        {
            get
            {
                if (this.LockScreen != null)
                {
                    if (this.LockScreen.BadgeLogo != null)
                    {
                        if (this.LockScreen.BadgeLogo.Length > 0)
                        {
                           return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// True only when a SplashScreen is present and its Image is a non-empty string. Otherwise
        /// false.
        /// </summary>
        public bool IsVisibilitySplashScreen
        {
            get
            {
                if (this.SplashScreen != null)
                {
                    if (this.SplashScreen.Image != null)
                    {
                        if (this.SplashScreen.Image.Length > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Each attribute and each child is handled in its own try block, so an exception in one is
        /// logged and marks the entry bad without stopping the rest.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Retrieve the Attributes from the node.
            foreach (XmlAttribute xA in node.Attributes)
            {
                try
                {
                    // Attribute names are matched exactly as written, without Trim_NS. Names that
                    // match no case are ignored without flagging the entry.
                    switch (xA.Name)
                    {
                        case "DisplayName":
                            // Assigning and then comparing finds a value the setter rejected or
                            // changed. A rejected value leaves the field null from Clear, and a
                            // trimmed one differs from the raw text. Example: DisplayName=""
                            // becomes null, and "".Equals(null) is false, so the entry is flagged.
                            DisplayName = xA.Value;
                            if (!xA.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        case "Description":
                            Description = xA.Value;
                            if (!xA.Value.Equals(Description))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        case "BackgroundColor":
                            BackgroundColor = xA.Value;
                            if (!xA.Value.Equals(BackgroundColor))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        case "Square150x150Logo":
                            Square150x150Logo = xA.Value;
                            if (!xA.Value.Equals(Square150x150Logo))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        case "Square44x44Logo":
                            Square44x44Logo = xA.Value;
                            if (!xA.Value.Equals(Square44x44Logo))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        case "AppListEntry":
                            AppListEntry = xA.Value;
                            if (!xA.Value.Equals(AppListEntry))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            else
                            {
                                // Only a value that was accepted unchanged can turn Enabled off,
                                // and "None" matches as well because of ToLower.
                                if (AppListEntry.ToLower().Equals("none"))
                                {
                                    Enabled = false;
                                }
                            }
                            break;
                        default:
                            break;
                    }                    
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Retrieve the ChildNodes from the node.
            foreach (XmlNode child in node.ChildNodes)
            {
                // Child names are matched after Trim_NS. Comment nodes report "#comment" as their
                // name.
                string Value = child.Name.Trim_NS();
                try
                {
                    switch (Value)
                    {
                        case "#comment":
                            // The comment text is stored after FormatComment and written back by
                            // CreateNode.
                            XmlCommentList.Add(child.InnerText.FormatComment());
                            break;
                        case "DefaultTile":
                            // A repeated child replaces the earlier one. A child that reports
                            // IsBadEntry is still kept; only the parent is flagged and logged.
                            DefaultTile = new DefaultTile(child);
                            if (DefaultTile.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            break;
                        case "LockScreen":
                            LockScreen = new LockScreen(child);
                            if (LockScreen.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            break;
                        case "SplashScreen":
                            SplashScreen = new SplashScreen(child);
                            if (SplashScreen.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            break;
                        case "InitialRotationPreference":
                            InitialRotationPreference = new InitialRotationPreference(child);
                            if (InitialRotationPreference.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            break;
                        // Any other child node, element or not, marks the entry bad and is logged
                        // as unknown.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, child.Name);
                }
            }

            // Runs once after all attributes and children, so missing required attributes are
            // reported even when parsing raised no error.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Requires DisplayName, Description, BackgroundColor and both square logos; AppListEntry
        /// and all child parts are optional. Because rejected values stay null, an invalid required
        /// attribute fails here as well as in the attribute check.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.DisplayName == null) { return false; }
            if (this.Description == null) { return false; }
            if (this.BackgroundColor == null) { return false; }
            if (this.Square150x150Logo == null) { return false; }
            if (this.Square44x44Logo == null) { return false; }

            return true;
        }
    }
} // end of namespace RepackageMsix.IPackage.Uap
