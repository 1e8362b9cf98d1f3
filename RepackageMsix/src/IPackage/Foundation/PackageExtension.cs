using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    /// <summary>
    /// An unprefixed package-level Extension (windows.activatableClass.inProcessServer,
    /// windows.activatableClass.outOfProcessServer, windows.activatableClass.proxyStub,
    /// windows.certificates, ...), kept as read.
    /// </summary>
    public class PackageExtension : ManifestElement
    {
        public PackageExtension(XmlNode node) : base(node, "", Statics.StaticClass.XmlFoundationUrl, "Extension")
        {
            if (node != null && Category == null)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        public string Category { get => Get("Category"); set => Set("Category", value); }

        /// <summary>The InProcessServer child with its ActivatableClass entries, or null.</summary>
        public ActivatableClassServer inProcessServer => Server("InProcessServer");
        public ActivatableClassServer outOfProcessServer => Server("OutOfProcessServer");

        private ActivatableClassServer Server(string name)
        {
            foreach (XmlNode child in Element.ChildNodes)
            {
                if (child.LocalName == name)
                {
                    ActivatableClassServer server = new ActivatableClassServer();
                    foreach (XmlNode c in child.ChildNodes)
                    {
                        if (c.LocalName == "ActivatableClass")
                            server.ActivatableClassList.Add(new ActivatableClassServer.ActivatableClass { ActivatableClassId = ((XmlElement)c).GetAttribute("ActivatableClassId") });
                    }
                    return server;
                }
            }
            return null;
        }

        public PackageExtension DeepClone() => CloneInto(new PackageExtension(null));

        public class ActivatableClassServer
        {
            public List<ActivatableClass> ActivatableClassList { get; set; } = new List<ActivatableClass>();

            public class ActivatableClass
            {
                public string ActivatableClassId { get; set; }
            }
        }
    }
}
