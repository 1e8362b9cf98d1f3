/*
 * Reads and writes a uap10 TrustLevelGroup element that holds TrustLevel, RuntimeBehavior, HostId
 * and Parameters, each passed through a validating setter. Parsing accepts TrustLevel and
 * RuntimeBehavior as attributes and all four values as child elements, keeps XML comments, and
 * records a rejected value, unknown name or caught exception in IsBadEntry with a logged event.
 * CreateNode writes TrustLevel and RuntimeBehavior back as attributes, then HostId and Parameters
 * as child elements in the uap10 namespace, followed by the saved comments. Construction clears
 * state before reading, and DeepClone copies the four values into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;

/*
    <TrustLevelGroup  RuntimeBehavior="transparent" TrustLevel="appContainer" AlternateEntryPoint="true">
        <uap10:HostId>VisualStudioHost</uap10:HostId>
        <uap10:Parameters>IDE_WRAPPER_HOST=ConsoleHost</uap10:Parameters>
    </TrustLevelGroup>
*/

namespace RepackageMsix.IPackage.Uap10
{
    using GeneralTypes;
    /// <summary>
    /// This class contains data for the TrustLevelGroup element.
    /// </summary>
    public class TrustLevelGroup
    {
        /// <summary>
        /// Defined true if the IsBadEntry flag is set during the ReadInXmlNodeData process.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// This Attribute is Required.
        /// </summary>
        private string _TrustLevel = null;

        /// <summary>
        /// This attribute is optional.
        /// </summary>
        private string _RuntimeBehavior = null;

        /// <summary>
        /// This Element is required
        /// </summary>
        private string _HostId = null;

        /// <summary>
        /// Value taken from a Parameters child element, set only through the Parameters setter,
        /// which keeps only values passing Validate_NonEmpty_String.
        /// </summary>
        private string _Parameters = null;

        /// <summary>
        /// This Attribute is Required.
        /// </summary>
        public string TrustLevel
        {
            get { return (_TrustLevel); }
            set
            {
                // A value failing Validate_TrustLevelGroup_String is dropped without an exception,
                // and the previous value stays; the reader detects this by comparing afterwards.
                if ((value == null) || (Statics.Validate_TrustLevelGroup_String(value)))
                {
                    _TrustLevel = value;
                }
            }
        }

        /// <summary>
        /// This attribute is optional.
        /// </summary>
        public string RuntimeBehavior
        {
            get { return (_RuntimeBehavior); }
            set
            {
                if ((value == null) || (Statics.Validate_RuntimeBehavior_String(value)))
                {
                    _RuntimeBehavior = value;
                }
            }
        }

        /// <summary>
        /// This Element is required
        /// </summary>
        public string HostId
        {
            get { return (_HostId); }
            set
            {
                // HostId and Parameters share this non-empty check, and a rejected value leaves
                // the field unchanged.
                if ((value == null) || (Statics.Validate_NonEmpty_String(value)))
                {
                    _HostId = value;
                }
            }
        }

        public string Parameters
        {
            get { return (_Parameters); }
            set
            {
                if ((value == null) || (Statics.Validate_NonEmpty_String(value)))
                {
                    _Parameters = value;
                }
            }
        }

        /// <summary>
        /// Initialised at declaration so Clear can empty the list during construction.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();


        public TrustLevelGroup(XmlNode node)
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
            TrustLevel = null;
            RuntimeBehavior = null;
            HostId = null;
            Parameters = null;
        }

        public TrustLevelGroup DeepClone()
        {
            // The copy starts from the constructor's reset state, so its comment list is empty and
            // IsBadEntry is false; only the four values are carried over, each through its setter.
            var retVal = new TrustLevelGroup(null);

            if (this._TrustLevel != null)
            {
                retVal.TrustLevel = (string)this._TrustLevel.Clone();
            }

            if (this._RuntimeBehavior != null)
            {
                retVal.RuntimeBehavior = (string)this._RuntimeBehavior.Clone();
            }

            if (this._HostId != null)
            {
                retVal.HostId = (string)this._HostId.Clone();
            }

            if (this._Parameters != null)
            {
                retVal.Parameters = (string)this._Parameters.Clone();
            }

            return (retVal);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // If the uap10 URI is not declared yet, it is added under the 'uap10' prefix and
            // looked up again, so the same prefix serves the element and its HostId and Parameters
            // children.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap10", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "TrustLevelGroup", ns.Value);

            if (this.TrustLevel != null)
            {
                // Attributes are created without a namespace, so they are written unprefixed.
                var attribute = WriteManifestDoc.CreateAttribute("TrustLevel");
                attribute.Value = this.TrustLevel;
                node.Attributes.Append(attribute);
            }

            if (this.RuntimeBehavior != null)
            {
                var attribute = WriteManifestDoc.CreateAttribute("RuntimeBehavior");
                attribute.Value = this.RuntimeBehavior;
                node.Attributes.Append(attribute);
            }

            // HostId and Parameters are written as child elements, matching ReadInXmlNodeData.
            if (this.HostId != null)
            {
                var child = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "HostId", ns.Value);
                child.InnerText = this.HostId;
                node.AppendChild(child);
            }

