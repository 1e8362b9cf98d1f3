/*
 * Models a COM application extension element of a package manifest. It reads the element's
 * Category and its ComServer and ComInterface children into typed lists, writes them back out as
 * XML, deep-copies itself, and answers lookups for CLSIDs, ProgIDs and interface IDs. The
 * constructor clears all state and then calls ReadInXmlNodeData, which reads the base fields
 * first, then this class's attribute and children, and finally checks that a Category was kept. A
 * rejected value, a bad child or a caught exception sets IsBadEntry and is logged rather than
 * thrown, so callers test IsBadEntry after construction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com
{
    using Statics;
    using GeneralTypes;

    public class ApplicationExtension : ExtensionBase
    {
        private string _Category;
        /// <summary>
        /// The setter ignores a value the Statics validator rejects and keeps the old one, so after
        /// Clear a rejected Category stays null; ReadInXmlNodeData detects this by comparing the
        /// stored value with the raw attribute.
        /// </summary>
        public string Category { get => _Category; set { if (value == null || Statics.Validate_ExtensionCategory_Com_String(value, true, true)) _Category = value; } }
        public List<ComServer> ComServerList { get; set; } = new List<ComServer>();
        public List<ComInterface> ComInterfaceList { get; set; } = new List<ComInterface>();

        public ApplicationExtension(XmlNode node)
        {
            // Clear runs first so the lists start empty and every property starts null; with a
            // null node the object stays in that empty state, which DeepClone relies on.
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
            ComServerList.Clear();
            ComInterfaceList.Clear();
        }

        /// <summary>
        /// Builds an empty instance, copies each base field from the base Clone result one by one,
        /// then fills the new lists with each item's own DeepClone result. Category passes through
        /// the validating setter again.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension clone = new ApplicationExtension(null);
            ExtensionBase baseClone = this.Clone();
            clone.IsBadEntry = baseClone.IsBadEntry;
            clone.XmlCommentList = new List<string>(baseClone.XmlCommentList);
            clone.Executable = baseClone.Executable;
            clone.EntryPoint = baseClone.EntryPoint;
            clone.RuntimeType = baseClone.RuntimeType;
            clone.StartPage = baseClone.StartPage;
            clone.ResourceGroup = baseClone.ResourceGroup;
            clone.Uap10_TrustLevel = baseClone.Uap10_TrustLevel;
            clone.Uap10_RuntimeBehavior = baseClone.Uap10_RuntimeBehavior;
            clone.Uap10_HostId = baseClone.Uap10_HostId;
            clone.Uap10_Parameters = baseClone.Uap10_Parameters;
            clone.Uap11_Id = baseClone.Uap11_Id;
            clone.Uap11_Subsystem = baseClone.Uap11_Subsystem;
            clone.Uap11_SupportsMultipleInstances = baseClone.Uap11_SupportsMultipleInstances;
            clone.Uap11_ResourceGroup = baseClone.Uap11_ResourceGroup;
            clone.Uap11_CurrentDirectoryPath = baseClone.Uap11_CurrentDirectoryPath;
            clone.Uap11_Parameters = baseClone.Uap11_Parameters;
            clone.Desktop7_CompatMode = baseClone.Desktop7_CompatMode;
            clone.Desktop7_Scope = baseClone.Desktop7_Scope;
            if (_Category != null)
                clone.Category = (string)_Category.Clone();
            foreach (ComServer Item in ComServerList)
                clone.ComServerList.Add(Item.DeepClone());
            foreach (ComInterface Item in ComInterfaceList)
                clone.ComInterfaceList.Add(Item.DeepClone());
            return clone;
        }

        /// <summary>
        /// Node_Name is the element's local name and is chosen by the caller. The namespace is
        /// looked up by URI and registered under the "com" key when missing; if the lookup still
        /// fails, the element uses DeclareNameSpace's prefix and URI instead.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            //<Extension Category="windows.comServer">
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode NodeExtension;
            if (ns != null)
                NodeExtension = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);
            else
                NodeExtension = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            if (Category != null)
            {
                XmlAttribute AttCategory = WriteManifestDoc.CreateAttribute("Category");
                AttCategory.Value = Category;
                NodeExtension.Attributes.Append(AttCategory);
            }
            // Runs after the Category attribute and before the child loops, so whatever the base
            // adds to the node comes ahead of the ComServer and ComInterface elements.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, NodeExtension);
            if (ComServerList != null)
            {
                foreach (ComServer ComServerItem in ComServerList)
                {
                    XmlNode NodeItem = ComServerItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeExtension.AppendChild(NodeItem);
                }
            }
            if (ComInterfaceList != null)
            {
                foreach (ComInterface ComInterfaceItem in ComInterfaceList)
                {
                    XmlNode NodeItem = ComInterfaceItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeExtension.AppendChild(NodeItem);
                }
            }
            return NodeExtension;
        }

        /// <summary>
        /// A null clsid returns false at once; otherwise only ComServer entries are searched, and
        /// the first match ends the loop.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            //register only based on ComServer. ComInterface not supported (different system)
            if (clsid != null)
                foreach (ComServer Item in ComServerList)
                    if (Item.HasClsidReference(clsid))
                        return true;
            return false;
        }

        /// <summary>
        /// Unlike HasClsidReference there is no null check here; clsid goes straight to each
        /// ComServer.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            //register only based on ComServer. ComInterface not supported (different system)
            foreach (ComServer Item in ComServerList)
                if (Item.HasClsidDefinition(clsid))
                    return true;
            return false;
        }

        /// <summary>
        /// The category test is a case-sensitive string Equals, so only that exact spelling leads
        /// to a search.
        /// </summary>
        public bool HasProgIdDefinition(string progid)
        {
            // Returns false when Category is null. This can happen on an entry
            // that failed requirements. ProgIds are only looked up for the windows.comServer
            // category.
            if (Category != null && Category.Equals("windows.comServer"))
                foreach (ComServer Item in ComServerList)
                    if (Item.HasProgIdDefinition(progid))
                        return true;
            return false;
        }

        /// <summary>
        /// Uses the == operator, an ordinal case-sensitive match, so a GUID stored in upper case
        /// does not match the same GUID given in lower case. Null lists and null InterfaceList
        /// entries are skipped.
        /// </summary>
        public bool HasIid(string iid)
        {
            if (ComInterfaceList != null)
                foreach (ComInterface ComInterfaceItem in ComInterfaceList)
                    if (ComInterfaceItem.InterfaceList != null)
                        foreach (Interface InterfaceItem in ComInterfaceItem.InterfaceList)
                            if (InterfaceItem.Id == iid)
                                return true;
            return false;
        }

        /// <summary>
        /// Each attribute and each child is handled in its own try block, so one failure marks the
        /// entry bad and is logged, but the remaining attributes and children are still read.
        /// </summary>
        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute XmlAttributeItem in node.Attributes)
            {
                try
                {
                    // This switch has no default, so attributes other than Category cause no error
                    // here.
                    switch (XmlAttributeItem.Name.Trim_NS())
                    {
                        case "Category":
                            Category = XmlAttributeItem.Value;
                            // The setter drops a rejected value, so a mismatch between the raw
                            // attribute and the stored Category means validation failed: a refused
                            // value leaves Category null, and Equals(null) is false, which sets
                            // IsBadEntry.
                            if (XmlAttributeItem.Value.Equals(Category) == false)
                                IsBadEntry = true;
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode XmlNodeItem in node.ChildNodes)
            {
                try
                {
                    // Any child whose Trim_NS name matches neither case is passed over without
                    // error.
                    switch (XmlNodeItem.Name.Trim_NS())
                    {
                        case "ComServer":
                            // The full name is split on ':'. "x:ComServer" gives two parts and is
                            // kept only if the lower-cased prefix equals DeclareNameSpace.prefix,
                            // while a different prefix is logged as unknown. A name without a
                            // colon gives one part and falls through to the unprefixed path below,
                            // which accepts it.
                            string[] ComServerName = XmlNodeItem.Name.Split(':');
                            if (ComServerName.Count() == 2)
                            {
                                string prefix = DeclareNameSpace.prefix;
                                if (ComServerName[0].ToLower().Equals(prefix))
                                {
                                    ComServer ComServerItem = new ComServer(XmlNodeItem);
                                    // A child that flags itself bad is logged with its inner XML
                                    // and not added, and the parent entry is marked bad too.
                                    if (ComServerItem.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerXml);
                                        break;
                                    }
                                    ComServerList.Add(ComServerItem);
                                    break;
                                }
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlNodeItem.Name);
                                break;
                            }
                            ComServer ComServerItem2 = new ComServer(XmlNodeItem);
                            if (ComServerItem2.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerXml);
                                break;
                            }
                            ComServerList.Add(ComServerItem2);
                            break;
                        case "ComInterface":
                            // Same prefix rule as for ComServer above, applied to ComInterface
                            // children.
                            string[] ComInterfaceName = XmlNodeItem.Name.Split(':');
                            if (ComInterfaceName.Count() == 2)
                            {
                                string prefix = DeclareNameSpace.prefix;
                                if (ComInterfaceName[0].ToLower().Equals(prefix))
                                {
                                    ComInterface ComInterfaceItem = new ComInterface(XmlNodeItem);
                                    if (ComInterfaceItem.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerXml);
                                        break;
                                    }
                                    ComInterfaceList.Add(ComInterfaceItem);
                                    break;
                                }
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlNodeItem.Name);
                                break;
                            }
                            ComInterface ComInterfaceItem2 = new ComInterface(XmlNodeItem);
                            if (ComInterfaceItem2.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerXml);
                            }
                            else
                                ComInterfaceList.Add(ComInterfaceItem2);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after all attributes and children, so a Category that was absent or rejected
            // ends in one Missing Requirements log.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Only a non-null Category is required; empty ComServer and ComInterface lists pass.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Category == null)
                return false;
            return true;
        }
    }
}
