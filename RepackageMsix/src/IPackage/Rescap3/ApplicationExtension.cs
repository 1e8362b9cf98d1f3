/*
 * Models a restricted-capabilities-3 application extension element. It is read from a manifest
 * XmlNode, deep-cloned, and written back out as XML. The constructor clears all state and then,
 * given a node, lets the base class read its own values before this class reads the Category
 * attribute and a DesktopAppMigration child. A rejected value, a caught exception, a bad child or
 * a missing Category sets IsBadEntry. The entry is still built, so the caller decides what to do
 * with it. CreateNode reverses the process: it registers the namespace if needed, writes Category,
 * then the inherited attributes, then the child element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Rescap3
{
    #region Main Structure Classes

    /// <summary>
    /// Adds to ExtensionBase a Category and at most one DesktopAppMigration child; a later good
    /// DesktopAppMigration child replaces an earlier one while reading.
    /// </summary>
    public class ApplicationExtension : ExtensionBase       // Base class
    {
        #region Global Properties, Methods, ...etc...

        private string _Category;
        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                // Null is always stored, which Clear relies on. A non-null value is kept only if
                // the validator accepts it; otherwise the previous value stays and nothing is
                // reported, so callers must compare what they set with what they read back.
                if (value == null || value.Validate_ExtensionCategory_Restricted3_String(true, false))
                {
                    _Category = value;
                }
            }
        }

        // Start of Child Nodes (single or multiple)
        private DesktopAppMigration desktopAppMigration { get; set; }

        #endregion


        #region Constructors and Clear Method

        public ApplicationExtension(XmlNode node)
        {
            // Clearing first means every field starts null; passing a null node gives the empty
            // instance that DeepClone fills in.
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public override void Clear()
        {
            base.Clear();

            Category = null;

            desktopAppMigration = null;
        }
        #endregion


        #region Clone Method

        public ApplicationExtension DeepClone()
        {
            ApplicationExtension ret = new ApplicationExtension(null);

            // Clone Base Values
            ExtensionBase baseclone = this.Clone();
            // Each inherited property is copied by hand from the base clone, so a property added
            // to ExtensionBase is lost in clones unless it is also copied here.
            ret.IsBadEntry = baseclone.IsBadEntry;
            // A new list is built so the returned clone does not share its comment list instance
            // with baseclone.
            ret.XmlCommentList = new List<string>(baseclone.XmlCommentList);
            ret.Executable = baseclone.Executable;
            ret.EntryPoint = baseclone.EntryPoint;
            ret.RuntimeType = baseclone.RuntimeType;
            ret.StartPage = baseclone.StartPage;
            ret.ResourceGroup = baseclone.ResourceGroup;
            ret.Uap10_TrustLevel = baseclone.Uap10_TrustLevel;
            ret.Uap10_RuntimeBehavior = baseclone.Uap10_RuntimeBehavior;
            ret.Uap10_HostId = baseclone.Uap10_HostId;
            ret.Uap10_Parameters = baseclone.Uap10_Parameters;
            ret.Uap11_Id = baseclone.Uap11_Id;
            ret.Uap11_Subsystem = baseclone.Uap11_Subsystem;
            ret.Uap11_SupportsMultipleInstances = baseclone.Uap11_SupportsMultipleInstances;
            ret.Uap11_ResourceGroup = baseclone.Uap11_ResourceGroup;
            ret.Uap11_CurrentDirectoryPath = baseclone.Uap11_CurrentDirectoryPath;
            ret.Uap11_Parameters = baseclone.Uap11_Parameters;
            ret.Desktop7_CompatMode = baseclone.Desktop7_CompatMode;
            ret.Desktop7_Scope = baseclone.Desktop7_Scope;


            if (this._Category != null) ret.Category = (string)this._Category.Clone();

            // The child is deep-cloned, so changing the clone's child cannot affect this instance.
            if (this.desktopAppMigration != null) ret.desktopAppMigration = this.desktopAppMigration.DeepClone();

            return ret;
        }

        // Used to track which "folders" to remake (or not re-do at all).
        public bool HasClsidReference(string clsid)
        {
            // Returns true only when a DesktopAppMigration child exists and reports the clsid;
            // with no child the answer is false.
            if (desktopAppMigration != null)
            {
                if (desktopAppMigration.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        // Used to track which "folders" to remake (or not re-do at all).
        public bool HasClsidDefinition(string clsid)
        {
            if (desktopAppMigration != null)
            {
                if (desktopAppMigration.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion


        #region Manifest Creation Method

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Looks up the namespace by URI; if it is not registered, it is added under the
            // "rescap3" prefix and looked up again.
            NameSpace currentNameSpaceEntry = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (currentNameSpaceEntry == null)
            {
                NameSpaceDefinitions.AddToList("rescap3", DeclareNameSpace.uri);
                currentNameSpaceEntry = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Create the Node itself
            XmlNode ret;
            if (currentNameSpaceEntry != null)
            {
                ret = WriteManifestDoc.CreateNode(XmlNodeType.Element, currentNameSpaceEntry.Key, Node_Name, currentNameSpaceEntry.Value);
            }
            else
            {
                // Fallback when the lookup still fails after registering: the element is built
                // straight from DeclareNameSpace's prefix and URI.
                ret = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }

            // Set the Node's Attributes
            #region Create Node Attributes

            if (this.Category != null)
            {
                // Created without a namespace, so Category is written as an unqualified attribute.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category");
                attr.Value = this.Category;

                ret.Attributes.Append(attr);
            }

            // Inherited attributes are appended after Category and receive the namespace entry
            // chosen above, which is null on the fallback path.
            base.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, currentNameSpaceEntry, ret);
            #endregion

            // Child Nodes
            if (desktopAppMigration != null)
            {
                // The child builds its own element and is appended after all attributes are set.
                XmlNode NewNode = desktopAppMigration.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                ret.AppendChild(NewNode);
            }

            return ret;
        }

        #endregion


        #region Get Xml Node Attributes, Children Nodes (recursive)

        // This version grabs additional attributes and child elements
        public override void ReadInXmlNodeData(XmlNode node)
        {
            // Call base method to start processing those base elements only.
            base.ReadInXmlNodeData(node);

            // !!!
            // Reminder.. when you write these (the XmlDocument Nodes)..  Attributes are sub-nodes

            // First get the Attributes
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // There is no default case, so names other than Category are left to the base
                    // reader and not flagged here.
                    switch (attr.Name.Trim_NS())
                    {
                        #region Attributes
                        // Example: Clear left Category null, so if the validator rejects "X" the
                        // property stays null, "X".Equals(null) is false, and the entry is marked
                        // bad without a log call.
                        case "Category":
                            // Set it so the Property mutator vets it.
                            this.Category = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.
                            if (!attr.Value.Equals(Category))
                            {
                                this.IsBadEntry = true;
                            }
                            break;
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // Shouldn't Happen!
                    this.IsBadEntry = true;
                    // Catching per attribute lets the remaining attributes still be read after one
                    // throws.
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Then get the Top Node's Children
            #region Child Nodes

            foreach (XmlNode subnode in node.ChildNodes)
            {
                try
                {
                    // Only DesktopAppMigration is handled; other child nodes, comments included,
                    // are passed over by this loop.
                    switch (subnode.Name.Trim_NS())
                    {
                        case "DesktopAppMigration":
                            // Get the new entry using it's own constructor
                            DesktopAppMigration newrequiresSpecificFramework = new DesktopAppMigration(subnode);

                            // Dump if the entry is bad
                            if (newrequiresSpecificFramework.IsBadEntry)
                            {
                                // A bad child is logged and discarded, so any earlier good child
                                // is kept.
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subnode.Name, subnode.InnerXml);
                            }
                            else
                            {
                                // Save the good entry
                                this.desktopAppMigration = newrequiresSpecificFramework;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Shouldn't Happen!
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            #endregion

            // Verify Requirements
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                // Runs after both loops so it judges the final state; reading the node never
                // throws for missing data, it only flags and logs.
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Category is the only required value; the DesktopAppMigration child is optional.
        /// </summary>
        private bool VerifyRequirements()
        {
            // Requirements..
            if (this.Category == null) // "Add-In Category",                 Required
            {
                return false;
            }

            return true;
        }
        #endregion
    }

    #endregion
}
