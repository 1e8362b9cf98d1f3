/*
 * Three desktop10 manifest elements tied to their namespace through ManifestElement, each cloning
 * through CloneInto. Two of them add a VerifyRequirements check on their content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop10
{
    /// <summary>The desktop10:CustomEventLog element, kept as read.</summary>
    public class CustomEventLog : ManifestElement
    {
        public CustomEventLog(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "CustomEventLog") { }
        public CustomEventLog DeepClone() => CloneInto(new CustomEventLog(null));
    }

    /// <summary>The desktop10:SupportedProtocol element, kept as read.</summary>
    public class SupportedProtocol : ManifestElement
    {
        public SupportedProtocol(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "SupportedProtocol") { }
        public SupportedProtocol DeepClone() => CloneInto(new SupportedProtocol(null));
        /// <summary>
        /// Only checks that Get returns non-null for Name; the value itself is not checked.
        /// </summary>
        public bool VerifyRequirements() => Get("Name") != null;
    }

    /// <summary>The desktop10:TypesSupported element, kept as read.</summary>
    public class TypesSupported : ManifestElement
    {
        public TypesSupported(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "TypesSupported") { }
        public TypesSupported DeepClone() => CloneInto(new TypesSupported(null));
        /// <summary>At most five entries, none repeated.</summary>
        public bool VerifyRequirements()
        {
            // Each child element gives its inner text joined to its Value attribute, which is
            // empty when absent. So <X>a</X> and <X Value="a"/> both give "a" and count as a
            // repeat.
            List<string> values = Element.ChildNodes.OfType<XmlElement>().Select(e => e.InnerText + e.GetAttribute("Value")).ToList();
            return values.Count <= 5 && values.Distinct().Count() == values.Count;
        }
    }
}
