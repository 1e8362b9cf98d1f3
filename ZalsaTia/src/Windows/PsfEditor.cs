/*
 * Builds the PSF config.json model for the package being edited, using the editor's check boxes,
 * text boxes and list selections as input. EnsureConfigJsonCreated creates the shared psfJson
 * object and its temp file once, and puts it at the head of the ingredient list.
 * AddPsfJsonBoilerplateProcessExclusions fills an empty process list with ordered exclusions that
 * end in a catch-all ".*" entry. AddPsfJsonDefaultProcessFixups then finds that catch-all entry
 * and attaches one fixup for each selected fixup DLL. CreateJConfigApp builds the per-application
 * entry, and the Inject helpers copy support files into the temp folder layout and register them
 * as ingredients.
 */
using Microsoft.Win32;
using PsfJson;
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.PeInfo;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using ZalsaTia.UserControls;

namespace ZalsaTia.Windows
{
    public partial class PsfEditor
    {
        /// <summary>
        /// Updates the PSF Json configuration file to reflect the exclusions we want for this current application.
        /// Note that the order will determine priority, so the order is important.
        /// </summary>
        private void AddPsfJsonBoilerplateProcessExclusions()
        {
            // Runs only on an empty process list, so repeated calls never stack a second set of
            // exclusions. Entries are added in priority order, and the ".*" catch-all must come
            // last so that every earlier, more specific pattern is tried before it.
            if (_Current_RepackageMsix.psfJson.GetProcCount == 0)
            {
                // The first entry matches any executable whose name contains "_PsfLauncher", which
                // keeps the launcher itself out of the fixup process set.
                PsfJson.JConfig_Process pExcludePsfLauncher = new JConfig_Process();
                pExcludePsfLauncher.executable = ".*_PsfLauncher.*";
                _Current_RepackageMsix.psfJson.AddProcess(pExcludePsfLauncher);

                // The FtaCom exclusion is added only when no existing process entry is found for
                // the "PsfFtaCom.*" pattern, so it cannot appear twice.
                if (_Current_RepackageMsix.psfJson.FindProcessByPattern("PsfFtaCom.*", false) == null)
                {
                    PsfJson.JConfig_Process pExcludeFtaCom = new JConfig_Process();
                    pExcludeFtaCom.executable = ".*_PsfFtaCom.*";
                    _Current_RepackageMsix.psfJson.AddProcess(pExcludeFtaCom);
                }

                PsfJson.JConfig_Process pExcludePowershell = new JConfig_Process();
                // The character classes make this case-insensitive only for the P and S letters.
                // The leading ^ anchors the match at the start of the name, so "powershell.exe"
                // and "PowerShell_ise.exe" match, but "mypowershell.exe" does not.
                pExcludePowershell.executable = "^[Pp]ower[Ss]hell.*"; // exclude all flavors of PoverShell
                _Current_RepackageMsix.psfJson.AddProcess(pExcludePowershell);


                // Find all Windows GUI exe's and exclude them
                if (RT_ExcludeConsoleApps.IsChecked.GetValueOrDefault())
                {
                    // Each analyzed executable whose PE information marks it as a Windows GUI
                    // program gets its own exclusion. Console executables are skipped, so they
                    // remain covered by the catch-all entry that follows.
                    foreach (RepackageMsix.Analysis.AnalyzedExe exe in _Current_RepackageMsix.analysis.AnalyzedExeList)
                    {
                        if (exe.peinfo.bitwin.exewintype == RepackageMsix.PeInfo.ExeWinType.Gui)
                        {
                            PsfJson.JConfig_Process pExcludeWindowsExe = new JConfig_Process();
                            // The file name is anchored at both ends, so a longer name that merely
                            // contains it does not match. For example, "app.exe" becomes
                            // "^app.exe$".
                            pExcludeWindowsExe.executable = "^" + exe.GetFileName + "$";
                            _Current_RepackageMsix.psfJson.AddProcess(pExcludeWindowsExe);
                        }
                    }
                }

                // This catch-all entry is the one AddPsfJsonDefaultProcessFixups later finds with
                // FindProcessByPattern(".*", true). That method therefore depends on this method
                // having run first.
                PsfJson.JConfig_Process pExcludeAll = new JConfig_Process();
                pExcludeAll.executable = ".*";
                _Current_RepackageMsix.psfJson.AddProcess(pExcludeAll);
            }
        }








