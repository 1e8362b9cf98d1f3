/*
 * Holds a uap EditFlags element with two optional boolean flags, OpenIsSafe and AlwaysUnsafe, read
 * from XML attributes and written back by CreateNode. Each flag is null when absent, so writing
 * emits only the flags that were present or set. Values are parsed with Convert_To_Boolean; a null
 * result or an exception marks the entry bad and is logged, and reading continues with the next
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap
{
    public class EditFlags
    {
        public bool IsBadEntry = false;
        /// <summary>
        /// Three states: null means the attribute is absent and is not written; true and false are
        /// written as lowercase text.
        /// </summary>
        public bool? OpenIsSafe { get; set; } = null;
        public bool? AlwaysUnsafe { get; set; } = null;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public EditFlags(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            OpenIsSafe = null;
            AlwaysUnsafe = null;
        }
        /// <summary>
        /// bool? is a value type, so plain assignment copies each flag; the fresh instance from the
        /// null-node constructor supplies an empty comment list and a cleared IsBadEntry.
        /// </summary>
        public EditFlags DeepClone()
        {
            EditFlags cl = new EditFlags(null);
            cl.OpenIsSafe = OpenIsSafe;
            cl.AlwaysUnsafe = AlwaysUnsafe;
            return cl;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode chxmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "EditFlags", ns.Value);
            if (this.OpenIsSafe != null)
            {
                XmlAttribute chxmlattr_OpenIsSafe = WriteManifestDoc.CreateAttribute("OpenIsSafe");
                // bool.ToString yields "True" or "False", and ToLower turns that into the
                // "true"/"false" spelling used in XML. Example: OpenIsSafe = true writes
                // OpenIsSafe="true".
                chxmlattr_OpenIsSafe.Value = this.OpenIsSafe.ToString().ToLower();
                chxmlnode.Attributes.Append(chxmlattr_OpenIsSafe);
            }
            if (this.AlwaysUnsafe != null)
            {
                XmlAttribute chxmlattr_AlwaysUnsafe = WriteManifestDoc.CreateAttribute("AlwaysUnsafe");
                chxmlattr_AlwaysUnsafe.Value = this.AlwaysUnsafe.ToString().ToLower();
                chxmlnode.Attributes.Append(chxmlattr_AlwaysUnsafe);
            }
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment cmcomment = WriteManifestDoc.CreateComment(item);
                    chxmlnode.AppendChild(cmcomment);
                }
            }
            return chxmlnode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute chattr in node.Attributes)
            {
                try
                {
                    // Attribute names are matched as written, prefix included, while child names
                    // below go through Trim_NS.
                    switch (chattr.Name)
                    {
                        case "OpenIsSafe":
                            try
                            {
                                // A null result means the text could not be read as a boolean; the
                                // flag is then left null, so CreateNode omits it rather than
                                // writing a value.
                                this.OpenIsSafe = global::RepackageMsix.IPackage.GeneralTypes.Statics.Convert_To_Boolean(chattr.Value);
                                if (this.OpenIsSafe == null)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chattr.Name, chattr.Value);
                                }
                            }
                            catch (Exception err)
                            {
                                // An exception from the converter is handled here, local to this
                                // attribute; the assignment never happened, so the flag keeps its
                                // earlier value, null on a fresh read.
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                            }
                            break;
                        case "AlwaysUnsafe":
                            try
                            {
                                this.AlwaysUnsafe = global::RepackageMsix.IPackage.GeneralTypes.Statics.Convert_To_Boolean(chattr.Value);
                                if(this.AlwaysUnsafe == null)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chattr.Name, chattr.Value);
                                }
                            }
                            catch (Exception err)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                            }
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(chattr.Name, chattr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            // Only comment children are kept; any element, text node or other node marks the entry
            // bad.
            foreach (XmlNode chnode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(chnode.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(chnode.InnerText));
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, chnode.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            // Both flags are optional, so there is no requirement to enforce and the check always
            // passes.
            return true;
        }
    }
}