            if (this.Parameters != null)
            {
                var child = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Parameters", ns.Value);
                child.InnerText = this.Parameters;
                node.AppendChild(child);
            }

            // Comments are appended after the child elements, so their position relative to HostId
            // and Parameters in the source is not kept.
            if (this.XmlCommentList != null)
            {
                foreach (string comment in this.XmlCommentList)
                {
                    var commentNode =
                        WriteManifestDoc.CreateComment(comment);

                    node.AppendChild(commentNode);
                }
            }

            return (node);
        }


        /// <summary>
        /// TrustLevel and RuntimeBehavior are read from attributes; any other attribute is
        /// reported as unknown and marks the entry bad.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                string NameMinusNS = Statics.Trim_NS(attribute.Name);

                switch (NameMinusNS)
                {
                    case "TrustLevel":
                        this.TrustLevel = attribute.Value;
                        // Worked case: an attribute value the validator rejects leaves TrustLevel
                        // null, so the comparison fails, the entry is flagged and the raw value is
                        // logged.
                        if (!attribute.Value.Equals(this.TrustLevel))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                        }
                        break;
                    case "RuntimeBehavior":
                        this.RuntimeBehavior = attribute.Value;
                        if (!attribute.Value.Equals(this.RuntimeBehavior))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                        }
                        break;
                    // Any other attribute, such as AlternateEntryPoint in the sample above, is
                    // reported as unknown and flags the entry.
                    default:
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                        break;
                }
            }

            // Child nodes are read after the attributes, so a valid TrustLevel or RuntimeBehavior
            // child element overrides the attribute of the same name; a rejected one leaves the
            // attribute value in place but flags the entry, since the two strings differ.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    string NameMinusNS = Statics.Trim_NS(subNode.Name);

                    switch (NameMinusNS)
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;

                        case "TrustLevel":
                            // Each value child has its own try, so a failure is logged against the
                            // child's name and parsing continues with the next child.
                            try
                            {
                                // For an element node XmlNode.Value is null, so the element's text
                                // content from InnerText is used instead.
                                string value = subNode.Value;

                                if (value == null)
                                {
                                    value = subNode.InnerText;
                                }

                                this.TrustLevel = value;

                                if (!value.Equals(this.TrustLevel))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                                }
                            }
                            catch (Exception exc)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(exc, subNode.Name);
                            }
                            break;

                        case "RuntimeBehavior":
                            try
                            {
                                string value = subNode.Value;

                                if (value == null)
                                {
                                    value = subNode.InnerText;
                                }

                                this.RuntimeBehavior = value;

                                if (!value.Equals(this.RuntimeBehavior))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                                }
                            }
                            catch (Exception exc)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(exc, subNode.Name);
                            }
                            break;

                        case "HostId":
                            try
                            {
                                // Example: <uap10:HostId>VisualStudioHost</uap10:HostId> has a
                                // null Value, so InnerText supplies VisualStudioHost.
                                string value = subNode.Value;

                                if (value == null)
                                {
                                    value = subNode.InnerText;
                                }

                                this.HostId = value;

                                // An empty element yields an empty InnerText; if
                                // Validate_NonEmpty_String rejects it, HostId keeps its earlier
                                // value and the mismatch flags the entry.
                                if (!value.Equals(this.HostId))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                                }
                            }
                            catch (Exception exc)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(exc, subNode.Name);
                            }
                            break;

                        case "Parameters":
                            try
                            {
                                string value = subNode.Value;

                                if (value == null)
                                {
                                    value = subNode.InnerText;
                                }

                                this.Parameters = value;

                                if (!value.Equals(this.Parameters))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                                }
                            }
                            catch (Exception exc)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(exc, subNode.Name);
                            }
                            break;

                        // Any other child node, including a stray text node named #text, flags the
                        // entry.
                        default:
                            this.IsBadEntry = true;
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
        /// Returns true for every node, so only the per-value checks above set IsBadEntry.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
