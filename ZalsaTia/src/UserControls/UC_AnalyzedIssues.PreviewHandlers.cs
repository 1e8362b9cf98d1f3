/*
 * Repairs a "preview handler" analysis issue by editing the manifest model held in
 * Current_RepackageMsix. It walks each registry shell-extension entry point that has no matching
 * manifest entry and is marked supportable. For each one it picks a host Application, moves any
 * COM server declaration for the same CLSID out of a different application, and makes sure a file
 * type association exists for the extension. It then attaches a Desktop2 preview handler carrying
 * the CLSID, adds a COM surrogate or exe server when needed, and records the result on the
 * analysis objects. Nullable flags gathered during the walk decide which capabilities and
 * namespaces are added at the end, and the method returns boundItem.IssueFixed.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using Path = System.IO.Path;
using RepackageMsix;
using RepackageMsix.Interfaces;
using RepackageMsix.PeInfo;
using Application = RepackageMsix.IPackage.Foundation.Application;
using ApplicationExtension = RepackageMsix.IPackage.Uap.ApplicationExtension;
using ApplicationExtensions = RepackageMsix.IPackage.Foundation.ApplicationExtensions;
using ComApplicationExtension = RepackageMsix.IPackage.Com.ApplicationExtension;
using ComComServerInstance = RepackageMsix.IPackage.Com.ComServer;
using DesktopPreviewHandler = RepackageMsix.IPackage.Desktop2.DesktopPreviewHandler;
using ExeServer = RepackageMsix.IPackage.Com.ExeServer;
using FileTypeAssociation = RepackageMsix.IPackage.Uap.FileTypeAssociation;
using RepackageMsix.Analysis;
using RepackageMsix.Statics;
using SurrogateServer = RepackageMsix.IPackage.Com.SurrogateServer;
using UapFileTypeAssociation = RepackageMsix.IPackage.Uap.FileTypeAssociation;
using Uap3ApplicationExtension = RepackageMsix.IPackage.Uap3.ApplicationExtension;
using Uap3FileTypeAssociation = RepackageMsix.IPackage.Uap3.FileTypeAssociation;
using Thread = System.Threading.Thread;

namespace ZalsaTia.UserControls
{
    public partial class UC_AnalyzedIssues : UserControl
    {
        /// <summary>
        /// Returns true when the issue is fixed, either by an earlier call or by this one. A call
        /// on an already fixed item skips all manifest edits. It still runs the capability and
        /// namespace steps with their flags unset, then returns true.
        /// </summary>
        private bool ProcessFtaShellEx_PreviewHandler_Issue( AnalyzedIssue boundItem )
        {
            // Each namespace flag stays null unless the walk sets it to true. The AddNamespaceIf_*
            // calls at the end receive the nullable value as is, so null and true are both passed
            // on.
            bool? needsDesktop2 = null;
            bool? needsDesktop4 = null;
            bool? needsDesktop5 = null;
            bool? needsDesktop7 = null;
            bool? needsCom = null;
            bool? needsCom4 = null;

            bool? needsUap4 = null;
            bool? needsUap10 = null;

            bool? needsUseLegacyForwardPackedPaths = null;
            // This is the only non-nullable flag. It gates adding classicAppCompat after the walk.
            bool needsRunFullTrust_IsolatedApp_Store_Rule = false;

            if (!boundItem.IssueFixed)
            {

                // Looked up once per call and tried first for every entry point. When it returns
                // an application, all preview handlers in this call go to that one host.
                var findShellExteHostForThisPackage
                    = StaticClass.FindPsfFtaComManifestApplication(
                        Current_RepackageMsix.appxmanifest.IManifestPackage);

                // With an empty issue list, no report entry is created and needsCom stays null.
                if (boundItem.ShexAnalyzed_PreviewHandler_IssueList.Count > 0)
                {

                    // One report entry per call. The returned xReport is the handle that every
                    // AnalysisReport_AddToFixDetail call below appends its detail lines to.
                    var xReport = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied(
                        "Missing FTA ShellEx",
                        "The following shell extensions Preview Handlers were added.");

                    // Set as soon as there is at least one issue, even if no entry point ends up
                    // getting a handler.
                    needsCom = true;

                    // Creates the Applications container, tied to the package temp folder, so that
                    // FindOrMakeDummyApp and the lookups below have a list to work on.
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications
                            = new RepackageMsix.IPackage.Foundation.Applications(null, Current_RepackageMsix.GetTempFolder());
                    }

                    // The outer list holds analyzed entry point files. Each has its own list of
                    // registry entry points, one per file extension or handler registration.
                    foreach (var analyzedFtaShellEx1
                        in boundItem.ShexAnalyzed_PreviewHandler_IssueList)
                    {
                        foreach (var analyzedFtaShellEx2
                            in analyzedFtaShellEx1.RegistryFTAShellExEntryPointList)
                        {
                            // The manifest lookups below match on this normalized CLSID. The
                            // registration lookup further down is passed the raw
                            // analyzedFtaShellEx2.Clsid instead.
                            string strNoBracesClsid
                                = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(
                                    analyzedFtaShellEx2.Clsid);

                            // Only entries that are still unmatched and supportable are processed.
                            // Entries already matched go to the else-if branch at the end of the
                            // loop.
                            if (!analyzedFtaShellEx2.HasMatchingManifestEntry
                              && analyzedFtaShellEx2.IsPossibleToSupport)
                            {
                                // Folder, drive and directory are compared in lower case, so
                                // "Folder" or "DRIVE" also fall here. Such entries get nothing and
                                // stay unmatched.
                                if (analyzedFtaShellEx2.isFTA
                                  && (analyzedFtaShellEx2.DotExt.ToLower().Equals("folder")
                                  || analyzedFtaShellEx2.DotExt.ToLower().Equals("drive")
                                  || analyzedFtaShellEx2.DotExt.ToLower().Equals("directory")))
                                {
                                    // Not handled yet.
                                }
                                else
                                {
                                    // Finds any application that already declares a COM class with
                                    // this CLSID. It is used both as a host fallback and to decide
                                    // whether the declaration must be moved.
                                    var findPotentialAppWithClsidAlready
                                        = RepackageMsix.IPackage.IPackage.FindManifestApplicationByComClsidDefinition(
                                            Current_RepackageMsix.appxmanifest.IManifestPackage,
                                            strNoBracesClsid);

                                    // Host priority is: the shared host found before the loop,
                                    // then the application owning this file type, then the
                                    // application that already declares the CLSID, then
                                    // FindOrMakeDummyApp.
                                    var findShellExteHostToAdd
                                        = findShellExteHostForThisPackage
                                        ?? RepackageMsix.IPackage.IPackage.FindManifestApplicationByFileType(
                                            Current_RepackageMsix.appxmanifest.IManifestPackage,
                                                analyzedFtaShellEx2.DotExt)
                                        ?? findPotentialAppWithClsidAlready
                                        ?? FindOrMakeDummyApp();

                                    // The move only happens when the CLSID is declared in a
                                    // different application than the chosen host. If the host is
                                    // the same object, its declaration is reused as it stands.
                                    if (findPotentialAppWithClsidAlready != null
                                      && findShellExteHostToAdd != findPotentialAppWithClsidAlready)
                                    {
                                        //found one pointing to someplace else...move it.
                                        if (!findPotentialAppWithClsidAlready.HasClsidReference(
                                          strNoBracesClsid))
                                        {
                                            // The old application's surrogate server is looked up
                                            // first, then its exe server. At most one of them is
                                            // carried over below, and the surrogate wins when both
                                            // exist.
                                            var foundSurrogate
                                                = findPotentialAppWithClsidAlready.FindComSurrogateByClsidDefinition(
                                                    strNoBracesClsid);

                                            var foundExeSurrogate
                                                = findPotentialAppWithClsidAlready.FindComExeByClsidDefinition(
                                                    strNoBracesClsid);

                                            // The target may not yet have an Extensions block, and
                                            // the new COM extension needs a list to be added to.
                                            if (findShellExteHostToAdd.Extensions == null)
                                            {
                                                findShellExteHostToAdd.Extensions
                                                    = new ApplicationExtensions(null);
                                            }

                                            // A new windows.comServer extension with one ComServer
                                            // is built on the target to receive the server taken
                                            // from the old application.
                                            ComApplicationExtension newCom_ApplicationExtension
                                                = new ComApplicationExtension(null);

                                            newCom_ApplicationExtension.Category = "windows.comServer";

                                            ComComServerInstance comComServerInstance = new ComComServerInstance(null);

                                            if (foundSurrogate != null)
                                            {
                                                comComServerInstance.SurrogateServers.Add(
                                                    foundSurrogate);
                                            }
                                            else if (foundExeSurrogate != null)
                                            {
                                                comComServerInstance.ExeServers.Add(
                                                    foundExeSurrogate);
                                            }

                                            // The server element is attached before the extension
                                            // is added to the target. That way the target sees a
                                            // complete extension.
                                            newCom_ApplicationExtension.ComServerList.Add(
                                                comComServerInstance);

                                            findShellExteHostToAdd.Extensions.Com_ApplicationExtensionList.Add(
                                                newCom_ApplicationExtension);

                                            // These record where the carried-over server was
                                            // removed from in the old application, so that emptied
                                            // containers can be pruned afterwards.
                                            ComComServerInstance foundComComServer
                                                = null;

                                            ComApplicationExtension foundComApplicationExtension
                                                = null;

                                            // The same server object that was added to the new
                                            // host is removed from every ComServer of the old
                                            // host. break leaves only the inner loop, so if it is
                                            // found under more than one extension, the last match
                                            // is recorded.
                                            foreach (var x
                                                in findPotentialAppWithClsidAlready.Extensions.Com_ApplicationExtensionList)
                                            {
                                                foreach (ComComServerInstance y in x.ComServerList)
                                                {
                                                    if (foundSurrogate != null)
                                                    {
                                                        if (y.TryRemoveSurrogateServer(foundSurrogate))
                                                        {
                                                            foundComComServer = y;
                                                            foundComApplicationExtension = x;
                                                            break;
                                                        }
                                                    }
                                                    else if (foundExeSurrogate != null)
                                                    {
                                                        if (y.TryRemoveExeServer(foundExeSurrogate))
                                                        {
                                                            foundComComServer = y;
                                                            foundComApplicationExtension = x;
                                                            break;
                                                        }
                                                    }   
                                                }
                                            }

                                            // Nothing is pruned when the server was not found in
                                            // the old application.
                                            if (foundComComServer != null)
                                            {
                                                // A ComServer is dropped only when all seven of its
                                                // server, ProgId and TreatAs lists are empty, so any
                                                // other content it still holds is kept in place.
                                                if (foundComComServer.ExeServers.Count == 0
                                                    && foundComComServer.SurrogateServers.Count == 0
                                                    && foundComComServer.Com3_ExeServers.Count == 0
                                                    && foundComComServer.Com3_ProgIds.Count == 0
                                                    && foundComComServer.Com3_ServiceServers.Count == 0
                                                    && foundComComServer.Com3_SurrogateServers.Count == 0
                                                    && foundComComServer.Com3_TreatAsClasses.Count == 0)
                                                {
                                                    foundComApplicationExtension.ComServerList.Remove(
                                                        foundComComServer);
                                                }

                                                // The extension itself is removed only when it no
                                                // longer holds any COM interface or server.
                                                if (foundComApplicationExtension.ComInterfaceList.Count == 0
                                                    && foundComApplicationExtension.ComServerList.Count == 0)
                                                {
                                                    findPotentialAppWithClsidAlready.Extensions.Com_ApplicationExtensionList.Remove(
                                                        foundComApplicationExtension);
                                                }
                                            }

                                            // After the move the new host counts as the CLSID
                                            // owner. This keeps the server-creation branch further
                                            // down, which needs this to be null, from declaring
                                            // the class a second time.
                                            findPotentialAppWithClsidAlready = findShellExteHostToAdd;
                                        }
                                        else
                                        {
                                            // break exits only the loop over registry entry
                                            // points. The remaining entry points of this file are
                                            // skipped, while the outer loop goes on with the next
                                            // file, and IssueFixed is not set here.
                                            boundItem.IssueNotFixableAtCurrent = true;
                                            boundItem.WhyIssueNotFixable = "Would require CLSID duplication.";
                                            break;
                                        }
                                    }

                                    // findShellExteHostToAdd already ends in FindOrMakeDummyApp,
                                    // so the later fallbacks apply only if that chain produced
                                    // null.
                                    var sharedHandler = findShellExteHostToAdd
                                      ?? findPotentialAppWithClsidAlready
                                      ?? FindOrMakeDummyApp();

                                    // The file type association and COM server additions below
                                    // write into sharedHandler.Extensions, so it must exist.
                                    if (sharedHandler.Extensions == null)
                                    {
                                        sharedHandler.Extensions = new ApplicationExtensions(null);
                                    }

                                    // The registry path is converted to the package VFS-relative
                                    // form so it can match an ingredient's package name. The
                                    // result is null when the file is not among the ingredients.
                                    var Analyzed_Dll = Current_RepackageMsix.ingredients.FindIngredientByPackageName(
                                        StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(analyzedFtaShellEx2.filepath));

                                    // Creating peinfo here when it is missing means the isDotNet
                                    // check below never reads a null peinfo whenever Analyzed_Dll
                                    // is non-null.
                                    if (Analyzed_Dll != null && Analyzed_Dll.peinfo == null)
                                    {
                                        Analyzed_Dll.peinfo = new AnalyzedPeInfo(Analyzed_Dll.SourceName);
                                    }

                                    // Both a Uap-namespaced and a Uap3-namespaced extension are
                                    // looked up for this file type. Either one can hold an
                                    // association in its Uap list or its Uap3 list.
                                    var foundUapExtensionFileTypeAssociation
                                        = RepackageMsix.IPackage.IPackage.FindManifestUapApplicationExtensionByFileType(
                                            sharedHandler,
                                                analyzedFtaShellEx2.DotExt);

                                    var foundUap3ExtensionFileTypeAssociation
                                        = RepackageMsix.IPackage.IPackage.FindManifestUap3ApplicationExtensionByFileType(
                                            sharedHandler,
                                                analyzedFtaShellEx2.DotExt);

                                    var uapBaseFTA = (FileTypeAssociation)null;
                                    var uap3baseFTA = (Uap3FileTypeAssociation)null;

                                    // Searches both association lists inside the Uap extension.
                                    // Either result may be null.
                                    if (foundUapExtensionFileTypeAssociation != null)
                                    {
                                        uapBaseFTA
                                            = RepackageMsix.IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(
                                                foundUapExtensionFileTypeAssociation.Uap_FileTypeAssociationList,
                                                    analyzedFtaShellEx2.DotExt);

                                        uap3baseFTA
                                            = RepackageMsix.IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(
                                                foundUapExtensionFileTypeAssociation.Uap3_FileTypeAssociationList,
                                                    analyzedFtaShellEx2.DotExt);
                                    }

                                    // When a Uap3 extension is also found, its results replace
                                    // those taken from the Uap extension, including replacing a
                                    // found association with null.
                                    if (foundUap3ExtensionFileTypeAssociation != null)
                                    {
                                        uapBaseFTA
                                            = RepackageMsix.IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(
                                                foundUap3ExtensionFileTypeAssociation.Uap_FileTypeAssociationList,
                                                    analyzedFtaShellEx2.DotExt);

                                        uap3baseFTA
                                            = RepackageMsix.IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(
                                                foundUap3ExtensionFileTypeAssociation.Uap3_FileTypeAssociationList,
                                                    analyzedFtaShellEx2.DotExt);
                                    }

                                    // With no existing extension for this file type, a new
                                    // windows.fileTypeAssociation extension is built with an
                                    // association from MakeUap_FtaBase. In that case uap3baseFTA
                                    // stays null and the Uap path is taken below.
                                    if (foundUapExtensionFileTypeAssociation == null
                                      && foundUap3ExtensionFileTypeAssociation == null)
                                    {
                                        foundUapExtensionFileTypeAssociation = new ApplicationExtension(null);
                                        foundUapExtensionFileTypeAssociation.Category = "windows.fileTypeAssociation";

                                        sharedHandler.Extensions.Uap_ExtensionsList.Add(
                                            foundUapExtensionFileTypeAssociation);

                                        uapBaseFTA = MakeUap_FtaBase(analyzedFtaShellEx2.DotExt);

                                        foundUapExtensionFileTypeAssociation.Uap_FileTypeAssociationList.Add(
                                            uapBaseFTA);

                                        // Logged only in this creation case. When an extension
                                        // already existed, no detail line is written for it.
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(xReport,
                                            "AppXManifest",
                                            "Added Uap extension for filetypeassociation " + analyzedFtaShellEx2.DotExt);
                                    }

                                    // Only entries whose extension type string is exactly "Preview
                                    // Handler" get a handler. Other types fall through, leaving
                                    // the entry unmatched and the issue unfixed.
                                    if (analyzedFtaShellEx2.GetExtensionTypeString.Equals("Preview Handler"))
                                    {
                                        // The Uap association wins when both were found, so the
                                        // handler is attached in one place only.
                                        if (uapBaseFTA != null)
                                        {
                                            // Uap10 file types in the association require the
                                            // Uap10 namespace to be declared.
                                            if (uapBaseFTA.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
                                            {
                                                needsUap10 = true;
                                            }

                                            // Desktop2 is the namespace of the
                                            // DesktopPreviewHandler element added next.
                                            needsDesktop2 = true;

                                            var pHdlr = new RepackageMsix.IPackage.Desktop2.DesktopPreviewHandler(null);

                                            pHdlr.Clsid
                                                = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(
                                                    analyzedFtaShellEx2.Clsid);

                                            // This assignment replaces any preview handler already
                                            // set on this association.
                                            uapBaseFTA.Desktop2_DesktopPreviewHandler = pHdlr;

                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(xReport,
                                                "AppXManifest",
                                                "Added Uap/Desktop2 Preview Handler for "
                                                + analyzedFtaShellEx2.DotExt
                                                + " with CLSID " + pHdlr.Clsid);
                                        }
                                        else if (uap3baseFTA != null)
                                        {
                                            // The Uap3 association keeps its file types and
                                            // handler on its BaseUAP_FileAssociation, so the Uap10
                                            // check and the handler go there.
                                            if (uap3baseFTA.BaseUAP_FileAssociation.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
                                            {
                                                needsUap10 = true;
                                            }

                                            needsDesktop2 = true;

                                            var pHdlr = new RepackageMsix.IPackage.Desktop2.DesktopPreviewHandler(null);

                                            pHdlr.Clsid
                                                = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(
                                                    analyzedFtaShellEx2.Clsid);

                                            // Only this Uap3 path turns on EnableShareDenyNone.
                                            // The Uap path leaves it at its default.
                                            pHdlr.EnableShareDenyNone = true;

                                            uap3baseFTA.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler = pHdlr;

                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(xReport,
                                                "AppXManifest",
                                                "Added Uap3/Desktop2 Preview Handler for "
                                                + analyzedFtaShellEx2.DotExt + " with CLSID " + pHdlr.Clsid);
                                        }

                                        // Both associations can still be null when an extension
                                        // existed but held no association for this extension. The
                                        // entry then stays unmatched.
                                        if (uapBaseFTA != null
                                          || uap3baseFTA != null)
                                        {
                                            //This is only used when the entry point is not already in the package
                                            if ((Analyzed_Dll != null) && (Analyzed_Dll.peinfo.isDotNet))
                                            {
                                                // For a .NET ingredient, a server is created only
                                                // when no COM registration for this CLSID was found
                                                // anywhere in the analysis. This check does not
                                                // depend on findPotentialAppWithClsidAlready.
                                                if (Current_RepackageMsix.analysis.AnalyzedAll_ComClsid_RegistrationsList.FindRegisteredItem(analyzedFtaShellEx2.Clsid) == null)
                                                {
                                                    // A DLL path leads to a surrogate server in
                                                    // sharedHandler. An exe path leads to an exe server,
                                                    // and the DLL path is checked first.
                                                    if (analyzedFtaShellEx2.filepathtodll != null)
                                                    {
                                                        var serverResult = CreateComSurrogateServer(sharedHandler,
                                                                analyzedFtaShellEx2,
                                                                    "PreviewHost", "Preview Handler",
                                                                        false);
                                                        // Each creation helper returns text for the report,
                                                        // and empty or null text is not logged.
                                                        if (serverResult != null && serverResult.Length > 0)
                                                        {
                                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(xReport,
                                                                    "AppXManifest",
                                                                    serverResult);
                                                        }
                                                    }
                                                    else if (analyzedFtaShellEx2.filepathtoexe != null)
                                                    {
                                                        var serverResult = CreateComExeServer(sharedHandler, analyzedFtaShellEx2);
                                                        if (serverResult != null && serverResult.Length > 0)
                                                        {
                                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(xReport,
                                                                    "AppXManifest",
                                                                    serverResult);
                                                        }
                                                    }
                                                }
                                            }
                                            else if (findPotentialAppWithClsidAlready == null)
                                            {
                                                if (analyzedFtaShellEx2.filepathtodll != null)
                                                {
                                                    var serverResult = CreateComSurrogateServer(sharedHandler,
                                                            analyzedFtaShellEx2,
                                                                "PreviewHost", "Preview Handler",
                                                                    false);
                                                    if (serverResult != null
                                                      && serverResult.Length > 0)
                                                    {
                                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(xReport,
                                                                "AppXManifest",
                                                                serverResult);
                                                    }
                                                }
                                                else if (analyzedFtaShellEx2.filepathtoexe != null)
                                                {
                                                    var serverResult = CreateComExeServer(sharedHandler, analyzedFtaShellEx2);
                                                    if (serverResult != null
                                                      && serverResult.Length > 0)
                                                    {
                                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(xReport, "AppXManifest", serverResult);
                                                    }
                                                }
                                            }

                                            // Snapshot of the handler just attached, stored on the
                                            // analyzed file so other code can see the manifest
                                            // entry created for it.
                                            var addedConfig_ShellEx_PreviewHandler_EntryPoint
                                                = new ManifestFtaShellEx_PreviewHandler_EntryPoint();

                                            if (uapBaseFTA != null)
                                            {
                                                // uapBaseFTA.Desktop2_DesktopPreviewHandler was set
                                                // just above in the same branch, so these reads do
                                                // not see a null handler.
                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.ftaname = uapBaseFTA.Name;
                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.Clsid
                                                    = uapBaseFTA.Desktop2_DesktopPreviewHandler.Clsid;
                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.EnableShareDenyNone
                                                    = uapBaseFTA.Desktop2_DesktopPreviewHandler.EnableShareDenyNone;
                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.EnableShareDenyWrite
                                                    = uapBaseFTA.Desktop2_DesktopPreviewHandler.EnableShareDenyWrite;
                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.NoOplock
                                                    = uapBaseFTA.Desktop2_DesktopPreviewHandler.NoOplock;
                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.ManualSafeSave
                                                    = uapBaseFTA.Desktop2_DesktopPreviewHandler.ManualSafeSave;
                                            }
                                            else
                                            {
                                                // Reached only when uapBaseFTA is null, which by the
                                                // enclosing check means uap3baseFTA is non-null and
                                                // already has its handler set.
                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.ftaname
                                                    = uap3baseFTA.BaseUAP_FileAssociation.Name;

                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.Clsid
                                                    = uap3baseFTA.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.Clsid;

                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.EnableShareDenyNone
                                                    = uap3baseFTA.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.EnableShareDenyNone;

                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.EnableShareDenyWrite
                                                    = uap3baseFTA.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.EnableShareDenyWrite;

                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.NoOplock
                                                    = uap3baseFTA.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.NoOplock;

                                                addedConfig_ShellEx_PreviewHandler_EntryPoint.ManualSafeSave
                                                    = uap3baseFTA.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.ManualSafeSave;
                                            }

                                            analyzedFtaShellEx1.ManifestFta_ShellEx_PreviewHandler_EntryPoint
                                                = addedConfig_ShellEx_PreviewHandler_EntryPoint;

                                            // Marking the entry keeps it out of the unmatched
                                            // branch on later passes over the same analysis
                                            // objects.
                                            analyzedFtaShellEx2.HasMatchingManifestEntry = true;

                                            // Other analyzed entry points for the same file and
                                            // file extension are marked matched too. Both
                                            // comparisons are plain case-sensitive Equals.
                                            foreach (AnalyzedFtaShellExEntryPoint potEnt1
                                                in Current_RepackageMsix.analysis.AnalyzedPotentialShellExtensionsList)
                                            {
                                                if (potEnt1.entrypointfile.Equals(analyzedFtaShellEx2.filepath))
                                                {
                                                    foreach (RegistryFTAShellExEntryPoint potRegEnt
                                                        in potEnt1.RegistryFTAShellExEntryPointList)
                                                    {
                                                        if (potRegEnt.DotExt.Equals(analyzedFtaShellEx2.DotExt))
                                                        {
                                                            potRegEnt.HasMatchingManifestEntry = true;
                                                        }
                                                    }
                                                }
                                            }

                                            // One handled entry point is enough to mark the whole
                                            // issue fixed, even if other entry points were skipped
                                            // or left unmatched.
                                            boundItem.IssueFixed = true;
                                        }
                                    }
                                }
                            }
                            else if (analyzedFtaShellEx2.HasMatchingManifestEntry
                              && analyzedFtaShellEx2.IsPossibleToSupport)
                            {
                                // FTA Handled elsewhere.
                                analyzedFtaShellEx2.HasMatchingManifestEntry = true;
                            }
                        }
                    }
                }
            }

            // Adds classicAppCompat once, creating the Capabilities container if the manifest has
            // none. FindCapability_classicAppCompat is checked first so the capability is not
            // added twice.
            if (needsRunFullTrust_IsolatedApp_Store_Rule)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities
                        = new RepackageMsix.IPackage.Foundation.Capabilities(null);
                }

                if (!Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_classicAppCompat())
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_classicAppCompat();
                }
            }

            // A null flag counts as false. When true, it adds classicAppCompatElevated once,
            // creating Capabilities if needed.
            if (needsUseLegacyForwardPackedPaths ?? false)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities
                        = new RepackageMsix.IPackage.Foundation.Capabilities(null);
                }

                if (!Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_classicAppCompatElevated())
                {
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_classicAppCompatElevated();
                }
            }

            // Each AddNamespaceIf_* call gets its nullable flag and the
            // CfgDoNotChangePackageMinVersion setting. These calls run even when nothing was
            // changed above.
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop2(
                Current_RepackageMsix, needsDesktop2, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop4(
                Current_RepackageMsix, needsDesktop4, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop5(
                Current_RepackageMsix, needsDesktop5, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop7(
               Current_RepackageMsix, needsDesktop7, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(
                Current_RepackageMsix, needsCom, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com4(
                Current_RepackageMsix, needsCom4, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap4(
                Current_RepackageMsix, needsUap4, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap10(
                Current_RepackageMsix, needsUap10, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            // A true value from an earlier call is returned even though this call made no changes.
            return boundItem.IssueFixed;
        }
    }
}
