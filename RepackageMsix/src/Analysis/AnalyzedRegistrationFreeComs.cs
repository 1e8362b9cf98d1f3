/*
 * Parses side-by-side assembly manifests into Component_Manifest and Application_Manifest objects.
 * ReadExternalManifest opens the ingredient's source file itself, while AddReadInternalManifest
 * uses a stream the caller supplies; both hand it to Read. Read walks the direct children of the
 * root assembly element and fills a component and an application object at once. Each object is
 * kept on the ingredient and in its list only if it gained content of its kind. The lists grow
 * with every call and are never cleared here.
 */
using RepackageMsix.Analysis.RegistrationFreeCom;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// The side-by-side manifests found in the package, external (.manifest files) or embedded.
    /// A manifest whose files declare COM classes, or that declares proxy/stub interfaces, is a
    /// component manifest; one with dependent assemblies is an application manifest. Each is
    /// also kept on its ingredient.
    /// </summary>
    public class AnalyzedRegistrationFreeComs
    {
        public List<Application_Manifest> ApplicationManifests { get; set; } = new List<Application_Manifest>();
        public List<Component_Manifest> ComponentManifests { get; set; } = new List<Component_Manifest>();

        public void ReadExternalManifest(Ingredient ingredient)
        {
            // The using block closes the file after Read, also when Read throws; parse errors pass
            // on to the caller.
            using (Stream stream = File.OpenRead(ingredient.SourceName))
            {
                Read(stream, ingredient, false);
            }
        }

        public void AddReadInternalManifest(Stream stream, Ingredient ingredient)
        {
            // The caller owns the stream; it is read but not closed here.
            Read(stream, ingredient, true);
        }

        private void Read(Stream stream, Ingredient ingredient, bool isInternal)
        {
            XmlDocument doc = new XmlDocument();
            // Loads the whole stream. Malformed XML throws before anything is added, because both
            // lists are only extended at the end of Read.
            doc.Load(stream);
            XmlElement assembly = doc.DocumentElement;
            // Only the root's local name is checked, not its namespace. Any other root is skipped
            // without error.
            if (assembly == null || assembly.LocalName != "assembly") return;

            // Both objects are built up front and filled in the same pass; most are dropped again
            // at the end.
            Component_Manifest component = new Component_Manifest { Internal = isInternal, PackageRelativeFilename = ingredient.PackageName };
            Application_Manifest application = new Application_Manifest { Internal = isInternal, PackageRelativeFilename = ingredient.PackageName };
            foreach (XmlNode node in assembly.ChildNodes)
            {
                // Skips text, whitespace and comment nodes.
                if (!(node is XmlElement e)) continue;
                switch (e.LocalName)
                {
                    case "assemblyIdentity":
                        // A later assemblyIdentity replaces an earlier one. The same identity
                        // object is shared by both manifests.
                        component.AssemblyIdentity = application.AssemblyIdentity = Identity(e);
                        break;
                    case "dependency":
                        // GetElementsByTagName searches all descendants in the dependency's
                        // namespace, not just children. So an assemblyIdentity nested under
                        // dependentAssembly is found.
                        foreach (XmlNode id in e.GetElementsByTagName("assemblyIdentity", e.NamespaceURI))
                            application.DependentAssemblies.Add(Identity((XmlElement)id));
                        break;
                    case "file":
                        // Attr gives null for an absent attribute, so a file without a size keeps
                        // Size null, not "".
                        AssemblyFile file = new AssemblyFile { Name = Attr(e, "name"), Hash = Attr(e, "hash"), Hashalg = Attr(e, "hashalg"), Size = Attr(e, "size") };
                        // Only direct children of the file element are read.
                        foreach (XmlNode c in e.ChildNodes)
                        {
                            if (!(c is XmlElement ce)) continue;
                            if (ce.LocalName == "comClass")
                                file.comclassList.Add(new AssemblyFileComClass { clsid = Attr(ce, "clsid"), description = Attr(ce, "description"), name = Attr(ce, "name"), progid = Attr(ce, "progid"), threadingmodel = Attr(ce, "threadingModel"), tlbid = Attr(ce, "tlbid") });
                            else if (ce.LocalName == "typelib")
                                file.typelibList.Add(new AssemblyFileTypelib { tlbid = Attr(ce, "tlbid"), version = Attr(ce, "version"), helpdir = Attr(ce, "helpdir"), resourceid = Attr(ce, "resourceid"), flags = Attr(ce, "flags") });
                            else if (ce.LocalName == "windowClass")
                                file.windowclassList.Add(new AssemblyFileWindowClass { Versioned = Attr(ce, "versioned"), Content = ce.InnerText });
                        }
                        component.AssemblyFileList.Add(file);
                        break;
                    // Proxy/stub declarations are read as children of assembly, not of file.
                    case "comInterfaceProxyStub":
                        component.cominterfaceproxystubclassList.Add(new AssemblyFileComInterfaceProxyStubClass { Iid = Attr(e, "iid"), Name = Attr(e, "name"), Tlbid = Attr(e, "tlbid"), NumMethods = Attr(e, "numMethods"), ProxyStubClsid32 = Attr(e, "proxyStubClsid32"), BaseInterface = Attr(e, "baseInterface"), ThreadingModel = Attr(e, "threadingModel") });
                        break;
                    case "comInterfaceExternalProxyStub":
                        component.cominterfaceexternalproxystubclassList.Add(new AssemblyFileComInterfaceExternalProxyStubClass { Iid = Attr(e, "iid"), Name = Attr(e, "name"), Tlbid = Attr(e, "tlbid"), NumMethods = Attr(e, "numMethods"), ProxyStubClsid32 = Attr(e, "proxyStubClsid32"), BaseInterface = Attr(e, "baseInterface") });
                        break;
                }
            }

            // Typelibs count as COM content as well, but window classes do not. A manifest whose
            // only file declares just a windowClass is not kept as a component.
            bool hasCom = component.cominterfaceproxystubclassList.Count > 0 || component.cominterfaceexternalproxystubclassList.Count > 0 ||
                component.AssemblyFileList.Exists(f => f.comclassList.Count > 0 || f.typelibList.Count > 0);
            if (hasCom)
            {
                ingredient.component_Manifest = component;
                ComponentManifests.Add(component);
            }
            // A manifest can be kept as both kinds, or as neither. In the latter case the
            // ingredient's manifest fields are left as they were.
            if (application.DependentAssemblies.Count > 0)
            {
                ingredient.application_Manifest = application;
                ApplicationManifests.Add(application);
            }
        }

        private static AssemblyIdentity Identity(XmlElement e)
        {
            return new AssemblyIdentity { Type = Attr(e, "type"), Name = Attr(e, "name"), Version = Attr(e, "version") };
        }

        private static string Attr(XmlElement e, string name)
        {
            // HasAttribute is needed because GetAttribute alone returns an empty string for an
            // absent attribute, which would hide the difference from an empty value.
            return e.HasAttribute(name) ? e.GetAttribute(name) : null;
        }
    }
}
