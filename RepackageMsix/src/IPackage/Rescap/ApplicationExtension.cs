/*
 * Models a restricted-capability application Extension element. Reading an XmlNode fills the
 * shared ExtensionBase fields, a validated Category attribute and an optional SettingsApp child,
 * and CreateNode writes the same data back into a manifest document. In this class an invalid
 * value, a caught exception or a missing Category sets IsBadEntry instead of stopping the parse,
 * so callers check that flag after construction. DeepClone builds an independent copy from
 * base.Clone() plus this class's own two fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Rescap
{
    using GeneralTypes;
    public class ApplicationExtension : ExtensionBase
    {
        /// <summary>
        /// Backing field for Category, written only through the Category setter, so it holds either
        /// null or a string the restricted-category validator accepted.
        /// </summary>
        private string _Category = null;

        public string Category
        {
            get { return (_Category); }
            // An invalid non-null value is ignored rather than thrown, and the previous value
            // stays in place; ReadInXmlNodeData detects this by comparing the property afterwards.
            set
            {
                if ((value == null) ||
                    (Statics.Validate_ApplicationExtensionCategory_Restricted_String(value) == true))
                {
                    _Category = value;
                }
            }
        }

        /// <summary>
        /// Optional child element, null when the source node had no SettingsApp child.
        /// </summary>
        public SettingsApp settingsApp { get; set; }


        /// <summary>
        /// Passing null yields an empty, reset instance, which DeepClone relies on before filling
        /// in fields.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            // Clear runs first so a new object starts from the same reset state as a reused one.
            this.Clear();

            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public override void Clear()
        {
            // The ExtensionBase fields are reset before this class's own two.
            base.Clear();
            Category = null;
            settingsApp = null;
        }

        /// <summary>
        /// The shared fields, Category and settingsApp are copied to retVal.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension retVal = new ApplicationExtension(null);

            // base.Clone() supplies the ExtensionBase values as an ExtensionBase, not as this
            // subclass, so each value is copied across to retVal one by one.
            ExtensionBase extension = base.Clone();

            retVal.IsBadEntry = extension.IsBadEntry;
            // The comments go into a new list, so adding a comment to the clone leaves this
            // instance's list unchanged.
            retVal.XmlCommentList = new List<string>(extension.XmlCommentList);

            retVal.Executable = extension.Executable;
            retVal.EntryPoint = extension.EntryPoint;
            retVal.RuntimeType = extension.RuntimeType;
            retVal.StartPage = extension.StartPage;
            retVal.ResourceGroup = extension.ResourceGroup;
            retVal.Uap10_TrustLevel = extension.Uap10_TrustLevel;
            retVal.Uap10_RuntimeBehavior = extension.Uap10_RuntimeBehavior;
            retVal.Uap10_HostId = extension.Uap10_HostId;
            retVal.Uap10_Parameters = extension.Uap10_Parameters;

            retVal.Uap11_Id = extension.Uap11_Id;
            retVal.Uap11_Subsystem = extension.Uap11_Subsystem;
            retVal.Uap11_SupportsMultipleInstances = extension.Uap11_SupportsMultipleInstances;
            retVal.Uap11_ResourceGroup = extension.Uap11_ResourceGroup;
            retVal.Uap11_CurrentDirectoryPath = extension.Uap11_CurrentDirectoryPath;
            retVal.Uap11_Parameters = extension.Uap11_Parameters;

            retVal.Desktop7_CompatMode = extension.Desktop7_CompatMode;
            retVal.Desktop7_Scope = extension.Desktop7_Scope;

            if (this._Category != null)
            {
                // Assigned through the setter, so the same category validation applies to the
                // copy.
                retVal.Category = (string)this._Category.Clone();
            }

            if (this.settingsApp != null)
            {
                // SettingsApp.DeepClone gives the clone its own child object instead of sharing
                // this one.
                retVal.settingsApp = this.settingsApp.DeepClone();
            }

            return (retVal);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // If the manifest already declares this namespace URI, its registered prefix is
            // reused; otherwise the element is created with the prefix and URI from
            // DeclareNameSpace, and they are not added to NameSpaceDefinitions.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            XmlNode node;

            if (ns != null)
            {
                node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);
            }
            else
            {
                node = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }

            if (this.Category != null)
            {
                // Category is written before the base-class attributes that AddToCreatedNode adds;
                // when it is null, no Category attribute is written.
                var attributeCategory = WriteManifestDoc.CreateAttribute("Category");
                attributeCategory.Value = this.Category;
                node.Attributes.Append(attributeCategory);
            }

            // ns is still null here when the namespace was not found, and it is passed through
            // unchanged.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, node);


            if (this.settingsApp != null)
            {
                // The child builds its own element and may register the rescap prefix in
                // NameSpaceDefinitions if it is absent.
                XmlNode UNode = this.settingsApp.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(UNode);
            }
            return (node);
        }



        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reads its shared data first; this override then handles only Category and
            // SettingsApp and skips every other name without flagging it.
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string NameMinusNS = Statics.Trim_NS(attribute.Name);

                    switch (NameMinusNS)
                    {
                        case "Category":
                            // Worked case: if the validator rejects the value, Category stays
                            // null, Equals(null) is false and the entry is flagged;
                            // VerifyRequirements then flags it again and logs it.
                            this.Category = attribute.Value;

                            if (!attribute.Value.Equals(this.Category))
                            {
                                this.IsBadEntry = true;
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    // A failing attribute flags the entry and is logged, and the loop moves on to
                    // the next attribute.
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
                        case "SettingsApp":
                            // A later SettingsApp child replaces an earlier one; a bad child is
                            // still kept, and its flag is copied up to this entry.
                            this.settingsApp = new SettingsApp(subNode);

                            if (this.settingsApp.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            // Runs after both loops so it sees the final Category; a node without an accepted
            // Category attribute is flagged and logged as missing requirements.
            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Category == null)
            {
                return (false);
            }
            return (true);
        }
    }
}
