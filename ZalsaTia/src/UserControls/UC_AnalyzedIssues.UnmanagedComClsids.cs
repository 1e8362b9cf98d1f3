/*
 * Converts one unmanaged COM CLSID found during analysis into COM registrations in the package's
 * AppXManifest, and notes each change under the caller's fix element in the analysis report. The
 * registration flags on the AnalyzedClsid choose the branch. An in-process DLL becomes Com4/Com5
 * server, class, typelib and ProgId entries. A local server or exe-launched class becomes a COM
 * exe server on an application. In-process handlers and exe-backed in-process entries only clear
 * the return flag. Every branch works on the shared Current_RepackageMsix state (manifest,
 * analysis report, ingredients). The file path is resolved first through SwapSystemX64ForSystem,
 * and the needed XML namespaces and minimum OS version are applied last, once all elements exist.
 */
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UC_AnalyzedIssues.xaml
    /// </summary>
    public partial class UC_AnalyzedIssues : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Returns whether a registry-based suggestion is still needed for this CLSID. It is true
        /// for the in-process DLL branch, the local-server branch and managed entries that match no
        /// branch. It is false for exe-backed in-process entries, in-process handlers and unmanaged
        /// entries that match nothing.
        /// </summary>
        private bool ProcessUnmanagedComClsidNeedingManifestRegistration(AnalyzedClsid clsidIssue, System.Xml.XmlElement el_multifix)
        {
            // Starts true; only the no-op branches below set it to false.
            bool isRegSugestionNeeded = true;

            // These flags collect which manifest features were touched, so the namespace and
            // minimum-OS calls at the end run once after all edits.
            bool haveAddedCom = false;
            bool needCOM4Namespace = false;
            bool needCOM5Namespace = false;
            bool haveAddedDesktop7 = false;
            // Set when any written ProgId Id is longer than 39 characters; it raises the package
            // minimum OS at the end.
            bool needMinOsForLongProgId = false;
            // Report element created only in the local-server branch; the long-ProgId note at the
            // end is written only when it exists.
            System.Xml.XmlElement elSave = null;


            // Every path written into the manifest below uses this converted, possibly
            // SystemX64-swapped form, not the raw registry path.
            string swapSystemFilePath = SwapSystemX64ForSystem(clsidIssue.GetFilePath);

            // make the progid and  the independent progid for the COM object
            string updateProgId = GenerateUpdatedProgId(clsidIssue.progId, clsidIssue.versionIndependentProgId);
            // The two generated ProgIds are reused for class attributes, ProgId elements and the
            // existence checks further down.
            string version_specific_progid = GenerateUpdatedVersionSpecificProgId(clsidIssue.progId, clsidIssue.versionIndependentProgId);
            // Do we already have the progId equivilant define in the manifest?
            bool progIdExists = StaticClass.FindAnyComProgIdWithProgId(Current_RepackageMsix.appxmanifest, updateProgId);


            // First choice is the application already carrying the PSF FTA COM setup; failing
            // that, FindOrMakeDummyApp supplies one. Extensions is then created if absent, so
            // later code can add to its lists without null checks.
            RepackageMsix.IPackage.Foundation.Application? finalManifestComApp = StaticClass.FindPsfFtaComManifestApplication(Current_RepackageMsix.appxmanifest.IManifestPackage);
            if (finalManifestComApp == null) // fallback
            {
                finalManifestComApp = FindOrMakeDummyApp();
            }

            if (finalManifestComApp.Extensions == null)
            {
                finalManifestComApp.Extensions = new ApplicationExtensions();
            }

            // Walks the "Implemented Categories" subkeys of the CLSID key; any subkey found there
            // sets implementedCategoriesExists.
            bool implementedCategoriesExists = false;
            if (clsidIssue.clsid_key != null)
            {
                foreach (VRegKey key in clsidIssue.clsid_key.SubKeys)
                {
                    if (key.KeyName.Equals("Implemented Categories"))
                    {
                        foreach (VRegKey clsidkey in key.SubKeys)
                        {
                            string CLSID_Def = clsidkey.KeyName;
                            string Category_Def = clsidkey.DefaultValueString;
                            implementedCategoriesExists = true;
                        }
                    }
                }
            }

            // MAYBE! We have an explorer that is loading the COM not as a true in-process DLL
            // It may be for example loaded as RunDLL32 by COM
            bool cmd_is_an_exe = false;
            // Looks for Shell\Open\<verb> under the CLSID key. A command whose default value ends
            // in ".exe" (compared in lower case, so ".EXE" also matches) marks the class as
            // exe-launched, which routes it to the local-server branch when neither in-process
            // flag applies.
            foreach (VRegKey key in clsidIssue.clsid_key.SubKeys)
            {
                if (key.KeyName.Equals("Shell"))
                {
                    foreach (VRegKey shl_key in key.SubKeys)
                    {
                        if (shl_key.KeyName.Equals("Open"))
                        {
                            foreach (VRegKey cmd_key in shl_key.SubKeys)
                            {
                                string cmd_value = cmd_key.DefaultValueString.ToLower();
                                if (cmd_value.EndsWith(".exe"))
                                {
                                    cmd_is_an_exe = true;
                                    clsidIssue.filepath = swapSystemFilePath; // Override the value.... the comma thing is not what we want
                                }
                            }
                        }
                    }
                }
            }

            // In-process DLL branch. Existing Com4/Com5 entries are looked up first; a whole new
            // server is built only when none is found, otherwise the class is appended to what
            // exists.
            if (clsidIssue.isInProcess32 == true && clsidIssue.isInProcess32WithExe == false)
            {
                // This is very likely a COM registration, equivilant to CMD line regsvr32
                needCOM4Namespace = true;
                string clsidGuid = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.clsid_guid);
                // We have an inproc32 entry without a typelib, make sure theres a ComServer Entry in AppXManifest with the proper Com4 extension information
                RepackageMsix.IPackage.Com4.ApplicationExtension? finalAppExt = null;


                // Each lookup tries the normalized CLSID first and falls back to the resolved file
                // path. Another CLSID already registered for the same DLL therefore brings back
                // that server, and the new class joins it.
                RepackageMsix.IPackage.Com4.ComServer? finalCom4server = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4ServerWithClsid(clsidGuid);
                if (finalCom4server == null)
                {
                    finalCom4server = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4ServerWithFilePath(swapSystemFilePath);
                }

                RepackageMsix.IPackage.Com4.InProcessServer finalCom4InprocServer = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4InprocessServerWithClsid(clsidGuid);
                if (finalCom4InprocServer == null)
                {
                    finalCom4InprocServer = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4InprocessServerWithFilePath(swapSystemFilePath);
                }

                RepackageMsix.IPackage.Com5.InProcessServer? finalCom5InprocServer = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom5InprocessServerWithClsid(clsidGuid);
                if (finalCom5InprocServer == null)
                {
                    finalCom5InprocServer = Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom5InprocessServerWithFilePath(swapSystemFilePath);
                }

                bool is_com5 = false;
                is_com5 = true;
            
                
                // Only checked when the CLSID names a typelib; the package-level typelib block
                // below runs only when this stays false.
                bool typelibComDefinitionAlreadyExists = false;
                if (clsidIssue.typelib != null)
                {
                    typelibComDefinitionAlreadyExists = Current_RepackageMsix.appxmanifest.IManifestPackage.IsTypelibDefined(clsidIssue.typelib);
                }




                // **** ADD ****
                if (finalCom4InprocServer == null && finalCom5InprocServer == null)
                {
                    // Neither a Com4 nor a Com5 in-process server exists for this CLSID or file,
                    // so a complete windows.comServer application extension is built and attached
                    // to finalManifestComApp.
                    if (finalManifestComApp == null)
                    {
                        finalManifestComApp = FindOrMakeDummyApp();
                    }

                    if (finalManifestComApp.Extensions == null)
                    {
                        finalManifestComApp.Extensions = new ApplicationExtensions();

                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added Package-level extensions element to AppXManifest");
                    }
                
                    needCOM4Namespace = true;

                    // The new extension and ComServer take effect only when they are added to the
                    // extension list further down; until then they are detached objects.
                    finalAppExt = new RepackageMsix.IPackage.Com4.ApplicationExtension(null);
                    finalAppExt.Category = "windows.comServer";
                    finalCom4server = new RepackageMsix.IPackage.Com4.ComServer(null);

                    if (!is_com5)
                    {
                        // Com4 variant: one InProcessServer holding one class with this CLSID,
                        // threading model, display name and, when no matching ProgId exists yet,
                        // the generated ProgIds.
                        finalCom4InprocServer = new RepackageMsix.IPackage.Com4.InProcessServer(null);

                        RepackageMsix.IPackage.Com4.InProcessServerClass newClassInprocServer = new RepackageMsix.IPackage.Com4.InProcessServerClass(null);
                        newClassInprocServer.Id = clsidGuid;
                        newClassInprocServer.ThreadingModel = clsidIssue.threadingModel;
                        // The typelib is attached to the class only when the manifest already
                        // defines a Com or Com4 interface whose IID equals the typelib id.
                        // Otherwise the class is written without a TypeLib child.
                        if (clsidIssue.typelibKey != null && clsidIssue.typelib != null)
                        {
                            RepackageMsix.IPackage.Com4.TypeLib typelibForInprocServer = new RepackageMsix.IPackage.Com4.TypeLib(null);
                            typelibForInprocServer.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                            // Validate that the interface and typelib are defined
                            RepackageMsix.IPackage.Com.Interface? finalComInterface = RepackageMsix.IPackage.IPackage.FindComInterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            RepackageMsix.IPackage.Com4.Interface? finalCom4Interface = RepackageMsix.IPackage.IPackage.FindCom4InterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            if (finalComInterface != null || finalCom4Interface != null)
                            {
                                newClassInprocServer.TypeLibs.Add(typelibForInprocServer);
                            }
                        }

                        newClassInprocServer.DisplayName = clsidIssue.display_name;
                        if (!progIdExists)
                        {
                            newClassInprocServer.ProgId = updateProgId;
                            newClassInprocServer.VersionIndependentProgId = version_specific_progid;
                        }

                        finalCom4InprocServer.ClassList.Add(newClassInprocServer);
                        finalCom4server.InProcessServerList.Add(finalCom4InprocServer);
                    }
                    else
                    {
                        // Com5 variant: the server's Path is set to the resolved file. A class
                        // with the same fields as the Com4 variant goes into ClassList. The server
                        // is placed in the ComServer's Com5 list and the Com5 namespace is
                        // requested.
                        finalCom5InprocServer = new RepackageMsix.IPackage.Com5.InProcessServer(null);
                        finalCom5InprocServer.Path = swapSystemFilePath;

                        RepackageMsix.IPackage.Com5.InProcessServerClass newClassInprocServer = new RepackageMsix.IPackage.Com5.InProcessServerClass(null);
                        newClassInprocServer.Id = clsidGuid;
                        newClassInprocServer.ThreadingModel = clsidIssue.threadingModel;
                        if (clsidIssue.typelibKey != null && clsidIssue.typelib != null)
                        {
                            RepackageMsix.IPackage.Com5.TypeLib typelibForInprocServer = new RepackageMsix.IPackage.Com5.TypeLib(null);
                            typelibForInprocServer.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                            // Validate that the interface and typelib are defined
                            RepackageMsix.IPackage.Com.Interface? finalComInterface = RepackageMsix.IPackage.IPackage.FindComInterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            RepackageMsix.IPackage.Com4.Interface? finalCom4Interface = RepackageMsix.IPackage.IPackage.FindCom4InterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            if (finalComInterface != null || finalCom4Interface != null)
                            {
                                newClassInprocServer.TypeLibList.Add(typelibForInprocServer);
                            }
                        }

                        newClassInprocServer.DisplayName = clsidIssue.display_name;
                        if (!progIdExists)
                        {
                            newClassInprocServer.ProgId = updateProgId;
                            newClassInprocServer.VersionIndependentProgId = version_specific_progid;
                        }

                        finalCom5InprocServer.ClassList.Add(newClassInprocServer);
                        finalCom4server.Com5_InProcessServerList.Add(finalCom5InprocServer);

                        needCOM5Namespace = true;
                    }


                    // Links the new pieces into the manifest tree: ComServer into the extension,
                    // extension into the application's Com4 list.
                    finalAppExt.ComServerList.Add(finalCom4server);
                    finalManifestComApp.Extensions.Com4_ApplicationExtensionList.Add(finalAppExt);
                    needCOM4Namespace = true;

                    // Records on the issue that an application-level extension now covers it.
                    clsidIssue.ManifestApplicationExtDefined = true;


                    // The typelib is also declared once at package level, under a
                    // windows.comInterface extension, unless IsTypelibDefined already reported it.
                    if (typelibComDefinitionAlreadyExists == false && clsidIssue.typelib != null)
                    {
                        // We need to add an com interface extension and add that typelib as well inside that...
                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                        {
                            // Package-level Extensions is created on demand, so the search below
                            // can iterate ExtensionList_Com.
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new RepackageMsix.IPackage.Foundation.PackageExtensions(null);
                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added Package-level extensions element to AppXManifest");
                        }

                        // Find our wincomInterface package extension
                        RepackageMsix.IPackage.Com.PackageExtension? com_interface_pkg_extensions = null;
                        // The first Com extension with category windows.comInterface is reused; a
                        // new one is created only if none exists, and that sets haveAddedCom so
                        // the Com namespace gets declared.
                        foreach (RepackageMsix.IPackage.Com.PackageExtension per in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                        {
                            if (per.Category.Equals("windows.comInterface")){
                                com_interface_pkg_extensions = per;
                                break;
                            }
                        }

                        if (com_interface_pkg_extensions == null)
                        {
                            com_interface_pkg_extensions = new RepackageMsix.IPackage.Com.PackageExtension(null);
                            com_interface_pkg_extensions.Category = "windows.comInterface";
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com.Add(com_interface_pkg_extensions);
                            haveAddedCom = true;
                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added Package-level Com Extension element to AppXManifest");

                        }

                        RepackageMsix.IPackage.Com.ComInterface? archi_interfac = null;
                        // All typelibs are collected in the first ComInterface of that extension;
                        // one is created only when the extension has none.
                        if (com_interface_pkg_extensions.ComInterfaces.Count == 0)
                        { 
                            archi_interfac = new RepackageMsix.IPackage.Com.ComInterface(null);
                            com_interface_pkg_extensions.ComInterfaces.Add(archi_interfac);
                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added Com.ComInterface for typelib to " + swapSystemFilePath);
                        } else
                        {
                            archi_interfac = com_interface_pkg_extensions.ComInterfaces[0];
                        }


                        RepackageMsix.IPackage.Com.TypeLib typelibForInprocServer = new RepackageMsix.IPackage.Com.TypeLib(null);
                        typelibForInprocServer.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);

                        if (clsidIssue.typelibKey != null)
                        {
                            // Follows the standard TypeLib registry layout. Each subkey is a
                            // version such as "1.0". Under it, FLAGS and HELPDIR keys set the flag
                            // and help directory (names compared in lower case). Any other subkey,
                            // for example the locale "0", is searched for Win32 and Win64 keys,
                            // whose default values give the per-architecture paths.
                            foreach (RepackageMsix.VRegKey verMajorKey in clsidIssue.typelibKey.SubKeys)
                            {
                                RepackageMsix.IPackage.Com.ComTypeLibVersion versionInstance = new RepackageMsix.IPackage.Com.ComTypeLibVersion(null);
                                versionInstance.VersionNumber = verMajorKey.KeyName;


                                foreach (RepackageMsix.VRegKey verKey in verMajorKey.SubKeys)
                                {
                                    if (verKey.KeyName.ToLower().Equals("flags"))
                                    {
                                        versionInstance.LibraryFlag = verKey.DefaultValueString;
                                        continue;
                                    } else if (verKey.KeyName.ToLower().Equals("helpdir"))
                                    {
                                        versionInstance.HelpDirectory = RepackageMsix.Statics.StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(verKey.DefaultValueString);
                                        continue;
                                    }

                                    foreach (RepackageMsix.VRegKey langKey in verKey.SubKeys)
                                    {
                                        // "Win32" and "Win64" are compared case-sensitively here,
                                        // unlike FLAGS and HELPDIR above. Each path goes through
                                        // SwapSystemX64ForSystem like the main file.
                                        if (langKey.KeyName.Equals("Win32"))
                                        {
                                            RepackageMsix.IPackage.Com.TypelibPath newWin32Path = new RepackageMsix.IPackage.Com.TypelibPath(null);
                                            string valueDLLPath = langKey.DefaultValueString;
                                            newWin32Path.Path = SwapSystemX64ForSystem(valueDLLPath);
                                            versionInstance.Win32Path = newWin32Path;
                                        } else if (langKey.KeyName.Equals("Win64"))
                                        {
                                            RepackageMsix.IPackage.Com.TypelibPath newWin64Path = new RepackageMsix.IPackage.Com.TypelibPath(null);
                                            string valueDLLPath = langKey.DefaultValueString;
                                            newWin64Path.Path = SwapSystemX64ForSystem(valueDLLPath);
                                            versionInstance.Win64Path = newWin64Path;
                                        }
                                    }
                        
                                }
                                // The version key's own default value becomes the display name,
                                // once per version after its subkeys are read.
                                versionInstance.DisplayName = verMajorKey.DefaultValueString;
                                // THE LOCALE ID MUST BE LEFT NULL OR STUFF HERE WILL BREAK w/ HRESULT E_INVALIDARGS from VS
                                versionInstance.LocaleId = null;
                                typelibForInprocServer.ComVersionList.Add(versionInstance);
                            }
                        }
                        else if (clsidIssue.typelib != null)
                        {
                            // Without a typelib registry key, a single version is synthesized. It
                            // uses clsidIssue.version, or "0.0" when that is null or empty, and
                            // the DLL itself as the Win32 path.
                            RepackageMsix.IPackage.Com.ComTypeLibVersion versionInstance = new RepackageMsix.IPackage.Com.ComTypeLibVersion(null);
                            if (clsidIssue.version == null || clsidIssue.version.Length == 0)
                            {
                                versionInstance.VersionNumber = "0.0";
                            } else
                            {
                                versionInstance.VersionNumber = clsidIssue.version;
                            }
                            RepackageMsix.IPackage.Com.TypelibPath newWin32Path = new RepackageMsix.IPackage.Com.TypelibPath(null);
                            newWin32Path.Path = swapSystemFilePath;
                            versionInstance.Win32Path = newWin32Path;
                            versionInstance.DisplayName = clsidIssue.display_name;
                            versionInstance.LocaleId = null;
                            typelibForInprocServer.ComVersionList.Add(versionInstance);
                        }

                        // Inserts through the sorted add, so the new typelib takes its ordered
                        // place in the interface's list rather than being appended at the end.
                        archi_interfac.SortedAddToTypeLibList(typelibForInprocServer);
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added typelib for " + swapSystemFilePath);

                        // Removes the comment marker tied to this typelib id from the manifest's
                        // extension.
                        FindRemoveTypeLibCommentFromExtension(Current_RepackageMsix.appxmanifest, typelibForInprocServer.Id);
                    }

                } else  //  ****  COM FOUND: APPEND Names/Guids/etc...****
                {
                    // COM EXISTS:  WE NEED TO ADD / UPDATE THE COM ENTRIES

                    if (finalCom4InprocServer != null)
                    {
                        // A Com4 in-process server already exists, so only a new class is
                        // appended. It is built the same way as in the add path and follows the
                        // same rules for the typelib and for ProgIds.
                        RepackageMsix.IPackage.Com4.InProcessServerClass newClassInprocServer = new RepackageMsix.IPackage.Com4.InProcessServerClass(null);
                        newClassInprocServer.Id = clsidGuid;
                        newClassInprocServer.ThreadingModel = clsidIssue.threadingModel;
                        if (clsidIssue.typelibKey != null && clsidIssue.typelib != null)
                        {
                            RepackageMsix.IPackage.Com4.TypeLib typelibForInprocServer = new RepackageMsix.IPackage.Com4.TypeLib(null);
                            typelibForInprocServer.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                            // Validate that the interface and typelib are defined
                            RepackageMsix.IPackage.Com.Interface? finalComInterface = RepackageMsix.IPackage.IPackage.FindComInterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            RepackageMsix.IPackage.Com4.Interface? finalCom4Interface = RepackageMsix.IPackage.IPackage.FindCom4InterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            if (finalComInterface != null || finalCom4Interface != null)
                            {
                                newClassInprocServer.TypeLibs.Add(typelibForInprocServer);
                            }
                        }

                        newClassInprocServer.DisplayName = clsidIssue.display_name;
                        if (!progIdExists)
                        {
                            newClassInprocServer.ProgId = updateProgId;
                            newClassInprocServer.VersionIndependentProgId = version_specific_progid;
                        }

                        finalCom4InprocServer.ClassList.Add(newClassInprocServer);

                    }
                    else if (finalCom5InprocServer != null)
                    {
                        RepackageMsix.IPackage.Com5.InProcessServerClass newClassInprocServer = new RepackageMsix.IPackage.Com5.InProcessServerClass(null);
                        newClassInprocServer.Id = clsidGuid;
                        newClassInprocServer.ThreadingModel = clsidIssue.threadingModel;
                        if (clsidIssue.typelibKey != null && clsidIssue.typelib != null)
                        {
                            RepackageMsix.IPackage.Com5.TypeLib typelibForInprocServer = new RepackageMsix.IPackage.Com5.TypeLib(null);
                            typelibForInprocServer.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                            // Validate that the interface and typelib are defined
                            RepackageMsix.IPackage.Com.Interface? finalComInterface = RepackageMsix.IPackage.IPackage.FindComInterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            RepackageMsix.IPackage.Com4.Interface? finalCom4Interface = RepackageMsix.IPackage.IPackage.FindCom4InterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, typelibForInprocServer.Id);
                            if (finalComInterface != null || finalCom4Interface != null)
                            {
                                newClassInprocServer.TypeLibList.Add(typelibForInprocServer);
                            }
                        }

                        newClassInprocServer.DisplayName = clsidIssue.display_name;
                        if (!progIdExists)
                        {
                            newClassInprocServer.ProgId = updateProgId;
                            newClassInprocServer.VersionIndependentProgId = version_specific_progid;
                        }

                        finalCom5InprocServer.ClassList.Add(newClassInprocServer);

                        needCOM5Namespace = true;
                    }
                }


                // True when the resolved file already appears as the server's Path or in its DLL
                // list, compared case-insensitively. For example, an existing "vfs\system\a.dll"
                // matches "VFS\System\a.dll".
                bool wasThisDLLRecievingAnewClsID = false;
                if (finalCom4InprocServer != null)
                {
                    if (finalCom4InprocServer.Path != null && finalCom4InprocServer.Path.Equals(swapSystemFilePath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        wasThisDLLRecievingAnewClsID = true;
                    }

                    foreach (RepackageMsix.IPackage.Com4.InProcessServerDll dll in finalCom4InprocServer.InProcessServerDllList)
                    {
                        if (dll.Path.Equals(swapSystemFilePath, StringComparison.CurrentCultureIgnoreCase))
                        {
                            wasThisDLLRecievingAnewClsID = true;
                            break;
                        }
                    }
                }
                if (finalCom5InprocServer != null)
                {
                    if (finalCom5InprocServer.Path != null && finalCom5InprocServer.Path.Equals(swapSystemFilePath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        wasThisDLLRecievingAnewClsID = true;
                    }

                    foreach (RepackageMsix.IPackage.Com5.InProcessServerDll dll in finalCom5InprocServer.InProcessServerDllList)
                    {
                        if (dll.Path.Equals(swapSystemFilePath, StringComparison.CurrentCultureIgnoreCase))
                        {
                            wasThisDLLRecievingAnewClsID = true;
                            break;
                        }
                    }
                }

                // The file is not yet referenced, so it is attached by extension. A .dll goes into
                // the Com4 Dll list, an ocx goes into the Com5 Dll list (or the Com4 one when no
                // Com5 server was found), and anything else overwrites the server Path. The
                // architecture is x86 when isWow is set, otherwise x64.
                if (!wasThisDLLRecievingAnewClsID)
                {
                    if (finalCom4InprocServer != null)
                    {
                        if (swapSystemFilePath.ToLower().EndsWith(".dll") || (swapSystemFilePath.ToLower().EndsWith("ocx") && finalCom5InprocServer == null))
                        {
                            RepackageMsix.IPackage.Com4.InProcessServerDll newInProcDLLGuid = new RepackageMsix.IPackage.Com4.InProcessServerDll(null);
                            newInProcDLLGuid.Path = swapSystemFilePath;

                            if (clsidIssue.isWow)
                            {
                                newInProcDLLGuid.ProcessorArchitecture = "x86";
                            }
                            else
                            {
                                newInProcDLLGuid.ProcessorArchitecture = "x64";
                            }

                            finalCom4InprocServer.InProcessServerDllList.Add(newInProcDLLGuid);
                        }
                        else if (swapSystemFilePath.ToLower().EndsWith("ocx"))
                        {
                            RepackageMsix.IPackage.Com5.InProcessServerDll newInProcDLLGuid = new RepackageMsix.IPackage.Com5.InProcessServerDll(null);
                            newInProcDLLGuid.Path = swapSystemFilePath;

                            if (clsidIssue.isWow)
                            {
                                newInProcDLLGuid.ProcessorArchitecture = "x86";
                            }
                            else
                            {
                                newInProcDLLGuid.ProcessorArchitecture = "x64";
                            }

                            finalCom5InprocServer.InProcessServerDllList.Add(newInProcDLLGuid);

                            // A Com5 DLL element was added, so the Com5 namespace must be declared
                            // too.
                            needCOM5Namespace = true;
                        }
                        else
                        {
                            finalCom4InprocServer.Path = swapSystemFilePath;
                        }
                        
                    }
                    else if (finalCom5InprocServer != null)
                    {
                        if (swapSystemFilePath.ToLower().EndsWith(".dll") || swapSystemFilePath.ToLower().EndsWith("ocx"))
                        {
                            RepackageMsix.IPackage.Com5.InProcessServerDll newInProcDLLGuid = new RepackageMsix.IPackage.Com5.InProcessServerDll(null);
                            newInProcDLLGuid.Path = swapSystemFilePath;

                            if (clsidIssue.isWow)
                            {
                                newInProcDLLGuid.ProcessorArchitecture = "x86";
                            }
                            else
                            {
                                newInProcDLLGuid.ProcessorArchitecture = "x64";
                            }

                            finalCom5InprocServer.InProcessServerDllList.Add(newInProcDLLGuid);
                        }
                        else
                        {
                            finalCom5InprocServer.Path = swapSystemFilePath;
                        }
                    }
                    // Either way a Com4-level element was touched, so the Com4 namespace is
                    // requested.
                    needCOM4Namespace = true;
                }
                else
                {

                    // The file is already referenced. A DLL entry is added only when the server's
                    // DLL list is still empty; any file not ending in .dll or ocx still overwrites
                    // the server Path.
                    if (finalCom4InprocServer != null)
                    {
                        if (swapSystemFilePath.ToLower().EndsWith(".dll") || swapSystemFilePath.ToLower().EndsWith("ocx"))
                        {
                            if (finalCom4InprocServer.InProcessServerDllList.Count == 0)
                            {
                                RepackageMsix.IPackage.Com4.InProcessServerDll newInProcDLLGuid = new RepackageMsix.IPackage.Com4.InProcessServerDll(null);
                                newInProcDLLGuid.Path = swapSystemFilePath;

                                if (clsidIssue.isWow)
                                {
                                    newInProcDLLGuid.ProcessorArchitecture = "x86";
                                }
                                else
                                {
                                    newInProcDLLGuid.ProcessorArchitecture = "x64";
                                }

                                finalCom4InprocServer.InProcessServerDllList.Add(newInProcDLLGuid);
                            }
                        }
                        else
                        {
                            finalCom4InprocServer.Path = swapSystemFilePath;
                        }
                    }
                    else if (finalCom5InprocServer != null)
                    {
                        if (swapSystemFilePath.ToLower().EndsWith(".dll") || swapSystemFilePath.ToLower().EndsWith("ocx"))
                        {
                            if (finalCom5InprocServer.InProcessServerDllList.Count == 0)
                            {
                                RepackageMsix.IPackage.Com5.InProcessServerDll newInProcDLLGuid = new RepackageMsix.IPackage.Com5.InProcessServerDll(null);
                                newInProcDLLGuid.Path = swapSystemFilePath;

                                if (clsidIssue.isWow)
                                {
                                    newInProcDLLGuid.ProcessorArchitecture = "x86";
                                }
                                else
                                {
                                    newInProcDLLGuid.ProcessorArchitecture = "x64";
                                }

                                finalCom5InprocServer.InProcessServerDllList.Add(newInProcDLLGuid);
                            }
                        }
                        else
                        {
                            finalCom5InprocServer.Path = swapSystemFilePath;
                        }
                    }

                    needCOM4Namespace = true;
                }

                // ProgIds are written only when neither the generated ProgId nor the
                // version-specific one is found anywhere in the manifest, and the generated one
                // passes the ProgId string validator.
                if (updateProgId != null)
                {
                    bool wouldaddProgIDToo0 = StaticClass.FindAnyComProgIdWithProgId(Current_RepackageMsix.appxmanifest, updateProgId); 
                    if (version_specific_progid != null)
                    {
                        wouldaddProgIDToo0 = wouldaddProgIDToo0 || StaticClass.FindAnyComProgIdWithProgId(Current_RepackageMsix.appxmanifest, version_specific_progid);
                    }

                    if (wouldaddProgIDToo0 == false)
                    {
                        if (IsSupportable_ProgId(updateProgId))
                        {

                            needCOM4Namespace = true;

                            // When a ComServer is known (always after the add path, possibly after
                            // the append path), two ProgId elements go into it. The
                            // version-specific Id and the generated Id both point their
                            // CurrentVersion at the generated ProgId, and Clsid is clsid_guid
                            // lower-cased.
                            if (finalCom4server != null)
                            {
                                // Versioned PROGID:  clsidIssue.version
                                if (IsSupportable_ProgId(version_specific_progid) && IsSupportable_ProgId(updateProgId))
                                {
                                    RepackageMsix.IPackage.Com4.ProgId versionedProgIdOfClsid = new RepackageMsix.IPackage.Com4.ProgId(null);
                                    versionedProgIdOfClsid.Id = version_specific_progid;
                                    versionedProgIdOfClsid.CurrentVersion = updateProgId;
                                    versionedProgIdOfClsid.Clsid = clsidIssue.clsid_guid.ToLower();
                                    finalCom4server.ProgIdList.Add(versionedProgIdOfClsid);
                                    // The limit is 39 characters: a 40-character Id sets the flag,
                                    // a 39-character one does not.
                                    if (versionedProgIdOfClsid.Id.Length > 39)
                                    {
                                        needMinOsForLongProgId = true;
                                    }

                                    RepackageMsix.IPackage.Com4.ProgId independentProgIdOfClsid = new RepackageMsix.IPackage.Com4.ProgId(null);
                                    independentProgIdOfClsid.Id = updateProgId;
                                    independentProgIdOfClsid.CurrentVersion = updateProgId;
                                    independentProgIdOfClsid.Clsid = clsidIssue.clsid_guid.ToLower();
                                    finalCom4server.ProgIdList.Add(independentProgIdOfClsid);
                                    if (independentProgIdOfClsid.Id.Length > 39)
                                    {
                                        needMinOsForLongProgId = true;
                                    }

                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added Com4 progids for " + independentProgIdOfClsid.Id);
                                }
                            }
                            else
                            {
                                // Independent PROGID:  clsidIssue.version
                                if (AddCom4ProgId(finalManifestComApp, clsidIssue.progId, clsidIssue.clsid_guid, null))
                                {
                                    needMinOsForLongProgId = true;
                                }
                                needCOM4Namespace = true;
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added independent Com4 progid for " + clsidIssue.progId);
                            }

                            // Removes the manifest comments that start with the ProgId element
                            // text for the raw and version-independent ProgIds.
                            RemoveCommentWithThisProgIdName("<ProgId ID=\"" + clsidIssue.progId);
                            if (clsidIssue.versionIndependentProgId != null)
                            {
                                RemoveCommentWithThisProgIdName("<ProgId ID=\"" + clsidIssue.versionIndependentProgId);
                            }
                        }
                    }
                }
                // **** ADD/APPEND - DONE ****
            } else if (clsidIssue.isInProcess32 == true && clsidIssue.isInProcess32WithExe == true)
            {
                // This one wouldnt have a typelib at HKEY_PROCESS32
                isRegSugestionNeeded = false;
            }
            else if (clsidIssue.isInProcHandler== true)
            {
                isRegSugestionNeeded = false;
            }

            else if (clsidIssue.isLocalServer == true || clsidIssue.isInProcess32WithExe == true || cmd_is_an_exe)
            {               
                


                // The element is created from El_Fixes' owner document so that it belongs to the
                // report's XML document and can be appended under el_multifix. It is skipped when
                // no report or fixes element exists, which also leaves elSave null.
                if (Current_RepackageMsix.analysis.OutputReport != null && Current_RepackageMsix.analysis.OutputReport.El_Fixes != null)
                {
                    elSave = Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("ComClsidAntiDisregardation");

                    System.Xml.XmlAttribute infoItem = Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateAttribute("Info");
                    infoItem.Value = "The following COM UnManaged CLSID entry was added";
                    elSave.Attributes.Append(infoItem);
                    el_multifix.AppendChild(elSave);
                }

                
                // When the manifest has no Applications collection, one is created in the package
                // temp folder and FindOrMakeDummyApp is called. This runs before the fallback
                // below indexes ApplicationsList[0].
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, Current_RepackageMsix.GetTempFolder());
                    RepackageMsix.IPackage.Foundation.Application dmyApp = FindOrMakeDummyApp();
                }

                // This branch re-selects the target application with a different finder than the
                // one at the top of the method. When nothing matches, it uses the first
                // application in the list.
                RepackageMsix.IPackage.Foundation.Application? finalManifestApp = RepackageMsix.IPackage.IPackage.FindManifestApplicationWithPsfFtaCom(Current_RepackageMsix.appxmanifest.IManifestPackage);
                if (finalManifestApp != null)
                {
                    finalManifestComApp = finalManifestApp;
                } else {
                    // fallback to first one available - which is the only it should be trying anyways
                    finalManifestComApp = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0];
                }
                
                if (finalManifestComApp.Extensions == null)
                {
                    finalManifestComApp.Extensions = new ApplicationExtensions();
                }

                string clsidGuid = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.clsid_guid);
                string display_name = clsidIssue.display_name;
                string appIdClsid = null;
                string localServer32Path = null;
                string localServerArgumments = null;
                string progIdOfClsid = null;

                // Named values under the CLSID key are read first: AppID and ProgID come from
                // their data, and a LocalServer32 value takes the resolved file path plus the
                // issue's stored arguments.
                foreach (VRegItem reg_maybe in clsidIssue.clsid_key.SubItems)
                {
                    if (reg_maybe.Name.ToLower().Equals("appid"))
                    {
                        appIdClsid = StaticClass.Reg_DataArrayToString(reg_maybe.Data);
                        continue;
                    } else if (reg_maybe.Name.ToLower().Equals("localserver32"))
                    {
                        localServer32Path = swapSystemFilePath;
                        localServerArgumments = clsidIssue.localServerArgs;
                        continue;
                    } else if (reg_maybe.Name.ToLower().Equals("progid"))
                    {
                        progIdOfClsid = StaticClass.Reg_DataArrayToString(reg_maybe.Data);
                        continue;
                    }
                }

                // Subkeys are read after the values, so a LocalServer32 subkey overrides them: its
                // command line is split into an exe path and an argument string. A Shell subkey
                // sets the path to the resolved file. When several such subkeys appear, the last
                // one visited wins.
                foreach (VRegKey reg_maybe in clsidIssue.clsid_key.SubKeys)
                {
                    if (reg_maybe.KeyName.ToLower().Equals("localserver32"))
                    {
                        string argsLine = reg_maybe.DefaultValueString;
                        localServer32Path = SwapSystemX64ForSystem(RepackageMsix.Statics.StaticClass.ExtractFilePathFromExeCmdline(argsLine));
                        localServerArgumments = RepackageMsix.Statics.StaticClass.ExtractArgumentsFromExeCmdLine(argsLine);
                        continue;
                    }  
                    if (reg_maybe.KeyName.ToLower().Equals("progid"))
                    {
                        // This is our Entrypoint progIdOfClsid under the HKCR.CLSID.GUID.PROGID
                        progIdOfClsid = reg_maybe.DefaultValueString;
                        continue;
                    } else if (reg_maybe.KeyName.ToLower().Equals("shell"))
                    {
                        localServer32Path = swapSystemFilePath;
                        continue;
                    }

                    
                }

                // No exe server is written when no path was found. AddComExeServerIfUnique reports
                // true only when it really added an entry, so a repeated CLSID produces no
                // duplicate report line.
                if (localServer32Path != null)
                {
                    string workingDirectory = localServer32Path;
                    if ( finalManifestComApp.Extensions.AddComExeServerIfUnique(display_name, clsidGuid, workingDirectory, localServerArgumments, appIdClsid, progIdOfClsid))
                    {
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added Com Server for Clsid " + clsidGuid);
                    }
                }

                // Set unconditionally in this branch, so the Com namespace is declared even when
                // no server was added.
                haveAddedCom = true;

                // The ProgId is added only to an existing Com ComServer with this CLSID that lacks
                // it, and only if no ProgId with that name exists anywhere in the manifest.
                // Without such a server nothing is added.
                if (clsidIssue.progId!= null && !StaticClass.FindAnyComProgIdWithProgId(Current_RepackageMsix.appxmanifest, clsidIssue.progId) )
                {

                    RepackageMsix.IPackage.Com.ComServer? existing = Current_RepackageMsix.appxmanifest.IManifestPackage.FindComServerWithClsid(clsidGuid);
                    if (existing != null && !existing.HasProgIdDefinition(clsidIssue.progId))
                    {
                        RepackageMsix.IPackage.Com.ProgId newCProgId_Definition = new RepackageMsix.IPackage.Com.ProgId(null);
                        newCProgId_Definition.Id = clsidIssue.progId;
                        newCProgId_Definition.Clsid = clsidGuid.ToLower();
                        existing.ProgIds.Add(newCProgId_Definition);
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix,"AppXManifest", "Added Progid for Clsid " + newCProgId_Definition.Id);
                    }
                }

            } else if (!clsidIssue.IsManaged)
            {
                isRegSugestionNeeded = false;
            }

            // Each call takes its flag and the do-not-change-min-version setting, so namespaces
            // are declared only for features actually written above.
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, haveAddedCom, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com4(Current_RepackageMsix, needCOM4Namespace, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com5(Current_RepackageMsix, needCOM5Namespace, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop7(Current_RepackageMsix, haveAddedDesktop7, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            if (needMinOsForLongProgId)
            {
                // SetMinVersionOSAtLeast is evaluated first and always runs. The report note is
                // added only when it reports a change and the local-server report element exists.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.SetMinVersionOSAtLeast("10.0.22000.0") && elSave != null)
                {
                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(elSave,"AppXManifest", "Updated package min OS due to length of ProgId.");
                }
            }

            return isRegSugestionNeeded;
        }

        /// <summary>
        /// Turns a registry-style path into a package VFS path. For example, when
        /// "VFS\System\x.dll" is not an ingredient of the package but "VFS\SystemX64\x.dll" is, the
        /// SystemX64 form is returned; otherwise the converted path is returned unchanged. A null
        /// input returns null.
        /// </summary>
        private string SwapSystemX64ForSystem (string ?comFilePath )
        {
            if (comFilePath != null)
            {
                string returnVFS = RepackageMsix.Statics.StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(comFilePath);
                // Only paths under VFS\System are candidates for the swap, matched
                // case-insensitively.
                if (returnVFS.StartsWith("VFS\\System\\", StringComparison.InvariantCultureIgnoreCase))
                {
                    Ingredient? lengthIngredient_found = Current_RepackageMsix.ingredients.FindIngredientByPackageNameNoSystemSwap(returnVFS);
                    if (lengthIngredient_found == null)
                    {
                        // Replace rewrites every "System" in the path; the result is used only if
                        // an ingredient exists under that exact swapped name.
                        string swappedVFS = (returnVFS.Replace("System", "SystemX64"));
                        Ingredient? lengthIngredient_maybe_found = Current_RepackageMsix.ingredients.FindIngredientByPackageNameNoSystemSwap(swappedVFS);
                        if (lengthIngredient_maybe_found != null)
                        {
                            returnVFS = swappedVFS;
                        }
                    }
                }
                return returnVFS;
            }
            return null;
        }
        /// <summary>
        /// Delegates to the shared ProgId string validator; its false result keeps ProgId elements
        /// out of the manifest above.
        /// </summary>
        private bool IsSupportable_ProgId(string progId)
        {
            return RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ProgId_String(progId);
        }


    }
}
