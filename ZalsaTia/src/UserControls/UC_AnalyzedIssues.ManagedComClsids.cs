/*
 * Adds AppX manifest entries for one managed in-process COM class that analysis found, and records
 * each addition in the fix report. The method first finds the application that hosts COM
 * extensions, or makes one. When the class is an in-process server not tied to an EXE and the
 * manifest has no managed server for its CLSID, it builds a Com4 comServer extension. That
 * extension holds the server, the class and its categories. When the type library is not yet
 * defined, it is also added under a package-level windows.comInterface extension. ProgIds are then
 * added, and flags gathered along the way decide which namespaces are added and whether the
 * package minimum OS version is raised.
 */
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Com4;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System.Xml;
using Application = RepackageMsix.IPackage.Foundation.Application;
using ApplicationExtension = RepackageMsix.IPackage.Com4.ApplicationExtension;
using ComServer = RepackageMsix.IPackage.Com4.ComServer;
using ManagedInProcessServer = RepackageMsix.IPackage.Com4.ManagedInProcessServer;
using ManagedInProcessServerClass = RepackageMsix.IPackage.Com4.ManagedInProcessServerClass;
using ImplementedCategory = RepackageMsix.IPackage.Com4.ImplementedCategory;
using ImplementedCategories = RepackageMsix.IPackage.Com4.ImplementedCategories;
using ProgId = RepackageMsix.IPackage.Com4.ProgId;
using PackageExtension = RepackageMsix.IPackage.Com.PackageExtension;
using ComInterface = RepackageMsix.IPackage.Com.ComInterface;
using ComTypeLibVersion = RepackageMsix.IPackage.Com.ComTypeLibVersion;
using TypelibPath = RepackageMsix.IPackage.Com.TypelibPath;
using TypeLib = RepackageMsix.IPackage.Com.TypeLib;

