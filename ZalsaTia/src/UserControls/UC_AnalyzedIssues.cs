/*
 * Applies fixes for analyzed packaging issues by editing the in-memory AppX manifest model held in
 * Current_RepackageMsix, and records each change in the analysis report. The Process methods each
 * work on one AnalyzedIssue: they add COM servers, surrogates and interfaces, set or clear start
 * menu groups, and update IssueFixed. Each one first creates a report element with
 * AnalysisReport_AddToFixesApplied, and AnalysisReport_AddToFixDetail then attaches lines to that
 * element. The smaller helpers rename ProgIDs or remove XML comments left in the manifest.
 * AddConfigurePsf builds a PsfEditor from configuration flags and analysis suggestions, then
 * either shows it as a dialog or applies it directly.
 */
using Microsoft.Win32;
using PsfJson;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Com2;
using RepackageMsix.IPackage.Com4;
using RepackageMsix.IPackage.Desktop7;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap3;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using ZalsaTia.Windows;
using Application = RepackageMsix.IPackage.Foundation.Application;

namespace ZalsaTia.UserControls
{
    public partial class UC_AnalyzedIssues : UserControl
    {
        /// <summary>
        /// Removes at most one comment. It searches the COM servers of each application's Com, then
        /// Com2, then Com4 extensions and deletes the first XML comment that contains ProgIdName,
        /// ignoring case. After one removal nothing more is searched, so a second matching comment
        /// elsewhere stays in place. If man_Applications or an application's Extensions is null,
        /// that part is skipped without error.
        /// </summary>
        private void RemoveCommentWithThisProgIdName(string ProgIdName) 
        {
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (Application application in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (application.Extensions != null)
                    {
                        if (application.Extensions.Com_ApplicationExtensionList != null)
                        {
                            foreach (RepackageMsix.IPackage.Com.ApplicationExtension applicationExtension in application.Extensions.Com_ApplicationExtensionList)
                            {
                                foreach (RepackageMsix.IPackage.Com.ComServer comServer in applicationExtension.ComServerList)
                                {
                                    foreach (string comment in comServer.XmlCommentList)
                                    {
                                        // Both sides are lowered and compared as a substring. So
                                        // "MyApp.Doc" matches a comment that holds "myapp.doc.1",
                                        // and a short ProgIdName can match a longer, unrelated
                                        // one.
                                        if (comment.ToLower().Contains(ProgIdName.ToLower()))
                                        {
                                            comServer.XmlCommentList.Remove(comment);
                                            // Returning right after Remove ends the enumeration of
                                            // the list that was just changed, so no further item
                                            // of the modified list is read.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        // Com2 servers are searched only when no Com comment matched, because a
                        // match has already returned above.
                        if(application.Extensions.Com2_ApplicationExtensionList != null)
                        {
                            foreach (RepackageMsix.IPackage.Com2.ApplicationExtension applicationExtension in application.Extensions.Com2_ApplicationExtensionList)
                            {
                                foreach (RepackageMsix.IPackage.Com2.ComServer comServer in applicationExtension.ComServerList)
                                {
                                    foreach (string comment in comServer.XmlCommentList)
                                    {
                                        if (comment.ToLower().Contains(ProgIdName.ToLower()))
                                        {
                                            comServer.XmlCommentList.Remove(comment);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        if (application.Extensions.Com4_ApplicationExtensionList != null)
                        {
                            foreach (RepackageMsix.IPackage.Com4.ApplicationExtension applicationExtension in application.Extensions.Com4_ApplicationExtensionList)
                            {
                                foreach (RepackageMsix.IPackage.Com4.ComServer comServer in applicationExtension.ComServerList)
                                {
                                    foreach (string comment in comServer.XmlCommentList)
                                    {
                                        if (comment.ToLower().Contains(ProgIdName.ToLower()))
                                        {
                                            comServer.XmlCommentList.Remove(comment);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds a ProgID with every underscore removed. When no viProgId is given, the result is
        /// made to end in a numeric segment. With a viProgId present, progId only loses its
        /// underscores. A null progId is returned as null.
        /// </summary>
        private string GenerateUpdatedProgId(string progId, string viProgId) 
        {
            if(progId != null && viProgId == null)
            {
                string progId2 = progId.Replace("_", "");
                // The last segment is the text after the final dot. Because All on an empty
                // sequence is true, "App." counts as numbered and is returned unchanged.
                // "My_App.Doc.2" gives "MyApp.Doc.2".
                if (progId2.Contains(".") && (progId2.Substring((progId2.LastIndexOf(".") + 1)).All(char.IsDigit)))
                {
                    return progId2;
                } 
                else
                {
                    // No numeric last segment: "My_App.Doc" becomes "MyApp.Doc" and then
                    // "MyApp.Doc.1". "MyApp", which has no dot, becomes "MyApp.1".
                    progId2 += ".1";
                    return progId2;
                }
            }
            else if (progId != null)
            {
                // In this branch viProgId is non-null, so no number is added or removed.
                // "My_App.Doc" gives "MyApp.Doc".
                return progId.Replace("_", "");
            }
            // Reached only when progId is null, so the result is null.
            return progId;
        }

        /// <summary>
        /// Builds the companion ID that has no trailing numeric segment, with underscores removed.
        /// viProgId takes priority. progId is used only when viProgId is null, and if both are null
        /// the result is null.
        /// </summary>
        private string GenerateUpdatedVersionSpecificProgId(string progId, string viProgId)
        {
            if(viProgId != null)
            {
                string viProgId2 = viProgId.Replace("_", "");
                // progId.Equals(viProgId) compares the raw values, underscores included, so the
                // number is dropped only when both arguments are identical. For example, both
                // "My_App.Doc.3" gives "MyApp.Doc". With progId "MyApp.Doc.3" and viProgId
                // "My_App.Doc.3", the result is "MyApp.Doc.3".
                if (progId != null && progId.Equals(viProgId) && viProgId2.Contains(".") && (viProgId2.Substring((viProgId2.LastIndexOf(".") + 1)).All(char.IsDigit)))
                {
                    return viProgId2.Substring(0,viProgId2.LastIndexOf("."));
                }
                else
                {
                    // A viProgId that differs from progId keeps its segments and only loses
                    // underscores: "My_App.Doc" gives "MyApp.Doc".
                    return viProgId2;
                }
            }
            else if (progId != null)
            {
                // Without viProgId the ID comes from progId. "App.Doc.1" gives "App.Doc",
                // "App.Doc" stays as it is, and "App." gives "App".
                string progId2 = progId.Replace("_", "");
                if (progId2.Contains(".") && (progId2.Substring((progId2.LastIndexOf(".") + 1)).All(char.IsDigit)))
                {
                    return progId2.Substring(0, progId2.LastIndexOf("."));
                }
                else
                {
                    return progId2;
                }
            }
            // Reached only when both arguments are null.
            return viProgId;
        }
        /// <summary>
        /// Registers each listed CLSID as an exe COM server on one chosen application. The text
        /// that CreateComExeServer returns is attached to a single "ComClsidInProcWithExe" report
        /// entry. A managed CLSID marks the issue as not fixable and makes the call return false.
        /// </summary>
        private bool ProcessComClsidExeViaInProcNeedingManifestRegistration(AnalyzedIssue boundItem)
        {
            bool ret = true;
            if (!boundItem.IssueFixed && !boundItem.IssueNotFixableAtCurrent && boundItem.AnalyzedFixable_Com_InProcServerWith_Exe_IssueList.Count > 0)
            {
                // One report element serves every CLSID of this call. It is created before the
                // loop, so it exists even if no entry ends up adding text.
                XmlElement FixReport = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("ComClsidInProcWithExe", "The following COM CLSID entries were added");
                // Looked up once outside the loop, so when a PSF FTA/COM application exists, every
                // CLSID in the list goes to that same application.
                Application PsfFtaManifestApplication = StaticClass.FindPsfFtaComManifestApplication(Current_RepackageMsix.appxmanifest.IManifestPackage);
                foreach (AnalyzedClsid analyzedClsid in boundItem.AnalyzedFixable_Com_InProcServerWith_Exe_IssueList)
                {
                    try
                    {
                        // A managed entry sets ret to false for the whole call, but the loop goes
                        // on, so later native CLSIDs in the same list are still registered.
                        if (analyzedClsid.IsManaged)
                        {
                            ret = false;
                            boundItem.IssueNotFixableAtCurrent = true;
                            boundItem.WhyIssueNotFixable = "Work in progress on this unusual situation (managed com + inproc exe).";
                        }
                        else
                        {

                            // The application is chosen in this order: the PSF FTA/COM
                            // application, then an application that already defines this CLSID,
                            // then FindOrMakeDummyApp. For example, with no PSF application and
                            // the CLSID defined in a second application, that second application
                            // is used.
                            Application FoundTempApp = IPackage.FindManifestApplicationByComClsidDefinition(Current_RepackageMsix.appxmanifest.IManifestPackage, analyzedClsid.clsid_guid);
                            Application AppToUse;
                            if(PsfFtaManifestApplication != null)
                            {
                                AppToUse = PsfFtaManifestApplication;
                            }
                            else if(FoundTempApp != null)
                            {
                                AppToUse = FoundTempApp;
                            }
                            else
                            {
                                AppToUse = FindOrMakeDummyApp();
                            }

                            // The isWow flag goes to the entry point's constructor, and the CLSID,
                            // exe path and display name come from the analyzed entry. Only a
                            // non-null, non-empty result is written to the report under
                            // "AppXManifest".
                            var ComExe = CreateComExeServer(AppToUse, new RepackageMsix.Interfaces.RegistryFTAShellExEntryPoint(analyzedClsid.isWow) { Clsid = analyzedClsid.clsid_guid, filepathtoexe = analyzedClsid.filepath, DisplayName = analyzedClsid.display_name });
                            if (ComExe != null && ComExe.Length > 0)
                            {
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(FixReport, "AppXManifest", ComExe);
                            }
                        }
                    }
                    catch (Exception anyError)
                    {
                        // An exception for one CLSID is logged and that CLSID is skipped. ret is
                        // not changed, so a failed entry on its own does not make the call return
                        // false.
                        ZalsaTia_PROVIDER.EventWriteOtherError("Error fixing Missing COM Registration InProc with Exe.", anyError.Message);
                    }
                }
            }

            // This is assigned on every path. When the block above was skipped because the issue
            // was already fixed or already marked not fixable, IssueFixed ends up true.
            boundItem.IssueFixed = ret;
            return ret;
        }

        /// <summary>
        /// Turns registration-free COM component manifests found by analysis into package
        /// registrations. COM classes in DLLs become surrogate servers on the first application.
        /// Interface proxy stubs become package-level interface entries when their type library is
        /// present. Afterwards the Com and Com2 namespaces are requested as needed, and the method
        /// returns IssueFixed.
        /// </summary>
        private bool ProcessRegistrationFreeCom_Issue(AnalyzedIssue boundItem)
        {
            bool UpdateComNameSpace = false;
            bool UpdateCom2NameSpace = false;
            if (!boundItem.IssueFixed)
            {
                string fixDetail = "";
                // IssueFixed starts as true and is cleared only by an exe-hosted class. A DLL
                // class whose surrogate add returns false still leaves it true. Setting
                // UpdateComNameSpace here requests the Com namespace whenever this block runs.
                boundItem.IssueFixed = true;
                UpdateComNameSpace = true;
                foreach (AnalyzedRegistrationFreeComs analyzedRegistrationFreeComs in boundItem.Analyzed_RegistrationFreeComs_IssueList)
                {
                    foreach (RepackageMsix.Analysis.RegistrationFreeCom.Component_Manifest component_Manifest in analyzedRegistrationFreeComs.ComponentManifests)
                    {
                        
                        foreach (RepackageMsix.Analysis.RegistrationFreeCom.AssemblyFile assemblyFile in component_Manifest.AssemblyFileList)
                        {
                            foreach (RepackageMsix.Analysis.RegistrationFreeCom.AssemblyFileComClass assemblyFileComClass in assemblyFile.comclassList)
                            {
                                // A class that is already registered as a surrogate or as an exe
                                // server is left alone, so running the method again does not add
                                // it twice.
                                if (IPackage.FindComSurrogateByClsidDefinition(Current_RepackageMsix.appxmanifest.IManifestPackage, assemblyFileComClass.clsid) == null && IPackage.FindComExeServerByClsidDefinition(Current_RepackageMsix.appxmanifest.IManifestPackage, assemblyFileComClass.clsid) == null)
                                {
                                    // This check ignores case, so "Tool.EXE" counts. An exe class
                                    // gets no surrogate and leaves the issue open.
                                    if (assemblyFile.Name.ToLower().EndsWith(".exe"))
                                    {
                                        boundItem.IssueFixed = false;
                                    }
                                    else
                                    {
                                        Application applicationToUse;
                                        // When there is no Applications element, one is created
                                        // holding the application from FindOrMakeDummyApp, so
                                        // index 0 below always exists.
                                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                                        {
                                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, Current_RepackageMsix.GetTempFolder());
                                            var app = FindOrMakeDummyApp();
                                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Add(app);
                                        }

                                        // Every surrogate goes to the first application, whichever
                                        // application uses the component.
                                        applicationToUse = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0];

                                        // Created when missing so that
                                        // AddComSurrogateServerIfUnique has an extensions object
                                        // to add to.
                                        if(applicationToUse.Extensions == null)
                                        {
                                            applicationToUse.Extensions = new ApplicationExtensions(null);
                                        }

                                        // The folder part keeps its closing backslash, and a
                                        // manifest at the package root has none. For example
                                        // "VFS\\ProgramFilesX64\\App\\app.manifest" gives
                                        // "VFS\\ProgramFilesX64\\App\\", and the DLL name is then
                                        // appended to it.
                                        string fileReferenceWithoutName = component_Manifest.PackageRelativeFilename.Substring(0, component_Manifest.PackageRelativeFilename.LastIndexOf("\\") + 1);
                                        // Every surrogate added here gets "STA".
                                        string threadingModel = "STA";
                                        // Substring(1, Length - 2) removes the first and last
                                        // characters, the braces, and the result is lowered:
                                        // "{AB12-CD34}" gives "ab12-cd34". Only a true return adds
                                        // a line to fixDetail.
                                        if
                                        (
                                            applicationToUse.Extensions
                                                .AddComSurrogateServerIfUnique(assemblyFileComClass.name, assemblyFileComClass.clsid.Substring(1, assemblyFileComClass.clsid.Length - 2).ToLower(), fileReferenceWithoutName + assemblyFile.Name, threadingModel, null, null, "RegistrationFreeCom Surrogate Fixup")
                                        )
                                        {
                                            // Report lines keep the braced CLSID and end in CRLF.
                                            // The whole text is passed to the report as one block
                                            // after the loops finish.
                                            fixDetail += "Added Surrogate " + assemblyFileComClass.clsid + " for " + assemblyFileComClass.name + " in " + assemblyFile.Name + "\r\n";
                                        }
                                    }
                                }
                            }
                        }

                        // A proxy-stub interface is skipped when its IID is already registered as
                        // a Com or a Com4 interface.
                        foreach (RepackageMsix.Analysis.RegistrationFreeCom.AssemblyFileComInterfaceProxyStubClass assemblyFileComInterfaceProxyStubClass in component_Manifest.cominterfaceproxystubclassList)
                        {
                            if (IPackage.FindComInterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, assemblyFileComInterfaceProxyStubClass.Iid) == null && IPackage.FindCom4InterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, assemblyFileComInterfaceProxyStubClass.Iid) == null)
                            {
                                // PackageExtensions is created when missing, before either branch
                                // below reads from it.
                                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                                {
                                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                }

                                // ToUpper makes the test ignore the case of the stored GUID,
                                // because the constant is already in upper case. A null
                                // ProxyStubClsid32 goes to the else branch.
                                if (assemblyFileComInterfaceProxyStubClass.ProxyStubClsid32 != null && assemblyFileComInterfaceProxyStubClass.ProxyStubClsid32.ToUpper() == "{00020424-0000-0000-C000-000000000046}") //Check is for universal proxy stub which used a dll we can't parse easily 
                                {
                                    // An entry is added only when the type library named by Tlbid
                                    // is found. Otherwise the interface gets no entry and neither
                                    // namespace flag is set for it.
                                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.FindComTypeLib(assemblyFileComInterfaceProxyStubClass.Tlbid))
                                    {
                                        // In this branch the proxy stub is registered with
                                        // oleaut32.dll and the flag true. The returned text is
                                        // appended to fixDetail as it is, so its wording and any
                                        // line ending come from
                                        // AddComInterfaceIdAndOptionallyProxyStub.
                                        fixDetail += Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.AddComInterfaceIdAndOptionallyProxyStub(assemblyFileComInterfaceProxyStubClass.Iid.Substring(1, assemblyFileComInterfaceProxyStubClass.Iid.Length - 2).ToLower(), assemblyFileComInterfaceProxyStubClass.ProxyStubClsid32.Substring(1, assemblyFileComInterfaceProxyStubClass.ProxyStubClsid32.Length - 2).ToLower(), true, "oleaut32.dll", null, Current_RepackageMsix.GetTempFolder(), assemblyFileComInterfaceProxyStubClass.Tlbid, "RegistrationFreeCom UniversalProcy Fixup");
                                        UpdateComNameSpace = true;
                                        UpdateCom2NameSpace = true;
                                    }
                                }
                                else
                                {
                                    if(Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.FindComTypeLib(assemblyFileComInterfaceProxyStubClass.Tlbid)){
                                        // Any other proxy stub is registered with the interface's
                                        // own Name as the file and the flag false. The IID and
                                        // ProxyStubClsid32 are stripped of braces and lowered in
                                        // the same way.
                                        fixDetail += Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.AddComInterfaceIdAndOptionallyProxyStub(assemblyFileComInterfaceProxyStubClass.Iid.Substring(1, assemblyFileComInterfaceProxyStubClass.Iid.Length - 2).ToLower(), assemblyFileComInterfaceProxyStubClass.ProxyStubClsid32.Substring(1, assemblyFileComInterfaceProxyStubClass.ProxyStubClsid32.Length - 2).ToLower(), false, assemblyFileComInterfaceProxyStubClass.Name, null, Current_RepackageMsix.GetTempFolder(), assemblyFileComInterfaceProxyStubClass.Tlbid, "RegistrationFreeCom If2Local Fixup");
                                        UpdateComNameSpace = true;
                                        UpdateCom2NameSpace = true;
                                    }
                                }
                                
                            }
                        }

                        // External proxy-stub entries pass one combined test: only the universal
                        // proxy stub with a type library that is found gets registered. Every
                        // other external entry gets no entry.
                        foreach (RepackageMsix.Analysis.RegistrationFreeCom.AssemblyFileComInterfaceExternalProxyStubClass assemblyFileComInterfaceExternalProxyStubClass in component_Manifest.cominterfaceexternalproxystubclassList)
                        {
                            if (IPackage.FindComInterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, assemblyFileComInterfaceExternalProxyStubClass.Iid) == null && IPackage.FindCom4InterfaceByIid(Current_RepackageMsix.appxmanifest.IManifestPackage, assemblyFileComInterfaceExternalProxyStubClass.Iid) == null)
                            {
                                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                                {
                                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                }

                                if (assemblyFileComInterfaceExternalProxyStubClass.ProxyStubClsid32 != null && assemblyFileComInterfaceExternalProxyStubClass.ProxyStubClsid32.ToUpper() == "{00020424-0000-0000-C000-000000000046}" && (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.FindComTypeLib(assemblyFileComInterfaceExternalProxyStubClass.Tlbid)))
                                {
                                    fixDetail += Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.AddComInterfaceIdAndOptionallyProxyStub(assemblyFileComInterfaceExternalProxyStubClass.Iid.Substring(1, assemblyFileComInterfaceExternalProxyStubClass.Iid.Length - 2).ToLower(), assemblyFileComInterfaceExternalProxyStubClass.ProxyStubClsid32.Substring(1, assemblyFileComInterfaceExternalProxyStubClass.ProxyStubClsid32.Length - 2).ToLower(), true, "oleaut32.dll", null, Current_RepackageMsix.GetTempFolder(), assemblyFileComInterfaceExternalProxyStubClass.Tlbid, "RegistrationFreeCom UniversalProxy Fixup");
                                    UpdateComNameSpace = true;
                                    UpdateCom2NameSpace = true;
                                }
                            }
                        }
                    }
                }
                // A report entry is written only when some step produced text, so a run that added
                // nothing leaves no "RegistrationFreeCom" entry.
                if (fixDetail.Length > 0)
                {
                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("RegistrationFreeCom", fixDetail);
                }
            }
            // Both namespace calls run on every path, together with the minimum-version setting.
            // When the issue was already fixed, both flags are still false at this point.
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, UpdateComNameSpace, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com2(Current_RepackageMsix, UpdateCom2NameSpace, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            // The stored flag is returned, so an issue that was fixed earlier returns true with no
            // manifest changes.
            return boundItem.IssueFixed;
        }

        /// <summary>
        /// The four wrappers differ only in the object-type word they pass to
        /// FindRemoveSkippedCommentFromExtension.
        /// </summary>
        private void FindRemoveProxyStubCommentFromExtension(RepackageMsix.AppXManifest appxmanifest, string Id)
        {
            FindRemoveSkippedCommentFromExtension(appxmanifest, "ProxyStub", Id);
        }
        private void FindRemoveTypeLibCommentFromExtension(RepackageMsix.AppXManifest appxmanifest, string Id)
        {
            FindRemoveSkippedCommentFromExtension(appxmanifest, "TypeLib", Id);

        }
        private void FindRemoveInterfaceCommentFromExtension(RepackageMsix.AppXManifest appxmanifest, string Id)
        {
            FindRemoveSkippedCommentFromExtension(appxmanifest, "Interface", Id);

        }
        /// <summary>
        /// Because the type word is matched without regard to case, "ClsId" also matches comments
        /// that write "CLSID".
        /// </summary>
        private void FindRemoveClsIdCommentFromExtension(RepackageMsix.AppXManifest appxmanifest, string Id)
        {
            FindRemoveSkippedCommentFromExtension(appxmanifest, "ClsId", Id);
        }
        /// <summary>
        /// Deletes the first comment under the package-level extensions that contains "Skipped"
        /// with that exact casing, the type word in any case, and the Id with its exact casing. For
        /// example, a comment holding "Skipped", "TYPELIB" and the Id matches ObjType "TypeLib".
        /// One that writes "skipped" in lower case does not match.
        /// </summary>
        private void FindRemoveSkippedCommentFromExtension(RepackageMsix.AppXManifest appxmanifest, string ObjType, string Id)
        {
            // A null anywhere in this chain makes the call do nothing.
            if (appxmanifest != null && appxmanifest.IManifestPackage != null && appxmanifest.IManifestPackage.man_PackageExtensions != null && appxmanifest.IManifestPackage.man_PackageExtensions.XmlCommentList != null)
            {
                foreach (string comment in appxmanifest.IManifestPackage.man_PackageExtensions.XmlCommentList)
                {
                    if
                    (
                        comment.Contains("Skipped")
                        && comment.ToLower().Contains(ObjType.ToLower())
                        && comment.Contains(Id)
                    )
                    {
                        appxmanifest.IManifestPackage.man_PackageExtensions.XmlCommentList.Remove(comment);
                        // Stops after one removal, so more matching comments need further calls.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a PsfEditor with options from the configuration and ticks fixups from
        /// configuration flags and analysis suggestions. When BeAgressive is false it shows the
        /// editor as a modal dialog. Otherwise it applies the changes at OnStage with no dialog.
        /// sender must be a Button, since both paths cast it to disable it.
        /// </summary>
        private void AddConfigurePsf(object sender, bool BeAgressive, MainConfigOperationalRequests MainConfigOperationalRequests, AnalyzedJavaVersion AnalyzedJavaVersion = null, AutoFixStage OnStage = AutoFixStage.None)
        {
            // Added based on earliear analysis and defaults etc.
            PsfEditor PsfEditor = new PsfEditor(Current_RepackageMsix, true, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion, MainConfigOperationalRequests.AutoSkipAddVCRuntimesForPsf,MainConfigOperationalRequests.AutoDisableShortcutsToDesktop);

            // The auto portions as selected
            if (MainConfigOperationalRequests.AutoUseDebugPsf)
            {
                // No step in this method clears a box, so whatever state PsfEditor starts with
                // stays when an option is off.
                PsfEditor.UsePsfDebugBuild.IsChecked = true;
            }
            if (MainConfigOperationalRequests.AutoSkipConsoleApps)
            {
                PsfEditor.RT_ExcludeConsoleApps.IsChecked = true;
            }
            if (MainConfigOperationalRequests.AutoUseTraceMonitor)
            {
                PsfEditor.InjectTrace.IsChecked = true;
                PsfEditor.InjectMonitor.IsChecked = true;
            }
            // AutoSkipFrf takes priority over both AutoAddFRF and the analysis suggestion.
            if (MainConfigOperationalRequests.AutoSkipFrf == false)
            {
                if (MainConfigOperationalRequests.AutoAddFRF || Current_RepackageMsix.analysis.Suggest_FileRedirectionFixup)
                {
                    if (BeAgressive)
                    {
                        ZalsaTia_PROVIDER.EventWriteOtherInfo("ApplyAllFixes:AddConfigurePSF.", "Need FRF/MFR");
                    }
                    // Only one of MFR or file redirection is ticked here; MFR is chosen when the
                    // replace option is set.
                    if (MainConfigOperationalRequests.IfPsfFile_ReplaceFrfWithMfr)
                    {
                        PsfEditor.InjectMFR.IsChecked = true;
                    }
                    else
                    {
                        PsfEditor.InjectFileRedirection.IsChecked = true;
                    }
                }
            }
            // AutoOverrideOnIlv is tested against null, so only an explicit false selects index 1.
            // Both null and true select index 0.
            if (MainConfigOperationalRequests.AutoOverrideOnIlv != null && MainConfigOperationalRequests.AutoOverrideOnIlv == false)
            {
                PsfEditor.MfrIlvAwareComboBox.SelectedIndex = 1;
            }
            else
            {
                PsfEditor.MfrIlvAwareComboBox.SelectedIndex = 0;
            }
            if (!MainConfigOperationalRequests.AutoSkipDynDll)
            {
                if (MainConfigOperationalRequests.AutoAddDynDll || Current_RepackageMsix.analysis.Suggest_DynamicLibraryFixup)
                {
                    // AutoAddDynDll is not enough on its own. With AutoAddDynDll true, no
                    // suggestion and BeAgressive false, the box stays clear. A suggestion ticks it
                    // in either mode.
                    if (BeAgressive || Current_RepackageMsix.analysis.Suggest_DynamicLibraryFixup)
                    {
                        if(BeAgressive)
                        {
                            ZalsaTia_PROVIDER.EventWriteOtherInfo("ApplyAllFixes:AddConfigurePSF.", "Add DynDll");
                        }
                        PsfEditor.InjectDynamicLibrary.IsChecked = true;
                    }
                }
            }
            bool AddRegLegacy = false;

            if (MainConfigOperationalRequests.IfPsfLauncher_AddRegLeg)
            {
                AddRegLegacy = true;
            }

            // The outcome follows this chain. AutoAddRegLeg true gives true. Otherwise,
            // AutoSkipRegLeg false gives true. Only AutoAddRegLeg false together with
            // AutoSkipRegLeg true gives false.
            if (MainConfigOperationalRequests.AutoAddRegLeg)
            {
                AddRegLegacy = true;
            }
            else if (!MainConfigOperationalRequests.AutoSkipRegLeg)
            {
                AddRegLegacy = true;
            }
            else
            {
                AddRegLegacy = false;
            }

            if (AddRegLegacy)
            {
                ZalsaTia_PROVIDER.EventWriteOtherInfo("ApplyAllFixes:AddConfigurePSF.", "Add RegLegacy");
                PsfEditor.InjectRegLegacy.IsChecked = true;
                // Defaults are added only to an empty list, so existing items are kept and a
                // second call does not repeat them.
                if (PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Count == 0)
                {
                    // This adds six items in order. First come five remediation items: HKLM
                    // DENY_WRITE, HKLM ENABLE, HKCU DENY_ALL_ACCESS, HKCU BACK_UP_AND_WRITE, and a
                    // typed HKLM ALWAYS_ALLOW_WRITE. The last is a log filter with no hive set.
                    var action_0 = new RegLegacyItem();
                    action_0.type = JConfig_FixupConfig_RegLegacyFixups_Types.Action;
                    action_0.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
                    action_0.pattern = ".*";
                    action_0.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.DENY_WRITE;
                    PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Add(action_0);

                    var action_1 = new RegLegacyItem();
                    action_1.type = JConfig_FixupConfig_RegLegacyFixups_Types.Action;
                    action_1.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
                    action_1.pattern = ".*";
                    action_1.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.ENABLE;
                    PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Add(action_1);

                    var action_2 = new RegLegacyItem();
                    action_2.type = JConfig_FixupConfig_RegLegacyFixups_Types.Action;
                    action_2.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU;
                    action_2.pattern = ".*";
                    action_2.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.DENY_ALL_ACCESS;
                    PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Add(action_2);

                    var action_3 = new RegLegacyItem();
                    action_3.type = JConfig_FixupConfig_RegLegacyFixups_Types.Action;
                    action_3.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU;
                    action_3.pattern = ".*";
                    action_3.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.BACK_UP_AND_WRITE;
                    PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Add(action_3);

                    var typed_1 = new RegLegacyItem();
                    typed_1.type = JConfig_FixupConfig_RegLegacyFixups_Types.TypedFixup;
                    typed_1.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
                    typed_1.pattern = ".*";
                    typed_1.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.ALWAYS_ALLOW_WRITE;
                    PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Add(typed_1);

                    var log = new RegLegacyItem();
                    log.type = JConfig_FixupConfig_RegLegacyFixups_Types.LogFilter;
                    PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Add(log);

                }
                // This runs after the defaults whether or not they were added, so each call with
                // this option on adds one more HKCU log filter.
                if (MainConfigOperationalRequests.AutoAddRegHKLM2HKCU == true)
                {
                    var log = new RegLegacyItem();
                    log.type = JConfig_FixupConfig_RegLegacyFixups_Types.LogFilter;
                    log.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU;
                    PsfEditor.UC_RegLegacyConfigInstance.ConfigItems.Add(log);
                }
                if (AnalyzedJavaVersion != null)
                {
                    // A major version of 0 leaves the blocker unticked, but all three numbers are
                    // still copied, so "0" is written to MajorVersion.
                    if (AnalyzedJavaVersion.majorVersion != 0)
                    {
                        PsfEditor.UC_RegLegacyConfigInstance.EnableJavaBlocker.IsChecked = true;
                    }
                    PsfEditor.UC_RegLegacyConfigInstance.MajorVersion = AnalyzedJavaVersion.majorVersion.ToString();
                    PsfEditor.UC_RegLegacyConfigInstance.MinorVersion = AnalyzedJavaVersion.minorVersion.ToString();
                    PsfEditor.UC_RegLegacyConfigInstance.UpdateVersion = AnalyzedJavaVersion.updateVersion.ToString();
                }
                // Called after every change above, so the view shows the items that were added.
                PsfEditor.UC_RegLegacyConfigInstance.ViewRefresh();
            }
            if (!MainConfigOperationalRequests.AutoSkipEnvVar)
            {
                // Environment variable fixup comes only from the analysis suggestion; there is no
                // configuration option that forces it on.
                if (Current_RepackageMsix.analysis.Suggest_EnvVarFixup)
                {
                    if (BeAgressive)
                    {
                        ZalsaTia_PROVIDER.EventWriteOtherInfo("ApplyAllFixes:AddConfigurePSF.", "Need EnvVar");
                    }
                    PsfEditor.InjectEnvVar.IsChecked = true;
                }
            }
            // WaitForDebugger needs aggressive mode, the debug build and the wait option all
            // together.
            if (BeAgressive && MainConfigOperationalRequests.AutoUseDebugPsf && MainConfigOperationalRequests.AutoAddWaitForDebugger)
            {
                ZalsaTia_PROVIDER.EventWriteOtherInfo("ApplyAllFixes:AddConfigurePSF.", "Need WaitForDebuggerFixup");
                PsfEditor.InjectWaitForDebugger.IsChecked = true;
            }
            // FTA/COM is ticked from the analysis alone, whatever the configuration says.
            if (Current_RepackageMsix.analysis.Suggest_FtaComFixup)
            {
                PsfEditor.InjectPsfFtaCom.IsChecked = true;
            }

            PsfEditor.ShowInTaskbar = true;
            // On the interactive path the button is disabled and the PSF tab shown only when
            // DidRequestChange is set, so a dialog closed without changes leaves the button
            // usable.
            if (!BeAgressive)
            {
                PsfEditor.ShowDialog();
                // Copied back whether or not a change was requested.
                Current_RepackageMsix.UsedDebug = PsfEditor.UsedDebug;

                if (PsfEditor.DidRequestChange)
                {
                    ((Button)sender).IsEnabled = false;
                    // The cast requires the application's main window to be a MainWindow.
                    MainWindow appWindow = ((MainWindow)System.Windows.Application.Current.MainWindow);
                    appWindow.TabPsf.Visibility = Visibility.Visible;
                    appWindow.Display_Tab_Psf();
                    UpdateDisplay();
                }
            }
            else
            {
                // On the aggressive path ApplyChanges runs without a dialog. The button and the
                // tab are always updated here, and UpdateDisplay is not called.
                ZalsaTia_PROVIDER.EventWriteOtherInfo("ApplyAllFixes:AddConfigurePSF.", "Applying Changes");
                PsfEditor.ApplyChanges(OnStage);
                ((Button)sender).IsEnabled = false;
                MainWindow appWindow = ((MainWindow)System.Windows.Application.Current.MainWindow);
                appWindow.TabPsf.Visibility = Visibility.Visible;
                appWindow.Display_Tab_Psf();
            }
            // Runs after either path, so the list reflects the editor's effect.
            NeedsPsfListView.Items.Refresh();
        }

        /// <summary>
        /// IssueFixed is set only when the list method reports a change. This method returns true
        /// on every path, so the outcome is visible only in IssueFixed.
        /// </summary>
        private bool ProcessAppUsedFoldersInStartMenu(AnalyzedIssue boundItem)
        {
            if(!boundItem.IssueFixed && ProcessAppUsedFoldersList(boundItem.AnalyzedStartMenuFolderList))
            {
                boundItem.IssueFixed = true;
            }
            return true;

        }

        /// <summary>
        /// For each folder entry that did not come from a folder target, finds the applications
        /// whose shortcut file name or display name equals the shortcut name without its extension.
        /// It then sets TopFolder as the Uap3 VisualGroup, moving an older Uap visual element into
        /// a new Uap3 one when needed. It returns true when at least one application was changed.
        /// </summary>
        private bool ProcessAppUsedFoldersList(List<AnalyzedStartMenuFolder> AnalyzedStartMenuFolderList)
        {
            bool ret = false;
            if (AnalyzedStartMenuFolderList.Count > 0)
            {
                // The report element is created whenever the list is non-empty, even if no
                // application ends up matching.
                XmlElement FixReport = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("StartMenuFolder", "The following shortcuts have start menu folders added:");
                foreach (AnalyzedStartMenuFolder analyzedStartMenuFolder in AnalyzedStartMenuFolderList)
                {
                    // Entries flagged WasFromFolderTarget are skipped entirely.
                    if (!analyzedStartMenuFolder.WasFromFolderTarget)
                    {
                        string ShortcutWithoutExe = analyzedStartMenuFolder.Shortcut;
                        if (ShortcutWithoutExe.Contains("."))
                        {
                            // The name is cut at the first dot: "App.v2.lnk" gives "App".
                            // ProcessSingleStartMenuHasFolder cuts at the last dot instead.
                            ShortcutWithoutExe = ShortcutWithoutExe.Substring(0, ShortcutWithoutExe.IndexOf("."));
                        }
                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
                        {
                            foreach (Application application in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                            {
                                // Reset for each application, so every application is judged
                                // separately and one entry can update several applications.
                                bool DidFindMatch = false;
                                if (application.Extensions != null)
                                {
                                    foreach (RepackageMsix.IPackage.Desktop7.ApplicationExtension applicationExtension in application.Extensions.Desktop7_ExtensionsList)
                                    {
                                        if (applicationExtension.Category == "windows.shortcut")
                                        {
                                            foreach (RepackageMsix.IPackage.Desktop7.Shortcut shortcut in applicationExtension.ShortcutList)
                                            {
                                                // Takes the part after the last backslash and then
                                                // cuts it at the first dot: "Menu\\Tools\\App.lnk"
                                                // gives "App.lnk" and then "App". Equals below is
                                                // exact and case-sensitive.
                                                var ShortcutFileWithoutExeOrLocation = shortcut.File.Substring(shortcut.File.LastIndexOf("\\") + 1);
                                                ShortcutFileWithoutExeOrLocation = ShortcutFileWithoutExeOrLocation.Substring(0, ShortcutFileWithoutExeOrLocation.IndexOf("."));
                                                // This compares with ShortcutWithoutExe.
                                                if (ShortcutFileWithoutExeOrLocation.Equals(ShortcutWithoutExe))
                                                {
                                                    DidFindMatch = true;
                                                    // break leaves only the shortcut loop. Other
                                                    // extensions are still scanned, and DidFindMatch
                                                    // stays true.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The Uap3 display name is checked only when the application has
                                // no Uap element, because of the else if.
                                if (application.Uap_VisualElementsChoice != null)
                                {
                                    if (application.Uap_VisualElementsChoice.DisplayName.Equals(ShortcutWithoutExe))
                                    {
                                        DidFindMatch = true;
                                    }
                                }
                                else if (application.Uap3_VisualElementsChoice != null)
                                {
                                    if (application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Equals(ShortcutWithoutExe))
                                    {
                                        DidFindMatch = true;
                                    }
                                }

                                if (DidFindMatch == true)
                                {
                                    // An application with the older Uap element gets a new Uap3
                                    // element that wraps it and takes the group. The Uap field is
                                    // then cleared, so only the Uap3 form remains.
                                    if (application.Uap_VisualElementsChoice != null)
                                    {
                                        RepackageMsix.IPackage.Uap3.VisualElementsChoice clone = new RepackageMsix.IPackage.Uap3.VisualElementsChoice(null);

                                        clone.Uap_VisualElementsChoice = application.Uap_VisualElementsChoice;
                                        // The move to Uap3 happens even when TopFolder is null.
                                        // VisualGroup then stays unset, and the second report line
                                        // names an empty folder.
                                        if (analyzedStartMenuFolder.TopFolder != null)
                                        {
                                            clone.VisualGroup = analyzedStartMenuFolder.TopFolder;
                                        }

                                        application.Uap3_VisualElementsChoice = clone;
                                        application.Uap_VisualElementsChoice = null;
                                        ret = true;
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(FixReport, "AppXManifest", "Migrated VisualElementsChoice to Uap3:VisualElementChoice for " + ShortcutWithoutExe);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(FixReport, "AppXManifest", "Added folder " + analyzedStartMenuFolder.TopFolder + " to shortcut " + ShortcutWithoutExe);
                                    }
                                    else if (application.Uap3_VisualElementsChoice != null && analyzedStartMenuFolder.TopFolder != null)
                                    {
                                        // An existing Uap3 element is changed only when TopFolder
                                        // is non-null, and any earlier group is replaced.
                                        application.Uap3_VisualElementsChoice.VisualGroup = analyzedStartMenuFolder.TopFolder;
                                        ret = true;
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(FixReport, "AppXManifest", "Added folder " + analyzedStartMenuFolder.TopFolder + " to shortcut " + ShortcutWithoutExe);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Clears the start menu group of each shortcut listed in the issue, which the report
        /// describes as the only one in its folder. It also clears the group on related entry-point
        /// applications that have the same display name, and adds report lines for them.
        /// </summary>
        private bool ProcessSingleStartMenuHasFolder(AnalyzedIssue boundItem)
        {
            bool FixResult = true;
            // Runs only when the issue is not yet fixed and the list has entries. The report
            // element is created before any match is known.
            if (!boundItem.IssueFixed && boundItem.AnalyzedStartMenuFolderList.Count > 0)
            {
                XmlElement FixReport = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("StartMenuFolder", "Removing the start menu folder for the following shortcut because it is the only one.");
                foreach (AnalyzedStartMenuFolder analyzedStartMenuFolder in boundItem.AnalyzedStartMenuFolderList)
                {
                    string ShortcutWithoutExe = analyzedStartMenuFolder.Shortcut;
                    if (ShortcutWithoutExe.Contains("."))
                    {
                        // The name is cut at the last dot: "App.v2.lnk" gives "App.v2".
                        ShortcutWithoutExe = ShortcutWithoutExe.Substring(0, ShortcutWithoutExe.LastIndexOf("."));
                    }
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (Application application in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            // Only Uap3 elements are checked, because VisualGroup lives there. An
                            // application that has only a Uap element is not changed.
                            if (application.Uap3_VisualElementsChoice != null && application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Equals(ShortcutWithoutExe))
                            {
                                application.Uap3_VisualElementsChoice.VisualGroup = null;
                                // Set on the first match. When nothing matches, IssueFixed stays
                                // false while FixResult stays true.
                                boundItem.IssueFixed = true;
                                // Walks the analysis entry points that have a manifest entry, and
                                // on each related application with the same display name writes a
                                // report line and clears its group.
                                foreach (AnalyzedPotentialEntryPoints analyzedPotentialEntryPoints in Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList)
                                {
                                    if (analyzedPotentialEntryPoints.HasManifestEntry && analyzedPotentialEntryPoints.RelevantManifestApplicationList != null)
                                    {
                                        foreach (Application application1 in analyzedPotentialEntryPoints.RelevantManifestApplicationList)
                                        {
                                            if (application1.Uap3_VisualElementsChoice != null && application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Equals(ShortcutWithoutExe))
                                            {
                                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(FixReport, "AppXManifest", "Removed "+ application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName+" start menu group " + application1.Uap3_VisualElementsChoice.VisualGroup);
                                                application1.Uap3_VisualElementsChoice.VisualGroup = null;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // FixResult is never changed from true; IssueFixed carries the outcome.
            return FixResult;
        }
    }
}
