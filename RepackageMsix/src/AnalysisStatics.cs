/*
 * Looks up COM class ids and interface ids in two sources: a virtual registry tree held in a
 * VRegClass, and a parsed AppX manifest held in an AppXManifest. The registry lookup puts the
 * class id in braces and probes four fixed CLSID roots in a set order, returning the first key it
 * finds. The manifest lookups walk either application-level or package-level extensions, in either
 * the Com or the Com4 model. They compare proxy stub and interface ids ignoring case and pass
 * server entries to the server object's own HasClsidDefinition. Each search stops at its first hit
 * and returns a flag, or the matching proxy stub, interface, interface group, extension or
 * application; with no match it returns false or null. No state is kept between calls, so the
 * functions can run in any order against the same manifest.
 */
using System;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Com;
using Com4 = RepackageMsix.IPackage.Com4;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using PackageExtension = RepackageMsix.IPackage.Com.PackageExtension;

namespace RepackageMsix
{
    /// <summary>
    /// Apart from the proxy stub guid helper, each method here is a read-only, depth-first walk in
    /// list order. When an id is declared more than once, the earliest application, then the
    /// earliest extension, then the earliest entry wins. Only the top-level collection and, for
    /// applications, each app's Extensions are null-checked. The manifest object, its
    /// IManifestPackage and every inner list that is reached must be non-null, or the walk throws.
    /// </summary>
    public static class AnalysisStatics
    {
        //------
        // AnalyzedComInterface Proxy Stub Guid If Not Universal
        //------
        public static string GetProxyStubReferenceClsidGuidIfNotUniversal(AnalyzedComInterface analCI)
        {
            // Only an interface that is not flagged IsProxy4Universal yields a value: its
            // ProxyStubClsid32, passed through StaticClass.Guid_RemoveBracketsLowerCase. Flagged
            // interfaces return null, so a null result marks the flagged case and also means there
            // is no proxy stub class id to search for.
            if (!analCI.IsProxy4Universal)
            {
                return StaticClass.Guid_RemoveBracketsLowerCase(analCI.ProxyStubClsid32);
            }
            return null;
        }

        //------
        // Relevant VRegistry Keys
        //------
        public static VRegKey GetKeyIfClsidDefinedInRegistry(VRegClass vRegistry, string clsid)
        {
            // A null or empty clsid returns null at once. A null vRegistry also returns null
            // below, so neither case throws.
            if (clsid != null && clsid.Length > 0)
            {
                // ensure curly brackets
                string clsidBracketed = clsid;
                // Only the first character is tested: "abc" becomes "{abc}", while "{abc}" passes
                // through unchanged. Letter case is left alone, so whether "{ABC}" finds a key
                // stored as "{abc}" is decided by FindSubkey.
                if (!clsid.StartsWith("{"))
                {
                    clsidBracketed = "{" + clsid + "}";
                }
                if (vRegistry != null)
                {
                    if (vRegistry != null)
                    {
                        // All four CLSID roots are fetched before any subkey is probed. Any root
                        // that comes back null is skipped by the checks that follow, so a tree
                        // with only machine keys still works.
                        VRegKey rootkeyMachine = vRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\CLSID");
                        VRegKey rootkeyMachine32 = vRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\WOW6432Node\\CLSID");
                        // The user roots are requested under the literal segment
                        // [{AppVCurrentUserSID}], not under a concrete SID. They are found only if
                        // the virtual registry stores the user hive under that exact token name.
                        VRegKey rootkeyUser = vRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\CLSID");
                        VRegKey rootkeyUser32 = vRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\WOW6432Node\\CLSID");

                        // Probe order is machine, machine WOW6432Node, user, user WOW6432Node. The
                        // first root holding the class key wins, so a class present in both the
                        // machine and user hives returns the machine key, and the 32-bit view is
                        // consulted only when the native view lacks the class.
                        if (rootkeyMachine != null)
                        {
                            VRegKey key = rootkeyMachine.FindSubkey(clsidBracketed);
                            if (key != null)
                            {
                                return key;
                            }
                        }
                        if (rootkeyMachine32 != null)
                        {
                            VRegKey key = rootkeyMachine32.FindSubkey(clsidBracketed);
                            if (key != null)
                            {
                                return key;
                            }
                        }
                        if (rootkeyUser != null)
                        {
                            VRegKey key = rootkeyUser.FindSubkey(clsidBracketed);
                            if (key != null)
                            {
                                return key;
                            }
                        }
                        if (rootkeyUser32 != null)
                        {
                            VRegKey key = rootkeyUser32.FindSubkey(clsidBracketed);
                            if (key != null)
                            {
                                return key;
                            }
                        }
                    }
                }
            }
            // Reached for a null or empty clsid, a null registry, missing roots, or a class absent
            // from all four roots; callers cannot tell these cases apart.
            return null;
        }
        public static bool IsClsidDefinedInRegistry(VRegClass vRegistry, string clsid)
        {
            // True exactly when GetKeyIfClsidDefinedInRegistry finds a key, so this keeps its
            // bracketing, root order and null handling. For example, a null registry or an empty
            // clsid gives false instead of throwing.
            VRegKey key = GetKeyIfClsidDefinedInRegistry(vRegistry, clsid);
            return key != null ? true : false;
        }

