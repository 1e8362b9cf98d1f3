/*
 * Models a com4 package-level extension whose Category selects COM server or COM interface
 * registration, and holds the parsed ComServer and ComInterface children. Construction clears
 * state; the overridden ReadInXmlNodeData then lets the base class parse first and adds the
 * Category attribute and child elements on top. Children that parse as bad are dropped and mark
 * the whole extension bad. CreateNode rebuilds the element: it makes sure the com4 and related
 * namespaces are registered, then writes Category, base content via AddToCreatedNode, and each
 * child. IsTypelibDefined and FindProxyStubByIid search the children by typelib or interface id.
 */
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap10;
using RepackageMsix.IPackage.Uap11;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class PackageExtension : PackageExtensionBase
    {
        private string              _Category;
        public string               Category
        {
            get
            {
                return _Category;
            }
            set
            {
                // Null clears the field. Other values are stored only if
                // Validate_ExtensionCategory_Com4_String accepts them, so a rejected category
                // leaves the previous value, which is null after Clear.
                if ((value == null) || (GeneralTypes.Statics.Validate_ExtensionCategory_Com4_String(value, false, true) == true))
                {
                    _Category = value;
                }
            }
        }
        public List<ComServer>      ComServerList       { get; set; } = new List<ComServer>();
        public List<ComInterface>   ComInterfaceList    { get; set; } = new List<ComInterface>();

        public                      PackageExtension    (XmlNode node)
        {
            Clear();
            if (node != null)
            {
                // This class's override calls base.ReadInXmlNodeData first, so the base attributes
                // are parsed once per construction.
                ReadInXmlNodeData(node);
            }
        }
        public override void        Clear               ()
        {
            // base.Clear runs first so the inherited state is reset before this class's field and
            // lists.
            base.Clear();
            Category = null;
            ComServerList.Clear();
            ComInterfaceList.Clear();
        }
        public PackageExtension     DeepClone           ()
        {
            // Starts from the base Clone result, then sets Category and appends a deep copy of
            // each server and interface to the clone's lists.
            PackageExtension    clone   = (PackageExtension)this.Clone();
            if (_Category != null) clone.Category = (string)_Category.Clone();
            foreach (var item in ComServerList)
            {
                clone.ComServerList.Add(item.DeepClone());
            }
            foreach (var item in ComInterfaceList)
            {
                clone.ComInterfaceList.Add(item.DeepClone());
            }
            return clone;
        }
        public XmlNode              CreateNode          (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Resolves the prefix for the com4 URI, registering "com4" when the URI is absent. If
            // the lookup still returns null, the declared prefix and URI are used directly.
            NameSpace   NS_com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS_com4 == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS_com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode     node;
            if (NS_com4 != null)
            {
                node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS_com4.Key, Node_Name, NS_com4.Value);
            }
            else
            {
                node = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }

            // Ensures the com, uap10, uap11 and desktop7 URIs are present in the shared
            // definitions, adding each under its usual prefix only when it is missing.
            if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("com", global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
                NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
            }
            if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("uap10", global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
                NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
            }
            if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap11.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("uap11", global::RepackageMsix.IPackage.Uap11.DeclareNameSpace.uri);
                NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap11.DeclareNameSpace.uri);
            }
            if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop7.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", global::RepackageMsix.IPackage.Desktop7.DeclareNameSpace.uri);
                NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Desktop7.DeclareNameSpace.uri);
            }

            if (Category != null)
            {
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("Category");
                attribute.Value = Category;
                node.Attributes.Append(attribute);
            }
            // AddToCreatedNode runs after Category is written and before any child element is
            // appended.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, NS_com4, node);
            if (ComServerList != null)
            {
                foreach (var item in ComServerList)
                {
                    // Each child builds its own element. Servers are appended before interfaces,
                    // whatever their order in the input.
                    XmlNode     subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(subnode);
                }
            }
            if (ComInterfaceList != null)
            {
                foreach (var item in ComInterfaceList)
                {
                    XmlNode     subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(subnode);
                }
            }
            return node;
        }
        public bool                 IsTypelibDefined    (string typelib)
        {
            if (typelib != null)
            {
                string      clsidStr    = typelib;
                // A value starting with a brace loses its first and last characters before the
                // children compare it; for example, "{1234}" becomes "1234".
                if (typelib.StartsWith("{"))
                {
                    clsidStr = typelib.Substring(1, typelib.Length - 2);
                }
                // Only the list matching Category is searched; any other category returns false.
                if (Category.Equals("windows.comInterface"))
                {
                    foreach (var comInterface in ComInterfaceList)
                    {
                        if (comInterface.IsTypelibDefined(clsidStr))
                        {
                            return true;
                        }
                    }
                }
                else if (Category.Equals("windows.comServer"))
                {
                    foreach (var comServer in ComServerList)
                    {
                        if (comServer.IsTypelibDefined(clsidStr))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public ProxyStub            FindProxyStubByIid  (string Iid)
        {
            foreach (var comInterface in ComInterfaceList)
            {
                foreach (var proxyStub in comInterface.ProxyStubList)
                {
                    // Matches case-insensitively and returns the first hit, walking interfaces and
                    // then their stubs in list order; returns null when nothing matches.
                    if (proxyStub.Id.Equals(Iid, StringComparison.OrdinalIgnoreCase))
                    {
                        return proxyStub;
                    }
                }
            }
            return null;
        }
        public override void        ReadInXmlNodeData    (XmlNode node)
        {
            // Base attributes are parsed first; this loop then picks out only Category and ignores
            // every other attribute.
            base.ReadInXmlNodeData(node);
            foreach (XmlAttribute NodeAttribute in node.Attributes)
            {
                try
                {
                    string  nodeAttributeName   = GeneralTypes.Statics.Trim_NS(NodeAttribute.Name);
                    switch (nodeAttributeName)
                    {
                        case "Category":
                            Category = NodeAttribute.Value;
                            // A rejected category leaves a different stored value, so the entry is
                            // marked bad; unlike the other failures, this case is not logged.
                            if (NodeAttribute.Value.Equals(Category) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        default:
                            // NOTHING
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode SubNode in node.ChildNodes)
            {
                try
                {
                    string  NodeName    = GeneralTypes.Statics.Trim_NS(SubNode.Name);
                    switch (NodeName)
                    {
                        case "ComServer":
                            // Splitting on ':' gives one part for an unprefixed name and two for a
                            // prefixed one. For example, "ComServer" passes because it is not two
                            // parts, while "x:ComServer" passes only if "x" lowercased equals the
                            // declared com4 prefix.
                            string[]    nameList    = SubNode.Name.Split(new char[] { ':' });
                            if ((nameList.Count() != 2) || (nameList[0].ToLower().Equals(DeclareNameSpace.prefix)))
                            {
                                ComServer   comServer   = new ComServer(SubNode);
                                // A bad child is logged with its inner XML and not added, while a
                                // good one is kept.
                                if (comServer.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, SubNode.Name, SubNode.InnerXml);
                                }
                                else
                                {
                                    ComServerList.Add(comServer);
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, SubNode.Name);
                            }
                            break;
                        case "ComInterface":
                            // nameList is the variable declared in the ComServer case, which the
                            // switch scope makes visible here.
                            nameList    = SubNode.Name.Split(new char[] { ':' });
                            if ((nameList.Count() != 2) || (nameList[0].ToLower().Equals(DeclareNameSpace.prefix)))
                            {
                                ComInterface   comInterface   = new ComInterface(SubNode);
                                if (comInterface.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, SubNode.Name, SubNode.InnerXml);
                                }
                                else
                                {
                                    ComInterfaceList.Add(comInterface);
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, SubNode.Name);
                            }
                            break;
                        // Other child elements, comments included, are silently ignored here.
                        default:
                            // NOTHING.
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool                VerifyRequirements  ()
        {
            // Category is the only requirement checked here.
            if (Category == null)
            {
                return false;
            }
            return true;
        }
    }
}
