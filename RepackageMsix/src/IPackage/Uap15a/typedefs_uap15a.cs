/*
 * Reads and writes the uap15a Capability manifest element. The constructor clears it, then reads
 * its Name attribute and comment children from an XmlNode. Name is kept only when
 * Validate_Capability_Uap15a_String accepts it, and IsBadEntry is set on rejection, unknown
 * attributes, exceptions or a missing Name. CreateNode writes the element back into a
 * caller-supplied XmlDocument under the uap15a prefix, registering that prefix in the shared
 * NameSpaceDefinitions if it is absent. DeepClone copies Name and the comment strings into a fresh
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap15a
{
    public static class DeclareNameSpace
    {
        /// <summary>
        /// CreateNode looks up this URI and registers it under the uap15a prefix when it is
        /// missing.
        /// </summary>
        public static string uri = @"http://schemas.microsoft.com/appx/manifest/uap/windows10/15a";
        /// <summary>
        /// Static fields initialize in textual order, so uri is set before ToUpper runs here.
        /// </summary>
        public static string URI = DeclareNameSpace.uri.ToUpper();
        public static string prefix = @"uap15a";
    }



    public class Capability
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Name;
        /// <summary>
        /// Null is always stored. A non-null Name is kept only when the uap15a capability validator
        /// accepts it; otherwise the previous value stays.
        /// </summary>
        public string Name
        {
            get { return this._Name; }
            set
            {
                if (value == null) { this._Name = value; }
                else
                {
                    if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_Capability_Uap15a_String(value)) this._Name = value;
                }
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Constructs a Capability from an XmlNode or makes an empty class.
        /// </summary>
        public Capability(System.Xml.XmlNode node) { this.Clear(); if (node != null) this.ReadInXmlNodeData(node); return; }

        //-------------------------------------------------------------------
        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();

            this.Name = null;

            return;
        }

        //-------------------------------------------------------------------
        public Capability DeepClone()
        {
            // The instance starts cleared, so IsBadEntry is false and the comment list is empty.
            Capability instance = new Capability(null);

            // Name is copied through its validating setter.
            if (this._Name != null) instance.Name = (string)this._Name.Clone();

            // The comment strings are added to the new instance's own list, so the two lists can
            // change independently.
            foreach (string entry in this.XmlCommentList) instance.XmlCommentList.Add(entry);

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
            // The caller's uap15a prefix is reused, or "uap15a" is registered and looked up again.
            if (thisNameSpace == null) { NameSpaceDefinitions.AddToList("uap15a", DeclareNameSpace.uri); thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        thisNameSpace.Key, "Capability", thisNameSpace.Value);

            if (this.Name != null)
            {
                // An empty Name writes no attribute. A Name of "" therefore produces a Capability
                // element without Name, and a null Name is skipped by the outer check.
                if (this.Name.Length > 0)
                {
                    XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Name");
                    attribute.Value = this.Name;
                    thisNode.Attributes.Append(attribute);
                }
            }

            // Comments follow the attribute as child nodes, in the order they were read.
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
                        case @"Name":
                            this.Name = attribute.Value;
                            // Name started null from Clear, so a rejected value leaves it null.
                            // Equals then fails, and the entry is flagged and logged as a bad
                            // value.
                            if (!attribute.Value.Equals(this.Name))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            // Any attribute other than Name flags the entry.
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

                        // Unknown child elements are logged but do not set IsBadEntry.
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

            // This runs last, so a rejected Name is logged both as a bad value and as a missing
            // requirement.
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
            // Name is the only requirement.
            if (this.Name == null) return false;

            return true;
        }
        #endregion Input an XmlNode
    }
}
