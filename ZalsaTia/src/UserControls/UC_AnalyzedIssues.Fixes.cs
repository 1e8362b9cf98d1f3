/*
 * Issue handlers for the analysis results. Each Process method takes one AnalyzedIssue, edits the
 * open package in Current_RepackageMsix (its manifest model, ingredient list, package registry or
 * config.json), logs its changes under one report heading, and marks the issue. Most return true
 * at once for an issue already marked fixed, so a second call changes nothing. The return value
 * tells the caller whether the issue counts as handled, and handlers that leave it open return
 * false. Every namespace request passes DoNotChangeMinVersion, and the button handlers at the top
 * route one list row, or a whole list, into ProcessBoundItem.
 */
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using ZalsaTia.Windows;
using Application = RepackageMsix.IPackage.Foundation.Application;
using Com = RepackageMsix.IPackage.Com;
using Com4 = RepackageMsix.IPackage.Com4;
using IPackage = RepackageMsix.IPackage;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// The fixes that ProcessBoundItem applies, one per issue type, and the helpers they share.
    /// Each edits the manifest, the ingredients or the PSF config.json and logs what it did in the
    /// analysis report.
    /// </summary>
    public partial class UC_AnalyzedIssues : UserControl
    {
        /// <summary>
        /// Read on each use, so it always follows the package that is open now. Every handler
        /// assumes that a package and its manifest are loaded.
        /// </summary>
        private IPackage.IPackage Manifest
        {
            get
            {
                return Current_RepackageMsix.appxmanifest.IManifestPackage;
            }
        }

        /// <summary>
        /// The settings value that is passed to every AddNamespaceIf_ call below. It is read fresh
        /// from MainConfigOperationalRequests each time, so a change to the settings applies to the
        /// next handler that runs.
        /// </summary>
        private bool DoNotChangeMinVersion
        {
            get
            {
                return MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion;
            }
        }

        /// <summary>
        /// Opens a new heading in the fixes-applied part of the analysis report and returns its
        /// element. Detail and RemoveIngredients then write lines under it, so a handler calls this
        /// once, before its loop.
        /// </summary>
        private XmlElement Report(string title, string detail)
        {
            return Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied(title, detail);
        }

        /// <summary>
        /// Every line written here is filed under the AppXManifest category. File and registry
        /// changes call AnalysisReport_AddToFixDetail directly, with FileRemoval, FileAddition,
        /// FileCopy or Registry instead.
        /// </summary>
        private void Detail(XmlElement report, string text)
        {
            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "AppXManifest", text);
        }

        /// <summary>The manifest's applications; none when it has no Applications element.</summary>
        private IEnumerable<Application> ManifestApps
        {
            get
            {
                // Both checks are needed, because a manifest may lack the Applications element or
                // may have it without a list. Loops over ManifestApps then just run zero times,
                // with no null check of their own.
                if (Manifest.man_Applications == null || Manifest.man_Applications.ApplicationsList == null)
                {
                    return Enumerable.Empty<Application>();
                }
                return Manifest.man_Applications.ApplicationsList;
            }
        }

        #region Buttons in the issue lists
        /// <summary>The fix button in an issue's row; the row's DataContext is the issue.</summary>
        private void FixIssue_Click(object sender, RoutedEventArgs e)
        {
            // The sender is the button. Its DataContext, inherited from the row, is the
            // AnalyzedIssue shown there, and a row bound to anything else is ignored.
            FrameworkElement row = sender as FrameworkElement;
            if (row != null && row.DataContext is AnalyzedIssue boundItem)
            {
                BoundItemReturn result = ProcessBoundItem(boundItem, false);
                // A fix that started a new analysis updates the display when that ends
                if (!result.startedReAnalysis)
                {
                    UpdateDisplay();
                }
            }
        }

        /// <summary>The pre-PSF "Clean up" button: fixes each open pre-PSF item, then re-analyses, as Label_CleanupArea says.</summary>
        private void Button_AllPrePsfAdjustmentArea_Click(object sender, RoutedEventArgs e)
        {
            // The open items are taken first, as a fix may change the list
            List<AnalyzedIssue> openItems = new List<AnalyzedIssue>();
            // Items already fixed, or marked not fixable for now, are skipped, so a second click
            // handles only what is still open.
            foreach (AnalyzedIssue item in Current_RepackageMsix.analysis.AnalyzedPrePsfList)
            {
                if (!item.IssueFixed && !item.IssueNotFixableAtCurrent)
                {
                    openItems.Add(item);
                }
            }
            foreach (AnalyzedIssue item in openItems)
            {
                // A fix that started a new analysis ends the clean-up
                if (ProcessBoundItem(item, false).startedReAnalysis)
                {
                    // Returning here also skips the rerun at the end, so only one analysis runs.
                    return;
                }
            }
            // The analyzer buttons are disabled before the rerun. CurrentAutoFixStage is passed
            // on, so an automatic run keeps its stage in the new analysis.
            EnableDisableAnalyzerButtons(false);
            ((MainWindow)System.Windows.Application.Current.MainWindow).ReRunAnalysis(false, false, CurrentAutoFixStage);
        }

        private void AddConfigurePsfButton(object sender, RoutedEventArgs e)
        {
            // The Java issue, in whichever list holds it, gives the PSF its Java version
            List<AnalyzedIssue> issues = new List<AnalyzedIssue>();
            // The three lists are searched in this order, and the first Java issue found wins.
            issues.AddRange(Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList);
            issues.AddRange(Current_RepackageMsix.analysis.AnalyzedIssueOptionalList);
            issues.AddRange(Current_RepackageMsix.analysis.AnalyzedIssueUnfixedInfoList);
            AnalyzedIssue java = null;
            foreach (AnalyzedIssue issue in issues)
            {
                if (issue.IssueType == AnalyzedIssueType.IssueType_HasJava)
                {
                    java = issue;
                    break;
                }
            }
            AnalyzedJavaVersion javaVersion = null;
            if (java != null)
            {
                javaVersion = java.AnalyzedJavaVersion;
            }
            // javaVersion stays null when no list holds a Java issue. AddConfigurePsf also gets
            // the operational requests and the auto-fix stage.
            AddConfigurePsf(sender, false, MainConfigOperationalRequests, javaVersion, CurrentAutoFixStage);
        }

        /// <summary>Opens the PSF editor on the config.json already in the package.</summary>
        private void EditConfigurePsf_Click(object sender, RoutedEventArgs e)
        {
            // The editor gets the package and the settings that control its own changes: the debug
            // flag, the min-version setting, whether to skip adding VC runtimes for the PSF, and
            // whether to disable desktop shortcuts.
            PsfEditor psfEditor = new PsfEditor(Current_RepackageMsix, Current_RepackageMsix.UsedDebug, DoNotChangeMinVersion, MainConfigOperationalRequests.AutoSkipAddVCRuntimesForPsf, MainConfigOperationalRequests.AutoDisableShortcutsToDesktop);
            psfEditor.ShowDialog();
            // When the dialog closes without a requested change, nothing is copied back or
            // redrawn.
            if (psfEditor.DidRequestChange)
            {
                // UsedDebug is copied back before the PSF tab is redrawn, so the tab shows the
                // editor's choice.
                Current_RepackageMsix.UsedDebug = psfEditor.UsedDebug;
                ((MainWindow)System.Windows.Application.Current.MainWindow).Display_Tab_Psf();
                UpdateDisplay();
            }
        }
        #endregion Buttons in the issue lists

        #region Helpers
        /// <summary>
        /// The placeholder application that hosts extensions without an application of their own:
        /// an existing one is reused, otherwise MakeEmptyApp adds one.
        /// </summary>
        private Application FindOrMakeDummyApp()
        {
            // A manifest without an Applications element gets one, built with the package's temp
            // folder, so that the placeholder search and MakeEmptyApp have a container to work
            // with.
            if (Manifest.man_Applications == null)
            {
                Manifest.man_Applications = new Applications(null, Current_RepackageMsix.GetTempFolder());
            }
            // The placeholder's Executable starts with "NonApplication"
            foreach (Application app in ManifestApps)
            {
                if (app.Executable != null && app.Executable.StartsWith("NonApplication"))
                {
                    return app;
                }
            }
            return MakeEmptyApp(null, null);
        }

        /// <summary>The first application, else the placeholder one.</summary>
        private Application FirstAppOrDummy()
        {
            // The loop stops on its first pass, which takes the first application in manifest
            // order.
            Application first = null;
            foreach (Application app in ManifestApps)
            {
                first = app;
                break;
            }
            // An empty or missing application list falls through to FindOrMakeDummyApp.
            if (first == null)
            {
                first = FindOrMakeDummyApp();
            }
            return first;
        }

        private Application FindAppForExe(string packagePath)
        {
            // A null path, such as a shortcut without a target, returns null without searching.
            if (packagePath == null)
            {
                return null;
            }
            Application app = Manifest.FindManifestApplication(packagePath);
            // Otherwise the application whose config.json entry starts the exe
            if (app == null && Current_RepackageMsix.psfJson != null)
            {
                app = Manifest.FindManifestApplicationViaJson(packagePath, Current_RepackageMsix.psfJson);
            }
            return app;
        }

        /// <summary>
        /// Adds a com4 ProgId for the CLSID to the application's com4 server, creating the
        /// extension and server when missing. Returns true when a ProgId was added whose Id is
        /// longer than 39 characters, which raises the minimum OS version.
        /// </summary>
        private bool AddCom4ProgId(Application app, string progId, string clsid, string currentVersion)
        {
            // If any of the three inputs is missing, the method returns false and adds nothing.
            if (app == null || progId == null || clsid == null)
            {
                return false;
            }
            if (app.Extensions == null)
            {
                app.Extensions = new ApplicationExtensions(null);
            }
            Com4.ApplicationExtension ext = null;
            // Only the first com4 extension with the windows.comServer category is used. Later
            // ones are never searched or added to.
            foreach (Com4.ApplicationExtension existing in app.Extensions.Com4_ApplicationExtensionList)
            {
                if (existing.Category == "windows.comServer")
                {
                    ext = existing;
                    break;
                }
            }
            if (ext == null)
            {
                ext = new Com4.ApplicationExtension(null) { Category = "windows.comServer" };
                app.Extensions.Com4_ApplicationExtensionList.Add(ext);
            }
            Com4.ComServer server = null;
            // In the same way, the first server of that extension gets the ProgId. A new server is
            // created only when the list is empty.
            if (ext.ComServerList.Count > 0)
            {
                server = ext.ComServerList[0];
            }
            if (server == null)
            {
                server = new Com4.ComServer(null);
                ext.ComServerList.Add(server);
            }
            // A ProgId the server already has, in any case, is not added again
            foreach (Com4.ProgId existing in server.ProgIdList)
            {
                if (progId.Equals(existing.Id, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            // The CLSID is stored in the form Guid_RemoveBracketsLowerCase returns, whatever form
            // the analysis gave it in.
            Com4.ProgId newProgId = new Com4.ProgId(null) { Id = progId, Clsid = StaticClass.Guid_RemoveBracketsLowerCase(clsid) };
            // CurrentVersion is set only when it is given and differs from the ProgId. For
            // example, ProgId App.Doc with App.Doc.2 sets it, while App.Doc with App.Doc leaves it
            // out.
            if (currentVersion != null && !currentVersion.Equals(progId))
            {
                newProgId.CurrentVersion = currentVersion;
            }
            server.ProgIdList.Add(newProgId);
            // A 40-character ProgId returns true and a 39-character one returns false. A duplicate
            // already returned false above, whatever its length, so it never raises the minimum
            // version.
            return progId.Length > 39;
        }

        /// <summary>The application's windows.comServer server, created when missing.</summary>
        private static Com.ComServer ComServerOf(Application app)
        {
            // Static because it touches only the given application. The extensions element is
            // created when missing. Then the first Com extension with the windows.comServer
            // category, and its first server, are reused or created, as AddCom4ProgId does for
            // com4.
            if (app.Extensions == null)
            {
                app.Extensions = new ApplicationExtensions(null);
            }
            Com.ApplicationExtension ext = null;
            foreach (Com.ApplicationExtension existing in app.Extensions.Com_ApplicationExtensionList)
            {
                if (existing.Category == "windows.comServer")
                {
                    ext = existing;
                    break;
                }
            }
            if (ext == null)
            {
                ext = new Com.ApplicationExtension(null) { Category = "windows.comServer" };
                app.Extensions.Com_ApplicationExtensionList.Add(ext);
            }
            Com.ComServer server = null;
            if (ext.ComServerList.Count > 0)
            {
                server = ext.ComServerList[0];
            }
            if (server == null)
            {
                server = new Com.ComServer(null);
                ext.ComServerList.Add(server);
            }
            return server;
        }

        /// <summary>
        /// Serves a shell extension DLL's CLSID through a COM surrogate on the application. With
        /// useDllHost false the named system surrogate (e.g. PreviewHost) hosts it. Returns the
        /// report line, or "" when the CLSID is already defined.
        /// </summary>
        private string CreateComSurrogateServer(Application app, RegistryFTAShellExEntryPoint entryPoint, string surrogateName, string displayName, bool useDllHost)
        {
            // The caller's display name wins, then the entry point's. If both are null,
            // AddComSurrogate names the server and class after the CLSID.
            string name = displayName;
            if (name == null)
            {
                name = entryPoint.DisplayName;
            }
            // DllHost is the surrogate when none is named
            string systemSurrogate = null;
            if (!useDllHost)
            {
                systemSurrogate = surrogateName;
            }
            // surrogateName is ignored when useDllHost is true. AddComServer passes null and true,
            // so the surrogates it makes name no system surrogate.
            return AddComSurrogate(app, entryPoint.Clsid, entryPoint.filepathtodll, entryPoint.ThreadingModel, name, systemSurrogate);
        }

        private string AddComSurrogate(Application app, string clsid, string dllPath, string threadingModel, string displayName, string systemSurrogate)
        {
            // The CLSID is normalised before the lookup. If any application already defines it,
            // the method returns the empty string and adds nothing, so callers test the result's
            // length before logging it.
            string id = StaticClass.Guid_RemoveBracketsLowerCase(clsid);
            if (IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, id) != null)
            {
                return "";
            }
            // Without a display name the CLSID names the server and its class
            string name = displayName;
            if (name == null)
            {
                name = id;
            }
            Com.SurrogateServer surrogate = new Com.SurrogateServer(null) { DisplayName = name };
            // The schema's form of the name, e.g. "PreviewHost"
            if (systemSurrogate != null)
            {
                surrogate.SystemSurrogate = systemSurrogate;
            }
            // A registry entry without a ThreadingModel gets Both.
            string threading = threadingModel;
            if (threading == null)
            {
                threading = "Both";
            }
            // The surrogate holds one class. Its Path is the dll, and its base class carries the
            // CLSID and name. The surrogate goes on the application's first windows.comServer
            // server.
            Com.SurrogateClass surrogateClass = new Com.SurrogateClass(null) { Path = dllPath, ThreadingModel = threading };
            surrogateClass.BaseClass = new Com.OutOfProcessClass(null) { Id = id, DisplayName = name };
            surrogate.Classes.Add(surrogateClass);
            ComServerOf(app).SurrogateServers.Add(surrogate);
            return "Added COM surrogate server for CLSID " + id + " (" + dllPath + ").";
        }

        /// <summary>Serves a shell extension exe's CLSID through a COM exe server on the application.</summary>
        private string CreateComExeServer(Application app, RegistryFTAShellExEntryPoint entryPoint)
        {
            // Same early return as AddComSurrogate: a CLSID the manifest already defines gives the
            // empty string and no server.
            string id = StaticClass.Guid_RemoveBracketsLowerCase(entryPoint.Clsid);
            if (IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, id) != null)
            {
                return "";
            }
            // Without a display name the server is named after its exe, the class after its CLSID
            string serverName = entryPoint.DisplayName;
            if (serverName == null)
            {
                serverName = StaticClass.GetFileName(entryPoint.filepathtoexe);
            }
            string className = entryPoint.DisplayName;
            if (className == null)
            {
                className = id;
            }
            // Executable keeps the entry point's exe path as given. The one class carries the
            // normalised CLSID.
            Com.ExeServer exeServer = new Com.ExeServer(null) { Executable = entryPoint.filepathtoexe, DisplayName = serverName };
            exeServer.Classes.Add(new Com.OutOfProcessClass(null) { Id = id, DisplayName = className });
            ComServerOf(app).ExeServers.Add(exeServer);
            return "Added COM exe server for CLSID " + id + " (" + entryPoint.filepathtoexe + ").";
        }

        /// <summary>Registers the proxy/stub of the handler's CLSID from the package registry.</summary>
        private void CreateComProxyServer(PackageExtensions packageExtensions, RegistryFTAShellExEntryPoint entryPoint)
        {
            packageExtensions.AddComProxyDll(Current_RepackageMsix.virtualregistry, entryPoint.Clsid, Current_RepackageMsix.GetTempFolder());
        }

        /// <summary>True when the exe's PE header names the console subsystem.</summary>
        private bool ExecutableIsConsoleApp(Ingredient exe)
        {
            // The analysis keeps the PE header it read on the ingredient; another exe is read here and kept the same way
            if (exe.peinfo == null)
            {
                // The header is read from SourceName, the file on disk. The result is stored on
                // the ingredient, so a second call for the same exe reads nothing.
                exe.peinfo = new RepackageMsix.PeInfo.AnalyzedPeInfo(exe.SourceName);
            }
            // Any other subsystem, such as a Windows GUI exe, gives false.
            return exe.peinfo.bitwin.exewintype == RepackageMsix.PeInfo.ExeWinType.Console;
        }

        /// <summary>
        /// Removes the installer vendor's own runtime files (the "aistub" launcher and its
        /// companions) from the package and points the applications that start through the stub
        /// at the real executable named in its config.json entry; one without such an entry is removed.
        /// </summary>
        private void ProcessRemoveAdvancedInstallerPsf()
        {
            // The report heading is opened first, so the application changes and file removals
            // below are logged under it. The heading is written even when nothing matches.
            XmlElement report = Report("AdvancedInstaller", "Removed the installer vendor's runtime fixups.");
            // A copy, as applications are removed in the loop
            foreach (Application app in ManifestApps.ToList())
            {
                // ToLower makes the test ignore case, so AiStub.exe and aistub.exe both match,
                // anywhere in the Executable path.
                if (app.Executable != null && app.Executable.ToLower().Contains("aistub"))
                {
                    // The application's config.json entry names the real executable
                    PsfJson.JConfig_Application target = null;
                    if (Current_RepackageMsix.psfJson != null)
                    {
                        // The config.json entry is found by the application's Id, so the manifest
                        // Id and the JSON id must match for the redirect to happen.
                        target = Current_RepackageMsix.psfJson.FindApplicationByApplicationId(app.Id);
                    }
                    if (target != null && target.executable != null)
                    {
                        Detail(report, "Application " + app.Id + " now starts " + target.executable + " instead of " + app.Executable);
                        // Detail is written before the assignment, so the line names both the new
                        // executable and the old one.
                        app.Executable = target.executable;
                    }
                    else
                    {
                        // Nothing names the real executable, and the stub is removed below
                        Manifest.man_Applications.ApplicationsList.Remove(app);
                        // The removed application object is still held here, so its Id and old
                        // Executable can still be logged.
                        Detail(report, "Removed application " + app.Id + ", which started " + app.Executable);
                    }
                }
            }
            // Every ingredient whose package name contains aistub, in any case and in any folder,
            // is collected. They are removed only after every application has been redirected or
            // removed.
            List<Ingredient> stubFiles = new List<Ingredient>();
            foreach (Ingredient ingredient in Current_RepackageMsix.ingredients.IngredientList)
            {
                if (ingredient.PackageName.ToLower().Contains("aistub"))
                {
                    stubFiles.Add(ingredient);
                }
            }
            RemoveIngredients(stubFiles, report);
        }

        private void RemoveIngredients(IEnumerable<Ingredient> ingredients, XmlElement report)
        {
            // A copy, as the ingredients may come from the list they are removed from
            List<Ingredient> toRemove = new List<Ingredient>();
            // Null entries are dropped here, so callers can pass lists that contain nulls.
            foreach (Ingredient ingredient in ingredients)
            {
                if (ingredient != null)
                {
                    toRemove.Add(ingredient);
                }
            }
            foreach (Ingredient ingredient in toRemove)
            {
                // Each removal is logged under the FileRemoval category with the file's package
                // name.
                Current_RepackageMsix.ingredients.RemoveFromList(ingredient, true);
                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "FileRemoval", "Removed " + ingredient.PackageName);
            }
        }

        /// <summary>Removes the desktop7 shortcut from whichever application holds it; an emptied extension goes too.</summary>
        private bool RemoveDesktop7Shortcut(IPackage.Desktop7.Shortcut shortcut)
        {
            foreach (Application app in ManifestApps)
            {
                if (app.Extensions != null)
                {
                    // ToList copies the list, because an emptied extension is removed from the
                    // original inside the loop.
                    foreach (IPackage.Desktop7.ApplicationExtension ext in app.Extensions.Desktop7_ExtensionsList.ToList())
                    {
                        if (ext.ShortcutList.Remove(shortcut))
                        {
                            // Only the first extension holding the shortcut loses it, and the
                            // search ends there. An extension is dropped only when its last
                            // shortcut is gone and its category is windows.shortcut.
                            if (ext.ShortcutList.Count == 0 && ext.Category == "windows.shortcut")
                            {
                                app.Extensions.Desktop7_ExtensionsList.Remove(ext);
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>Adds a uap5 startup task to the application unless it has one.</summary>
        private bool AddStartupTask(Application app)
        {
            // The extensions element is created when missing. An application that already has a
            // uap5 windows.startupTask extension keeps it, and false tells the caller there is
            // nothing to log.
            if (app.Extensions == null)
            {
                app.Extensions = new ApplicationExtensions(null);
            }
            foreach (IPackage.Uap5.ApplicationExtension existing in app.Extensions.Uap5_ExtensionsList)
            {
                if (existing.Category == "windows.startupTask")
                {
                    return false;
                }
            }
            IPackage.Uap5.ApplicationExtension ext = new IPackage.Uap5.ApplicationExtension(null) { Category = "windows.startupTask" };
            ((IPackage.ExtensionBase)ext).Executable = app.Executable;
            ((IPackage.ExtensionBase)ext).EntryPoint = "Windows.FullTrustApplication";
            // The task shows the application's display name, uap or uap3, else its Id
            string displayName = null;
            if (app.Uap_VisualElementsChoice != null)
            {
                displayName = app.Uap_VisualElementsChoice.DisplayName;
            }
            if (displayName == null && app.Uap3_VisualElementsChoice != null && app.Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null)
            {
                displayName = app.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName;
            }
            if (displayName == null)
            {
                displayName = app.Id;
            }
            // TaskId is the application Id plus Startup, so App1 gives App1Startup. The task
            // starts enabled.
            ext.StartupTaskList.Add(new IPackage.Uap5.StartupTask(null) { TaskId = app.Id + "Startup", Enabled = true, DisplayName = displayName });
            app.Extensions.Uap5_ExtensionsList.Add(ext);
            // The uap5 namespace is requested for every task added.
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap5(Current_RepackageMsix, true, DoNotChangeMinVersion);
            return true;
        }

        /// <summary>Adds a classic shell extension handler (desktop9) for the file type with the server that hosts its CLSID.</summary>
        private bool AddClassicShellExHandler(RegistryFTAShellExEntryPoint entryPoint, XmlElement report)
        {
            // A handler that is already matched in the manifest, or that the analysis marked as
            // unsupportable, returns false with nothing changed.
            if (entryPoint.HasMatchingManifestEntry || !entryPoint.IsPossibleToSupport)
            {
                return false;
            }
            string clsid = StaticClass.Guid_RemoveBracketsLowerCase(entryPoint.Clsid);
            // The PSF's FTA COM application, else the one with the file type, else the one defining
            // the CLSID, else the placeholder
            Application app = StaticClass.FindPsfFtaComManifestApplication(Manifest);
            if (app == null)
            {
                app = IPackage.IPackage.FindManifestApplicationByFileType(Manifest, entryPoint.DotExt);
            }
            if (app == null)
            {
                app = IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, clsid);
            }
            if (app == null)
            {
                app = FindOrMakeDummyApp();
            }
            if (app.Extensions == null)
            {
                app.Extensions = new ApplicationExtensions(null);
            }
            IPackage.Desktop9.ApplicationExtension ext = null;
            // As with the COM server, only the first classic context menu extension of the chosen
            // application is searched, and one is created when there is none.
            foreach (IPackage.Desktop9.ApplicationExtension existing in app.Extensions.Desktop9_ExtensionsList)
            {
                if (existing.Category == "windows.fileExplorerClassicContextMenuHandler")
                {
                    ext = existing;
                    break;
                }
            }
            if (ext == null)
            {
                ext = new IPackage.Desktop9.ApplicationExtension(null) { Category = "windows.fileExplorerClassicContextMenuHandler" };
                app.Extensions.Desktop9_ExtensionsList.Add(ext);
            }
            if (ext.fileExplorerClassicContextMenuHandler == null)
            {
                ext.fileExplorerClassicContextMenuHandler = new IPackage.Desktop9.FileExplorerClassicContextMenuHandler(null);
            }
            // The handler is added once per file type and CLSID
            bool hasHandler = false;
            foreach (IPackage.Desktop9.ExtensionHandler handler in ext.fileExplorerClassicContextMenuHandler.ExtensionHandlerList)
            {
                // Type and the normalised CLSID are compared with exact string equality, and a
                // matching pair is not added again.
                if (handler.Type == entryPoint.DotExt && handler.Clsid == clsid)
                {
                    hasHandler = true;
                    break;
                }
            }
            if (!hasHandler)
            {
                ext.fileExplorerClassicContextMenuHandler.ExtensionHandlerList.Add(new IPackage.Desktop9.ExtensionHandler(null) { Type = entryPoint.DotExt, Clsid = clsid });
                Detail(report, "Added desktop9 classic context menu handler for " + entryPoint.DotExt + " with CLSID " + clsid);
            }
            // The COM server is added even when the handler already existed. The server helpers
            // add nothing for a CLSID the manifest already defines.
            AddComServer(app, entryPoint, report);
            // Marking the entry point makes a later call skip it at the first check.
            entryPoint.HasMatchingManifestEntry = true;
            return true;
        }

        /// <summary>A dll is served through a surrogate, an exe through an exe server; what was added goes in the report.</summary>
        private void AddComServer(Application app, RegistryFTAShellExEntryPoint entryPoint, XmlElement report)
        {
            string server = "";
            // A dll path is used before an exe path. An entry point with neither gets no server
            // and no report line.
            if (entryPoint.filepathtodll != null)
            {
                // With a null surrogate name, a null display name and useDllHost true, the server
                // is a DllHost surrogate named from the entry point or its CLSID.
                server = CreateComSurrogateServer(app, entryPoint, null, null, true);
            }
            else if (entryPoint.filepathtoexe != null)
            {
                server = CreateComExeServer(app, entryPoint);
            }
            if (server.Length > 0)
            {
                Detail(report, server);
            }
        }
        #endregion Helpers

        #region Package cleanup
        /// <summary>COM GUIDs in the manifest are written in lower case, as the platform expects.</summary>
        private bool ProcessIssueMasterPackager(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlDocument doc = new XmlDocument();
            // The manifest is turned into its pretty text and loaded as plain XML, so the
            // attributes can be reached with XPath. The result is loaded back below.
            doc.LoadXml(Current_RepackageMsix.appxmanifest.CurrentManifestToPrettyString());
            int changed = 0;
            // The attributes of every element in a COM namespace; a GUID in upper case is lowered
            foreach (XmlAttribute attribute in doc.SelectNodes("//*[contains(namespace-uri(), '/com/')]/@*"))
            {
                // Guid.TryParse accepts forms with or without braces, so both count. Only a value
                // whose lower-case form differs is changed and counted, and other attributes in
                // COM namespaces are left alone.
                if (Guid.TryParse(attribute.Value, out _) && attribute.Value != attribute.Value.ToLower())
                {
                    attribute.Value = attribute.Value.ToLower();
                    changed++;
                }
            }
            // If the edited text can't be loaded back, the method returns false before any report
            // is written, and the issue stays open.
            if (!Current_RepackageMsix.appxmanifest.UpdateManifestFromString(doc.OuterXml))
            {
                return false;
            }
            XmlElement report = Report("MasterPackager", "COM GUIDs in the AppXManifest were changed to lower case.");
            // The count is logged even when it is zero.
            Detail(report, changed + " GUIDs lowered.");
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessUnnecessaryFiles_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // Every file the analysis listed is removed and logged under FileRemoval. The issue is
            // then closed without checking the package again.
            XmlElement report = Report("UnnecessaryFiles", "The following files matched the file filters and were removed:");
            RemoveIngredients(boundItem.AnalyzedFilesForRemoval, report);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessUnnecessaryRegistry_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // Without a package registry the issue stays open
            if (Current_RepackageMsix.virtualregistry == null)
            {
                return false;
            }
            XmlElement report = Report("UnnecessaryRegistry", "The following registry keys and values matched the registry filters and were removed:");
            foreach (string keyPath in boundItem.AnalyzedRegistryForRemoval)
            {
                // Each entry is tried as a key path first. A key that is found is deleted and
                // logged by its path.
                VRegKey key = Current_RepackageMsix.virtualregistry.FindKey(keyPath);
                if (key != null)
                {
                    Current_RepackageMsix.virtualregistry.M_DeleteKey(key);
                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "Registry", "Removed " + keyPath);
                }
                else if (keyPath.Contains("\\"))
                {
                    // A value is listed by its key path and name
                    VRegItem value = Current_RepackageMsix.virtualregistry.FindItem(keyPath.Substring(0, keyPath.LastIndexOf('\\')), keyPath);
                    // An entry that is neither a key nor a value found this way, or that has no
                    // backslash, is skipped without a report line.
                    if (value != null)
                    {
                        Current_RepackageMsix.virtualregistry.M_DeleteItem(value);
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "Registry", "Removed " + keyPath);
                    }
                }
            }
            // The issue closes even when some entries were not found.
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Uninstallers lose their files, their shortcuts and the applications that start them.</summary>
        private bool ProcessRemoveUninstallers_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Uninstallers", "The following uninstallers were removed from the package:");
            foreach (AnalyzedUninstaller uninstaller in boundItem.AnalyzedUninstallerList)
            {
                foreach (Application app in uninstaller.ManifestApplicationList)
                {
                    // Removal needs an Applications element. An application that an earlier
                    // uninstaller already removed is not found again, so it is not logged twice.
                    if (Manifest.man_Applications != null && Manifest.man_Applications.ApplicationsList.Remove(app))
                    {
                        Detail(report, "Removed application " + app.Id);
                    }
                }
                // Its files, then the files of its start menu and desktop shortcuts
                List<Ingredient> files = new List<Ingredient>(uninstaller.IngredientReferenceList);
                foreach (StartMenuItem startMenuItem in uninstaller.StartMenuItemList)
                {
                    files.Add(startMenuItem.Ing);
                }
                foreach (DesktopMenuItem desktopItem in uninstaller.DesktopMenuItemList)
                {
                    files.Add(desktopItem.Ing);
                }
                // Nulls in this list, such as a shortcut item without an ingredient, are dropped
                // by RemoveIngredients.
                RemoveIngredients(files, report);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessUnnecessarySchema_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("UnnecessarySchemas", "The following namespaces were removed from the AppXManifest:");
            foreach (IPackage.NameSpace ns in boundItem.AnalyzedSchemasForRemoval)
            {
                // Only namespaces that Remove actually finds are logged, each as key=value.
                if (Manifest.NameSpaceDefinitions.Namespaces.Remove(ns))
                {
                    Detail(report, ns.Key + "=" + ns.Value);
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Long names replace the 8.3 short names in the package's COM registrations, each in its value's own form.</summary>
        private bool ProcessComShortNameFixup(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("ComShortNames", "Short file names in COM registrations were replaced:");
            foreach (AnalyzedCOMShortName shortName in boundItem.Analyzed_COMShortNameList)
            {
                // The one value found, else every value of the key found
                List<VRegItem> items = new List<VRegItem>();
                if (shortName.VRegItem != null)
                {
                    items.Add(shortName.VRegItem);
                }
                else if (shortName.VRegKey != null && shortName.VRegKey.SubItems != null)
                {
                    items.AddRange(shortName.VRegKey.SubItems);
                }
                foreach (VRegItem item in items)
                {
                    // The registry data is read as a string. A value that converts to an empty
                    // string has nothing to replace and is skipped.
                    string value = StaticClass.Reg_DataArrayToString(item.Data);
                    if (value.Length == 0)
                    {
                        continue;
                    }
                    // The path is replaced on its own; its quotes and arguments are written back as they were
                    SplitFilePathAndArguments split = new SplitFilePathAndArguments(value);
                    // The first character decides whether the value is quoted, with either a
                    // straight or a curly opening quote. path drops that character, so the prefix
                    // tests below see where the path itself begins.
                    bool quoted = value[0] == '"' || value[0] == '“';
                    string path = value;
                    if (quoted)
                    {
                        path = value.Substring(1);
                    }
                    // The split path, not the quoted value, is looked up among the ingredients. A
                    // null result, or one equal to the path, means no long name was found, and the
                    // value is left as it was.
                    string longValue = StaticClass.ReplaceShortnameIfCanFindLongName2(split.FilePath, Current_RepackageMsix.ingredients);
                    if (longValue != null && longValue != split.FilePath)
                    {
                        // The long name comes back as a package path (VFS\...): a "[{Token}]" or native value is written back in that form
                        if (path.StartsWith("[{"))
                        {
                            if (longValue.StartsWith("VFS\\"))
                            {
                                longValue = StaticClass.ReplaceVFSWithRegistryPath(longValue);
                            }
                            else
                            {
                                longValue = "[{AppVPackageRoot}]\\" + longValue;
                            }
                        }
                        else if (path.Length > 2 && path[1] == ':')
                        {
                            // A value such as C:\PROGRA~1\App\app.exe has ':' at index 1, so the
                            // long name goes back in native form. Anything else keeps the package
                            // path.
                            longValue = StaticClass.ReplaceVFSWithNativePath(longValue);
                        }
                        if (quoted)
                        {
                            // The same character goes on both ends, taken from the value's first
                            // character, so a curly opening quote is also used to close.
                            longValue = value[0] + longValue + value[0];
                        }
                        if (!string.IsNullOrEmpty(split.Arguments))
                        {
                            // For example, "C:\PROGRA~1\App\app.exe" /s, once the long name is
                            // found, is written back as the native long path in quotes, then a
                            // space and /s.
                            longValue = longValue + " " + split.Arguments;
                        }
                        // The item is rewritten in place under its parent key and name, and logged
                        // under Registry by its full value name.
                        Current_RepackageMsix.virtualregistry.M_AddOrUpdateItem(item.ParentKey, item.Name, longValue);
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "Registry", item.FullValueName + ": " + longValue);
                    }
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>An empty folder that App-V kept gets a small file so that it is packaged.</summary>
        private bool ProcessMissingAppVFoldersList(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("AppVEmptyFolders", "Empty folders from the App-V package were kept in the package:");
            foreach (AnalyzedAppVEmptyFolder folder in boundItem.AnalyzedAppVEmptyFolders_IssueList)
            {
                // Folders already fixed, excluded or ignored are left
                if (!folder.IsFixed && !folder.IsExcluded && !folder.IsIgnored)
                {
                    // The placeholder is first written in the system temp folder, under the
                    // folder's DummyFileName, and is copied into the package from there.
                    string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), folder.DummyFileName);
                    System.IO.File.WriteAllText(tempFile, "Placeholder so that this folder is present in the package.");
                    // AddAFileToPackage2 copies into the folder, so it must exist in the unpacked package
                    System.IO.Directory.CreateDirectory(Current_RepackageMsix.ingredients.BaseLocalTempFolder + "\\" + folder.FolderPackageRelativePath);
                    folder.Ingredient = Current_RepackageMsix.AddAFileToPackage2(tempFile, folder.FolderPackageRelativePath, folder.DummyFileName);
                    // The temp file is deleted whether or not the add returned an ingredient.
                    System.IO.File.Delete(tempFile);
                    if (folder.Ingredient != null)
                    {
                        // Only folders that got an ingredient are logged, but the issue closes in
                        // any case.
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "FileAddition", folder.FolderPackageRelativePath);
                    }
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>VC runtime files leave the package; the VCLibs framework they need becomes a dependency.</summary>
        private bool ProcessVCRuntimeDetected(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // The issue's state is whatever ReplaceVCRuntimesWithDependencies on the main window
            // returns. A false result leaves the issue open and is passed back to the caller.
            boundItem.IssueFixed = ((MainWindow)System.Windows.Application.Current.MainWindow).ReplaceVCRuntimesWithDependencies();
            return boundItem.IssueFixed;
        }

        /// <summary>Copies the package dlls next to the system dlls of their bitness (VFS\SystemX86/X64) or to the package root.</summary>
        private bool CopyDlls(AnalyzedIssue boundItem, bool toSystemFolders)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            string title;
            if (toSystemFolders)
            {
                title = "Dlls were copied to the VFS system folders:";
            }
            else
            {
                title = "Dlls were copied to the package root:";
            }
            XmlElement report = Report("CopyDlls", title);
            // Every dll of the analysis is considered, not only those named by this issue.
            foreach (AnalyzedDll dll in Current_RepackageMsix.analysis.AnalyzedDllList)
            {
                // Only dlls still in the package
                if (dll.ingredient == null || dll.WasRemovedFromPackage)
                {
                    continue;
                }
                // "" is the package root; an AnyCPU dll goes to both system folders
                List<string> folders = new List<string>();
                if (!toSystemFolders)
                {
                    folders.Add("");
                }
                else
                {
                    // A dll without PE info counts as Unknown. Unknown, or any bitness other than
                    // x86, x64 or AnyCPU, gets no system folder, so that dll is not copied at all.
                    RepackageMsix.PeInfo.ExeBitType bits = RepackageMsix.PeInfo.ExeBitType.Unknown;
                    if (dll.peinfo != null)
                    {
                        bits = dll.peinfo.bitwin.exebittype;
                    }
                    if (bits == RepackageMsix.PeInfo.ExeBitType.x86 || bits == RepackageMsix.PeInfo.ExeBitType.AnyCPU)
                    {
                        folders.Add("VFS\\SystemX86");
                    }
                    if (bits == RepackageMsix.PeInfo.ExeBitType.x64 || bits == RepackageMsix.PeInfo.ExeBitType.AnyCPU)
                    {
                        folders.Add("VFS\\SystemX64");
                    }
                }
                foreach (string folder in folders)
                {
                    // A copy that CopyIngredientToNewFolder reports as failed is not logged and is
                    // not retried.
                    if (Current_RepackageMsix.ingredients.CopyIngredientToNewFolder(dll.ingredient, folder, Current_RepackageMsix.GetTempFolder()))
                    {
                        string where = folder;
                        // An x64 dll is logged as copied to VFS\SystemX64. A root copy, whose
                        // folder is the empty string, is logged as copied to the package root.
                        if (folder == "")
                        {
                            where = "package root";
                        }
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "FileCopy", dll.ingredient.PackageName + " to " + where);
                    }
                }
            }
            // The package is marked after the loop, whether or not any copy succeeded.
            Current_RepackageMsix.HaveCopiedDllsAlready = true;
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>
        /// The two issue types share CopyDlls and differ only in the target folders.
        /// </summary>
        private bool ProcessCandidateFor_CopyDllsToSystemFolders(AnalyzedIssue boundItem)
        {
            return CopyDlls(boundItem, true);
        }

        private bool ProcessCandidateFor_CopyDllsToPkgRoot(AnalyzedIssue boundItem)
        {
            return CopyDlls(boundItem, false);
        }
        #endregion Package cleanup

        #region Start menu and shortcuts
        /// <summary>The applications are grouped in one start menu folder named after the package.</summary>
        private bool ProcessMultipleStartMenuShortcutsNeedFolderOrganization(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // The package's display name, else its identity name
            string group = null;
            // If Properties or its DisplayName is missing, the identity Name becomes the group, so
            // the manifest must have an identity.
            if (Manifest.man_Properties != null)
            {
                group = Manifest.man_Properties.DisplayName;
            }
            if (group == null)
            {
                group = Manifest.man_Identity.Name;
            }
            XmlElement report = Report("StartMenuFolder", "The following applications were put in the start menu folder " + group + ":");
            foreach (Application app in boundItem.AnalyzedMultipleStartMenuShortcutsNeedFolderOrganizationList)
            {
                // VisualGroup is a uap3 attribute, so uap visual elements move into a uap3 one
                if (app.Uap_VisualElementsChoice != null)
                {
                    // The uap element is wrapped, not copied: the same object becomes the inner
                    // choice of the new uap3 element, and the uap slot is cleared so the element
                    // is held only once.
                    app.Uap3_VisualElementsChoice = new IPackage.Uap3.VisualElementsChoice(null) { Uap_VisualElementsChoice = app.Uap_VisualElementsChoice };
                    app.Uap_VisualElementsChoice = null;
                }
                // An application with neither form of visual elements is skipped without a report
                // line.
                if (app.Uap3_VisualElementsChoice != null)
                {
                    app.Uap3_VisualElementsChoice.VisualGroup = group;
                    Detail(report, app.Id);
                }
            }
            // uap3 is requested once, after the loop, even when no application changed.
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap3(Current_RepackageMsix, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessBadDesktop7Shortcut(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Desktop7Shortcut", "The following desktop7:shortcut entries were corrected:");
            foreach (AnalyzedDesktop7Shortcut d7 in boundItem.Analyzed_Desktop7Shortcut_IssueList)
            {
                // Only entries tied to a desktop7:shortcut of the manifest
                if (d7.d7Shortcut == null)
                {
                    continue;
                }
                if (d7.HasBadLnk || d7.HasMissingLnkIngredient)
                {
                    // A .lnk whose icon is missing is rebuilt to start the application's exe with its logo, as the
                    // analysis gives them; a shortcut it can't rebuild (the .lnk itself missing) is removed
                    Ingredient lnk = null;
                    if (!d7.HasMissingLnkIngredient)
                    {
                        // The .lnk is looked up by turning the shortcut's registry-style path into
                        // its VFS package name.
                        lnk = Current_RepackageMsix.ingredients.FindIngredientByPackageName(StaticClass.ReplaceRegistryPathWithVFS(d7.GetRelativeShortcutPath));
                    }
                    // If any piece is missing, whether the .lnk, the target or the icon, the
                    // shortcut is removed from the manifest instead of being rebuilt.
                    if (lnk == null || d7.TargetExeShouldBe == null || d7.IconShouldBe == null)
                    {
                        if (RemoveDesktop7Shortcut(d7.d7Shortcut))
                        {
                            Detail(report, "Removed " + d7.d7Shortcut.File);
                        }
                        continue;
                    }
                    // Target and icon are converted from VFS paths to native paths. The new .lnk
                    // is written over the ingredient's file on disk, so the package keeps the same
                    // file name.
                    Securify.ShellLink.Shortcut shortcut = Securify.ShellLink.Shortcut.CreateShortcut(StaticClass.ReplaceVFSWithNativePath(d7.TargetExeShouldBe), StaticClass.ReplaceVFSWithNativePath(d7.IconShouldBe), 0);
                    shortcut.WriteToFile(lnk.SourceName);
                    Detail(report, "Rebuilt " + d7.d7Shortcut.File + " to start " + d7.TargetExeShouldBe);
                }
                // These corrections also run after a rebuild, so one entry can get a new .lnk,
                // icon and display name in the same pass.
                if (d7.HasMissingIconIngredient && d7.IconShouldBe != null)
                {
                    d7.d7Shortcut.Icon = d7.IconShouldBe;
                }
                if (d7.HasMissingDisplayName && d7.DisplayNameShouldBe != null)
                {
                    d7.d7Shortcut.Desktop10_DisplayName = d7.DisplayNameShouldBe;
                    // desktop10 is requested for each display name set.
                    Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop10(Current_RepackageMsix, true, DoNotChangeMinVersion);
                }
                // This line is written for every entry that wasn't removed, even one where none of
                // the conditions held.
                Detail(report, "Updated " + d7.d7Shortcut.File);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessShortcutDuplication(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("ShortcutDuplication", "The following duplicate desktop7:shortcut entries were removed:");
            foreach (AnalyzedDesktop7Shortcut d7 in boundItem.Analyzed_DuplicateShortcut_IssueList)
            {
                // Only entries that the analysis flagged as duplicates and that are tied to a
                // manifest shortcut are removed. Each is logged only when RemoveDesktop7Shortcut
                // finds it.
                if (d7.IsDuplicate && d7.d7Shortcut != null)
                {
                    if (RemoveDesktop7Shortcut(d7.d7Shortcut))
                    {
                        Detail(report, d7.d7Shortcut.File);
                    }
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Shortcuts in the Startup folder start their application at logon through a startup task.</summary>
        private bool ProcessMissingStartupExtension(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("StartupTask", "Startup tasks were added for the following applications:");
            // all starts true and turns false for any shortcut whose application can't be found.
            // The other shortcuts are still handled.
            bool all = true;
            foreach (AnalyzedShortcutNeedingStartupExtension item in boundItem.Analyzed_ShortcutNeedingStartupExtension)
            {
                // The target of the start menu item's .lnk, else of the desktop item's
                LnkFile lnkFile = null;
                if (item.item != null)
                {
                    lnkFile = item.item.Lnkfile;
                }
                if (lnkFile == null && item.dItem != null)
                {
                    lnkFile = item.dItem.Lnkfile;
                }
                string target = null;
                if (lnkFile != null)
                {
                    target = lnkFile.TargetPath;
                }
                // The .lnk target, a registry-style path, is turned into a VFS package path before
                // the application lookup.
                Application app = FindAppForExe(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(target));
                if (app == null)
                {
                    // The issue stays open for a shortcut whose application isn't found
                    all = false;
                    continue;
                }
                if (AddStartupTask(app))
                {
                    Detail(report, app.Id);
                }
                // Only start menu items are flagged. A desktop item keeps its flag as it was.
                if (item.item != null)
                {
                    item.item.FoundStartupTaskExtension = true;
                }
            }
            // If one shortcut was not matched, the issue stays open and a later call repeats the
            // loop. AddStartupTask then returns false for applications that already got a task, so
            // they are not logged twice.
            boundItem.IssueFixed = all;
            return all;
        }

        /// <summary>Run and RunOnce entries of the package registry become startup tasks of their applications.</summary>
        private bool ProcessIssue_RunKeys(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("RunKeys", "Startup tasks were added for the following Run key entries:");
            bool all = true;
            foreach (AnalyzedRunRegistryEntry run in boundItem.AnalyzedRunRegistryEntryList)
            {
                // Entries already in the manifest are skipped, so a repeat call retries only those
                // whose application wasn't found.
                if (run.IsInManifest)
                {
                    continue;
                }
                // Only the exe is taken from the Run value's command line, and it is turned into a
                // VFS path for the application lookup.
                Application app = FindAppForExe(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(StaticClass.ExtractExeFromLine(run.ItemValue)));
                if (app == null)
                {
                    // The issue stays open for an entry whose application isn't found
                    all = false;
                    continue;
                }
                if (AddStartupTask(app))
                {
                    // Logged as the Run value's name pointing at the application Id.
                    Detail(report, run.ItemName + " -> " + app.Id);
                }
                // The entry is marked even when AddStartupTask found a task already there.
                run.IsInManifest = true;
            }
            boundItem.IssueFixed = all;
            return all;
        }

        /// <summary>Applications without a splash screen get the splash image from the settings.</summary>
        private bool ProcessSplashScreens_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // The image comes from the settings. An unset path, or a file that doesn't exist,
            // leaves the issue open.
            if (string.IsNullOrEmpty(AddSplashFileName) || !System.IO.File.Exists(AddSplashFileName))
            {
                return false;
            }
            // The image is added to Assets, or found there when it already is
            Ingredient splash = Current_RepackageMsix.AddAFileToPackage2(AddSplashFileName, "Assets", System.IO.Path.GetFileName(AddSplashFileName));
            if (splash == null)
            {
                splash = Current_RepackageMsix.ingredients.FindIngredientByPackageName("Assets\\" + System.IO.Path.GetFileName(AddSplashFileName));
            }
            if (splash == null)
            {
                return false;
            }
            XmlElement report = Report("SplashScreen", "A splash screen was added to the following applications:");
            foreach (Application app in ManifestApps)
            {
                // The uap visual elements, or those inside the uap3 ones
                IPackage.Uap.VisualElementsChoice visual = app.Uap_VisualElementsChoice;
                if (visual == null && app.Uap3_VisualElementsChoice != null)
                {
                    visual = app.Uap3_VisualElementsChoice.Uap_VisualElementsChoice;
                }
                // Only applications without a splash screen get one. Those that have one keep it
                // and are not logged.
                if (visual != null && visual.SplashScreen == null)
                {
                    // The image is referenced by its package name, such as Assets\splash.png.
                    visual.SplashScreen = new IPackage.Uap.SplashScreen(null) { Image = splash.PackageName };
                    Detail(report, app.Id);
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }
        #endregion Start menu and shortcuts

        #region File type and shell extensions
        /// <summary>
        /// Shell verbs of file types registered in the package registry are added as uap3 verbs to their
        /// application's association of the file type, which is added when the application has none.
        /// </summary>
        private bool ProcessFtaShellIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("FileTypeAssociation", "The following file type verbs were added:");
            foreach (AnalyzedFtaShellCommandIssue issue in boundItem.FTAAnalyzedShellCommandIssueList)
            {
                // Only issues with a shell verb that the analysis found supportable
                if (issue.Rfse == null || issue.Rfse.shellEntryPoint == null || !string.IsNullOrEmpty(issue.WhyUnsupportable))
                {
                    continue;
                }
                RegistryFTAShellEntryPoint shell = issue.Rfse.shellEntryPoint;
                string dotExt = shell.DotExt;
                // The application the analysis named, else the first one related to the entry point
                Application app = issue.RelevantManapp;
                if (app == null && issue.Apep != null)
                {
                    foreach (Application relevantApp in issue.Apep.RelevantManifestApplicationList)
                    {
                        app = relevantApp;
                        break;
                    }
                }
                // The issue is skipped when there is no application, extension or verb, or when
                // the application already registers that verb for the file type, so a repeat run
                // adds no second verb.
                if (app == null || dotExt == null || shell.ShellVerb == null || app.HasFileTypeAndVerbRegistered(dotExt, shell.ShellVerb))
                {
                    continue;
                }
                // The application's uap3 association of the file type, else its uap one
                IPackage.Uap.FileTypeAssociation fta = null;
                // The verbs go into the base uap association inside the uap3 one, so both kinds of
                // association are handled as one type below.
                IPackage.Uap3.FileTypeAssociation uap3Fta = app.GetRegisteredUap3FileType(dotExt);
                if (uap3Fta != null)
                {
                    fta = uap3Fta.BaseUAP_FileAssociation;
                }
                if (fta == null)
                {
                    fta = app.GetRegisteredUapFileType(dotExt);
                }
                if (fta == null)
                {
                    // A new association is a uap3 one, the form made for uap3 verbs
                    if (app.Extensions == null)
                    {
                        app.Extensions = new ApplicationExtensions(null);
                    }
                    IPackage.Uap3.ApplicationExtension ext = new IPackage.Uap3.ApplicationExtension(null) { Category = "windows.fileTypeAssociation" };
                    // MakeUap_FtaBase builds the inner association for the file type, which is
                    // then wrapped in a new uap3 windows.fileTypeAssociation extension on the
                    // application.
                    fta = MakeUap_FtaBase(dotExt);
                    ext.Uap3_FileTypeAssociationList.Add(new IPackage.Uap3.FileTypeAssociation(null) { BaseUAP_FileAssociation = fta });
                    app.Extensions.Uap3_ExtensionsList.Add(ext);
                }
                if (fta.Uap2_SupportedVerbs == null)
                {
                    fta.Uap2_SupportedVerbs = new IPackage.Uap2.SupportedVerbs(null);
                }
                // The verb's command line after the exe becomes its Parameters
                IPackage.Uap3.Verb verb = new IPackage.Uap3.Verb(null) { Id = StaticClass.CleanupVerbId(shell.ShellVerb), Parameters = shell.GetArguments };
                // The verb's text is its cleaned Id.
                verb.ValueAsText = verb.Id;
                fta.Uap2_SupportedVerbs.Uap3_Verbs.Add(verb);
                Detail(report, dotExt + " " + verb.Id + " for " + app.Id);
            }
            // uap2, for SupportedVerbs, and uap3, for the Verb elements, are requested once,
            // whether or not a verb was added.
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap2(Current_RepackageMsix, true, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap3(Current_RepackageMsix, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Verbs wrongly published as the default of their file type stay defined, but not as the default.</summary>
        private bool ProcessFtaShellInCorrectlySetIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("FileTypeAssociation", "The following verbs are no longer the default of their file type:");
            foreach (AnalyzedFtaShellInCorrectlySetDefault wrongDefault in boundItem.FTA_AnalyzedRegistryFTAShellInCorrectlySetDefaultList)
            {
                // Only entries with a shell verb
                if (wrongDefault.registryEntryPoint == null)
                {
                    continue;
                }
                RegistryFTAShellEntryPoint shell = wrongDefault.registryEntryPoint.shellEntryPoint;
                if (shell == null)
                {
                    continue;
                }
                // Every association, in any application, that lists the file type has the verb's
                // default cleared. A true result from SetVerbDefaultValue marks a change and is
                // logged.
                foreach (IPackage.Uap.FileTypeAssociation fta in FileTypeAssociationsFor(shell.DotExt))
                {
                    if (fta.SetVerbDefaultValue(shell.ShellVerb, false))
                    {
                        Detail(report, shell.DotExt + " " + shell.ShellVerb);
                    }
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>The uap and uap3 file type associations of any application that list the file type.</summary>
        private IEnumerable<IPackage.Uap.FileTypeAssociation> FileTypeAssociationsFor(string dotExt)
        {
            // Each application's uap associations, then the base associations of its uap3 ones
            List<IPackage.Uap.FileTypeAssociation> associations = new List<IPackage.Uap.FileTypeAssociation>();
            foreach (Application app in ManifestApps)
            {
                if (app.Extensions == null)
                {
                    continue;
                }
                foreach (IPackage.Uap.ApplicationExtension ext in app.Extensions.Uap_ExtensionsList)
                {
                    // uap associations are taken as they are, and uap3 ones contribute their inner
                    // base association. A null one is skipped in the filter below.
                    associations.AddRange(ext.Uap_FileTypeAssociationList);
                }
                foreach (IPackage.Uap3.ApplicationExtension ext in app.Extensions.Uap3_ExtensionsList)
                {
                    foreach (IPackage.Uap3.FileTypeAssociation uap3Fta in ext.Uap3_FileTypeAssociationList)
                    {
                        associations.Add(uap3Fta.BaseUAP_FileAssociation);
                    }
                }
            }
            // Those that list the file type, in any case
            List<IPackage.Uap.FileTypeAssociation> found = new List<IPackage.Uap.FileTypeAssociation>();
            foreach (IPackage.Uap.FileTypeAssociation fta in associations)
            {
                if (fta == null || fta.SupportedFileTypesList == null)
                {
                    continue;
                }
                foreach (IPackage.Uap.FileType fileType in fta.SupportedFileTypesList.FileTypes)
                {
                    // The comparison ignores case, so .TXT in the manifest matches .txt. The break
                    // adds an association once, however many of its file types match.
                    if (dotExt.Equals(fileType.FileTypeValue, StringComparison.OrdinalIgnoreCase))
                    {
                        found.Add(fta);
                        break;
                    }
                }
            }
            return found;
        }

        private bool ProcessFtaShellEx_ContextMenu_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Missing FTA ShellEx", "The following shell extensions Context Menu Handlers were added.");
            // added turns true when any handler is added. If none is, the namespaces are not
            // requested and the issue stays open.
            bool added = false;
            foreach (AnalyzedFtaShellEx_ContextMenu_EntryPoint ep in boundItem.ShexAnalyzed_ContentMenu_IssueList)
            {
                foreach (RegistryFTAShellExEntryPoint entryPoint in ep.RegistryFTAShellExEntryPointList)
                {
                    if (AddClassicShellExHandler(entryPoint, report))
                    {
                        added = true;
                    }
                }
            }
            // The namespaces follow added, so desktop9 and com are requested only when a handler
            // went in.
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop9(Current_RepackageMsix, added, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Icon handlers are declared as desktop10 package extensions, with a server for their CLSID.</summary>
        private bool Process_IconHandler_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Missing FTA ShellEx", "The following shell extensions Icon Handlers were added.");
            if (Manifest.man_PackageExtensions == null)
            {
                Manifest.man_PackageExtensions = new PackageExtensions(null);
            }
            bool added = false;
            foreach (AnalyzedFtaShellEx_IconHandler_EntryPoint iconHandler in boundItem.ShexAnalyzed_IconHandler_IssueList)
            {
                foreach (RegistryFTAShellExEntryPoint entryPoint in iconHandler.RegistryFTAShellExEntryPointList)
                {
                    // Only handlers not yet in the manifest that it can declare
                    if (entryPoint.HasMatchingManifestEntry || !entryPoint.IsPossibleToSupport)
                    {
                        continue;
                    }
                    string clsid = StaticClass.Guid_RemoveBracketsLowerCase(entryPoint.Clsid);
                    IPackage.Desktop10.PackageExtension ext = null;
                    // One package-level windows.IconHandler extension holds all icon handlers. The
                    // first one present is reused.
                    foreach (IPackage.Desktop10.PackageExtension existing in Manifest.man_PackageExtensions.ExtensionList_Desktop10)
                    {
                        if (existing.Category == "windows.IconHandler")
                        {
                            ext = existing;
                            break;
                        }
                    }
                    if (ext == null)
                    {
                        ext = new IPackage.Desktop10.PackageExtension(null) { Category = "windows.IconHandler" };
                        Manifest.man_PackageExtensions.ExtensionList_Desktop10.Add(ext);
                    }
                    // The CLSID is declared once, in any case
                    bool hasHandler = false;
                    foreach (IPackage.Desktop10.IconHandler handler in ext.IconHandlerList)
                    {
                        if (clsid.Equals(handler.Clsid, StringComparison.OrdinalIgnoreCase))
                        {
                            hasHandler = true;
                            break;
                        }
                    }
                    if (!hasHandler)
                    {
                        ext.IconHandlerList.Add(new IPackage.Desktop10.IconHandler(null) { Clsid = clsid });
                    }
                    // This line is written whether the CLSID was new or already listed.
                    Detail(report, "Added desktop10 icon handler for " + entryPoint.DotExt + " with CLSID " + clsid);
                    // The application defining the CLSID, else the PSF's FTA COM application, else the placeholder
                    Application app = IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, clsid);
                    if (app == null)
                    {
                        app = StaticClass.FindPsfFtaComManifestApplication(Manifest);
                    }
                    if (app == null)
                    {
                        app = FindOrMakeDummyApp();
                    }
                    // Unlike the context menu handler, the search order here puts the application
                    // that defines the CLSID first. The server is still added only when the CLSID
                    // is not yet defined.
                    AddComServer(app, entryPoint, report);
                    added = true;
                    entryPoint.HasMatchingManifestEntry = true;
                }
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop10(Current_RepackageMsix, added, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Property metadata handlers go on their file type association, served through a surrogate.</summary>
        private bool Process_PropertyMetadataHandler_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Missing FTA ShellEx", "The following Property Handlers were added.");
            bool added = false;
            foreach (Analyzed_PropertyMetadataHandler_EntryPoint ep in boundItem.Analyzed_PropertyMetadataHandler_IssueList)
            {
                // Handlers already matched are skipped. Those whose file type has no application,
                // or no association that lists it, are also skipped and stay unmatched for a later
                // call.
                if (ep.HasMatchingManifestEntry)
                {
                    continue;
                }
                Application app = IPackage.IPackage.FindManifestApplicationByFileType(Manifest, ep.FileType);
                // The first association that lists the file type, when an application has the file type
                IPackage.Uap.FileTypeAssociation fta = null;
                if (app != null)
                {
                    // The first association that FileTypeAssociationsFor returns is used, searched
                    // across all applications in manifest order.
                    foreach (IPackage.Uap.FileTypeAssociation association in FileTypeAssociationsFor(ep.FileType))
                    {
                        fta = association;
                        break;
                    }
                }
                if (fta == null)
                {
                    continue;
                }
                string clsid = StaticClass.Guid_RemoveBracketsLowerCase(ep.ComGuid);
                // Any property handler already on that association is replaced by this one.
                fta.Desktop2_DesktopPropertyHandler = new IPackage.Desktop2.DesktopPropertyHandler(null) { Clsid = clsid };
                Detail(report, "Added Desktop2 Property Handler for " + ep.FileType + " with CLSID " + clsid);
                // The surrogate goes on the application found for the file type, with no system
                // surrogate named, which makes DllHost the surrogate.
                string server = AddComSurrogate(app, clsid, ep.entrypointfile, ep.ThreadingModel, ep.DisplayName, null);
                if (server.Length > 0)
                {
                    Detail(report, server);
                }
                added = true;
                ep.HasMatchingManifestEntry = true;
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop2(Current_RepackageMsix, added, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Copy hook handlers have no AppXManifest extension, so the issue can't be fixed.</summary>
        private bool Process_CopyHookHandler_Issues(AnalyzedIssue boundItem)
        {
            // The issue is always marked not fixable, whatever it holds, and false is returned.
            // The reason is kept for the issue list.
            boundItem.IssueNotFixableAtCurrent = true;
            boundItem.WhyIssueNotFixable = "Copy hook handlers have no AppXManifest extension.";
            return false;
        }

        /// <summary>Control panel applets become desktop7 controlPanelItem extensions, with their COM class registered.</summary>
        private bool Process_ControlPanelApplet_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("ControlPanelApplet", "The following control panel applets were added:");
            bool added = false;
            foreach (AnalyzedControlPanelApplet applet in boundItem.AnalyzedControlPanelApplet_IssueListFixable)
            {
                if (applet.IsInManifest || !applet.IsFixable)
                {
                    continue;
                }
                // Each applet goes on the first application, or on the placeholder when there is
                // none, each in a new windows.controlPanelItem extension of its own.
                Application app = FirstAppOrDummy();
                if (app.Extensions == null)
                {
                    app.Extensions = new ApplicationExtensions(null);
                }
                IPackage.Desktop7.ApplicationExtension ext = new IPackage.Desktop7.ApplicationExtension(null) { Category = "windows.controlPanelItem" };
                ext.ControlPanelItemList.Add(new IPackage.Desktop7.ControlPanelItem(null) { Name = applet.DefaultName, Clsid = StaticClass.Guid_RemoveBracketsLowerCase(applet.NamespaceGuid) });
                app.Extensions.Desktop7_ExtensionsList.Add(ext);
                Detail(report, applet.DefaultName + " " + applet.NamespaceGuid);
                if (applet.AssociatedAnalyzedClsid != null)
                {
                    // The applet's CLSID is registered through
                    // ProcessUnmanagedComClsidNeedingManifestRegistration, under the same report
                    // heading.
                    ProcessUnmanagedComClsidNeedingManifestRegistration(applet.AssociatedAnalyzedClsid, report);
                }
                added = true;
                applet.IsInManifest = true;
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop7(Current_RepackageMsix, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Protocols opened by an exe of the package are declared on that exe's application.</summary>
        private bool ProcessFtaShellEx_Protocol_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Protocol", "The following protocols were added:");
            foreach (AnalyzedProtocol_EntryPoint ep in boundItem.Analyzed_Protocol_IssueList)
            {
                if (ep.Registry_ProgIdProtocol_EntryPoint == null)
                {
                    continue;
                }
                RegistryAnalyzedProgIdProtocol_EntryPoint reg = ep.Registry_ProgIdProtocol_EntryPoint;
                // The application is found through the exe of the protocol's open command, turned
                // into a VFS package path.
                Application app = FindAppForExe(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(reg.OpenCommandExe));
                if (app == null)
                {
                    continue;
                }
                if (app.Extensions == null)
                {
                    app.Extensions = new ApplicationExtensions(null);
                }
                IPackage.Uap.ApplicationExtension ext = new IPackage.Uap.ApplicationExtension(null) { Category = "windows.protocol" };
                // The protocol Name is lower-cased, so MyApp becomes myapp. Each protocol gets a
                // new windows.protocol extension.
                ext.Uap_ProtocolList.Add(new IPackage.Uap.Protocol(null) { Name = reg.Name.ToLower(), DisplayName = reg.DisplayName });
                app.Extensions.Uap_ExtensionsList.Add(ext);
                Detail(report, reg.Name + " for " + app.Id);
                // The issue counts as fixed once any protocol is added. Entries without an
                // application are skipped, and if none is added the issue stays open.
                boundItem.IssueFixed = true;
            }
            return boundItem.IssueFixed;
        }
        #endregion File type and shell extensions

        #region COM, services, ETW, firewall
        private bool ProcessComProgId_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("ComProgId", "The following ProgIds were added:");
            bool minOs = false;
            foreach (AnalyzedComProgId progId in boundItem.AnalyzedFixable_Com_ProgIdRegistrations_IssueList)
            {
                if (progId.isInManifest || !progId.IsFixable)
                {
                    continue;
                }
                // The ProgId goes to the application that defines its CLSID, else to the placeholder
                Application app = IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, StaticClass.Guid_RemoveBracketsLowerCase(progId.CLSID));
                if (app == null)
                {
                    app = FindOrMakeDummyApp();
                }
                if (AddCom4ProgId(app, progId.ProgId, progId.CLSID, progId.CurrentVersion))
                {
                    minOs = true;
                }
                // The entry is marked even when AddCom4ProgId added nothing because the ProgId was
                // already listed.
                progId.isInManifest = true;
                Detail(report, progId.ProgId + " -> " + progId.CLSID);
            }
            // com4 is requested on every call, and desktop7 only when a ProgId over 39 characters
            // went in.
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com4(Current_RepackageMsix, true, DoNotChangeMinVersion);
            // A ProgId longer than 39 characters needs the newer OS version that desktop7 brings
            if (minOs)
            {
                Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop7(Current_RepackageMsix, true, DoNotChangeMinVersion);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Registry style paths ("[{ProgramFilesX86}]\...") in service arguments become package relative paths.</summary>
        private bool ProcessServiceWithBadArgument(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Service", "Service arguments were changed:");
            foreach (IPackage.Desktop6.Service service in boundItem.Analyzed_d6Service)
            {
                if (service.Arguments != null)
                {
                    // An argument such as [{ProgramFilesX86}]\App\cfg.ini is rewritten through
                    // ReplaceAllRegistryPathWithVFS. Services without arguments are left out of
                    // the report.
                    service.Arguments = service.Arguments.ReplaceAllRegistryPathWithVFS();
                    Detail(report, service.Name + ": " + service.Arguments);
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>ETW providers of the package's instrumentation manifests are declared as desktop8 event tracing.</summary>
        private bool ProcessETW_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("EventTracing", "The following ETW providers were added:");
            if (Manifest.man_PackageExtensions == null)
            {
                Manifest.man_PackageExtensions = new PackageExtensions(null);
            }
            // All providers go into one windows.eventTracing extension: the first one present, or
            // a new one with an empty EventTracing.
            IPackage.Desktop8.PackageExtension ext = null;
            foreach (IPackage.Desktop8.PackageExtension existing in Manifest.man_PackageExtensions.ExtensionList_Desktop8)
            {
                if (existing.Category == "windows.eventTracing")
                {
                    ext = existing;
                    break;
                }
            }
            if (ext == null)
            {
                ext = new IPackage.Desktop8.PackageExtension(null) { Category = "windows.eventTracing", eventTracing = new IPackage.Desktop8.EventTracing(null) };
                Manifest.man_PackageExtensions.ExtensionList_Desktop8.Add(ext);
            }
            foreach (AnalyzedEventHandlerManFile man in boundItem.Analyzed_EventHandlerManFile_IssueList)
            {
                // Only manifests not yet declared that name their provider
                if (man.HasManifestEntry || man.Provider == null)
                {
                    continue;
                }
                // The provider's resource and message file paths, native paths from the
                // instrumentation manifest, become package-relative VFS paths.
                ext.eventTracing.ProviderList.Add(new IPackage.Desktop8.Provider(null)
                {
                    Id = man.Provider.GUID,
                    Name = man.Provider.Name,
                    ResourceFile = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(man.Provider.ResourceFileName),
                    MessageFile = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(man.Provider.MessageFileName)
                });
                man.HasManifestEntry = true;
                Detail(report, man.Provider.Name + " " + man.Provider.GUID);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop8(Current_RepackageMsix, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Firewall rules found in the package registry are declared as desktop2 firewall rules of their exe.</summary>
        private bool ProcessAddFirewall_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Firewall", "The following firewall rules were added:");
            if (Manifest.man_PackageExtensions == null)
            {
                Manifest.man_PackageExtensions = new PackageExtensions(null);
            }
            IPackage.Desktop2.PackageExtension ext = null;
            foreach (IPackage.Desktop2.PackageExtension existing in Manifest.man_PackageExtensions.ExtensionList_Desktop2)
            {
                if (existing.Category == "windows.firewallRules")
                {
                    ext = existing;
                    break;
                }
            }
            if (ext == null)
            {
                ext = new IPackage.Desktop2.PackageExtension(null) { Category = "windows.firewallRules" };
                Manifest.man_PackageExtensions.ExtensionList_Desktop2.Add(ext);
            }
            foreach (AnalyzedFirewallRegistryRule rule in boundItem.Analyzed_FirewallRegistryRule_IssueList)
            {
                // Only fixable rules not yet declared that name their exe
                if (rule.IsNotFixable || rule.IsInManifest || rule.App == null)
                {
                    continue;
                }
                // The exe's rules, its name matched in any case, are added to when present
                IPackage.Desktop2.FirewallRules rules = null;
                foreach (IPackage.Desktop2.FirewallRules existing in ext.FirewallRulesList)
                {
                    // Rules are grouped by executable, matched without regard to case, so
                    // VFS\App\app.exe and vfs\app\APP.exe share one FirewallRules element.
                    if (rule.App.Equals(existing.Executable, StringComparison.OrdinalIgnoreCase))
                    {
                        rules = existing;
                        break;
                    }
                }
                if (rules == null)
                {
                    rules = new IPackage.Desktop2.FirewallRules(null) { Executable = rule.App };
                    ext.FirewallRulesList.Add(rules);
                }
                string profile;
                // The first matching branch sets the profile. All three flags give all, domain
                // plus private gives domainAndPrivate, any other rule with domain gives domain,
                // then private gives private, and the rest, including a rule with no flag, get
                // public.
                if (rule.ProfileDomain && rule.ProfilePrivate && rule.ProfilePublic)
                {
                    profile = "all";
                }
                else if (rule.ProfileDomain && rule.ProfilePrivate)
                {
                    profile = "domainAndPrivate";
                }
                else if (rule.ProfileDomain)
                {
                    profile = "domain";
                }
                else if (rule.ProfilePrivate)
                {
                    profile = "private";
                }
                else
                {
                    profile = "public";
                }
                // Only a Dir equal to in, ignoring case, gives in. Anything else, including a
                // missing Dir, gives out.
                string direction = "out";
                if ("in".Equals(rule.Dir, StringComparison.OrdinalIgnoreCase))
                {
                    direction = "in";
                }
                // Of the ports listed ("|"), the first is taken; a range "min-max" gives both ends, one port gives it as both
                string localPort = rule.GetLocalPorts.Split('|')[0];
                string remotePort = rule.GetRemotePorts.Split('|')[0];
                string localPortMin = null;
                string localPortMax = null;
                if (localPort.Length > 0)
                {
                    // For example, local ports 8080-8090|9000 keep 8080-8090, giving min 8080 and
                    // max 8090. A single 443 gives 443 for both, and an empty string leaves both
                    // null.
                    string[] localRange = localPort.Split('-');
                    localPortMin = localRange[0];
                    localPortMax = localRange[localRange.Length - 1];
                }
                string remotePortMin = null;
                string remotePortMax = null;
                if (remotePort.Length > 0)
                {
                    string[] remoteRange = remotePort.Split('-');
                    remotePortMin = remoteRange[0];
                    remotePortMax = remoteRange[remoteRange.Length - 1];
                }
                rules.FirewallRules_RuleList.Add(new IPackage.Desktop2.FirewallRules_Rule(null)
                {
                    Direction = direction,
                    IPProtocol = rule.GetIpProtocol,
                    Profile = profile,
                    LocalPortMin = localPortMin,
                    LocalPortMax = localPortMax,
                    RemotePortMin = remotePortMin,
                    RemotePortMax = remotePortMax
                });
                rule.IsInManifest = true;
                Detail(report, rule.Name + " (" + rule.App + ")");
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop2(Current_RepackageMsix, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessRemoveFirewall_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // Without package extensions there are no firewall rules to remove, and the issue stays open
            if (Manifest.man_PackageExtensions == null)
            {
                return false;
            }
            XmlElement report = Report("Firewall", "The following firewall rules were removed by configuration:");
            foreach (AnalyzedFirewallManifestRules rules in boundItem.Analyzed_FirewallManifestRules_IssueList)
            {
                // A copy, as an emptied extension is removed in the loop
                foreach (IPackage.Desktop2.PackageExtension ext in Manifest.man_PackageExtensions.ExtensionList_Desktop2.ToList())
                {
                    // rules.MRules is the FirewallRules element already in the manifest. Every
                    // desktop2 extension is tried for it.
                    if (ext.FirewallRulesList.Remove(rules.MRules))
                    {
                        Detail(report, rules.MRules.Executable);
                        // An extension left with no rules is removed as well.
                        if (ext.FirewallRulesList.Count == 0)
                        {
                            Manifest.man_PackageExtensions.ExtensionList_Desktop2.Remove(ext);
                        }
                    }
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }
        #endregion COM, services, ETW, firewall

        #region Loader search order and aliases
        private bool AddLoaderSearchPaths(AnalyzedIssue boundItem, IEnumerable<string> paths)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("LoaderSearchOrder", "The following folders were added to the uap6:LoaderSearchPathOverride:");
            // Only paths for which AddLoaderSearchOrderPath returns true are logged. The issue
            // closes either way.
            foreach (string path in paths.ToList())
            {
                if (Current_RepackageMsix.AddLoaderSearchOrderPath(path))
                {
                    Detail(report, path);
                }
            }
            // uap6 is requested on every call, even when no path was accepted.
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap6(Current_RepackageMsix, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessPathToLoaderSearchOrder_Issues(AnalyzedIssue boundItem)
        {
            return AddLoaderSearchPaths(boundItem, boundItem.AnalyzedPathToLoaderSearchOrderListFixable);
        }

        private bool ProcessCandidateLoaderSearchOrder_Issues(AnalyzedIssue boundItem)
        {
            return AddLoaderSearchPaths(boundItem, boundItem.AnalyzedCandidateForLoaderSearchOrderList);
        }

        /// <summary>App Paths folders of dlls that are in the package go to the loader search order.</summary>
        private bool ProcessAppPath_Dll_Issues(AnalyzedIssue boundItem)
        {
            // The folders that can go to the loader search order and aren't in it yet
            List<AppPathDirectory> directories = new List<AppPathDirectory>();
            foreach (AnalyzedAppPath appPath in boundItem.Analyzed_AppPaths_Dll_IssueListFixable)
            {
                foreach (AppPathDirectory directory in appPath.Directories)
                {
                    // Only directories that the analysis marked as candidates, and that are not
                    // yet in the search order, are collected.
                    if (directory.IsCandidateForLSO && !directory.IsInLSO)
                    {
                        directories.Add(directory);
                    }
                }
            }
            List<string> paths = new List<string>();
            foreach (AppPathDirectory directory in directories)
            {
                // Registry-style App Paths directories become VFS package paths before they are
                // added.
                paths.Add(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(directory.Directory));
            }
            // After the call, every collected directory is marked as in the search order, whatever
            // each add returned and even when the issue was already fixed.
            bool result = AddLoaderSearchPaths(boundItem, paths);
            foreach (AppPathDirectory directory in directories)
            {
                directory.IsInLSO = true;
            }
            return result;
        }

        /// <summary>App Paths exes get execution aliases the way the alias candidates do.</summary>
        private bool ProcessAppPath_Exe_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // A temporary issue of the execution-alias type carries the App Paths exes that are in
            // the package, and the alias handler does the work. Entries whose exe isn't in the
            // package are dropped.
            AnalyzedIssue aliases = new AnalyzedIssue(AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias);
            foreach (AnalyzedAppPath appPath in boundItem.Analyzed_AppPaths_Exe_IssueList)
            {
                Ingredient exe = Current_RepackageMsix.ingredients.FindIngredientByPackageName(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(appPath.VariablizedRelativePackagePath));
                if (exe != null)
                {
                    aliases.AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList.Add(exe);
                }
            }
            bool result = ProcessCandidateExesFor_ExecutionAlias(aliases);
            // The App Paths issue takes the state of the temporary alias issue.
            boundItem.IssueFixed = aliases.IssueFixed;
            return result;
        }
        #endregion Loader search order and aliases

        #region Capabilities, dependencies and properties
        private bool ProcessUiAccessDetected(AnalyzedIssue boundItem)
        {
            // There is no IssueFixed check here: the capability is added only when absent, so a
            // repeat call changes nothing and writes no report.
            if (Manifest.man_Capabilities == null)
            {
                Manifest.man_Capabilities = new Capabilities(null);
            }
            if (!Manifest.man_Capabilities.FindCapability_uiAccess())
            {
                Manifest.man_Capabilities.AddCapability_uiAccess();
                Report("uiAccess Capability", "Added Capability uiAccess to the package.");
                // uiAccess is a restricted capability, so the rescap namespace is requested along
                // with it.
                Manifest.NameSpaceDefinitions.AddNamespaceIf_Rescap(Current_RepackageMsix, true, DoNotChangeMinVersion);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessCandidateFor_packageWriteRedirectionCompatibilityShim(AnalyzedIssue boundItem)
        {
            if (Manifest.man_Capabilities == null)
            {
                Manifest.man_Capabilities = new Capabilities(null);
            }
            if (!Manifest.man_Capabilities.FindCapability_packageWriteRedirectionCompatibilityShim())
            {
                // Same pattern as uiAccess: added only when absent, with a report line and the
                // rescap namespace.
                Manifest.man_Capabilities.AddCapability_packageWriteRedirectionCompatibilityShim();
                Report("packageWriteRedirectionCompatibilityShim Capability", "Added Capability packageWriteRedirectionCompatibilityShim to the package.");
                Manifest.NameSpaceDefinitions.AddNamespaceIf_Rescap(Current_RepackageMsix, true, DoNotChangeMinVersion);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>WebView2 content is fetched from the internet, so the package gets internetClient.</summary>
        private bool ProcessWebView2RequiredIssue(AnalyzedIssue boundItem)
        {
            if (Manifest.man_Capabilities == null)
            {
                Manifest.man_Capabilities = new Capabilities(null);
            }
            // Added only when absent. No namespace is requested for it here.
            if (!Manifest.man_Capabilities.FindCapability_InternetClient())
            {
                Manifest.man_Capabilities.AddCapability_InternetClient();
                Report("WebView2", "Added Capability internetClient to the package for WebView2.");
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>The .NET desktop runtime can only be installed natively, which no manifest edit does.</summary>
        private bool ProcessDotNetDesktopRuntimeIssue(AnalyzedIssue boundItem)
        {
            boundItem.IssueNotFixableAtCurrent = true;
            // A reason that the analysis already set is kept, and the default text is used only
            // when there is none.
            if (string.IsNullOrEmpty(boundItem.WhyIssueNotFixable))
            {
                boundItem.WhyIssueNotFixable = "Dependency requires native or winget install.";
            }
            return false;
        }

        /// <summary>Applications whose exe asks for the UTF-8 code page declare it in the manifest.</summary>
        private bool ProcessActiveCodePageIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("ActiveCodePage", "The active code page was set for the following applications:");
            foreach (AnalyzedActiveCodePage page in boundItem.AnalyzedActiveCodePage_IssueList)
            {
                // Only exes not yet covered by the manifest
                if (page.IsAlreadyCoveredInAppXManifest || page.ingredient == null)
                {
                    continue;
                }
                // The application is found by the exe's package name, directly or through its
                // config.json entry. Exes without an application are skipped.
                Application app = FindAppForExe(page.ingredient.PackageName);
                if (app == null)
                {
                    continue;
                }
                if (app.Uap7_Properties == null)
                {
                    app.Uap7_Properties = new IPackage.Uap7.Properties(null);
                }
                // UTF-8 goes in the uap8 ActiveCodePage attribute inside the uap7 Properties, so
                // both namespaces are requested below.
                app.Uap7_Properties.Uap8_ActiveCodePage = "UTF-8";
                page.IsAlreadyCoveredInAppXManifest = true;
                Detail(report, app.Id);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap7(Current_RepackageMsix, true, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap8(Current_RepackageMsix, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessCandidateFor_InstalledLocationVirtualization(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            if (Manifest.man_PackageExtensions == null)
            {
                Manifest.man_PackageExtensions = new PackageExtensions(null);
            }
            // CreatePackageExtension_InstalledLocationVirtualization returns true only when it
            // added the element. Only then is the report written and uap10 requested, and the
            // issue closes either way.
            if (Manifest.man_PackageExtensions.CreatePackageExtension_InstalledLocationVirtualization())
            {
                Report("InstalledLocationVirtualization", "Added uap10:InstalledLocationVirtualization to the package.");
                Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap10(Current_RepackageMsix, true, DoNotChangeMinVersion);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Fonts of the package that the manifest doesn't declare are added as uap4 shared fonts.</summary>
        private bool ProcessFontIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Fonts", "The following fonts were added as shared fonts:");
            // All fonts go to the first application's font extension and its first SharedFonts
            // element, each created when missing.
            Application app = FirstAppOrDummy();
            if (app.Extensions == null)
            {
                app.Extensions = new ApplicationExtensions(null);
            }
            IPackage.Uap4.ApplicationExtension ext = app.FindApplicationFontExtension();
            if (ext == null)
            {
                ext = new IPackage.Uap4.ApplicationExtension(null) { Category = "windows.sharedFonts" };
                app.Extensions.Uap4_ExtensionsList.Add(ext);
            }
            if (ext.Uap4_SharedFontsList.Count == 0)
            {
                ext.Uap4_SharedFontsList.Add(new IPackage.Uap4.SharedFonts(null));
            }
            foreach (Ingredient font in boundItem.IngredientList)
            {
                // Each font of the issue is appended by its package name, such as
                // VFS\Fonts\font.ttf.
                ext.Uap4_SharedFontsList[0].Fonts.Add(new IPackage.Uap4.Font(font.PackageName));
                Detail(report, font.PackageName);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap4(Current_RepackageMsix, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Shared fonts that are not in the package are taken out of the manifest.</summary>
        private bool ProcessMissingFileIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("MissingFiles", "References to files missing from the package were removed:");
            foreach (AnalyzedMissingFile missing in boundItem.Analyzed_MissingFiles)
            {
                // Only missing fonts still in the manifest
                if (!missing.IsMissingFont || missing.HasBeenRemovedFromManifest)
                {
                    continue;
                }
                // Every shared font entry of the file, in any case, in any application, is removed
                foreach (Application app in ManifestApps)
                {
                    if (app.Extensions == null)
                    {
                        continue;
                    }
                    foreach (IPackage.Uap4.ApplicationExtension ext in app.Extensions.Uap4_ExtensionsList)
                    {
                        foreach (IPackage.Uap4.SharedFonts fonts in ext.Uap4_SharedFontsList)
                        {
                            // Walking backwards keeps RemoveAt from shifting entries not yet
                            // visited. Removing index 2 of 4 leaves indexes 1 and 0 in place for
                            // the next steps.
                            for (int i = fonts.Fonts.Count - 1; i >= 0; i--)
                            {
                                if (missing.FilePath.Equals(fonts.Fonts[i].File, StringComparison.OrdinalIgnoreCase))
                                {
                                    fonts.Fonts.RemoveAt(i);
                                    // Every matching entry in every application goes, and the flag
                                    // keeps the file out of a later pass.
                                    missing.HasBeenRemovedFromManifest = true;
                                }
                            }
                        }
                    }
                }
                if (missing.HasBeenRemovedFromManifest)
                {
                    Detail(report, missing.FilePath);
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>The AppXManifest no longer points at the package's .appinstaller file, so the app stops updating itself; the file stays.</summary>
        private bool ProcessInternalAppInstaller_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // Without a uap13:AutoUpdate there is nothing to remove, and the issue stays open
            if (Manifest.man_Properties == null || Manifest.man_Properties.Uap13_AutoUpdate == null)
            {
                return false;
            }
            // Only the manifest reference is removed. The .appinstaller file stays in the package,
            // and its flag is cleared to match.
            Manifest.man_Properties.Uap13_AutoUpdate = null;
            if (Current_RepackageMsix.internalAppInstaller != null)
            {
                Current_RepackageMsix.internalAppInstaller.IsReferencedInManifest = false;
            }
            Report("AppInstaller", "The uap13:AutoUpdate setting was removed from the AppXManifest.");
            boundItem.IssueFixed = true;
            return true;
        }
        #endregion Capabilities, dependencies and properties

        #region config.json
        private bool ProcessIssue_DisableMultipleInstancesOnApps(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            // Without config.json there is nothing to edit, so the issue stays open.
            if (Current_RepackageMsix.psfJson == null)
            {
                return false;
            }
            // Every application entry in config.json is set, not only those the analysis named.
            foreach (PsfJson.JConfig_Application app in Current_RepackageMsix.psfJson.jconfig.applications)
            {
                app.preventMultipleInstances = true;
            }
            Report("PreventMultipleInstances", "preventMultipleInstances was set on every application in config.json.");
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessIssue_TerminateChildrenOnApps(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            if (Current_RepackageMsix.psfJson == null)
            {
                return false;
            }
            foreach (PsfJson.JConfig_Application app in Current_RepackageMsix.psfJson.jconfig.applications)
            {
                app.terminateChildren = true;
            }
            Report("TerminateChildren", "terminateChildren was set on every application in config.json.");
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Electron apps run with ELECTRON_DISABLE_SANDBOX=1 through the EnvVar fixup of each process.</summary>
        private bool ProcessElectronIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            if (Current_RepackageMsix.psfJson == null)
            {
                return false;
            }
            bool added = false;
            foreach (PsfJson.JConfig_Process process in Current_RepackageMsix.psfJson.jconfig.processes)
            {
                // Any fixup whose dll name contains envvarfixup, in any case, qualifies, such as
                // EnvVarFixup64.dll.
                foreach (PsfJson.JConfigFixup fixup in process.fixups)
                {
                    // Only EnvVar fixups with an envvar config
                    if (!fixup.dll.ToLower().Contains("envvarfixup") || fixup.config == null || fixup.config.envvar == null)
                    {
                        continue;
                    }
                    // The variable is added once, whatever the case of its name
                    bool hasVariable = false;
                    foreach (PsfJson.JConfig_FixupConfig_EnvVarFixups_Remediation remediation in fixup.config.envvar.remediations)
                    {
                        if ("ELECTRON_DISABLE_SANDBOX".Equals(remediation.VariableName, StringComparison.OrdinalIgnoreCase))
                        {
                            hasVariable = true;
                            break;
                        }
                    }
                    if (!hasVariable)
                    {
                        fixup.config.envvar.remediations.Add(new PsfJson.JConfig_FixupConfig_EnvVarFixups_Remediation { VariableName = "ELECTRON_DISABLE_SANDBOX", VariableValue = "1" });
                    }
                    // added turns true for every qualifying fixup, including one that already had
                    // the variable, so a setting already in place also closes the issue.
                    added = true;
                }
            }
            if (added)
            {
                Report("Electron", "ELECTRON_DISABLE_SANDBOX=1 was added to the EnvVar fixup in config.json.");
            }
            // If no EnvVar fixup has an envvar config, nothing is reported and the issue stays
            // open.
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Applications that start Squirrel's Update.exe start the newest app exe instead.</summary>
        private bool ProcessSquirrelIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed)
            {
                return true;
            }
            XmlElement report = Report("Squirrel", "Applications now start the Squirrel app directly:");
            foreach (AnalyzedSquirrel_Data data in boundItem.Analyzed_Squirrel_Data_IssueList)
            {
                // Only entries not yet fixed that name the exe to start
                if (data.Fixed || data.Replacement_Exe_Path == null)
                {
                    continue;
                }
                // The config.json application the entry names
                PsfJson.JConfig_Application jsonApp = null;
                if (Current_RepackageMsix.psfJson != null)
                {
                    // Json_Application names the config.json entry by its application Id. Without
                    // config.json, only the manifest is changed.
                    jsonApp = Current_RepackageMsix.psfJson.FindApplicationByApplicationId(data.Json_Application);
                }
                if (jsonApp != null)
                {
                    jsonApp.executable = data.Replacement_Exe_Path;
                }
                foreach (Application app in ManifestApps)
                {
                    // Manifest applications whose Executable equals the Squirrel entry exe,
                    // ignoring case, are pointed at the replacement too. The config.json entry and
                    // the manifest are updated each on its own.
                    if (data.Entry_Exe_Path.Equals(app.Executable, StringComparison.OrdinalIgnoreCase))
                    {
                        app.Executable = data.Replacement_Exe_Path;
                    }
                }
                data.Fixed = true;
                Detail(report, data.Entry_Exe_Path + " -> " + data.Replacement_Exe_Path);
            }
            boundItem.IssueFixed = true;
            return true;
        }
        #endregion config.json
    }
}
