/*
 * Holds an AutoPlay InvokeAction manifest element. The constructor parses an XmlNode's attributes
 * and comment children into validated string properties, and CreateNode writes them back as an
 * element in the desktop3 namespace. Parsing goes through the property setters, which drop values
 * that fail validation. The read loop therefore detects a rejected or altered value by comparing
 * the stored property with the raw attribute. Problems set IsBadEntry and are logged rather than
 * thrown. Clear and DeepClone reuse the constructor path with a null node, which only resets
 * state.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    public class AutoPlayHandler_InvokeAction
    {
        /// <summary>
        /// Set during parsing whenever an attribute or child is unknown, rejected, altered or
        /// missing, or an exception occurs. CloudFiles reads this flag on its children to decide
        /// whether to keep them. Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Comment texts found among the node's children, already passed through FormatComment.
        /// CreateNode writes them back as XML comments.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _ActionDisplayName;
        private string _ProviderDisplayName;
        private string _DefaultIcon;

        #region Properties
        /// <summary>
        /// The setter trims the value and turns an empty or whitespace-only string into null. A
        /// non-null result is stored only if Validate_DisplayName_String accepts it; otherwise the
        /// previous value stays. Example: "  Play  " is stored as "Play" when the validator accepts
        /// it.
        /// </summary>
        public string ActionDisplayName
        {
            get { return _ActionDisplayName; }
            set
            {
                string input = value;
                if (input != null)
                {
                    input = input.Trim();
                    if (input.Length == 0) { input = null; }
                }
                if (input == null || GeneralTypes.Statics.Validate_DisplayName_String(input))
                {
                    _ActionDisplayName = input;
                }
            }
        }
        /// <summary>
        /// Same trimming and validation as ActionDisplayName.
        /// </summary>
        public string ProviderDisplayName
        {
            get { return _ProviderDisplayName; }
            set
            {
                string input = value;
                if (input != null)
                {
                    input = input.Trim();
                    if (input.Length == 0) { input = null; }
                }
                if (input == null || GeneralTypes.Statics.Validate_DisplayName_String(input))
                {
                    _ProviderDisplayName = input;
                }
            }
        }
        /// <summary>
        /// Unlike the display names, this value is not trimmed. It is stored only if it is null or
        /// accepted by Validate_FileName_String, so a rejected value leaves the old one in place.
        /// </summary>
        public string DefaultIcon
        {
            get { return _DefaultIcon; }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _DefaultIcon = value;
                }
            }
        }
        #endregion

        #region Constructor
        public AutoPlayHandler_InvokeAction(XmlNode node)
        {
            // Resets every field first, so a null node yields an empty instance with IsBadEntry
            // false. DeepClone relies on this.
            Clear();

            if (node != null) { ReadInXmlNodeData(node); }
        }
        #endregion

        #region Zero This Class
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // Assigning null through the setters always succeeds, because each setter accepts null
            // before any validation.
            this.ActionDisplayName = null;
            this.ProviderDisplayName = null;
            this.DefaultIcon = null;
        }
        #endregion

        #region DeepClone
        public AutoPlayHandler_InvokeAction DeepClone()
        {
            // Starts from an empty instance and copies each non-null property through its setter,
            // so the copy passes the same validation. XmlCommentList and IsBadEntry are not copied
            // and keep their cleared values.
            AutoPlayHandler_InvokeAction dc = new AutoPlayHandler_InvokeAction(null);
            if (this._ActionDisplayName != null) { dc.ActionDisplayName = (string)_ActionDisplayName.Clone(); }
            if (this._ProviderDisplayName != null) { dc.ProviderDisplayName = (string)_ProviderDisplayName.Clone(); }
            if (this._DefaultIcon != null) { dc.DefaultIcon = (string)_DefaultIcon.Clone(); }
            return dc;
        }
        #endregion

        #region FindClsId
        /// <summary>
        /// This element carries no CLSID attribute, so both lookups return false for any input.
        /// </summary>
        public bool HasClsidReference(string clsid) { return false; }
        #endregion

        #region FindClsId
        public bool HasClsidDefinition(string clsid) { return false; }
        #endregion

        #region Write Data Out
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Reuses the namespace registered for the desktop3 URI, or registers it under the
            // prefix "desktop3" and looks it up again. Either way, nameSpace ends up as the
            // registered entry, with the prefix in Key and the URI in Value.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                nameSpace.Key, "InvokeAction", nameSpace.Value);

            #region Attributes
            // Attributes are written only for non-null properties, so an omitted optional
            // DefaultIcon produces no attribute.
            if (ActionDisplayName != null)
            {
                var ActionDisplayName = WriteManifestDoc.CreateAttribute("ActionDisplayName");
                ActionDisplayName.Value = this.ActionDisplayName;
                root.Attributes.Append(ActionDisplayName);
            }
            if (ProviderDisplayName != null)
            {
                var ProviderDisplayName = WriteManifestDoc.CreateAttribute("ProviderDisplayName");
                ProviderDisplayName.Value = this.ProviderDisplayName;
                root.Attributes.Append(ProviderDisplayName);
            }
            if (DefaultIcon != null)
            {
                var DefaultIcon = WriteManifestDoc.CreateAttribute("DefaultIcon");
                DefaultIcon.Value = this.DefaultIcon;
                root.Attributes.Append(DefaultIcon);
            }
            #endregion

            #region Comments
            // Comments become child nodes of the element; since this element has no child
            // elements, they are its only content.
            if (this.XmlCommentList != null)
            {
                foreach (string item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    root.AppendChild(comment);
                }
            }
            #endregion

            return root;
        }
        #endregion

        #region Constructor Helpers
        private void ReadInXmlNodeData(XmlNode node)
        {
            #region Process Attribute Elements
            // Each attribute is handled in its own try block. An exception on one attribute is
            // logged and flags the entry, and the loop moves on to the next attribute.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "ActionDisplayName":
                            {
                                // The setter may have trimmed, nulled or rejected the value, and
                                // any difference from the raw attribute marks the entry bad.
                                // Example: " Play" is stored as "Play", which differs, so it is
                                // logged as a bad value. An empty "" becomes null and is flagged
                                // the same way.
                                ActionDisplayName = attribute.Value;
                                if (!attribute.Value.Equals(ActionDisplayName))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        case "ProviderDisplayName":
                            {
                                ProviderDisplayName = attribute.Value;
                                if (!attribute.Value.Equals(ProviderDisplayName))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        case "DefaultIcon":
                            {
                                DefaultIcon = attribute.Value;
                                if (!attribute.Value.Equals(DefaultIcon))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        // Any attribute whose name, after Trim_NS, is not one of the three known
                        // names is logged as unknown and flags the entry.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(
                                    attribute.Name, attribute.Value, node.Name);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            #endregion

            #region Process Child Elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // Only comments are accepted as children. Any other node, including text, is
                    // logged as an unknown element and flags the entry. This check compares the
                    // raw node name, without Trim_NS.
                    if (childNode.Name == "#comment")
                    {
                        this.XmlCommentList.Add(
                            StaticClass.FormatComment(childNode.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(
                            node.Name, childNode.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            #endregion

            // Runs after all attributes are read, so a display name rejected by its setter also
            // counts as missing here.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(
                    node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        #endregion

        #region VerifyRequirements
        private bool VerifyRequirements()
        {
            // Both display names are required; DefaultIcon is optional.
            if (ActionDisplayName == null || ProviderDisplayName == null) { return false; }
            return true;
        }
        #endregion

    }
}
