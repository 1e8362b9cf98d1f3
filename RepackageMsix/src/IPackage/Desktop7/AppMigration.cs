/*
 * Holds one migration entry, an executable path and an AumId, read from a manifest element and
 * written back as a desktop7-namespaced element. The constructor clears state, then parses a
 * non-null node. The validating setters silently keep the old value on bad input, and the reader
 * catches this by comparing the stored value with the raw attribute. Any rejected, unknown or
 * throwing attribute sets IsBadEntry, which the owning collection uses to drop the entry. Comments
 * found as children are kept and re-emitted on output.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop7
{
    public class AppMigration
    {
        /// <summary>
        /// Only Clear sets this false; reading only ever turns it true.
        /// </summary>
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Executable;
        /// <summary>
        /// A value failing validation is ignored rather than thrown, so the field keeps what it
        /// held before; null always passes, which is how Clear empties it.
        /// </summary>
        public string Executable { get => _Executable; set { if (value == null || GeneralTypes.Statics.Validate_ExecutableAnyCase_FullPath_String(value)) _Executable = value; } }

        private string _AumId;
        public string AumId { get => _AumId; set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) _AumId = value; } }

        public AppMigration(XmlNode node) { Clear(); if (node != null) { ReadInXmlNodeData(node); } }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Executable = null;
            AumId = null;
        }

        public AppMigration DeepClone()
        {
            // A null node makes the constructor run only Clear. Only the two attribute values are
            // then copied, so the clone starts with no comments and IsBadEntry false.
            AppMigration retVal = new AppMigration(null);
            if (this._Executable != null) retVal.Executable = (string)this._Executable.Clone();
            if (this._AumId != null) retVal.AumId = (string)this._AumId.Clone();
            return retVal;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The namespace is looked up by URI so an existing prefix is reused. When absent, it
            // is registered under desktop7, and the second lookup fetches the entry just added.
            NameSpace declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (declareNameSpace_ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode retVal = WriteManifestDoc.CreateNode(XmlNodeType.Element, declareNameSpace_ns.Key, "AppMigration", declareNameSpace_ns.Value);

            if (Executable != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("Executable"); attr.Value = Executable; retVal.Attributes.Append(attr); }
            if (AumId != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("AumId"); attr.Value = AumId; retVal.Attributes.Append(attr); }
            
            if (XmlCommentList != null) {foreach (string s in XmlCommentList) {XmlComment comment = WriteManifestDoc.CreateComment(s);retVal.AppendChild(comment);} }
            return retVal;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        // After assignment, the property equals the raw value only if the setter
                        // accepted it. For example, an Executable failing the full-path check
                        // leaves the property null, the comparison fails, and the entry is flagged
                        // and logged.
                        case "Executable": Executable = attr.Value; if (!attr.Value.Equals(Executable)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); } break;
                        case "AumId": AumId = attr.Value; if (!attr.Value.Equals(AumId)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); } break;
                        default: this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name); break;
                    }
                }
                catch (Exception ex) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    switch (n.Name.Trim_NS())
                    {
                        case "#comment": XmlCommentList.Add(StaticClass.FormatComment(n.InnerText)); break;
                        // Unknown child elements are logged but, unlike unknown attributes, do not
                        // mark the entry bad.
                        default: RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name); break;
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
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
