/*
 * Models an application extension element in the rescap2 namespace: the attributes held by
 * ExtensionBase plus one validated Category. Reading chains to the base: ReadInXmlNodeData first
 * lets ExtensionBase parse the node, then picks out only Category and leaves every other attribute
 * to the base. CreateNode builds the element under a name the caller chooses, adds Category, and
 * hands the node to the base's AddToCreatedNode. DeepClone combines a base Clone with a copy of
 * Category.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;



namespace RepackageMsix.IPackage.Rescap2
{
    /// <summary>
    /// Each package namespace declares its own DeclareNameSpace class, so unqualified uses in this
    /// file resolve to the rescap2 one.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/2";
        public static string URI = uri.ToUpper();
        public static string prefix = "rescap2";
    }




    public class ApplicationExtension : ExtensionBase
    {
        private string _Category;
        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                // Null passes so Clear can reset the field; a value failing
                // Validate_ApplicationExtensionCategory_Restricted2_String is ignored and the
                // previous value stays.
                if ((value == null) || (GeneralTypes.Statics.Validate_ApplicationExtensionCategory_Restricted2_String(value)))
                {
                    _Category = value;
                }
            }
        }

        /// <summary>
        /// Both calls dispatch to the overrides below, so base state and Category are reset and
        /// read together.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public override void Clear()
        {
            // The base is cleared first, then Category; the setter accepts null, so the reset
            // always takes effect.
            base.Clear();
            Category = null;
            return;
        }
        public ApplicationExtension DeepClone()
        {
            // A null node gives an empty, unparsed instance to copy into.
            ApplicationExtension MyClone = new ApplicationExtension(null);
            // The base fields are assigned to MyClone, which also carries Category.
            ExtensionBase BaseClone = Clone();
            MyClone.IsBadEntry = BaseClone.IsBadEntry;
            // A new list holding the same strings, so adding comments to the clone leaves the base
            // clone's list unchanged.
            MyClone.XmlCommentList = new List<string>(BaseClone.XmlCommentList);
            MyClone.Executable = BaseClone.Executable;
            MyClone.EntryPoint = BaseClone.EntryPoint;
            MyClone.RuntimeType = BaseClone.RuntimeType;
            MyClone.StartPage = BaseClone.StartPage;
            MyClone.ResourceGroup = BaseClone.ResourceGroup;
            MyClone.Uap10_TrustLevel = BaseClone.Uap10_TrustLevel;
            MyClone.Uap10_RuntimeBehavior = BaseClone.Uap10_RuntimeBehavior;
            MyClone.Uap10_HostId = BaseClone.Uap10_HostId;
            MyClone.Uap10_Parameters = BaseClone.Uap10_Parameters;
            MyClone.Uap11_Id = BaseClone.Uap11_Id;
            MyClone.Uap11_Subsystem = BaseClone.Uap11_Subsystem;
            MyClone.Uap11_SupportsMultipleInstances = BaseClone.Uap11_SupportsMultipleInstances;
            MyClone.Uap11_ResourceGroup = BaseClone.Uap11_ResourceGroup;
            MyClone.Uap11_CurrentDirectoryPath = BaseClone.Uap11_CurrentDirectoryPath;
            MyClone.Uap11_Parameters = BaseClone.Uap11_Parameters;
            MyClone.Desktop7_CompatMode = BaseClone.Desktop7_CompatMode;
            MyClone.Desktop7_Scope = BaseClone.Desktop7_Scope;

            if (_Category != null)
            {
                // Assigned through the setter, so the value is validated again.
                MyClone.Category = (string)_Category.Clone();
            }
            return MyClone;
        }
        /// <summary>
        /// Both class-id queries answer false for any input and look at none of the extension's
        /// fields.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }
        public XmlNode CreateNode(
            XmlDocument WriteManifestDoc,
            NameSpaces NameSpaceDefinitions,
            string Node_Name
            )
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode CreatedNode;
            // If the lookup still yields null after registering, the element is built from the
            // declared prefix and uri directly rather than failing.
            if (ns != null)
            {
                CreatedNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);
            }
            else
            {
                CreatedNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }

            // Category is appended before AddToCreatedNode runs, so it comes ahead of any
            // attributes the base appends.
            if (Category != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Category");
                attribute.Value = Category;
                CreatedNode.Attributes.Append(attribute);
            }
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, CreatedNode);
            return CreatedNode;
        }
        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);
            // This loop looks only for Category; every other attribute falls to the default and is
            // left to the base reading, so it is not reported a second time here.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Category":
                            {
                                // A rejected value leaves Category unchanged, so the comparison
                                // marks the entry bad; unlike the other types, no bad-value event
                                // is logged at this point.
                                Category = attribute.Value;
                                if (!attribute.Value.Equals(Category))
                                {
                                    IsBadEntry = true;
                                }
                            };
                            break;
                        default:
                            break;
                    }
                }

                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            // Children are left to the base; the switch has only a default, so this loop only
            // catches exceptions raised while reading child names.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        default:
                            break;
                    }
                }
                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            // Category is required; an element without one, or with a rejected one, is logged as
            // missing requirements.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (Category == null)
            {
                return false;
            }
            return true;
        }
    }
}
