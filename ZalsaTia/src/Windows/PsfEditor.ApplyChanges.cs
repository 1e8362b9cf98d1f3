/*
 * Applies the PSF options chosen in this editor window to the package held in
 * _Current_RepackageMsix. It copies launcher, runtime and fixup binaries into the ingredients,
 * adds or rewrites AppXManifest applications, and adds matching entries to psfJson, writing each
 * action as a detail under one report element. ApplyChanges may first build a shared FTA/COM
 * application, then walks each analyzed entry point: it either creates a new launcher application
 * per legacy shortcut, or retargets each existing manifest application to a launcher. psfIndex is
 * shared by all of these passes and is only ever incremented, so launcher names are built from
 * rising indexes. Afterwards the method adds package extensions and namespaces, removes desktop7
 * shortcut extensions, reports full progress and, for AutoFixStage.None, asks the main window to
 * rerun analysis.
 */
using PsfJson;
using RepackageMsix;
using PeInfo = RepackageMsix.PeInfo;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Interfaces;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using ZalsaTia.UserControls;

namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for PsfEditor.xaml
    /// </summary>
    public partial class PsfEditor : Window, IComponentConnector
    {
        /// <summary>
        /// All options are read from the window's checkboxes when the method runs, so every choice
        /// must be final before it is called. OnStage is only used in the last step:
        /// AutoFixStage.None makes the method rerun the main window's analysis, and any other stage
        /// returns without doing so. Progress goes through backgroundWorkerApplyPsf only when that
        /// field is non-null, so the method also works without a worker.
        /// </summary>
        public void ApplyChanges(AutoFixStage OnStage)
        {
            // _UseDebug is a field, so the debug or release choice read here stays set after this
            // call. Below, it is passed to every PsfNames and decides whether a .pdb file is
            // injected next to each fixup DLL.
            _UseDebug = (UsePsfDebugBuild.IsChecked == true);
            // Becomes true only when a new launcher application had to take its logos from the
            // package Properties because the manifest had no applications to copy visuals from. It
            // is passed to AddNamespaceIf_Uap near the end.
            bool PotentiallyClearExtendedPackageInfo = false;
            // Becomes true as soon as any new launcher application with a uap3 VisualElements
            // block is built in the shortcut routes. It is passed to AddNamespaceIf_Uap3 near the
            // end.
            bool PotentiallyClearExtendedManifestInfo = false;
            // Becomes true only when the InstalledLocationVirtualization package extension is
            // actually added after the main loop. It is passed to AddNamespaceIf_Uap10.
            bool ClearExplorerAfterwards = false;
            // Every PsfNames built below receives this folder, together with the debug flag and
            // the current psfIndex, when its launcher and fixup names and source paths are formed.
            string folderForPsf = ExecutingAssemblyFolder;
            // Only this text differs between the debug and release cases. It is stored on the fix
            // entry created just below, so the report states which build of the components was
            // injected.
            string DebugOrReleaseDescription = "The release build of Psf components will be used when adding the Psf to the package.";
            if (_UseDebug)
            {
                DebugOrReleaseDescription = "The debug build of Psf components will be used when adding the Psf to the package.";
            }

            // El_p is the report element under which nearly every FileInjection, AppXManifest,
            // Config.Json, Psf.Json and Documentation detail of this method is recorded. It can be
            // null; the only direct use of it here is the AppendChild call, which checks it first.
            XmlElement? El_p = _Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("PackageSupportFramework (PSF)", DebugOrReleaseDescription);
            // psfIndex starts at 1 and never decreases. It is bumped when a launcher name is
            // already taken, after each non-service entry point, and for each extra launcher made
            // for further shortcuts. Example: if the first entry point uses index 1 and bumps it
            // to 2 at the end of its pass, the next entry point starts its search at 2.
            int psfIndex = 1;
            // totalSteps is the progress denominator and steps the numerator. Both are used with
            // integer division, so each report is a whole percentage rounded down.
            int totalSteps = 0;
            int steps = 0;
            if (InjectPsfFtaCom.IsChecked == true)
            {
                totalSteps++;
            }
            // One step per analyzed entry point, counted before the loop. Example: with FTA/COM
            // unchecked and 3 entry points, totalSteps is 3 and the loop reports 33, 66 and 100 as
            // each entry point finishes.
            totalSteps += (_Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList.Count);

            // The FTA/COM block runs before the entry point loop because it moves FTA entry points
            // out of every existing entry point. The FTA rewrite in the existing-application route
            // walks those same lists, so after this block it finds them empty for the original
            // entry points.
            if (InjectPsfFtaCom.IsChecked == true)
            {
                // This PsfNames uses the current psfIndex without bumping it and passes false as
                // its last argument. It is handed to AddPsfFtaComAsApplication, and its
                // MonitorName32 is used for the PsfJson entry.
                PsfNames thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, false);
                // manApp_FtaCom is a field. While it is non-null, each later
                // AddApplicationToManifestApplicationList call receives true, and the FTA rewrite
                // passes its Executable instead of the per-application launcher name. A null
                // return skips everything below except the progress step.
                manApp_FtaCom = AddPsfFtaComAsApplication(thisPsf);
                if (manApp_FtaCom != null)
                {
                    // El_d collects the FtaCom details as a child element. It stays null when the
                    // analysis has no output report or that report has no fixes element.
                    XmlElement? El_d = null;
                    if (_Current_RepackageMsix.analysis.OutputReport != null && _Current_RepackageMsix.analysis.OutputReport.El_Fixes != null)
                    {
                        // The element is created by El_Fixes.OwnerDocument, so it belongs to that
                        // XmlDocument. XmlNode.AppendChild rejects a node made by a different
                        // document, which matters when it is appended to El_p further down.
                        El_d = _Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("PsfFtaComFix");
                    }
                    // These two details only describe what AddPsfFtaComAsApplication did. The
                    // ingredient and the manifest entry were already added by that call.
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_d, "FileInjection", "Added copy of PsfFtaCom64 to the ingredients.");
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_d, "AppXManifest", "Added " + manApp_FtaCom.Executable + " application to the end of the AppXManifest.");
                    // Existing FTA and COM registrations can only be moved once the FtaCom
                    // application exists, because they are moved onto it.
                    PsfFtaCom_MoveExistingFTAsAndCom(manApp_FtaCom);
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_d, "AppXManifest", "Moved existing FTAs and COMs to the new PsfFtaCom application added to the AppXManifest.");
                    // EnsureConfigJsonCreated returns a message. Only a non-null, non-empty one is
                    // written to the report; this same guard wraps every call of it in the method.
                    string str = EnsureConfigJsonCreated();
                    if (str != null && str.Length > 0)
                    {
                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_d, "PsfJson", str);
                    }
                    // Unlike the shortcut routes, the first argument here is null. The id is then
                    // set to the manifest Id, so the PsfJson application and the AppXManifest
                    // application carry the same identifier.
                    PsfJson.JConfig_Application jConfigApp = CreateJConfigApp(null, manApp_FtaCom.Executable, manApp_FtaCom.Id, thisPsf.MonitorName32);
                    jConfigApp.id = manApp_FtaCom.Id;
                    // Both runtime flags copy the checkboxes as they are now. The same two
                    // checkboxes are applied to every PsfJson application this method creates.
                    jConfigApp.preventMultipleInstances = (RT_PreventMultipleInstances.IsChecked == true);
                    jConfigApp.terminateChildren = (RT_TerminateChildren.IsChecked == true);
                    // hasShellVerbs is set only on the FtaCom entry. The shortcut and
                    // existing-application entries leave it as CreateJConfigApp made it.
                    jConfigApp.hasShellVerbs = true;
                    _Current_RepackageMsix.psfJson.AddApplication(jConfigApp);
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_d, "PsfJson", "Added PsfFtaCom application to the PsfJson.");
                    // The boilerplate exclusions and default process are added only while PsfJson
                    // has no process entries. This check is repeated after each new application
                    // below, so it runs on the first pass that finds the count at zero.
                    if (_Current_RepackageMsix.psfJson.GetProcCount == 0)
                    {
                        AddPsfJsonBoilerplateProcessExclusions();
                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", "Added PsfJson exclusions and default process.");
                    }

                    // A new entry point keyed on the FtaCom executable gathers the FTA entry
                    // points of all existing entry points. Each source list is cleared right after
                    // it is copied, so every FTA entry point ends up in exactly one list: this new
                    // one.
                    AnalyzedPotentialEntryPoints analyzedPotentialEntryPoints = new AnalyzedPotentialEntryPoints(manApp_FtaCom.Executable);
                    foreach (AnalyzedPotentialEntryPoints AE in _Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList)
                    {
                        foreach (RepackageMsix.Interfaces.RegistryEntryPoint ep in AE.RelevantFtaEntryPointList)
                        {
                            analyzedPotentialEntryPoints.RelevantFtaEntryPointList.Add(ep);
                        }
                        // Clearing happens after the inner foreach over the same list has
                        // finished, so the list is not changed while it is being enumerated.
                        AE.RelevantFtaEntryPointList.Clear();
                    }
                    // The new entry point holds both the PsfJson application and the manifest
                    // application for FtaCom, so the report and later analysis can pair them.
                    analyzedPotentialEntryPoints.RelevantJsonApplicationList.Add(jConfigApp);
                    analyzedPotentialEntryPoints.RelevantManifestApplicationList.Add(manApp_FtaCom);
                    // It is appended before the main loop starts, so the main loop visits it as
                    // well. Its manifest application list is not empty, so it takes the
                    // existing-application route.
                    _Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList.Add(analyzedPotentialEntryPoints);
                    // The FtaCom sub-element is placed under the PSF fix element only when that
                    // element exists.
                    if (El_p != null)
                    {
                        El_p.AppendChild(El_d);
                    }
                }
                // The FtaCom step counts as one progress unit, whether or not an FtaCom
                // application was created. Example: with totalSteps 4, this first report is (1 *
                // 100) / 4 = 25.
                steps++;
                if (backgroundWorkerApplyPsf != null)
                {
                    backgroundWorkerApplyPsf.ReportProgress((steps * 100) / totalSteps);
                }
            }

            // processSpecificity receives the result of AddPsfJsonDefaultProcessFixups after each
            // new PsfJson application. Each result is stored on the entry point that caused that
            // call.
            PsfJson.JConfig_Process processSpecificity;
            // Each entry point takes one of three routes. Services are skipped. Entries with no
            // manifest application get a new launcher application for each usable legacy shortcut.
            // Entries with manifest applications have those applications retargeted to a launcher.
            // Every route ends with one progress step.
            foreach (AnalyzedPotentialEntryPoints AE in _Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList)
            {
                // A service entry point gets no launcher, manifest or PsfJson change, but it still
                // advances the progress counter at the end of the loop body.
                if (!AE.IsAService)
                {
                    // With no manifest application, the only material to build from is the entry
                    // point's legacy shortcuts. Start menu shortcuts are handled first and desktop
                    // shortcuts second, each usable one getting its own launcher, manifest
                    // application and PsfJson application.
                    if (AE.RelevantManifestApplicationList.Count == 0)
                    {
                        // Each start menu item is judged on its own. A skipped item does not stop
                        // the loop, and psfIndex is not bumped for it.
                        foreach (RepackageMsix.Interfaces.StartMenuItem startmenu in AE.RelevantLegacyShortcutList)
                        {
                            // Only .lnk, .url and .website style items are handled. Any other
                            // start menu item kind is passed over without a report entry.
                            if (startmenu.IsLnkTypeItem || startmenu.IsUrlTypeItem || startmenu.IsWebsiteTypeItem)
                            {
                                // Despite its name, packageTargetMissing means skip this shortcut.
                                // It becomes true when the target is an .exe outside the package,
                                // when PsfJson already covers the target, or when a missing target
                                // is neither a URL nor a link to one. A null effective target
                                // leaves it false, so such a shortcut is still processed.
                                bool packageTargetMissing = false;
                                // With no effective target, none of the missing-target checks run
                                // and the flag keeps its initial false.
                                if (startmenu.GetEffectiveTarget != null)
                                {
                                    // LnkFileTargetIsMissing separates a target that exists from
                                    // one that does not; the else branch handles the missing case.
                                    if (!startmenu.LnkFileTargetIsMissing)
                                    {
                                        // The target is converted to its package-relative VFS form
                                        // before the lookups, because ingredients are found by
                                        // their package name.
                                        string packageTarget = RepackageMsix.Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(startmenu.GetEffectiveTarget);
                                        // A target is called absent only after four tests: it is
                                        // not an ingredient, it is not a folder among the
                                        // ingredients, it is not a standard OS component
                                        // executable, and its lower-cased path ends in .exe.
                                        // Example: a converted target ending in Readme.txt that is
                                        // not in the ingredients fails the last test, is not
                                        // flagged, and still gets a launcher.
                                        if (_Current_RepackageMsix.ingredients.FindIngredientByPackageName(packageTarget) == null)
                                        {
                                            if (!_Current_RepackageMsix.ingredients.FindIfFolderIsInIngredients(packageTarget))
                                            {
                                                if (!IsStandardOsComponentExe(packageTarget))
                                                {
                                                    if (packageTarget.ToLower().EndsWith(".exe"))
                                                    {
                                                        packageTargetMissing = true;
                                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Documentation", "The shortcut " + startmenu.GetMenuItemName + " points to a target file not in package: " + packageTarget);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //ok so maybe it isnt missing. Check if its covered under the same psf via the psfjson!
                                            if (StartMenuItemIsAlreadyCoveredByPsf(startmenu, packageTarget, _Current_RepackageMsix.psfJson))
                                            {
                                                // The target is an ingredient, but
                                                // StartMenuItemIsAlreadyCoveredByPsf finds that
                                                // PsfJson already launches it. The shortcut is then
                                                // skipped so that no second launcher is made for the
                                                // same target and arguments, and the documentation
                                                // detail says why.
                                                packageTargetMissing = true;
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Documentation", "The shortcut " + startmenu.GetMenuItemName + " points to a target file/arguments already covered via PSF");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a lnk whose target file is missing, a link to a URL,
                                        // to a .url file or to a .website file is still allowed
                                        // through. Any other missing lnk target is skipped, and so
                                        // is any non-lnk item whose target is missing.
                                        if (startmenu.IsLnkTypeItem)
                                        {
                                            if (startmenu.Lnkfile.IsLinkToUrl || startmenu.Lnkfile.TargetOfLnkWasUrlFile || startmenu.Lnkfile.TargetOfLnkWasWebsiteFile)
                                            {
                                                //this is ok.. its not missing, its a link to a url instead
                                            }
                                            else
                                            {
                                                // A missing lnk target that is not a URL of any kind
                                                // is skipped without a report entry.
                                                packageTargetMissing = true;
                                            }
                                        }
                                        else
                                        {
                                            // A .url or .website item whose target is flagged
                                            // missing is skipped without a report entry.
                                            packageTargetMissing = true;
                                        }

                                    }
                                }
                                // From here on a launcher is built for this shortcut: free
                                // launcher name, wrapper scripts, runtime and fixup DLLs, manifest
                                // application, PsfJson application, and process fixups, in that
                                // order.
                                if (!packageTargetMissing)
                                {
                                    // The last PsfNames argument is the inverse of IsLnkTypeItem,
                                    // so .url and .website items get true and .lnk items get
                                    // false.
                                    PsfNames thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, !startmenu.IsLnkTypeItem);
                                    // weUsedRuntime and weUsedTrace record which of the injected
                                    // fixups call for ApplyMsvcpVcr and ApplyTraceFriends. Each of
                                    // those two helpers then runs once for this shortcut.
                                    bool weUsedRuntime = false;
                                    bool weUsedTrace = false;
                                    Ingredient ingredient = null;
                                    bool found = false;
                                    // This loop searches for a free launcher name. While the name
                                    // for the current psfIndex is already an ingredient, psfIndex
                                    // is bumped and the names are rebuilt. Example: if the names
                                    // for indexes 1 and 2 are taken, two retries bump psfIndex to
                                    // 3 and the launcher is created under the index-3 name.
                                    while (!found)
                                    {
                                        ingredient = _Current_RepackageMsix.ingredients.FindIngredientByPackageName(thisPsf.LauncherName);
                                        if (ingredient == null)
                                        {
                                            found = true;
                                            // The launcher binary is copied into the package temp
                                            // folder under its package name. FileInfo.CopyTo
                                            // without an overwrite argument throws if that file
                                            // already exists. If the source file is missing, only
                                            // an error detail is written.
                                            System.IO.FileInfo fi = new System.IO.FileInfo(thisPsf.SourceLauncher);
                                            if (fi.Exists)
                                            {
                                                // The copy target is the temp folder joined with the
                                                // launcher's package name by a backslash, which is
                                                // the same path the ingredient records just below.
                                                fi.CopyTo(_Current_RepackageMsix.GetTempFolder() + "\\" + thisPsf.LauncherName);
                                            }
                                            else
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "ERROR: COULD NOT FIND " + thisPsf.SourceLauncher + " in our ZalsaTia package.");
                                            }
                                            // The ingredient is registered even when the source
                                            // file was not found. Its name is therefore taken, and
                                            // the next name search moves past it.
                                            ingredient = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + thisPsf.LauncherName, thisPsf.LauncherName);
                                            _Current_RepackageMsix.ingredients.AddToList(ingredient);
                                            // This detail is written whether or not the copy
                                            // succeeded, so a report can hold both the error and
                                            // this line for one launcher.
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Added copy of PsfLauncher to the ingredients.");
                                        }
                                        else
                                        {
                                            psfIndex++;
                                            thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, !startmenu.IsLnkTypeItem);
                                        }
                                    }
                                    if (startmenu.IsLnkTypeItem)
                                    {
                                        if (startmenu.LnkFileTargetIsFolder)
                                        {
                                            // InjectThis takes the package name and the source
                                            // path. A non-empty result becomes a FileInjection
                                            // detail; a null or empty result adds nothing.
                                            string result = InjectThis(thisPsf.StartMenuShellLaunchWrapperScriptName, thisPsf.SourceStartMenuShellLaunchWrapperScript);
                                            if (result != null && result.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                            }
                                        }
                                        else if (startmenu.Lnkfile.TargetPath.ToLower().EndsWith(".cmd") || startmenu.Lnkfile.TargetPath.ToLower().EndsWith(".bat"))
                                        {
                                            // The .cmd and .bat test compares the lower-cased lnk
                                            // TargetPath, so CMD and Bat endings match too.
                                            string result = InjectThis(thisPsf.StartMenuCmdScriptWrapperName, thisPsf.SourceStartMenuCmdScriptWrapper);
                                            if (result != null && result.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                            }
                                        }
                                        else
                                        {
                                            string result = InjectThis(thisPsf.StartMenuShellLaunchWrapperScriptName, thisPsf.SourceStartMenuShellLaunchWrapperScript);
                                            if (result != null && result.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                            }
                                        }
                                    }
                                    else if (startmenu.GetEffectiveTarget.ToLower().StartsWith("http://") || startmenu.GetEffectiveTarget.ToLower().StartsWith("https://"))
                                    {
                                        // Only http and https prefixes, in any case, select the
                                        // shell wrapper for a non-lnk item.
                                        string result = InjectThis(thisPsf.StartMenuShellLaunchWrapperScriptName, thisPsf.SourceStartMenuShellLaunchWrapperScript);
                                        if (result != null && result.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                        }
                                    }
                                    // The 32-bit and 64-bit runtime DLLs are injected for every
                                    // launcher in this route, whichever fixups are checked.
                                    string injectedRuntime32 = InjectThis(thisPsf.RuntimeName32, thisPsf.SourceRuntime32);
                                    if (injectedRuntime32 != null && injectedRuntime32.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntime32);
                                    }
                                    // The 64-bit runtime follows the same report rule as the
                                    // 32-bit one: only a non-empty InjectThis result is recorded.
                                    string injectedRuntime64 = InjectThis(thisPsf.RuntimeName64, thisPsf.SourceRuntime64);
                                    if (injectedRuntime64 != null && injectedRuntime64.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntime64);
                                    }
                                    // In debug mode, the runtime symbol files follow the runtime
                                    // DLLs.
                                    if (_UseDebug)
                                    {
                                        // Each symbol file name is derived by replacing "dll" with
                                        // "pdb" in both the package name and the source path.
                                        // Example: a runtime named X32.dll yields X32.pdb as its
                                        // package name, and the source path changes the same way.
                                        string injectedRuntimePdb32 = InjectThis(thisPsf.RuntimeName32.Replace("dll", "pdb"), thisPsf.SourceRuntime32.Replace("dll", "pdb"));
                                        if (injectedRuntimePdb32 != null && injectedRuntimePdb32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntimePdb32);
                                        }
                                        string injectedRuntimePdb64 = InjectThis(thisPsf.RuntimeName64.Replace("dll", "pdb"), thisPsf.SourceRuntime64.Replace("dll", "pdb"));
                                        if (injectedRuntimePdb64 != null && injectedRuntimePdb64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntimePdb64);
                                        }
                                    }
                                    // Both RunDll helpers are always injected in the shortcut
                                    // routes. The existing-application route adds them only when
                                    // mixed bitness was detected.
                                    string injectedRunDll32 = InjectThis(thisPsf.RunDllName32, thisPsf.SourceRunDll32);
                                    if (injectedRunDll32 != null && injectedRunDll32.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRunDll32);
                                    }
                                    string injectedRunDll64 = InjectThis(thisPsf.RunDllName64, thisPsf.SourceRunDll64);
                                    if (injectedRunDll64 != null && injectedRunDll64.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRunDll64);
                                    }
                                    // Trace injection sets weUsedTrace, which later makes
                                    // ApplyTraceFriends run once for this shortcut. Trace alone
                                    // does not set weUsedRuntime.
                                    if (InjectTrace.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.TraceName32, thisPsf.SourceTrace32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.TraceName64, thisPsf.SourceTrace64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        // This flag is set whether or not InjectThis returned
                                        // anything, so ApplyTraceFriends runs whenever the trace
                                        // box is checked.
                                        weUsedTrace = true;
                                    }
                                    // The monitor is only injected when trace is checked as well.
                                    // It counts as a runtime user, and it makes sure the package
                                    // has the allowElevation restricted capability.
                                    if (InjectTrace.IsChecked == true && InjectMonitor.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.MonitorName32, thisPsf.SourceMonitor32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.MonitorName64, thisPsf.SourceMonitor64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime = true;
                                        // Capabilities is created when the manifest has none, so
                                        // that the restricted capability list below exists.
                                        if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                                        {
                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new Capabilities(null);
                                        }
                                        // allowElevation is added only when
                                        // FindCapability_AllowElevation finds none, so repeated
                                        // shortcuts and entry points do not add a second one.
                                        if (!_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation())
                                        {
                                            RepackageMsix.IPackage.Rescap.Capability rescap_c = new RepackageMsix.IPackage.Rescap.Capability(null);
                                            rescap_c.Name = "allowElevation";
                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Add(rescap_c);
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added allowElevation capability to the AppXManifest.");
                                        }
                                    }
                                    // File redirection, MFR, RegLegacy and the monitor set
                                    // weUsedRuntime; DynamicLibrary, EnvVar, WaitForDebugger and
                                    // Scripts do not. Checking only the latter group therefore
                                    // never triggers ApplyMsvcpVcr.
                                    if (InjectFileRedirection.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.FrfName32, thisPsf.SourceFrf32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.FrfName64, thisPsf.SourceFrf64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        // The runtime flag is raised once the DLL pair has been
                                        // attempted, regardless of the InjectThis results.
                                        weUsedRuntime = true;
                                        // In debug mode the file redirection symbol files are
                                        // added with the same dll-to-pdb name rule as the runtime.
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.FrfName32.Replace("dll", "pdb"), thisPsf.SourceFrf32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.FrfName64.Replace("dll", "pdb"), thisPsf.SourceFrf64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // MFR is injected as a DLL pair and, in debug mode, its symbol
                                    // files. Checking MFR also drives the
                                    // InstalledLocationVirtualization step after the loop.
                                    if (InjectMFR.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.MfrName32, thisPsf.SourceMfr32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.MfrName64, thisPsf.SourceMfr64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        // MFR counts as a runtime user, so ApplyMsvcpVcr runs for
                                        // this shortcut.
                                        weUsedRuntime = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.MfrName32.Replace("dll", "pdb"), thisPsf.SourceMfr32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.MfrName64.Replace("dll", "pdb"), thisPsf.SourceMfr64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // The dynamic library fixup is injected as a DLL pair with
                                    // symbol files in debug mode, but it leaves weUsedRuntime
                                    // untouched.
                                    if (InjectDynamicLibrary.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.DynDllName32, thisPsf.SourceDynDll32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.DynDllName64, thisPsf.SourceDynDll64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        // Symbol names for the dynamic library fixup come from the
                                        // same dll-to-pdb replacement.
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.DynDllName32.Replace("dll", "pdb"), thisPsf.SourceDynDll32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.DynDllName64.Replace("dll", "pdb"), thisPsf.SourceDynDll64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // RegLegacy is injected as a DLL pair and counts as a runtime
                                    // user.
                                    if (InjectRegLegacy.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.RegLegacyName32, thisPsf.SourceRegLegacy32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.RegLegacyName64, thisPsf.SourceRegLegacy64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        // Raising the runtime flag here is what makes
                                        // ApplyMsvcpVcr run for a RegLegacy-only selection.
                                        weUsedRuntime = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.RegLegacyName32.Replace("dll", "pdb"), thisPsf.SourceRegLegacy32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.RegLegacyName64.Replace("dll", "pdb"), thisPsf.SourceRegLegacy64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // The environment variable fixup is injected as a DLL pair
                                    // with debug symbols, without raising the runtime flag.
                                    if (InjectEnvVar.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.EnvVarName32, thisPsf.SourceEnvVar32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.EnvVarName64, thisPsf.SourceEnvVar64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        // Debug symbols for the environment variable fixup follow
                                        // the same naming rule as the other DLLs.
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.EnvVarName32.Replace("dll", "pdb"), thisPsf.SourceEnvVar32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.EnvVarName64.Replace("dll", "pdb"), thisPsf.SourceEnvVar64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // Wait-for-debugger DLLs are injected in both bit widths but
                                    // without .pdb files, even in debug mode, and they raise no
                                    // flag.
                                    if (InjectWaitForDebugger.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.WaitName32, thisPsf.SourceWait32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.WaitName64, thisPsf.SourceWait64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                    }
                                    // The script option injects one wrapper file, with no 32 and
                                    // 64-bit pair and no symbol file.
                                    if (InjectScripts.IsChecked == true)
                                    {
                                        string injectedScriptWrapper = InjectThis(thisPsf.ScriptWrapperName, thisPsf.SourceScriptWrapper);
                                        if (injectedScriptWrapper != null && injectedScriptWrapper.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedScriptWrapper);
                                        }
                                    }
                                    // ApplyMsvcpVcr runs at most once per shortcut, after all
                                    // fixups, and receives this launcher's PsfNames and the report
                                    // element.
                                    if (weUsedRuntime)
                                    {
                                        ApplyMsvcpVcr(_UseDebug, thisPsf, El_p);
                                    }
                                    // ApplyTraceFriends runs at most once per shortcut and only
                                    // needs the report element.
                                    if (weUsedTrace)
                                    {
                                        ApplyTraceFriends(El_p);
                                    }
                                    // The Applications container is created when the manifest has
                                    // none, so that the new launcher application has a list to
                                    // join.
                                    if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                                    {
                                        // The container is built with the package temp folder, the
                                        // same folder passed to each new Application.
                                        _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, _Current_RepackageMsix.GetTempFolder());
                                    }
                                    // Each usable shortcut becomes a new manifest application
                                    // whose executable is the launcher.
                                    RepackageMsix.IPackage.Foundation.Application application = new RepackageMsix.IPackage.Foundation.Application(null, _Current_RepackageMsix.GetTempFolder());
                                    application.Executable = thisPsf.LauncherName;
                                    // The Id comes from ConvertNameToJsonID on the launcher name;
                                    // jApp.id is later set to this same Id, so the manifest and
                                    // PsfJson entries match.
                                    application.Id = PsfJson.PsfJson.ConvertNameToJsonID(thisPsf.LauncherName);
                                    // The entry point is a full trust application, since the
                                    // launcher is a desktop executable.
                                    application.EntryPoint = "Windows.FullTrustApplication";
                                    // Every such application carries a uap3 VisualElements block,
                                    // which is why the uap3 namespace flag is raised here.
                                    PotentiallyClearExtendedManifestInfo = true;
                                    // The uap3 container wraps a uap VisualElements block, and all
                                    // display fields below are set on that inner block.
                                    application.Uap3_VisualElementsChoice = new RepackageMsix.IPackage.Uap3.VisualElementsChoice(null);
                                    application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice = new RepackageMsix.IPackage.Uap.VisualElementsChoice(null);
                                    application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = startmenu.GetMenuItemName;
                                    // DisplayName starts as the shortcut name. When the
                                    // lower-cased name ends with .lnk, .url or .website, its last
                                    // four characters are cut. Example: Editor.lnk becomes Editor.
                                    if (startmenu.GetMenuItemName.ToLower().EndsWith(".lnk") || startmenu.GetMenuItemName.ToLower().EndsWith(".url") || startmenu.GetMenuItemName.ToLower().EndsWith(".website"))
                                    {
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Substring(0, application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Length - 4);
                                    }
                                    // The description prefers the lnk's own description and
                                    // otherwise repeats the display name. Non-lnk items always use
                                    // the display name.
                                    if (startmenu.IsLnkTypeItem)
                                    {

                                        if (startmenu.Lnkfile.Description != null && startmenu.Lnkfile.Description.Length > 0)
                                        {
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = startmenu.Lnkfile.Description;
                                        }
                                        else
                                        {
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName;
                                        }

                                        // The Start menu group is taken from
                                        // FindOriginalGroupFolder on the lnk's original location,
                                        // and only a non-empty result becomes the VisualGroup.
                                        if (startmenu.Lnkfile.OriginalFileLocation != null && startmenu.Lnkfile.OriginalFileLocation.Length > 0)
                                        {
                                            string groupfolder = FindOriginalGroupFolder(startmenu.Lnkfile.OriginalFileLocation);
                                            if (groupfolder != null && groupfolder.Length > 0)
                                            {
                                                application.Uap3_VisualElementsChoice.VisualGroup = groupfolder;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName;
                                    }
                                    // BackgroundColor starts as transparent and is overwritten
                                    // below whenever the first existing application provides
                                    // visuals.
                                    application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                                    // Logos and tile are copied from the first application in the
                                    // manifest list. Its uap3-wrapped visuals are preferred, with
                                    // a fallback to its legacy uap block; if the uap3 container
                                    // exists but is empty, nothing is copied. When the list is
                                    // empty, the package Properties logo fills the 44x44, 150x150
                                    // and 71x71 slots.
                                    if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count > 0)
                                    {
                                        // This is read before the new application is added, so
                                        // index 0 is an application that already exists, which may
                                        // be one added by an earlier pass of this method.
                                        RepackageMsix.IPackage.Foundation.Application? app1 = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0];
                                        if (app1.Uap3_VisualElementsChoice != null)
                                        {
                                            if (app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null)
                                            {
                                                // Rotation, both logos, the default tile and the
                                                // background color are copied as a group, overriding
                                                // the transparent default set above.
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.InitialRotationPreference = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.InitialRotationPreference;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor;
                                            }
                                        }
                                        else if (app1.Uap_VisualElementsChoice != null)
                                        {
                                            //legacy
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.InitialRotationPreference = app1.Uap_VisualElementsChoice.InitialRotationPreference;
                                            // The legacy fallback copies the same five fields from
                                            // the older uap block.
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo = app1.Uap_VisualElementsChoice.Square150x150Logo;
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo = app1.Uap_VisualElementsChoice.Square44x44Logo;
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile = app1.Uap_VisualElementsChoice.DefaultTile;
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = app1.Uap_VisualElementsChoice.BackgroundColor;
                                        }
                                    }
                                    else
                                    {
                                        // With no application to copy from, the package Properties
                                        // logo is the only image source, so it fills every logo
                                        // slot.
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                                        // Raising this flag makes AddNamespaceIf_Uap run with true
                                        // after the loop.
                                        PotentiallyClearExtendedPackageInfo = true;
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile = new RepackageMsix.IPackage.Uap.DefaultTile(null);
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                                    }

                                    // The boolean tells AddApplicationToManifestApplicationList
                                    // whether manApp_FtaCom is set. Where the new entry lands in
                                    // the list is decided inside that call.
                                    StaticClass.AddApplicationToManifestApplicationList(_Current_RepackageMsix.appxmanifest.IManifestPackage, application, (manApp_FtaCom != null), _Current_RepackageMsix.GetTempFolder());

                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added new application " + application.Executable + " to the AppXManifest for missing shortcut " + startmenu.GetMenuItemName + ".");
                                    // The entry point now lists this application. The route for
                                    // this entry point was chosen before the shortcut loop, so the
                                    // remaining shortcuts are still handled in this route.
                                    AE.RelevantManifestApplicationList.Add(application);
                                    // Carrying elevation over is attempted only for a lnk item
                                    // that has a description and whose converted target ends in
                                    // .exe.
                                    if (startmenu.IsLnkTypeItem && startmenu.Lnkfile.Description != null && startmenu.Lnkfile.Description.Length > 0)
                                    {
                                        string pt = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(startmenu.Lnkfile.TargetPath);
                                        if (pt.ToLower().EndsWith(".exe"))
                                        {
                                            // The first analyzed exe whose package name contains
                                            // the converted target decides the outcome. The loop
                                            // breaks after it, whether or not that exe needed
                                            // elevation.
                                            foreach (RepackageMsix.Analysis.AnalyzedExe ae in _Current_RepackageMsix.analysis.AnalyzedExeList)
                                            {
                                                if (ae.ingredient.PackageName.Contains(pt))
                                                {
                                                    // Elevation is carried over only for an exe whose
                                                    // embedded manifest asks for requireAdministrator or
                                                    // highestAvailable. An exe with no PE information is
                                                    // skipped.
                                                    if (ae.peinfo != null && ae.peinfo.AnalyzedExeManifest.ManifestType == PeInfo.ManifestTypes.Internal
                                                        && (ae.peinfo.AnalyzedExeManifest.ManifestHasElevation == PeInfo.ManifestRunLevels.RequireAdministrator || ae.peinfo.AnalyzedExeManifest.ManifestHasElevation == PeInfo.ManifestRunLevels.HighestAvailable))
                                                    {
                                                        //we need to create external manifest file with same content and relaunch with that manifest
                                                        string external_fn = ingredient.SourceName + ".manifest";
                                                        // The launcher copy's last write time is set to now
                                                        // before the manifest file is written next to it.
                                                        System.IO.File.SetLastWriteTime(ingredient.SourceName, DateTime.Now);
                                                        // The manifest ingredient is registered only when
                                                        // CreateExternalManifestFile returns true.
                                                        // allowElevation is added either way.
                                                        if (ae.peinfo.AnalyzedExeManifest.CreateExternalManifestFile(external_fn))
                                                        {
                                                            // The external manifest is packaged under the
                                                            // launcher's package name plus .manifest, next to
                                                            // the launcher.
                                                            Ingredient ins_manexternal = new Ingredient(external_fn, thisPsf.LauncherName + ".manifest");
                                                            _Current_RepackageMsix.ingredients.AddToList(ins_manexternal);
                                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Added external manifest file " + ins_manexternal.PackageName + " to the ingredients for launcher elevation.");
                                                        }
                                                        // The capability steps repeat the monitor branch:
                                                        // Capabilities is created if absent, and
                                                        // allowElevation is added only when it is not
                                                        // already present.
                                                        if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                                                        {
                                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new Capabilities(null);
                                                        }
                                                        if (!_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation())
                                                        {
                                                            RepackageMsix.IPackage.Rescap.Capability rescap = new RepackageMsix.IPackage.Rescap.Capability(null);
                                                            rescap.Name = "allowElevation";
                                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Add(rescap);
                                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added allowElevation capability to the AppXManifest.");
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Config json creation is requested again for each shortcut;
                                    // only a non-empty message is reported.
                                    string str = EnsureConfigJsonCreated();
                                    if (str != null && str.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", str);
                                    }
                                    // myExe is the launcher name and is passed as both of the
                                    // first two CreateJConfigApp arguments. Executable, working
                                    // directory and arguments are then set from the shortcut.
                                    string myExe = application.Executable;
                                    // The monitor name from this launcher's PsfNames goes into the
                                    // PsfJson entry as well.
                                    JConfig_Application jApp = CreateJConfigApp(myExe, myExe, application.Id, thisPsf!.MonitorName32);
                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", "Added new application " + thisPsf.LauncherName + " to PsfJson for " + startmenu.GetMenuItemName + ".");
                                    // For lnk items, a working directory that is present is first
                                    // put into its env-variable relative form, and then the
                                    // directory is always converted from native to VFS form.
                                    if (startmenu.IsLnkTypeItem)
                                    {
                                        if (startmenu.Lnkfile.WorkingDirectory != null && startmenu.Lnkfile.WorkingDirectory.Length > 0)
                                        {
                                            jApp.workingdirectory = StaticClass.ReplacePathEnvVariableWithRelativePath(startmenu.Lnkfile.WorkingDirectory);
                                        }
                                        // This conversion runs even when the lnk has no working
                                        // directory, on whatever value CreateJConfigApp left
                                        // there.
                                        jApp.workingdirectory = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(jApp.workingdirectory);
                                    }
                                    // A lnk to a folder is launched through explorer at a fixed
                                    // path, with the folder passed as a quoted argument below.
                                    if (startmenu.LnkFileTargetIsFolder)
                                    {
                                        // The working directory is converted back to native form
                                        // here, because explorer runs from its native location.
                                        jApp.executable = "C:\\Windows\\explorer.exe";
                                        if (jApp.workingdirectory.Length > 0)
                                        {
                                            jApp.workingdirectory = StaticClass.ReplacePackageRelativeVFSPathWithNativePath(jApp.workingdirectory);
                                        }
                                    }
                                    else
                                    {
                                        // UseNativeLaunch keeps the shortcut's native target path
                                        // and converts the working directory to native form.
                                        // Without it, the target becomes a package-relative VFS
                                        // path and the working directory stays as converted above.
                                        if (UseNativeLaunch.IsChecked == true)
                                        {
                                            jApp.executable = startmenu.GetEffectiveTarget;
                                            // workingdirectory must be a non-null string here,
                                            // since its Length is read directly.
                                            if (jApp.workingdirectory.Length > 0)
                                            {
                                                jApp.workingdirectory = StaticClass.ReplacePackageRelativeVFSPathWithNativePath(jApp.workingdirectory);
                                            }
                                        }
                                        else
                                        {
                                            // The default launch target is the VFS form of the
                                            // shortcut target, so it resolves inside the package.
                                            jApp.executable = RepackageMsix.Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(startmenu.GetEffectiveTarget);
                                        }
                                    }

                                    // Arguments by kind: a folder target passes the folder path,
                                    // quoted when FixupJConfigArguments did not return it already
                                    // quoted. Example: if that call returns C:\Data\Reports, the
                                    // arguments become "C:\Data\Reports" with quotes around them.
                                    if (startmenu.LnkFileTargetIsFolder)
                                    {
                                        jApp.arguments = FixupJConfigArguments(startmenu.GetEffectiveTarget);
                                        // Only a missing opening quote is tested, so a value that
                                        // already starts with a quote is left as it is.
                                        if (!jApp.arguments.StartsWith("\""))
                                        {
                                            jApp.arguments = "\"" + jApp.arguments + "\"";
                                        }
                                    }
                                    else if (startmenu.IsLnkTypeItem)
                                    {
                                        // A lnk to a non-exe with arguments gets those arguments
                                        // quoted when they are not already; an exe target, or a
                                        // lnk with no arguments, passes through
                                        // FixupJConfigArguments without added quotes.
                                        if (!startmenu.Lnkfile.TargetPath.ToLower().EndsWith(".exe") && startmenu.Lnkfile.TargetArguments != null && startmenu.Lnkfile.TargetArguments.Length > 0)
                                        {
                                            if (!startmenu.Lnkfile.TargetArguments.StartsWith("\""))
                                            {
                                                jApp.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                                jApp.arguments = "\"" + jApp.arguments + "\"";
                                            }
                                            else
                                            {
                                                jApp.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                            }
                                        }
                                        else
                                        {
                                            // This branch also handles a null or empty
                                            // TargetArguments, which is passed to
                                            // FixupJConfigArguments as is.
                                            jApp.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                        }
                                    }
                                    else if (startmenu.IsUrlTypeItem)
                                    {
                                        // A .url item takes its arguments from the url file rather
                                        // than from a lnk.
                                        jApp.arguments = FixupJConfigArguments(startmenu.Urlfile.TargetArguments);
                                    }
                                    else if (startmenu.IsWebsiteTypeItem)
                                    {
                                        // A .website item has no arguments of its own, so
                                        // FixupJConfigArguments receives null.
                                        jApp.arguments = FixupJConfigArguments(null);
                                    }
                                    
                                    // The id copies the manifest Id, so PsfJson and AppXManifest
                                    // name the launcher the same way.
                                    jApp.id = application.Id;
                                    // The wait-for-debugger flag here is the launcher's own
                                    // setting, separate from the injected wait DLLs above.
                                    jApp.waitForDebugger = (LauncherWaitForDebug.IsChecked == true);
                                    jApp.preventMultipleInstances = (RT_PreventMultipleInstances.IsChecked == true);
                                    jApp.terminateChildren = (RT_TerminateChildren.IsChecked == true);

                                    // The application goes into the shared psfJson first; the
                                    // entry point keeps its own list of the PsfJson applications
                                    // made for it as well.
                                    _Current_RepackageMsix.psfJson.AddApplication(jApp);
                                    AE.RelevantJsonApplicationList.Add(jApp);
                                    // The boilerplate is added when this is the first PsfJson
                                    // application to find no process entries.
                                    if (_Current_RepackageMsix.psfJson.GetProcCount == 0)
                                    {
                                        AddPsfJsonBoilerplateProcessExclusions();
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", "Added PsfJson exclusions and default process.");
                                    }
                                    // Default process fixups are added after every new launcher.
                                    // The returned process is stored on the entry point and
                                    // replaces any one stored for an earlier shortcut of the same
                                    // entry point.
                                    processSpecificity = AddPsfJsonDefaultProcessFixups(El_p);
                                    AE.RelevantJsonProcess = processSpecificity;

                                    // Since a folder shortcut's launcher starts explorer, an
                                    // exclusion process is inserted whose executable pattern
                                    // matches Explorer.exe or explorer.exe.
                                    if (startmenu.LnkFileTargetIsFolder)
                                    {
                                        PsfJson.JConfig_Process? exclude = new PsfJson.JConfig_Process() { executable = "[Ee]xplorer\\.exe" };
                                        // The exclusion is inserted for each folder shortcut, so
                                        // several folder shortcuts insert several such entries.
                                        _Current_RepackageMsix.psfJson.InsertExclusionProcess(exclude);
                                    }

                                    // UsesPsf marks the entry point as launched through PSF once
                                    // any of its shortcuts has a launcher.
                                    AE.UsesPsf = true;
                                }
                            }
                        }
                        // Do Desktop shortcuts as well!
                        foreach (RepackageMsix.Interfaces.DesktopMenuItem desktopmenu in AE.RelevantLegacyDesktopShortcutList)
                        {
                            // Desktop shortcuts go through the same steps as start menu shortcuts,
                            // but only .lnk and .url kinds are accepted; a .website desktop item
                            // is ignored.
                            if (desktopmenu.IsLnkTypeItem || desktopmenu.IsUrlTypeItem)
                            {
                                // The skip flag follows the same rules as for start menu items:
                                // absent .exe target, target already covered, or missing non-URL
                                // target.
                                bool packageTargetMissing = false;
                                if (desktopmenu.GetEffectiveTarget != null)
                                {
                                    if (!desktopmenu.LnkFileTargetIsMissing)
                                    {
                                        string packageTarget = RepackageMsix.Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(desktopmenu.GetEffectiveTarget);
                                        // Lookups use the VFS form of the desktop target, like the
                                        // start menu pass.
                                        if (_Current_RepackageMsix.ingredients.FindIngredientByPackageName(packageTarget) == null)
                                        {
                                            if (!_Current_RepackageMsix.ingredients.FindIfFolderIsInIngredients(packageTarget))
                                            {
                                                if (!IsStandardOsComponentExe(packageTarget))
                                                {
                                                    if (packageTarget.ToLower().EndsWith(".exe"))
                                                    {
                                                        packageTargetMissing = true;
                                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Documentation", "The shortcut " + desktopmenu.GetMenuItemName + " points to a target file not in package: " + packageTarget);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //ok so maybe it isnt missing. Check if its covered under the same psf via the psfjson!
                                            if (StartMenuItemIsAlreadyCoveredByPsf(desktopmenu, packageTarget, _Current_RepackageMsix.psfJson))
                                            {
                                                // The coverage test reuses
                                                // StartMenuItemIsAlreadyCoveredByPsf with a desktop
                                                // item; only the report wording differs from the
                                                // start menu pass.
                                                packageTargetMissing = true;
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Documentation", "The desktop shortcut " + desktopmenu.GetMenuItemName + " points to a target file/arguments already covered via PSF");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A missing lnk target that links to a URL is accepted;
                                        // other missing targets are skipped.
                                        if (desktopmenu.IsLnkTypeItem)
                                        {
                                            if (desktopmenu.Lnkfile.IsLinkToUrl || desktopmenu.Lnkfile.TargetOfLnkWasUrlFile || desktopmenu.Lnkfile.TargetOfLnkWasWebsiteFile)
                                            {
                                                //this is ok.. its not missing, its a link to a url instead
                                            }
                                            else
                                            {
                                                packageTargetMissing = true;
                                            }
                                        }
                                        else
                                        {
                                            packageTargetMissing = true;
                                        }

                                    }
                                }
                                if (!packageTargetMissing)
                                {
                                    // Launcher naming shares psfIndex with the start menu pass, so
                                    // a desktop shortcut starts its search at the index reached by
                                    // this entry point's start menu shortcuts.
                                    PsfNames thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, !desktopmenu.IsLnkTypeItem);
                                    bool weUsedRuntime = false;
                                    bool weUsedTrace = false;
                                    Ingredient ingredient = null;
                                    bool found = false;
                                    // Same free-name search as above: each taken name bumps
                                    // psfIndex and rebuilds PsfNames with the same last argument.
                                    while (!found)
                                    {
                                        ingredient = _Current_RepackageMsix.ingredients.FindIngredientByPackageName(thisPsf.LauncherName);
                                        if (ingredient == null)
                                        {
                                            found = true;
                                            System.IO.FileInfo fi = new System.IO.FileInfo(thisPsf.SourceLauncher);
                                            if (fi.Exists)
                                            {
                                                // The launcher copy goes into the temp folder under
                                                // its package name, and CopyTo throws if that file
                                                // already exists.
                                                fi.CopyTo(_Current_RepackageMsix.GetTempFolder() + "\\" + thisPsf.LauncherName);
                                            }
                                            else
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "ERROR: COULD NOT FIND " + thisPsf.SourceLauncher + " in our ZalsaTia package.");
                                            }
                                            // As in the start menu pass, the ingredient is
                                            // registered even if the launcher source was not
                                            // found.
                                            ingredient = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + thisPsf.LauncherName, thisPsf.LauncherName);
                                            _Current_RepackageMsix.ingredients.AddToList(ingredient);
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Added copy of PsfLauncher to the ingredients.");
                                        }
                                        else
                                        {
                                            psfIndex++;
                                            thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, !desktopmenu.IsLnkTypeItem);
                                        }
                                    }
                                    // Wrapper selection matches the start menu pass: shell wrapper
                                    // for folder and ordinary lnks, cmd wrapper for .cmd and .bat
                                    // targets, and shell wrapper for http or https targets of
                                    // non-lnk items.
                                    if (desktopmenu.IsLnkTypeItem)
                                    {
                                        if (desktopmenu.LnkFileTargetIsFolder)
                                        {
                                            string result = InjectThis(thisPsf.StartMenuShellLaunchWrapperScriptName, thisPsf.SourceStartMenuShellLaunchWrapperScript);
                                            if (result != null && result.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                            }
                                        }
                                        else if (desktopmenu.Lnkfile.TargetPath.ToLower().EndsWith(".cmd") || desktopmenu.Lnkfile.TargetPath.ToLower().EndsWith(".bat"))
                                        {
                                            string result = InjectThis(thisPsf.StartMenuCmdScriptWrapperName, thisPsf.SourceStartMenuCmdScriptWrapper);
                                            if (result != null && result.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                            }
                                        }
                                        else
                                        {
                                            string result = InjectThis(thisPsf.StartMenuShellLaunchWrapperScriptName, thisPsf.SourceStartMenuShellLaunchWrapperScript);
                                            if (result != null && result.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                            }
                                        }
                                    }
                                    else if (desktopmenu.GetEffectiveTarget.ToLower().StartsWith("http://") || desktopmenu.GetEffectiveTarget.ToLower().StartsWith("https://"))
                                    {
                                        string result = InjectThis(thisPsf.StartMenuShellLaunchWrapperScriptName, thisPsf.SourceStartMenuShellLaunchWrapperScript);
                                        if (result != null && result.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", result);
                                        }
                                    }
                                    // The runtime pair and the RunDll pair are always injected for
                                    // a desktop shortcut launcher, as for start menu shortcuts.
                                    string injectedRuntime32 = InjectThis(thisPsf.RuntimeName32, thisPsf.SourceRuntime32);
                                    if (injectedRuntime32 != null && injectedRuntime32.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntime32);
                                    }
                                    string injectedRuntime64 = InjectThis(thisPsf.RuntimeName64, thisPsf.SourceRuntime64);
                                    if (injectedRuntime64 != null && injectedRuntime64.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntime64);
                                    }
                                    // Debug symbols for the runtime use the same dll-to-pdb name
                                    // replacement.
                                    if (_UseDebug)
                                    {
                                        string injectedRuntimePdb32 = InjectThis(thisPsf.RuntimeName32.Replace("dll", "pdb"), thisPsf.SourceRuntime32.Replace("dll", "pdb"));
                                        if (injectedRuntimePdb32 != null && injectedRuntimePdb32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntimePdb32);
                                        }
                                        string injectedRuntimePdb64 = InjectThis(thisPsf.RuntimeName64.Replace("dll", "pdb"), thisPsf.SourceRuntime64.Replace("dll", "pdb"));
                                        if (injectedRuntimePdb64 != null && injectedRuntimePdb64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntimePdb64);
                                        }
                                    }
                                    // RunDll helpers are injected unconditionally in this route.
                                    string injectedRunDll32 = InjectThis(thisPsf.RunDllName32, thisPsf.SourceRunDll32);
                                    if (injectedRunDll32 != null && injectedRunDll32.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRunDll32);
                                    }
                                    string injectedRunDll64 = InjectThis(thisPsf.RunDllName64, thisPsf.SourceRunDll64);
                                    if (injectedRunDll64 != null && injectedRunDll64.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRunDll64);
                                    }
                                    // Trace, monitor, file redirection, MFR, dynamic library,
                                    // RegLegacy, EnvVar, wait and script options follow the same
                                    // rules as in the start menu pass, including which of them
                                    // raise the runtime flag.
                                    if (InjectTrace.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.TraceName32, thisPsf.SourceTrace32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.TraceName64, thisPsf.SourceTrace64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedTrace = true;
                                    }
                                    // The monitor again needs trace as well, and adds
                                    // allowElevation only when it is not already present.
                                    if (InjectTrace.IsChecked == true && InjectMonitor.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.MonitorName32, thisPsf.SourceMonitor32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.MonitorName64, thisPsf.SourceMonitor64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime = true;
                                        if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                                        {
                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new Capabilities(null);
                                        }
                                        if (!_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation())
                                        {
                                            RepackageMsix.IPackage.Rescap.Capability rescap_c = new RepackageMsix.IPackage.Rescap.Capability(null);
                                            rescap_c.Name = "allowElevation";
                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Add(rescap_c);
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added allowElevation capability to the AppXManifest.");
                                        }
                                    }
                                    // File redirection raises the runtime flag for this desktop
                                    // launcher.
                                    if (InjectFileRedirection.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.FrfName32, thisPsf.SourceFrf32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.FrfName64, thisPsf.SourceFrf64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.FrfName32.Replace("dll", "pdb"), thisPsf.SourceFrf32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.FrfName64.Replace("dll", "pdb"), thisPsf.SourceFrf64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // MFR raises the runtime flag for this desktop launcher.
                                    if (InjectMFR.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.MfrName32, thisPsf.SourceMfr32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.MfrName64, thisPsf.SourceMfr64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.MfrName32.Replace("dll", "pdb"), thisPsf.SourceMfr32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.MfrName64.Replace("dll", "pdb"), thisPsf.SourceMfr64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // The dynamic library fixup does not raise the runtime flag
                                    // here either.
                                    if (InjectDynamicLibrary.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.DynDllName32, thisPsf.SourceDynDll32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.DynDllName64, thisPsf.SourceDynDll64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.DynDllName32.Replace("dll", "pdb"), thisPsf.SourceDynDll32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.DynDllName64.Replace("dll", "pdb"), thisPsf.SourceDynDll64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // RegLegacy raises the runtime flag for this desktop launcher.
                                    if (InjectRegLegacy.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.RegLegacyName32, thisPsf.SourceRegLegacy32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.RegLegacyName64, thisPsf.SourceRegLegacy64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.RegLegacyName32.Replace("dll", "pdb"), thisPsf.SourceRegLegacy32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.RegLegacyName64.Replace("dll", "pdb"), thisPsf.SourceRegLegacy64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // EnvVar is injected without raising a flag.
                                    if (InjectEnvVar.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.EnvVarName32, thisPsf.SourceEnvVar32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.EnvVarName64, thisPsf.SourceEnvVar64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.EnvVarName32.Replace("dll", "pdb"), thisPsf.SourceEnvVar32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.EnvVarName64.Replace("dll", "pdb"), thisPsf.SourceEnvVar64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // Wait DLLs are injected without symbol files.
                                    if (InjectWaitForDebugger.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.WaitName32, thisPsf.SourceWait32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.WaitName64, thisPsf.SourceWait64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                    }
                                    // One script wrapper file, with no bit-width pair.
                                    if (InjectScripts.IsChecked == true)
                                    {
                                        string injectedScriptWrapper = InjectThis(thisPsf.ScriptWrapperName, thisPsf.SourceScriptWrapper);
                                        if (injectedScriptWrapper != null && injectedScriptWrapper.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedScriptWrapper);
                                        }
                                    }
                                    // ApplyMsvcpVcr and ApplyTraceFriends run at most once per
                                    // desktop launcher, as in the start menu pass.
                                    if (weUsedRuntime)
                                    {
                                        ApplyMsvcpVcr(_UseDebug, thisPsf, El_p);
                                    }
                                    if (weUsedTrace)
                                    {
                                        ApplyTraceFriends(El_p);
                                    }
                                    // The Applications container is created if the manifest still
                                    // has none.
                                    if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                                    {
                                        _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, _Current_RepackageMsix.GetTempFolder());
                                    }
                                    // The desktop shortcut's manifest application is built exactly
                                    // like the start menu one: launcher executable, Id from
                                    // ConvertNameToJsonID, and full trust entry point.
                                    RepackageMsix.IPackage.Foundation.Application application = new RepackageMsix.IPackage.Foundation.Application(null, _Current_RepackageMsix.GetTempFolder());
                                    application.Executable = thisPsf.LauncherName;
                                    application.Id = PsfJson.PsfJson.ConvertNameToJsonID(thisPsf.LauncherName);
                                    application.EntryPoint = "Windows.FullTrustApplication";
                                    // The uap3 namespace flag is raised for desktop launchers too.
                                    PotentiallyClearExtendedManifestInfo = true;
                                    application.Uap3_VisualElementsChoice = new RepackageMsix.IPackage.Uap3.VisualElementsChoice(null);
                                    application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice = new RepackageMsix.IPackage.Uap.VisualElementsChoice(null);
                                    application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = desktopmenu.GetMenuItemName;
                                    // Trailing .lnk, .url or .website is handled by cutting four
                                    // characters. Example: Report.url becomes Report.
                                    if (desktopmenu.GetMenuItemName.ToLower().EndsWith(".lnk") || desktopmenu.GetMenuItemName.ToLower().EndsWith(".url") || desktopmenu.GetMenuItemName.ToLower().EndsWith(".website"))
                                    {
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Substring(0, application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Length - 4);
                                    }
                                    // For lnk items the description and group come from the lnk;
                                    // otherwise the display name doubles as the description.
                                    if (desktopmenu.IsLnkTypeItem)
                                    {

                                        if (desktopmenu.Lnkfile.Description != null && desktopmenu.Lnkfile.Description.Length > 0)
                                        {
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = desktopmenu.Lnkfile.Description;
                                        }
                                        else
                                        {
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName;
                                        }

                                        if (desktopmenu.Lnkfile.OriginalFileLocation != null && desktopmenu.Lnkfile.OriginalFileLocation.Length > 0)
                                        {
                                            string groupfolder = FindOriginalGroupFolder(desktopmenu.Lnkfile.OriginalFileLocation);
                                            if (groupfolder != null && groupfolder.Length > 0)
                                            {
                                                application.Uap3_VisualElementsChoice.VisualGroup = groupfolder;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName;
                                    }
                                    application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                                    // Visuals come from the first existing application when there
                                    // is one, otherwise from the package Properties logo, as in
                                    // the start menu pass.
                                    if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count > 0)
                                    {
                                        RepackageMsix.IPackage.Foundation.Application? app1 = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0];
                                        if (app1.Uap3_VisualElementsChoice != null)
                                        {
                                            if (app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null)
                                            {
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.InitialRotationPreference = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.InitialRotationPreference;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile;
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = app1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor;
                                            }
                                        }
                                        else if (app1.Uap_VisualElementsChoice != null)
                                        {
                                            //legacy
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.InitialRotationPreference = app1.Uap_VisualElementsChoice.InitialRotationPreference;
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo = app1.Uap_VisualElementsChoice.Square150x150Logo;
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo = app1.Uap_VisualElementsChoice.Square44x44Logo;
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile = app1.Uap_VisualElementsChoice.DefaultTile;
                                            application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = app1.Uap_VisualElementsChoice.BackgroundColor;
                                        }
                                    }
                                    else
                                    {
                                        // The no-application fallback uses the package logo for
                                        // every slot and raises the uap namespace flag.
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                                        PotentiallyClearExtendedPackageInfo = true;
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile = new RepackageMsix.IPackage.Uap.DefaultTile(null);
                                        application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                                    }

                                    // The boolean again reports whether an FtaCom application
                                    // exists.
                                    StaticClass.AddApplicationToManifestApplicationList(_Current_RepackageMsix.appxmanifest.IManifestPackage, application, (manApp_FtaCom != null), _Current_RepackageMsix.GetTempFolder());

                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added new application " + application.Executable + " to the AppXManifest for missing shortcut " + desktopmenu.GetMenuItemName + ".");
                                    // The entry point records the new desktop application
                                    // alongside any made for its start menu shortcuts.
                                    AE.RelevantManifestApplicationList.Add(application);
                                    // Elevation carry-over follows the same rules: lnk with a
                                    // description, .exe target, first matching analyzed exe only.
                                    if (desktopmenu.IsLnkTypeItem && desktopmenu.Lnkfile.Description != null && desktopmenu.Lnkfile.Description.Length > 0)
                                    {
                                        string pt = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(desktopmenu.Lnkfile.TargetPath);
                                        if (pt.ToLower().EndsWith(".exe"))
                                        {
                                            foreach (RepackageMsix.Analysis.AnalyzedExe ae in _Current_RepackageMsix.analysis.AnalyzedExeList)
                                            {
                                                // Matching uses Contains on the package name, so the
                                                // first analyzed exe whose name includes the
                                                // converted target wins.
                                                if (ae.ingredient.PackageName.Contains(pt))
                                                {
                                                    if (ae.peinfo != null && ae.peinfo.AnalyzedExeManifest.ManifestType == PeInfo.ManifestTypes.Internal
                                                        && (ae.peinfo.AnalyzedExeManifest.ManifestHasElevation == PeInfo.ManifestRunLevels.RequireAdministrator || ae.peinfo.AnalyzedExeManifest.ManifestHasElevation == PeInfo.ManifestRunLevels.HighestAvailable))
                                                    {
                                                        //we need to create external manifest file with same content and relaunch with that manifest
                                                        string external_fn = ingredient.SourceName + ".manifest";
                                                        // The launcher copy's write time is updated before
                                                        // its external manifest file is created.
                                                        System.IO.File.SetLastWriteTime(ingredient.SourceName, DateTime.Now);
                                                        if (ae.peinfo.AnalyzedExeManifest.CreateExternalManifestFile(external_fn))
                                                        {
                                                            Ingredient ins_manexternal = new Ingredient(external_fn, thisPsf.LauncherName + ".manifest");
                                                            _Current_RepackageMsix.ingredients.AddToList(ins_manexternal);
                                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Added external manifest file " + ins_manexternal.PackageName + " to the ingredients for launcher elevation.");
                                                        }
                                                        if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                                                        {
                                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new Capabilities(null);
                                                        }
                                                        if (!_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation())
                                                        {
                                                            RepackageMsix.IPackage.Rescap.Capability rescap = new RepackageMsix.IPackage.Rescap.Capability(null);
                                                            rescap.Name = "allowElevation";
                                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Add(rescap);
                                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added allowElevation capability to the AppXManifest.");
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Config json creation is requested again for this desktop
                                    // shortcut.
                                    string str = EnsureConfigJsonCreated();
                                    if (str != null && str.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", str);
                                    }
                                    string myExe = application.Executable;
                                    // The PsfJson application starts from the launcher name and
                                    // then takes its executable and arguments from the desktop
                                    // shortcut.
                                    JConfig_Application jApp = CreateJConfigApp(myExe, myExe, application.Id, thisPsf!.MonitorName32);
                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", "Added new application " + thisPsf.LauncherName + " to PsfJson for " + desktopmenu.GetMenuItemName + ".");
                                    // For desktop lnks the working directory only receives the
                                    // env-variable conversion; the extra native-to-VFS step the
                                    // start menu pass applies is not made here. Folder and
                                    // native-launch cases then convert it to native form.
                                    if (desktopmenu.IsLnkTypeItem && desktopmenu.Lnkfile.WorkingDirectory != null && desktopmenu.Lnkfile.WorkingDirectory.Length > 0)
                                    {
                                        jApp.workingdirectory = StaticClass.ReplacePathEnvVariableWithRelativePath(desktopmenu.Lnkfile.WorkingDirectory);
                                    }
                                    // A desktop lnk to a folder is launched through explorer with
                                    // the quoted folder as its argument.
                                    if (desktopmenu.LnkFileTargetIsFolder)
                                    {
                                        jApp.executable = "C:\\Windows\\explorer.exe";
                                        if (jApp.workingdirectory.Length > 0)
                                        {
                                            jApp.workingdirectory = StaticClass.ReplacePackageRelativeVFSPathWithNativePath(jApp.workingdirectory);
                                        }
                                    }
                                    else
                                    {
                                        // UseNativeLaunch chooses between the native target path
                                        // and its VFS form, as in the start menu pass.
                                        if (UseNativeLaunch.IsChecked == true)
                                        {
                                            jApp.executable = desktopmenu.GetEffectiveTarget;
                                            if (jApp.workingdirectory.Length > 0)
                                            {
                                                jApp.workingdirectory = StaticClass.ReplacePackageRelativeVFSPathWithNativePath(jApp.workingdirectory);
                                            }
                                        }
                                        else
                                        {
                                            jApp.executable = RepackageMsix.Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(desktopmenu.GetEffectiveTarget);
                                        }
                                    }

                                    // Argument quoting follows the start menu rules: folder paths
                                    // and non-exe lnk arguments get quotes when they lack an
                                    // opening quote.
                                    if (desktopmenu.LnkFileTargetIsFolder)
                                    {
                                        jApp.arguments = FixupJConfigArguments(desktopmenu.GetEffectiveTarget);
                                        if (!jApp.arguments.StartsWith("\""))
                                        {
                                            jApp.arguments = "\"" + jApp.arguments + "\"";
                                        }
                                    }
                                    else if (desktopmenu.IsLnkTypeItem)
                                    {
                                        // Arguments of a lnk to an .exe are passed through
                                        // FixupJConfigArguments without added quotes.
                                        if (!desktopmenu.Lnkfile.TargetPath.ToLower().EndsWith(".exe") && desktopmenu.Lnkfile.TargetArguments != null && desktopmenu.Lnkfile.TargetArguments.Length > 0)
                                        {
                                            if (!desktopmenu.Lnkfile.TargetArguments.StartsWith("\""))
                                            {
                                                jApp.arguments = FixupJConfigArguments(desktopmenu.Lnkfile.TargetArguments);
                                                jApp.arguments = "\"" + jApp.arguments + "\"";
                                            }
                                            else
                                            {
                                                jApp.arguments = FixupJConfigArguments(desktopmenu.Lnkfile.TargetArguments);
                                            }
                                        }
                                        else
                                        {
                                            jApp.arguments = FixupJConfigArguments(desktopmenu.Lnkfile.TargetArguments);
                                        }
                                    }
                                    else if (desktopmenu.IsUrlTypeItem)
                                    {
                                        jApp.arguments = FixupJConfigArguments(desktopmenu.Urlfile.TargetArguments);
                                    }
                                    else if (desktopmenu.IsWebsiteTypeItem)
                                    {
                                        jApp.arguments = FixupJConfigArguments(null);
                                    }
                                    
                                    // Id, debugger wait and runtime flags are set exactly as for
                                    // start menu launchers.
                                    jApp.id = application.Id;
                                    jApp.waitForDebugger = (LauncherWaitForDebug.IsChecked == true);
                                    jApp.preventMultipleInstances = (RT_PreventMultipleInstances.IsChecked == true);
                                    jApp.terminateChildren = (RT_TerminateChildren.IsChecked == true);

                                    // The desktop application joins psfJson and the entry point's
                                    // own PsfJson list.
                                    _Current_RepackageMsix.psfJson.AddApplication(jApp);
                                    AE.RelevantJsonApplicationList.Add(jApp);
                                    if (_Current_RepackageMsix.psfJson.GetProcCount == 0)
                                    {
                                        AddPsfJsonBoilerplateProcessExclusions();
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", "Added PsfJson exclusions and default process.");
                                    }
                                    // Default process fixups are added and stored on the entry
                                    // point, replacing any earlier result.
                                    processSpecificity = AddPsfJsonDefaultProcessFixups(El_p);
                                    AE.RelevantJsonProcess = processSpecificity;

                                    if (desktopmenu.LnkFileTargetIsFolder)
                                    {
                                        // A desktop folder shortcut also inserts the explorer
                                        // exclusion process.
                                        PsfJson.JConfig_Process? exclude = new PsfJson.JConfig_Process() { executable = "[Ee]xplorer\\.exe" };
                                        _Current_RepackageMsix.psfJson.InsertExclusionProcess(exclude);
                                    }

                                    // The entry point is marked as using PSF.
                                    AE.UsesPsf = true;
                                }
                            }
                        }
                        // psfIndex is bumped once after all shortcuts of this entry point, so the
                        // next entry point starts its name search one index higher even if no
                        // launcher was made here.
                        psfIndex++;
                    }
                    else
                    {
                        //we're assuming one existing application (the main one) that has a target to a shortcut illegally located outside the package. All I have to do is redirect the 
                        //target to a lnk using the psf launcher!
                        List<RepackageMsix.IPackage.Foundation.Application> NewApps = new List<RepackageMsix.IPackage.Foundation.Application>();
                        // New applications made for extra shortcuts are gathered in NewApps and
                        // only added to RelevantManifestApplicationList after this loop, because
                        // adding to a List<T> while foreach enumerates it throws
                        // InvalidOperationException.
                        foreach (RepackageMsix.IPackage.Foundation.Application application in AE.RelevantManifestApplicationList)
                        {
                            // nativeExe keeps the original executable path. application.Executable
                            // is overwritten with the launcher name further down, while the FTA
                            // rewrite, the PsfJson lookups and the shortcut target rewrites still
                            // need the old value.
                            string nativeExe = application.Executable;
                            // These flags play the same role as in the shortcut routes, for one
                            // existing application.
                            bool weUsedRuntime1 = false;
                            bool weUsedTrace1 = false;

                            // An application whose executable file name contains psflauncher or
                            // psfftacom, in any case, is left alone, so an entry that already
                            // points at a launcher is not wrapped again.
                            if (application.ExecutableNoFolder.ToLower().Contains("psflauncher") || application.ExecutableNoFolder.ToLower().Contains("psfftacom"))
                            {
                                //nothing!
                            }
                            else
                            {
                                // executable_folder is only used as the working directory fallback
                                // for the first lnk shortcut.
                                string executable_folder = application.ExecutableFolderOnly;
                                // The PE is read from the package temp folder joined with the
                                // manifest's Executable path, so bitness and the embedded manifest
                                // come from the binary being packaged.
                                PeInfo.AnalyzedPeInfo peinfo = new PeInfo.AnalyzedPeInfo(_Current_RepackageMsix.GetTempFolder() + "\\" + application.Executable);
                                bool executableNeedsAdminRelaunch = false;
                                // thisPsf is assigned on every path below before use, so the
                                // compiler accepts it without an initial value.
                                PsfNames thisPsf;
                                if (peinfo != null)
                                {
                                    // x64 and AnyCPU executables get the PsfNames
                                    // built with true. Every other bitness, or an unreadable PE,
                                    // gets false, and that choice decides which launcher build is
                                    // copied.
                                    if (peinfo.bitwin.exebittype == PeInfo.ExeBitType.x64 || peinfo.bitwin.exebittype == PeInfo.ExeBitType.AnyCPU)
                                    {
                                        thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, true);
                                    }
                                    else
                                    {
                                        thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, false);
                                    }
                                    // An embedded manifest asking for requireAdministrator or
                                    // highestAvailable marks the launcher for an external
                                    // manifest. That step is only done when a new launcher
                                    // ingredient is created below.
                                    if (peinfo.AnalyzedExeManifest != null)
                                    {
                                        if (peinfo.AnalyzedExeManifest.ManifestHasElevation == PeInfo.ManifestRunLevels.RequireAdministrator || peinfo.AnalyzedExeManifest.ManifestHasElevation == PeInfo.ManifestRunLevels.HighestAvailable)
                                        {
                                            executableNeedsAdminRelaunch = true;
                                        }
                                    }
                                }
                                else
                                {
                                    thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, false);
                                }
                                // Launcher injection and everything that follows it for this
                                // application require a launcher source path.
                                if (thisPsf.SourceLauncher != null)
                                {
                                    Ingredient ingredient = null;
                                    bool found = false;
                                    // Same free-name search as in the shortcut routes, but each
                                    // retry rebuilds PsfNames with the bitness choice made above.
                                    // Unlike those routes, a missing launcher source writes no
                                    // error detail here.
                                    while (!found)
                                    {
                                        ingredient = _Current_RepackageMsix.ingredients.FindIngredientByPackageName(thisPsf.LauncherName);
                                        if (ingredient == null)
                                        {
                                            found = true;
                                            System.IO.FileInfo fi = new System.IO.FileInfo(thisPsf.SourceLauncher);
                                            if (fi.Exists)
                                            {
                                                fi.CopyTo(_Current_RepackageMsix.GetTempFolder() + "\\" + thisPsf.LauncherName);
                                            }
                                            // The launcher ingredient is registered even when the
                                            // source copy did not happen, which takes that name
                                            // for later searches.
                                            ingredient = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + thisPsf.LauncherName, thisPsf.LauncherName);
                                            _Current_RepackageMsix.ingredients.AddToList(ingredient);
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Added " + thisPsf.LauncherName + " to Ingredients for " + application.Executable);
                                            // The elevation step sits inside the successful
                                            // branch, so it runs once, for the launcher name
                                            // finally chosen.
                                            if (executableNeedsAdminRelaunch)
                                            {
                                                //we need to create external manifest file with same content and relaunch with that manifest
                                                string external_fn = ingredient.SourceName + ".manifest";

                                                // The launcher copy's last write time is set to now
                                                // before its external manifest is written.
                                                System.IO.File.SetLastWriteTime(ingredient.SourceName, DateTime.Now);
                                                // The manifest file becomes an ingredient only when
                                                // CreateExternalManifestFile returns true;
                                                // allowElevation is added either way.
                                                if (peinfo.AnalyzedExeManifest.CreateExternalManifestFile(external_fn))
                                                {
                                                    Ingredient ins_manexternal = new Ingredient(external_fn, thisPsf.LauncherName + ".manifest");
                                                    _Current_RepackageMsix.ingredients.AddToList(ins_manexternal);
                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Added external application manifest file " + ins_manexternal.PackageName + " to the ingredients for launcher elevation.");
                                                }
                                                // The allowElevation restricted capability is added
                                                // at most once, because
                                                // FindCapability_AllowElevation is tested first.
                                                if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                                                {
                                                    _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new Capabilities(null);
                                                }
                                                // allowElevation is added only when no such
                                                // capability exists yet.
                                                if (!_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation())
                                                {
                                                    RepackageMsix.IPackage.Rescap.Capability rescap = new RepackageMsix.IPackage.Rescap.Capability(null);
                                                    rescap.Name = "allowElevation";
                                                    _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Add(rescap);
                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added allowElevation capability to the AppXManifest.");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A taken name bumps psfIndex, and PsfNames is rebuilt
                                            // with the same bitness rule as before the loop.
                                            psfIndex++;
                                            if (peinfo != null)
                                            {
                                                if (peinfo.bitwin.exebittype == PeInfo.ExeBitType.x64 || peinfo.bitwin.exebittype == PeInfo.ExeBitType.AnyCPU)
                                                {
                                                    thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, true);
                                                }
                                                else
                                                {
                                                    thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, false);
                                                }
                                            }
                                            else
                                            {
                                                thisPsf = new PsfNames(_Current_RepackageMsix, folderForPsf, _UseDebug, psfIndex, false);
                                            }
                                        }
                                    }
                                    // The runtime pair is always injected for a retargeted
                                    // application.
                                    string injectedRuntime32 = InjectThis(thisPsf.RuntimeName32, thisPsf.SourceRuntime32);
                                    if (injectedRuntime32 != null && injectedRuntime32.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntime32);
                                    }
                                    string injectedRuntime64 = InjectThis(thisPsf.RuntimeName64, thisPsf.SourceRuntime64);
                                    if (injectedRuntime64 != null && injectedRuntime64.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntime64);
                                        // Only when the 64-bit runtime injection reports something
                                        // is the PSF version recorded. The ingredient is found
                                        // with FindIngredient_ByPackageFileNameExtension given the
                                        // source runtime path, and PsfVersion takes the
                                        // ProductVersion of that ingredient's source file.
                                        Ingredient rt64 = _Current_RepackageMsix.ingredients.FindIngredient_ByPackageFileNameExtension(thisPsf.SourceRuntime64);
                                        if (rt64 != null)
                                        {
                                            FileVersionInfo fvi64 = FileVersionInfo.GetVersionInfo(rt64.SourceName);
                                            if (fvi64 != null)
                                            {
                                                _Current_RepackageMsix.PsfVersion = fvi64.ProductVersion;
                                            }
                                        }
                                    }
                                    // Runtime symbol files follow in debug mode, named by the
                                    // dll-to-pdb replacement.
                                    if (_UseDebug)
                                    {
                                        string injectedRuntimePdb32 = InjectThis(thisPsf.RuntimeName32.Replace("dll", "pdb"), thisPsf.SourceRuntime32.Replace("dll", "pdb"));
                                        if (injectedRuntimePdb32 != null && injectedRuntimePdb32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntimePdb32);
                                        }
                                        string injectedRuntimePdb64 = InjectThis(thisPsf.RuntimeName64.Replace("dll", "pdb"), thisPsf.SourceRuntime64.Replace("dll", "pdb"));
                                        if (injectedRuntimePdb64 != null && injectedRuntimePdb64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRuntimePdb64);
                                        }
                                    }
                                    // In this route both RunDll builds are injected only when the
                                    // analysis detected mixed bitness; otherwise neither is.
                                    if (_Current_RepackageMsix.analysis.MixedBitnessDetected)
                                    {
                                        //we need to inject the 32-bit version as well
                                        string injectedRunDll64 = InjectThis(thisPsf.RunDllName64, thisPsf.SourceRunDll64);
                                        if (injectedRunDll64 != null && injectedRunDll64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRunDll64);
                                        }
                                        string injectedRunDll32 = InjectThis(thisPsf.RunDllName32, thisPsf.SourceRunDll32);
                                        if (injectedRunDll32 != null && injectedRunDll32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedRunDll32);
                                        }
                                    }
                                    // Trace and monitor follow the shortcut-route rules, using the
                                    // per-application flags weUsedTrace1 and weUsedRuntime1.
                                    if (InjectTrace.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.TraceName32, thisPsf.SourceTrace32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.TraceName64, thisPsf.SourceTrace64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedTrace1 = true;
                                    }
                                    // Monitor needs trace too, counts as runtime use, and adds
                                    // allowElevation when absent.
                                    if (InjectTrace.IsChecked == true && InjectMonitor.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.MonitorName32, thisPsf.SourceMonitor32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.MonitorName64, thisPsf.SourceMonitor64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime1 = true;
                                        if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                                        {
                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new Capabilities(null);
                                        }
                                        if (!_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation())
                                        {
                                            RepackageMsix.IPackage.Rescap.Capability rescap = new RepackageMsix.IPackage.Rescap.Capability(null);
                                            rescap.Name = "allowElevation";
                                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Add(rescap);
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added allowElevation capability to the AppXManifest.");
                                        }
                                    }
                                    // File redirection, MFR and RegLegacy raise weUsedRuntime1.
                                    if (InjectFileRedirection.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.FrfName32, thisPsf.SourceFrf32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.FrfName64, thisPsf.SourceFrf64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime1 = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.FrfName32.Replace("dll", "pdb"), thisPsf.SourceFrf32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.FrfName64.Replace("dll", "pdb"), thisPsf.SourceFrf64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // MFR raises weUsedRuntime1 and adds symbol files in debug
                                    // mode.
                                    if (InjectMFR.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.MfrName32, thisPsf.SourceMfr32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.MfrName64, thisPsf.SourceMfr64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime1 = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.MfrName32.Replace("dll", "pdb"), thisPsf.SourceMfr32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.MfrName64.Replace("dll", "pdb"), thisPsf.SourceMfr64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // The dynamic library fixup leaves weUsedRuntime1 unchanged.
                                    if (InjectDynamicLibrary.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.DynDllName32, thisPsf.SourceDynDll32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.DynDllName64, thisPsf.SourceDynDll64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.DynDllName32.Replace("dll", "pdb"), thisPsf.SourceDynDll32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.DynDllName64.Replace("dll", "pdb"), thisPsf.SourceDynDll64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // RegLegacy raises weUsedRuntime1.
                                    if (InjectRegLegacy.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.RegLegacyName32, thisPsf.SourceRegLegacy32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.RegLegacyName64, thisPsf.SourceRegLegacy64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        weUsedRuntime1 = true;
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.RegLegacyName32.Replace("dll", "pdb"), thisPsf.SourceRegLegacy32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.RegLegacyName64.Replace("dll", "pdb"), thisPsf.SourceRegLegacy64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // EnvVar is injected with debug symbols but raises no flag.
                                    if (InjectEnvVar.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.EnvVarName32, thisPsf.SourceEnvVar32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.EnvVarName64, thisPsf.SourceEnvVar64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                        if (_UseDebug)
                                        {
                                            string injectedPdb32 = InjectThis(thisPsf.EnvVarName32.Replace("dll", "pdb"), thisPsf.SourceEnvVar32.Replace("dll", "pdb"));
                                            if (injectedPdb32 != null && injectedPdb32.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb32);
                                            }
                                            string injectedPdb64 = InjectThis(thisPsf.EnvVarName64.Replace("dll", "pdb"), thisPsf.SourceEnvVar64.Replace("dll", "pdb"));
                                            if (injectedPdb64 != null && injectedPdb64.Length > 0)
                                            {
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedPdb64);
                                            }
                                        }
                                    }
                                    // Wait DLLs have no symbol files.
                                    if (InjectWaitForDebugger.IsChecked == true)
                                    {
                                        string injected32 = InjectThis(thisPsf.WaitName32, thisPsf.SourceWait32);
                                        if (injected32 != null && injected32.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected32);
                                        }
                                        string injected64 = InjectThis(thisPsf.WaitName64, thisPsf.SourceWait64);
                                        if (injected64 != null && injected64.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injected64);
                                        }
                                    }
                                    // The script wrapper is a single file.
                                    if (InjectScripts.IsChecked == true)
                                    {
                                        string injectedScriptWrapper = InjectThis(thisPsf.ScriptWrapperName, thisPsf.SourceScriptWrapper);
                                        if (injectedScriptWrapper != null && injectedScriptWrapper.Length > 0)
                                        {
                                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", injectedScriptWrapper);
                                        }
                                    }
                                    // ApplyMsvcpVcr and ApplyTraceFriends run at most once per
                                    // retargeted application.
                                    if (weUsedRuntime1)
                                    {
                                        ApplyMsvcpVcr(_UseDebug, thisPsf, El_p);
                                    }
                                    if (weUsedTrace1)
                                    {
                                        ApplyTraceFriends(El_p);
                                    }
                                    // The FTA rewrite happens before application.Executable
                                    // changes, because UpdateFtaExecutable receives the old
                                    // executable along with the replacement name: the launcher
                                    // when no FtaCom application exists, otherwise the FtaCom
                                    // executable.
                                    if (AE.HasFtaEntry)
                                    {
                                        // After the FtaCom block these lists are empty for the
                                        // original entry points, so this loop has nothing to
                                        // rewrite in that case.
                                        foreach (RepackageMsix.Interfaces.RegistryEntryPoint ep in AE.RelevantFtaEntryPointList)
                                        {
                                            // Only entries with a shell present, and only when a
                                            // virtual registry exists, are rewritten.
                                            if (ep.IsShellPresent)
                                            {
                                                if (_Current_RepackageMsix.virtualregistry != null)
                                                {
                                                    // For an FTA, the classes key named by the file
                                                    // extension is looked up both in the machine hive
                                                    // and in the current-user hive written with the
                                                    // AppVCurrentUserSID placeholder; each key found
                                                    // gets its own rewrite.
                                                    if (ep.shellEntryPoint.isFTA)
                                                    {
                                                        VRegKey? vkey = _Current_RepackageMsix.virtualregistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\CLASSES\\" + ep.shellEntryPoint.DotExt);
                                                        if (vkey != null)
                                                        {
                                                            // The replacement name depends only on whether
                                                            // manApp_FtaCom is set; the lookup and report steps
                                                            // are the same in both branches.
                                                            if (manApp_FtaCom == null)
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey, application.Executable, thisPsf.LauncherName);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey, application.Executable, manApp_FtaCom.Executable);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);

                                                                }
                                                            }
                                                        }
                                                        // The current-user hive is checked as well,
                                                        // independently of whether the machine key was
                                                        // found.
                                                        VRegKey? vkey2 = _Current_RepackageMsix.virtualregistry.FindKey("REGISTRY\\[{AppVCurrentUserSID}]\\Software\\Classes\\" + ep.shellEntryPoint.DotExt);
                                                        if (vkey2 != null)
                                                        {
                                                            if (manApp_FtaCom == null)
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey2, application.Executable, thisPsf.LauncherName);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey2, application.Executable, manApp_FtaCom.Executable);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);

                                                                }
                                                            }
                                                        }
                                                    }
                                                    // ProgID handling is a separate check, so an entry
                                                    // point that is both an FTA and a ProgID has both
                                                    // sets of keys rewritten. ProgID keys are looked up
                                                    // by FromPid.
                                                    if (ep.shellEntryPoint.isProgId)
                                                    {
                                                        // Machine classes key for the ProgID, with the same
                                                        // replacement choice as for extensions.
                                                        VRegKey? vkey = _Current_RepackageMsix.virtualregistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\CLASSES\\" + ep.shellEntryPoint.FromPid);
                                                        if (vkey != null)
                                                        {
                                                            if (manApp_FtaCom == null)
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey, application.Executable, thisPsf.LauncherName);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey, application.Executable, manApp_FtaCom.Executable);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);

                                                                }
                                                            }
                                                        }
                                                        // Current-user classes key for the ProgID.
                                                        VRegKey? vkey2 = _Current_RepackageMsix.virtualregistry.FindKey("REGISTRY\\[{AppVCurrentUserSID}]\\Software\\Classes\\" + ep.shellEntryPoint.FromPid);
                                                        if (vkey2 != null)
                                                        {
                                                            if (manApp_FtaCom == null)
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey2, application.Executable, thisPsf.LauncherName);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                string ali = UpdateFtaExecutable(ep, vkey2, application.Executable, manApp_FtaCom.Executable);
                                                                if (ali != null && ali.Length > 0)
                                                                {
                                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", ali);

                                                                }

                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // From here the manifest application points at the launcher.
                                    // Its Id is regenerated from the launcher name, so the PsfJson
                                    // id below matches it.
                                    application.Executable = thisPsf.LauncherName;
                                    application.Id = PsfJson.PsfJson.ConvertNameToJsonID(thisPsf.LauncherName);
                                    // The report records both the old native executable and the
                                    // new launcher name.
                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Update existing application from " + nativeExe + " to point to " + application.Executable);
                                    // Config json creation is requested before the PsfJson
                                    // application is built.
                                    string str = EnsureConfigJsonCreated();
                                    if (str != null && str.Length > 0)
                                    {
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Psf.Json", str);
                                    }
                                    // The PsfJson entry is built from the original native
                                    // executable and the launcher name.
                                    JConfig_Application jApp = CreateJConfigApp(nativeExe, thisPsf.LauncherName, application.Id, thisPsf!.MonitorName32);
                                    // Every pass computes the same values from nativeExe, so this
                                    // loop acts only as a condition. The native path is used when
                                    // the entry point has at least one legacy shortcut and
                                    // UseNativeLaunch is checked.
                                    foreach (RepackageMsix.Interfaces.StartMenuItem startmenu in AE.RelevantLegacyShortcutList)
                                    {
                                        if (UseNativeLaunch.IsChecked == true)
                                        {
                                           jApp.executable = RepackageMsix.Statics.StaticClass.ReplacePackageRelativeVFSPathWithNativePath(nativeExe);
                                            if (jApp.workingdirectory.Length > 0)
                                            {
                                                jApp.workingdirectory = StaticClass.ReplacePackageRelativeVFSPathWithNativePath(jApp.workingdirectory);
                                            }
                                        }
                                    }

                                    // The application goes into psfJson before the firstLink pass,
                                    // which finds it again by its target process path.
                                    _Current_RepackageMsix.psfJson.AddApplication(jApp);
                                    AE.RelevantJsonApplicationList.Add(jApp);
                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Psf.Json", "Added to Json Application " + thisPsf.LauncherName);
                                    // The boilerplate process exclusions are added when no process
                                    // entry exists yet.
                                    if (_Current_RepackageMsix.psfJson.GetProcCount == 0)
                                    {
                                        AddPsfJsonBoilerplateProcessExclusions();
                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Config.Json", "Added PsfJson exclusions and default process.");
                                    }
                                    // Default process fixups are stored on the entry point,
                                    // replacing any earlier one.
                                    processSpecificity = AddPsfJsonDefaultProcessFixups(El_p);
                                    AE.RelevantJsonProcess = processSpecificity;
                                    // firstLink records whether the original launcher has been
                                    // tied to a shortcut yet. The first lnk shortcut reuses the
                                    // existing launcher and PsfJson entry; each later lnk gets its
                                    // own launcher copy, manifest application and PsfJson entry.
                                    bool firstLink = true;
                                    // Only lnk items take part in firstLink; .url and .website
                                    // items are only retargeted to the first launcher.
                                    foreach (RepackageMsix.Interfaces.StartMenuItem startmenu in AE.RelevantLegacyShortcutList)
                                    {

                                        if (startmenu.IsLnkTypeItem)
                                        {
                                            if (firstLink)
                                            {
                                                // The PsfJson entry is found again by its target
                                                // process path. When that lookup fails, arguments
                                                // and working directory are not set, but firstLink
                                                // still flips.
                                                JConfig_Application? AppConfig = _Current_RepackageMsix.psfJson.FindJsonApplicationByTargetProcessPath(nativeExe);
                                                if (AppConfig != null)
                                                {
                                                    // The first lnk's arguments become the arguments of
                                                    // the original launcher.
                                                    AppConfig.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                                    if (startmenu.Lnkfile.WorkingDirectory != null && startmenu.Lnkfile.WorkingDirectory.Length > 0)
                                                    {
                                                        // Working directory rules: a value containing
                                                        // \desktop or {workingdirectory}, compared in lower
                                                        // case, clears it. Any other value goes through
                                                        // env-variable and VFS conversion. Without a lnk
                                                        // working directory, the executable's folder is
                                                        // used, minus a trailing backslash. Example:
                                                        // App\Bin\ becomes App\Bin before VFS conversion.
                                                        if (startmenu.Lnkfile.WorkingDirectory.ToLower().Contains("\\desktop"))
                                                        {
                                                            AppConfig.workingdirectory = "";
                                                        }
                                                        else if (startmenu.Lnkfile.WorkingDirectory.ToLower().Contains("{workingdirectory}"))
                                                        {
                                                            AppConfig.workingdirectory = "";
                                                        }
                                                        else
                                                        {
                                                            AppConfig.workingdirectory = StaticClass.ReplacePathEnvVariableWithRelativePath(startmenu.Lnkfile.WorkingDirectory);
                                                            AppConfig.workingdirectory = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(AppConfig.workingdirectory);
                                                        }
                                                    }
                                                    else if (executable_folder.EndsWith("\\"))
                                                    {
                                                        AppConfig.workingdirectory = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(executable_folder.Substring(0, executable_folder.Length - 1));
                                                    }
                                                    else
                                                    {
                                                        AppConfig.workingdirectory = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(executable_folder);
                                                    }
                                                }
                                                // firstLink flips after the first lnk shortcut
                                                // whether or not the PsfJson entry was found.
                                                firstLink = false;
                                                if (startmenu.IsLnkTypeItem)
                                                {
                                                    // The lnk's target path has the native form of the
                                                    // old executable replaced by the launcher name.
                                                    // Example: if ReplaceVFSWithNativePath(nativeExe)
                                                    // yields C:\Tools\App.exe and the launcher is L.exe,
                                                    // the target C:\Tools\App.exe becomes L.exe.
                                                    startmenu.Lnkfile.TargetPath = startmenu.Lnkfile.TargetPath.Replace(StaticClass.ReplaceVFSWithNativePath(nativeExe), thisPsf.LauncherName);
                                                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Psf.Json", "Fix working directory and original shortcut to match.");
                                                }
                                            }
                                            else
                                            {
                                                // Each later lnk shortcut bumps psfIndex and builds
                                                // a launcher name with CreateJsonIdableFilename from
                                                // the package identity name and PsfLauncher plus the
                                                // index, for example PsfLauncher4.exe at index 4
                                                // before that call.
                                                psfIndex++;
                                                string ali = StaticClass.CreateJsonIdableFilename(_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Name, "PsfLauncher" + psfIndex.ToString() + ".exe");
                                                // The extra launcher is copied from the same
                                                // launcher source as thisPsf.
                                                System.IO.FileInfo fi = new System.IO.FileInfo(thisPsf.SourceLauncher);
                                                if (fi.Exists)
                                                {
                                                    fi.CopyTo(_Current_RepackageMsix.GetTempFolder() + "\\" + ali);

                                                }
                                                // The extra launcher is registered as an ingredient
                                                // whether or not its source file was copied.
                                                Ingredient ins = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + ali, ali);
                                                _Current_RepackageMsix.ingredients.AddToList(ins);
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Added ingredient " + ali + " to package for " + application.Executable);
                                                // The new application copies the original's entry
                                                // point, so it launches the same way as the
                                                // application it mirrors.
                                                RepackageMsix.IPackage.Foundation.Application newapp = new RepackageMsix.IPackage.Foundation.Application(null, _Current_RepackageMsix.GetTempFolder());
                                                newapp.EntryPoint = application.EntryPoint;
                                                newapp.Executable = ali;
                                                newapp.Id = PsfJson.PsfJson.ConvertNameToJsonID(ali);
                                                // Visuals are cloned from the original application.
                                                // Legacy uap visuals are wrapped in a new uap3
                                                // container; otherwise the uap3 container itself is
                                                // cloned. Display name and description become the
                                                // shortcut name without .lnk, and the group and lnk
                                                // description are applied only when the original
                                                // location is known.
                                                if (application.Uap_VisualElementsChoice != null)
                                                {
                                                    newapp.Uap3_VisualElementsChoice = new RepackageMsix.IPackage.Uap3.VisualElementsChoice(null);
                                                    newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice = application.Uap_VisualElementsChoice.DeepClone();
                                                    newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = startmenu.GetMenuItemNameNoLnk;
                                                    newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = startmenu.GetMenuItemNameNoLnk;
                                                    if (startmenu.Lnkfile.OriginalFileLocation != null && startmenu.Lnkfile.OriginalFileLocation.Length > 0)
                                                    {
                                                        string groupfolder = FindOriginalGroupFolder(startmenu.Lnkfile.OriginalFileLocation);
                                                        if (groupfolder != null && groupfolder.Length > 0)
                                                        {
                                                            newapp.Uap3_VisualElementsChoice.VisualGroup = groupfolder;
                                                        }
                                                        if (startmenu.Lnkfile.Description != null && startmenu.Lnkfile.Description.Length > 0)
                                                        {
                                                            newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = startmenu.Lnkfile.Description;
                                                        }
                                                    }
                                                    newapp.Uap_VisualElementsChoice = null;
                                                }
                                                else if (application.Uap3_VisualElementsChoice != null)
                                                {
                                                    // A uap3 source is deep-cloned whole, and only its
                                                    // name, description and group are changed.
                                                    newapp.Uap3_VisualElementsChoice = application.Uap3_VisualElementsChoice.DeepClone();
                                                    newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = startmenu.GetMenuItemNameNoLnk;
                                                    newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = startmenu.GetMenuItemNameNoLnk;
                                                    if (startmenu.Lnkfile.OriginalFileLocation != null && startmenu.Lnkfile.OriginalFileLocation.Length > 0)
                                                    {
                                                        string groupfolder = FindOriginalGroupFolder(startmenu.Lnkfile.OriginalFileLocation);
                                                        if (groupfolder != null && groupfolder.Length > 0)
                                                        {
                                                            newapp.Uap3_VisualElementsChoice.VisualGroup = groupfolder;
                                                        }
                                                        if (startmenu.Lnkfile.Description != null && startmenu.Lnkfile.Description.Length > 0)
                                                        {
                                                            newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = startmenu.Lnkfile.Description;
                                                        }
                                                    }
                                                }
                                                // The new application is added to the manifest
                                                // directly and to NewApps, which feeds the entry
                                                // point's list after the outer loop.
                                                StaticClass.AddApplicationToManifestApplicationList(_Current_RepackageMsix.appxmanifest.IManifestPackage, newapp, (manApp_FtaCom != null), _Current_RepackageMsix.GetTempFolder());
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added application " + newapp.Executable + " to AppXManifest for shortcut " + startmenu?.ToString());
                                                NewApps.Add(newapp);
                                                // The new PsfJson entry keeps the original native
                                                // executable and uses the new launcher name.
                                                JConfig_Application njApp = CreateJConfigApp(nativeExe, ali, newapp.Id, thisPsf!.MonitorName32);
                                                // Working directory, executable and argument rules
                                                // for this extra launcher follow the ones used in
                                                // the shortcut routes.
                                                if (startmenu.IsLnkTypeItem && startmenu.Lnkfile.WorkingDirectory != null && startmenu.Lnkfile.WorkingDirectory.Length > 0)
                                                {
                                                    njApp.workingdirectory = StaticClass.ReplacePathEnvVariableWithRelativePath(startmenu.Lnkfile.WorkingDirectory);
                                                }
                                                // A folder target launches explorer with a native
                                                // working directory.
                                                if (startmenu.LnkFileTargetIsFolder)
                                                {
                                                    njApp.executable = "C:\\Windows\\explorer.exe";
                                                    if (njApp.workingdirectory.Length > 0)
                                                    {
                                                        njApp.workingdirectory = StaticClass.ReplacePackageRelativeVFSPathWithNativePath(njApp.workingdirectory);
                                                    }
                                                }
                                                else
                                                {
                                                    // UseNativeLaunch chooses the native shortcut
                                                    // target; otherwise its VFS form is used.
                                                    if (UseNativeLaunch.IsChecked == true)
                                                    {
                                                        njApp.executable = startmenu.GetEffectiveTarget;
                                                        if (njApp.workingdirectory.Length > 0)
                                                        {
                                                            njApp.workingdirectory = StaticClass.ReplacePackageRelativeVFSPathWithNativePath(njApp.workingdirectory);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        njApp.executable = RepackageMsix.Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(startmenu.GetEffectiveTarget);
                                                    }
                                                }
                                                // Folder paths and non-exe lnk arguments are quoted
                                                // when they lack an opening quote.
                                                if (startmenu.LnkFileTargetIsFolder)
                                                {
                                                    njApp.arguments = FixupJConfigArguments(startmenu.GetEffectiveTarget);
                                                    if (!njApp.arguments.StartsWith("\""))
                                                    {
                                                        njApp.arguments = "\"" + njApp.arguments + "\"";
                                                    }
                                                }
                                                else if (startmenu.IsLnkTypeItem)
                                                {
                                                    if (!startmenu.Lnkfile.TargetPath.ToLower().EndsWith(".exe") && startmenu.Lnkfile.TargetArguments != null && startmenu.Lnkfile.TargetArguments.Length > 0)
                                                    {
                                                        if (!startmenu.Lnkfile.TargetArguments.StartsWith("\""))
                                                        {
                                                            njApp.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                                            njApp.arguments = "\"" + njApp.arguments + "\"";
                                                        }
                                                        else
                                                        {
                                                            njApp.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        njApp.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                                    }
                                                }
                                                else if (startmenu.IsUrlTypeItem)
                                                {
                                                    njApp.arguments = FixupJConfigArguments(startmenu.Urlfile.TargetArguments);
                                                }
                                                else if (startmenu.IsWebsiteTypeItem)
                                                {
                                                    njApp.arguments = FixupJConfigArguments(null);
                                                }
                                                njApp.arguments = FixupJConfigArguments(startmenu.Lnkfile.TargetArguments);
                                                // The debugger-wait and runtime flags mirror the
                                                // checkboxes, as for every other PsfJson application
                                                // here.
                                                njApp.waitForDebugger = (LauncherWaitForDebug.IsChecked == true);
                                                njApp.preventMultipleInstances = (RT_PreventMultipleInstances.IsChecked == true);
                                                njApp.terminateChildren = (RT_TerminateChildren.IsChecked == true);
                                                // The extra PsfJson application goes into psfJson
                                                // and the entry point's list.
                                                _Current_RepackageMsix.psfJson.AddApplication(njApp);
                                                AE.RelevantJsonApplicationList.Add(njApp);
                                                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Psf.Json", "Added to Json Application " + ali);

                                                // This shortcut's target is rewritten to its own new
                                                // launcher rather than to the first one.
                                                if (startmenu.IsLnkTypeItem)
                                                {
                                                    startmenu.Lnkfile.TargetPath = startmenu.Lnkfile.TargetPath.Replace(StaticClass.ReplaceVFSWithNativePath(nativeExe), ali);
                                                }
                                            }
                                        }
                                        else if (startmenu.IsUrlTypeItem)
                                        {
                                            // A .url item's target is pointed at the first
                                            // launcher, and it does not change firstLink.
                                            startmenu.Urlfile.TargetPath = startmenu.Urlfile.TargetPath.Replace(StaticClass.ReplaceVFSWithNativePath(nativeExe), thisPsf.LauncherName);
                                        }
                                        else if (startmenu.IsWebsiteTypeItem)
                                        {
                                            // A .website item is treated like a .url item: its
                                            // target is pointed at the first launcher.
                                            startmenu.Websitefile.TargetPath = startmenu.Websitefile.TargetPath.Replace(StaticClass.ReplaceVFSWithNativePath(nativeExe), thisPsf.LauncherName);
                                        }
                                    }
                                    // Desktop7 shortcut extensions of the application are only
                                    // consulted when no lnk shortcut already claimed the original
                                    // launcher.
                                    if (firstLink && application.Extensions != null && application.Extensions.Desktop7_ExtensionsList != null)
                                    {
                                        foreach (RepackageMsix.IPackage.Desktop7.ApplicationExtension ext in application.Extensions.Desktop7_ExtensionsList)
                                        {
                                            // The category is compared with case-sensitive Equals.
                                            if (ext.Category.Equals("windows.shortcut"))
                                            {
                                                foreach (RepackageMsix.IPackage.Desktop7.Shortcut shortcut in ext.ShortcutList)
                                                {
                                                    // The first desktop7 shortcut sets the arguments of
                                                    // the original launcher's PsfJson entry and flips
                                                    // firstLink.
                                                    if (firstLink)
                                                    {
                                                        JConfig_Application? AppConfig = _Current_RepackageMsix.psfJson.FindJsonApplicationByTargetProcessPath(nativeExe);
                                                        if (AppConfig != null)
                                                        {
                                                            AppConfig.arguments = FixupJConfigArguments(shortcut.Arguments);
                                                        }
                                                        firstLink = false;
                                                    }
                                                    else
                                                    {
                                                        //new entry needed - it's for a different shortcut with different arguments
                                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Desktop7Fix", "Fixing desktop7 issue by making additional launcher for " + application.Executable);
                                                        // Each further desktop7 shortcut bumps psfIndex and
                                                        // gets a plain PsfLauncher plus index .exe name,
                                                        // without CreateJsonIdableFilename, together with
                                                        // its own manifest application and PsfJson entry.
                                                        psfIndex++;
                                                        string ali = "PsfLauncher" + psfIndex.ToString() + ".exe";
                                                        System.IO.FileInfo fi = new System.IO.FileInfo(thisPsf.SourceLauncher);
                                                        if (fi.Exists)
                                                        {
                                                            fi.CopyTo(_Current_RepackageMsix.GetTempFolder() + "\\" + ali);

                                                        }
                                                        // The new launcher is registered as an ingredient
                                                        // whether or not its source copy happened.
                                                        Ingredient ins = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + ali, ali);
                                                        _Current_RepackageMsix.ingredients.AddToList(ins);
                                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "FileInjection", "Adding new launcher to ingredients " + ins.PackageName);
                                                        RepackageMsix.IPackage.Foundation.Application newapp = new RepackageMsix.IPackage.Foundation.Application(null, _Current_RepackageMsix.GetTempFolder());
                                                        // The new application copies the original's entry
                                                        // point.
                                                        newapp.EntryPoint = application.EntryPoint;
                                                        newapp.Executable = ali;
                                                        newapp.Id = PsfJson.PsfJson.ConvertNameToJsonID(ali);
                                                        if (application.Uap_VisualElementsChoice != null)
                                                        {
                                                            // Unlike the lnk route, legacy visuals are cloned
                                                            // into the legacy slot rather than moved into uap3.
                                                            newapp.Uap_VisualElementsChoice = application.Uap_VisualElementsChoice.DeepClone();
                                                            // The display name is the shortcut file name without
                                                            // folder and extension. Example:
                                                            // {Desktop}\Viewer.lnk gives Viewer.lnk, then
                                                            // Viewer.
                                                            string disName = shortcut.File.Substring(shortcut.File.LastIndexOf("\\") + 1);
                                                            disName = disName.Substring(0, disName.LastIndexOf("."));
                                                            newapp.Uap_VisualElementsChoice.DisplayName = disName;
                                                        }
                                                        if (application.Uap3_VisualElementsChoice != null)
                                                        {
                                                            // Both visual slots are cloned independently when
                                                            // present, so a source that has both gives the new
                                                            // application both.
                                                            newapp.Uap3_VisualElementsChoice = application.Uap3_VisualElementsChoice.DeepClone();
                                                            string disName = shortcut.File.Substring(shortcut.File.LastIndexOf("\\") + 1);
                                                            disName = disName.Substring(0, disName.LastIndexOf("."));
                                                            newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = disName;
                                                        }
                                                        // The new application is added to the manifest and,
                                                        // through NewApps, to the entry point after the
                                                        // outer loop.
                                                        StaticClass.AddApplicationToManifestApplicationList(_Current_RepackageMsix.appxmanifest.IManifestPackage, newapp, (manApp_FtaCom != null), _Current_RepackageMsix.GetTempFolder());
                                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added missing duplicate application with arguments as " + newapp.Executable);
                                                        NewApps.Add(newapp);
                                                        JConfig_Application njApp = CreateJConfigApp(nativeExe, ali, newapp.Id, thisPsf!.MonitorName32);
                                                        // The arguments come from the desktop7 shortcut
                                                        // itself.
                                                        njApp.arguments = FixupJConfigArguments(shortcut.Arguments);
                                                        _Current_RepackageMsix.psfJson.AddApplication(njApp);
                                                        AE.RelevantJsonApplicationList.Add(njApp);
                                                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "Psf.Json", "Added application entry to Json for " + ali);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Shortcuts from another Start menu folder set the
                                    // application's uap3 VisualGroup to that folder's TopFolder.
                                    // Legacy visuals are first moved into a new uap3 container and
                                    // the legacy slot cleared, so a later matching shortcut takes
                                    // the else branch and only overwrites the group; the last
                                    // matching shortcut wins.
                                    foreach (RepackageMsix.Interfaces.StartMenuItem startmenu in AE.RelevantLegacyShortcutList)
                                    {
                                        //fix uap3 groupings!
                                        if (startmenu.OriginalStartMenuOtherFolder != null)
                                        {
                                            if (application.Uap_VisualElementsChoice != null)
                                            {
                                                application.Uap3_VisualElementsChoice = new RepackageMsix.IPackage.Uap3.VisualElementsChoice(null);
                                                application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice = application.Uap_VisualElementsChoice.DeepClone();
                                                application.Uap3_VisualElementsChoice.VisualGroup = startmenu.OriginalStartMenuOtherFolder.TopFolder;
                                                application.Uap_VisualElementsChoice = null;
                                            }
                                            else
                                            {
                                                // This branch dereferences Uap3_VisualElementsChoice
                                                // directly, so the application must already have a
                                                // uap3 container here.
                                                application.Uap3_VisualElementsChoice.VisualGroup = startmenu.OriginalStartMenuOtherFolder.TopFolder;
                                            }
                                        }
                                    }
                                    // The entry point is marked as using PSF once a launcher was
                                    // wired in for this application.
                                    AE.UsesPsf = true;
                                }
                            }
                        }
                        // The new applications are appended only now, after the foreach over the
                        // same list has finished.
                        foreach (RepackageMsix.IPackage.Foundation.Application application in NewApps)
                        {
                            AE.RelevantManifestApplicationList.Add(application);
                        }
                        // psfIndex is bumped once per entry point in this route as well.
                        psfIndex++;
                    }
                }
                // Every entry point, including services and entries with no usable shortcut, adds
                // one step. Example: with 4 steps in total, the second step reports 50.
                steps++;
                if (backgroundWorkerApplyPsf != null)
                {
                    backgroundWorkerApplyPsf.ReportProgress((steps * 100) / totalSteps);
                }
            }

            // The config json wrapper is built from psfJson only when the analysis has none yet,
            // so an existing one is kept.
            if (_Current_RepackageMsix.psfJson != null && _Current_RepackageMsix.analysis != null && _Current_RepackageMsix.analysis._ConfigJson == null)
            {
                _Current_RepackageMsix.analysis._ConfigJson = new RepackageMsix.Interfaces.IConfigJson(_Current_RepackageMsix.psfJson);
            }

            // InstalledLocationVirtualization is only considered when MFR is checked and the first
            // combo box entry is selected.
            if (InjectMFR.IsChecked == true)
            {
                if (MfrIlvAwareComboBox.SelectedIndex == 0)
                {
                    // addIlv turns false when the package extensions already contain the
                    // extension, so it is never added twice.
                    bool addIlv = true;
                    if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions != null)
                    {
                        if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.FindPackageExtension_InstalledLocationVirtualization())
                        {
                            addIlv = false;
                        }
                    }

                    if (addIlv)
                    {
                        // PackageExtensions is created when the manifest has none, before the
                        // extension is added to it.
                        if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                        {
                            _Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                        }
                        _Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.CreatePackageExtension_InstalledLocationVirtualization();
                        _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Added InstalledLocationVirtualization to AppXManifest.");
                        // Adding the extension raises the flag passed to AddNamespaceIf_Uap10.
                        ClearExplorerAfterwards = true;
                    }
                }
            }
            // Namespaces are added only after all manifest edits, because the three flags are only
            // known once the loop has finished. DoNotChangePackageMinVersion is passed to each
            // call.
            _Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap(_Current_RepackageMsix, PotentiallyClearExtendedPackageInfo, DoNotChangePackageMinVersion);
            _Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap3(_Current_RepackageMsix, PotentiallyClearExtendedManifestInfo, DoNotChangePackageMinVersion);
            _Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap10(_Current_RepackageMsix, ClearExplorerAfterwards, DoNotChangePackageMinVersion);
            //need to remove desktop7:shortcut entries since they break the caption!
            if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                // Desktop7 shortcut extensions are removed from each application here. The earlier
                // firstLink handling reads these same extensions, so this pass must stay after the
                // entry point loop.
                foreach (RepackageMsix.IPackage.Foundation.Application application in _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (application.Extensions != null)
                    {
                        // Extensions are collected first and removed afterwards, because removing
                        // from Desktop7_ExtensionsList while foreach walks it would throw
                        // InvalidOperationException.
                        List<RepackageMsix.IPackage.Desktop7.ApplicationExtension> desktop7_List_ToKillBecauseTheyBreakCaptions = new List<RepackageMsix.IPackage.Desktop7.ApplicationExtension>();
                        foreach (RepackageMsix.IPackage.Desktop7.ApplicationExtension ext in application.Extensions.Desktop7_ExtensionsList)
                        {
                            if (ext.Category.Equals("windows.shortcut"))
                            {
                                foreach (RepackageMsix.IPackage.Desktop7.Shortcut shortcut in ext.ShortcutList)
                                {
                                    // An extension is marked when any of its shortcuts has a File
                                    // without {Desktop}, or for any shortcut when
                                    // AutoDisableShortcutsToDesktop is set.
                                    if ((!shortcut.File.Contains("{Desktop}")) || (AutoDisableShortcutsToDesktop))
                                    {
                                        desktop7_List_ToKillBecauseTheyBreakCaptions.Add(ext);
                                    }
                                }
                            }
                        }
                        // Each removal writes its own report detail naming the application's
                        // executable.
                        foreach (RepackageMsix.IPackage.Desktop7.ApplicationExtension ext in desktop7_List_ToKillBecauseTheyBreakCaptions)
                        {
                            application.Extensions.Desktop7_ExtensionsList.Remove(ext);
                            _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(El_p, "AppXManifest", "Removed desktop7:shortcut entry from AppXManifest for " + application.Executable);
                        }
                    }
                }
            }

            // A final 100 is reported whatever the step count reached.
            if (backgroundWorkerApplyPsf != null)
            {
                backgroundWorkerApplyPsf.ReportProgress(100);
            }

            // Only AutoFixStage.None reruns the analysis from here. The cast expects
            // Application.Current.MainWindow to be a MainWindow.
            if (OnStage == AutoFixStage.None)
            {
                // The first ReRunAnalysis argument depends on the ingredient count: more than
                // 131072 ingredients passes false, otherwise true. Example: a package with 2000
                // ingredients passes true.
                if (_Current_RepackageMsix.ingredients.IngredientList.Count > 131072)
                {
                    (System.Windows.Application.Current.MainWindow as MainWindow).ReRunAnalysis(false, false, OnStage);
                }
                else
                {
                    (System.Windows.Application.Current.MainWindow as MainWindow).ReRunAnalysis(true, false, OnStage);
                }
            }
        }
    }
}
