/*
 * Inspects a package being repackaged and records findings as AnalyzedIssue entries. App Paths
 * registry keys become LoaderSearchOrder or execution-alias issues, and the placement of DLLs may
 * trigger a DynamicLibraryFixup suggestion. Services, embedded .appx/.msix files, ETW .man files
 * and firewall rules are each checked against the manifest. Every method reads the manifest object
 * tree, the _Ingredients file list or _VRegistry, and files its results through the
 * OrderedAddToRecommendedList, OrderedAddToOptionalList and OrderedAddToUnfixableList helpers. The
 * App Paths code also reads AnalyzedIssueRecommendedList back, so LoaderSearchOrder folders queued
 * earlier change what later keys get, measured against a threshold of five.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepackageMsix.IPackage.Desktop;
using RepackageMsix.IPackage.Desktop6;
using RepackageMsix.IPackage.Uap6;
using RepackageMsix.Statics;
using System.IO;
using ZalsaTia;
using PsfJson;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Walks each subkey of the App Paths key passed in. A subkey's default value is taken as
        /// an executable path and its optional Path value as a directory list. The Path value
        /// drives the LoaderSearchOrder analysis and the default value drives the execution-alias
        /// analysis. The two run independently for each subkey, so one key can yield issues of both
        /// kinds.
        /// </summary>
        private void Process_AppPathsKeys(AppXManifest currentAppXManifest, VRegKey kAppPaths)
        {
            // Counts the LoaderSearchOrder entries already in the manifest. It is read once,
            // because this method never changes the manifest.
            int CountCurLSO = this.CountCurrentLSO(currentAppXManifest);
            // Counts the directories already queued in fixable LoaderSearchOrder issues. Unlike
            // CountCurLSO, this grows inside the loop as each key adds its directories, so a key
            // processed later can reach the threshold that an earlier one did not.
            int CountFolders = this.CountCurrentAppPathFoldersToLSOFixable();
            foreach (VRegKey kExe in kAppPaths.SubKeys)
            {

                // Keys without a Path value skip the LoaderSearchOrder part but still reach the
                // executable check further down.
                VRegItem iiPath = kExe.FindSubItem("Path");
                if (iiPath != null)
                {

                    // First Process the path in case there is no Exe
                    AnalyzedAppPath analyzedAppPath = new AnalyzedAppPath(
                        kExe.DefaultValueString,
                        kExe.KeyName,
                        StaticClass.Reg_DataArrayToString(iiPath.Data),
                        null);

                    // A Path value that yields no directories produces no LoaderSearchOrder issue
                    // of any kind, not even an unfixable one.
                    if (analyzedAppPath.Directories.Count > 0)
                    {
                        // Reduced to the executable's own folder so it can be compared with each
                        // directory. For example, a value of A\B\app.exe becomes A\B before
                        // conversion. A value with no backslash gives an empty string, which then
                        // matches no non-empty folder.
                        string packExeDir = analyzedAppPath.VariablizedRelativePackagePath;

                        if (packExeDir.Contains("\\"))
                        {
                            packExeDir = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(packExeDir.Substring(0, packExeDir.LastIndexOf("\\")));
                        }
                        else
                        {
                            packExeDir = "";
                        }

                        // Per-key counters. The first counts ordinary candidates. The second
                        // counts the executable's own folder, which IsFolderNotACandidateForLSO
                        // rejects but which is still flagged as a lower-priority candidate.
                        int CntFoldersToBeFixedCount = 0;
                        int CntLowPriorityFoldersToBeFixedCount = 0;
                        foreach (AppPathDirectory apd in analyzedAppPath.Directories)
                        {
                            // Directories already listed in a queued fixable issue are skipped
                            // with no flags set and are not counted, so two keys sharing a folder
                            // raise it only once. This compares the raw Directory string, whereas
                            // the checks below use the converted form.
                            if (!this.IsFolderAlreadyInCountCurrentAppPathsToLSOFixable(apd.Directory))
                            {
                                // Check is the Directory in the Ingredients List
                                string analyzedFolder = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(apd.Directory);

                                // Only folders that exist among the package files can become
                                // candidates; any other folder is marked as outside the package.
                                if (_Ingredients.FindIfFolderIsInIngredients(analyzedFolder))
                                {
                                    apd.IsInPackage = true;
                                    // A folder equal to packExeDir gets IsCandidateForLSO false
                                    // from the helper and IsLowPriorityCandidateForLSO true from
                                    // the next test, so it lands in the second counter rather than
                                    // the first.
                                    apd.IsCandidateForLSO = !this.IsFolderNotACandidateForLSO(analyzedFolder, packExeDir);
                                    if (packExeDir.Equals(analyzedFolder, StringComparison.OrdinalIgnoreCase))
                                    {
                                        apd.IsLowPriorityCandidateForLSO = true;
                                    }
                                }
                                else
                                {
                                    apd.IsInPackage = false;
                                    apd.IsCandidateForLSO = false;
                                }

                                //Check if the Directory is inthc current LSO
                                if (this.IsFolderAlreadyInCurrentLSO(currentAppXManifest, analyzedFolder))
                                {
                                    apd.IsInLSO = true;
                                }
                                else
                                {
                                    apd.IsInLSO = false;
                                }

                                // A directory counts only if it is in the package and not already
                                // in the manifest's LoaderSearchOrder. The else branch is what
                                // picks up the executable's own folder.
                                if (apd.IsCandidateForLSO && apd.IsInPackage && !apd.IsInLSO)
                                {
                                    CntFoldersToBeFixedCount++;
                                }
                                else if (apd.IsLowPriorityCandidateForLSO && apd.IsInPackage && !apd.IsInLSO)
                                {
                                    CntLowPriorityFoldersToBeFixedCount++;
                                }

                            }
                        }

                        // The threshold is tested before the per-key counters, so once it is
                        // reached every key with directories is reported as unfixable, whether or
                        // not any of its folders needed fixing. Example: three manifest entries
                        // plus two queued folders give 3 + 2 = 5 and take the second branch.
                        if (CountCurLSO >= 5)
                        {
                            analyzedAppPath.IsNotFixable = true;
                            analyzedAppPath.WhyNotFixable = "Too many LoaderSearchOrder entries already exist.";
                            AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable, analyzedAppPath);
                            this.OrderedAddToUnfixableList(analyzedIssue);
                        }
                        else if ((CountCurLSO + CountFolders) >= 5)
                        {

                            analyzedAppPath.IsNotFixable = true;
                            analyzedAppPath.WhyNotFixable = "Too many LoaderSearchOrder entries are in line to be processed.";
                            AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable, analyzedAppPath);
                            this.OrderedAddToUnfixableList(analyzedIssue);
                        }
                        else if (CntFoldersToBeFixedCount > 0 || CntLowPriorityFoldersToBeFixedCount > 0)
                        {
                            // Stays true only if the recommended list holds no fixable
                            // LoaderSearchOrder issue yet. In that case a new issue is created
                            // below; otherwise this key is folded into the existing issue.
                            bool ThisIssueAlreadyProcessed = true;
                            foreach (AnalyzedIssue a in AnalyzedIssueRecommendedList)
                            {
                                if (a.IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable)
                                {
                                    bool thisExeAlreadyAdded = false;
                                    // An executable already present, compared by ExeName ignoring
                                    // case, is not added twice, and its directories are not
                                    // counted again.
                                    foreach (AnalyzedAppPath x in a.Analyzed_AppPaths_Dll_IssueListFixable)
                                    {
                                        if (x.ExeName.Equals(analyzedAppPath.ExeName, StringComparison.OrdinalIgnoreCase))
                                        {
                                            thisExeAlreadyAdded = true;
                                        }
                                    }
                                    if (!thisExeAlreadyAdded)
                                    {
                                        a.Analyzed_AppPaths_Dll_IssueListFixable.Add(analyzedAppPath);
                                        // All directories of the key are added to the running
                                        // total, not only those counted as needing a fix.
                                        CountFolders += analyzedAppPath.Directories.Count;
                                    }
                                    // Set for every matching issue, even when the executable was
                                    // already there, so no second issue of this type is created.
                                    ThisIssueAlreadyProcessed = false;
                                }
                            }
                            if (ThisIssueAlreadyProcessed)
                            {
                                AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable, analyzedAppPath);
                                analyzedIssue.IssueNotFixableAtCurrent = false;
                                // Without a DynamicLibraryFixup in the package, the new issue goes
                                // straight to the recommended list. With one, it goes to the
                                // optional list only when CountCurLSO plus CountFolders has
                                // reached five, and to the recommended list otherwise.
                                if (!this.DoesPackageHaveDynamicLibraryFixup())
                                {
                                    this.OrderedAddToRecommendedList(analyzedIssue);
                                }
                                else if (CountCurLSO + CountFolders >= 5)
                                {
                                    analyzedAppPath.WhyInOptionalFixable = "This issue was moved to Optional fixes due to DynamixLibraryFixup being present in the package.";
                                    this.OrderedAddToOptionalList(analyzedIssue);
                                }
                                else
                                {
                                    this.OrderedAddToRecommendedList(analyzedIssue);
                                }
                                // Keeps the running total in step with the new issue, so the
                                // threshold test for the next key includes these directories.
                                CountFolders += analyzedAppPath.Directories.Count;
                            }

                        }
                    }
                }

                // Check for Exe Files
                string s = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(kExe.DefaultValueString);
                // Runs for every subkey, whether or not it had a Path value. An empty converted
                // default value skips the executable check.
                if (s != null && s.Length > 0)
                {
                    // Doubled backslashes are collapsed, so a path such as A\\B becomes A\B before
                    // the comparisons below.
                    s = s.Replace(@"\\", @"\");

                    // Remove if is founf in Manifest AppExecutionAlias Extension Area
                    bool IsAlreadyAnAppExecutionAlias = false;
                    // The executable counts as already aliased when an application declares a uap3
                    // or uap5 windows.appExecutionAlias extension, and either its Executable
                    // contains PsfLauncher or its Executable occurs inside s. Both text tests and
                    // the category test are case-sensitive.
                    if (currentAppXManifest.IManifestPackage != null && currentAppXManifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (global::RepackageMsix.IPackage.Foundation.Application a in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            if (a.Executable.Contains("PsfLauncher") || s.Contains(a.Executable))
                            {
                                if (a.Extensions != null)
                                {
                                    if (a.Extensions.Uap3_ExtensionsList != null)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Uap3.ApplicationExtension aee3 in a.Extensions.Uap3_ExtensionsList)
                                        {
                                            if (aee3.Category.Equals("windows.appExecutionAlias"))
                                            {
                                                IsAlreadyAnAppExecutionAlias = true;
                                                // Leaves only the extension loop. The application
                                                // loop keeps running, but the flag stays true.
                                                break;
                                            }
                                        }
                                    }
                                    if (a.Extensions.Uap5_ExtensionsList != null)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Uap5.ApplicationExtension aee5 in a.Extensions.Uap5_ExtensionsList)
                                        {
                                            if (aee5.Category.Equals("windows.appExecutionAlias"))
                                            {
                                                IsAlreadyAnAppExecutionAlias = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Executables that already have an alias produce no issue at all.
                    if (!IsAlreadyAnAppExecutionAlias)
                    {
                        AnalyzedAppPath analyzedAppPath = new AnalyzedAppPath(
                            kExe.DefaultValueString,
                            kExe.KeyName,
                            s,
                            null);

                        bool RemoveRecommendationWarnings = false;
                        // The executable is looked up by its VFS package name. If no package file
                        // matches, it is first marked unfixable and then given two chances below
                        // to be treated as fixable again.
                        if (_Ingredients.FindIngredientByPackageName(StaticClass.ReplaceRegistryPathWithVFS(s)) == null)
                        {
                            RemoveRecommendationWarnings = true;
                            analyzedAppPath.IsNotFixable = true;
                            analyzedAppPath.WhyNotFixable = "Executable is not in package.";

                            if (currentAppXManifest.IManifestPackage.man_Applications != null)
                            {
                                //Perhaps we are analysing a manifest after augmenting by story 4755 where we might already have included application addin in the main exe
                                foreach (global::RepackageMsix.IPackage.Foundation.Application a in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                {
                                    // An application whose Executable ends with s (case-sensitive)
                                    // counts as a match. Only the reason text is cleared;
                                    // IsNotFixable keeps the value set above.
                                    if (a.Executable.EndsWith(s))
                                    {
                                        RemoveRecommendationWarnings = false;
                                        analyzedAppPath.WhyNotFixable = null;
                                        break;
                                    }
                                }
                                // Second chance: when a PSF configuration is loaded, a non-null
                                // result from GetJsonAppUltimateTarget for s has the same effect
                                // as a manifest match.
                                if (RemoveRecommendationWarnings && _Current_PsfJson != null)
                                {
                                    var appUltimateTarget = StaticClass.GetJsonAppUltimateTarget(_Current_PsfJson, s);
                                    if (appUltimateTarget != null)
                                    {
                                        RemoveRecommendationWarnings = false;
                                        analyzedAppPath.WhyNotFixable = null;
                                    }
                                }
                            }
                        }

                        // Executables found in the package, or matched above, go into the
                        // recommended execution-alias issue; all others go into the unfixable one.
                        if (!RemoveRecommendationWarnings)
                        {
                            bool ThisIssueAlreadyProcessed = true;
                            // The path is appended to every existing issue of this type. Unlike
                            // the LoaderSearchOrder branch, there is no check by executable name,
                            // so the same key processed again is added again.
                            foreach (AnalyzedIssue a in AnalyzedIssueRecommendedList)
                            {
                                if (a.IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable)
                                {
                                    a.Analyzed_AppPaths_Exe_IssueList.Add(analyzedAppPath);
                                    ThisIssueAlreadyProcessed = false;
                                }
                            }
                            if (ThisIssueAlreadyProcessed)
                            {
                                AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable, analyzedAppPath);
                                this.OrderedAddToRecommendedList(analyzedIssue);
                            }
                        }
                        else
                        {
                            bool ThisIssueAlreadyProcessed = true;
                            // Same pattern for the unfixable side: existing issues of this type in
                            // AnalyzedIssueUnfixedInfoList are extended, and a new one is filed
                            // only when none was found there.
                            foreach (AnalyzedIssue a in AnalyzedIssueUnfixedInfoList)
                            {
                                if (a.IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasUnFixable)
                                {
                                    a.Analyzed_AppPaths_Exe_IssueList.Add(analyzedAppPath);
                                    ThisIssueAlreadyProcessed = false;
                                }
                            }
                            if (ThisIssueAlreadyProcessed)
                            {
                                AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasUnFixable, analyzedAppPath);
                                this.OrderedAddToUnfixableList(analyzedIssue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a folder is not to be proposed for LoaderSearchOrder: it is empty,
        /// lies under a system or Windows VFS folder, or equals the executable's own folder. The
        /// folder is upper-cased and searched for VFS\SYSTEM or VFS\WINDOWS anywhere, so
        /// VFS\SystemX86\Lib and VFS\Windows\x both return true. A null second argument leaves only
        /// the first test in effect.
        /// </summary>
        private bool IsFolderNotACandidateForLSO(string relativeFolderName, string exeRelativeCurrentWorkingDirectory)
        {
            if (relativeFolderName == null || relativeFolderName.Length == 0 ||
                relativeFolderName.ToUpper().Contains(@"VFS\SYSTEM") ||
                relativeFolderName.ToUpper().Contains(@"VFS\WINDOWS"))
            {
                return true;
            }
            if (exeRelativeCurrentWorkingDirectory != null)
            {
                // Case-insensitive, so VFS\App and vfs\app count as the same folder.
                if (relativeFolderName.Equals(exeRelativeCurrentWorkingDirectory, StringComparison.OrdinalIgnoreCase))
                { return true; }
            }
            else
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Sums the LoaderSearchPathEntry items across every uap6 windows.loaderSearchPathOverride
        /// package extension. A null manifest or no package extensions gives 0, and the category
        /// match is case-sensitive.
        /// </summary>
        private int CountCurrentLSO(AppXManifest currentAppXManifest)
        {
            int retStat = 0;

            if (currentAppXManifest != null && currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
            {
                foreach (global::RepackageMsix.IPackage.Uap6.PackageExtension a in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6)
                {
                    if (a.Category.Equals("windows.loaderSearchPathOverride") && a.loaderSearchPathOverride != null)
                    {
                        foreach (global::RepackageMsix.IPackage.Uap6.LoaderSearchPathEntry b in a.loaderSearchPathOverride.LoaderSearchPathEntryList)
                        {
                            retStat++;
                        }
                    }
                }
            }
            return retStat;
        }

        /// <summary>
        /// Returns true on the first entry whose FolderPath equals folderName ignoring case. No
        /// conversion is done here, so folderName must already be in the form the manifest stores.
        /// </summary>
        private bool IsFolderAlreadyInCurrentLSO(AppXManifest currentAppXManifest, string folderName)
        {
            if (currentAppXManifest != null && currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
            {
                foreach (global::RepackageMsix.IPackage.Uap6.PackageExtension a in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6)
                {
                    if (a.Category.Equals("windows.loaderSearchPathOverride") && a.loaderSearchPathOverride != null)
                    {
                        foreach (global::RepackageMsix.IPackage.Uap6.LoaderSearchPathEntry b in a.loaderSearchPathOverride.LoaderSearchPathEntryList)
                        {
                            if (b.FolderPath.Equals(folderName, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the directories of every AnalyzedAppPath in every fixable LoaderSearchOrder issue
        /// on the recommended list. Issues placed on the optional or unfixable list are not
        /// counted, and a directory shared by two paths counts twice.
        /// </summary>
        private int CountCurrentAppPathFoldersToLSOFixable()
        {
            int retStat = 0;
            foreach (AnalyzedIssue x in AnalyzedIssueRecommendedList)
            {
                if (x.IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable)
                {
                    foreach (AnalyzedAppPath y in x.Analyzed_AppPaths_Dll_IssueListFixable)
                    {
                        foreach (AppPathDirectory z in y.Directories)
                        {
                            retStat++;
                        }
                    }
                }
            }
            return retStat;
        }

        /// <summary>
        /// Same walk as the counter above, returning true as soon as any queued directory equals
        /// folderName ignoring case.
        /// </summary>
        private bool IsFolderAlreadyInCountCurrentAppPathsToLSOFixable(string folderName)
        {
            foreach (AnalyzedIssue x in AnalyzedIssueRecommendedList)
            {
                if (x.IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable)
                {
                    foreach (AnalyzedAppPath y in x.Analyzed_AppPaths_Dll_IssueListFixable)
                    {
                        foreach (AppPathDirectory z in y.Directories)
                        {
                            if (z.Directory.Equals(folderName, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Decides from where the package's DLLs sit whether DynamicLibraryFixup should be
        /// suggested. It does nothing if a DLL-related reason is already recorded, and it stops at
        /// the first DLL that calls for the suggestion.
        /// </summary>
        private void Analyze_DllPaths(AppXManifest currentAppXManifest)
        {
            bool ShouldRecomendDllPatches = false;

            if (AnalyzedReasonsYouNeedThePsf.Reasons_Dll.Items.Count == 0)
            {
                foreach (AnalyzedDll a in AnalyzedDllList)
                {
                    // A DLL under VFS, but not directly inside VFS\Windows, VFS\SystemX64 or
                    // VFS\SystemX86, is checked against LoaderSearchOrder. For example,
                    // VFS\SystemX86\a.dll is ignored, while VFS\SystemX86\sub\a.dll and
                    // VFS\ProgramFilesX86\App\a.dll are checked.
                    if (a.ingredient.PackageName.StartsWith(@"VFS\") &&
                        !this.FilePathIsDirectlyInRelativeFolder(a.ingredient.PackageName, @"VFS\Windows") &&
                        !this.FilePathIsDirectlyInRelativeFolder(a.ingredient.PackageName, @"VFS\SystemX64") &&
                        !this.FilePathIsDirectlyInRelativeFolder(a.ingredient.PackageName, @"VFS\SystemX86"))
                    {
                        // The lookup passes the DLL's folder, the part before the last backslash.
                        // A DLL is skipped only when an LSO entry's FolderPath equals that
                        // folder.
                        if (this.IsFolderAlreadyInCurrentLSO(currentAppXManifest, a.ingredient.PackageName.Substring(0, a.ingredient.PackageName.LastIndexOf(@"\"))))
                        {
                            // The folder already has a LoaderSearchOrder entry, so the scan moves
                            // on to the next DLL.
                            continue;
                        }
                        else
                        {
                            ShouldRecomendDllPatches = true;
                            break;
                        }
                    }
                    else if (!a.ingredient.PackageName.StartsWith(@"VFS\") && a.ingredient.PackageName.Contains(@"\"))
                    {
                        // A DLL outside VFS in a subfolder, such as bin\a.dll, always triggers the
                        // suggestion. A DLL at the package root, with no backslash, triggers
                        // nothing.
                        ShouldRecomendDllPatches = true;
                        break;
                    }
                }
                if (ShouldRecomendDllPatches)
                {
                    // Records the reason and sets Suggest_DynamicLibraryFixup. When no DLL
                    // qualifies, neither changes.
                    AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Recommend_DynDll, "Recommend DynamicLibraryFixup due to dll folders.");
                    Suggest_DynamicLibraryFixup = true;
                }
            }
        }

        /// <summary>
        /// Returns true when path starts with relativePath (ignoring case) and the rest contains no
        /// further backslash. The character right after the prefix is skipped before the search.
        /// Example: VFS\Windows\a.dll with VFS\Windows leaves a.dll and returns true, while
        /// VFS\Windows\x\a.dll leaves x\a.dll and returns false.
        /// </summary>
        private bool FilePathIsDirectlyInRelativeFolder(string path, string relativePath)
        {
            if (path.StartsWith(relativePath, StringComparison.OrdinalIgnoreCase) && path.Length > relativePath.Length && !path.Substring(relativePath.Length + 1).Contains(@"\"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Records every service declared by a desktop6 windows.service or
        /// Windows.FullTrustApplication extension in AnalyzedServiceList, together with the
        /// extension's Executable and the service's Arguments. Each service whose arguments contain
        /// [{ also gets its own recommended issue. An exception stops the scan, keeps the entries
        /// added so far, and is logged rather than rethrown.
        /// </summary>
        private void Analyze_Services(AppXManifest currentAppXManifest)
        {
            try
            {
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (global::RepackageMsix.IPackage.Foundation.Application a in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (a.Extensions != null)
                        {
                            foreach (global::RepackageMsix.IPackage.Desktop6.ApplicationExtension ae in a.Extensions.Desktop6_ExtensionsList)
                            {
                                // Both category strings are compared case-sensitively.
                                if (ae.Category.Equals("windows.service") || ae.Category.Equals("Windows.FullTrustApplication"))
                                {
                                    foreach (global::RepackageMsix.IPackage.Desktop6.Service s in ae.ServiceList)
                                    {
                                        AnalyzedServiceList.Add(new AnalyzedService(s, ae.Executable, s.Arguments));
                                        if (s.Arguments != null && s.Arguments.Contains("[{"))
                                        {
                                            AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment, s);
                                            this.OrderedAddToRecommendedList(analyzedIssue);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The package name for the log entry comes from _Current_AppXManifest, not from
                // the parameter.
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Services", e.Message);
            }
        }

        /// <summary>
        /// Rebuilds AnalyzedAppXMsixFilesInPackageLists from scratch, sorting package files ending
        /// in .appx or .msix (any case) into separate lists. If either list is non-empty, one
        /// unfixable issue carrying both lists is filed.
        /// </summary>
        private void Analyze_MSIXAPPX_FilesDetectedInPackage(Ingredients ingredients)
        {
            int appxMsixAppxCount = 0;
            int appxMsixMsixCount = 0;
            AnalyzedAppXMsixFilesInPackageLists.Clear();

            foreach (Ingredient a in ingredients.IngredientList)
            {
                if (a.PackageName.EndsWith(".appx", StringComparison.OrdinalIgnoreCase))
                {
                    AnalyzedAppXMsixFileInPackage appProc = new AnalyzedAppXMsixFileInPackage(a.PackageName);
                    AnalyzedAppXMsixFilesInPackageLists.AnalyzedAppXFileInPackageList.Add(appProc);
                    appxMsixAppxCount++;
                }
                else if (a.PackageName.EndsWith(".msix", StringComparison.OrdinalIgnoreCase))
                {
                    AnalyzedAppXMsixFileInPackage appProc = new AnalyzedAppXMsixFileInPackage(a.PackageName);
                    AnalyzedAppXMsixFilesInPackageLists.AnalyzedMsixFileInPackageList.Add(appProc);
                    appxMsixMsixCount++;
                }
            }
            if (appxMsixAppxCount > 0 || appxMsixMsixCount > 0)
            {
                AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_MSIXAPPX_FileDetectedInPackage, AnalyzedAppXMsixFilesInPackageLists);
                analyzedIssue.IssueNotFixableAtCurrent = true;
                analyzedIssue.WhyIssueNotFixable = "Manual merging of the packages may be required.";
                this.OrderedAddToUnfixableList(analyzedIssue);
            }
        }

        /// <summary>
        /// Looks for ETW .man files among the package files and checks whether each file's provider
        /// GUID is declared in a desktop8 windows.eventTracing package extension. One unfixable
        /// issue is filed when at least one file lacks a declaration. That issue carries the whole
        /// list, including files that do have one.
        /// </summary>
        private void Analyze_EtwManifests()
        {
            try
            {
                int cntAnalyzedEventHandlerManFileList = 0;
                foreach (Ingredient a in _Ingredients.IngredientList)
                {
                    // Lower-casing first makes the .man test case-insensitive.
                    if (a.PackageName.ToLower().EndsWith(".man"))
                    {
                        AnalyzedEventHandlerManFile analyzedEventHandlerManFile = new AnalyzedEventHandlerManFile(a.SourceName, a.PackageName);
                        // Files whose ManFileNameSource comes back null are dropped: they are
                        // neither listed nor counted.
                        if (analyzedEventHandlerManFile.ManFileNameSource != null)
                        {
                            if (_Current_AppXManifest.IManifestPackage.man_PackageExtensions != null)
                            {
                                // A failure while matching one file is logged. The file is still
                                // added to the list below, with HasManifestEntry as it was left.
                                try
                                {
                                    foreach (global::RepackageMsix.IPackage.Desktop8.PackageExtension pe in _Current_AppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Desktop8)
                                    {
                                        if (pe.Category.Equals("windows.eventTracing") && pe.eventTracing != null)
                                        {
                                            foreach (global::RepackageMsix.IPackage.Desktop8.Provider pr in pe.eventTracing.ProviderList)
                                            {
                                                // Provider Id and the parsed GUID are compared
                                                // ignoring case. The break ends only the provider
                                                // loop.
                                                if (pr.Id.Equals(analyzedEventHandlerManFile.Provider.GUID, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    analyzedEventHandlerManFile.HasManifestEntry = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing ETW Manifest", e.Message);
                                }
                            }
                            // AnalyzedEventHandlerManFileList is not cleared in this method, so
                            // entries accumulate across calls and the Count test below covers them
                            // too.
                            AnalyzedEventHandlerManFileList.Add(analyzedEventHandlerManFile);
                            if (!analyzedEventHandlerManFile.HasManifestEntry)
                            {
                                cntAnalyzedEventHandlerManFileList++;
                            }
                        }
                    }
                }
                if (AnalyzedEventHandlerManFileList.Count > 0 && cntAnalyzedEventHandlerManFileList > 0)
                {
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_EventProvider_NeedingManifestSupport, AnalyzedEventHandlerManFileList);
                    analyzedIssue.IssueNotFixableAtCurrent = true;
                    analyzedIssue.WhyIssueNotFixable = "Requires the inclusion of a shim file not publicly available at this time.";
                    this.OrderedAddToUnfixableList(analyzedIssue);
                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing ETW Manifests", e.Message);
            }
        }

        /// <summary>
        /// Compares firewall rules found in the virtual registry with desktop2
        /// windows.firewallRules in the manifest, in both directions, then files issues according
        /// to AddRules or RemoveRules. A null flag acts like false, and AddRules takes precedence
        /// when both are true. Any exception aborts the rest of the method and is logged.
        /// </summary>
        private void Analyze_Firewall(bool? AddRules, bool? RemoveRules)
        {
            try
            {
                if (_VRegistry != null)
                {
                    // Two registry locations are read, Defaults and Parameters. Each value under
                    // their FirewallRules subkeys is one rule, whose name and string data are
                    // passed to AnalyzedFirewallRegistryRule.
                    VRegKey kRegServices = _VRegistry.FindKey(@"REGISTRY\MACHINE\SYSTEM\CurrentControlSet\Services\SharedAccess\Defaults\FirewallPolicy");
                    VRegKey kRegServices2 = _VRegistry.FindKey(@"REGISTRY\MACHINE\SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy");

                    if (kRegServices != null)
                    {
                        VRegKey kRegServFirewall = kRegServices.FindSubkey("FirewallRules");
                        if (kRegServFirewall != null)
                        {
                            foreach (VRegItem i in kRegServFirewall.SubItems)
                            {
                                AnalyzedFirewallRegistryRule AnalyzedFirewallRegistryRule = new AnalyzedFirewallRegistryRule(
                                    i.Name,
                                    StaticClass.Reg_DataArrayToString(i.Data));

                                // Check if the Rule meets Manifest Rule Requirements
                                if (AnalyzedFirewallRegistryRule.App != null && AnalyzedFirewallRegistryRule.App.Length > 0)
                                {
                                    // A rule that names an application is unfixable when that path
                                    // is not a package file or, failing that, does not end with
                                    // .exe (case-sensitive). Rules with no application skip both
                                    // tests.
                                    if (_Ingredients.FindIngredientByPackageName(AnalyzedFirewallRegistryRule.App) == null)
                                    {
                                        AnalyzedFirewallRegistryRule.IsNotFixable = true;
                                        AnalyzedFirewallRegistryRule.WhyNotFixable = "Application file is not in the package";
                                    }
                                    else if (!AnalyzedFirewallRegistryRule.App.EndsWith(".exe"))
                                    {
                                        AnalyzedFirewallRegistryRule.IsNotFixable = true;
                                        AnalyzedFirewallRegistryRule.WhyNotFixable = "Application file is not an exe";
                                    }
                                }

                                // From the Defaults location only fixable rules are kept; the
                                // Parameters loop below keeps every rule, unfixable ones included.
                                if (!AnalyzedFirewallRegistryRule.IsNotFixable)
                                {
                                    AnalyzedFirewallRegistryRuleList.Add(AnalyzedFirewallRegistryRule);
                                }


                            }
                        }
                    }
                    if (kRegServices2 != null)
                    {
                        VRegKey kRegServFirewall = kRegServices2.FindSubkey("FirewallRules");
                        if (kRegServFirewall != null)
                        {
                            foreach (VRegItem i in kRegServFirewall.SubItems)
                            {
                                AnalyzedFirewallRegistryRule AnalyzedFirewallRegistryRule = new AnalyzedFirewallRegistryRule(
                                    i.Name,
                                    StaticClass.Reg_DataArrayToString(i.Data));

                                // Check if the Rule meets Manifest Rule Requirements
                                if (AnalyzedFirewallRegistryRule.App != null && AnalyzedFirewallRegistryRule.App.Length > 0)
                                {
                                    if (_Ingredients.FindIngredientByPackageName(AnalyzedFirewallRegistryRule.App) == null)
                                    {
                                        AnalyzedFirewallRegistryRule.IsNotFixable = true;
                                        AnalyzedFirewallRegistryRule.WhyNotFixable = "Application file is not in the package";
                                    }
                                    else if (!AnalyzedFirewallRegistryRule.App.EndsWith(".exe"))
                                    {
                                        AnalyzedFirewallRegistryRule.IsNotFixable = true;
                                        AnalyzedFirewallRegistryRule.WhyNotFixable = "Application file is not an exe";
                                    }
                                }
                                AnalyzedFirewallRegistryRuleList.Add(AnalyzedFirewallRegistryRule);
                            }
                        }
                    }
                }
                // Counts the FirewallRules groups in the manifest. The count is used only to
                // decide whether a removal issue is filed.
                int cntfirewallRuleList = 0;

                // Both rule lists are appended to here and not cleared, so a later call also sees
                // the entries added by earlier ones.
                if (_Current_AppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    foreach (global::RepackageMsix.IPackage.Desktop2.PackageExtension a in _Current_AppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Desktop2)
                    {
                        if (a.Category.Equals("windows.firewallRules"))
                        {
                            foreach (global::RepackageMsix.IPackage.Desktop2.FirewallRules c in a.FirewallRulesList)
                            {
                                AnalyzedFirewallManifestRules AnalyzedFirewallManifestRules = new AnalyzedFirewallManifestRules(c);

                                AnalyzedFirewallManifestRulesList.Add(AnalyzedFirewallManifestRules);
                                cntfirewallRuleList++;
                            }
                        }
                    }
                }

                // Begin Matching
                foreach (AnalyzedFirewallRegistryRule a in AnalyzedFirewallRegistryRuleList)
                {
                    if (a.App != null)
                    {
                        // Starts true, so a registry rule whose four port lists are all empty is
                        // marked IsInManifest without any manifest check. Each list below must be
                        // fully matched before the next one is tried.
                        bool FoundIt = true;

                        // Every local port needs a manifest rule entry with the same executable
                        // (case-sensitive here), the same direction (ignoring case), the same
                        // protocol, and a LocalPortMin equal to the port string. The first port
                        // with no match leaves FoundIt false and ends the search.
                        foreach (string lport in a.LPortList)
                        {
                            FoundIt = false;
                            foreach (AnalyzedFirewallManifestRules fmr in AnalyzedFirewallManifestRulesList)
                            {
                                if (fmr.MRules.Executable.Equals(a.App))
                                {
                                    foreach (global::RepackageMsix.IPackage.Desktop2.FirewallRules_Rule c in fmr.MRules.FirewallRules_RuleList)
                                    {
                                        if (!c.Direction.Equals(a.Dir, StringComparison.OrdinalIgnoreCase))
                                        {
                                            continue;
                                        }
                                        else if (!c.IPProtocol.Equals(a.GetIpProtocol))
                                        {
                                            continue;
                                        }
                                        else if (!string.Equals(c.LocalPortMin, lport))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            FoundIt = true;
                                            break;
                                        }
                                    }
                                }
                                if (FoundIt) { break; }
                            }
                            if (!FoundIt) { break; }
                        }
                        if (FoundIt)
                        {
                            // Ranges are written min-max, so 1000-2000 must match a rule with
                            // LocalPortMin 1000 and LocalPortMax 2000. Text that does not split
                            // into exactly two parts, such as a single port, leaves FoundIt false,
                            // and the rule is not marked.
                            foreach (string lport2_10 in a.LPort2_10List)
                            {
                                FoundIt = false;
                                string[] portRange = lport2_10.Split('-');
                                if (portRange.Count<string>() == 2)
                                {
                                    foreach (AnalyzedFirewallManifestRules fmr in AnalyzedFirewallManifestRulesList)
                                    {
                                        if (fmr.MRules.Executable.Equals(a.App))
                                        {
                                            foreach (global::RepackageMsix.IPackage.Desktop2.FirewallRules_Rule c in fmr.MRules.FirewallRules_RuleList)
                                            {
                                                if (!c.Direction.Equals(a.Dir, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    continue;
                                                }
                                                else if (!c.IPProtocol.Equals(a.GetIpProtocol))
                                                {
                                                    continue;
                                                }
                                                else if (!string.Equals(c.LocalPortMin, portRange[0]))
                                                {
                                                    continue;
                                                }
                                                else if (!string.Equals(c.LocalPortMax, portRange[1]))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    FoundIt = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (FoundIt) { break; }
                                    }
                                }
                                if (!FoundIt) { break; }
                            }
                        }
                        if (FoundIt)
                        {
                            // Remote single ports use the same test against RemotePortMin.
                            foreach (string rport in a.RPortList)
                            {
                                FoundIt = false;
                                foreach (AnalyzedFirewallManifestRules fmr in AnalyzedFirewallManifestRulesList)
                                {
                                    if (fmr.MRules.Executable.Equals(a.App))
                                    {
                                        foreach (global::RepackageMsix.IPackage.Desktop2.FirewallRules_Rule c in fmr.MRules.FirewallRules_RuleList)
                                        {
                                            if (!c.Direction.Equals(a.Dir, StringComparison.OrdinalIgnoreCase))
                                            {
                                                continue;
                                            }
                                            else if (!c.IPProtocol.Equals(a.GetIpProtocol))
                                            {
                                                continue;
                                            }
                                            else if (!string.Equals(c.RemotePortMin, rport))
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                FoundIt = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (FoundIt) { break; }
                                }
                                if (!FoundIt) { break; }
                            }

                        }
                        if (FoundIt)
                        {
                            // Remote ranges use RemotePortMin and RemotePortMax, with the same
                            // two-part rule as local ranges.
                            foreach (string rport2_10 in a.RPort2_10List)
                            {
                                FoundIt = false;
                                string[] portRange = rport2_10.Split('-');
                                if (portRange.Count<string>() == 2)
                                {
                                    foreach (AnalyzedFirewallManifestRules fmr in AnalyzedFirewallManifestRulesList)
                                    {
                                        if (fmr.MRules.Executable.Equals(a.App))
                                        {
                                            foreach (global::RepackageMsix.IPackage.Desktop2.FirewallRules_Rule c in fmr.MRules.FirewallRules_RuleList)
                                            {
                                                if (!c.Direction.Equals(a.Dir, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    continue;
                                                }
                                                else if (!c.IPProtocol.Equals(a.GetIpProtocol))
                                                {
                                                    continue;
                                                }
                                                else if (!string.Equals(c.RemotePortMin, portRange[0]))
                                                {
                                                    continue;
                                                }
                                                else if (!string.Equals(c.RemotePortMax, portRange[1]))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    FoundIt = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (FoundIt) { break; }
                                    }
                                }
                                if (!FoundIt) { break; }
                            }
                        }

                        if (FoundIt)
                        {
                            a.IsInManifest = true;
                        }
                    }
                }
                // End of Matching

                // Begin Matching for Manifest loop
                foreach (AnalyzedFirewallManifestRules fmr in AnalyzedFirewallManifestRulesList)
                {
                    // Reverse direction: a manifest FirewallRules group is marked IsInRegistry
                    // when one of its rule entries matches a registry rule on executable,
                    // direction and protocol (all ignoring case), and the group's own port and
                    // address checks accept that registry rule's lists. The HasMatching methods
                    // are called on the group, not on the single entry c.
                    foreach (global::RepackageMsix.IPackage.Desktop2.FirewallRules_Rule c in fmr.MRules.FirewallRules_RuleList)
                    {
                        foreach (AnalyzedFirewallRegistryRule a in AnalyzedFirewallRegistryRuleList)
                        {
                            if (a.App != null &&
                                fmr.MRules.Executable.Equals(a.App, StringComparison.OrdinalIgnoreCase) &&
                                c.Direction.Equals(a.Dir, StringComparison.OrdinalIgnoreCase) &&
                                c.IPProtocol.Equals(a.GetIpProtocol, StringComparison.OrdinalIgnoreCase))
                            {
                                // All five checks run even after one fails. Any failure keeps this
                                // pair from marking the group.
                                bool rulesMatch = true;

                                // Check the ManifestRule for matching ports and addresses
                                if (!fmr.HasMatchingLPortList(a.LPortList))
                                {
                                    rulesMatch = false;
                                }
                                if (!fmr.HasMatchingLPort2_10List(a.LPort2_10List))
                                {
                                    rulesMatch = false;
                                }
                                if (!fmr.HasMatchingRPortList(a.RPortList))
                                {
                                    rulesMatch = false;
                                }
                                if (!fmr.HasMatchingRPort2_10List(a.RPort2_10List))
                                {
                                    rulesMatch = false;
                                }
                                if (!fmr.HasMatchingRA6List(a.RA6List))
                                {
                                    rulesMatch = false;
                                }

                                if (rulesMatch)
                                {
                                    fmr.IsInRegistry = true;
                                }
                            }
                        }
                    }
                }
                // End of Matching for Manifest loop


                // Process Lists in Analysis

                if (AddRules is true)
                {
                    // Add Firewall Rules
                    foreach (AnalyzedFirewallRegistryRule x in AnalyzedFirewallRegistryRuleList)
                    {
                        // One recommended issue carrying the whole registry rule list is filed if
                        // any fixable rule is not in the manifest. The break stops after the first
                        // such rule.
                        if (!x.IsNotFixable && !x.IsInManifest)
                        {
                            AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddFirewallRulesToManifest, AnalyzedFirewallRegistryRuleList);
                            this.OrderedAddToRecommendedList(analyzedIssue);
                            break;
                        }
                    }
                    foreach (AnalyzedFirewallRegistryRule x in AnalyzedFirewallRegistryRuleList)
                    {
                        // Likewise, a single unfixable issue, again carrying the whole list, is
                        // filed if any unfixable rule is not in the manifest.
                        if (x.IsNotFixable && !x.IsInManifest)
                        {
                            AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddFirewallRuleUnfixible, AnalyzedFirewallRegistryRuleList);
                            this.OrderedAddToUnfixableList(analyzedIssue);
                            break;
                        }
                    }
                }
                else if (RemoveRules is true && cntfirewallRuleList > 0)
                {
                    // Remove Firewall Rules
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_RemoveFirewallRulesFromManifest, AnalyzedFirewallManifestRulesList);
                    // Removal is proposed only when the manifest has at least one FirewallRules
                    // group. The issue carries the whole manifest rule list.
                    this.OrderedAddToRecommendedList(analyzedIssue);
                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Firewall", e.Message);

            }
        }


    }
}