        //------
        // Relevant Manifest Keys
        //------
        public static bool IsClsidDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Searches every application's Com-model extensions. A windows.comInterface entry
            // matches when one of its proxy stubs has BaseClass.Id equal to the clsid ignoring
            // case, and a windows.comServer entry matches when HasClsidDefinition says so. Unlike
            // the registry lookup, no braces are added here, so the clsid must already be in the
            // manifest's form: "abc" matches "ABC" but not "{abc}".
            if (clsid != null && clsid.Length > 0)
            {
                // A manifest without an applications section returns false. Each app's Extensions
                // is checked before use, but ApplicationsList and the extension lists themselves
                // are iterated directly.
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            // Only the Com-model list is read here; entries parsed into the Com4
                            // list are found only by the Com4 variant, so a caller wanting either
                            // schema has to ask both.
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                // string.Equals is ordinal and case-sensitive, so only the exact
                                // spellings "windows.comInterface" and "windows.comServer" are
                                // examined; any other category is passed over.
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            // In the Com model the proxy stub's id lives on
                                            // BaseClass, so every proxy stub reached needs a
                                            // non-null BaseClass and Id for this comparison to
                                            // run.
                                            if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                                else if (extn.Category.Equals("windows.comServer"))
                                {
                                    foreach (ComServer comServer in extn.ComServerList)
                                    {
                                        // What counts as a server-side match, including any case
                                        // or brace handling, is decided inside HasClsidDefinition,
                                        // not by this loop.
                                        bool result = comServer.HasClsidDefinition(clsid);
                                        if (result)
                                        {
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // False covers a null or empty clsid, a missing applications section, and a clsid that
            // appears nowhere in the Com lists alike.
            return false;
        }
        public static bool IsClsidDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Same application-level search as the Com version, but over
            // Com4_ApplicationExtensionList. Here the proxy stub carries Id directly rather than
            // through BaseClass, and the same exact category spellings decide which branch runs.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            // Ignoring case, "ABC" and "abc" match here, but
                                            // braces must agree on both sides, since neither side
                                            // is normalised.
                                            if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                                else if (extn.Category.Equals("windows.comServer"))
                                {
                                    foreach (Com4.ComServer comServer in extn.ComServerList)
                                    {
                                        // Server matching is again delegated, this time to the
                                        // Com4 server type's HasClsidDefinition, so the two
                                        // schemas may differ in how a server id is compared.
                                        bool result = comServer.HasClsidDefinition(clsid);
                                        if (result)
                                        {
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // False for bad input, no applications, or no match in any Com4 application extension.
            return false;
        }

        //------
        public static bool IsClsidDefinedInManifestPackageCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Searches package-level Com extensions from man_PackageExtensions.ExtensionList_Com
            // instead of applications. Only windows.comInterface entries are examined; there is no
            // windows.comServer branch. A class declared only by a package-level server in this
            // list therefore returns false, whereas the package-level Com4 variant does check
            // servers.
            if (clsid != null && clsid.Length > 0)
            {
                // Only man_PackageExtensions is null-checked; when present, its ExtensionList_Com
                // is iterated directly and must be non-null.
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            // Package-level Com extensions expose their interface groups as
                            // ComInterfaces, whereas the application-level ones use
                            // ComInterfaceList.
                            foreach (ComInterface comInterface in extn.ComInterfaces)
                            {
                                foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    // The same BaseClass.Id comparison as at application level, so
                                    // "abc" matches "ABC" and the first matching proxy stub in
                                    // list order ends the search.
                                    if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        public static bool IsClsidDefinedInManifestPackageCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Package-level search over ExtensionList_Com4. It checks interface proxy stubs by Id
            // ignoring case and also server entries through HasClsidDefinition, returning true at
            // the first hit in list order.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (Com4.PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            // In the Com4 package model the interface groups are reached through
                            // ComInterfaceList, matching the application-level Com4 shape.
                            foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                            {
                                foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else if (extn.Category.Equals("windows.comServer"))
                        {
                            foreach (Com4.ComServer comServer in extn.ComServerList)
                            {
                                // Unlike the package-level Com variant, server entries count here,
                                // so the same manifest can give different answers from the two
                                // package-level checks for a server-only class.
                                bool result = comServer.HasClsidDefinition(clsid);
                                if (result)
                                {
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            // False when there is no package extensions section, the clsid is null or empty, or
            // nothing in the Com4 package list matches.
            return false;
        }

        //------
        // Get Appx Com Proxy Stub
        //------
        public static ProxyStub GetComProxyStubIfClsidDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Returns the first application-level Com proxy stub whose BaseClass.Id equals the
            // clsid ignoring case, or null. Server entries are not searched, so a clsid that
            // IsClsidDefinedInManifestApplicationCom finds through a server still yields null
            // here. A true from that check does not promise a non-null proxy stub.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                // Only interface extensions are entered; windows.comServer
                                // extensions are skipped without calling HasClsidDefinition.
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            // When several interfaces list the same proxy stub id,
                                            // the one in the earliest application and extension is
                                            // returned and later duplicates are never seen.
                                            if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The returned object is the manifest's own proxy
                                                // stub, not a copy, so any change a caller makes to
                                                // it changes the loaded manifest.
                                                return proxy;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null for bad input, no applications, or no matching proxy stub; server-only
            // declarations also end here.
            return null;
        }
        //------
        public static Com4.ProxyStub GetCom4ProxyStubIfClsidDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Com4 counterpart of the application-level proxy stub lookup. It compares each proxy
            // stub's Id directly, ignoring case, and looks only inside windows.comInterface
            // extensions of Com4_ApplicationExtensionList.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            // First match wins; for example, with proxy stubs "a"
                                            // then "A" in one group and clsid "a", the first one
                                            // is returned.
                                            if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                return proxy;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no Com4 application extension holds a proxy stub with this id.
            return null;
        }

        //------
        public static ProxyStub GetComProxyStubIfClsidDefinedInManifestPackageCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Package-level Com proxy stub lookup: it walks ExtensionList_Com, enters only
            // interface extensions and their ComInterfaces, and returns the first proxy stub whose
            // BaseClass.Id matches ignoring case.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (ComInterface comInterface in extn.ComInterfaces)
                            {
                                foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Returned by reference from the package extension list,
                                        // so edits by the caller land in the manifest.
                                        return proxy;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        public static Com4.ProxyStub GetCom4ProxyStubIfClsidDefinedInManifestPackageCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Package-level Com4 proxy stub lookup over ExtensionList_Com4. It searches interface
            // entries only, even though the package-level Com4 Is... check also matches server
            // entries, so a true there may still pair with null here.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (Com4.PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                            {
                                foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The earliest matching proxy stub in extension, group and
                                        // list order is returned.
                                        return proxy;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no Com4 package interface declares the proxy stub.
            return null;
        }


        //------
        // Get Appx Com Interface
        //------
        public static ComInterface GetComComInterfaceIfClsidDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Returns the ComInterface group whose proxy stub list holds the clsid, not the proxy
            // stub itself. This gives the caller that group's InterfaceList, the interfaces tied
            // to that proxy stub. Only application-level Com interface extensions are searched.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            // The comparison is the same case-insensitive
                                            // BaseClass.Id test used by the proxy stub lookup, so
                                            // for a given clsid this method and
                                            // GetComProxyStubIfClsidDefinedInManifestApplicationCom
                                            // succeed or fail together.
                                            if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Leaving from inside the inner loop returns the
                                                // group of the first matching proxy stub; later
                                                // groups with the same proxy stub id are ignored.
                                                return comInterface;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when the clsid is missing, empty or not found as an application-level Com proxy
            // stub.
            return null;
        }
        //------
        public static Com4.ComInterface GetCom4ComInterfaceIfClsidDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Com4 version of the group lookup at application level. It returns the
            // Com4.ComInterface whose ProxyStubList contains a proxy stub with a matching Id,
            // ignoring case.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The group is returned as found in the manifest, so
                                                // its InterfaceList and ProxyStubList are the live
                                                // lists.
                                                return comInterface;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no Com4 application interface group lists the clsid.
            return null;
        }

        //------
        public static ComInterface GetComComInterfaceIfClsidDefinedInManifestPackageCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Package-level Com group lookup: it walks ExtensionList_Com, enters only interface
            // extensions through ComInterfaces, and returns the first group whose proxy stubs
            // include the clsid.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (ComInterface comInterface in extn.ComInterfaces)
                            {
                                foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The first group in list order wins when the same proxy
                                        // stub id appears in more than one package extension.
                                        return comInterface;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null for bad input, no package extensions section, or no matching proxy stub.
            return null;
        }
        //------
        public static Com4.ComInterface GetCom4ComInterfaceIfClsidDefinedInManifestPackageCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Package-level Com4 group lookup: same walk over ExtensionList_Com4, comparing each
            // proxy stub's Id ignoring case and returning the enclosing Com4.ComInterface.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (Com4.PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                            {
                                foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Server entries are not consulted, so a server-only clsid
                                        // leads to null here.
                                        return comInterface;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no Com4 package interface group lists the clsid.
            return null;
        }

        //------
        // Get Appx Extension
        //------
        public static ApplicationExtension GetComExtensionIfClsidDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Returns the ApplicationExtension that holds the match, found either by an interface
            // proxy stub or by a server entry. The returned extension's Category tells which kind
            // matched: "windows.comInterface" means a proxy stub matched, "windows.comServer"
            // means a server did.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The whole extension is returned rather than the
                                                // matching group, so a caller that needs the exact
                                                // proxy stub must search again or use the proxy stub
                                                // lookup.
                                                return extn;
                                            }
                                        }
                                    }
                                }
                                else if (extn.Category.Equals("windows.comServer"))
                                {
                                    foreach (ComServer comServer in extn.ComServerList)
                                    {
                                        // Server entries are checked in order; the first one that
                                        // reports the clsid makes its extension the result.
                                        bool result = comServer.HasClsidDefinition(clsid);
                                        if (result)
                                        {
                                            return extn;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null under the same conditions as a false from
            // IsClsidDefinedInManifestApplicationCom, since the two walks test the same entries in
            // the same order.
            return null;
        }
        //------
        public static Com4.ApplicationExtension GetCom4ExtensionIfClsidDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Com4 application-level extension lookup, covering both interface proxy stubs
            // (compared by Id, ignoring case) and server entries (through HasClsidDefinition).
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // An extension holding several matching entries is
                                                // still returned once, at its first match.
                                                return extn;
                                            }
                                        }
                                    }
                                }
                                else if (extn.Category.Equals("windows.comServer"))
                                {
                                    foreach (Com4.ComServer comServer in extn.ComServerList)
                                    {
                                        bool result = comServer.HasClsidDefinition(clsid);
                                        if (result)
                                        {
                                            // A server match returns the same extension object
                                            // that the loop is visiting, so the result's Category
                                            // is "windows.comServer".
                                            return extn;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null under the same conditions as a false from
            // IsClsidDefinedInManifestApplicationCom4.
            return null;
        }
        //------
        public static PackageExtension GetComExtensionIfClsidDefinedInManifestPackageCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Package-level Com extension lookup. Like IsClsidDefinedInManifestPackageCom it
            // checks only interface extensions, so its null and non-null results line up with that
            // method's false and true.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (ComInterface comInterface in extn.ComInterfaces)
                            {
                                foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The returned package extension always has Category
                                        // "windows.comInterface", since that is the only branch
                                        // that can return.
                                        return extn;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no package-level Com interface lists the clsid as a proxy stub.
            return null;
        }
        //------
        public static Com4.PackageExtension GetCom4ExtensionIfClsidDefinedInManifestPackageCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Package-level Com4 extension lookup that checks both interface proxy stubs and
            // server entries, in the same order as IsClsidDefinedInManifestPackageCom4.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (Com4.PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                            {
                                foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                {
                                    if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Proxy stub match: the extension returned here has
                                        // Category "windows.comInterface".
                                        return extn;
                                    }
                                }
                            }
                        }
                        else if (extn.Category.Equals("windows.comServer"))
                        {
                            foreach (Com4.ComServer comServer in extn.ComServerList)
                            {
                                bool result = comServer.HasClsidDefinition(clsid);
                                if (result)
                                {
                                    // Server match: the extension returned here has Category
                                    // "windows.comServer".
                                    return extn;
                                }
                            }
                        }
                    }
                }
            }
            // Null under the same conditions as a false from IsClsidDefinedInManifestPackageCom4.
            return null;
        }

        //------
        // Get Appx Application
        //------
        public static Application GetApplicationIfClsidDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string clsid)
        {
            // Returns the application that owns the first match among its Com extensions, from
            // either an interface proxy stub or a server entry. Applications are walked in order,
            // so when two applications declare the same clsid, the one listed first in
            // ApplicationsList is returned.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            if (proxy.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Returning the app from deep inside the loops skips
                                                // its remaining extensions and all later
                                                // applications.
                                                return app;
                                            }
                                        }
                                    }
                                }
                                else if (extn.Category.Equals("windows.comServer"))
                                {
                                    foreach (ComServer comServer in extn.ComServerList)
                                    {
                                        bool result = comServer.HasClsidDefinition(clsid);
                                        if (result)
                                        {
                                            // A server-side match returns the owning application
                                            // just as a proxy stub match does, so the result
                                            // cannot show which kind matched.
                                            return app;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when the clsid is missing, empty, or declared by no application's Com
            // extensions.
            return null;
        }
        //------
        public static Application GetApplicationIfClsidDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string clsid)
        {
            // Com4 version of the owning-application lookup: it walks each app's
            // Com4_ApplicationExtensionList and matches proxy stubs by Id, ignoring case, or
            // server entries by HasClsidDefinition. There is no package-level counterpart.
            if (clsid != null && clsid.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.ProxyStub proxy in comInterface.ProxyStubList)
                                        {
                                            if (proxy.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The first application in list order whose Com4
                                                // extensions declare the clsid is returned.
                                                return app;
                                            }
                                        }
                                    }
                                }
                                else if (extn.Category.Equals("windows.comServer"))
                                {
                                    foreach (Com4.ComServer comServer in extn.ComServerList)
                                    {
                                        bool result = comServer.HasClsidDefinition(clsid);
                                        if (result)
                                        {
                                            return app;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null under the same conditions as a false from
            // IsClsidDefinedInManifestApplicationCom4.
            return null;
        }

        //------
        // Interface
        //------
        //------
        public static ComInterface GetComComInterfaceIfInterfaceIdDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Searches by interface id instead of class id. Each Interface entry under an
            // application-level Com windows.comInterface extension is compared with interfaceId
            // ignoring case, and the enclosing ComInterface group is returned. Server extensions
            // are never entered, because only the interface category is tested.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com.Interface iface in comInterface.InterfaceList)
                                        {
                                            // An Interface entry with a null Id is skipped rather
                                            // than compared, so incomplete entries do not stop the
                                            // walk.
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The group is returned, not the interface, so the
                                                // caller can reach the proxy stubs listed beside it
                                                // in ProxyStubList.
                                                return comInterface;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null for a null or empty interfaceId, no applications, or no interface with that id.
            return null;
        }
        //------
        public static Com4.ComInterface GetCom4ComInterfaceIfInterfaceIdDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Com4 application-level version of the group-by-interface-id lookup. It compares each
            // Com4.Interface Id with interfaceId ignoring case, skips null ids, and returns the
            // enclosing Com4.ComInterface.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.Interface iface in comInterface.InterfaceList)
                                        {
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The first group in application, extension and list
                                                // order that names the interface is returned.
                                                return comInterface;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no Com4 application interface group names the interface id.
            return null;
        }

        //------
        public static ComInterface GetComComInterfaceIfInterfaceIdDefinedInManifestPackageCom(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Package-level Com group-by-interface-id lookup over ExtensionList_Com, entering each
            // interface extension's ComInterfaces and their InterfaceList.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (ComInterface comInterface in extn.ComInterfaces)
                            {
                                foreach (global::RepackageMsix.IPackage.Com.Interface iface in comInterface.InterfaceList)
                                {
                                    if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Matching ignores case: "IID1" and "iid1" refer to the
                                        // same entry here, but braces must agree on both sides.
                                        return comInterface;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no package-level Com interface group names the interface id.
            return null;
        }
        //------
        public static Com4.ComInterface GetCom4ComInterfaceIfInterfaceIdDefinedInManifestPackageCom4(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Package-level Com4 group-by-interface-id lookup over ExtensionList_Com4, comparing
            // ids ignoring case and skipping null ids.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (Com4.PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                            {
                                foreach (Com4.Interface iface in comInterface.InterfaceList)
                                {
                                    if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The enclosing Com4.ComInterface is the manifest's own
                                        // object, so edits to it or its lists alter the manifest.
                                        return comInterface;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no package-level Com4 interface group names the interface id.
            return null;
        }

        //------
        // Interface
        //------
        public static Interface GetComInterfaceIfInterfaceIdDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Returns the Interface entry itself for an interface id, rather than its group or
            // extension. The search covers only application-level Com interface extensions, and
            // the first matching entry in list order wins.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com.Interface iface in comInterface.InterfaceList)
                                        {
                                            // Null ids are skipped, and the comparison ignores
                                            // case, so duplicate ids differing only in case
                                            // resolve to the earliest one.
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                return iface;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when the interface id is missing, empty or not declared at application level in
            // the Com model.
            return null;
        }
        //------
        public static Com4.Interface GetCom4InterfaceIfInterfaceIdDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Com4 application-level lookup of the Interface entry itself, using the same
            // case-insensitive, null-skipping comparison on Com4.Interface Id.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.Interface iface in comInterface.InterfaceList)
                                        {
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The first matching Com4.Interface is returned as
                                                // held in the manifest.
                                                return iface;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no Com4 application interface declares the id.
            return null;
        }

        //------
        public static Interface GetComInterfaceIfInterfaceIdDefinedInManifestPackageCom(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Package-level Com lookup of the Interface entry itself, walking ExtensionList_Com
            // and each interface extension's ComInterfaces.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (ComInterface comInterface in extn.ComInterfaces)
                            {
                                foreach (global::RepackageMsix.IPackage.Com.Interface iface in comInterface.InterfaceList)
                                {
                                    if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The earliest package-level Com interface with this id,
                                        // ignoring case, is returned.
                                        return iface;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no package-level Com interface declares the id.
            return null;
        }
        //------
        public static Com4.Interface GetCom4InterfaceIfInterfaceIdDefinedInManifestPackageCom4(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Package-level Com4 lookup of the Interface entry itself over ExtensionList_Com4.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (Com4.PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                            {
                                foreach (Com4.Interface iface in comInterface.InterfaceList)
                                {
                                    if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The first Com4.Interface whose non-null Id matches
                                        // ignoring case is returned.
                                        return iface;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no package-level Com4 interface declares the id.
            return null;
        }

        //------
        // Get Appx Extension
        //------
        public static ApplicationExtension GetComExtensionIfInterfaceIdDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Returns the application-level Com extension whose interface groups declare the
            // interface id. Only windows.comInterface extensions can match, so the result always
            // has that category.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com.Interface iface in comInterface.InterfaceList)
                                        {
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // An extension holding several groups that all list
                                                // the id is returned once, at its first matching
                                                // entry.
                                                return extn;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null for a null or empty interface id, no applications, or no matching interface.
            return null;
        }
        //------
        public static Com4.ApplicationExtension GetCom4ExtensionIfInterfaceIdDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Com4 application-level extension lookup by interface id; it follows the Com4 lists
            // and returns the Com4.ApplicationExtension holding the first case-insensitive match.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.Interface iface in comInterface.InterfaceList)
                                        {
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Later applications are not visited once an
                                                // extension has matched.
                                                return extn;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no Com4 application extension declares the interface.
            return null;
        }

        //------
        public static PackageExtension GetComExtensionIfInterfaceIdDefinedInManifestPackageCom(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Package-level Com extension lookup by interface id over ExtensionList_Com, returning
            // the first interface extension whose ComInterfaces list the id.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (ComInterface comInterface in extn.ComInterfaces)
                            {
                                foreach (global::RepackageMsix.IPackage.Com.Interface iface in comInterface.InterfaceList)
                                {
                                    if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The returned PackageExtension is the live manifest
                                        // object, not a copy.
                                        return extn;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no package-level Com interface extension declares the id.
            return null;
        }
        //------
        public static Com4.PackageExtension GetCom4ExtensionIfInterfaceIdDefinedInManifestPackageCom4(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Package-level Com4 extension lookup by interface id over ExtensionList_Com4,
            // returning the first extension that holds a matching Com4.Interface.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (Com4.PackageExtension extn in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (extn.Category.Equals("windows.comInterface"))
                        {
                            foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                            {
                                foreach (Com4.Interface iface in comInterface.InterfaceList)
                                {
                                    if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Matching ignores case and skips null ids, as in the
                                        // other interface-id searches.
                                        return extn;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no package-level Com4 interface extension declares the id.
            return null;
        }
        //------
        // Get Appx Application
        //------
        public static Application GetApplicationIfInterfaceIdDefinedInManifestApplicationCom(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Returns the application whose Com interface extensions declare the interface id.
            // Applications are tried in ApplicationsList order, so with two applications naming
            // the same interface the first one listed is returned.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension extn in app.Extensions.Com_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com.Interface iface in comInterface.InterfaceList)
                                        {
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Returning here ends the walk at the first matching
                                                // interface, without looking at the remaining
                                                // extensions of this app.
                                                return app;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when the interface id is missing, empty or not declared by any application's
            // Com interface extensions.
            return null;
        }
        //------
        public static Application GetApplicationIfInterfaceIdDefinedInManifestApplicationCom4(AppXManifest currentAppXManifest, string interfaceId)
        {
            // Com4 version of the owning-application lookup by interface id; it walks each app's
            // Com4_ApplicationExtensionList and compares Com4.Interface ids ignoring case.
            if (interfaceId != null && interfaceId.Length > 0)
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null)
                        {
                            foreach (Com4.ApplicationExtension extn in app.Extensions.Com4_ApplicationExtensionList)
                            {
                                if (extn.Category.Equals("windows.comInterface"))
                                {
                                    foreach (Com4.ComInterface comInterface in extn.ComInterfaceList)
                                    {
                                        foreach (Com4.Interface iface in comInterface.InterfaceList)
                                        {
                                            if (iface.Id != null && iface.Id.Equals(interfaceId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The first application whose Com4 interface
                                                // extensions name the id is returned; server
                                                // extensions play no part here.
                                                return app;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no application declares the interface id in its Com4 extensions.
            return null;
        }
    }
}
