/*
 * Reads and writes one uap12 application extension element. The constructor clears the object,
 * then runs the ExtensionBase reader followed by this class's own Category check, and sets
 * IsBadEntry when Category is rejected, an attribute throws or Category is missing. CreateNode
 * does the reverse: it builds the element in a caller-supplied XmlDocument under the uap12
 * namespace, writes Category and hands the inherited values to AddToCreatedNode. DeepClone copies
 * the listed inherited fields and Category into a fresh instance. DeclareNameSpace supplies the
 * URI and prefix that CreateNode looks up or registers in the shared NameSpaceDefinitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap12
{
    public static class DeclareNameSpace
    {
        /// <summary>
        /// CreateNode uses this URI both to find an existing prefix in NameSpaceDefinitions and to
        /// register one when none is found.
        /// </summary>
        public static string uri = @"http://schemas.microsoft.com/appx/manifest/uap/windows10/12";
        /// <summary>
        /// Static initializers run in textual order, so uri is already set when this runs. Placing
        /// this line above uri would call ToUpper on null and throw during type initialization.
        /// </summary>
        public static string URI = DeclareNameSpace.uri.ToUpper();
        public static string prefix = @"uap12";
    }

    public class ApplicationExtension : ExtensionBase
    {
        private string _Category;
        /// <summary>
        /// The setter always stores null, but stores a non-null value only when
        /// Validate_ExtensionCategory_Uap12_String accepts it. A rejected value leaves the earlier
        /// value in place, and ReadInXmlNodeData detects this by comparing the stored value with
        /// the attribute text.
        /// </summary>
        public string Category
        {
            get { return this._Category; }
            set
            {
                if (value == null) { this._Category = value; }
                else
                {
                    if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ExtensionCategory_Uap12_String(value, true, false)) this._Category = value;
                }
            }
        }

        #region Constructor
        //-------------------------------------------------------------------
        /// <summary>
        /// Constructs a ApplicationExtension from an XmlNode or makes an empty class.
        /// </summary>
        public ApplicationExtension(System.Xml.XmlNode node) {  this.Clear(); if (node != null) { this.ReadInXmlNodeData(node); } return; }

        //-------------------------------------------------------------------
        public override void Clear() {  base.Clear(); this.Category = null; return; }

        //-------------------------------------------------------------------
        public ApplicationExtension DeepClone()
        {
            // Constructing with null only runs Clear, so the instance starts with IsBadEntry false
            // and Category null before any values are copied in.
            ApplicationExtension instance = new ApplicationExtension(null);

            // The base values are held as an ExtensionBase and then moved across one field at a
            // time onto the new ApplicationExtension.
            ExtensionBase inherited = this.Clone();
            instance.IsBadEntry = inherited.IsBadEntry;

            // A new list is built, so later edits to the clone's comments leave the source's list
            // untouched.
            instance.XmlCommentList = new List<string>(inherited.XmlCommentList);
            instance.Executable = inherited.Executable;
            instance.EntryPoint = inherited.EntryPoint;
            instance.RuntimeType = inherited.RuntimeType;
            instance.StartPage = inherited.StartPage;
            instance.ResourceGroup = inherited.ResourceGroup;
            instance.Uap10_TrustLevel = inherited.Uap10_TrustLevel;
            instance.Uap10_RuntimeBehavior = inherited.Uap10_RuntimeBehavior;
            instance.Uap10_HostId = inherited.Uap10_HostId;
            instance.Uap10_Parameters = inherited.Uap10_Parameters;
            instance.Uap11_Id = inherited.Uap11_Id;
            instance.Uap11_Subsystem = inherited.Uap11_Subsystem;
            instance.Uap11_SupportsMultipleInstances = inherited.Uap11_SupportsMultipleInstances;
            instance.Uap11_ResourceGroup = inherited.Uap11_ResourceGroup;
            instance.Uap11_CurrentDirectoryPath = inherited.Uap11_CurrentDirectoryPath;
            instance.Uap11_Parameters = inherited.Uap11_Parameters;
            instance.Desktop7_CompatMode = inherited.Desktop7_CompatMode;
            instance.Desktop7_Scope = inherited.Desktop7_Scope;
            // This assignment runs through the validating setter again, so the clone holds
            // whatever that validator accepts.
            if (this._Category != null) instance.Category = (string)this._Category.Clone();

            return instance;
        }

        //-------------------------------------------------------------------
        public bool HasClsidReference(string clsid) { return false; }

        //-------------------------------------------------------------------
        public bool HasClsidDefinition(string clsid) { return false; }

        #endregion Constructor

        #region Output as XmlNode
        //-------------------------------------------------------------------
        /// <summary>
        /// This takes in an existing XmlDocument, and outputs this class as an XmlNode created by that input XmlDocument.
        /// </summary>
        public System.Xml.XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // The prefix already mapped to the uap12 URI in the caller's definitions is reused.
            // Only when none exists is "uap12" registered and looked up again, so later nodes
            // written with the same definitions share it.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null) { NameSpaceDefinitions.AddToList("uap12", DeclareNameSpace.uri); thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode thisNode;
            if (thisNameSpace != null)
            {
                thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        thisNameSpace.Key, Node_Name, thisNameSpace.Value);
            }
            else
            {
                // This branch runs when the lookup still returns nothing. The element then takes
                // the built-in prefix and URI directly, and thisNameSpace stays null.
                thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                        DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }

            // Category is written as an unqualified attribute and only when set. A null Category
            // leaves the attribute out.
            if (this.Category != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Category");
                attribute.Value = this.Category;
                thisNode.Attributes.Append(attribute);
            }

            // The base adds its own attributes and children after Category. It receives the
            // resolved namespace, which is null on the fallback path.
            this.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, thisNameSpace, thisNode);

            return thisNode;
        }
        #endregion Output as XmlNode

        #region Input an XmlNode
        //-------------------------------------------------------------------
        public override void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            // The base reader runs first. This loop then acts only on Category, and all other
            // attributes fall to the default branch without being flagged here.
            base.ReadInXmlNodeData(node);

            foreach (System.Xml.XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // Cases are matched against the Trim_NS result, not the raw attribute name.
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case @"Category":
                            this.Category = attribute.Value;
                            // Clear left Category null, so a value the validator rejects keeps it
                            // null and this comparison fails. The entry is marked bad, and no
                            // bad-value event is logged.
                            if (!attribute.Value.Equals(this.Category))
                            {
                                this.IsBadEntry = true;
                                // Do not warn about BadValue. It is simple to already be corrected during Import.
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Each attribute has its own try block. An exception marks the entry bad and
                    // is logged, and reading continues with the next attribute.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Every child falls to the default branch, so this loop stores nothing. Only an
            // exception raised while reading a child marks the entry bad.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Category is the only requirement checked here. A missing or rejected Category marks
            // the entry bad and logs the node's inner text, whatever the base reader found.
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
            if (this.Category == null) return false;

            return true;
        }
        #endregion Input an XmlNode
    }
}
