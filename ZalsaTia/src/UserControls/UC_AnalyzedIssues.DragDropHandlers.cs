/*
 * Repairs drag-and-drop shell extension handlers that the analysis found in the registry for file
 * types but missing from the package manifest; this part of the UC_AnalyzedIssues control does
 * that work. For each unmatched, supportable registry entry point it picks a manifest application,
 * makes sure a file type association exists for the extension, and adds a Desktop9 drag-drop
 * context menu handler for the CLSID. If another application defines the CLSID's COM server, that
 * server definition is moved onto the chosen application; if no application defines it, a
 * surrogate or exe server is created. Each manifest change is logged to one fix-detail record, and
 * nullable flags set in the loop decide at the end which namespace definitions are requested.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Desktop7;
using RepackageMsix.Statics;
using RepackageMsix;
using PsfJson;
using RepackageMsix.IPackage.Com;
using System.Collections.Generic;
using IPackage = RepackageMsix.IPackage;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UC_AnalyzedIssues.xaml
    /// </summary>
    public partial class UC_AnalyzedIssues : UserControl
    {
        /// <summary>
        /// Applies the fix for one bound issue and returns its IssueFixed state. It edits
        /// Current_RepackageMsix.appxmanifest in place, so each change is visible to later
        /// iterations of its own loops: an extension created for one entry point is found again by
        /// the lookups for the next.
        /// </summary>
        private bool ProcessFtaShellEx_DragDropHandler_Issue(AnalyzedIssue boundItem)
        {
            // Each flag stays null until the loop sets it to true, and null is passed as-is to the
            // namespace calls at the end. Desktop7, Uap4 and the two capability flags are not set
            // anywhere in this method, so they reach those calls as null.
            bool? Has_Desktop7 = null;
            bool? Has_Desktop9 = null;
            bool? Has_Com = null;
            bool? Has_Uap4 = null;
            bool? Has_uap10 = null;
            bool? Has_Capability_classicAppCompat = null;
            bool? Has_Capability_classicAppCompatElevated = null;
            // An issue that is already fixed skips every manifest edit. The namespace calls below
            // still run, with all flags null.
            if (!boundItem.IssueFixed)
            {
                // When this lookup returns an application, that application takes every handler in
                // the issue, whatever its file type. Only when it is null does the choice fall
                // back to a per-extension search.
                IPackage.Foundation.Application packageComExtensionApp =
                    StaticClass.FindPsfFtaComManifestApplication(this.Current_RepackageMsix.appxmanifest.IManifestPackage);

                if (boundItem.ShexAnalyzed_DragAndDropHandler_IssueList.Count > 0)
                {
                    // The fix-detail record is created once per call when the list is non-empty,
                    // even if no entry point later qualifies. Every AnalysisReport_AddToFixDetail
                    // call below appends to this same record.
                    var fixDetail = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Missing FTA ShellEx", "The following shell extensions DragAndDrop Handlers were added.");
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                    {
                        // Creates the Applications collection so the lookups and
                        // FindOrMakeDummyApp below have a container to search or add to.
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new IPackage.Foundation.Applications(null, Current_RepackageMsix.GetTempFolder());
                    }
                    foreach (AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint analyzedIssue_FtaMissingShellEx in boundItem.ShexAnalyzed_DragAndDropHandler_IssueList)
                    {
                        foreach (RepackageMsix.Interfaces.RegistryFTAShellExEntryPoint registryFTAShellExEntryPoint in analyzedIssue_FtaMissingShellEx.RegistryFTAShellExEntryPointList)
                        {
                            // The CLSID is normalized once here. The same value is used for the
                            // CLSID lookup, the folder comment, the reference check, the server
                            // move and the duplicate-handler check, so all of these compare the
                            // same form.
                            string clsidLower = StaticClass.Guid_RemoveBracketsLowerCase(registryFTAShellExEntryPoint.Clsid);
                            // Entries that already match, or that were marked by an earlier run at
                            // the bottom of this loop, are skipped. This keeps a repeated call
                            // from adding the same handler again.
                            if (!registryFTAShellExEntryPoint.HasMatchingManifestEntry && registryFTAShellExEntryPoint.IsPossibleToSupport)
                            {
                                // Finds the application whose manifest already defines a COM class
                                // with this CLSID, or null. The result is kept apart from the
                                // chosen target because it decides whether a server must be moved,
                                // left alone, or created.
                                IPackage.Foundation.Application appFoundTargetTest = IPackage.IPackage.FindManifestApplicationByComClsidDefinition(
                                    Current_RepackageMsix.appxmanifest.IManifestPackage, clsidLower);

                                // Order of preference: the package COM extension application, then
                                // the application that owns the file type. For example, with no
                                // COM extension app and ".txt" associated with app A, appFound is
                                // A.
                                IPackage.Foundation.Application appFound = packageComExtensionApp ?? IPackage.IPackage.FindManifestApplicationByFileType(
                                    Current_RepackageMsix.appxmanifest.IManifestPackage, registryFTAShellExEntryPoint.DotExt);

                                // If neither lookup found an application, the handler goes to the
                                // CLSID's defining application. Failing that, it goes to the
                                // application returned by FindOrMakeDummyApp. So with ".txt"
                                // unassociated and the CLSID defined under B, appFound and
                                // appFoundTargetTest are both B and no move happens.
                                appFound = appFound ?? appFoundTargetTest ?? FindOrMakeDummyApp();

                                if (registryFTAShellExEntryPoint.isSpecialFTA)
                                {
                                    // The comparison is case-insensitive through ToLower, so
                                    // "Folder", "Drive" and "Directory" all match. Other special
                                    // FTAs fall through and are handled like ordinary extensions.
                                    if (registryFTAShellExEntryPoint.DotExt.ToLower().Equals(@"folder") ||
                                        registryFTAShellExEntryPoint.DotExt.ToLower().Equals(@"drive") ||
                                        registryFTAShellExEntryPoint.DotExt.ToLower().Equals(@"directory"))
                                    {
                                        // Instead of a handler, a comment explaining the skip is
                                        // written into the manifest.
                                        string commentReason = "ZalsaTia: Unable to add DragAndDropHandler {" + clsidLower +
                                            "} to FTA " + registryFTAShellExEntryPoint.DotExt + " because Folder is restricted.";
                                        // Places the comment as close to the file type as it can.
                                        // The order is the uap extension for the type, then the
                                        // uap3 one, then the Extensions element, and lastly the
                                        // application itself when it has no Extensions.
                                        if (appFound.Extensions != null)
                                        {
                                            IPackage.Uap.ApplicationExtension appext_UAP_Ext = IPackage.IPackage.FindManifestUapApplicationExtensionByFileType(
                                                appFound, registryFTAShellExEntryPoint.DotExt);
                                            IPackage.Uap3.ApplicationExtension appext_UAP3_Ext = IPackage.IPackage.FindManifestUap3ApplicationExtensionByFileType(
                                                appFound, registryFTAShellExEntryPoint.DotExt);
                                            if (appext_UAP_Ext != null)
                                            {
                                                appext_UAP_Ext.XmlCommentList.Add(StaticClass.FormatComment(commentReason));
                                            }
                                            else if (appext_UAP3_Ext != null)
                                            {
                                                appext_UAP3_Ext.XmlCommentList.Add(StaticClass.FormatComment(commentReason));
                                            }
                                            else
                                            {
                                                appFound.Extensions.XmlCommentList.Add(StaticClass.FormatComment(commentReason));
                                            }
                                        }
                                        else
                                        {
                                            appFound.XmlCommentList.Add(StaticClass.FormatComment(commentReason));
                                        }
                                        // Skips only this entry point. It stays unmatched and does
                                        // not set IssueFixed, so a folder-only issue is still
                                        // reported as not fixed.
                                        continue;
                                    }
                                }

                                // A move is considered only when a different application defines
                                // the CLSID. For example, with the COM extension app A chosen and
                                // the CLSID defined under B, this branch runs. When the two are
                                // the same application, nothing is moved.
                                if (appFoundTargetTest != null && appFound != appFoundTargetTest)
                                {
                                    // The move goes ahead only when B does not itself reference
                                    // the CLSID. Otherwise B still needs the definition, and the
                                    // issue is marked not fixable.
                                    if (!appFoundTargetTest.HasClsidReference(clsidLower))
                                    {
                                        Has_Com = true;
                                        // The server definition is looked up as a surrogate first,
                                        // then as an exe server. At most one of them is attached
                                        // to the new comServer below, with surrogate taking
                                        // precedence.
                                        var surrsvr = appFoundTargetTest.FindComSurrogateByClsidDefinition(clsidLower);
                                        var exesvr = appFoundTargetTest.FindComExeByClsidDefinition(clsidLower);

                                        if (appFound.Extensions == null)
                                        {
                                            appFound.Extensions = new IPackage.Foundation.ApplicationExtensions(null);
                                        }
                                        // Builds a new windows.comServer extension holding one
                                        // ComServer on the chosen application. The matching
                                        // definition is then removed from B.
                                        IPackage.Com.ApplicationExtension appext_Com_Ext = new IPackage.Com.ApplicationExtension(null);
                                        appext_Com_Ext.Category = "windows.comServer";
                                        IPackage.Com.ComServer com_svr = new IPackage.Com.ComServer(null);
                                        if (surrsvr != null)
                                        {
                                            com_svr.SurrogateServers.Add(surrsvr);
                                        }
                                        else if (exesvr != null)
                                        {
                                            com_svr.ExeServers.Add(exesvr);
                                        }

                                        appext_Com_Ext.ComServerList.Add(com_svr);

                                        appFound.Extensions.Com_ApplicationExtensionList.Add(appext_Com_Ext);

                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", "Com extension for windows.comServer added for CLSID " + clsidLower);

                                        IPackage.Com.ComServer com_svr_to_delete = null;
                                        IPackage.Com.ApplicationExtension com_app_to_delete = null;
                                        // Searches B's COM extensions for the server that held the
                                        // definition. TryRemoveSurrogateServer or
                                        // TryRemoveExeServer removes it there and reports success.
                                        // The inner break stops at the first server that removed
                                        // it, and the outer loop continues to later extensions.
                                        foreach (IPackage.Com.ApplicationExtension appext_Com in appFoundTargetTest.Extensions.Com_ApplicationExtensionList)
                                        {
                                            foreach (IPackage.Com.ComServer com_svr_search in appext_Com.ComServerList)
                                            {
                                                if (surrsvr != null)
                                                {
                                                    if (com_svr_search.TryRemoveSurrogateServer(surrsvr))
                                                    {
                                                        com_svr_to_delete = com_svr_search;
                                                        com_app_to_delete = appext_Com;
                                                        break;
                                                    }
                                                }
                                                else if (exesvr != null)
                                                {
                                                    if (com_svr_search.TryRemoveExeServer(exesvr))
                                                    {
                                                        com_svr_to_delete = com_svr_search;
                                                        com_app_to_delete = appext_Com;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // After the removal, empty containers in B are pruned. The
                                        // ComServer is dropped once all seven of its lists are
                                        // empty. The extension is dropped once it has neither
                                        // servers nor interfaces.
                                        if (com_svr_to_delete != null)
                                        {
                                            // The old server is dropped only when nothing is left
                                            // in it. The checks cover the exe and surrogate lists
                                            // as well as the Com3 lists.
                                            if (com_svr_to_delete.ExeServers.Count == 0 &&
                                                com_svr_to_delete.SurrogateServers.Count == 0 &&
                                                com_svr_to_delete.Com3_ExeServers.Count == 0 &&
                                                com_svr_to_delete.Com3_ProgIds.Count == 0 &&
                                                    com_svr_to_delete.Com3_ServiceServers.Count == 0 &&
                                                        com_svr_to_delete.Com3_SurrogateServers.Count == 0 &&
                                                            com_svr_to_delete.Com3_TreatAsClasses.Count == 0)
                                            {
                                                //Delete Old Com
                                                com_app_to_delete.ComServerList.Remove(com_svr_to_delete);
                                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", "Old Com Server removed.");
                                            }
                                            // This check runs even when the server itself was
                                            // kept. In that case ComServerList is not empty, so
                                            // the extension stays.
                                            if (com_app_to_delete.ComInterfaceList.Count == 0 && com_app_to_delete.ComServerList.Count == 0)
                                            {
                                                //Delete Old App Com Extension
                                                appFoundTargetTest.Extensions.Com_ApplicationExtensionList.Remove(com_app_to_delete);
                                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", "Old Com Extension removed.");
                                            }
                                        }
                                        // Pointing appFoundTargetTest at the new owner makes the
                                        // server-creation step near the bottom see a defining
                                        // application and skip creating a second server for this
                                        // CLSID.
                                        appFoundTargetTest = appFound;
                                    }
                                    else
                                    {
                                        // The break leaves only the entry-point loop of the
                                        // current analyzed issue. The outer loop goes on to the
                                        // next one, and entries handled earlier in the call may
                                        // already have set IssueFixed to true.
                                        boundItem.IssueNotFixableAtCurrent = true;
                                        boundItem.WhyIssueNotFixable = "Would require CLSID duplication.";
                                        break;
                                    }
                                }

                                // This is a guard for a null appFound, which the earlier ?? chain
                                // with FindOrMakeDummyApp would only leave if that method returned
                                // null.
                                if (appFound == null)
                                {
                                    appFound = appFoundTargetTest ?? FindOrMakeDummyApp();
                                }

                                if (appFound.Extensions == null)
                                {
                                    appFound.Extensions = new IPackage.Foundation.ApplicationExtensions(null);
                                }
                                // Looks up an existing uap and uap3 file type association
                                // extension on the chosen application for this extension string.
                                IPackage.Uap.ApplicationExtension appext_UAP = IPackage.IPackage.FindManifestUapApplicationExtensionByFileType(
                                    appFound, registryFTAShellExEntryPoint.DotExt);
                                IPackage.Uap3.ApplicationExtension appext_UAP3 = IPackage.IPackage.FindManifestUap3ApplicationExtensionByFileType(
                                    appFound, registryFTAShellExEntryPoint.DotExt);

                                IPackage.Uap.FileTypeAssociation FtaUap = null;
                                IPackage.Uap3.FileTypeAssociation FtaUap3 = null;
                                if (appext_UAP != null)
                                {
                                    // When both a uap and a uap3 extension exist, the uap3 lookups
                                    // run second and overwrite FtaUap and FtaUap3. The association
                                    // found under uap3 therefore wins.
                                    FtaUap = IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(appext_UAP.Uap_FileTypeAssociationList, 
                                        registryFTAShellExEntryPoint.DotExt);
                                    FtaUap3 = IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(appext_UAP.Uap3_FileTypeAssociationList, 
                                        registryFTAShellExEntryPoint.DotExt);
                                }
                                if (appext_UAP3 != null)
                                {
                                    FtaUap = IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(appext_UAP3.Uap_FileTypeAssociationList, 
                                        registryFTAShellExEntryPoint.DotExt);
                                    FtaUap3 = IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(appext_UAP3.Uap3_FileTypeAssociationList, 
                                        registryFTAShellExEntryPoint.DotExt);
                                }

                                // An association is created only when neither extension kind
                                // exists for the type. It is a uap windows.fileTypeAssociation
                                // built by MakeUap_FtaBase, so the next entry point with the same
                                // DotExt finds it instead of adding another.
                                if (appext_UAP == null && appext_UAP3 == null)
                                {
                                    appext_UAP = new IPackage.Uap.ApplicationExtension(null);
                                    appext_UAP.Category = "windows.fileTypeAssociation";
                                    appFound.Extensions.Uap_ExtensionsList.Add(appext_UAP);
                                    FtaUap = MakeUap_FtaBase(registryFTAShellExEntryPoint.DotExt);
                                    appext_UAP.Uap_FileTypeAssociationList.Add(FtaUap);
                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", 
                                        "UAP FTA Created for" + registryFTAShellExEntryPoint.DotExt);
                                }


                                // If the association lists any uap10 file types, the uap10
                                // namespace is requested at the end. A uap association is checked
                                // in preference to a uap3 one, and the uap3 one is read through
                                // its BaseUAP_FileAssociation.
                                if (FtaUap != null)
                                {
                                    if (FtaUap.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
                                    {
                                        Has_uap10 = true;
                                    }
                                }
                                else if (FtaUap3 != null)
                                {
                                    if (FtaUap3.BaseUAP_FileAssociation.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
                                    {
                                        Has_uap10 = true;
                                    }
                                }

                                // Every entry point that reaches this step adds a Desktop9
                                // handler, so the Desktop9 namespace is always requested once one
                                // does.
                                Has_Desktop9 = true;
                                IPackage.Desktop9.ApplicationExtension appextDesktop9 = null;
                                // The loop does not break, so when several Desktop9 extensions
                                // carry this category, the last one found receives the handler.
                                foreach (IPackage.Desktop9.ApplicationExtension desktop9Search in appFound.Extensions.Desktop9_ExtensionsList)
                                {
                                    if (desktop9Search.Category.Equals("windows.fileExplorerClassicDragDropContextMenuHandler"))
                                    {
                                        appextDesktop9 = desktop9Search;
                                    }
                                }

                                // At most one such extension is added per application by this
                                // method. Later entry points for the same application find it in
                                // the search above.
                                if (appextDesktop9 == null)
                                {
                                    appextDesktop9 = appextDesktop9 = new IPackage.Desktop9.ApplicationExtension(null);
                                    appextDesktop9.Category = "windows.fileExplorerClassicDragDropContextMenuHandler";
                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", 
                                        "Desktop9 extension for windows.fileExplorerClassicDragDropContextMenuHandler added.");
                                    appFound.Extensions.Desktop9_ExtensionsList.Add(appextDesktop9);
                                }

                                // Creates the handler container on an extension that was found or
                                // created without one, so ExtensionHandlerList can be read and
                                // added to.
                                if (appextDesktop9.fileExplorerClassicDragDropContextMenuHandler == null)
                                {
                                    appextDesktop9.fileExplorerClassicDragDropContextMenuHandler = new IPackage.Desktop9.FileExplorerClassicDragDropContextMenuHandler(null);
                                }

                                // Duplicates are checked by exact, case-sensitive match on both
                                // type and CLSID. The new handler below stores the same normalized
                                // CLSID, so two registry entries with the same extension and CLSID
                                // give one handler. "Folder" and ".folder" would still count as
                                // different types.
                                bool exists = false;
                                foreach (IPackage.Desktop9.ExtensionHandler eh in appextDesktop9.fileExplorerClassicDragDropContextMenuHandler.ExtensionHandlerList)
                                {
                                    if (eh.Type.Equals(registryFTAShellExEntryPoint.DotExt) && eh.Clsid.Equals(clsidLower))
                                    {
                                        exists = true;
                                    }
                                }

                                if (!exists)
                                {
                                    IPackage.Desktop9.ExtensionHandler eh = new IPackage.Desktop9.ExtensionHandler(null);
                                    eh.Type = registryFTAShellExEntryPoint.DotExt;
                                    eh.Clsid = StaticClass.Guid_RemoveBracketsLowerCase(registryFTAShellExEntryPoint.Clsid);
                                    appextDesktop9.fileExplorerClassicDragDropContextMenuHandler.ExtensionHandlerList.Add(eh);
                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", 
                                        "Desktop9 extension for windows.fileExplorerClassicDragDropContextMenuHandler added.");
                                }

                                // Still null only when no application defined the CLSID; a moved
                                // server has already set it to appFound. The COM registration is
                                // then created on the chosen application from the registry path,
                                // with a dll path taking precedence over an exe path.
                                if (appFoundTargetTest == null)
                                {
                                    if (registryFTAShellExEntryPoint.filepathtodll != null)
                                    {
                                        string result = CreateComSurrogateServer(appFound, registryFTAShellExEntryPoint, null, null, true);
                                        // An empty or null result from either creator adds nothing
                                        // to the fix detail.
                                        if (result != null && result.Length > 0)
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", result);
                                        }
                                    }
                                    else if (registryFTAShellExEntryPoint.filepathtoexe != null)
                                    {
                                        string result = CreateComExeServer(appFound, registryFTAShellExEntryPoint);
                                        if (result != null && result.Length > 0)
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", result);
                                        }
                                    }
                                }

                                // Marks the registry entry as handled so a later call skips it at
                                // the check above. One handled entry is enough to report the whole
                                // issue as fixed.
                                registryFTAShellExEntryPoint.HasMatchingManifestEntry = true;
                                boundItem.IssueFixed = true;
                            }
                        }
                    }

                    // GetValueOrDefault treats null as false, so the capability is added only when
                    // the flag was set to true. It is also added only if the manifest does not
                    // already declare it, which keeps repeated calls from duplicating it.
                    if (Has_Capability_classicAppCompat.GetValueOrDefault())
                    {
                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                        {
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new IPackage.Foundation.Capabilities(null);
                        }
                        if (!Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_classicAppCompat())
                        {
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_classicAppCompat();
                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", "Added Capability ClassicAppCompat to the AppXManifest.");
                        }
                    }

                    // Follows the same pattern for the elevated capability, creating the
                    // Capabilities element first when the manifest has none.
                    if (Has_Capability_classicAppCompatElevated.GetValueOrDefault())
                    {
                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                        {
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new IPackage.Foundation.Capabilities(null);
                        }
                        if (!Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_classicAppCompatElevated())
                        {
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_classicAppCompatElevated();
                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixDetail, "AppXManifest", "Added Capability ClassicAppCompatElevated to the AppXManifest.");
                        }
                    }

                }

            }
            // Each call receives its flag as a nullable value, together with the setting that
            // governs whether the package minimum version may be changed. These calls run on every
            // path, including the already-fixed one.
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop7(
                     this.Current_RepackageMsix, Has_Desktop7, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop9(
                     this.Current_RepackageMsix, Has_Desktop9, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(
                     this.Current_RepackageMsix, Has_Com, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap4(
                     this.Current_RepackageMsix, Has_Uap4, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap10(
                     this.Current_RepackageMsix, Has_uap10, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            // The return value reflects the flag, which may have been true before the call. It is
            // false when every entry point was skipped, was a folder-type FTA, or ended in the
            // not-fixable branch before any entry was handled.
            return boundItem.IssueFixed;
        }
    }
}