        /// <summary>
        /// Constructs all of the default fixups as determined from the checkboxes.
        /// Also updates the PSF information as determined by the information in the PSF Page.
        /// </summary>
        /// <param name="el_Fix"></param>
        private PsfJson.JConfig_Process AddPsfJsonDefaultProcessFixups(XmlElement el_Fix)
        {
            // Looks up the catch-all process entry that AddPsfJsonBoilerplateProcessExclusions
            // appends last. Every fixup built below is attached to that entry.
            PsfJson.JConfig_Process appProcess = _Current_RepackageMsix.psfJson.FindProcessByPattern(".*", true); // find the "all encompassing" default
            PsfJson.JConfigFixup fixup;

            // When the entry already has fixups, nothing is added and the method returns null.
            // Callers can therefore tell a first call, which returns the process, from a repeated
            // one.
            if (appProcess.fixups.Count == 0) // Block addition of duplicate fixups through multiple calls to this method ...
            {
                // Collects the names of the injected DLLs for the analysis report. For example,
                // with Trace and MFR checked it ends as "TraceFixup.dll MFRFixup.dll ".
                string fixedUpInfo = "";


                if (InjectTrace.IsChecked.GetValueOrDefault())
                {
                    fixedUpInfo = fixedUpInfo + "TraceFixup.dll ";
                    fixup = new JConfigFixup();
                    fixup.dll = "TraceFixup.dll";
                    fixup.config = new PsfJson.JConfig_FixupConfig();
                    fixup.config.trace = new PsfJson.JConfig_FixupConfig_Trace();


                    // Picks where trace output goes: the event log when UseEventLog is checked,
                    // otherwise OutputDebugString.
                    if (UseEventLog.IsChecked.GetValueOrDefault())
                    {
                        fixup.config.trace.traceMethod = PsfJson.JConfig_TraceMethodValues.eventlog;
                    }
                    else
                    {
                        fixup.config.trace.traceMethod = PsfJson.JConfig_TraceMethodValues.outputDebugString;
                    }


                    fixup.config.trace.tracelevels = new PsfJson.JConfig_TraceLevel();
                    // The trace level's default is set to NOTSPECIFIED rather than to a concrete
                    // level.
                    fixup.config.trace.tracelevels.Sdefault = PsfJson.JConfig_TraceValues.NOTSPECIFIED;


                    if (Wait4Debugger.IsChecked.GetValueOrDefault())
                    {
                        fixup.config.trace.waitForDebugger = true;
                    }
                    else
                    {
                        fixup.config.trace.waitForDebugger = false;
                    }


                    appProcess.fixups.Add(fixup);
                }


                if (InjectFileRedirection.IsChecked.GetValueOrDefault())
                {
                    fixedUpInfo = fixedUpInfo + "FileRedirectionFixup.dll ";
                    fixup = new JConfigFixup();
                    fixup.dll = "FileRedirectionFixup.dll";
                    fixup.config = new PsfJson.JConfig_FixupConfig();
                    // The file-redirection config starts with an empty package-relative list. The
                    // blocks below append to it in order: the standard file-type exclusion, the
                    // standard-folder exclusions, and then the general rule.
                    fixup.config.frf = new PsfJson.JConfig_FixupConfig_RedirectedPaths();

                    fixup.config.frf.packageRelative = new List<JConfig_PackageRelative>();


                    JConfig_PackageRelative regExp;
                    // When checked, a single exclusion entry rooted at the FRF_base text lists the
                    // binary, type-library, font and archive file types. Each extension is written
                    // as per-letter character classes, so ".DLL" and ".dll" both match.
                    if (FRF_IsStdFileTypeExclusion.IsChecked.GetValueOrDefault())
                    {
                        PsfJson.JConfig_PackageRelative regExp2 = new JConfig_PackageRelative();
                        regExp2.Sbase = FRF_base.Text;  //"VFS";
                        regExp2.patterns = new List<string>();
                        regExp2.patterns.Add(".*\\.[eE][xX][eE]$");
                        regExp2.patterns.Add(".*\\.[dD][lL][lL]$");
                        regExp2.patterns.Add(".*\\.[tT][lL][bB]$");
                        regExp2.patterns.Add(".*\\.[oO][cC][xX]$");
                        regExp2.patterns.Add(".*\\.[cC][oO][mM]$");
                        regExp2.patterns.Add(".*\\.[fF][oO][nN]$");
                        regExp2.patterns.Add(".*\\.[tT][tT][cC]$");
                        regExp2.patterns.Add(".*\\.[tT][tT][fF]$");
                        // Unlike the other patterns, this one has no $ anchor. It matches ".zip"
                        // anywhere in the path, so a name such as "a.zip.bak" matches as well.
                        regExp2.patterns.Add(".*\\.[zZ][iI][pP].*");

                        regExp2.IsExclusion = true;

                        fixup.config.frf.packageRelative.Add(regExp2);
                    }


                    // Must have app.XX files in the RegLegacy List for this to work (2302.2)
                    // ***************************************************************************************************
                    var modFolderList = _Current_RepackageMsix.ingredients.FindIngredientsWithPackageFolderName(@"VFS\AppVPackageDrive\");
                    foreach (RepackageMsix.Ingredient modFolder in modFolderList)
                    {
                        string relFileName = modFolder.PackageName.Substring(21); // Strip off the "VFS\AppVPackageDrive\"
                        // This keeps the text up to the first backslash, so "ModA\x.dll" becomes
                        // "ModA". A file sitting directly under the prefix has no backslash and
                        // belongs to no modification folder, so it is skipped.
                        int slashIx = relFileName.IndexOf(@"\");
                        if (slashIx < 0)
                        {
                            continue;
                        }
                        relFileName = relFileName.Substring(0, slashIx); // Extract the Modification Package folder name

                        // Test to see if the folder name is already in the Fixups list
                        // If it is, skip it -- one entry per folder is enough, since the reg statements
                        // will point anything under it to the mod fixup.
                        bool notFound = true;
                        // The list is created lazily on the first folder found. An empty scan
                        // therefore leaves packageDriveRelative null rather than an empty list.
                        if (fixup.config.frf.packageDriveRelative == null)
                        {
                            fixup.config.frf.packageDriveRelative = new List<JConfig_PackageDriveRelative>();
                        }
                        else
                        {
                            // Compares case-sensitively with the Sbase values already added. For
                            // example, "VFS\AppVPackageDrive\ModA\x.dll" and "...\ModA\y.dll"
                            // yield one entry "ModA", but "moda" would produce a second entry.
                            foreach (JConfig_PackageDriveRelative item in fixup.config.frf.packageDriveRelative)
                            {
                                if (relFileName.Equals(item.Sbase))
                                {
                                    notFound = false;
                                    break;
                                }
                            }
                        }

                        if (notFound)
                        {
                            PsfJson.JConfig_PackageDriveRelative regExp2a = new JConfig_PackageDriveRelative();
                            regExp2a.Sbase = relFileName;
                            regExp2a.patterns = new List<string>();
                            // The single ".*" pattern covers every path under the modification
                            // folder.
                            regExp2a.patterns.Add(".*");

                            regExp2a.IsExclusion = false; // Do not exclude it (which in this fixup would do reverse redirection) otherwise it will NOT be redirected from where it was.
                            fixup.config.frf.packageDriveRelative.Add(regExp2a);
                        }
                    }
                    // ***************************************************************************************************


                    if (FRF_IsStdFolderExclusion.IsChecked.GetValueOrDefault())
                    {
                        // For each special folder that has a VFS path and appears in the
                        // ingredients under "VFS\" plus that path, a known-folder entry keyed by
                        // the folder's GUID string excludes everything (".*") beneath it. Entries
                        // with an empty VfsPath are skipped.
                        foreach (RepackageMsix.Guid2VfsPath g2v in RepackageMsix.Statics.StaticClass.JsonSpecialFolderGuids)
                        {
                            if (g2v.VfsPath.Length > 0)
                            {
                                if (_Current_RepackageMsix.ingredients.FindIfFolderIsInIngredients(@"VFS\" + g2v.VfsPath))
                                {
                                    PsfJson.JConfig_KnownFolders kf = new JConfig_KnownFolders();
                                    kf.id = g2v.GuidStr;


                                    PsfJson.JConfig_KF_RelativePaths rp = new JConfig_KF_RelativePaths();
                                    rp.Sbase = "";
                                    rp.patterns = new List<string>();
                                    rp.patterns.Add(".*");
                                    rp.redirectTargetBase = FRF_redirectTargetBase.Text;
                                    rp.IsExclusion = true;
                                    rp.IsReadOnly = false;
                                    kf.relativePaths.Add(rp);

                                    fixup.config.frf.knownFolders.Add(kf);
                                }
                            }
                        }


                        // This is the complementary pass: each listed folder that is absent from
                        // the ingredients gets a package-relative exclusion instead. Folders that
                        // are present get no entry here.
                        foreach (string pfolder in RepackageMsix.Statics.StaticClass.JsonSpecialFoldersIfNotPresent)
                        {
                            if (!_Current_RepackageMsix.ingredients.FindIfFolderIsInIngredients(pfolder))
                            {
                                JConfig_PackageRelative rp = new JConfig_PackageRelative(); // Do a package-relative exclusion 
                                rp.Sbase = pfolder;
                                rp.patterns = new List<string>();
                                rp.patterns.Add(".*");
                                rp.redirectTargetBase = FRF_redirectTargetBase.Text;
                                rp.IsExclusion = true;
                                rp.IsReadOnly = false;


                                fixup.config.frf.packageRelative.Add(rp);
                            }
                        }
                    }


                    // The object is always constructed, but it is added only when the general rule
                    // is enabled.
                    regExp = new PsfJson.JConfig_PackageRelative();
                    if (FRF_IsGeneral.IsChecked.GetValueOrDefault())
                    {
                        regExp.Sbase = FRF_base.Text;
                        regExp.patterns = new List<string>();
                        // The user's pattern text is used as a single regular expression, with no
                        // validation here.
                        regExp.patterns.Add(FRF_pattern.Text);
                        regExp.redirectTargetBase = FRF_redirectTargetBase.Text;
                        regExp.IsReadOnly = FRF_IsReadOnly.IsChecked.GetValueOrDefault();

                        fixup.config.frf.packageRelative.Add(regExp);
                    }


                    // Guarantees a non-null knownFolders list before the known-folder options
                    // below append to it.
                    if (fixup.config.frf.knownFolders == null)
                    {
                        fixup.config.frf.knownFolders = new List<JConfig_KnownFolders>();
                    }


                    // "All known folders" takes precedence. The LocalAppData and RoamingAppData
                    // check boxes are consulted only when it is off.
                    if (FRF_IsAllKnownFolders.IsChecked.GetValueOrDefault())
                    {
                        // Each mapping pairs a known-folder id (the key) with a VFS folder name
                        // (the value). A known-folder entry using the user's pattern is added only
                        // when at least one ingredient lives under that folder.
                        foreach (System.Collections.Generic.KeyValuePair<string, string> pair in RepackageMsix.Statics.StaticClass.VariablizedMappings_Json_VFS())
                        {
                            if (_Current_RepackageMsix.ingredients.FindIngredientsWithPackageFolderName(pair.Value).Count > 0)
                            {
                                PsfJson.JConfig_KnownFolders kf = new JConfig_KnownFolders();
                                kf.id = pair.Key;
                                kf.relativePaths = new List<JConfig_KF_RelativePaths>();
                                PsfJson.JConfig_KF_RelativePaths rp = new JConfig_KF_RelativePaths();
                                rp.Sbase = "";
                                rp.patterns = new List<string>();
                                rp.patterns.Add(FRF_pattern.Text);
                                rp.redirectTargetBase = FRF_redirectTargetBase.Text;
                                rp.IsReadOnly = FRF_IsReadOnly.IsChecked.GetValueOrDefault();
                                kf.relativePaths.Add(rp);

                                fixup.config.frf.knownFolders.Add(kf);
                            }
                        }
                    }
                    else
                    {
                        if (FRF_IsAppDataLocal.IsChecked.GetValueOrDefault())
                        {
                            PsfJson.JConfig_KnownFolders kf = new JConfig_KnownFolders();
                            // "LocalAppData" is used as the known-folder id string, and ".*"
                            // redirects everything beneath it.
                            kf.id = "LocalAppData";
                            kf.relativePaths = new List<JConfig_KF_RelativePaths>();
                            PsfJson.JConfig_KF_RelativePaths rp = new JConfig_KF_RelativePaths();
                            rp.Sbase = "";
                            rp.patterns = new List<string>();
                            rp.patterns.Add(".*");
                            rp.redirectTargetBase = FRF_redirectTargetBase.Text;
                            rp.IsReadOnly = FRF_IsReadOnly.IsChecked.GetValueOrDefault();
                            kf.relativePaths.Add(rp);

                            fixup.config.frf.knownFolders.Add(kf);
                        }
                        if (FRF_IsAppDataRoaming.IsChecked.GetValueOrDefault())
                        {
                            PsfJson.JConfig_KnownFolders kf = new JConfig_KnownFolders();
                            kf.id = "RoamingAppData";
                            kf.relativePaths = new List<JConfig_KF_RelativePaths>();
                            PsfJson.JConfig_KF_RelativePaths rp = new JConfig_KF_RelativePaths();
                            rp.Sbase = "";
                            rp.patterns = new List<string>();
                            // The negative lookahead matches any relative path that does not begin
                            // with "PsfLauncher", so only those paths fall under the redirection
                            // rule.
                            rp.patterns.Add(@"^(?!PsfLauncher)"); // exclude PsfLauncher files from redirecting.  Matters for psexec app.  Not sure why, but issue comes up if this regex exclusion pattern isn't there.
                            rp.redirectTargetBase = FRF_redirectTargetBase.Text;
                            rp.IsReadOnly = FRF_IsReadOnly.IsChecked.GetValueOrDefault();
                            kf.relativePaths.Add(rp);

                            fixup.config.frf.knownFolders.Add(kf);
                        }
                    }


                    // The file-redirection fixup is attached after all of its sections have been
                    // filled, so it sits after the trace fixup when both are enabled.
                    appProcess.fixups.Add(fixup);
                }


                if (InjectMFR.IsChecked.GetValueOrDefault())
                {
                    fixedUpInfo = fixedUpInfo + "MFRFixup.dll ";
                    fixup = new JConfigFixup();
                    fixup.dll = "MFRFixup.dll";
                    fixup.config = new PsfJson.JConfig_FixupConfig();
                    fixup.config.mfr = new PsfJson.JConfig_FixupConfig_MFR();

                    MfrIlvAwareOptions mfrIlvOptions = new MfrIlvAwareOptions();
                    // The combo box index is range-checked against the option list. With no
                    // selection (-1) or an index past the end, ilvAware keeps whatever default the
                    // MFR config object has.
                    if (MfrIlvAwareComboBox.SelectedIndex >= 0 && MfrIlvAwareComboBox.SelectedIndex < mfrIlvOptions.Count)
                    {
                        fixup.config.mfr.ilvAware = mfrIlvOptions[MfrIlvAwareComboBox.SelectedIndex];
                    }

                    MfrOverrideCOWOptions owOptions = new MfrOverrideCOWOptions();
                    // The overrideCow value is chosen by the same index-to-option mapping and the
                    // same range guard as ilvAware.
                    if (OverrideCOWComboBox.SelectedIndex >= 0 && OverrideCOWComboBox.SelectedIndex < owOptions.Count)
                    {
                        fixup.config.mfr.overrideCow = owOptions[OverrideCOWComboBox.SelectedIndex];
                    }

                    // The override lists are created only when something is selected, so an empty
                    // selection leaves them null. Each selected item is read as a string name.
                    if (OverrideTraditionalListBox.SelectedItems.Count > 0)
                    {
                        fixup.config.mfr.overrideTraditionalRedirectionsList = new List<JConfig_FixupConfig_MfrOverrideTraditionalMapping>();
                        foreach (string item in OverrideTraditionalListBox.SelectedItems)
                        {
                            JConfig_FixupConfig_MfrOverrideTraditionalMapping oTrad = new JConfig_FixupConfig_MfrOverrideTraditionalMapping();
                            oTrad.name = item;
                            oTrad.mode = "disabled"; // Currently only option offered
                            fixup.config.mfr.overrideTraditionalRedirectionsList.Add(oTrad);
                        }
                    }


                    if (OverrideLocalListBox.SelectedItems.Count > 0)
                    {
                        fixup.config.mfr.overrideLocalRedirectionsList = new List<JConfig_FixupConfig_MfrOverrideLocalMapping>();
                        foreach (string item in OverrideLocalListBox.SelectedItems)
                        {
                            JConfig_FixupConfig_MfrOverrideLocalMapping oLoc = new JConfig_FixupConfig_MfrOverrideLocalMapping();
                            oLoc.name = item;
                            oLoc.mode = "disabled"; // Currently the only option offered
                            fixup.config.mfr.overrideLocalRedirectionsList.Add(oLoc);
                        }
                    }

                    appProcess.fixups.Add(fixup);
                }


                if (InjectDynamicLibrary.IsChecked.GetValueOrDefault())
                {
                    fixedUpInfo = fixedUpInfo + "DynamicLibraryFixup.dll ";
                    fixup = new JConfigFixup();
                    fixup.dll = "DynamicLibraryFixup.dll";
                    fixup.config = new PsfJson.JConfig_FixupConfig();
                    fixup.config.dynlib = new PsfJson.JConfig_FixupConfig_DynamicLibraries();
                    // forcePackageDllUse is always set to true. The DLL list itself is filled by
                    // AddDllsToDynlib, with UseVFSRef deciding the form of the paths passed to it.
                    fixup.config.dynlib.forcePackageDllUse = true;

                    AddDllsToDynlib(fixup.config.dynlib, UseVFSRef.IsChecked.GetValueOrDefault());

                    appProcess.fixups.Add(fixup);
                }


                if (InjectRegLegacy.IsChecked.GetValueOrDefault())
                {
                    fixedUpInfo = fixedUpInfo + "RegLegacyFixups.dll ";
                    fixup = new JConfigFixup();
                    fixup.dll = "RegLegacyFixups.dll";
                    fixup.config = new PsfJson.JConfig_FixupConfig();
                    fixup.config.reglegacy = new PsfJson.JConfig_FixupConfig_RegLegacyFixups();
                    fixup.config.reglegacy.remediations = new List<JConfig_FixupConfig_RegLegacyFixups_Remediation>();

                    // Each row of the registry config control becomes one remediation that carries
                    // its single pattern wrapped in a one-element list.
                    foreach (var item in UC_RegLegacyConfigInstance.ConfigItems)
                    {
                        JConfig_FixupConfig_RegLegacyFixups_Remediation remed = new JConfig_FixupConfig_RegLegacyFixups_Remediation();
                        remed.type = item.type;
                        remed.hive = item.hive;
                        remed.patterns = new List<string>() { item.pattern };
                        remed.access = item.access;
                        fixup.config.reglegacy.remediations.Add(remed);
                    }

                    // The Java blocker remediation is appended after all user rows. It takes its
                    // version numbers from the control's stored fields rather than from a row.
                    if (UC_RegLegacyConfigInstance.EnableJavaBlocker.IsChecked.GetValueOrDefault())
                    {
                        JConfig_FixupConfig_RegLegacyFixups_Remediation rdd = new JConfig_FixupConfig_RegLegacyFixups_Remediation();
                        rdd.type = JConfig_FixupConfig_RegLegacyFixups_Types.JavaBlocker;
                        rdd.majorVersion = UC_RegLegacyConfigInstance._MajorVersion;
                        rdd.minorVersion = UC_RegLegacyConfigInstance._MinorVersion;
                        rdd.updateVersion = UC_RegLegacyConfigInstance._UpdateVersion;
                        fixup.config.reglegacy.remediations.Add(rdd);
                    }

                    appProcess.fixups.Add(fixup);
                }


                if (InjectEnvVar.IsChecked.GetValueOrDefault())
                {
                    fixedUpInfo = fixedUpInfo + "EnvVarFixup.dll ";
                    fixup = new JConfigFixup();
                    fixup.dll = "EnvVarFixup.dll";
                    fixup.config = new PsfJson.JConfig_FixupConfig();
                    fixup.config.envvar = new PsfJson.JConfig_FixupConfig_EnvVarFixups();
                    // Emits one remediation per analyzed environment variable. The read-only flag
                    // is written as the bool's string form, "True" or "False", and the same value
                    // is applied to every variable.
                    foreach (AnalyzedEnvironmentVariable envvar in _Current_RepackageMsix.analysis.AnalyzedEnvironmentVariableList)
                    {
                        PsfJson.JConfig_FixupConfig_EnvVarFixups_Remediation remed = new JConfig_FixupConfig_EnvVarFixups_Remediation();
                        remed.VariableName = envvar.VariableName;
                        remed.VariableValue = envvar.VariableValue;
                        remed.UseJsonReadOnly = EnvVar_IsReadOnly.IsChecked.GetValueOrDefault().ToString();
                        fixup.config.envvar.remediations.Add(remed);
                    }

                    appProcess.fixups.Add(fixup);
                }


                if (InjectWaitForDebugger.IsChecked.GetValueOrDefault())
                {
                    fixedUpInfo = fixedUpInfo + "WaitForDebuggerFixup.dll ";
                    fixup = new JConfigFixup();
                    fixup.dll = "WaitForDebuggerFixup.dll";
                    fixup.config = new PsfJson.JConfig_FixupConfig();
                    // This fixup is injected with an empty wait-for-debugger config object and has
                    // no options.
                    fixup.config.waitfordebugger = new PsfJson.JConfig_FixupConfig_WaitForDebuggerFixup();

                    appProcess.fixups.Add(fixup);
                }


                // Records in the fix-detail report which DLLs were attached to the catch-all
                // process entry.
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_Fix, "Psf.Json", "Json Process " + appProcess.executable + "  updated with " + fixedUpInfo);
                return appProcess;
            }
            return null;
        }



        /// <summary>
        /// Removes possible source of trouble when starting Json app.json "arguments" section.
        ///
        ///
        /// </summary>
        /// <param name="shortcutArguments"></param>
        /// <returns>CorrectedArguments</returns>
        private string FixupJConfigArguments(string shortcutArguments)
        {
            // The registry-path replacement runs first. The null check then guards the result
            // before the "%*" token is stripped.
            string CorrectedArguments = StaticClass.ReplaceAllRegistryPathWithVFS(shortcutArguments);

            if (CorrectedArguments != null)
            {
                if (CorrectedArguments.Contains(@"%*"))
                {
                    // Removes every "%*" occurrence. For example, "/open %*" becomes "/open " with
                    // its trailing space kept.
                    CorrectedArguments = CorrectedArguments.Replace(@"%*", @"");
                }
            }

            return CorrectedArguments;
        }

        /// <summary>
        /// Creates a skeleton config.json file.  With only the config.psfDebugLevel element created and set to 2.
        /// Puts this file in the temp folder, under the root name of config.json.
        /// Finally, it adds this file to the Ingredients.
        /// 
        /// Once created, other methods can get these created elements (arguments, executable, processes, fixups, fixidups, etc.) and update
        /// the config.json.
        /// </summary>
        /// <returns></returns>
        private string EnsureConfigJsonCreated()
        {
            // Creates the model only once. Later calls return an empty string and leave the
            // existing psfJson, its file and its ingredient untouched.
            if (_Current_RepackageMsix.psfJson == null) // We  haven't bothered, yet
            {
                _Current_RepackageMsix.psfJson = new PsfJson.PsfJson();
                _Current_RepackageMsix.psfJson.jconfig.psfDebugLevel = 2;
                string tpath = _Current_RepackageMsix.GetTempFolder();
                // Appends a trailing backslash when needed, so that "config.json" is joined as a
                // child of the temp folder rather than glued onto its name.
                if (!tpath.EndsWith(@"\"))
                {
                    tpath = tpath + @"\";
                }

                tpath = tpath + "config.json";
                _Current_RepackageMsix.psfJson.OrigFile = tpath; // Saves its location which is needed for Rollups.

                _Current_RepackageMsix.psfJson.WriteFile(tpath); // Writes a skeleton to the temp folder we created.
                // Inserting at index 0 places config.json at the head of the ingredient list
                // rather than appending it.
                _Current_RepackageMsix.ingredients.IngredientList.Insert(0, new Ingredient(tpath, "config.json"));

                return "Config.Json file created and added to the ingredients.";

            }

            return "";
        }





        /// <summary>
        /// Puts the page into its starting state. The script grids are collapsed, and each
        /// Unchecked handler is invoked directly with null sender and arguments to apply its
        /// unchecked layout.
        /// </summary>
        private void SetInitialVisibilitiesAndEnables()
        {
            Grid_StartScript.Visibility = Visibility.Collapsed; // Keep the scripts collapsed and hidden until needed
            Grid_EndScript.Visibility = Visibility.Collapsed;
            UpdateForDebugBuild();
            // UseVFSRef is checked here before the handlers run, which gives AddDllsToDynlib its
            // default of VFS-style references.
            UseVFSRef.IsChecked = true;
            UsePsfFtaCom_Unchecked(null, null);
            InjectTrace_Unchecked(null, null);
            InjectFileRedirection_Unchecked(null, null);
            InjectMFR_Unchecked(null, null);
            InjectDynamicLibrary_Unchecked(null, null);
            InjectRegLegacy_Unchecked(null, null);
            InjectEnvVar_Unchecked(null, null);
            InjectWaitForDebugger_Unchecked(null, null);
            InjectScripts_Unchecked(null, null);

        }



        /// <summary>
        /// Sets the starting values of the text boxes and selectors.
        /// </summary>
        private void SetInitialValues()
        {
            // Script defaults
            // Default timeout of 30 seconds (30,000ms as determined from https://github.com/Microsoft/msix-packaging project like under the "PSF - Remote Debug" document.
            Timeout_StartScript.Text = 30000.ToString();

            // File Redirection Fixup
            FRF_redirectTargetBase.Text = "";

            // MFR Fixup
            MfrIlvAwareComboBox.SelectedIndex = 0;
            // Index 0 selects the first entry of each MFR options list that
            // AddPsfJsonDefaultProcessFixups maps these indexes onto.
            OverrideCOWComboBox.SelectedIndex = 0;
            // An index of -1 clears the list box selection, so no override lists are emitted until
            // the user picks items.
            OverrideTraditionalListBox.SelectedIndex = -1;
            OverrideLocalListBox.SelectedIndex = -1;
        }


        /// <summary>
        /// Builds one application entry from the launcher name, executable and the editor's runtime
        /// check boxes. Arguments and working directory start empty, and the id is run through
        /// ConvertNameToJsonID.
        /// </summary>
        private JConfig_Application CreateJConfigApp(string ExecutableName,
                                                     string LauncherName, string AppId, string MonitorName)
        {
            PsfJson.JConfig_Application jconfigApp = new JConfig_Application(LauncherName);
            jconfigApp.executable = ExecutableName;
            jconfigApp.arguments = "";
            jconfigApp.workingdirectory = "";
            jconfigApp.id = PsfJson.PsfJson.ConvertNameToJsonID(AppId);
            jconfigApp.waitForDebugger = LauncherWaitForDebug.IsChecked.GetValueOrDefault();
            jconfigApp.preventMultipleInstances = RT_PreventMultipleInstances.IsChecked.GetValueOrDefault();
            jconfigApp.terminateChildren = RT_TerminateChildren.IsChecked.GetValueOrDefault();

            // A monitor is attached only when both trace injection and the monitor option are
            // checked, and it always runs as admin.
            if (InjectTrace.IsChecked.GetValueOrDefault())
            {
                if (InjectMonitor.IsChecked.GetValueOrDefault())
                {
                    jconfigApp.monitor = new PsfJson.JConfig_Monitor();
                    jconfigApp.monitor.executable = MonitorName;
                    jconfigApp.monitor.asadmin = true;
                }
            }



            // All script settings are skipped unless script injection is enabled. Start and end
            // scripts are then included independently, each by its own check box.
            if (InjectScripts.IsChecked.GetValueOrDefault())
            {
                if (StopOnScriptError.IsChecked.GetValueOrDefault())
                {
                    jconfigApp.stopOnScriptError = true;
                }
                else
                {
                    jconfigApp.stopOnScriptError = false;
                }


                if (ExecuteScriptByPassMode.IsChecked.GetValueOrDefault())
                {
                    // The bypass flag is stored as literal PowerShell argument text, or as an
                    // empty string when the box is unchecked.
                    jconfigApp.scriptExecutionMode = "-ExecutionPolicy ByPass";
                }
                else
                {
                    jconfigApp.scriptExecutionMode = "";
                }


                if (Check_StartScript.IsChecked.GetValueOrDefault())
                {
                    jconfigApp.startScript = new JConfig_StartScript();

                    if (RunInVirtualEnvironment_StartScript.IsChecked.GetValueOrDefault())
                    {
                        jconfigApp.startScript.runInVirtualEnvironment = true;
                    }
                    else
                    {
                        jconfigApp.startScript.runInVirtualEnvironment = false;
                    }


                    if (RunOnce_StartScript.IsChecked.GetValueOrDefault())
                    {
                        jconfigApp.startScript.runOnce = true;
                    }
                    else
                    {
                        jconfigApp.startScript.runOnce = false;
                    }


                    jconfigApp.startScript.scriptArguments = ScriptArguments_StartScript.Text;
                    // Quotes are removed and the temp folder root is stripped, so the stored
                    // script path is relative to the package rather than to the build machine's
                    // temp location.
                    string spath = DeQuote(ScriptPath_StartScript.Text);
                    spath = RemoveTempRoot(spath);
                    jconfigApp.startScript.scriptPath = spath;


                    if (ShowWindow_StartScript.IsChecked.GetValueOrDefault())
                    {
                        jconfigApp.startScript.showWindow = true;
                    }
                    else
                    {
                        jconfigApp.startScript.showWindow = false;
                    }


                    if (Wait_StartScript.IsChecked.GetValueOrDefault())
                    {
                        jconfigApp.startScript.wait = true;
                        // The timeout text is parsed as an unsigned number of milliseconds. Empty,
                        // non-numeric, negative or oversized text throws and falls back to 0. For
                        // example, "30000" gives 30000, while "-5" gives 0.
                        try
                        {
                            jconfigApp.startScript.timeout = Convert.ToUInt32(Timeout_StartScript.Text);
                        }
                        catch
                        {
                            jconfigApp.startScript.timeout = 0;
                            // Let it go and write things out then correct issues later
                        }
                    }
                    else
                    {
                        jconfigApp.startScript.wait = false;
                    }
                }



                // The end script mirrors the start script's fields but has no wait or timeout
                // settings.
                if (Check_EndScript.IsChecked.GetValueOrDefault())
                {
                    jconfigApp.endScript = new JConfig_EndScript();

                    if (RunInVirtualEnvironment_EndScript.IsChecked.GetValueOrDefault())
                    {
                        jconfigApp.endScript.runInVirtualEnvironment = true;
                    }
                    else
                    {
                        jconfigApp.endScript.runInVirtualEnvironment = false;
                    }


                    if (RunOnce_EndScript.IsChecked.GetValueOrDefault())
                    {
                        jconfigApp.endScript.runOnce = true;
                    }
                    else
                    {
                        jconfigApp.endScript.runOnce = false;
                    }


                    jconfigApp.endScript.scriptArguments = ScriptArguments_EndScript.Text;
                    jconfigApp.endScript.scriptPath = ScriptPath_EndScript.Text;

                    // The path is cleaned the same way as the start script path, and the cleaned
                    // value replaces the raw text assigned just above.
                    string spath = DeQuote(ScriptPath_EndScript.Text);
                    spath = RemoveTempRoot(spath);
                    jconfigApp.endScript.scriptPath = spath;


                    if (ShowWindow_EndScript.IsChecked.GetValueOrDefault())
                    {
                        jconfigApp.endScript.showWindow = true;
                    }
                    else
                    {
                        jconfigApp.endScript.showWindow = false;
                    }
                }
            }


            return jconfigApp;
        }




        /// <summary>
        /// Adds a file to the package under the relative path given by filename, copying it from
        /// SourceFilename into the temp folder. It returns a message when a file was added and an
        /// empty string in every other case.
        /// </summary>
        private string InjectThis(string filename, string SourceFilename)
        {
            string res = "";

            try
            {
                RepackageMsix.Ingredient PreIng = null;
                PreIng = _Current_RepackageMsix.ingredients.FindIngredientByPackageName(filename);
                // If an ingredient with this package name already exists, nothing is copied and
                // the result stays empty.
                if (PreIng == null)
                {
                    FileInfo file = new FileInfo(SourceFilename);
                    if (file.Exists)
                    {
                        // Creates each intermediate folder of the relative path under the temp
                        // folder. For example, "VFS\SystemX86\a.dll" ensures that temp\VFS and
                        // temp\VFS\SystemX86 exist, and leaves out the final file segment.
                        if (filename.Contains(@"\"))
                        {
                            string[] fnSplit = filename.Split('\\');
                            string pkgPath = _Current_RepackageMsix.GetTempFolder();
                            for (int ix = 0; ix < fnSplit.Length - 1; ix++)
                            {
                                pkgPath += @"\" + fnSplit[ix];
                                DirectoryInfo dirOut = new DirectoryInfo(pkgPath);
                                if (!dirOut.Exists)
                                {
                                    dirOut.Create();
                                }
                            }
                        }

                        // CopyTo without an overwrite flag throws when the target file already
                        // exists. That exception lands in the catch below, is logged, and leaves
                        // no new ingredient.
                        file.CopyTo(_Current_RepackageMsix.GetTempFolder() + @"\" + filename);
                        PreIng = new Ingredient(_Current_RepackageMsix.GetTempFolder() + @"\" + filename, filename);
                        _Current_RepackageMsix.ingredients.AddToList(PreIng);
                        res += @"Add file to ingredients " + PreIng.PackageName;
                    }
                    else
                    {
                        // A missing source file is logged to the event log and produces no
                        // ingredient and an empty result.
                        RepackageMsix.RepackageMsix.DumpToEventlog(1, @"ZalsaTia failure applying missing Psf Component: " + SourceFilename, (int)RepackageMsix.RepackageMsix.TMEventIDs.GeneralError);
                    }
                }
            }
            catch (Exception err)
            {
                RepackageMsix.RepackageMsix.DumpToEventlog(1, @"ZalsaTia Exception applying Psf Component: " + err.Message, (int)RepackageMsix.RepackageMsix.TMEventIDs.GeneralError);
            }

            return res;
        }

        /// <summary>
        /// First checks by package file name, then delegates to InjectThis, which performs its own
        /// lookup by package name before copying.
        /// </summary>
        private string InjectToVfsSys(string RelativePathFilename, string SourceFilename)
        {
            string res = "";
            if (_Current_RepackageMsix.FindIngredient_ByPackageFileName(RelativePathFilename) == null)
            {
                res += InjectThis(RelativePathFilename, SourceFilename);
            }
            return res;
        }

        private string InjectToSystemX86(string filename, string SourceFilename)
        {
            // Maps a bare file name into the package's 32-bit system folder, giving
            // "VFS\SystemX86\" plus the file name.
            return InjectToVfsSys(@"VFS\SystemX86\" + filename, SourceFilename);
        }

        private string InjectToSystemX64(string filename, string SourceFilename)
        {
            // Maps a bare file name into the package's 64-bit system folder, giving
            // "VFS\SystemX64\" plus the file name.
            return InjectToVfsSys(@"VFS\SystemX64\" + filename, SourceFilename);
        }

        /// <summary>
        /// Method to find the original group folder, if the path supplied is beneath it.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string FindOriginalGroupFolder(string path)
        {
            string GroupFolder = null;
            // Returns the third backslash-separated segment only when the path has more than three
            // segments. For example, "VFS\AppVPackageDrive\ModA\x.dll" gives "ModA", while
            // "VFS\AppVPackageDrive\x.dll" gives null.
            string[] parts = path.Split('\\');
            if (parts.Length > 3)
            {
                GroupFolder = parts[2];
            }
            return GroupFolder;
        }


        /// <summary>
        /// Check whether the package relative path is one of the standard OS component executables.
        /// </summary>
        /// <param name="pkgname"></param>
        /// <returns></returns>
        private bool IsStandardOsComponentExe(string pkgname)
        {
            // Each comparison lowercases the input, so matching is case-insensitive against ten
            // fixed VFS paths, and any other path returns false. pkgname must not be null, or
            // ToLower throws.
            if (pkgname.ToLower().Equals(@"vfs\systemx64\windowspowershell\v1.0\powershell.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\systemx64\cmd.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\systemx86\cmd.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\systemx64\notepad.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\windows\explorer.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\windows\hh.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\windows\notepad.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\windows\regedit.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\windows\winhlp32.exe"))
            {
                return true;
            }
            if (pkgname.ToLower().Equals(@"vfs\windows\write.exe"))
            {
                return true;
            }

            return false;
        }
    }
}
