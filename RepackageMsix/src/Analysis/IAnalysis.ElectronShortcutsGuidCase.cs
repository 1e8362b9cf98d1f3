/*
 * Runs a set of package checks over the ingredient list, the AppX manifest, the PSF JSON
 * configuration and the virtual registry, and turns each finding into an AnalyzedIssue. Findings
 * are queued through OrderedAddToRecommendedList, OrderedAddToUnfixableList or
 * OrderedAddToPrePsfList, so each one lands in the group that matches how it can be handled. The
 * checks share instance state: _Ingredients, _Current_AppXManifest, _VRegistry, the HasUtf16Paths
 * and IsAdvancedInstallerPackageOriginally flags, and the lists AnalyzedIssueRecommendedList,
 * AnalyzedShortcutToDesktopInManifestList and AnalyzedCOMShortNameList. The last two lists are
 * cleared at the start of the check that fills them. Several checks wrap their work in a try block
 * and report an exception through ZalsaTia_PROVIDER with the manifest identity name and a stage
 * label, so a failure ends only that check. The GUID case check walks every COM-related extension
 * in the manifest and stops at the first GUID that is not all lower case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Desktop7;
using RepackageMsix.IPackage.Com;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Raises an Electron sandbox issue unless the PSF configuration already sets
        /// ELECTRON_DISABLE_SANDBOX through an environment variable fixup. The signatures come from
        /// this._Ingredients rather than from a parameter, so that field must be filled before this
        /// runs. Where the issue lands depends on PSF. With an environment variable fixup in use it
        /// is recommended. Without one it is marked unfixable and stored only when an .asar or
        /// squirrel file was seen. Example: an app.asar ingredient and a null currentJson give an
        /// unfixable issue with ElectronAsarDetected true and SquirrelDetected false.
        /// </summary>
        private void Analyze_Electron(PsfJson.PsfJson currentJson)
        {
            // Any exception in the scans below skips the rest of the check, so no issue of this
            // type is queued for that run.
            try
            {
                //Look Electron signatures
                bool asar_detected = false;
                // These flags are filled independently of each other. squirrel_detected comes from
                // file names, psf_detected is set when a process has an environment variable
                // fixup, and fileRedirectionFixup_Detected is set only when that fixup names
                // ELECTRON_DISABLE_SANDBOX.
                bool squirrel_detected = false;
                bool psf_detected = false;
                bool fileRedirectionFixup_Detected = false;

                // Names are lowered before comparing, so APP.ASAR and app.asar both match. Because
                // of the else-if, one ingredient sets at most one flag: a name ending in .asar
                // that also contains squirrel counts only as asar.
                foreach (Ingredient ingredient in this._Ingredients.IngredientList)
                {
                    if (ingredient.PackageName.ToLower().EndsWith(".asar"))
                    {
                        // Once set, a flag is never cleared, so one matching file among thousands
                        // is enough.
                        asar_detected = true;
                    }
                    else if (ingredient.PackageName.ToLower().Contains("squirrel"))
                    {
                        squirrel_detected = true;
                    }
                }

                //Checking for environment var fixup
                if (currentJson != null && currentJson.GetProcCount > 0)
                {
                    // Only the first process with IsEnvVarPresent is examined, because the break
                    // after its fixups ends the loop whether or not the variable was found.
                    // Example: process one has an environment variable fixup without the sandbox
                    // variable and process two has one with it; the result is still not detected.
                    foreach (PsfJson.JConfig_Process psfProcess in currentJson.jconfig.processes)
                    {
                        if (psfProcess.IsEnvVarPresent)
                        {
                            // psf_detected is set before the fixups are scanned. A process that
                            // reports an environment variable fixup therefore counts as PSF in use
                            // even if no dll name matches below.
                            psf_detected = true;
                            foreach (PsfJson.JConfigFixup fixup in psfProcess.fixups)
                            {
                                // The dll name is matched as a lower-cased substring, so any dll
                                // name that contains envvarfixup in any case is accepted.
                                if (fixup.dll.ToLower().Contains("envvarfixup"))
                                {
                                    // Only the remediations of a matching fixup are searched.
                                    // Other fixups on the process cannot set the flag.
                                    foreach (PsfJson.JConfig_FixupConfig_EnvVarFixups_Remediation remediation in fixup.config.envvar.remediations)
                                    {
                                        // OrdinalIgnoreCase means electron_disable_sandbox also
                                        // matches.
                                        if (remediation.VariableName.Equals("ELECTRON_DISABLE_SANDBOX", StringComparison.OrdinalIgnoreCase))
                                        {
                                            fileRedirectionFixup_Detected = true;
                                            // This break leaves only the remediation loop. The
                                            // remaining fixups of the same process are still
                                            // visited, which does not change the result because
                                            // the flag is never reset to false.
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }

                //inform user of recommended PSF env var fix, if electron detcted
                if (!fileRedirectionFixup_Detected)
                {
                    // The issue is built only when the sandbox variable was not found. The two
                    // signature flags are copied into the detail object so the issue records which
                    // Electron marker was seen; both can be false when only the PSF condition led
                    // here.
                    AnalyzedElectron analyzedElectron = new AnalyzedElectron();
                    analyzedElectron.ElectronAsarDetected = asar_detected;
                    analyzedElectron.SquirrelDetected = squirrel_detected;
                    AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_DisableElectronSandbox, analyzedElectron);

                    if (psf_detected)
                    {
                        // With an environment variable fixup in use, the issue is treated as
                        // fixable. The reason text is cleared and the issue is recommended, even
                        // when neither Electron signature was seen.
                        issue.WhyIssueNotFixable = null;
                        OrderedAddToRecommendedList(issue);
                    }
                    else
                    {
                        // Without such a fixup, the issue carries a fixed reason string and the
                        // not-fixable flag.
                        issue.IssueNotFixableAtCurrent = true;
                        issue.WhyIssueNotFixable = "No PSF Environment Variable Fixup in use.";

                        // A package with no Electron signature and no PSF fixup produces no stored
                        // issue; the object built above is dropped.
                        if (asar_detected || squirrel_detected)
                        {
                            OrderedAddToUnfixableList(issue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The report reads _Current_AppXManifest, not a parameter, so that field has to be
                // set for the handler itself to complete. A null fixup config or remediation list
                // would end up here.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Electron", e.Message);
            }
        }

        //Known Issue
        private void Analyze_MissingFiles(Ingredients ingredients, AppXManifest currentAppXManifest)
        {
            // Reports fonts declared in the manifest's uap4 shared-font extensions that have no
            // matching ingredient. Each font's File value is looked up by package name, and every
            // miss becomes an AnalyzedMissingFile with IsMissingFont set and
            // HasBeenRemovedFromManifest false. All misses across every application go into a
            // single MissingFile issue on the recommended list. When nothing is missing, no issue
            // is added. Example: two applications each declare one font and one of those files is
            // absent; the result is one issue holding one file.
            try
            {
                //Fonts
                List<AnalyzedMissingFile> Analyzed_MissingFonts_FilesList = new List<AnalyzedMissingFile>();
                // A manifest without an Applications element has no fonts to check. The list stays
                // empty and no issue is raised.
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (global::RepackageMsix.IPackage.Foundation.Application foundation_Application in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        // Applications without extensions, or without uap4 extensions, are skipped
                        // rather than treated as errors.
                        if (foundation_Application.Extensions != null && foundation_Application.Extensions.Uap4_ExtensionsList != null)
                        {
                            foreach (global::RepackageMsix.IPackage.Uap4.ApplicationExtension uap4_Extension in foundation_Application.Extensions.Uap4_ExtensionsList)
                            {
                                //fonts
                                if (uap4_Extension.Uap4_SharedFontsList != null && uap4_Extension.Uap4_SharedFontsList.Count > 0)
                                {
                                    // Each shared-fonts element can list several fonts, and every
                                    // one is checked separately.
                                    foreach (global::RepackageMsix.IPackage.Uap4.SharedFonts uap4_sharedFont in uap4_Extension.Uap4_SharedFontsList)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Uap4.Font font in uap4_sharedFont.Fonts)
                                        {
                                            // The File value is used exactly as written in the
                                            // manifest. A null result is taken to mean the font is
                                            // not shipped in the package.
                                            Ingredient ingredient = ingredients.FindIngredientByPackageName(font.File);
                                            if (ingredient == null)
                                            {
                                                AnalyzedMissingFile analyzedMissingFile = new AnalyzedMissingFile()
                                                {
                                                    FilePath = font.File,
                                                    IsMissingFont = true,
                                                    HasBeenRemovedFromManifest = false,
                                                };

                                                // Duplicate declarations are not merged, so a font
                                                // listed twice and missing appears twice in the
                                                // list.
                                                Analyzed_MissingFonts_FilesList.Add(analyzedMissingFile);
                                            }
                                        }
                                    }
                                }

                                //none other yet
                            }
                        }
                    }
                }

                //Check if detected
                if (Analyzed_MissingFonts_FilesList.Count > 0)
                {
                    // The issue holds the whole list, so all missing fonts across all applications
                    // travel together as one recommendation.
                    AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_MissingFile, Analyzed_MissingFonts_FilesList);
                    OrderedAddToRecommendedList(issue);
                }
            }
            catch (Exception e)
            {
                // An exception discards any fonts collected so far, because the issue is built
                // only after every loop has finished.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Missing Files", e.Message);
            }
        }
        //Known Issue
        private void Analyzed_Desktop7Shortcuts(Ingredients ingredients, AppXManifest currentAppXManifest, bool RemoveDesktopShortcuts)
        {
            // Checks each desktop7 windows.shortcut entry in the manifest for a matching .lnk
            // ingredient and, when the .lnk can be read, for an icon file inside the package. A
            // shortcut is marked bad in three cases: its relative path is null, its .lnk is not an
            // ingredient, or its icon path names a file that is not an ingredient. Bad entries get
            // the application's Executable as the expected target and its Square150x150Logo as the
            // expected icon. Shortcuts whose path still starts with [{Desktop}] after the rewrite
            // below are checked only when RemoveDesktopShortcuts is true. All bad shortcuts gather
            // in one BadLnk_Desktop7Shortcut issue.
            try
            {
                //You must check each lnk separately to see if the icon exists
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    // Each application is handled on its own, so the suggested target and icon for
                    // a bad shortcut always come from the application that declares it.
                    foreach (global::RepackageMsix.IPackage.Foundation.Application foundation_Application in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (foundation_Application.Extensions != null && foundation_Application.Extensions.Desktop7_ExtensionsList != null)
                        {
                            foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension desktop7_Extension in foundation_Application.Extensions.Desktop7_ExtensionsList)
                            {
                                // The category comparison is ordinal and case-sensitive. Only the
                                // exact value windows.shortcut is examined, and other desktop7
                                // categories are ignored.
                                if (desktop7_Extension.Category.Equals("windows.shortcut"))
                                {
                                    foreach (global::RepackageMsix.IPackage.Desktop7.Shortcut desktop7_Shortcut in desktop7_Extension.ShortcutList)
                                    {
                                        // One analysis object is made per shortcut. It is kept
                                        // only if it ends up with HasBadLnk set.
                                        AnalyzedDesktop7Shortcut analyzedDesktop7Shortcut = new AnalyzedDesktop7Shortcut(desktop7_Shortcut);
                                        // Every shortcut reached here comes from the manifest, so
                                        // this flag is set without a condition.
                                        analyzedDesktop7Shortcut.IsPresentInManifest = true;

                                        //calculate relative path
                                        string relativeShortcutPath = analyzedDesktop7Shortcut.GetRelativeShortcutPath;
                                        // A null relative path cannot be looked up, so it is
                                        // handled like a missing .lnk in the final else branch.
                                        if (relativeShortcutPath != null)
                                        {
                                            // Paths that begin with a [{ token are rewritten by
                                            // ReplaceRegistryPathWithVFS before the lookup,
                                            // because ingredients are found by their
                                            // package-relative name.
                                            if (relativeShortcutPath.StartsWith("[{"))
                                            {
                                                relativeShortcutPath = Statics.StaticClass.ReplaceRegistryPathWithVFS(relativeShortcutPath);
                                            }

                                            //check if in desktop
                                            if (!relativeShortcutPath.StartsWith("[{Desktop}]") || RemoveDesktopShortcuts)
                                            {
                                                //check if package includes ingredient lnk file
                                                Ingredient lnkIngredient = ingredients.FindIngredientByPackageName(relativeShortcutPath);
                                                if (lnkIngredient != null)
                                                {
                                                    // The LnkFile is built from this._Ingredients, while
                                                    // the lookup above used the ingredients parameter.
                                                    // ReadLnkFile is given the ingredient's SourceName,
                                                    // not the package name used for the lookup.
                                                    LnkFile lnkFile = new LnkFile(this._Ingredients);
                                                    // If the .lnk cannot be read, or has no icon
                                                    // location, the shortcut is not flagged at all.
                                                    if (lnkFile.ReadLnkFile(lnkIngredient.SourceName))
                                                    {
                                                        if (lnkFile.IconLocation != null)
                                                        {
                                                            //process lnk file icon
                                                            string lnkIconLocationAfterProcessing = Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(lnkFile.IconLocation);

                                                            //check if icon is package relative / not indeterminate
                                                            if (!lnkIconLocationAfterProcessing.Equals(",0"))
                                                            {
                                                                // An icon location without a comma is looked up
                                                                // whole. With a comma, only the text before the
                                                                // first comma is used. Example: Assets\app.ico,2 is
                                                                // looked up as Assets\app.ico.
                                                                if (!lnkIconLocationAfterProcessing.Contains(","))
                                                                {
                                                                    //check if icon is in package
                                                                    if (ingredients.FindIngredientByPackageName(lnkIconLocationAfterProcessing) == null)
                                                                    {
                                                                        // The .lnk itself was found, so only
                                                                        // HasMissingIconIngredient is set, not
                                                                        // HasMissingLnkIngredient.
                                                                        analyzedDesktop7Shortcut.HasBadLnk = true;
                                                                        analyzedDesktop7Shortcut.HasMissingIconIngredient = true;
                                                                        analyzedDesktop7Shortcut.TargetExeShouldBe = foundation_Application.Executable;
                                                                        // Uap3 visual elements take precedence over uap
                                                                        // ones. When neither exists, IconShouldBe is left
                                                                        // unset.
                                                                        if (foundation_Application.Uap3_VisualElementsChoice != null)
                                                                        {
                                                                            analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo;
                                                                        }
                                                                        else if (foundation_Application.Uap_VisualElementsChoice != null)
                                                                        {
                                                                            analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap_VisualElementsChoice.Square150x150Logo;
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // IndexOf cannot return -1 here, because this branch
                                                                    // runs only when the string contains a comma.
                                                                    string prePreDash = lnkIconLocationAfterProcessing.Substring(0, lnkIconLocationAfterProcessing.IndexOf(','));
                                                                    //check if icon is in package
                                                                    if (ingredients.FindIngredientByPackageName(prePreDash) == null)
                                                                    {
                                                                        // The outcome matches the comma-free branch: the
                                                                        // .lnk exists but its icon file does not.
                                                                        analyzedDesktop7Shortcut.HasBadLnk = true;
                                                                        analyzedDesktop7Shortcut.HasMissingIconIngredient = true;
                                                                        analyzedDesktop7Shortcut.TargetExeShouldBe = foundation_Application.Executable;
                                                                        if (foundation_Application.Uap3_VisualElementsChoice != null)
                                                                        {
                                                                            analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo;
                                                                        }
                                                                        else if (foundation_Application.Uap_VisualElementsChoice != null)
                                                                        {
                                                                            analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap_VisualElementsChoice.Square150x150Logo;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // No ingredient matches the .lnk path, so the
                                                    // manifest points at a shortcut file the package
                                                    // does not carry.
                                                    analyzedDesktop7Shortcut.HasBadLnk = true;
                                                    analyzedDesktop7Shortcut.HasMissingLnkIngredient = true;
                                                    analyzedDesktop7Shortcut.TargetExeShouldBe = foundation_Application.Executable;
                                                    if (foundation_Application.Uap3_VisualElementsChoice != null)
                                                    {
                                                        analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo;
                                                    }
                                                    else if (foundation_Application.Uap_VisualElementsChoice != null)
                                                    {
                                                        analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap_VisualElementsChoice.Square150x150Logo;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A null relative path is recorded as a missing .lnk,
                                            // with the same target and icon suggestions as the
                                            // branch above.
                                            analyzedDesktop7Shortcut.HasBadLnk = true;
                                            analyzedDesktop7Shortcut.HasMissingLnkIngredient = true;
                                            analyzedDesktop7Shortcut.TargetExeShouldBe = foundation_Application.Executable;
                                            if (foundation_Application.Uap3_VisualElementsChoice != null)
                                            {
                                                analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo;
                                            }
                                            else if (foundation_Application.Uap_VisualElementsChoice != null)
                                            {
                                                analyzedDesktop7Shortcut.IconShouldBe = foundation_Application.Uap_VisualElementsChoice.Square150x150Logo;
                                            }
                                        }

                                        //issues
                                        if (analyzedDesktop7Shortcut.HasBadLnk)
                                        {
                                            // A bad shortcut is appended to any
                                            // BadLnk_Desktop7Shortcut issue already on
                                            // AnalyzedIssueRecommendedList. The scan has no break,
                                            // so every such issue present receives the shortcut.
                                            bool shouldAddNewItem = true;
                                            foreach (AnalyzedIssue issue in AnalyzedIssueRecommendedList)
                                            {
                                                if (issue.IssueType == AnalyzedIssueType.IssueType_BadLnk_Desktop7Shortcut)
                                                {
                                                    shouldAddNewItem = false;
                                                    issue.Analyzed_Desktop7Shortcut_IssueList.Add(analyzedDesktop7Shortcut);
                                                }
                                            }

                                            // A new issue is created only when none exists. After
                                            // that issue appears in the recommended list, later
                                            // bad shortcuts from any application are appended to
                                            // it instead of creating another issue.
                                            if (shouldAddNewItem)
                                            {
                                                AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_BadLnk_Desktop7Shortcut, analyzedDesktop7Shortcut);
                                                OrderedAddToRecommendedList(issue);
                                            }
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
                // An exception stops the walk partway. Shortcuts already added to an issue stay
                // there, and the rest are not checked.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Desktop7 Shortcuts", e.Message);
            }
        }
        //Known Issue
        private void Analyzed_Utf16Paths(Ingredients ingredients)
        {
            // Sets HasUtf16Paths when any ingredient's SourceName contains a character outside
            // 7-bit ASCII. The flag is reset first, so the result reflects only the ingredients
            // passed in, and the loop stops at the first hit. The flag is set only at the point
            // where the loop breaks, so an exception leaves it false.
            try
            {
                HasUtf16Paths = false;

                foreach (Ingredient ingredient in ingredients.IngredientList)
                {
                    // SourceName is tested, not PackageName, so non-ASCII characters that appear
                    // only in the package name are not detected.
                    if (IsUTF16(ingredient.SourceName))
                    {
                        HasUtf16Paths = true;
                        break;
                    }
                }
       
            }
            catch (Exception e)
            {
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Utf16Paths", e.Message);
            }
        }
        /// <summary>
        /// Returns true when any character of path has a value above 0x7F, meaning the string is
        /// not pure 7-bit ASCII. Masking with 0xFF80 keeps bits 7 to 15 of each UTF-16 code unit.
        /// For example, z is 0x007A and masks to 0, while é is 0x00E9 and masks to 0x0080, so the
        /// method returns at that character. An empty string returns false. A null path throws, and
        /// the caller's try block catches it.
        /// </summary>
        private bool IsUTF16(string path)
        {
            for (int i = 0; i < path.Length; i++)
            {
                // If any of the bits above the lower 7 are on, it definitely not ASCII.
                if ((path[i] & 0xFF80) != 0) 
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Detects an ingredient whose lowered package name contains aistub and ends with .exe. On
        /// the first match it sets IsAdvancedInstallerPackageOriginally, queues one fixable
        /// AdvancedInstaller issue on the pre-PSF list and returns true, so each call adds at most
        /// one issue. A null ingredients object, or no match, returns false without touching the
        /// flag, so a true value left by an earlier call is kept.
        /// </summary>
        private bool CheckIfAdvancedInstallerPackage(Ingredients ingredients)
        {
            if (ingredients != null)
            {
                foreach (Ingredient ingredient in ingredients.IngredientList)
                {
                    // Both conditions apply to the same lowered name. For example, AiStub.EXE
                    // matches, while aistub.dll and stub.exe do not.
                    if (ingredient.PackageName.ToLower().Contains("aistub") && ingredient.PackageName.ToLower().EndsWith(".exe"))
                    {
                        this.IsAdvancedInstallerPackageOriginally = true;
                        AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_Fix_AdvancedInstaller);
                        issue.IssueNotFixableAtCurrent = false;
                        OrderedAddToPrePsfList(issue);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Queues a fixable MasterPackager issue on the pre-PSF list when the manifest holds any
        /// COM GUID that is not all lower case. There is no try block here, so an exception from
        /// the GUID walk reaches the caller.
        /// </summary>
        private void CheckIfMasterPackager(AppXManifest appXManifest)
        {
            if (LookForUppercaseGuidsInManifest(appXManifest))
            {
                AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_Fix_MasterPackager);
                issue.IssueNotFixableAtCurrent = false;
                OrderedAddToPrePsfList(issue);
            }
        }
        /// <summary>
        /// Walks every application's com, com2 and com4 extension lists, including the com3 and
        /// com5 lists nested in their servers. It returns true at the first GUID-valued attribute
        /// that is not all lower case. Only windows.comServer and windows.comInterface are
        /// inspected; other categories fall through the switch. Null GUIDs count as acceptable.
        /// Because the walk returns at the first hit, the loop order changes only how much is
        /// scanned, not the answer. A null manifest or a missing Applications element gives false.
        /// </summary>
        private bool LookForUppercaseGuidsInManifest(AppXManifest appXManifest)
        {
            if (appXManifest != null && appXManifest.IManifestPackage.man_Applications != null)
            {
                foreach (global::RepackageMsix.IPackage.Foundation.Application foundation_Application in appXManifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (foundation_Application.Extensions != null)
                    {
                        // Within one application the three extension families are checked in turn:
                        // com, then com2, then com4.
                        foreach (global::RepackageMsix.IPackage.Com.ApplicationExtension com_Extension in foundation_Application.Extensions.Com_ApplicationExtensionList)
                        {
                            switch(com_Extension.Category)
                            {
                                // For com servers, the checked GUIDs are class Ids of exe, service
                                // and surrogate servers, ProgId Clsid values, and the Id, TreatAs
                                // and AutoConvertTo of each TreatAs class. The plain lists come
                                // first and then their Com3 counterparts.
                                case "windows.comServer":
                                    if (com_Extension.ComServerList != null)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com.ComServer com_Server in com_Extension.ComServerList)
                                        {
                                            foreach (global::RepackageMsix.IPackage.Com.ExeServer com_ExeServer in com_Server.ExeServers)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.OutOfProcessClass class_Com in com_ExeServer.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.ProgId progId_Com in com_Server.ProgIds)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(progId_Com.Clsid))
                                                {
                                                    return true;
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.SurrogateServer surrogateServerList_Com in com_Server.SurrogateServers)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.SurrogateClass class_Com in surrogateServerList_Com.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.BaseClass.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            // A TreatAs class carries three GUIDs, and any one of
                                            // them not in lower case is enough to return true.
                                            foreach (global::RepackageMsix.IPackage.Com.TreatAsClass treatAsClass_Com in com_Server.TreatAsClasses)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.BaseClass.Id))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.TreatAs))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.AutoConvertTo))
                                                {
                                                    return true;
                                                }
                                            }

                                            //Com3
                                            foreach (global::RepackageMsix.IPackage.Com.ExeServer exeServer_Com3 in com_Server.Com3_ExeServers)
                                            {
                                                foreach(global::RepackageMsix.IPackage.Com.OutOfProcessClass class_Com3 in exeServer_Com3.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com3.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.ProgId progId_Com3 in com_Server.Com3_ProgIds)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(progId_Com3.Clsid))
                                                {
                                                    return true;
                                                }
                                            }

                                            // Service servers hold exe servers in ClassList, so
                                            // their classes are reached one level deeper than
                                            // plain exe servers.
                                            foreach (global::RepackageMsix.IPackage.Com3.ServiceServer com3_ServiceServer in com_Server.Com3_ServiceServers)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.ExeServer exeServer_Com3 in com3_ServiceServer.ClassList)
                                                {
                                                    foreach (global::RepackageMsix.IPackage.Com.OutOfProcessClass class_Com3 in exeServer_Com3.Classes)
                                                    {
                                                        if (!LookForLowerCaseGuidOrNull(class_Com3.Id))
                                                        {
                                                            return true;
                                                        }
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.SurrogateServer surrogateServerList_Com in com_Server.Com3_SurrogateServers)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.SurrogateClass class_Com in surrogateServerList_Com.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.BaseClass.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.TreatAsClass treatAsClass_Com in com_Server.Com3_TreatAsClasses)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.BaseClass.Id))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.TreatAs))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.AutoConvertTo))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // For com interfaces, the checked values are the proxy stub
                                // BaseClass Id, the interface Id and the type library Id.
                                case "windows.comInterface":
                                    if (com_Extension.ComInterfaceList != null)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com.ComInterface com_Interface in com_Extension.ComInterfaceList)
                                        {
                                            foreach (global::RepackageMsix.IPackage.Com.ProxyStub proxyStubList_Com in com_Interface.ProxyStubList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(proxyStubList_Com.BaseClass.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com.Interface interfaceList_Com in com_Interface.InterfaceList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(interfaceList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com.TypeLib typeLibList_Com in com_Interface.TypeLibList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(typeLibList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                    break;

                            }

                        }

                        // Com2 servers expose the same kinds of entries as com servers under
                        // different list names, and the same GUID fields are checked in them.
                        foreach (global::RepackageMsix.IPackage.Com2.ApplicationExtension com2_Extension in foundation_Application.Extensions.Com2_ApplicationExtensionList)
                        {
                            switch (com2_Extension.Category)
                            {
                                case "windows.comServer":
                                    if (com2_Extension.ComServerList != null)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com2.ComServer com_Server in com2_Extension.ComServerList)
                                        {
                                            foreach (global::RepackageMsix.IPackage.Com.ExeServer com_ExeServer in com_Server.Com_ExeServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.OutOfProcessClass class_Com in com_ExeServer.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.ProgId progId_Com in com_Server.Com_ProgIdList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(progId_Com.Clsid))
                                                {
                                                    return true;
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.SurrogateServer surrogateServerList_Com in com_Server.Com_SurrogateServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.SurrogateClass class_Com in surrogateServerList_Com.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.BaseClass.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.TreatAsClass treatAsClass_Com in com_Server.Com_TreatAsClassList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.BaseClass.Id))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.TreatAs))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.AutoConvertTo))
                                                {
                                                    return true;
                                                }
                                            }

                                            //Com3
                                            foreach (global::RepackageMsix.IPackage.Com.ExeServer com3_ExeServer in com_Server.Com3_ExeServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.OutOfProcessClass class_Com in com3_ExeServer.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.ProgId progId_Com in com_Server.Com3_ProgIdList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(progId_Com.Clsid))
                                                {
                                                    return true;
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com3.ServiceServer com3_ServiceServer in com_Server.Com3_ServiceServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.ExeServer exeServer_Com3 in com3_ServiceServer.ClassList)
                                                {
                                                    foreach (global::RepackageMsix.IPackage.Com.OutOfProcessClass class_Com3 in exeServer_Com3.Classes)
                                                    {
                                                        if (!LookForLowerCaseGuidOrNull(class_Com3.Id))
                                                        {
                                                            return true;
                                                        }
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com3.SurrogateServer surrogateServerList_Com in com_Server.Com3_SurrogateServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com.SurrogateClass class_Com in surrogateServerList_Com.Classes)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.BaseClass.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            foreach (global::RepackageMsix.IPackage.Com.TreatAsClass treatAsClass_Com in com_Server.Com3_TreatAsClassList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.BaseClass.Id))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.TreatAs))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.AutoConvertTo))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case "windows.comInterface":
                                    if (com2_Extension.ComInterfaceList != null)
                                    {
                                        // The com2 interface lists are checked in a different
                                        // order than the com ones (interfaces, type libraries,
                                        // proxy stubs), which does not affect the result.
                                        foreach (global::RepackageMsix.IPackage.Com2.ComInterface com_Interface in com2_Extension.ComInterfaceList)
                                        {
                                            foreach (global::RepackageMsix.IPackage.Com.Interface interfaceList_Com in com_Interface.Com_InterfaceList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(interfaceList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com.TypeLib typeLibList_Com in com_Interface.Com_TypeLibList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(typeLibList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com.ProxyStub proxyStubList_Com in com_Interface.Com_ProxyStubList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(proxyStubList_Com.BaseClass.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                        }

                        // Com4 servers add plain classes, in-process handlers and servers, service
                        // servers, managed in-process servers and class reference lists, and each
                        // of these carries a checked Id. The Com5 handler and server lists nested
                        // in the same server are checked last.
                        foreach (global::RepackageMsix.IPackage.Com4.ApplicationExtension com4_Extension in foundation_Application.Extensions.Com4_ApplicationExtensionList)
                        {
                            switch (com4_Extension.Category)
                            {
                                case "windows.comServer":
                                    if (com4_Extension.ComServerList != null)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com4.ComServer com_Server in com4_Extension.ComServerList)
                                        {
                                            foreach (global::RepackageMsix.IPackage.Com4.Class classList_Com in com_Server.ClassList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(classList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.ExeServer exeServerList_Com in com_Server.ExeServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com4.OutOfProcessClass class_Com in exeServerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }

                                                // Class references are checked as strictly as class
                                                // definitions, so an upper-case Id in a reference
                                                // alone is enough to return true.
                                                foreach (global::RepackageMsix.IPackage.Com4.OutProcessClassReference classReference_Com in exeServerList_Com.ClassReferenceList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(classReference_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.InProcessHandler inProcessHandlerList_Com in com_Server.InProcessHandlerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com4.InProcessClass class_Com in inProcessHandlerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }

                                                foreach (global::RepackageMsix.IPackage.Com4.InProcessClassReference classReference_Com in inProcessHandlerList_Com.ClassReferenceList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(classReference_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.InProcessServer inProcessServerList_Com in com_Server.InProcessServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com4.InProcessServerClass class_Com in inProcessServerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }

                                                foreach (global::RepackageMsix.IPackage.Com4.InProcessServerClassReference classReference_Com in inProcessServerList_Com.ClassReferenceList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(classReference_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.ProgId progIdList_Com in com_Server.ProgIdList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(progIdList_Com.Clsid))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.ServiceServer serviceServerList_Com in com_Server.ServiceServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com4.Class class_Com in serviceServerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.SurrogateServer surrogateServerList_Com in com_Server.SurrogateServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com4.SurrogateClass class_Com in surrogateServerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }

                                                foreach (global::RepackageMsix.IPackage.Com4.SurrogateServerClassReference surrogateServerClassReference_Com in surrogateServerList_Com.ClassReferenceList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(surrogateServerClassReference_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.TreatAsClass treatAsClass_Com in com_Server.TreatAsClassList)
                                            {
                                                // Com4 TreatAs classes carry their own Id rather
                                                // than a BaseClass, unlike the com and com2
                                                // versions.
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.Id))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.TreatAs))
                                                {
                                                    return true;
                                                }
                                                if (!LookForLowerCaseGuidOrNull(treatAsClass_Com.AutoConvertTo))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.ManagedInProcessServer managedInProcessServerList_Com in com_Server.ManagedInProcessServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com4.ManagedInProcessServerClass class_Com in managedInProcessServerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }

                                                foreach (global::RepackageMsix.IPackage.Com4.ManagedInProcessServerClassReference classReference_Com in managedInProcessServerList_Com.ClassReferenceList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(classReference_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }

                                            //Com5
                                            foreach (global::RepackageMsix.IPackage.Com5.InProcessHandler inProcessHandlerList_Com in com_Server.Com5_InProcessHandlerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com5.InProcessClass class_Com in inProcessHandlerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }

                                                foreach (global::RepackageMsix.IPackage.Com5.InProcessClassReference classReference_Com in inProcessHandlerList_Com.ClassReferenceList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(classReference_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com5.InProcessServer inProcessServerList_Com in com_Server.Com5_InProcessServerList)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Com5.InProcessServerClass class_Com in inProcessServerList_Com.ClassList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(class_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }

                                                foreach (global::RepackageMsix.IPackage.Com5.InProcessServerClassReference classReference_Com in inProcessServerList_Com.ClassReferenceList)
                                                {
                                                    if (!LookForLowerCaseGuidOrNull(classReference_Com.Id))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case "windows.comInterface":
                                    if (com4_Extension.ComInterfaceList != null)
                                    {
                                        foreach (global::RepackageMsix.IPackage.Com4.ComInterface com_Interface in com4_Extension.ComInterfaceList)
                                        {
                                            foreach (global::RepackageMsix.IPackage.Com4.Interface interfaceList_Com in com_Interface.InterfaceList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(interfaceList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.TypeLib typeLibList_Com in com_Interface.TypeLibList)
                                            {
                                                if (!LookForLowerCaseGuidOrNull(typeLibList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                            foreach (global::RepackageMsix.IPackage.Com4.ProxyStub proxyStubList_Com in com_Interface.ProxyStubList)
                                            {
                                                // Com4 proxy stubs also carry the Id directly.
                                                if (!LookForLowerCaseGuidOrNull(proxyStubList_Com.Id))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }

                        }
                    }
                }
            }

            // Reached only when every visited GUID was null or already lower case.
            return false;
        }
        /// <summary>
        /// Returns true when guid is null or equal to its own lower-cased form, and false
        /// otherwise. For example, {ab12} passes, {AB12} fails, and a value with no letters always
        /// passes. ToLower follows the current culture, while Equals compares ordinally.
        /// </summary>
        private bool LookForLowerCaseGuidOrNull(string guid)
        {
            if (guid != null)
            {
                if (guid.ToLower().Equals(guid))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //no guid is fine for our purposes.
            return true;
        }


        /// <summary>
        /// Collects every desktop7 windows.shortcut whose File starts with [{Desktop}]\, ignoring
        /// case, into AnalyzedShortcutToDesktopInManifestList, each paired with its application. If
        /// any were found, one RemoveShortcutsToDesktopFromAppXManifest issue is queued on the
        /// pre-PSF list. The list is cleared first so repeated runs do not accumulate entries. A
        /// null manifest or missing Applications element leaves the list empty and queues no issue.
        /// There is no try block, so exceptions reach the caller.
        /// </summary>
        private void CheckIfShortcutToDesktopForRemovalFromManifest(AppXManifest appXManifest)
        {
            this.AnalyzedShortcutToDesktopInManifestList.Clear();

            if (appXManifest != null && appXManifest.IManifestPackage.man_Applications != null)
            {
                foreach (global::RepackageMsix.IPackage.Foundation.Application foundation_Application in appXManifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    // AnyExtensions guards the extension access here, in place of the explicit
                    // null checks used by the other walks.
                    if (foundation_Application.AnyExtensions)
                    {
                        foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension desktop7_Extension in foundation_Application.Extensions.Desktop7_ExtensionsList)
                        {
                            // As in the shortcut analysis above, only the exact category
                            // windows.shortcut is considered.
                            if (desktop7_Extension.Category.Equals("windows.shortcut"))
                            {
                                foreach (global::RepackageMsix.IPackage.Desktop7.Shortcut desktop7_Shortcut in desktop7_Extension.ShortcutList)
                                {
                                    // The trailing backslash is part of the prefix, so a file
                                    // below the token is required. For example,
                                    // [{Desktop}]\app.lnk and [{desktop}]\app.lnk both match, but
                                    // [{Desktop}]app.lnk does not.
                                    if (desktop7_Shortcut.File.StartsWith(@"[{Desktop}]\", StringComparison.OrdinalIgnoreCase))
                                    {
                                        AnalyzedShortcutToDesktopInManifest analyzedShortcutToDesktopInManifest = new AnalyzedShortcutToDesktopInManifest(foundation_Application, desktop7_Shortcut);
                                        AnalyzedShortcutToDesktopInManifestList.Add(analyzedShortcutToDesktopInManifest);
                                    }
                                } //end each Desktop7 Shortcut
                            } //end if shortcut extension
                        } // end each extension
                    } // end if extensions exist
                } //end each app

                //all apps done

                if (AnalyzedShortcutToDesktopInManifestList.Count > 0)
                {
                    //Add to pre list
                    AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest, AnalyzedShortcutToDesktopInManifestList);
                    // Only one issue is queued per call, however many shortcuts or applications
                    // matched.
                    OrderedAddToPrePsfList(issue);
                }
            } //end check if appx isn't null
        }

        /// <summary>
        /// Passes four Classes keys of the virtual registry to CheckForComShortNamesUnderKey:
        /// machine and per-user, each in its native and WOW6432Node form. It then queues one
        /// fixable ShortNamesInCom issue on the pre-PSF list if AnalyzedCOMShortNameList is not
        /// empty. The list is cleared first so each run starts from nothing. Without a virtual
        /// registry no key is visited and no issue is raised.
        /// </summary>
        private void CheckIfComShortNames()
        {
            try
            {
                AnalyzedCOMShortNameList.Clear();
                if (_VRegistry != null)
                {
                    // Keys are found by their full path. The user paths contain the
                    // [{AppVCurrentUserSID}] token in place of a SID, so they are found only if
                    // the virtual registry stores them under that token.
                    VRegKey diff1 = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes");
                    VRegKey diff2 = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\WOW6432Node");
                    VRegKey diff3 = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes");
                    VRegKey diff4 = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\WOW6432Node");

                    // A hive the package does not touch returns null, and that key is simply
                    // skipped.
                    if (diff1 != null)
                    {
                        CheckForComShortNamesUnderKey(diff1);
                    }
                    if (diff2 != null)
                    {
                        CheckForComShortNamesUnderKey(diff2);
                    }
                    if (diff3 != null)
                    {
                        CheckForComShortNamesUnderKey(diff3);
                    }
                    if (diff4 != null)
                    {
                        CheckForComShortNamesUnderKey(diff4);
                    }
                }


                // The count is read after all four keys have been visited, so the single issue
                // reflects whatever the four visits left in the list.
                if (AnalyzedCOMShortNameList.Count > 0)
                {
                    //Add to pre list
                    AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_Fix_ShortNamesInCom, AnalyzedCOMShortNameList);
                    issue.IssueNotFixableAtCurrent = false;
                    OrderedAddToPrePsfList(issue);
                }

            }
            catch (Exception e)
            {
                // After an exception, entries already in AnalyzedCOMShortNameList stay there, but
                // no issue is queued.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Com ShortNames", e.Message);
            }
        }

        /// <summary>
        /// Looks up the CLSID and TypeLib subkeys of one Classes key and hands each one found to
        /// its own checker. A missing subkey is skipped, and a null key does nothing.
        /// </summary>
        private void CheckForComShortNamesUnderKey(VRegKey key)
        {
            if (key != null)
            {
                VRegKey appId = key.FindSubkey("AppId");
                VRegKey clsidkey = key.FindSubkey("CLSID");
                VRegKey typeLib = key.FindSubkey("TypeLib");

                // CLSID is handled before TypeLib, so any entries they add appear in that order
                // within one Classes key.
                if (clsidkey != null)
                {
                    CheckForComShortNamesUnderClsidKey(clsidkey);
                }

                if (typeLib != null)
                {
                    CheckForComShortNamesUnderTypeLibKey(typeLib);
                }
            }
        }
    }
}
