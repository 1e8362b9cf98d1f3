/*
 * Models four uap10 manifest elements for reading and writing back.
 * InstalledLocationVirtualization parses its node into an UpdateActions object plus a list of
 * comments and builds fresh XML in CreateNode. The other three derive from ManifestElement and
 * keep the node itself, and Protocol adds checked accessors over its attributes and its
 * DisplayName and Logo children. Each DeepClone starts from an empty instance built from a null
 * node.
 */
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap10
{
    /// <summary>The uap10:InstalledLocationVirtualization element with its UpdateActions child.</summary>
    public class InstalledLocationVirtualization
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public UpdateActions UpdateActions { get; set; }

        /// <summary>
        /// A null node leaves an empty instance that is not flagged bad and has no UpdateActions,
        /// so CreateNode writes a bare element.
        /// </summary>
        public InstalledLocationVirtualization(XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                // Comments keep their order and are written after the UpdateActions child in
                // CreateNode.
                if (child.Name == global::RepackageMsix.Statics.StaticClass.xmlCommentString)
                {
                    XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                }
                else if (child.LocalName == "UpdateActions" && UpdateActions == null)
                {
                    // Only the first UpdateActions child is parsed; a second one falls to the else
                    // branch and marks the entry bad.
                    UpdateActions = new UpdateActions(child);
                    // The OR keeps a bad flag set by an earlier child from being cleared by a good
                    // UpdateActions.
                    IsBadEntry |= UpdateActions.IsBadEntry;
                }
                else
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                }
            }
            // The element must have no attributes and an UpdateActions child; for example, a node
            // whose only child is a comment is flagged and logged as missing requirements.
            if (node.Attributes.Count > 0 || UpdateActions == null)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        public InstalledLocationVirtualization DeepClone()
        {
            // Only UpdateActions is copied, because the null-node constructor sets nothing else;
            // the clone's comment list is empty and IsBadEntry is false.
            return new InstalledLocationVirtualization(null) { UpdateActions = UpdateActions?.DeepClone() };
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            if (NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            }
            // Looking the namespace up again after registering it gives the prefix actually bound
            // to the uap10 URI, which may be one registered earlier rather than
            // DeclareNameSpace.prefix.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "InstalledLocationVirtualization", ns.Value);
            if (UpdateActions != null)
            {
                node.AppendChild(UpdateActions.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            foreach (string comment in XmlCommentList)
            {
                node.AppendChild(WriteManifestDoc.CreateComment(comment));
            }
            return node;
        }
    }

    /// <summary>The uap10:MediaContentDecryptionModule element, kept as read.</summary>
    public class MediaContentDecryptionModule : ManifestElement
    {
        public MediaContentDecryptionModule(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "MediaContentDecryptionModule") { }
        /// <summary>
        /// CloneInto replaces the empty element with a deep copy of this one; IsBadEntry and the
        /// comment list are not carried over.
        /// </summary>
        public MediaContentDecryptionModule DeepClone() => CloneInto(new MediaContentDecryptionModule(null));
    }

    /// <summary>The uap10:Protocol element, kept as read.</summary>
    public class Protocol : ManifestElement
    {
        public Protocol(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Protocol") { }
        /// <summary>
        /// A non-null value that fails validation is ignored and the attribute keeps its old value;
        /// null removes the attribute.
        /// </summary>
        public string Name { get => Get("Name"); set { if (value == null || GeneralTypes.Statics.Validate_Protocol_2010_v2_String(value)) Set("Name", value); } }
        public string Parameters { get => Get("Parameters"); set { if (value == null || GeneralTypes.Statics.Validate_Parameters_String(value)) Set("Parameters", value); } }
        public string DesiredView { get => Get("DesiredView"); set { if (value == null || GeneralTypes.Statics.Validate_DesiredView_String(value)) Set("DesiredView", value); } }
        public string ReturnResults { get => Get("ReturnResults"); set { if (value == null || GeneralTypes.Statics.Validate_ProtocolReturnResults_String(value)) Set("ReturnResults", value); } }
        /// <summary>
        /// DisplayName and Logo are child elements matched by local name in any namespace; a
        /// missing child is created in the uap10 namespace, and null removes the first match.
        /// </summary>
        public string DisplayName { get => GetChild("DisplayName"); set => SetChild(DeclareNameSpace.prefix, DeclareNameSpace.uri, "DisplayName", value); }
        public string Logo { get => GetChild("Logo"); set => SetChild(DeclareNameSpace.prefix, DeclareNameSpace.uri, "Logo", value); }

        public Protocol DeepClone() => CloneInto(new Protocol(null));
    }

    /// <summary>The uap10:HostRuntimeDependency element, kept as read.</summary>
    public class HostRuntimeDependency : ManifestElement
    {
        public HostRuntimeDependency(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "HostRuntimeDependency") { }
        public HostRuntimeDependency DeepClone() => CloneInto(new HostRuntimeDependency(null));
    }
}