namespace ZalsaTia.UserControls
{
    public partial class UC_AnalyzedIssues
    {
        /// <summary>
        /// Adds the Com4 manifest registration for one analysed managed COM class: the server and
        /// class, any implemented categories, the type library at package level, and ProgIds. Each
        /// change is logged under el_multifix. Returns true once the entries of an in-process server
        /// not tied to an EXE are added; every other server kind returns false.
        /// </summary>
        private bool ProcessManagedComClsidNeedingManifestRegistration(AnalyzedClsid clsidIssue, XmlElement el_multifix)
        {
            // Becomes the return value, and only the in-process-without-EXE branch sets it true.
            bool fileSufficientlyResolvedViaDefaultExtension = false;
            // Each need_extensions flag feeds its matching AddNamespaceIf call at the end. Only
            // the Com and Com4 flags are ever set true in this method, so the Com5 and Desktop7
            // calls receive false.
            bool need_extensions_Com = false;
            bool need_extensions_Com4 = false;
            bool need_extensions_Com5 = false;
            bool need_extensions_Desktop7 = false;
            // Set when a ProgId longer than 39 characters is written straight into the server, or
            // when AddCom4ProgId returns true. At the end it asks for the package minimum OS to be
            // at least 10.0.22000.0.
            bool updated_min_os = false;

            // Stays null outside the main branch, and also when the analysis has no output report
            // or fixes element. The minimum-OS note at the end is therefore logged only when this
            // element exists.
            XmlElement el_com = null;

            // The swapped path appears in report messages and becomes the Win32 type library path
            // when no registry typelib key is available.
            string path = SwapSystemX64ForSystem(clsidIssue.GetFilePath);

            // After the fallback `app` is never null, so the later code can add extensions and
            // ProgIds to it without further checks.
            Application app = StaticClass.FindPsfFtaComManifestApplication(Current_RepackageMsix.appxmanifest.IManifestPackage);
            if (app == null)
            {
                app = FindOrMakeDummyApp();
            }

            // Both the new Com4 extension and AddCom4ProgId add to this collection, so it must
            // exist first.
            if (app.Extensions == null)
            {
                app.Extensions = new ApplicationExtensions(null);
            }

            // True only when the class key exists and at least one implemented category was found.
            // For example, a key with zero categories leaves it false, and no
            // ImplementedCategories element is written.
            bool foundProgId_NotVIProgId_Class = false;
            if (clsidIssue.clsid_key != null && clsidIssue.implementedCategories != null && clsidIssue.implementedCategories.Count > 0)
            {
                foundProgId_NotVIProgId_Class = true;
            }

            // Only in-process servers that are not tied to an EXE get manifest entries; every
            // other kind falls through to a branch that returns false.
            if (clsidIssue.isInProcess32 && !clsidIssue.isInProcess32WithExe)
            {
                // The report element is created only when a report is available. It is appended
                // under el_multifix so that the entries logged below are grouped under this class.
                if (Current_RepackageMsix.analysis.OutputReport != null && Current_RepackageMsix.analysis.OutputReport.El_Fixes != null)
                {
                    el_com = Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("ComClsidAntiDisregardation");
                    XmlAttribute attr_1_elcom = Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateAttribute("Info");
                    attr_1_elcom.Value = "The following COM Managed CLSID entry was added";
                    el_com.Attributes.Append(attr_1_elcom);
                    el_multifix.AppendChild(el_com);
                }

                // Set up front because any path through this branch writes Com4 elements.
                need_extensions_Com4 = true;

                // The normalized CLSID is used for both lookups and the new class Id, so an
                // existing entry matches in the same form it was written.
                string clsid = StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.clsid_guid);

                ApplicationExtension appext = null;

                // A server found here is kept for the ProgId step when a managed server already
                // exists; the block below replaces it with a new one.
                ComServer comserver = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4ServerWithClsid(clsid);
                ManagedInProcessServer managedips = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4ManagedInprocessServerWithClsid(clsid);

                // When the type library is already defined anywhere in the package, the whole
                // package-level typelib section below is skipped.
                bool found_typelib_in_extensions = false;
                if (clsidIssue.typelib != null)
                {
                    found_typelib_in_extensions = Current_RepackageMsix.appxmanifest.IManifestPackage.IsTypelibDefined(clsidIssue.typelib);
                }

                // Entries are built only when no managed in-process server has this CLSID.
                // Otherwise existing entries are left as they are and only the ProgId step runs.
                if (managedips == null)
                {
                    need_extensions_Com4 = true;

                    appext = new ApplicationExtension(null);
                    appext.Category = "windows.comServer";

                    comserver = new ComServer(null);

                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Com4 extension for windows.ComServer.");

                    managedips = new ManagedInProcessServer(null);
                    managedips.Assembly = clsidIssue.managedAssembly;
                    managedips.RuntimeVersion = clsidIssue.managedRuntimeVersion;

                    // The class carries the CLSID, threading model, categories, display name and
                    // managed implementation class from the analysis.
                    ManagedInProcessServerClass managedipscls = new ManagedInProcessServerClass(null);
                    managedipscls.Id = clsid;
                    managedipscls.ThreadingModel = clsidIssue.threadingModel;

                    if (clsidIssue.typelibKey != null)
                    {
                        RepackageMsix.IPackage.Com4.TypeLib typelib = new RepackageMsix.IPackage.Com4.TypeLib(null);
                        typelib.Id = StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                    }
                    else if (clsidIssue.typelib != null)
                    {
                        RepackageMsix.IPackage.Com4.TypeLib typelib = new RepackageMsix.IPackage.Com4.TypeLib(null);
                        typelib.Id = StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                    }

                    // The category container is created lazily on the first category, so a class
                    // without categories gets no empty element.
                    if (foundProgId_NotVIProgId_Class)
                    {
                        foreach (AnalyzedImplementedCategory ica in clsidIssue.implementedCategories)
                        {
                            string icaid = StaticClass.Guid_RemoveBracketsLowerCase(ica.Category);
                            ImplementedCategory icanew = new ImplementedCategory(null);
                            icanew.Id = icaid;

                            if (managedipscls.implementedCategories == null)
                            {
                                managedipscls.implementedCategories = new ImplementedCategories(null);
                            }

                            managedipscls.implementedCategories.ImplementedCategoryList.Add(icanew);
                        }
                    }

                    managedipscls.DisplayName = clsidIssue.display_name;

                    // Objects nest in the order class, managed server, comServer, application
                    // extension, and the application's Com4 list.
                    managedips.ClassList.Add(managedipscls);
                    managedipscls.ImplementationClass = clsidIssue.managedClass;
                    comserver.ManagedInProcessServerList.Add(managedips);
                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Com4.ManagedInprocServer for ClsId " + clsid);
                    appext.ComServerList.Add(comserver);

                    app.Extensions.Com4_ApplicationExtensionList.Add(appext);

                    need_extensions_Com4 = true;

                    // Marks the issue so other code can see that an application extension now
                    // covers this CLSID.
                    clsidIssue.ManifestApplicationExtDefined = true;

                    // Needs both an undefined typelib and a known typelib GUID, because the GUID
                    // becomes the TypeLib Id below.
                    if (!found_typelib_in_extensions)
                    {
                        if (clsidIssue.typelib != null)
                        {
                            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                            {
                                Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Package-level extensions element to AppXManifest");
                            }

                            PackageExtension pkgcom = null;
                            // The first existing windows.comInterface package extension is reused.
                            // A new one is created only when none exists, and that new element is
                            // what requires the Com namespace.
                            foreach (PackageExtension pkgext in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                            {
                                if (pkgext.Category.Equals("windows.comInterface"))
                                {
                                    pkgcom = pkgext;
                                    break;
                                }
                            }

                            if (pkgcom == null)
                            {
                                pkgcom = new PackageExtension(null);
                                pkgcom.Category = "windows.comInterface";

                                Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com.Add(pkgcom);
                                need_extensions_Com = true;
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Com windows.ComServer extension for typelib to " + path);
                            }

                            // Every type library added this way goes into the first ComInterface
                            // of that extension, which is created when the extension has none.
                            ComInterface comiface = null;
                            if (pkgcom.ComInterfaces.Count == 0)
                            {
                                comiface = new ComInterface(null);
                                pkgcom.ComInterfaces.Add(comiface);
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Com.ComInterface for typelib to " + path);
                            }
                            else
                            {
                                comiface = pkgcom.ComInterfaces[0];
                            }

                            ComInterface comiface_notyelibinterface = new ComInterface(null);
                            TypeLib typelib = new TypeLib(null);
                            typelib.Id = StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);

                            // With a registry typelib key, each subkey is one version, and its
                            // name becomes VersionNumber. Under a version, "flags" and "helpdir"
                            // are matched case-insensitively. Any other subkey is searched for
                            // children named exactly "Win32" or "Win64", and their default values
                            // become the paths.
                            if (clsidIssue.typelibKey != null)
                            {
                                foreach (VRegKey tlbver in clsidIssue.typelibKey.SubKeys)
                                {
                                    ComTypeLibVersion ctv = new ComTypeLibVersion(null);
                                    ctv.VersionNumber = tlbver.KeyName;

                                    foreach (VRegKey tlb_ver_key in tlbver.SubKeys)
                                    {
                                        if (tlb_ver_key.KeyName.ToLower().Equals("flags"))
                                        {
                                            ctv.LibraryFlag = tlb_ver_key.DefaultValueString;
                                        }
                                        else if (tlb_ver_key.KeyName.ToLower().Equals("helpdir"))
                                        {
                                            ctv.HelpDirectory = SwapSystemX64ForSystem(tlb_ver_key.DefaultValueString);
                                        }
                                        else
                                        {
                                            foreach (VRegKey tlb_win_key in tlb_ver_key.SubKeys)
                                            {
                                                if (tlb_win_key.KeyName.Equals("Win32"))
                                                {
                                                    TypelibPath tp = new TypelibPath(null);
                                                    tp.Path = SwapSystemX64ForSystem(tlb_win_key.DefaultValueString);
                                                    ctv.Win32Path = tp;
                                                }
                                                else if (tlb_win_key.KeyName.Equals("Win64"))
                                                {
                                                    TypelibPath tp = new TypelibPath(null);
                                                    tp.Path = SwapSystemX64ForSystem(tlb_win_key.DefaultValueString);
                                                    ctv.Win64Path = tp;
                                                }
                                            }
                                        }
                                    }

                                    // The version key's default value becomes the display name.
                                    // LocaleId is left null even though locale-named subkeys were
                                    // walked for paths.
                                    ctv.DisplayName = tlbver.DefaultValueString;
                                    ctv.LocaleId = null;

                                    typelib.ComVersionList.Add(ctv);
                                }
                            }
                            else if (clsidIssue.typelib != null)
                            {
                                // Without a registry key, a single version entry is built. An
                                // analysed version of null or "" gives "0.0", and otherwise that
                                // version string, e.g. "2.1", is used as it stands. The class file
                                // path is used as the Win32 type library path.
                                ComTypeLibVersion ctv = new ComTypeLibVersion(null);
                                if (clsidIssue.version == null || clsidIssue.version.Length == 0)
                                {
                                    ctv.VersionNumber = "0.0";
                                }
                                else
                                {
                                    ctv.VersionNumber = clsidIssue.version;
                                }
                                TypelibPath tp = new TypelibPath(null);
                                tp.Path = path;
                                ctv.Win32Path = tp;
                                ctv.DisplayName = clsidIssue.display_name;
                                ctv.LocaleId = null;

                                typelib.ComVersionList.Add(ctv);
                            }
                            // The typelib is inserted in sorted position. Any manifest comment
                            // that mentions its Id is then removed, so the typelib does not appear
                            // both as a comment and as an element.
                            comiface.SortedAddToTypeLibList(typelib);
                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix, "AppXManifest", "Added typelib for " + path);
                            FindRemoveTypeLibCommentFromExtension(Current_RepackageMsix.appxmanifest, typelib.Id);
                        }
                    }
                }

