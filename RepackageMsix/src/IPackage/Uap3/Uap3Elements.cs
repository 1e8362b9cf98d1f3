/*
 * Declares the uap3 namespace and models five uap3 manifest elements on ManifestElement, each
 * keeping its node as read. Capability and Protocol add checked attribute accessors, and each
 * DeepClone copies the kept element into an instance built from a null node.
 */
using System.Xml;

namespace RepackageMsix.IPackage.Uap3
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/3";
        /// <summary>
        /// Computed once when the type is initialized, so it depends on uri being declared above it
        /// and does not follow later changes to the mutable uri field.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "uap3";
    }

    /// <summary>The uap3:Capability element, kept as read.</summary>
    public class Capability : ManifestElement
    {
        public Capability(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Capability") { }
        /// <summary>
        /// A set value must be non-empty; a value that fails the check is ignored, and null removes
        /// the attribute.
        /// </summary>
        public string Name { get => Get("Name"); set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) Set("Name", value); } }

        public Capability DeepClone() => CloneInto(new Capability(null));
    }

    /// <summary>The uap3:MainPackageDependency element, kept as read.</summary>
    public class MainPackageDependency : ManifestElement
    {
        public MainPackageDependency(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "MainPackageDependency") { }

        public MainPackageDependency DeepClone() => CloneInto(new MainPackageDependency(null));
    }

    /// <summary>The uap3:Properties element, kept as read.</summary>
    public class Properties : ManifestElement
    {
        public Properties(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Properties") { }
        public Properties DeepClone() => CloneInto(new Properties(null));
    }

    /// <summary>The uap3:Protocol element, kept as read.</summary>
    public class Protocol : ManifestElement
    {
        public Protocol(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Protocol") { }
        public string Name { get => Get("Name"); set { if (value == null || GeneralTypes.Statics.Validate_Protocol_2010_v2_String(value)) Set("Name", value); } }
        public string Parameters { get => Get("Parameters"); set { if (value == null || GeneralTypes.Statics.Validate_Parameters_String(value)) Set("Parameters", value); } }
        public string DesiredView { get => Get("DesiredView"); set { if (value == null || GeneralTypes.Statics.Validate_DesiredView_String(value)) Set("DesiredView", value); } }
        public string ReturnResults { get => Get("ReturnResults"); set { if (value == null || GeneralTypes.Statics.Validate_ProtocolReturnResults_String(value)) Set("ReturnResults", value); } }
        /// <summary>
        /// Unlike the attributes, these children are created in the uap namespace, not uap3; reads
        /// match any child with that local name.
        /// </summary>
        public string Uap_DisplayName { get => GetChild("DisplayName"); set => SetChild(Uap.DeclareNameSpace.prefix, Uap.DeclareNameSpace.uri, "DisplayName", value); }
        public string Uap_Logo { get => GetChild("Logo"); set => SetChild(Uap.DeclareNameSpace.prefix, Uap.DeclareNameSpace.uri, "Logo", value); }

        /// <summary>
        /// Copies the element deeply; this instance's IsBadEntry and comments are not carried over.
        /// </summary>
        public Protocol DeepClone() => CloneInto(new Protocol(null));
    }

    /// <summary>The uap3:Host element, kept as read.</summary>
    public class Host : ManifestElement
    {
        public Host(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Host") { }
        public Host DeepClone() => CloneInto(new Host(null));
    }
}
