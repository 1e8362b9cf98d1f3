/*
 * Reads one desktop10 application extension from a manifest XML node, keeps its Category and
 * IconHandler children, and writes it back out as a new element. The constructor clears the object
 * and then parses the node. The base class reads its own attributes first; this class then takes
 * Category and the IconHandler children. A final requirements check marks the entry bad if
 * Category is missing. CreateNode and DeepClone work on the parsed state, and the two CLSID
 * queries pass the question on to the icon handlers.
 */
using RepackageMsix.IPackage.Uap16;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop10
{
    public class ApplicationExtension : ExtensionBase
    {
        /// <summary>
        /// Holds only IconHandler children that parsed without error, in the order they appeared in
        /// the source node.
        /// </summary>
        public List<IconHandler> IconHandlerList { get; set; } = new List<IconHandler>();

        /// <summary>
        /// Backing field for Category; it only ever holds null or a value that the setter's
        /// validator accepted.
        /// </summary>
        private string? _Category;

        public ApplicationExtension(XmlNode node) : base()
        {
            // Clearing first resets both the base fields and the local fields, so a node that
            // lacks an attribute leaves that value null.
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
            IconHandlerList.Clear();
        }

        public ApplicationExtension DeepClone()
        {
            // Passing a null node makes the constructor skip parsing, which gives an empty
            // instance to fill field by field.
            ApplicationExtension ret = new(null);

            // The base fields are copied one by one from the base clone because that clone is an
            // ExtensionBase and not this derived type.
            ExtensionBase extensionBase = base.Clone();

            ret.IsBadEntry = extensionBase.IsBadEntry;
            ret.XmlCommentList = new List<string>(extensionBase.XmlCommentList);
            ret.Executable = extensionBase.Executable;
            ret.EntryPoint = extensionBase.EntryPoint;
            ret.RuntimeType = extensionBase.RuntimeType;
            ret.StartPage = extensionBase.StartPage;
            ret.ResourceGroup = extensionBase.ResourceGroup;
            ret.Uap10_TrustLevel = extensionBase.Uap10_TrustLevel;
            ret.Uap10_RuntimeBehavior = extensionBase.Uap10_RuntimeBehavior;
            ret.Uap10_HostId = extensionBase.Uap10_HostId;
            ret.Uap10_Parameters = extensionBase.Uap10_Parameters;
            ret.Uap11_Id = extensionBase.Uap11_Id;
            ret.Uap11_Subsystem = extensionBase.Uap11_Subsystem;
            ret.Uap11_SupportsMultipleInstances = extensionBase.Uap11_SupportsMultipleInstances;
            ret.Uap11_ResourceGroup = extensionBase.Uap11_ResourceGroup;
            ret.Uap11_CurrentDirectoryPath = extensionBase.Uap11_CurrentDirectoryPath;
            ret.Uap11_Parameters = extensionBase.Uap11_Parameters;
            ret.Desktop7_CompatMode = extensionBase.Desktop7_CompatMode;
            ret.Desktop7_Scope = extensionBase.Desktop7_Scope;

            // Category goes through its setter again, so the clone gets the value only if it still
            // passes validation.
            if (_Category != null) { ret.Category = (string)_Category.Clone(); }
            // Each handler is cloned, so editing the copy's handlers leaves this instance's
            // handlers unchanged.
            foreach (IconHandler item in IconHandlerList)
            { ret.IconHandlerList.Add(item.DeepClone()); }

            return ret;
        }

        /// <summary>
        /// Returns true as soon as any icon handler reports the CLSID, and false when the list is
        /// empty.
        /// </summary>
        public bool HasClsidReference(string Clsid)
        {
            foreach (IconHandler item in IconHandlerList)
            {
                if (item.HasClsidReference(Clsid)) { return true; }
            }
            return false;
        }

        public bool HasClsidDefinition(string Clsid)
        {
            foreach (IconHandler item in IconHandlerList)
            {
                if (item.HasClsidDefinition(Clsid)) { return true; }
            }
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            NameSpace? nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // If the namespace is not yet declared, it is registered under the fixed prefix
            // desktop10 and looked up again, so later elements reuse the same prefix.
            if (nameSpace == null) { NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri); nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode createNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace!.Key, Node_Name, nameSpace!.Value);

            // Category is written before the attributes that the base class adds, and only when it
            // is set.
            if (Category != null) { XmlAttribute XmlAttributeItem = WriteManifestDoc.CreateAttribute("Category"); XmlAttributeItem.Value = Category; createNode.Attributes!.Append(XmlAttributeItem); }

            base.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, nameSpace, createNode);

            if (IconHandlerList != null)
            {
                foreach (IconHandler item in IconHandlerList)
                {
                    XmlNode? node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    createNode.AppendChild(node);
                }
            }

            return createNode;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader runs first. This loop then acts only on Category and leaves every
            // other attribute name alone without flagging it.
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string uwpAttribute = GeneralTypes.Statics.Trim_NS(attribute.Name);
                    switch (uwpAttribute)
                    {
                        case "Category":
                            {
                                Category = attribute.Value;
                                // The setter silently drops a value that fails validation, so a
                                // mismatch here shows the value was rejected. For example, a
                                // rejected value leaves Category null, and the requirements check
                                // below logs it.
                                if (!attribute.Value.Equals(Category)) { IsBadEntry = true;  }
                                break;
                            }
                        default:
                            break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            // Children other than IconHandler, including comments, are skipped without marking the
            // entry bad.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    string uwpAttribute = GeneralTypes.Statics.Trim_NS(childNode.Name);
                    switch (uwpAttribute)
                    {
                        case "IconHandler":
                            {
                                IconHandler? item = new(childNode);
                                // A bad handler is logged and dropped, and the parent is marked
                                // bad, but parsing carries on with the remaining children.
                                if (item.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText); continue; }
                                IconHandlerList.Add(item);
                                break;
                            }
                        default:
                            continue;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// Category is the only required value here.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Category == null) { return false; }

            return true;
        }

        public string? Category
        {
            get
            {
                return _Category;
            }
            set
            {
                // An invalid value is ignored and the old value is kept, so callers must read
                // Category back to learn whether an assignment took effect.
                if ((value == null) || Statics.Validate_ExtensionCategory_Desktop10_String(value, true, false)) { _Category = value; }
            }
        }
    }
}
