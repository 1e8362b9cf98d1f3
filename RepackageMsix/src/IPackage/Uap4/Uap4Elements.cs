/*
 * Models five uap4 manifest elements on ManifestElement, each kept as read under the namespace
 * given by DeclareNameSpace. Only MainPackageDependency adds a typed accessor, and each DeepClone
 * copies the kept element into an empty instance.
 */
using System.Xml;

namespace RepackageMsix.IPackage.Uap4
{
    /// <summary>The uap4:MainPackageDependency element, kept as read.</summary>
    public class MainPackageDependency : ManifestElement
    {
        public MainPackageDependency(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "MainPackageDependency") { }
        /// <summary>
        /// A set value must pass the package-name check or it is dropped silently and the old Name
        /// stays; null removes the attribute.
        /// </summary>
        public string Name { get => Get("Name"); set { if (value == null || GeneralTypes.Statics.Validate_PackageName_String(value)) Set("Name", value); } }

        public MainPackageDependency DeepClone() => CloneInto(new MainPackageDependency(null));
    }

    /// <summary>The uap4:ContactPanel element, kept as read.</summary>
    public class ContactPanel : ManifestElement
    {
        /// <summary>
        /// This element has no accessors; its attributes and children can be reached only through
        /// the kept element, and CreateNode writes them back unchanged.
        /// </summary>
        public ContactPanel(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "ContactPanel") { }
        public ContactPanel DeepClone() => CloneInto(new ContactPanel(null));
    }

    /// <summary>The uap4:LoopbackAccessRules element, kept as read.</summary>
    public class LoopbackAccessRules : ManifestElement
    {
        public LoopbackAccessRules(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "LoopbackAccessRules") { }
        public LoopbackAccessRules DeepClone() => CloneInto(new LoopbackAccessRules(null));
    }

    /// <summary>The uap4:DevicePortalProvider element, kept as read.</summary>
    public class DevicePortalProvider : ManifestElement
    {
        public DevicePortalProvider(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "DevicePortalProvider") { }
        public DevicePortalProvider DeepClone() => CloneInto(new DevicePortalProvider(null));
    }

    /// <summary>The uap4:MediaCodecsInputs element, kept as read.</summary>
    public class MediaCodecsInputs : ManifestElement
    {
        public MediaCodecsInputs(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "MediaCodecsInputs") { }
        public MediaCodecsInputs DeepClone() => CloneInto(new MediaCodecsInputs(null));
    }
}
