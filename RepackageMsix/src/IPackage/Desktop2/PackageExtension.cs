/*
 * Models a desktop2 Extension element, adding a required Category and lists of DesktopEventLogging
 * and FirewallRules children to what PackageExtensionBase handles. Reading runs the base reader
 * first, then picks out Category and the two child kinds, ignoring other names here. It keeps only
 * children that parsed without errors. CreateNode writes Category, lets the base add its part
 * through AddToCreatedNode, and then appends the child nodes. Clear and DeepClone likewise chain
 * onto the base class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GeneralTypes = RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using Uap2 = RepackageMsix.IPackage.Uap2;
using Uap11 = RepackageMsix.IPackage.Uap11;

namespace RepackageMsix.IPackage.Desktop2
{
    public class PackageExtension : PackageExtensionBase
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
                // Validation is delegated with both flags set to true. A rejected value is dropped
                // and the previous Category is kept.
                if ((value == null) || GeneralTypes.Statics.Validate_ExtensionCategory_Desktop2_String(value, true, true))
                    _Category = value;
            }
        }

        public List<DesktopEventLogging> DesktopEventLoggingList { get; set; } = new List<DesktopEventLogging>();

        public List<FirewallRules> FirewallRulesList { get; set; } = new List<FirewallRules>();

        /// <summary>
        /// The base reader is called at the start of the override, so both this class's reader
        /// and the base parsing run once.
        /// </summary>
        public PackageExtension(XmlNode node)
        {
            // Clear is the override, so the base state is reset as well before reading.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Calls base.Clear first, so the inherited fields, IsBadEntry among them since this class
        /// does not declare it, are reset too.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            DesktopEventLoggingList.Clear();
            FirewallRulesList.Clear();
        }

        public PackageExtension DeepClone()
        {
            // Starts from the base Clone cast to this type, then sets Category and appends a
            // DeepClone of each child into the clone's lists.
            PackageExtension clone = (PackageExtension)Clone();
            if (_Category != null)
                clone.Category = (string)_Category.Clone();
            foreach (DesktopEventLogging parm in DesktopEventLoggingList)
                clone.DesktopEventLoggingList.Add(parm.DeepClone());
            foreach (FirewallRules parm in FirewallRulesList)
                clone.FirewallRulesList.Add(parm.DeepClone());
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element is named Extension under the desktop2 prefix, which is registered first
            // if missing.
            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Extension", ns.Value);

            if (Category != null)
            {
                // Passing a null namespace URI writes Category unprefixed.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category", null);
                attr.Value = Category;
                result.Attributes.Append(attr);
            }

            // Called after Category and before the children below are appended, so any child nodes
            // the base adds come before the DesktopEventLogging and FirewallRules nodes.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, result);

            if (DesktopEventLoggingList != null)
                foreach (DesktopEventLogging parm in DesktopEventLoggingList)
                {
                    XmlNode node = parm.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    result.AppendChild(node);
                }

            if (FirewallRulesList != null)
                foreach (FirewallRules parm in FirewallRulesList)
                {
                    XmlNode node = parm.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    result.AppendChild(node);
                }

            return result;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader runs first on the same node. This method then scans the same
            // attributes and children again for its own names.
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // There is no default case, so attributes other than Category are left to the
                    // base reader and are not reported here.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "Category":
                            Category = attr.Value;
                            // A rejected Category only sets IsBadEntry. Unlike a rejected child,
                            // it is not logged from here.
                            if (!attr.Value.Equals(Category))
                                IsBadEntry = true;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    // Child names other than the two handled here, comments included, fall through
                    // without action in this method.
                    switch (GeneralTypes.Statics.Trim_NS(childnode.Name))
                    {
                        case "DesktopEventLogging":
                            // Each child parses itself, and a child with errors is logged and left
                            // out. Neither list has a count limit here.
                            DesktopEventLogging parm = new DesktopEventLogging(childnode);
                            if (parm.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerText);
                            }
                            else
                            {
                                DesktopEventLoggingList.Add(parm);
                            }
                            break;

                        case "FirewallRules":
                            FirewallRules parm2 = new FirewallRules(childnode);
                            if (parm2.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerText);
                            }
                            else
                            {
                                FirewallRulesList.Add(parm2);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Runs after the base reader and both loops, so a missing or rejected Category is
            // reported as a missing requirement.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Category == null)
                return false;
            return true;
        }
    }
}
