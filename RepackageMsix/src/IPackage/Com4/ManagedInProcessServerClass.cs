/*
 * Models one Class entry under a managed in-process server: a mandatory Id and
 * ImplementationClass, optional DisplayName, Virtualization and ThreadingModel, and at most one
 * ImplementedCategories child. The setters validate values and in some cases normalise them.
 * Parsing compares each stored value with the attribute text to detect both rejections and
 * rewrites. CreateNode writes the element under whatever name the caller passes, with
 * ImplementedCategories and comments as children. HasClsidReference and HasClsidDefinition both
 * compare the Id without regard to letter case.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static RepackageMsix.IPackage.GeneralTypes.Statics;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com4
{
    public class ManagedInProcessServerClass
    {
        /// <summary>
        /// Set by rejected, rewritten, unknown or throwing attributes, a bad ImplementedCategories
        /// child, or a missing Id or ImplementationClass. ManagedInProcessServer reads it to decide
        /// whether to keep this entry.
        /// </summary>
        public Boolean IsBadEntry = false;

        //----------------------------------------------------------------------------------------
        // Class Class Params
        /// <summary>
        /// Mandatory
        /// </summary>
        private String _Id;
        public String Id
        {
            get { return _Id; }
            set { if (value == null || Validate_GUID_String(value)) this._Id = value; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _DisplayName;
        public String DisplayName
        {
            get { return _DisplayName; }
            // Whitespace is trimmed and an all-blank value becomes null before validation. For
            // example, "  Foo " is stored as "Foo", and "   " clears the field.
            set { String newValue = value; if (newValue != null) { newValue = newValue.Trim(); if (newValue.Length == 0) newValue = null; }
                  if (newValue == null || Validate_DisplayName_String(newValue)) this._DisplayName = newValue; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _Virtualization;
        public String Virtualization
        {
            get { return _Virtualization; }
            // Validated by Statics.Validate_Virtualization_String; a refused value leaves the
            // field unchanged.
            set { if (value == null || Statics.Validate_Virtualization_String(value)) this._Virtualization = value; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _ThreadingModel;
        public String ThreadingModel
        {
            get { return _ThreadingModel; }
            // A value the validator refuses is still accepted when it reads "Apartment" in any
            // letter case, and it is then stored as "STA". Any other refused value leaves the
            // field unchanged.
            set { if (value == null || Validate_ThreadingModelCom_String(value)) this._ThreadingModel = value;
                  else if (value.ToUpper().Equals("APARTMENT")) this._ThreadingModel = "STA"; }
        }
        /// <summary>
        /// Mandatory
        /// </summary>
        private String _ImplementationClass;
        public String ImplementationClass
        {
            get { return _ImplementationClass; }
            // Validate_ProgId_String decides acceptance; a refused value is ignored.
            set { if (value == null || Validate_ProgId_String(value)) this._ImplementationClass = value; }
        }

        /// <summary>
        /// Null means there is no ImplementedCategories child. Only the last such child read is
        /// kept.
        /// </summary>
        public ImplementedCategories implementedCategories { get; set; } = null;


        public List<String> XmlCommentList { get; set; } = new List<String>();

        //----------------------------------------------------------------------------------------
        public ManagedInProcessServerClass(XmlNode node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }

        //----------------------------------------------------------------------------------------
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            this.Id = null;
            this.DisplayName = null;
            this.Virtualization = null;
            this.ThreadingModel = null;
            this.ImplementationClass = null;
            this.implementedCategories = null;
        }

        public ManagedInProcessServerClass DeepClone()
        {
            // The null node only runs Clear. The values pass through the setters again and
            // ImplementedCategories is deep-cloned, while comments and IsBadEntry stay at their
            // defaults.
            ManagedInProcessServerClass newObject = new ManagedInProcessServerClass(null);

            if (this._Id != null)
                newObject.Id = (String)this._Id.Clone();

            if (this._DisplayName != null)
                newObject.DisplayName = (String)this._DisplayName.Clone();

            if (this._Virtualization != null)
                newObject.Virtualization = (String)this._Virtualization.Clone();

            if (this._ThreadingModel != null)
                newObject.ThreadingModel = (String)this._ThreadingModel.Clone();

            if (this._ImplementationClass != null)
                newObject.ImplementationClass = (String)this._ImplementationClass.Clone();

            if (this.implementedCategories != null)
                newObject.implementedCategories = this.implementedCategories.DeepClone();

            return newObject;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String NodeName)
        {
            // Reuses any prefix already bound to DeclareNameSpace.uri and registers "com4" only
            // when none exists.
            NameSpace newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (newDeclNS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode classNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, newDeclNS.Key, NodeName, newDeclNS.Value);

            if (this.Id != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("Id");
                att.Value = this.Id;
                classNode.Attributes.Append(att);
            }

            if (this.DisplayName != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("DisplayName");
                att.Value = this.DisplayName;
                classNode.Attributes.Append(att);
            }

            if (this.Virtualization != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("Virtualization");
                att.Value = this.Virtualization;
                classNode.Attributes.Append(att);
            }

            if (this.ThreadingModel != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("ThreadingModel");
                att.Value = this.ThreadingModel;
                classNode.Attributes.Append(att);
            }

            if (this.ImplementationClass != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("ImplementationClass");
                att.Value = this.ImplementationClass;
                classNode.Attributes.Append(att);
            }

            // ImplementedCategories is appended before the comments, so the comments always come
            // last among the children.
            if (implementedCategories != null)
            {
                XmlNode node = implementedCategories.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                classNode.AppendChild(node);
            }

            if (XmlCommentList != null)
            {
                foreach (String tempStr in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(tempStr);
                    classNode.AppendChild(comment);
                }
            }

            return classNode;
        }

        public Boolean HasClsidReference(String clsid)
        {
            // Both sides are lowercased, so ids that differ only in letter case match.
            if (this.Id.ToLower().Equals(clsid.ToLower()))
                return true;
            return false;
        }

        public Boolean HasClsidDefinition(String clsid)
        {
            // Same test as HasClsidReference: a Class entry both references and defines its own
            // Id.
            if (this.Id.ToLower().Equals(clsid.ToLower()))
                return true;
            return false;
        }

        public Boolean HasFilePathDefinition(String filePath)
        {
            return false;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Attributes are matched on their Trim_NS name, each in its own try block.
                    switch (Trim_NS(attr.Name))
                    {
                        case "Id":
                            this.Id = attr.Value;
                            if (!attr.Value.Equals(this.Id)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "DisplayName":
                            this.DisplayName = attr.Value;
                            // Because the setter trims, a DisplayName with leading or trailing
                            // spaces differs from attr.Value here. That marks the entry bad even
                            // though the trimmed text was stored.
                            if (!attr.Value.Equals(this.DisplayName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "Virtualization":
                            this.Virtualization = attr.Value;
                            if (!attr.Value.Equals(this.Virtualization)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "ThreadingModel":
                            this.ThreadingModel = attr.Value;
                            // An "Apartment" value is stored as "STA", so this comparison fails.
                            // The entry is flagged bad while the mapped value stays set.
                            if (!attr.Value.Equals(this.ThreadingModel)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "ImplementationClass":
                            this.ImplementationClass = attr.Value;
                            if (!attr.Value.Equals(this.ImplementationClass)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode innerNode in node.ChildNodes)
            {
                try
                {
                    switch (Trim_NS(innerNode.Name))
                    {
                        case "ImplementedCategories":
                            // A second ImplementedCategories element replaces the first. A bad one
                            // is still assigned and will be written back by CreateNode, but it
                            // marks this entry bad.
                            this.implementedCategories = new ImplementedCategories(innerNode);
                            if (this.implementedCategories.IsBadEntry)
                                IsBadEntry = true;
                            break;

                        case "#comment":
                            XmlCommentList.Add(FormatComment(innerNode.InnerText));
                            break;

                        default:
                            // Unknown children are logged without setting IsBadEntry.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, innerNode.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            //Tests for mandatory Elements and Attributes.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, $"Missing Requirements.", node.InnerText);
            }
        }

        private Boolean VerifyRequirements()
        {
            // Both Id and ImplementationClass must be set. If either setter refused its value,
            // that field is null and this check fails.
            if (this.Id == null || this.ImplementationClass == null)
                return false;
            return true;
        }
    }
}
