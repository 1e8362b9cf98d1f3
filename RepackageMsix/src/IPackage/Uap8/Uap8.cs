/*
 * Declares the uap8 namespace constants and two ManifestElement wrappers, ExecutionAlias and
 * Extension, which keep their uap8 elements as read and deep-copy through CloneInto.
 */
using System.Xml;

namespace RepackageMsix.IPackage.Uap8
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/8";
        /// <summary>
        /// Upper-case copy of uri, fixed when the class is first initialised.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "uap8";
    }

    /// <summary>The uap8:ExecutionAlias element, kept as read.</summary>
    public class ExecutionAlias : ManifestElement
    {
        public ExecutionAlias(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "ExecutionAlias") { }
        public ExecutionAlias DeepClone() => CloneInto(new ExecutionAlias(null));
    }

    /// <summary>The uap8:Extension element, kept as read.</summary>
    public class PackageExtension : ManifestElement
    {
        public PackageExtension(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Extension") { }
        public PackageExtension DeepClone() => CloneInto(new PackageExtension(null));
    }
}
