/*
 * Extends PackageExtensionBase for a desktop7 extension element. It adds a validated Category
 * attribute and lists of ShadowCopyExcludeFiles and ErrorReporting children. Reading lets the base
 * class process the node first, then picks Category and the two child kinds out of the same
 * attributes and children; anything else is passed over here. A child object that flags itself bad
 * is not kept, and this extension is flagged instead. CreateNode writes Category, lets the base
 * add its content through AddToCreatedNode, then appends the two child lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using static RepackageMsix.RepackageMsix;

namespace RepackageMsix.IPackage.Desktop7
{
    public class PackageExtension : PackageExtensionBase
    {
        private string _Category;
        /// <summary>
        /// Checked with Validate_ExtensionCategory_Desktop7_String(false, true). A rejected
        /// non-null value leaves the old one in place.
        /// </summary>
        public string Category
        {
            get { return _Category; }
            set
            {
                if (value == null)
                {
                    _Category = value;
                    return;
                }
                if (value.Validate_ExtensionCategory_Desktop7_String(false, true))
                {
                    _Category = value;
                    return;
                }
            }
        }

        public List<ShadowCopyExcludeFiles> ShadowCopyExcludeFilesList { get; set; } = new List<ShadowCopyExcludeFiles>() ;
     
        public List<ErrorReporting> ErrorReportingList { get; set; } = new List<ErrorReporting>() ;
     

        public PackageExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                // The override below calls base.ReadInXmlNodeData first, so the base reading
                // runs once for each node.
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Extends the base reset. The constructor calls it before reading, so base state, Category
        /// and both lists start empty for each node.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            ShadowCopyExcludeFilesList.Clear();
            ErrorReportingList.Clear();
        }

        public PackageExtension DeepClone()
        {
            // Starts from the base Clone() result. It then sets Category and appends a deep clone
            // of each child to the copy's lists.
            PackageExtension var = (PackageExtension)this.Clone();

            if (_Category != null)
            {
                var.Category = (string)_Category.Clone();
            }

            foreach (var item in ShadowCopyExcludeFilesList)
            {
                var.ShadowCopyExcludeFilesList.Add(item.DeepClone());
            }

            foreach (var item in ErrorReportingList)
            {
                var.ErrorReportingList.Add(item.DeepClone());
            }

            return var;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element name comes from the caller, so the same object can be written under
            // different element names.
            XmlNode elem = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, Node_Name, NS.Value);

            //Add Attributes to Node

            if (Category != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Category");
                a.Value = Category;
                elem.Attributes.Append(a);
            }
            // Base content is added after Category and before the children, which fixes the order
            // of attributes and children in the output.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, NS, elem);

            //Add Children to Node

            if (ShadowCopyExcludeFilesList != null)
            {
                foreach (var item in ShadowCopyExcludeFilesList)
                {
                    XmlNode newnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ShadowCopyExcludeFiles");
                    elem.AppendChild(newnode);
                }
            }
            if (ErrorReportingList != null)
            {
                foreach (var item in ErrorReportingList)
                {
                    XmlNode newnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ErrorReporting");
                    elem.AppendChild(newnode);
                }
            }



            return elem;
        }

      
        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader runs first and is given the same node, so it sees every attribute
            // and child before the cases below.
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attr = attribute.Name.Trim_NS();
                    switch (attr)
                    {
                        // A rejected Category flags the entry but, unlike the other cases in these
                        // classes, makes no BadValue report.
                        case "Category":
                            Category = attribute.Value;
                            if (!attribute.Value.Equals(Category))
                            {
                                IsBadEntry = true;

                            }
                            break;
                        // Other attributes are left alone here, since the base reader was given
                        // the same node.
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (childnode.Name.Trim_NS())
                    {
                        // A child that flags itself bad is reported with its inner XML and
                        // dropped.
                        case "ShadowCopyExcludeFiles":
                            ShadowCopyExcludeFiles newSCEF = new ShadowCopyExcludeFiles(childnode);
                            if (newSCEF.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            else
                            {
                                ShadowCopyExcludeFilesList.Add(newSCEF);
                            }
                            break;
                        case "ErrorReporting":
                            ErrorReporting newER = new ErrorReporting(childnode);
                            if (newER.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            else
                            {
                                ErrorReportingList.Add(newER);
                            }
                            break;
                        // Other children, comments included, are ignored in this override.
                        default:
                            break;
                    }

                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// Category is the only requirement checked here. A missing or rejected Category fails it.
        /// </summary>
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
