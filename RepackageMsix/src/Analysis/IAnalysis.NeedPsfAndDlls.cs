/*
 * Partial IAnalysis methods that inspect a package's ingredients, manifest, virtual registry and
 * existing PSF configuration, and turn what they find into reason strings, Suggest_* flags and
 * AnalyzedIssue entries. Analyze_UnneededFiles fills AnalyzedFilesForRemoval, and Analyze_NeedPsf
 * reads it through IsEntryIn_AnalyzedFilesForRemoval, so the file scan must run first for removed
 * files to be left out of the redirection and write reasons. Analyze_NeedPsf also reads
 * Suggest_DynamicLibraryFixup, which Analyze_Dll_Bitness sets, so that flag only counts there if
 * the DLL check has already run. Findings go to the pre-PSF, recommended, optional or unfixable
 * lists through the OrderedAddTo* helpers. Most steps catch their own exceptions and log them
 * through ZalsaTia_PROVIDER under the package identity name.
 */
using PsfJson;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Interfaces;
using RepackageMsix.PeInfo;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.TextFormatting;
using ZalsaTia;


namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
      /// <summary>
      /// Builds the "why you need the PSF" report and the Suggest_* flags for a package that has no
      /// PSF yet. It checks shortcuts, VFS files, config-like files, environment variables and
      /// FTA/COM findings in that order. Each category adds a header string on its first match and
      /// then one tab-indented line per item. An exception anywhere is caught and logged, and any
      /// reasons added before it remain.
      /// </summary>
      void   Analyze_NeedPsf(AppXManifest currentAppXManifest, PsfJson.PsfJson? currentJson)
        {
            try
            {
                // Nothing is analyzed when _ConfigJson is set, or when the current PSF json
                // already has at least one app; in those cases this method adds no reasons and
                // changes no flags.
                if (_ConfigJson == null)
                {
                    if ((currentJson == null) || (currentJson.GetAppCount == 0))
                    {
                        int dependencyShortcutNeeded = 0;
                        int dependencyShortcutNeededInUrl = 0;

                        // This first pass only counts. URL-style links (a link to a URL, or a
                        // target that was a .url or website file) are tallied separately and
                        // skipped, so they never count toward the ordinary shortcut total even if
                        // they would need replacement.
                        foreach (var mi in _Interface.StartMenuItemList)
                        {

                            if (mi.IsLnkTypeItem)
                            {
                                if (mi.Lnkfile.IsLinkToUrl || mi.Lnkfile.TargetOfLnkWasUrlFile || mi.Lnkfile.TargetOfLnkWasWebsiteFile)
                                {

                                    dependencyShortcutNeededInUrl += 1;
                                    continue;
                                }
                            }

                            // Non-URL items are counted only when their target exists and the item
                            // reports that it would need a PSF replacement.
                            if (!mi.LnkFileTargetIsMissing)
                            {
                                if (mi.WouldRequirePsfReplacement)
                                {
                                    dependencyShortcutNeeded += 1;
                                }

                            }
                        }
                        // foundPsfShortcuts later adds one to the application count that decides
                        // whether the FTA/COM fixup is worth suggesting.
                        bool foundPsfShortcuts = false;
                        if (dependencyShortcutNeeded > 0)
                        {
                            foundPsfShortcuts = true;
                            Suggest_Launcher = true;
                            AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.ForShortcut, $"Required: PsfLauncher for original shortcut(s):");
                            // The second pass repeats the counting loop's filters so the listed
                            // items match the count. Each line is the item's replacement reason
                            // followed by its menu name.
                            foreach (var mi in _Interface.StartMenuItemList)
                            {
                                if (mi.IsLnkTypeItem)
                                {
                                    if (mi.Lnkfile.IsLinkToUrl || mi.Lnkfile.TargetOfLnkWasUrlFile || mi.Lnkfile.TargetOfLnkWasWebsiteFile)
                                    {
                                        continue;
                                    }
                                }

                                if (!mi.LnkFileTargetIsMissing)
                                {
                                    if (mi.WouldRequirePsfReplacement)
                                    {
                                        AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.ForShortcut, $"\t{mi.GetPsfReplacementReason} {mi.GetMenuItemName}");

                                    }
                                }
                            }
                        }


                        if (dependencyShortcutNeededInUrl > 0)
                        {
                            foundPsfShortcuts = true;
                            Suggest_Launcher = true;
                            AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.ForShortcut, $"Required: PsfLauncher for original shortcut(s) to URL:");
                            // Unlike the ordinary shortcut list, URL-style links are listed
                            // whether or not their target is reported missing.
                            foreach (var mi in _Interface.StartMenuItemList)
                            {
                                if (mi.IsLnkTypeItem)
                                {
                                    if (mi.Lnkfile.IsLinkToUrl || mi.Lnkfile.TargetOfLnkWasUrlFile || mi.Lnkfile.TargetOfLnkWasWebsiteFile)
                                    {
                                        AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.ForShortcut, $"\t{mi.GetPsfReplacementReason} {mi.GetMenuItemName}");
                                    }
                                }

                            }
                        }

                        //*VFS paths native supported - File redirection will be needed

                        bool foundRedir = false;
                        // Flags every VFS ingredient whose path the platform does not map
                        // natively, so the app would not see the file at its native location
                        // without redirection. Files already chosen for removal are ignored.
                        foreach (Ingredient ingredient in _Ingredients.IngredientList)
                        {

                            if (!IsEntryIn_AnalyzedFilesForRemoval(ingredient.PackageName))
                            {
                                if (ingredient.PackageName.ToUpper().StartsWith("VFS") == true)
                                {
                                    if (SupportedNativePathsForVFS.IsNativeSupported(ingredient.PackageName) != true)
                                    {
                                        // Shortcut, start-menu and font locations are excluded.
                                        // The desktop test excludes only shortcuts: "VFS\COMMON
                                        // DESKTOP\App.lnk" is skipped, but "VFS\COMMON
                                        // DESKTOP\readme.txt" is still flagged because its "not
                                        // .LNK" half is true.
                                        if (
                                             (!ingredient.PackageName.ToUpper().StartsWith(@"VFS\COMMON PROGRAMS"))
                                            && (!ingredient.PackageName.ToUpper().StartsWith(@"VFS\PROGRAMS"))
                                            && (!ingredient.PackageName.ToUpper().StartsWith(@"VFS\COMMON STARTUP"))

                                            && (!ingredient.PackageName.ToUpper().StartsWith(@"VFS\APPDATA\MICROSOFT\WINDOWS\STARTMENU"))
                                            && (!ingredient.PackageName.ToUpper().StartsWith(@"VFS\COMMON START MENU"))

                                            && ((!ingredient.PackageName.ToUpper().StartsWith(@"VFS\COMMON DESKTOP")) || (!ingredient.PackageName.ToUpper().EndsWith(@".LNK")))
                                            &&

                                            (!ingredient.PackageName.ToUpper().StartsWith(@"VFS\FONTS"))
                                           )
                                        {
                                            // foundRedir makes the header appear once, before the
                                            // first file listed in this category.
                                            if (foundRedir == false)
                                            {
                                                AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Required_Visibility, $"Required: Psf FileRedirectionFixup/MFRFixup for native path visibility to package file(s):");
                                                foundRedir = true;

                                            }
                                            AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Required_Visibility, $"\t{ingredient.PackageName}");
                                            Suggest_FileRedirectionFixup = true;

                                        }
                                    }


                                }
                            }

                        }


                        // This scan looks for files an app may write back to, matched by
                        // extension: .ini, .cfg, .prefs and .pkgdef. An .xml counts only when its
                        // path contains a backslash, so an .xml at the package root is not
                        // flagged.
                        bool foundWrite = false;
                        foreach (Ingredient ingredient in _Ingredients.IngredientList)
                        {
                            if (!IsEntryIn_AnalyzedFilesForRemoval(ingredient.PackageName))
                            {
                                if ((ingredient.PackageName.ToLower().EndsWith(".ini")) || ((ingredient.PackageName.ToLower().EndsWith(".xml") && ingredient.PackageName.Contains('\\'))) || (ingredient.PackageName.ToLower().EndsWith(".cfg") || (ingredient.PackageName.ToLower().EndsWith(".prefs") || ingredient.PackageName.ToLower().EndsWith(".pkgdef"))))
                                {
                                    // Package-infrastructure names are excluded by suffix, so
                                    // "App\wintrust.dll.ini" is not listed even though it ends in
                                    // .ini.
                                    if (!ingredient.PackageName.ToLower().EndsWith("wintrust.dll.ini") && (!ingredient.PackageName.ToLower().EndsWith("msixappinstallerdata.xml") && (!ingredient.PackageName.ToLower().EndsWith("package.appistaller") && !ingredient.PackageName.ToLower().EndsWith("bundleappxmanifest.xml"))))
                                    {
                                        if (foundWrite == false)
                                        {
                                            AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Recommend_Write, $"Recommend: Psf FileRedirectionFixup/MFRFixup (or ILV) for writing to package file(s):");
                                            foundWrite = true;

                                        }
                                        AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Recommend_Write, $"\t{ingredient.PackageName}");
                                        // This sets the same flag as the visibility check, so
                                        // either category alone turns on the redirection
                                        // suggestion.
                                        Suggest_FileRedirectionFixup = true;
                                    }
                                }
                            }
                        }

                        //* environment vars - env var fixup suggestion (except path)

                        bool foundEnvVar = false;
                        // PATH is left out. Every other analyzed variable is listed and turns on
                        // Suggest_EnvVarFixup.
                        if (AnalyzedEnvironmentVariableList.Count > 0)
                        {
                            foreach (var env in AnalyzedEnvironmentVariableList)
                            {
                                if (!env.VariableName.Equals(@"PATH", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (foundEnvVar == false)
                                    {
                                        AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Recommend_EnvVar, $"Recommend: Psf EnvVarFixup for system/user environment variable(s):");
                                        foundEnvVar = true;

                                    }
                                    AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Recommend_EnvVar, $"\t{env.VariableName}");
                                    Suggest_EnvVarFixup = true;

                                }
                            }
                        }




                        //*FTA and COM



                        Dictionary<string, string> ExtToProgrramEntry = new Dictionary<string, string>();
                        // ExtToProgrramEntry keeps the first file path seen for each extension,
                        // and ClsidToExtEntry keeps the first extension seen for each CLSID. A
                        // later entry that disagrees with the stored value triggers the FTA/COM
                        // suggestion. Keys use the default case-sensitive string comparison.
                        Dictionary<string, string> ClsidToExtEntry = new Dictionary<string, string>();
                        // The FTA/COM flag is recomputed from false here, while this method only
                        // ever sets the other Suggest_* flags to true.
                        Suggest_FtaComFixup = false;

                        // Any recommended issue of the listed COM/FTA types is enough to turn the
                        // flag on.
                        foreach (var currentIssue in AnalyzedIssueRecommendedList)
                        {
                            AnalyzedIssueType issueType = currentIssue.IssueType;
                            // Recommended issues that count are the VB6 COM DLL type, fixable FTA
                            // shell manifest issues, and the six enum values from
                            // IssueType_ComTypelibNeedingManifestRegistrationFixable up to that value plus
                            // 5. The subtraction relies on those members being consecutive.
                            if (issueType != AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations && issueType != AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportFixable && (issueType < AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable || issueType - AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable > 5))
                            {
                                continue;
                            }
                            Suggest_FtaComFixup = true;
                        }


                        // An unfixed issue counts when it is the anti-disregardation CLSID type or
                        // the unfixable FTA shell type. It also counts when it is one of the three
                        // enum values starting at IssueType_CopycatClasses_ClsidMatch_Unsupported
                        // (offsets 0 to 2), which relies on those members being adjacent.
                        foreach (var currentIssue in AnalyzedIssueUnfixedInfoList)
                        {
                            AnalyzedIssueType issueType = currentIssue.IssueType;
                            if (issueType == AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation || (issueType >= AnalyzedIssueType.IssueType_CopycatClasses_ClsidMatch_Unsupported && issueType - AnalyzedIssueType.IssueType_CopycatClasses_ClsidMatch_Unsupported <= 2) || issueType == AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportUnFixable)
                            {
                                Suggest_FtaComFixup = true;
                            }
                        }

                        // The scan stops at the first entry point without FTA entries. It also
                        // stops once the flag is on, so any earlier check that set it skips this
                        // loop entirely.
                        foreach (var entryPoint in AnalyzedPotentialEntryPointsList)
                        {
                            if (!entryPoint.HasFtaEntry || Suggest_FtaComFixup)
                            {
                                break;
                            }
                            foreach (RegistryEntryPoint item in entryPoint.RelevantFtaEntryPointList)
                            {
                                if (item.IsShellPresent)
                                {
                                    // Example: ".txt" mapped first to "App\a.exe" and later to
                                    // "App\b.exe" sets the flag, while a repeat mapping to
                                    // "App\a.exe" does not.
                                    if (ExtToProgrramEntry.ContainsKey(item.shellEntryPoint.DotExt))
                                    {
                                        if (ExtToProgrramEntry[item.shellEntryPoint.DotExt]!= item.shellEntryPoint.GetFilepath)
                                        {
                                            Suggest_FtaComFixup = true;
                                         // This leaves only the inner loop; the outer loop then
                                         // stops at its next check because the flag is now true.
                                         break;

                                        }

                                    }
                                    else
                                    {
                                        ExtToProgrramEntry.Add(item.shellEntryPoint.DotExt, item.shellEntryPoint.GetFilepath);
                                    }
                                }
                                if (item.IsShellExPresent)
                                {
                                    // This is the same conflict check for shell extensions: one
                                    // CLSID serving two different extensions sets the flag.
                                    if (ClsidToExtEntry.ContainsKey(item.shellExEntryPoint.Clsid))
                                    {
                                        if (ClsidToExtEntry[item.shellExEntryPoint.Clsid] != item.shellExEntryPoint.DotExt)
                                        {
                                            Suggest_FtaComFixup = true;
                                            break;

                                        }


                                    }
                                    else
                                    {
                                        ClsidToExtEntry.Add(item.shellExEntryPoint.Clsid, item.shellExEntryPoint.DotExt);
                                    }
                                }
                            }
                        }
                        // Any unregistered COM CLSID, fixable or not, also turns the flag on.
                        if (!Suggest_FtaComFixup && ((AnalyzedAll_ComClsid_RegistrationsList.UnregisteredFixableList.Count > 0) || (AnalyzedAll_ComClsid_RegistrationsList.UnregisteredNonfixableList.Count > 0)))
                        {
                            Suggest_FtaComFixup = true;
                        }



                        // The suggestion is dropped when there is at most one launch target,
                        // counted as the non-service applications in _Current_AppXManifest plus
                        // one if PSF shortcuts were found. One non-service app and no shortcuts
                        // gives 1, so the flag returns to false; two apps, or one app plus
                        // shortcuts, gives 2 and keeps it. With no Applications element, the flag
                        // stays as computed.
                        if (Suggest_FtaComFixup && _Current_AppXManifest.IManifestPackage.man_Applications != null)
                        {
                            int countApplications = 0;
                            foreach (global::RepackageMsix.IPackage.Foundation.Application application in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                            {
                                if (!application.HasAService())
                                {
                                    countApplications++;
                                }
                            }
                            if (foundPsfShortcuts)
                            {
                                countApplications++;
                            }
                            if (countApplications <= 1)
                            {
                                Suggest_FtaComFixup = false;
                            }
                        }


                        if (Suggest_FtaComFixup)
                        {
                            AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.ToFixFtaAndCom, $"Recommend: PsfFtaCom to solve FTA and COM issues.");
                            Suggest_FtaComFixup = true;
                        }
                      

                        // When some fixup is suggested but neither the launcher nor FTA/COM is,
                        // the reasons are put on hold if the package has no real application yet.
                        if (Suggest_Launcher || Suggest_FileRedirectionFixup || Suggest_EnvVarFixup || Suggest_DynamicLibraryFixup || Suggest_EnvVarFixup || Suggest_FtaComFixup)
                        {
                            if (!Suggest_Launcher)
                            {
                                if (!Suggest_FtaComFixup)
                                {

                                    //we test for a launcher
                                    if (currentAppXManifest != null)
                                    {
                                        // The note and Suggest_PlacePsfOnHold are added when the
                                        // manifest has no applications, or when every
                                        // application's executable name contains
                                        // "NonApplication.exe". A single other executable is
                                        // enough to skip the note. A null manifest adds nothing.
                                        if ((currentAppXManifest.IManifestPackage.man_Applications == null) || (currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList.Count == 0))
                                        {
                                            AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.PlacePsfOnHold, "NOTE: The following reasons do not apply until an applicaton is present.");

                                            Suggest_PlacePsfOnHold = true;
                                        }
                                        else
                                        {
                                            bool foundOne = false;
                                            if (currentAppXManifest.IManifestPackage.man_Applications != null)
                                            {
                                                foreach (var app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                                {
                                                    if (!app.ExecutableNoFolder.Contains("NonApplication.exe"))
                                                    {
                                                        foundOne = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (!foundOne)
                                            {
                                                AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.PlacePsfOnHold, "NOTE: The following reasons do not apply until a real applicaton is present.");
                                                Suggest_PlacePsfOnHold = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Electron candidates are checked last. Only the first matching issue with
                        // at least one Electron entry adds the recommendation, so it appears at
                        // most once per call.
                        foreach (var issue in AnalyzedIssueUnfixedInfoList)
                        {
                            if ((issue.IssueType == AnalyzedIssueType.IssueType_IsCandidateFor_DisableElectronSandbox) && (issue.Analyzed_Electrons.Count > 0))
                            {
                                AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Recommend_EnvVar, $"Recommend: Psf EnvVarFixup for Electron app(s) to disable auto-updates.");
                                Suggest_EnvVarFixup = true;
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex1)
            {

                // The log entry uses the identity name from the _Current_AppXManifest field rather
                // than from the parameter.
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing PSF Needed", ex1.Message);
            }

        }

      
        /// <summary>
        /// Offers one optional PSF debugging issue when the current PSF json has at least one app.
        /// It offers enabling runtime debugging when jconfig.psfDebugLevel is 3 or less, and
        /// disabling it otherwise; both are marked fixable. With no json or no apps, nothing is
        /// added.
        /// </summary>
        void Analyze_PsfDebugLevel( PsfJson.PsfJson? currentJson)
        {
            //if no psf
            if (currentJson != null)
                if (currentJson.GetAppCount > 0)
                {
                    if (currentJson.jconfig.psfDebugLevel <= 3)
                    {
                        AnalyzedIssue anI = new AnalyzedIssue(AnalyzedIssueType.IssueType_EnablePsfRuntimeDebugging);
                        anI.IssueNotFixableAtCurrent = false;
                        OrderedAddToOptionalList(anI);


                    }
                    else
                    {
                        AnalyzedIssue anI = new AnalyzedIssue(AnalyzedIssueType.IssueType_DisablePsfRuntimeDebugging);
                        anI.IssueNotFixableAtCurrent = false;
                        OrderedAddToOptionalList(anI);
                    }
                }


        }

        /// <summary>
        /// Marks ingredients whose package name matches any entry in FileFilters for removal. If
        /// any are marked, it adds one pre-PSF issue that carries the AnalyzedFilesForRemoval list.
        /// </summary>
        void Analyze_UnneededFiles(  Ingredients ingredients, List<string> FileFilters)
        {
            try
            {
                // The loop runs over a copy of the ingredient list taken at entry.
                List<Ingredient> ingsTemp = new List<Ingredient>();
                foreach (Ingredient ing in ingredients.IngredientList)
                {
                    ingsTemp.Add(ing);
                }


                foreach (Ingredient ingredient in ingsTemp)
                {
                    // Filters are tried in order and the first match decides; the break keeps
                    // later filters from being tried for that ingredient.
                    foreach (var fileFilter in FileFilters)
                    {

                        // An exception for one ingredient/filter pair is logged, and the remaining
                        // filters are still tried.
                        try
                        {
                            if (MatchFilePattern(ingredient.PackageName, fileFilter))
                            {
                                // The packaging tool's generated marker file is removed only when
                                // FindIngredientsWithPackageFolderName on _Ingredients reports
                                // exactly one ingredient in its folder, which is the marker
                                // itself.
                                if (!ingredient.PackageName.ToUpper().EndsWith("MSIXPACKAGINGTOOLGENERATEDFILE.TXT"))
                                {
                                    AnalyzedFilesForRemoval.Add(ingredient);
                                }
                                else if (_Ingredients.FindIngredientsWithPackageFolderName(ingredient.PackageName.Substring(0, ingredient.PackageName.LastIndexOf('\\'))).Count == 1)
                                {
                                    AnalyzedFilesForRemoval.Add(ingredient);
                                }
                                break;
                            }

                        }
                        catch (Exception ex0)
                        {
                            ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Unneeded Files (inner)", ex0.Message);

                        }
                    }


                }

                // This method does not clear AnalyzedFilesForRemoval, so entries already present
                // before the call also trigger the issue and are carried in it.
                if (AnalyzedFilesForRemoval.Count > 0)
                {
                    AnalyzedIssue anI = new AnalyzedIssue(AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval, AnalyzedFilesForRemoval);
                    OrderedAddToPrePsfList(anI);
                }

            }
            catch (Exception ex1)
            {

                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Unneeded Files (outer)", ex1.Message);
            }

        }

        /// <summary>
        /// Matches one package path against one filter. A prefix match, ignoring case, wins first,
        /// so "VFS\Temp" matches "vfs\temp\x.log". A filter starting with "*" is then tested only
        /// as a case-insensitive suffix, so "*.log" matches "App\run.LOG". Any other filter
        /// containing "*" or "?" goes through WildCardToRegularExPattern and Regex.IsMatch. A regex
        /// exception is swallowed and counts as no match.
        /// </summary>
        bool  MatchFilePattern(string PackageFileName, string FileFilter)
        {
            if (PackageFileName.ToUpper().StartsWith(FileFilter.ToUpper()))
            {
                return true;
            }

            // Because of the else-if, a filter with a leading star never reaches the regex path:
            // "*cache*" is tested only as the literal suffix "CACHE*".
            if (FileFilter.StartsWith("*"))
            {
                if (PackageFileName.ToUpper().EndsWith(FileFilter.ToUpper().Substring(1)))
                {
                    return true;
                }

            }
            else if (FileFilter.Contains('*') || FileFilter.Contains('?'))
            {
                string regularExFilter = WildCardToRegularExPattern(FileFilter);
                try
                {
                    // The regex runs on the name as given, not upper-cased, so whether case
                    // matters here depends on the generated pattern.
                    if (System.Text.RegularExpressions.Regex.IsMatch(PackageFileName, regularExFilter))
                    {
                        return true;
                    }
                }
                catch
                {

                }

            }

            return false;
        }

       /// <summary>
       /// A linear, case-insensitive lookup of a package path in AnalyzedFilesForRemoval.
       /// Analyze_NeedPsf uses it to skip files already chosen for removal.
       /// </summary>
       bool IsEntryIn_AnalyzedFilesForRemoval(string PackageFileName)
        {
            foreach (Ingredient ingredient in AnalyzedFilesForRemoval)
            {
                if (ingredient.PackageName.Equals(PackageFileName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects manifest namespace declarations whose key is "iot" or "mobile" in any case. If
        /// there are any, it recommends removing them as a single issue. A failure while scanning
        /// is logged, and whatever was collected before it is still reported.
        /// </summary>
        void Analyzed_Schemas(AppXManifest currentAppXManifest)
        {
            List<global::RepackageMsix.IPackage.NameSpace> unnecessaryNamespaces = new List<global::RepackageMsix.IPackage.NameSpace>();
            try
            {
                foreach (var ns in currentAppXManifest.IManifestPackage.NameSpaceDefinitions.Namespaces)
                {
                    if (ns.Key.ToLower().Equals("iot") || ns.Key.ToLower().Equals("mobile"))
                    {

                        unnecessaryNamespaces.Add(ns);
                        continue;
                    }
                }
            }
            catch (Exception ex1)
            {

                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Schemas", ex1.Message);
            }
            if (unnecessaryNamespaces.Count > 0)
            {
                AnalyzedIssue anI = new AnalyzedIssue(AnalyzedIssueType.IssueType_UnnecessarySchemas_ForRemoval, unnecessaryNamespaces);
                OrderedAddToRecommendedList(anI);
            }
        }

        /// <summary>
        /// For each registry filter, adds every entry that MatchRegistryPattern finds under the
        /// virtual registry's top key to AnalyzedRegistryForRemoval. It then adds one pre-PSF issue
        /// for the list when the list is not empty. With no virtual registry, no filter is checked.
        /// With no top key, "Registry is empty" is logged once per filter, but only when the
        /// manifest identity is available.
        /// </summary>
        void Analyze_UnneededRegistry(List<string> RegistryFilters)
        {

            if (_VRegistry != null)
                foreach (string registryFilter in RegistryFilters)
                {
                    // Each filter has its own try, so one failing pattern does not stop the rest.
                    try
                    {
                        if (_VRegistry != null)
                        {
                            if (_VRegistry.TopKey != null)
                            {
                                foreach (string registryEntry in MatchRegistryPattern(_VRegistry.TopKey, registryFilter))
                                {
                                    AnalyzedRegistryForRemoval.Add(registryEntry);
                                }
                            }
                            else
                            {
                                if (_Current_AppXManifest != null && _Current_AppXManifest.IManifestPackage != null && _Current_AppXManifest.IManifestPackage.man_Identity != null)
                                    ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing vs Registry Filters", "Registry is empty");

                            }
                        }


                    }
                    catch (Exception ex0)
                    {
                        ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing vs Registry Filters", ex0.Message);
                        ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing vs Registry Filters", ex0.Message);

                    }
                }

            // This method only appends to AnalyzedRegistryForRemoval, so entries present before
            // the call also trigger the issue and are carried in it.
            if (AnalyzedRegistryForRemoval.Count > 0)
            {
                AnalyzedIssue anI = new AnalyzedIssue(AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval, AnalyzedRegistryForRemoval);

                OrderedAddToPrePsfList(anI);

            }
        }


        void Analyze_SplashScreens(AppXManifest currentAppXManifest, string AddSplashFileName)
        {
        }

        /// <summary>
        /// Turns AnalyzeDlls' three-way result over _Ingredients.IngredientList into suggestions,
        /// then checks for Chromium and WebView2 DLLs. The copy-to-folder candidates are offered
        /// only when AlreadyCopied is false.
        /// </summary>
        void Analyze_Dll_Bitness(Ingredients ingredients, bool AlreadyCopied)
        {
            try
            {

                // A true result means same-named DLLs of different bitness with no same-bitness
                // duplicates, so DynamicLibraryFixup is recommended and only copying to system
                // folders is offered. False means DLLs were found without that split, so both copy
                // targets are offered. Null means no DLLs outside the system and .NET assembly
                // folders, so nothing is added.
                var mixedDllBitness = AnalyzeDlls(_Ingredients.IngredientList);
                if (mixedDllBitness == true)
                {
                    Suggest_DynamicLibraryFixup = true;
                    AnalyzedReasonsYouNeedThePsf.Add(ReasonYouNeedThePsf.Recommend_DynDll, $"Recommend DynamicLibraryFixup due to mixed bitness dlls of same name in package.");
                    if (!AlreadyCopied)
                        OrderedAddToOptionalList(new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToSystemFolders));
                }
                else if (mixedDllBitness == false)
                {
                    if (!AlreadyCopied)
                        OrderedAddToOptionalList(new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToPkgRoot));
                    if (!AlreadyCopied)
                        OrderedAddToOptionalList(new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToSystemFolders));

                }

                //*WebView2
                bool containsWebView2 = false;
                // Either name test sets both flags together. The tests look for a lower-cased DLL
                // name containing "chrome_" or "webview2", over the AnalyzedDllList that
                // AnalyzeDlls has just rebuilt.
                bool containsChrome = false;
                foreach (var dll in AnalyzedDllList)
                {
                    if (dll.GetFileName.ToLower().Contains("chrome_"))
                    {
                        containsWebView2 = true;
                        containsChrome = true;
                    }
                    else
                    if (dll.GetFileName.ToLower().Contains("webview2"))
                    {
                        containsWebView2 = true;
                        containsChrome = true;
                    }

                }
                // The WebView2 issue is recommended only when no Win32 external dependency name
                // contains "webview2" and the recommended list does not already hold that issue,
                // so repeated calls add it once.
                if (containsWebView2)
                {

                    bool foundDependency = false;
                    if (_Current_AppXManifest.IManifestPackage.man_Dependencies != null)
                    {

                        foreach (var dependency in _Current_AppXManifest.IManifestPackage.man_Dependencies.Win32Dependencies_ExternalDependencyList)
                        {
                            if (dependency.Name.ToLower().Contains("webview2"))
                            {
                                foundDependency = true;
                                break;
                            }
                        }
                    }
                    if (!foundDependency)
                    {

                        bool alreadyHave = false;
                        foreach (var issue in AnalyzedIssueRecommendedList)
                        {
                            if (issue.IssueType == AnalyzedIssueType.IssueType_WebView2RequiementDetected)
                            {
                                alreadyHave = true;
                                break;
                            }
                        }
                        if (!alreadyHave)
                        {
                            AnalyzedIssue anI = new AnalyzedIssue(AnalyzedIssueType.IssueType_WebView2RequiementDetected);
                            OrderedAddToRecommendedList(anI);

                        }
                    }
                }

                // Likewise, the internetClient capability is recommended once, and only when the
                // manifest has no capabilities or lacks that one.
                if (containsChrome)
                {
                    //add capability internet

                    bool foundCapability = false;
                    if ((_Current_AppXManifest.IManifestPackage.man_Capabilities != null))
                    {
                        if ((_Current_AppXManifest.IManifestPackage.man_Capabilities.FindCapability_InternetClient()))
                        {
                            foundCapability = true;
                        }
                    }
                    if (!foundCapability)
                    {

                        bool alreadyHave = false;
                        foreach (var issue in AnalyzedIssueRecommendedList)
                        {
                            if (issue.IssueType == AnalyzedIssueType.IssueType_AddCapability_InternetClient)
                            {
                                alreadyHave = true;
                                break;
                            }
                        }
                        if (!alreadyHave)
                        {
                            AnalyzedIssue anI = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddCapability_InternetClient);
                            OrderedAddToRecommendedList(anI);

                        }
                    }
                }


            }
            catch (Exception ex1)
            {

                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Dll Bitness", ex1.Message);
            }


        }

        /// <summary>
        /// Classifies each .dll or .dll.debug ingredient by PE bitness, keyed on its lower-cased
        /// file name without the folder. It returns null when no DLL lies outside vfs\systemx86,
        /// vfs\systemx64 and vfs\windows\microsoft.net\assembly. It returns true when some name
        /// appears with different bitness and no name repeats within one bitness, and false
        /// otherwise. It rebuilds AnalyzedDllList as it goes.
        /// </summary>
        bool? AnalyzeDlls(List<Ingredient> IngredientList)
        {
            // There is one list of leaf names per bitness. A name already in its own list marks a
            // duplicate, and a name already in another list marks mixed bitness.
            List<string> List32 = new List<string>();
            List<string> List64 = new List<string>();
            List<string> ListAnyCpu = new List<string>();

            bool haveDlls = false;
            bool haveDllsNeedingMoving = false;
            bool mixedBitnessDetected = false;

            AnalyzedDllList.Clear();

            foreach (Ingredient ing in IngredientList)
            {
                try
                {
                    if (ing.PackageName.ToLower().EndsWith(".dll") || ing.PackageName.ToLower().EndsWith(".dll.debug"))
                    {
                        // The AnalyzedDll is created once per ingredient and cached on it with
                        // HaveAnalyzedDll, so later calls reuse it instead of building a new one.
                        AnalyzedDll anaDll = ing.AnalyzedDll;
                        //load if null
                        if (!ing.HaveAnalyzedDll)
                        {
                            anaDll = new AnalyzedDll(ing);
                            ing.AnalyzedDll = anaDll;
                            ing.HaveAnalyzedDll = true;
                        }
                        //*move
                        if (anaDll != null)
                        {
                            // Every analyzed DLL goes into AnalyzedDllList, including those in the
                            // system and .NET assembly folders, and Analyze_Dll_Bitness reads that
                            // list for its WebView2 check.
                            AnalyzedDllList.Add(anaDll);

                            // DLLs already in the x86/x64 system folders or the .NET assembly
                            // folder are left out of the bitness comparison.
                            if (!(
                            ((ing.PackageName.ToLower().StartsWith(@"vfs\systemx86")) || (ing.PackageName.ToLower().StartsWith(@"vfs\systemx64")) || (ing.PackageName.ToLower().StartsWith(@"vfs\windows\microsoft.net\assembly"))
                            )))
                            {
                                // haveDlls is set before the PE check, so a DLL without PE info
                                // still makes the result non-null.
                                haveDlls = true;

                                if (anaDll.peinfo != null)
                                {
                                    ing.peinfo = anaDll.peinfo;

                                    //we have all we need for the Dll
                                    string fileName = ing.PackageName.ToLower();
                                    if (fileName.Contains('\\'))
                                        fileName = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                                    // Example: an x86 "App\x86\foo.dll" followed by an x64
                                    // "App\x64\foo.dll" sets only mixedBitnessDetected, giving
                                    // true. Adding an x86 "Other\foo.dll" also sets
                                    // haveDllsNeedingMoving, which turns the result to false. Bit
                                    // types other than these three are ignored.
                                    switch (anaDll.peinfo.bitwin.exebittype)
                                    {
                                        case PeInfo.ExeBitType.x86:

                                            if (IsInStringList(fileName, List32))
                                                haveDllsNeedingMoving = true;
                                            else
                                                List32.Add(fileName);
                                            if (IsInStringList(fileName, List64))
                                                mixedBitnessDetected = true;
                                            if (IsInStringList(fileName, ListAnyCpu))
                                                mixedBitnessDetected = true;
                                            break;
                                        case PeInfo.ExeBitType.x64:
                                            if (IsInStringList(fileName, List32))
                                                mixedBitnessDetected = true;

                                            if (IsInStringList(fileName, List64))
                                                haveDllsNeedingMoving = true;
                                            else
                                                List64.Add(fileName);

                                            if (IsInStringList(fileName, ListAnyCpu))
                                                mixedBitnessDetected = true;
                                            break;
                                        case PeInfo.ExeBitType.AnyCPU:
                                            if (IsInStringList(fileName, List32))
                                                mixedBitnessDetected = true;
                                            if (IsInStringList(fileName, List64))
                                                mixedBitnessDetected = true;
                                            if (IsInStringList(fileName, ListAnyCpu))
                                                haveDllsNeedingMoving = true;
                                            else
                                                ListAnyCpu.Add(fileName);
                                            break;

                                        default:

                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex1)
                {

                    // A failure on one ingredient is logged with its package name, and the scan
                    // continues with the next ingredient.
                    ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Dll Analysis", ing.PackageName + " error=" + ex1.Message);
                }

            }

            if (!haveDlls)
                return null;

            if (mixedBitnessDetected && !haveDllsNeedingMoving)
                return true;

            return false;
        }



        /// <summary>
        /// Finds known Visual C++ runtime DLLs and compares the vcruntime140.dll versions inside
        /// and outside the system folders. Replaceable runtimes are reported as a recommended issue
        /// when AutoFixVcRuntimes is true and as an optional one otherwise.
        /// AnalyzedVC_RuntimeFileList is cleared and rebuilt on each call.
        /// </summary>
        void Analyze_VCRuntimes(Ingredients ingredients, bool AutoFixVcRuntimes)
        {
            try
            {
                //global var to pass back
                AnalyzedVC_RuntimeFileList.Clear();

                foreach (var ing in ingredients.IngredientList)
                {
                    //make a list of vcxxx.dll files

                    foreach (var filename in KnownVCRuntimeFilenames.Filenames)
                    {
                        // The first known file name that is a case-insensitive suffix of the
                        // package name decides. PE info is loaded from the source file if missing,
                        // and a file whose version comes out Unknown is dropped. The break limits
                        // each ingredient to one entry.
                        if (ing.PackageName.ToLower().EndsWith(filename.ToLower()) == true)
                        {
                            if (ing.peinfo == null)
                            {
                                ing.peinfo = new AnalyzedPeInfo(ing.SourceName);
                            }
                            AnalyzedVC_RuntimeFile vcFile = new AnalyzedVC_RuntimeFile(ing);
                            if (vcFile.vcRuntimeVersion == VCRuntimeVersions.Unknown)
                                break;
                            AnalyzedVC_RuntimeFileList.Add(vcFile);
                            break;
                        }
                    }
                }

                string? vcruntimeVersion64bit = null;
                string? vcruntimeVersion32bit = null;

                bool systemsUpdated = false;

                foreach (var vcFile in AnalyzedVC_RuntimeFileList)
                {
                    // Only VCruntime140.dll copies take part in the version comparison. Copies
                    // under VFS\SystemX64 or VFS\SystemX86 feed vcruntimeVersion64bit, and copies
                    // anywhere else feed vcruntimeVersion32bit; each variable keeps the greatest
                    // version string by CompareTo.
                    if (vcFile.ingredient.PackageName.EndsWith(@"VCruntime140.dll", StringComparison.OrdinalIgnoreCase))
                    {
                        if ((vcFile.ingredient.PackageName.StartsWith(@"VFS\SystemX64", StringComparison.OrdinalIgnoreCase)) || (vcFile.ingredient.PackageName.StartsWith(@"VFS\SystemX86", StringComparison.OrdinalIgnoreCase)))
                        {
                            string foundVCPVersion = vcFile.Get_VCRuntime_VersionString;
                            if (vcruntimeVersion64bit != null)
                            {
                                if (foundVCPVersion.CompareTo(vcruntimeVersion64bit) > 0)
                                {
                                    vcruntimeVersion64bit = foundVCPVersion;
                                }
                            }
                            else
                            {
                                vcruntimeVersion64bit = foundVCPVersion;
                            }


                        }
                        else
                        {
                            string foundVCPVersion = vcFile.Get_VCRuntime_VersionString;
                            if (vcruntimeVersion32bit != null)
                            {
                                if (foundVCPVersion.CompareTo(vcruntimeVersion32bit) > 0)
                                {
                                    vcruntimeVersion32bit = foundVCPVersion;
                                }
                            }
                            else
                            {
                                vcruntimeVersion32bit = foundVCPVersion;
                            }
                        }

                    }


                }

                // systemsUpdated is true only when both versions exist and the copy outside the
                // system folders compares greater than the copy inside them.
                if (vcruntimeVersion64bit != null)
                    if (vcruntimeVersion32bit != null)
                        if (vcruntimeVersion32bit.CompareTo(vcruntimeVersion64bit) > 0)
                        {
                            systemsUpdated = true;

                        }
                // Replaceable files of the listed versions are flagged UsesArchitecture when their
                // PE type is x86 or x64. Other versions, and AnyCPU or other types, stay
                // unflagged.
                foreach (var vcFile in AnalyzedVC_RuntimeFileList)
                {
                    if (vcFile.IsReplaceable)
                    {
                        if (
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_16) ||
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_29) ||
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_30) ||
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_31) ||
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_32) ||
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_34) ||
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_36) ||
                            (vcFile.vcRuntimeVersion == VCRuntimeVersions.v14_42))
                        {
                            if (vcFile.peinfo.bitwin.exebittype == PeInfo.ExeBitType.x86)
                            {

                                vcFile.UsesArchitecture = true;
                            }
                            else if (vcFile.peinfo.bitwin.exebittype == PeInfo.ExeBitType.x64)
                            {
                                vcFile.UsesArchitecture = true;
                            }
                        }
                    }
                }

                bool foundFiles = false;

                foreach (var vcFile in AnalyzedVC_RuntimeFileList)
                {
                    if (vcFile.IsReplaceable)
                    {
                        foundFiles = true;
                        break;
                    }
                }


                // The issue carries the whole list, including files that are not replaceable, but
                // it is added only when at least one file is replaceable.
                if ((AnalyzedVC_RuntimeFileList.Count > 0) && (foundFiles == true))
                {
                    if (AutoFixVcRuntimes)
                    {
                        OrderedAddToRecommendedList(new AnalyzedIssue(AnalyzedIssueType.IssueTypeVCRuntime, AnalyzedVC_RuntimeFileList));
                    }
                    else
                    {
                        OrderedAddToOptionalList(new AnalyzedIssue(AnalyzedIssueType.IssueTypeVCRuntime, AnalyzedVC_RuntimeFileList));
                    }
                }
                // When auto-fixing is off and a newer runtime sits outside the system folders, an
                // unfixable issue asks for manual intervention.
                if (systemsUpdated && (!AutoFixVcRuntimes))
                {
                    AnalyzedIssue _anIss = new AnalyzedIssue(AnalyzedIssueType.IssueTypeVCRuntimeNewer);
                    _anIss.IssueNotFixableAtCurrent = true;
                    _anIss.WhyIssueNotFixable = "Manual intervention suggested.";
                    OrderedAddToUnfixableList(_anIss);
                }
            }
            catch (Exception ex1)
            {

                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing VC Runtimes", ex1.Message);
            }

        }


    }

}
