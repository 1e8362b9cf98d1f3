/*
 * Models a restricted package extension on top of PackageExtensionBase, with a validated Category
 * attribute and optional PrimaryInteropAssemblies and ClassicAppCompatKeys children. Reading lets
 * the base handle the node first, then reads Category and the two known children here, storing a
 * child only when its own IsBadEntry is false. Writing puts Category on the element, lets the base
 * add its part, then appends the children. Clear, ReadInXmlNodeData and DeepClone each start from
 * the base version and then handle this class's members.
 */
using System;
using System.Security.Cryptography;
using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;


namespace RepackageMsix.IPackage.Rescap4
{
    /// <summary>
    /// TYPE: XSD COMPLEX TYPE
    /// </summary>
    public class PackageExtension : PackageExtensionBase
    {
        //XSD ATTIBUTES - ALPHABETIC ORDER - ALL MANDATORY
        //  Category

        //fyi
        //XSD AppxManifest_Restricted_v4.96.0.xsd
        //error with "ut:any_namespace_other_element"
        //EXCERPTED FROM XSD
        //<xs:complexType name="ut:any_namespace_other_element">
        //  <xs:sequence>
        //    <xs:any maxOccurs="unbounded" minOccurs="0" namespace="##other" />
        //  </xs:sequence>
        //  <xs:anyAttribute namespace="##other" />
        //</xs:complexType>

        //  Category
        //PackageExtensionCategory
        private string _Category;
        public string Category
        {
            get { return _Category; }
            set
            {
                // A null clears the category; other values are kept only when
                // Validate_PackageExtensionCategory_Restricted4_String accepts them, and a refusal
                // keeps the previous value.
                if (value == null || GeneralTypes.Statics.Validate_PackageExtensionCategory_Restricted4_String(value))
                {
                    _Category = value;
                }
            }
        }

        //  primaryInteropAssemblies
        public PrimaryInteropAssemblies primaryInteropAssemblies { get; set; } = null;

        //  classicAppCompatKeys
        public ClassicAppCompatKeys classicAppCompatKeys { get; set; } = null;

        //CONSTRUCTORS
        public PackageExtension(XmlNode node) : base()
        {
            // This calls the override, so the base reset runs and then the three members here go
            // to null before any node is read.
            Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public override void Clear()
        {
            base.Clear();
            this.Category = null;
            this.primaryInteropAssemblies = null;
            this.classicAppCompatKeys = null;
            return;
        }

        //METHODS -
        public PackageExtension DeepClone()
        {
            //memberwise clone for base
            PackageExtension newObject = (PackageExtension)base.Clone();   //also not deep; clones lists, not list entries

            //Category
            if (this._Category != null) { newObject.Category = (string)this._Category.Clone(); }

            //primaryInteropAssemblies
            if (this.primaryInteropAssemblies != null) { newObject.primaryInteropAssemblies = this.primaryInteropAssemblies.DeepClone(); }

            //classicAppCompatKeys
            if (this.classicAppCompatKeys != null) { newObject.classicAppCompatKeys = this.classicAppCompatKeys.DeepClone(); }

            // Category is reassigned through its setter, and each child that is present is
            // replaced by its own DeepClone result, so the copy holds its own child objects rather
            // than those of the original.
            return newObject;
        }

        // \Package\Extensions\Extension
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Resolves the "rescap4" prefix from the registry, adding it for the URI if absent;
            // the same entry is passed to the base and found again by the children's CreateNode
            // calls.
            NameSpace rescap4_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (rescap4_NameSpace == null)
            {
                NameSpaceDefinitions.AddToList("rescap4", DeclareNameSpace.uri);
                rescap4_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode createdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap4_NameSpace.Key, "Extension", rescap4_NameSpace.Value);

            //must add attributes before elements

            //  Category
            if (this.Category != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Category");
                attribute.Value = this.Category;
                createdNode.Attributes.Append(attribute);
            }

            // Runs after Category and before the children, so anything the base appends lands
            // after this class's attribute and ahead of the child elements.
            base.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, rescap4_NameSpace, createdNode);

            //now ELEMENTS

            if (this.primaryInteropAssemblies != null)
            {
                // Children are appended in a fixed order, PrimaryInteropAssemblies then
                // ClassicAppCompatKeys, whatever their order in the source.
                XmlNode ae_node = this.primaryInteropAssemblies.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                createdNode.AppendChild(ae_node);
            }

            if (this.classicAppCompatKeys != null)
            {
                XmlNode asae_node = this.classicAppCompatKeys.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                createdNode.AppendChild(asae_node);
            }

            return createdNode;
        }

        /// <summary>
        /// The base reads the node first; this method then scans the same attributes and children
        /// again for the members declared here, and only afterwards checks that Category is set.
        /// </summary>
        public override void ReadInXmlNodeData(XmlNode node)
        {
            //
            //base handles EXTENSION ATTRIBUTES
            //
            base.ReadInXmlNodeData(node);

            //process THIS ATTRIBUTES
            //
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // The switch has no default, so attributes other than Category produce no
                    // unknown-attribute event here.
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        //XSD ATTIBUTES - ALPHABETIC ORDER - ALL MANDATORY
                        //  Category

                        //
                        // ST_PackageExtensionCategory
                        //
                        case "Category":
                            this.Category = attribute.Value;
                            if (!attribute.Value.Equals(this.Category))
                            {
                                // A refused Category only sets IsBadEntry here, with no BadValue
                                // event; Category stays null, so VerifyRequirements then logs
                                // Missing Requirements.
                                IsBadEntry = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //
            // process SUB NODES - ELEMENTS
            //
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    // Only the two known children are handled; other children, comments included,
                    // pass without action here.
                    switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                    {
                        case "PrimaryInteropAssemblies":
                            PrimaryInteropAssemblies ae = new PrimaryInteropAssemblies(subNode);
                            // A flagged child is not stored and its inner XML is logged, so the
                            // extension is written without it; if the same child appears twice, a
                            // later good one replaces the earlier one.
                            if (ae.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            else
                            {
                                this.primaryInteropAssemblies = ae;
                            }
                            break;

                        case "ClassicAppCompatKeys":
                            ClassicAppCompatKeys asae = new ClassicAppCompatKeys(subNode);
                            if (asae.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            else
                            {
                                this.classicAppCompatKeys = asae;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //now do test for all REQUIREMENTS
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // Category is the one requirement checked by this class.
            if (this.Category == null) { return false; }
            return true;
        }
    } //end of class
} //end of namespace
