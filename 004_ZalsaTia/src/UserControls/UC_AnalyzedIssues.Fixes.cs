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
        private IPackage.IPackage Manifest => Current_RepackageMsix!.appxmanifest.IManifestPackage;
        private bool DoNotChangeMinVersion => MainConfigOperationalRequests!.CfgDoNotChangePackageMinVersion;
        private XmlElement Report(string title, string detail) => Current_RepackageMsix!.analysis.AnalysisReport_AddToFixesApplied(title, detail);
        private void Detail(XmlElement report, string text) => Current_RepackageMsix!.analysis.AnalysisReport_AddToFixDetail(report, "AppXManifest", text);
        private IEnumerable<Application> ManifestApps => Manifest.man_Applications?.ApplicationsList ?? Enumerable.Empty<Application>();

        #region Buttons in the issue lists
        /// <summary>The fix button in an issue's row; the row's DataContext is the issue.</summary>
        private void FixIssue_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is AnalyzedIssue boundItem)
            {
                BoundItemReturn result = ProcessBoundItem(boundItem, false);
                if (!result.startedReAnalysis) UpdateDisplay();
            }
        }

        /// <summary>The pre-PSF "Clean up" button: fixes each open pre-PSF item, then re-analyses, as Label_CleanupArea says.</summary>
        private void Button_AllPrePsfAdjustmentArea_Click(object sender, RoutedEventArgs e)
        {
            foreach (AnalyzedIssue item in Current_RepackageMsix!.analysis.AnalyzedPrePsfList.Where(i => !i.IssueFixed && !i.IssueNotFixableAtCurrent).ToList())
                if (ProcessBoundItem(item, false).startedReAnalysis) return;
            EnableDisableAnalyzerButtons(false);
            ((MainWindow)System.Windows.Application.Current.MainWindow).ReRunAnalysis(false, false, CurrentAutoFixStage);
        }

        private void AddConfigurePsfButton(object sender, RoutedEventArgs e)
        {
            AnalyzedIssue java = Current_RepackageMsix!.analysis.AnalyzedIssueRecommendedList.Concat(Current_RepackageMsix.analysis.AnalyzedIssueOptionalList)
                .Concat(Current_RepackageMsix.analysis.AnalyzedIssueUnfixedInfoList).FirstOrDefault(i => i.IssueType == AnalyzedIssueType.IssueType_HasJava);
            AddConfigurePsf(sender, false, MainConfigOperationalRequests!, java?.AnalyzedJavaVersion, CurrentAutoFixStage);
        }

        /// <summary>Opens the PSF editor on the config.json already in the package.</summary>
        private void EditConfigurePsf_Click(object sender, RoutedEventArgs e)
        {
            PsfEditor psfEditor = new PsfEditor(Current_RepackageMsix!, Current_RepackageMsix!.UsedDebug, DoNotChangeMinVersion, MainConfigOperationalRequests!.AutoSkipAddVCRuntimesForPsf, MainConfigOperationalRequests.AutoDisableShortcutsToDesktop);
            psfEditor.ShowDialog();
            if (psfEditor.DidRequestChange)
            {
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
            if (Manifest.man_Applications == null) Manifest.man_Applications = new Applications(null, Current_RepackageMsix!.GetTempFolder());
            return ManifestApps.FirstOrDefault(a => a.Executable != null && a.Executable.StartsWith("NonApplication")) ?? MakeEmptyApp(null, null);
        }

        /// <summary>The first application, else the placeholder one.</summary>
        private Application FirstAppOrDummy() => ManifestApps.FirstOrDefault() ?? FindOrMakeDummyApp();

        private Application FindAppForExe(string packagePath)
        {
            if (packagePath == null) return null;
            return Manifest.FindManifestApplication(packagePath) ?? (Current_RepackageMsix!.psfJson != null ? Manifest.FindManifestApplicationViaJson(packagePath, Current_RepackageMsix.psfJson) : null);
        }

        /// <summary>
        /// Adds a com4 ProgId for the CLSID to the application's com4 server, creating the
        /// extension and server when missing. Returns true when a ProgId was added whose Id is
        /// longer than 39 characters, which raises the minimum OS version.
        /// </summary>
        private bool AddCom4ProgId(Application app, string progId, string clsid, string currentVersion)
        {
            if (app == null || progId == null || clsid == null) return false;
            if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
            Com4.ApplicationExtension ext = app.Extensions.Com4_ApplicationExtensionList.FirstOrDefault(x => x.Category == "windows.comServer");
            if (ext == null)
            {
                ext = new Com4.ApplicationExtension(null) { Category = "windows.comServer" };
                app.Extensions.Com4_ApplicationExtensionList.Add(ext);
            }
            Com4.ComServer server = ext.ComServerList.FirstOrDefault();
            if (server == null)
            {
                server = new Com4.ComServer(null);
                ext.ComServerList.Add(server);
            }
            if (server.ProgIdList.Any(p => progId.Equals(p.Id, StringComparison.OrdinalIgnoreCase))) return false;
            Com4.ProgId newProgId = new Com4.ProgId(null) { Id = progId, Clsid = StaticClass.Guid_RemoveBracketsLowerCase(clsid) };
            if (currentVersion != null && !currentVersion.Equals(progId)) newProgId.CurrentVersion = currentVersion;
            server.ProgIdList.Add(newProgId);
            return progId.Length > 39;
        }

        /// <summary>The application's windows.comServer server, created when missing.</summary>
        private static Com.ComServer ComServerOf(Application app)
        {
            if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
            Com.ApplicationExtension ext = app.Extensions.Com_ApplicationExtensionList.FirstOrDefault(x => x.Category == "windows.comServer");
            if (ext == null)
            {
                ext = new Com.ApplicationExtension(null) { Category = "windows.comServer" };
                app.Extensions.Com_ApplicationExtensionList.Add(ext);
            }
            Com.ComServer server = ext.ComServerList.FirstOrDefault();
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
            return AddComSurrogate(app, entryPoint.Clsid, entryPoint.filepathtodll, entryPoint.ThreadingModel, displayName ?? entryPoint.DisplayName, useDllHost ? null : surrogateName);
        }

        private string AddComSurrogate(Application app, string clsid, string dllPath, string threadingModel, string displayName, string systemSurrogate)
        {
            string id = StaticClass.Guid_RemoveBracketsLowerCase(clsid);
            if (IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, id) != null) return "";
            Com.SurrogateServer surrogate = new Com.SurrogateServer(null) { DisplayName = displayName ?? id };
            // The schema's form of the name, e.g. "PreviewHost"
            if (systemSurrogate != null) surrogate.SystemSurrogate = systemSurrogate;
            Com.SurrogateClass surrogateClass = new Com.SurrogateClass(null) { Path = dllPath, ThreadingModel = threadingModel ?? "Both" };
            surrogateClass.BaseClass = new Com.OutOfProcessClass(null) { Id = id, DisplayName = displayName ?? id };
            surrogate.Classes.Add(surrogateClass);
            ComServerOf(app).SurrogateServers.Add(surrogate);
            return "Added COM surrogate server for CLSID " + id + " (" + dllPath + ").";
        }

        /// <summary>Serves a shell extension exe's CLSID through a COM exe server on the application.</summary>
        private string CreateComExeServer(Application app, RegistryFTAShellExEntryPoint entryPoint)
        {
            string id = StaticClass.Guid_RemoveBracketsLowerCase(entryPoint.Clsid);
            if (IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, id) != null) return "";
            Com.ExeServer exeServer = new Com.ExeServer(null) { Executable = entryPoint.filepathtoexe, DisplayName = entryPoint.DisplayName ?? StaticClass.GetFileName(entryPoint.filepathtoexe) };
            exeServer.Classes.Add(new Com.OutOfProcessClass(null) { Id = id, DisplayName = entryPoint.DisplayName ?? id });
            ComServerOf(app).ExeServers.Add(exeServer);
            return "Added COM exe server for CLSID " + id + " (" + entryPoint.filepathtoexe + ").";
        }

        /// <summary>Registers the proxy/stub of the handler's CLSID from the package registry.</summary>
        private void CreateComProxyServer(PackageExtensions packageExtensions, RegistryFTAShellExEntryPoint entryPoint)
        {
            packageExtensions.AddComProxyDll(Current_RepackageMsix!.virtualregistry, entryPoint.Clsid, Current_RepackageMsix.GetTempFolder());
        }

        /// <summary>True when the exe's PE header names the console subsystem.</summary>
        private bool ExecutableIsConsoleApp(Ingredient exe)
        {
            AnalyzedExe analyzed = Current_RepackageMsix!.analysis.AnalyzedExeList.FirstOrDefault(x => x.ingredient == exe);
            RepackageMsix.PeInfo.AnalyzedPeInfo peinfo = analyzed?.peinfo ?? new RepackageMsix.PeInfo.AnalyzedPeInfo(exe.SourceName);
            return peinfo.bitwin.exewintype == RepackageMsix.PeInfo.ExeWinType.Console;
        }

        /// <summary>
        /// Removes the installer vendor's own runtime files (the "aistub" launcher and its
        /// companions) from the package and points the applications that start through the stub
        /// at the real executable named in its config.json entry; one without such an entry is removed.
        /// </summary>
        private void ProcessRemoveAdvancedInstallerPsf()
        {
            XmlElement report = Report("AdvancedInstaller", "Removed the installer vendor's runtime fixups.");
            foreach (Application app in ManifestApps.ToList())
            {
                if (app.Executable != null && app.Executable.ToLower().Contains("aistub"))
                {
                    PsfJson.JConfig_Application target = Current_RepackageMsix!.psfJson?.jconfig.applications.FirstOrDefault(j => j.id == app.Id);
                    if (target?.executable != null)
                    {
                        Detail(report, "Application " + app.Id + " now starts " + target.executable + " instead of " + app.Executable);
                        app.Executable = target.executable;
                    }
                    else
                    {
                        // Nothing names the real executable, and the stub is removed below
                        Manifest.man_Applications.ApplicationsList.Remove(app);
                        Detail(report, "Removed application " + app.Id + ", which started " + app.Executable);
                    }
                }
            }
            RemoveIngredients(Current_RepackageMsix!.ingredients.IngredientList.Where(i => i.PackageName.ToLower().Contains("aistub")), report);
        }

        private void RemoveIngredients(IEnumerable<Ingredient> ingredients, XmlElement report)
        {
            foreach (Ingredient ingredient in ingredients.Where(i => i != null).ToList())
            {
                Current_RepackageMsix!.ingredients.RemoveFromList(ingredient, true);
                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "FileRemoval", "Removed " + ingredient.PackageName);
            }
        }

        /// <summary>Removes the desktop7 shortcut from whichever application holds it; an emptied extension goes too.</summary>
        private bool RemoveDesktop7Shortcut(IPackage.Desktop7.Shortcut shortcut)
        {
            foreach (Application app in ManifestApps.Where(a => a.Extensions != null))
            {
                foreach (IPackage.Desktop7.ApplicationExtension ext in app.Extensions.Desktop7_ExtensionsList.ToList())
                {
                    if (ext.ShortcutList.Remove(shortcut))
                    {
                        if (ext.ShortcutList.Count == 0 && ext.Category == "windows.shortcut") app.Extensions.Desktop7_ExtensionsList.Remove(ext);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Adds a uap5 startup task to the application unless it has one.</summary>
        private bool AddStartupTask(Application app)
        {
            if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
            if (app.Extensions.Uap5_ExtensionsList.Any(x => x.Category == "windows.startupTask")) return false;
            IPackage.Uap5.ApplicationExtension ext = new IPackage.Uap5.ApplicationExtension(null) { Category = "windows.startupTask" };
            ((IPackage.ExtensionBase)ext).Executable = app.Executable;
            ((IPackage.ExtensionBase)ext).EntryPoint = "Windows.FullTrustApplication";
            ext.StartupTaskList.Add(new IPackage.Uap5.StartupTask(null) { TaskId = app.Id + "Startup", Enabled = true, DisplayName = app.Uap_VisualElementsChoice?.DisplayName ?? app.Uap3_VisualElementsChoice?.Uap_VisualElementsChoice?.DisplayName ?? app.Id });
            app.Extensions.Uap5_ExtensionsList.Add(ext);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap5(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            return true;
        }

        /// <summary>Adds a classic shell extension handler (desktop9) for the file type with the server that hosts its CLSID.</summary>
        private bool AddClassicShellExHandler(RegistryFTAShellExEntryPoint entryPoint, XmlElement report)
        {
            if (entryPoint.HasMatchingManifestEntry || !entryPoint.IsPossibleToSupport) return false;
            string clsid = StaticClass.Guid_RemoveBracketsLowerCase(entryPoint.Clsid);
            Application app = StaticClass.FindPsfFtaComManifestApplication(Manifest) ?? IPackage.IPackage.FindManifestApplicationByFileType(Manifest, entryPoint.DotExt)
                ?? IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, clsid) ?? FindOrMakeDummyApp();
            if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
            IPackage.Desktop9.ApplicationExtension ext = app.Extensions.Desktop9_ExtensionsList.FirstOrDefault(x => x.Category == "windows.fileExplorerClassicContextMenuHandler");
            if (ext == null)
            {
                ext = new IPackage.Desktop9.ApplicationExtension(null) { Category = "windows.fileExplorerClassicContextMenuHandler" };
                app.Extensions.Desktop9_ExtensionsList.Add(ext);
            }
            if (ext.fileExplorerClassicContextMenuHandler == null) ext.fileExplorerClassicContextMenuHandler = new IPackage.Desktop9.FileExplorerClassicContextMenuHandler(null);
            if (!ext.fileExplorerClassicContextMenuHandler.ExtensionHandlerList.Any(h => h.Type == entryPoint.DotExt && h.Clsid == clsid))
            {
                ext.fileExplorerClassicContextMenuHandler.ExtensionHandlerList.Add(new IPackage.Desktop9.ExtensionHandler(null) { Type = entryPoint.DotExt, Clsid = clsid });
                Detail(report, "Added desktop9 classic context menu handler for " + entryPoint.DotExt + " with CLSID " + clsid);
            }
            string server = entryPoint.filepathtodll != null ? CreateComSurrogateServer(app, entryPoint, null, null, true)
                : entryPoint.filepathtoexe != null ? CreateComExeServer(app, entryPoint) : "";
            if (server.Length > 0) Detail(report, server);
            entryPoint.HasMatchingManifestEntry = true;
            return true;
        }

        /// <summary>The analysed manifest objects are replaced, so the fix starts a new analysis.</summary>
        private void ReAnalyzeAfterManifestRewrite()
        {
            EnableDisableAnalyzerButtons(false);
            ((MainWindow)System.Windows.Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
        }
        #endregion Helpers

        #region Package cleanup
        /// <summary>COM GUIDs in the manifest are written in lower case, as the platform expects.</summary>
        private bool ProcessIssueMasterPackager(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Current_RepackageMsix!.appxmanifest.CurrentManifestToPrettyString());
            int changed = 0;
            foreach (XmlAttribute attribute in doc.SelectNodes("//*[contains(namespace-uri(), '/com/')]/@*").Cast<XmlAttribute>())
            {
                if (Guid.TryParse(attribute.Value, out _) && attribute.Value != attribute.Value.ToLower())
                {
                    attribute.Value = attribute.Value.ToLower();
                    changed++;
                }
            }
            if (!Current_RepackageMsix.appxmanifest.UpdateManifestFromString(doc.OuterXml)) return false;
            Detail(Report("MasterPackager", "COM GUIDs in the AppXManifest were changed to lower case."), changed + " GUIDs lowered.");
            boundItem.IssueFixed = true;
            ReAnalyzeAfterManifestRewrite();
            return true;
        }

        private bool ProcessUnnecessaryFiles_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            RemoveIngredients(boundItem.AnalyzedFilesForRemoval, Report("UnnecessaryFiles", "The following files matched the file filters and were removed:"));
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessUnnecessaryRegistry_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed || Current_RepackageMsix!.virtualregistry == null) return boundItem.IssueFixed;
            XmlElement report = Report("UnnecessaryRegistry", "The following registry keys and values matched the registry filters and were removed:");
            foreach (string keyPath in boundItem.AnalyzedRegistryForRemoval)
            {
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
                    if (value != null)
                    {
                        Current_RepackageMsix.virtualregistry.M_DeleteItem(value);
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "Registry", "Removed " + keyPath);
                    }
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Uninstallers lose their files, their shortcuts and the applications that start them.</summary>
        private bool ProcessRemoveUninstallers_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Uninstallers", "The following uninstallers were removed from the package:");
            foreach (AnalyzedUninstaller uninstaller in boundItem.AnalyzedUninstallerList)
            {
                foreach (Application app in uninstaller.ManifestApplicationList)
                {
                    if (Manifest.man_Applications != null && Manifest.man_Applications.ApplicationsList.Remove(app)) Detail(report, "Removed application " + app.Id);
                }
                RemoveIngredients(uninstaller.IngredientReferenceList.Concat(uninstaller.StartMenuItemList.Select(s => s.Ing)).Concat(uninstaller.DesktopMenuItemList.Select(d => d.Ing)), report);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessUnnecessarySchema_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("UnnecessarySchemas", "The following namespaces were removed from the AppXManifest:");
            foreach (IPackage.NameSpace ns in boundItem.AnalyzedSchemasForRemoval)
            {
                if (Manifest.NameSpaceDefinitions.Namespaces.Remove(ns)) Detail(report, ns.Key + "=" + ns.Value);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Long names replace the 8.3 short names in the package's COM registrations, each in its value's own form.</summary>
        private bool ProcessComShortNameFixup(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("ComShortNames", "Short file names in COM registrations were replaced:");
            foreach (AnalyzedCOMShortName shortName in boundItem.Analyzed_COMShortNameList)
            {
                IEnumerable<VRegItem> items = shortName.VRegItem != null ? new[] { shortName.VRegItem } : shortName.VRegKey?.SubItems ?? Enumerable.Empty<VRegItem>();
                foreach (VRegItem item in items.ToList())
                {
                    string value = StaticClass.Reg_DataArrayToString(item.Data);
                    string longValue = StaticClass.ReplaceShortnameIfCanFindLongName2(value, Current_RepackageMsix!.ingredients);
                    if (longValue != null && longValue != value)
                    {
                        // The long name comes back as a package path (VFS\...): a "[{Token}]" or native value is written back in that form
                        if (value.StartsWith("[{"))
                        {
                            longValue = longValue.StartsWith("VFS\\") ? StaticClass.ReplaceVFSWithRegistryPath(longValue) : "[{AppVPackageRoot}]\\" + longValue;
                        }
                        else if (value.Length > 2 && value[1] == ':')
                        {
                            longValue = StaticClass.ReplaceVFSWithNativePath(longValue);
                        }
                        item.SetSzValue(longValue);
                        Current_RepackageMsix.virtualregistry.HasBeenModified = true;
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
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("AppVEmptyFolders", "Empty folders from the App-V package were kept in the package:");
            foreach (AnalyzedAppVEmptyFolder folder in boundItem.AnalyzedAppVEmptyFolders_IssueList.Where(f => !f.IsFixed && !f.IsExcluded && !f.IsIgnored))
            {
                string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), folder.DummyFileName);
                System.IO.File.WriteAllText(tempFile, "Placeholder so that this folder is present in the package.");
                // AddAFileToPackage2 copies into the folder, so it must exist in the unpacked package
                System.IO.Directory.CreateDirectory(Current_RepackageMsix!.ingredients.BaseLocalTempFolder + "\\" + folder.FolderPackageRelativePath);
                folder.Ingredient = Current_RepackageMsix!.AddAFileToPackage2(tempFile, folder.FolderPackageRelativePath, folder.DummyFileName);
                System.IO.File.Delete(tempFile);
                if (folder.Ingredient != null) Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "FileAddition", folder.FolderPackageRelativePath);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>VC runtime files leave the package; the VCLibs framework they need becomes a dependency.</summary>
        private bool ProcessVCRuntimeDetected(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            boundItem.IssueFixed = ((MainWindow)System.Windows.Application.Current.MainWindow).ReplaceVCRuntimesWithDependencies();
            return boundItem.IssueFixed;
        }

        /// <summary>Copies the package dlls next to the system dlls of their bitness (VFS\SystemX86/X64) or to the package root.</summary>
        private bool CopyDlls(AnalyzedIssue boundItem, bool toSystemFolders)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("CopyDlls", toSystemFolders ? "Dlls were copied to the VFS system folders:" : "Dlls were copied to the package root:");
            foreach (AnalyzedDll dll in Current_RepackageMsix!.analysis.AnalyzedDllList.Where(d => d.ingredient != null && !d.WasRemovedFromPackage))
            {
                List<string> folders = new List<string>();
                if (!toSystemFolders) folders.Add("");
                else
                {
                    RepackageMsix.PeInfo.ExeBitType bits = dll.peinfo?.bitwin.exebittype ?? RepackageMsix.PeInfo.ExeBitType.Unknown;
                    if (bits == RepackageMsix.PeInfo.ExeBitType.x86 || bits == RepackageMsix.PeInfo.ExeBitType.AnyCPU) folders.Add("VFS\\SystemX86");
                    if (bits == RepackageMsix.PeInfo.ExeBitType.x64 || bits == RepackageMsix.PeInfo.ExeBitType.AnyCPU) folders.Add("VFS\\SystemX64");
                }
                foreach (string folder in folders)
                {
                    if (Current_RepackageMsix.ingredients.CopyIngredientToNewFolder(dll.ingredient, folder, Current_RepackageMsix.GetTempFolder()))
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(report, "FileCopy", dll.ingredient.PackageName + " to " + (folder == "" ? "package root" : folder));
                }
            }
            Current_RepackageMsix.HaveCopiedDllsAlready = true;
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessCandidateFor_CopyDllsToSystemFolders(AnalyzedIssue boundItem) => CopyDlls(boundItem, true);
        private bool ProcessCandidateFor_CopyDllsToPkgRoot(AnalyzedIssue boundItem) => CopyDlls(boundItem, false);
        #endregion Package cleanup

        #region Start menu and shortcuts
        /// <summary>The applications are grouped in one start menu folder named after the package.</summary>
        private bool ProcessMultipleStartMenuShortcutsNeedFolderOrganization(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            string group = Manifest.man_Properties?.DisplayName ?? Manifest.man_Identity.Name;
            XmlElement report = Report("StartMenuFolder", "The following applications were put in the start menu folder " + group + ":");
            foreach (Application app in boundItem.AnalyzedMultipleStartMenuShortcutsNeedFolderOrganizationList)
            {
                if (app.Uap_VisualElementsChoice != null)
                {
                    app.Uap3_VisualElementsChoice = new IPackage.Uap3.VisualElementsChoice(null) { Uap_VisualElementsChoice = app.Uap_VisualElementsChoice };
                    app.Uap_VisualElementsChoice = null;
                }
                if (app.Uap3_VisualElementsChoice == null) continue;
                app.Uap3_VisualElementsChoice.VisualGroup = group;
                Detail(report, app.Id);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap3(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessBadDesktop7Shortcut(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Desktop7Shortcut", "The following desktop7:shortcut entries were corrected:");
            foreach (AnalyzedDesktop7Shortcut d7 in boundItem.Analyzed_Desktop7Shortcut_IssueList.Where(d => d.d7Shortcut != null))
            {
                if (d7.HasBadLnk || d7.HasMissingLnkIngredient)
                {
                    // A .lnk whose icon is missing is rebuilt to start the application's exe with its logo, as the
                    // analysis gives them; a shortcut it can't rebuild (the .lnk itself missing) is removed
                    Ingredient lnk = d7.HasMissingLnkIngredient ? null : Current_RepackageMsix!.ingredients.FindIngredientByPackageName(StaticClass.ReplaceRegistryPathWithVFS(d7.GetRelativeShortcutPath));
                    if (lnk == null || d7.TargetExeShouldBe == null || d7.IconShouldBe == null)
                    {
                        if (RemoveDesktop7Shortcut(d7.d7Shortcut)) Detail(report, "Removed " + d7.d7Shortcut.File);
                        continue;
                    }
                    Securify.ShellLink.Shortcut.CreateShortcut(StaticClass.ReplaceVFSWithNativePath(d7.TargetExeShouldBe), StaticClass.ReplaceVFSWithNativePath(d7.IconShouldBe), 0).WriteToFile(lnk.SourceName);
                    Detail(report, "Rebuilt " + d7.d7Shortcut.File + " to start " + d7.TargetExeShouldBe);
                }
                if (d7.HasMissingIconIngredient && d7.IconShouldBe != null) d7.d7Shortcut.Icon = d7.IconShouldBe;
                if (d7.HasMissingDisplayName && d7.DisplayNameShouldBe != null)
                {
                    d7.d7Shortcut.Desktop10_DisplayName = d7.DisplayNameShouldBe;
                    Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop10(Current_RepackageMsix!, true, DoNotChangeMinVersion);
                }
                Detail(report, "Updated " + d7.d7Shortcut.File);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessShortcutDuplication(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("ShortcutDuplication", "The following duplicate desktop7:shortcut entries were removed:");
            foreach (AnalyzedDesktop7Shortcut d7 in boundItem.Analyzed_DuplicateShortcut_IssueList.Where(d => d.IsDuplicate && d.d7Shortcut != null))
            {
                if (RemoveDesktop7Shortcut(d7.d7Shortcut)) Detail(report, d7.d7Shortcut.File);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Shortcuts in the Startup folder start their application at logon through a startup task.</summary>
        private bool ProcessMissingStartupExtension(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("StartupTask", "Startup tasks were added for the following applications:");
            bool all = true;
            foreach (AnalyzedShortcutNeedingStartupExtension item in boundItem.Analyzed_ShortcutNeedingStartupExtension)
            {
                string target = (item.item?.Lnkfile ?? item.dItem?.Lnkfile)?.TargetPath;
                Application app = FindAppForExe(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(target));
                if (app == null) { all = false; continue; }
                if (AddStartupTask(app)) Detail(report, app.Id);
                if (item.item != null) item.item.FoundStartupTaskExtension = true;
            }
            boundItem.IssueFixed = all;
            return all;
        }

        /// <summary>Run and RunOnce entries of the package registry become startup tasks of their applications.</summary>
        private bool ProcessIssue_RunKeys(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("RunKeys", "Startup tasks were added for the following Run key entries:");
            bool all = true;
            foreach (AnalyzedRunRegistryEntry run in boundItem.AnalyzedRunRegistryEntryList.Where(r => !r.IsInManifest))
            {
                Application app = FindAppForExe(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(StaticClass.ExtractExeFromLine(run.ItemValue)));
                if (app == null) { all = false; continue; }
                if (AddStartupTask(app)) Detail(report, run.ItemName + " -> " + app.Id);
                run.IsInManifest = true;
            }
            boundItem.IssueFixed = all;
            return all;
        }

        /// <summary>Applications without a splash screen get the splash image from the settings.</summary>
        private bool ProcessSplashScreens_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            if (string.IsNullOrEmpty(AddSplashFileName) || !System.IO.File.Exists(AddSplashFileName)) return false;
            Ingredient splash = Current_RepackageMsix!.AddAFileToPackage2(AddSplashFileName, "Assets", System.IO.Path.GetFileName(AddSplashFileName))
                ?? Current_RepackageMsix.ingredients.FindIngredientByPackageName("Assets\\" + System.IO.Path.GetFileName(AddSplashFileName));
            if (splash == null) return false;
            XmlElement report = Report("SplashScreen", "A splash screen was added to the following applications:");
            foreach (Application app in ManifestApps)
            {
                IPackage.Uap.VisualElementsChoice visual = app.Uap_VisualElementsChoice ?? app.Uap3_VisualElementsChoice?.Uap_VisualElementsChoice;
                if (visual != null && visual.SplashScreen == null)
                {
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
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("FileTypeAssociation", "The following file type verbs were added:");
            foreach (AnalyzedFtaShellCommandIssue issue in boundItem.FTAAnalyzedShellCommandIssueList.Where(i => i.Rfse?.shellEntryPoint != null && string.IsNullOrEmpty(i.WhyUnsupportable)))
            {
                RegistryFTAShellEntryPoint shell = issue.Rfse.shellEntryPoint;
                string dotExt = shell.DotExt;
                Application app = issue.RelevantManapp ?? issue.Apep?.RelevantManifestApplicationList.FirstOrDefault();
                if (app == null || dotExt == null || shell.ShellVerb == null || app.HasFileTypeAndVerbRegistered(dotExt, shell.ShellVerb)) continue;
                IPackage.Uap.FileTypeAssociation fta = app.GetRegisteredUap3FileType(dotExt)?.BaseUAP_FileAssociation ?? app.GetRegisteredUapFileType(dotExt);
                if (fta == null)
                {
                    // A new association is a uap3 one, the form made for uap3 verbs
                    if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
                    IPackage.Uap3.ApplicationExtension ext = new IPackage.Uap3.ApplicationExtension(null) { Category = "windows.fileTypeAssociation" };
                    fta = MakeUap_FtaBase(dotExt);
                    ext.Uap3_FileTypeAssociationList.Add(new IPackage.Uap3.FileTypeAssociation(null) { BaseUAP_FileAssociation = fta });
                    app.Extensions.Uap3_ExtensionsList.Add(ext);
                }
                if (fta.Uap2_SupportedVerbs == null) fta.Uap2_SupportedVerbs = new IPackage.Uap2.SupportedVerbs(null);
                // The verb's command line after the exe becomes its Parameters
                IPackage.Uap3.Verb verb = new IPackage.Uap3.Verb(null) { Id = StaticClass.CleanupVerbId(shell.ShellVerb), Parameters = shell.GetArguments };
                verb.ValueAsText = verb.Id;
                fta.Uap2_SupportedVerbs.Uap3_Verbs.Add(verb);
                Detail(report, dotExt + " " + verb.Id + " for " + app.Id);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap2(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap3(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Verbs wrongly published as the default of their file type stay defined, but not as the default.</summary>
        private bool ProcessFtaShellInCorrectlySetIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("FileTypeAssociation", "The following verbs are no longer the default of their file type:");
            foreach (RegistryFTAShellEntryPoint shell in boundItem.FTA_AnalyzedRegistryFTAShellInCorrectlySetDefaultList.Select(w => w.registryEntryPoint?.shellEntryPoint).Where(s => s != null))
            {
                foreach (IPackage.Uap.FileTypeAssociation fta in FileTypeAssociationsFor(shell.DotExt))
                {
                    if (fta.SetVerbDefaultValue(shell.ShellVerb, false)) Detail(report, shell.DotExt + " " + shell.ShellVerb);
                }
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>The uap and uap3 file type associations of any application that list the file type.</summary>
        private IEnumerable<IPackage.Uap.FileTypeAssociation> FileTypeAssociationsFor(string dotExt)
        {
            return ManifestApps.Where(a => a.Extensions != null).SelectMany(a => a.Extensions.Uap_ExtensionsList.SelectMany(x => x.Uap_FileTypeAssociationList)
                    .Concat(a.Extensions.Uap3_ExtensionsList.SelectMany(x => x.Uap3_FileTypeAssociationList).Select(f => f.BaseUAP_FileAssociation)))
                .Where(f => f?.SupportedFileTypesList != null && f.SupportedFileTypesList.FileTypes.Any(t => dotExt.Equals(t.FileTypeValue, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        private bool ProcessFtaShellEx_ContextMenu_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Missing FTA ShellEx", "The following shell extensions Context Menu Handlers were added.");
            bool added = false;
            foreach (AnalyzedFtaShellEx_ContextMenu_EntryPoint ep in boundItem.ShexAnalyzed_ContentMenu_IssueList)
                foreach (RegistryFTAShellExEntryPoint entryPoint in ep.RegistryFTAShellExEntryPointList) added |= AddClassicShellExHandler(entryPoint, report);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop9(Current_RepackageMsix!, added, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix!, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Icon handlers are declared as desktop10 package extensions, with a server for their CLSID.</summary>
        private bool Process_IconHandler_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Missing FTA ShellEx", "The following shell extensions Icon Handlers were added.");
            if (Manifest.man_PackageExtensions == null) Manifest.man_PackageExtensions = new PackageExtensions(null);
            bool added = false;
            foreach (RegistryFTAShellExEntryPoint entryPoint in boundItem.ShexAnalyzed_IconHandler_IssueList.SelectMany(x => x.RegistryFTAShellExEntryPointList).Where(x => !x.HasMatchingManifestEntry && x.IsPossibleToSupport))
            {
                string clsid = StaticClass.Guid_RemoveBracketsLowerCase(entryPoint.Clsid);
                IPackage.Desktop10.PackageExtension ext = Manifest.man_PackageExtensions.ExtensionList_Desktop10.FirstOrDefault(x => x.Category == "windows.IconHandler");
                if (ext == null)
                {
                    ext = new IPackage.Desktop10.PackageExtension(null) { Category = "windows.IconHandler" };
                    Manifest.man_PackageExtensions.ExtensionList_Desktop10.Add(ext);
                }
                if (!ext.IconHandlerList.Any(h => clsid.Equals(h.Clsid, StringComparison.OrdinalIgnoreCase))) ext.IconHandlerList.Add(new IPackage.Desktop10.IconHandler(null) { Clsid = clsid });
                Detail(report, "Added desktop10 icon handler for " + entryPoint.DotExt + " with CLSID " + clsid);
                Application app = IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, clsid) ?? StaticClass.FindPsfFtaComManifestApplication(Manifest) ?? FindOrMakeDummyApp();
                string server = entryPoint.filepathtodll != null ? CreateComSurrogateServer(app, entryPoint, null, null, true) : entryPoint.filepathtoexe != null ? CreateComExeServer(app, entryPoint) : "";
                if (server.Length > 0) Detail(report, server);
                entryPoint.HasMatchingManifestEntry = added = true;
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop10(Current_RepackageMsix!, added, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix!, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Property metadata handlers go on their file type association, served through a surrogate.</summary>
        private bool Process_PropertyMetadataHandler_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Missing FTA ShellEx", "The following Property Handlers were added.");
            bool added = false;
            foreach (Analyzed_PropertyMetadataHandler_EntryPoint ep in boundItem.Analyzed_PropertyMetadataHandler_IssueList.Where(x => !x.HasMatchingManifestEntry))
            {
                Application app = IPackage.IPackage.FindManifestApplicationByFileType(Manifest, ep.FileType);
                IPackage.Uap.FileTypeAssociation fta = app == null ? null : FileTypeAssociationsFor(ep.FileType).FirstOrDefault();
                if (fta == null) continue;
                string clsid = StaticClass.Guid_RemoveBracketsLowerCase(ep.ComGuid);
                fta.Desktop2_DesktopPropertyHandler = new IPackage.Desktop2.DesktopPropertyHandler(null) { Clsid = clsid };
                Detail(report, "Added Desktop2 Property Handler for " + ep.FileType + " with CLSID " + clsid);
                string server = AddComSurrogate(app, clsid, ep.entrypointfile, ep.ThreadingModel, ep.DisplayName, null);
                if (server.Length > 0) Detail(report, server);
                ep.HasMatchingManifestEntry = added = true;
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop2(Current_RepackageMsix!, added, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix!, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Copy hook handlers have no AppXManifest extension, so the issue can't be fixed.</summary>
        private bool Process_CopyHookHandler_Issues(AnalyzedIssue boundItem)
        {
            boundItem.IssueNotFixableAtCurrent = true;
            boundItem.WhyIssueNotFixable = "Copy hook handlers have no AppXManifest extension.";
            return false;
        }

        /// <summary>Control panel applets become desktop7 controlPanelItem extensions, with their COM class registered.</summary>
        private bool Process_ControlPanelApplet_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("ControlPanelApplet", "The following control panel applets were added:");
            bool added = false;
            foreach (AnalyzedControlPanelApplet applet in boundItem.AnalyzedControlPanelApplet_IssueListFixable.Where(a => !a.IsInManifest && a.IsFixable))
            {
                Application app = FirstAppOrDummy();
                if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
                IPackage.Desktop7.ApplicationExtension ext = new IPackage.Desktop7.ApplicationExtension(null) { Category = "windows.controlPanelItem" };
                ext.ControlPanelItemList.Add(new IPackage.Desktop7.ControlPanelItem(null) { Name = applet.DefaultName, Clsid = StaticClass.Guid_RemoveBracketsLowerCase(applet.NamespaceGuid) });
                app.Extensions.Desktop7_ExtensionsList.Add(ext);
                Detail(report, applet.DefaultName + " " + applet.NamespaceGuid);
                if (applet.AssociatedAnalyzedClsid != null) ProcessUnmanagedComClsidNeedingManifestRegistration(applet.AssociatedAnalyzedClsid, report);
                applet.IsInManifest = added = true;
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop7(Current_RepackageMsix!, added, DoNotChangeMinVersion);
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Protocols opened by an exe of the package are declared on that exe's application.</summary>
        private bool ProcessFtaShellEx_Protocol_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Protocol", "The following protocols were added:");
            foreach (AnalyzedProtocol_EntryPoint ep in boundItem.Analyzed_Protocol_IssueList.Where(p => p.Registry_ProgIdProtocol_EntryPoint != null))
            {
                RegistryAnalyzedProgIdProtocol_EntryPoint reg = ep.Registry_ProgIdProtocol_EntryPoint;
                Application app = FindAppForExe(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(reg.OpenCommandExe));
                if (app == null) continue;
                if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
                IPackage.Uap.ApplicationExtension ext = new IPackage.Uap.ApplicationExtension(null) { Category = "windows.protocol" };
                ext.Uap_ProtocolList.Add(new IPackage.Uap.Protocol(null) { Name = reg.Name.ToLower(), DisplayName = reg.DisplayName });
                app.Extensions.Uap_ExtensionsList.Add(ext);
                Detail(report, reg.Name + " for " + app.Id);
                boundItem.IssueFixed = true;
            }
            return boundItem.IssueFixed;
        }
        #endregion File type and shell extensions

        #region COM, services, ETW, firewall
        private bool ProcessComProgId_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("ComProgId", "The following ProgIds were added:");
            bool minOs = false;
            foreach (AnalyzedComProgId progId in boundItem.AnalyzedFixable_Com_ProgIdRegistrations_IssueList.Where(p => !p.isInManifest && p.IsFixable))
            {
                Application app = IPackage.IPackage.FindManifestApplicationByComClsidDefinition(Manifest, StaticClass.Guid_RemoveBracketsLowerCase(progId.CLSID)) ?? FindOrMakeDummyApp();
                minOs |= AddCom4ProgId(app, progId.ProgId, progId.CLSID, progId.CurrentVersion);
                progId.isInManifest = true;
                Detail(report, progId.ProgId + " -> " + progId.CLSID);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Com4(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            if (minOs) Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop7(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Registry style paths ("[{ProgramFilesX86}]\...") in service arguments become package relative paths.</summary>
        private bool ProcessServiceWithBadArgument(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Service", "Service arguments were changed:");
            foreach (IPackage.Desktop6.Service service in boundItem.Analyzed_d6Service.Where(s => s.Arguments != null))
            {
                service.Arguments = service.Arguments.ReplaceAllRegistryPathWithVFS();
                Detail(report, service.Name + ": " + service.Arguments);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>ETW providers of the package's instrumentation manifests are declared as desktop8 event tracing.</summary>
        private bool ProcessETW_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("EventTracing", "The following ETW providers were added:");
            if (Manifest.man_PackageExtensions == null) Manifest.man_PackageExtensions = new PackageExtensions(null);
            IPackage.Desktop8.PackageExtension ext = Manifest.man_PackageExtensions.ExtensionList_Desktop8.FirstOrDefault(x => x.Category == "windows.eventTracing");
            if (ext == null)
            {
                ext = new IPackage.Desktop8.PackageExtension(null) { Category = "windows.eventTracing", eventTracing = new IPackage.Desktop8.EventTracing(null) };
                Manifest.man_PackageExtensions.ExtensionList_Desktop8.Add(ext);
            }
            foreach (AnalyzedEventHandlerManFile man in boundItem.Analyzed_EventHandlerManFile_IssueList.Where(m => !m.HasManifestEntry && m.Provider != null))
            {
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
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop8(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Firewall rules found in the package registry are declared as desktop2 firewall rules of their exe.</summary>
        private bool ProcessAddFirewall_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Firewall", "The following firewall rules were added:");
            if (Manifest.man_PackageExtensions == null) Manifest.man_PackageExtensions = new PackageExtensions(null);
            IPackage.Desktop2.PackageExtension ext = Manifest.man_PackageExtensions.ExtensionList_Desktop2.FirstOrDefault(x => x.Category == "windows.firewallRules");
            if (ext == null)
            {
                ext = new IPackage.Desktop2.PackageExtension(null) { Category = "windows.firewallRules" };
                Manifest.man_PackageExtensions.ExtensionList_Desktop2.Add(ext);
            }
            foreach (AnalyzedFirewallRegistryRule rule in boundItem.Analyzed_FirewallRegistryRule_IssueList.Where(r => !r.IsNotFixable && !r.IsInManifest && r.App != null))
            {
                IPackage.Desktop2.FirewallRules rules = ext.FirewallRulesList.FirstOrDefault(f => rule.App.Equals(f.Executable, StringComparison.OrdinalIgnoreCase));
                if (rules == null)
                {
                    rules = new IPackage.Desktop2.FirewallRules(null) { Executable = rule.App };
                    ext.FirewallRulesList.Add(rules);
                }
                string profile = rule.ProfileDomain && rule.ProfilePrivate && rule.ProfilePublic ? "all" : rule.ProfileDomain && rule.ProfilePrivate ? "domainAndPrivate" : rule.ProfileDomain ? "domain" : rule.ProfilePrivate ? "private" : "public";
                string localPort = rule.GetLocalPorts.Split('|')[0], remotePort = rule.GetRemotePorts.Split('|')[0];
                rules.FirewallRules_RuleList.Add(new IPackage.Desktop2.FirewallRules_Rule(null)
                {
                    Direction = "in".Equals(rule.Dir, StringComparison.OrdinalIgnoreCase) ? "in" : "out",
                    IPProtocol = rule.GetIpProtocol,
                    Profile = profile,
                    LocalPortMin = localPort.Length > 0 ? localPort.Split('-')[0] : null,
                    LocalPortMax = localPort.Length > 0 ? localPort.Split('-').Last() : null,
                    RemotePortMin = remotePort.Length > 0 ? remotePort.Split('-')[0] : null,
                    RemotePortMax = remotePort.Length > 0 ? remotePort.Split('-').Last() : null
                });
                rule.IsInManifest = true;
                Detail(report, rule.Name + " (" + rule.App + ")");
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Desktop2(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessRemoveFirewall_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed || Manifest.man_PackageExtensions == null) return boundItem.IssueFixed;
            XmlElement report = Report("Firewall", "The following firewall rules were removed by configuration:");
            foreach (AnalyzedFirewallManifestRules rules in boundItem.Analyzed_FirewallManifestRules_IssueList)
            {
                foreach (IPackage.Desktop2.PackageExtension ext in Manifest.man_PackageExtensions.ExtensionList_Desktop2.ToList())
                {
                    if (ext.FirewallRulesList.Remove(rules.MRules))
                    {
                        Detail(report, rules.MRules.Executable);
                        if (ext.FirewallRulesList.Count == 0) Manifest.man_PackageExtensions.ExtensionList_Desktop2.Remove(ext);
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
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("LoaderSearchOrder", "The following folders were added to the uap6:LoaderSearchPathOverride:");
            foreach (string path in paths.ToList())
            {
                if (Current_RepackageMsix!.AddLoaderSearchOrderPath(path)) Detail(report, path);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap6(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessPathToLoaderSearchOrder_Issues(AnalyzedIssue boundItem) => AddLoaderSearchPaths(boundItem, boundItem.AnalyzedPathToLoaderSearchOrderListFixable);
        private bool ProcessCandidateLoaderSearchOrder_Issues(AnalyzedIssue boundItem) => AddLoaderSearchPaths(boundItem, boundItem.AnalyzedCandidateForLoaderSearchOrderList);

        /// <summary>App Paths folders of dlls that are in the package go to the loader search order.</summary>
        private bool ProcessAppPath_Dll_Issues(AnalyzedIssue boundItem)
        {
            List<AppPathDirectory> directories = boundItem.Analyzed_AppPaths_Dll_IssueListFixable.SelectMany(a => a.Directories).Where(d => d.IsCandidateForLSO && !d.IsInLSO).ToList();
            bool result = AddLoaderSearchPaths(boundItem, directories.Select(d => StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(d.Directory)));
            directories.ForEach(d => d.IsInLSO = true);
            return result;
        }

        /// <summary>App Paths exes get execution aliases the way the alias candidates do.</summary>
        private bool ProcessAppPath_Exe_Issues(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            AnalyzedIssue aliases = new AnalyzedIssue(AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias);
            foreach (AnalyzedAppPath appPath in boundItem.Analyzed_AppPaths_Exe_IssueList)
            {
                Ingredient exe = Current_RepackageMsix!.ingredients.FindIngredientByPackageName(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(appPath.VariablizedRelativePackagePath));
                if (exe != null) aliases.AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList.Add(exe);
            }
            bool result = ProcessCandidateExesFor_ExecutionAlias(aliases);
            boundItem.IssueFixed = aliases.IssueFixed;
            return result;
        }
        #endregion Loader search order and aliases

        #region Capabilities, dependencies and properties
        private bool AddCapability(AnalyzedIssue boundItem, Func<Capabilities, bool> find, Action<Capabilities> add, string name)
        {
            if (Manifest.man_Capabilities == null) Manifest.man_Capabilities = new Capabilities(null);
            if (!find(Manifest.man_Capabilities))
            {
                add(Manifest.man_Capabilities);
                Report(name + " Capability", "Added Capability " + name + " to the package.");
                Manifest.NameSpaceDefinitions.AddNamespaceIf_Rescap(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessUiAccessDetected(AnalyzedIssue boundItem) => AddCapability(boundItem, c => c.FindCapability_uiAccess(), c => c.AddCapability_uiAccess(), "uiAccess");
        private bool ProcessCandidateFor_packageWriteRedirectionCompatibilityShim(AnalyzedIssue boundItem) => AddCapability(boundItem, c => c.FindCapability_packageWriteRedirectionCompatibilityShim(), c => c.AddCapability_packageWriteRedirectionCompatibilityShim(), "packageWriteRedirectionCompatibilityShim");

        /// <summary>WebView2 content is fetched from the internet, so the package gets internetClient.</summary>
        private bool ProcessWebView2RequiredIssue(AnalyzedIssue boundItem)
        {
            if (Manifest.man_Capabilities == null) Manifest.man_Capabilities = new Capabilities(null);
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
            if (string.IsNullOrEmpty(boundItem.WhyIssueNotFixable)) boundItem.WhyIssueNotFixable = "Dependency requires native or winget install.";
            return false;
        }

        /// <summary>Applications whose exe asks for the UTF-8 code page declare it in the manifest.</summary>
        private bool ProcessActiveCodePageIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("ActiveCodePage", "The active code page was set for the following applications:");
            foreach (AnalyzedActiveCodePage page in boundItem.AnalyzedActiveCodePage_IssueList.Where(p => !p.IsAlreadyCoveredInAppXManifest && p.ingredient != null))
            {
                Application app = FindAppForExe(page.ingredient.PackageName);
                if (app == null) continue;
                if (app.Uap7_Properties == null) app.Uap7_Properties = new IPackage.Uap7.Properties(null);
                app.Uap7_Properties.Uap8_ActiveCodePage = "UTF-8";
                page.IsAlreadyCoveredInAppXManifest = true;
                Detail(report, app.Id);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap7(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap8(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessCandidateFor_InstalledLocationVirtualization(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            if (Manifest.man_PackageExtensions == null) Manifest.man_PackageExtensions = new PackageExtensions(null);
            if (Manifest.man_PackageExtensions.CreatePackageExtension_InstalledLocationVirtualization())
            {
                Report("InstalledLocationVirtualization", "Added uap10:InstalledLocationVirtualization to the package.");
                Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap10(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Fonts of the package that the manifest doesn't declare are added as uap4 shared fonts.</summary>
        private bool ProcessFontIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Fonts", "The following fonts were added as shared fonts:");
            Application app = FirstAppOrDummy();
            if (app.Extensions == null) app.Extensions = new ApplicationExtensions(null);
            IPackage.Uap4.ApplicationExtension ext = app.Extensions.Uap4_ExtensionsList.FirstOrDefault(x => x.Category == "windows.sharedFonts");
            if (ext == null)
            {
                ext = new IPackage.Uap4.ApplicationExtension(null) { Category = "windows.sharedFonts" };
                app.Extensions.Uap4_ExtensionsList.Add(ext);
            }
            if (ext.Uap4_SharedFontsList.Count == 0) ext.Uap4_SharedFontsList.Add(new IPackage.Uap4.SharedFonts(null));
            foreach (Ingredient font in boundItem.IngredientList)
            {
                ext.Uap4_SharedFontsList[0].Fonts.Add(new IPackage.Uap4.Font(font.PackageName));
                Detail(report, font.PackageName);
            }
            Manifest.NameSpaceDefinitions.AddNamespaceIf_Uap4(Current_RepackageMsix!, true, DoNotChangeMinVersion);
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>Shared fonts that are not in the package are taken out of the manifest.</summary>
        private bool ProcessMissingFileIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("MissingFiles", "References to files missing from the package were removed:");
            foreach (AnalyzedMissingFile missing in boundItem.Analyzed_MissingFiles.Where(m => m.IsMissingFont && !m.HasBeenRemovedFromManifest))
            {
                foreach (IPackage.Uap4.SharedFonts fonts in ManifestApps.Where(a => a.Extensions != null).SelectMany(a => a.Extensions.Uap4_ExtensionsList).SelectMany(x => x.Uap4_SharedFontsList))
                {
                    if (fonts.Fonts.RemoveAll(f => missing.FilePath.Equals(f.File, StringComparison.OrdinalIgnoreCase)) > 0) missing.HasBeenRemovedFromManifest = true;
                }
                if (missing.HasBeenRemovedFromManifest) Detail(report, missing.FilePath);
            }
            boundItem.IssueFixed = true;
            return true;
        }

        /// <summary>The AppXManifest no longer points at the package's .appinstaller file, so the app stops updating itself; the file stays.</summary>
        private bool ProcessInternalAppInstaller_Issue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed || Manifest.man_Properties?.Uap13_AutoUpdate == null) return boundItem.IssueFixed;
            Manifest.man_Properties.Uap13_AutoUpdate = null;
            if (Current_RepackageMsix!.internalAppInstaller != null) Current_RepackageMsix.internalAppInstaller.IsReferencedInManifest = false;
            Report("AppInstaller", "The uap13:AutoUpdate setting was removed from the AppXManifest.");
            boundItem.IssueFixed = true;
            return true;
        }
        #endregion Capabilities, dependencies and properties

        #region config.json
        private bool ForEachJsonApp(AnalyzedIssue boundItem, Action<PsfJson.JConfig_Application> edit, string title, string detail)
        {
            if (boundItem.IssueFixed) return true;
            if (Current_RepackageMsix!.psfJson == null) return false;
            foreach (PsfJson.JConfig_Application app in Current_RepackageMsix.psfJson.jconfig.applications) edit(app);
            Report(title, detail);
            boundItem.IssueFixed = true;
            return true;
        }

        private bool ProcessIssue_DisableMultipleInstancesOnApps(AnalyzedIssue boundItem) => ForEachJsonApp(boundItem, a => a.preventMultipleInstances = true, "PreventMultipleInstances", "preventMultipleInstances was set on every application in config.json.");
        private bool ProcessIssue_TerminateChildrenOnApps(AnalyzedIssue boundItem) => ForEachJsonApp(boundItem, a => a.terminateChildren = true, "TerminateChildren", "terminateChildren was set on every application in config.json.");

        /// <summary>Electron apps run with ELECTRON_DISABLE_SANDBOX=1 through the EnvVar fixup of each process.</summary>
        private bool ProcessElectronIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            if (Current_RepackageMsix!.psfJson == null) return false;
            bool added = false;
            foreach (PsfJson.JConfigFixup fixup in Current_RepackageMsix.psfJson.jconfig.processes.SelectMany(p => p.fixups).Where(f => f.dll.ToLower().Contains("envvarfixup") && f.config?.envvar != null))
            {
                if (!fixup.config.envvar.remediations.Any(r => "ELECTRON_DISABLE_SANDBOX".Equals(r.VariableName, StringComparison.OrdinalIgnoreCase)))
                    fixup.config.envvar.remediations.Add(new PsfJson.JConfig_FixupConfig_EnvVarFixups_Remediation { VariableName = "ELECTRON_DISABLE_SANDBOX", VariableValue = "1" });
                added = true;
            }
            if (added) Report("Electron", "ELECTRON_DISABLE_SANDBOX=1 was added to the EnvVar fixup in config.json.");
            boundItem.IssueFixed = added;
            return added;
        }

        /// <summary>Applications that start Squirrel's Update.exe start the newest app exe instead.</summary>
        private bool ProcessSquirrelIssue(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed) return true;
            XmlElement report = Report("Squirrel", "Applications now start the Squirrel app directly:");
            foreach (AnalyzedSquirrel_Data data in boundItem.Analyzed_Squirrel_Data_IssueList.Where(d => !d.Fixed && d.Replacement_Exe_Path != null))
            {
                PsfJson.JConfig_Application jsonApp = data.Json_Application == null ? null : Current_RepackageMsix!.psfJson?.jconfig.applications.FirstOrDefault(a => a.id == data.Json_Application);
                if (jsonApp != null) jsonApp.executable = data.Replacement_Exe_Path;
                foreach (Application app in ManifestApps.Where(a => data.Entry_Exe_Path.Equals(a.Executable, StringComparison.OrdinalIgnoreCase))) app.Executable = data.Replacement_Exe_Path;
                data.Fixed = true;
                Detail(report, data.Entry_Exe_Path + " -> " + data.Replacement_Exe_Path);
            }
            boundItem.IssueFixed = true;
            return true;
        }
        #endregion config.json
    }
}