                // The extension counts as valid only when the server's Assembly equals the
                // analysed codebase. A mismatch, including a newly built server whose Assembly
                // holds managedAssembly instead, sets the Com4 flag.
                bool found_valid_extension = false;
                if (managedips != null && managedips.Assembly != null && managedips.Assembly.Equals(clsidIssue.managedCodebase))
                {
                    found_valid_extension = true;
                }
                if (!found_valid_extension)
                {
                    need_extensions_Com4 = true;
                }

                // A ProgId is added only when it is non-null, not yet anywhere in the manifest,
                // and supportable.
                if (clsidIssue.progId != null && !StaticClass.FindAnyComProgIdWithProgId(Current_RepackageMsix.appxmanifest, clsidIssue.progId) && IsSupportable_ProgId(clsidIssue.progId))
                {
                    need_extensions_Com4 = true;

                    // The server here is either the one just built or the one found by CLSID.
                    // ProgIds are written straight into its list only while that list is empty;
                    // once it holds an entry, further ones go through AddCom4ProgId on the
                    // application.
                    if (comserver != null)
                    {
                        // With a distinct version-independent ProgId, both names get entries. For
                        // example, "A.B" with ProgId "A.B.1" and an empty list: "A.B" is added
                        // directly with CurrentVersion "A.B.1". The list now holds one entry, so
                        // "A.B.1" goes through AddCom4ProgId.
                        if (clsidIssue.versionIndependentProgId != null && !clsidIssue.progId.Equals(clsidIssue.versionIndependentProgId))
                        {
                            if (IsSupportable_ProgId(clsidIssue.versionIndependentProgId))
                            {
                                if (comserver.ProgIdList.Count < 1)
                                {
                                    ProgId p = new ProgId(null);
                                    p.Id = clsidIssue.versionIndependentProgId;
                                    p.CurrentVersion = clsidIssue.progId;
                                    p.Clsid = clsidIssue.clsid_guid.ToLower();
                                    comserver.ProgIdList.Add(p);
                                    // Only ProgIds longer than 39 characters require the newer
                                    // minimum OS.
                                    if (p.Id.Length > 39)
                                    {
                                        updated_min_os = true;
                                    }
                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Com4 progid for version idependent " + p.Id);
                                }
                                else
                                {
                                    if (AddCom4ProgId(app, clsidIssue.versionIndependentProgId, clsidIssue.clsid_guid, clsidIssue.progId))
                                    {
                                        updated_min_os = true;
                                    }
                                }
                            }

                            if (IsSupportable_ProgId(clsidIssue.progId))
                            {
                                if (comserver.ProgIdList.Count < 1)
                                {
                                    ProgId p = new ProgId(null);
                                    p.Id = clsidIssue.progId;
                                    p.CurrentVersion = clsidIssue.progId;
                                    p.Clsid = clsidIssue.clsid_guid.ToLower();
                                    comserver.ProgIdList.Add(p);
                                    if (p.Id.Length > 39)
                                    {
                                        updated_min_os = true;
                                    }
                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Com4 progid for " + p.Id);
                                }
                                else
                                {
                                    if (AddCom4ProgId(app, clsidIssue.progId, clsidIssue.clsid_guid, clsidIssue.progId))
                                    {
                                        updated_min_os = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When there is no version-independent name, or it equals the ProgId,
                            // a single entry is written without CurrentVersion.
                            if (IsSupportable_ProgId(clsidIssue.progId))
                            {
                                if (comserver.ProgIdList.Count < 1)
                                {
                                    ProgId p = new ProgId(null);
                                    p.Id = clsidIssue.progId;
                                    p.Clsid = clsidIssue.clsid_guid.ToLower();
                                    comserver.ProgIdList.Add(p);
                                    if (p.Id.Length > 39)
                                    {
                                        updated_min_os = true;
                                    }
                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Added Com4 progid for " + p.Id);
                                }
                                else
                                {
                                    if (AddCom4ProgId(app, clsidIssue.progId, clsidIssue.clsid_guid, clsidIssue.progId))
                                    {
                                        updated_min_os = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no server to hold it, the ProgId goes through AddCom4ProgId with a
                        // null current version, and its return value decides the minimum-OS
                        // update.
                        if (AddCom4ProgId(app, clsidIssue.progId, clsidIssue.clsid_guid, null))
                        {
                            updated_min_os = true;
                        }
                        need_extensions_Com4 = true;
                    }

                    // Comments that start with the ProgId element text for these names are removed
                    // now that real entries exist.
                    RemoveCommentWithThisProgIdName("<ProgId ID=\"" + clsidIssue.progId);
                    if (clsidIssue.versionIndependentProgId != null)
                    {
                        RemoveCommentWithThisProgIdName("<ProgId ID=\"" + clsidIssue.versionIndependentProgId);
                    }
                }
                // Reached on every path through the in-process branch, including when the CLSID
                // already had a managed server.
                fileSufficientlyResolvedViaDefaultExtension = true;
            }
            else if (clsidIssue.isInProcess32 && clsidIssue.isInProcess32WithExe)
            {
                // In-process servers tied to an EXE, handlers, local servers and all other kinds
                // get no entries here, so the caller sees false.
                fileSufficientlyResolvedViaDefaultExtension = false;
            }
            else if (clsidIssue.isInProcHandler)
            {
                fileSufficientlyResolvedViaDefaultExtension = false;
            }
            else if (clsidIssue.isLocalServer || clsidIssue.isInProcess32WithExe)
            {
                fileSufficientlyResolvedViaDefaultExtension = false;
            }
            else
            {
                fileSufficientlyResolvedViaDefaultExtension = false;
            }

            // The namespaces are added only for the flags that are set, and each call is passed
            // the setting for not changing the package minimum version.
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, need_extensions_Com, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com4(Current_RepackageMsix, need_extensions_Com4, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com5(Current_RepackageMsix, need_extensions_Com5, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop7(Current_RepackageMsix, need_extensions_Desktop7, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            // Because of the && short-circuit, the dependency is touched only when a long ProgId
            // was added. The note is logged only when SetMinVersionOSAtLeast returns true and a
            // report element exists.
            if (updated_min_os && Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.SetMinVersionOSAtLeast("10.0.22000.0"))
            {
                if (el_com != null)
                {
                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_com, "AppXManifest", "Updated package min OS due to length of ProgId.");
                }
            }

            // True only for the in-process server not tied to an EXE; the other branches all
            // return false.
            return fileSufficientlyResolvedViaDefaultExtension;
        }
    }
}
