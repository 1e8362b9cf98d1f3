/*
 * Two com5 manifest elements with no typed members: each passes its namespace prefix, URI and
 * element name to ManifestElement. DeepClone copies through CloneInto into a new instance built
 * from a null node.
 */
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    /// <summary>The com5:Aspect element, kept as read.</summary>
    public class Aspect : ManifestElement
    {
        public Aspect(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Aspect") { }
        public Aspect DeepClone() => CloneInto(new Aspect(null));
    }

    /// <summary>The com5:Conversion element, kept as read.</summary>
    public class Conversion : ManifestElement
    {
        public Conversion(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Conversion") { }
        public Conversion DeepClone() => CloneInto(new Conversion(null));
    }
}
