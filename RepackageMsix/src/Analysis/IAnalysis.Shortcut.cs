using PsfJson;
using System;
using System.Collections.Generic;
using RepackageMsix.Statics;
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Desktop;
using RepackageMsix.IPackage.Desktop7;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Rescap;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap3;
using RepackageMsix.IPackage.Uap5;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {

        /// <summary>
        /// Analyzes the Start Menu and desktop shortcuts against the manifest Applications and the
        /// PSF config.json. It links each shortcut to an AnalyzedPotentialEntryPoints (APEP) entry,
        /// creating one when none matches. It records missing targets, startup-folder shortcuts
        /// without a startup task, and Start Menu folder reorganization issues.
        /// AutoFixStartMenuFolders only changes which issue list the folder issues are placed on.
        /// It does not change what is detected.
        /// </summary>
        private void Analyze_Shortcuts(AppXManifest currentAppXManifest, bool AutoFixStartMenuFolders)
        {
            // Any exception stops the rest of the analysis and is only logged through the event
            // provider. Results added before the failure stay in the shared lists, so a failure
            // can leave the analysis partial.
            try
            {
                //
                // Look at all Internal Representations of the Start Menu Shortcuts
                //
                // See if the Application section of the manifest has entries for the shortcut target, and if so
                //      Add an AnalyzedPotentialEntryPoints object to the analyzed data and link the Shortcut to the new object
                //      Remember that this exists (for future shortcuts that may point to the same target)
                //  
                // If there are no entries in the Application section for a shortcut target,
                //      Add an AnalyzedPotentialEntryPoints object to the analyzed data and link the Shortcut to the new object
                //      Remember that this exists (for future shortcuts that may point to the same target)
                //
                FindAllShortcuts();

                // Each Start Menu item takes exactly one of three paths: advertised lnk, ordinary
                // lnk/url/website, or a plain file path. After that, the folder bookkeeping at the
                // bottom of the loop runs for every item except desktop.ini.
                foreach (StartMenuItem shortcut in _Interface.StartMenuItemList)
                {
                    // The match is on the lowercased full path suffix, so "Desktop.INI" in any
                    // folder is skipped as well.
                    if (shortcut.ShortcutFilePath.ToLower().EndsWith(@"desktop.ini"))
                    {
                        // Ignore this file - used by Windows to to decide what icon to show for a folder.
                        continue;
                    }

                    // Only advertised lnk files that are not web links take this path. An
                    // advertised lnk that points at a URL, .url or .website file falls through to
                    // the ordinary shortcut branch below. Lnkfile is dereferenced only after
                    // IsLnkTypeItem is checked, so the order of these tests matters.
                    if ((shortcut.IsLnkTypeItem) && (shortcut.Lnkfile.IsAdvertized) && (!shortcut.Lnkfile.IsLinkToUrl) && (!shortcut.Lnkfile.TargetOfLnkWasWebsiteFile) && (!shortcut.Lnkfile.TargetOfLnkWasUrlFile))
                    {
                        // See if an app element already exists - use a simple text comapare to avoid problems with "%speceial syntax%"
                        Application matchedApplicationForAdvertizedLnk = null;
                        // Advertised shortcuts are matched by the shortcut's display name against
                        // the Application Id, not by the executable path. If no Id matches, no
                        // APEP is linked and none is created for this shortcut.
                        AnalyzedPotentialEntryPoints matchedAnalyzedPotentialEntryPointsForAdvertizedLnk = null;
                        // A manifest without an Applications element leaves advertised shortcuts
                        // unlinked.
                        if (currentAppXManifest.IManifestPackage.man_Applications != null)
                        {
                            foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                            {
                                // Only the first Application whose Id matches is used, because
                                // every path inside this test ends with break.
                                if (thisApp.Id.Equals(shortcut.GetMenuItemNameNoLnk, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Pair the start menu item with the ApplicationID from the manifest - can pair multiple of same ApplicationId
                                    matchedApplicationForAdvertizedLnk = thisApp;

                                    // Find the APEP (created by the manifest Application entries) which matches the shortcuts"Executable" entry.
                                    matchedAnalyzedPotentialEntryPointsForAdvertizedLnk = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, thisApp.Executable);
                                    // The APEP is looked up by the application's Executable. If no
                                    // APEP exists yet, the shortcut is left unlinked rather than
                                    // getting a new entry. This assumes the APEPs for manifest
                                    // Applications were created before this method runs.
                                    if (matchedAnalyzedPotentialEntryPointsForAdvertizedLnk == null) break;
                                    // This must come after the null check above; otherwise the
                                    // shortcut would be attached to a null entry.
                                    AddToShortcutListAsAppropriate(shortcut, matchedAnalyzedPotentialEntryPointsForAdvertizedLnk);

                                    matchedAnalyzedPotentialEntryPointsForAdvertizedLnk.RelevantManifestApplicationList.Add(matchedApplicationForAdvertizedLnk);
                                    // The shortcut is kept as it is because it already resolves to
                                    // a manifest Application.
                                    shortcut.OverrideNoReplacement = true;

                                    break;
                                }
                            }
                        }
                    }
                    // this snippet handles non-advertized shortcuts
                    else if ((shortcut.Lnkfile != null) || (shortcut.Urlfile != null) || (shortcut.Websitefile != null))
                    {
                        // process an lnk, url or website file that are normal shortcuts that execute targets
                        //   check for package manifest relationship or whether a config.json relationship
                        //     NOTE: Currently .url and .website files are not supported for targets that are folders.
                        //
                        
                        // See if an app element already exists - use a simple text comapare to avoid problems with "%speceial syntax%"
                        Application matchedApplication = null;
                        // Stays null unless a manifest Application match finds an existing APEP. A
                        // null value here triggers creation of a new APEP further down.
                        AnalyzedPotentialEntryPoints matchedAnalyzedPotentialEntryPoints = null;

                        // local variables to get the Internal Representation Easier

                        //   Line below primarily FULLY expands the ShortcutTarget
                        //   Line below reports back relative to INSTALLFOLDER
                        string shortcutTarget = null;
                        // Only the file name is used for the config.json target lookup, so two
                        // targets with the same file name in different folders resolve to the same
                        // config app.
                        string shortcutTargetFileName = null;
                        // Only lnk files carry arguments. For .url and .website files this stays
                        // null, which sends them to the "no arguments" branches below.
                        string shortcutTargetArguments = null;

                        // The Lnkfile branch is tested first, so an item that has both an Lnkfile
                        // and a Urlfile is handled only as an lnk.
                        if ((shortcut.Lnkfile != null))
                        {
                            // The target is converted to a package-relative VFS path so it can be
                            // compared with ingredient names and with manifest Executable values.
                            shortcutTarget = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(shortcut.Lnkfile.TargetPath);
                            // The file name is taken from the raw native TargetPath, not from the
                            // converted VFS path.
                            shortcutTargetFileName = StaticClass.GetFileName(shortcut.Lnkfile.TargetPath);
                            shortcutTargetArguments = shortcut.Lnkfile.TargetArguments;

                            // see if the files are there in the finished package's VFS - anything
                            if (_Ingredients.FindIngredientByPackageName(shortcutTarget) == null)
                            {
                                // see if this is a folder and just fix that (otherwise, cannot resolve...)
                                if (_Ingredients.FindIfFolderIsInIngredients(shortcutTarget))
                                {
                                    // Mark the shortcut as targeting a folder
                                    shortcut.LnkFileTargetIsFolder = true;

                                    // Add a Launcher to run this folder target;
                                    Suggest_Launcher = true;

                                    // We cannot know that the Launcher will be run from this link or others - so we do not set the Analyzed...FixIssueAt...PSF flag here - non-action in recommended mode while we will set it in full-fix mode.
                                    if (!shortcut.ManifestHasMatchingApplication)
                                        AnalyzedShortcutsMissingButFixableViaPsfList.Add(shortcut);
                                }
                                // See if this is a Lnk to a URL (no arguments will exist).
                                else if (shortcut.Lnkfile.IsLinkToUrl || shortcut.Lnkfile.TargetOfLnkWasUrlFile || shortcut.Lnkfile.TargetOfLnkWasWebsiteFile)
                                {
                                    // if we got here, it is an Lnk that has a URL as a target
                                    {
                                        // Web-link lnk files are counted as fixable through the
                                        // PSF only when no manifest Application already covers
                                        // them. They are never added to the missing-target list,
                                        // because that list is filled only by the final else
                                        // below.
                                        if (!shortcut.ManifestHasMatchingApplication)
                                            AnalyzedShortcutsMissingButFixableViaPsfList.Add(shortcut);
                                    }
                                }
                                // See if this OSes OSComponents
                                else if (IsStandardOsComponentExe(shortcutTarget))
                                {
                                    // Just leave it be and accept that the manifest is to an OS Component.
                                }
                                else 
                                { 
                                    // A target counts as missing only when it is not a packaged
                                    // file, not a packaged folder, not a web link and not a
                                    // standard OS component. Only this case reaches
                                    // AnalyzedShortcutsToMissingTargetList.
                                    shortcut.LnkFileTargetIsMissing = true;
                                    // Every entry in this list is a StartMenuItem. The summary
                                    // loop after both shortcut loops enumerates it as
                                    // StartMenuItem and relies on that.
                                    AnalyzedShortcutsToMissingTargetList.Add(shortcut);
                                }
                            }
                        }
                        else if ((shortcut.Urlfile != null))
                        {
                            // For .url files the target is stored as given, with no VFS conversion
                            // and no check against the package ingredients. Such a target can
                            // therefore match a manifest Executable only if the strings already
                            // agree.
                            shortcutTarget = shortcut.Urlfile.TargetPath;
                            shortcutTargetFileName = StaticClass.GetFileName(shortcut.Urlfile.TargetPath);
                            // Url files are not currently processed for targets expressed as folders.
                        }
                        else if ((shortcut.Websitefile != null))
                        {
                            // Website files are handled the same way as .url files: the raw
                            // target, no VFS conversion, no ingredient check.
                            shortcutTarget = shortcut.Websitefile.TargetPath;
                            shortcutTargetFileName = StaticClass.GetFileName(shortcut.Websitefile.TargetPath);
                            // Website files are not currently processed for targets expressed as folders.
                        }

                        // see if the shortcut's target appears in the config.json for either a target or a target argument;
                        //   --  a simple target will appear in config.json as a Target or a TargetArgument with Id equal to the filename of the target

                        JConfig_Application matchingConfigApp = null;
                        // LnkFileTargetIsFolder is set only by the ingredient check above. Url and
                        // website shortcuts therefore always take the target-name lookup.
                        if (shortcut.LnkFileTargetIsFolder)
                        {
                            // Condition where the shortcuts takes a folder as the target, and the exe is ShellLauncher will appear in the 
                            //    json under Type=Application and its Argument=the folder that the link points to - so pass in the folder
                            //    that the lnk file pointed at.
                            matchingConfigApp = StaticClass.GetJsonAppUltimateArgument(_Current_PsfJson, shortcutTarget);
                        }
                        else
                        {
                            // shortcutTargetFileName is null when the item came through none of
                            // the three branches. That cannot happen here, because this else-if
                            // requires one of them to be non-null.
                            matchingConfigApp = StaticClass.GetJsonAppUltimateTarget(_Current_PsfJson, shortcutTargetFileName);
                        }

                        // Figure out where this json application connects to in the manifest...could be a direct relationship (via 
                        //   filename) or an indirect relationship (via shell startup file)
                        string matchingManifestApplicationName = null;
                        // matchingManifestApplicationName is resolved only when a config app
                        // matched. Otherwise it stays null, and the indirect-match block below is
                        // skipped because it tests matchingConfigApp.
                        if (matchingConfigApp != null)
                        {
                            // The manifest-side name is resolved from the target file name even
                            // when the config app was found through the folder-argument lookup.
                            matchingManifestApplicationName = StaticClass.FindJsonAppUltimateTarget(_Current_PsfJson, shortcutTargetFileName);
                        }

                        // Three match rules are tried for each Application: the direct executable
                        // path, the executable name resolved through config.json, and the config
                        // app id. A later rule can overwrite matchedApplication set by an earlier
                        // one, even when that earlier rule did not break out of the loop.
                        if (currentAppXManifest.IManifestPackage.man_Applications != null)
                        {
                            foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                            {
                                // Direct match: the manifest Executable names the same
                                // package-relative file as the shortcut target.
                                if (StaticClass.ComapareRelativeNames(thisApp.Executable, shortcutTarget))
                                {
                                    // We match either by being a direct target of the package, or an indirect 
                                    //   target of the package...we need to tell the MRT the same information.
                                    //   a legacy shortcut might point to any one of these three:
                                    //   a direct target of the package: EXE to EXE relationship
                                    matchedApplication = thisApp;

                                    // Find the APEP which corresponds to the thisApp we are matching the APEP to the legacy shortcut.
                                    AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, shortcutTarget);
                                    // When the direct match has no APEP, matchedApplication stays
                                    // set and the loop goes on to the config.json rules and to
                                    // later Applications.
                                    if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                    {

                                        // Both of these are true when we find a legacy shortcut with arguments that point to 
                                        // a Psf shell launcher (FTA, DCOM, ...) that comes in as a typical entry point 
                                        if ((shortcutTargetArguments != null) && (shortcutTargetArguments.Length > 1))
                                        {
                                            // When the shortcut has arguments and the Application
                                            // has no Extensions, the code falls to the "FtA with
                                            // no relationship" else. The shortcut is still linked
                                            // to the APEP.
                                            if (thisApp.Extensions != null)
                                            {
                                                // This loop assumes Desktop7_ExtensionsList is
                                                // non-null whenever Extensions is non-null. The same
                                                // list is null-checked only in the folder scan
                                                // further down.
                                                foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                                {
                                                    // The category comparison is ordinal and
                                                    // case-sensitive.
                                                    if (thisAppExtension.Category.Equals("windows.shortcut"))
                                                    {
                                                        foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                                        {
                                                            // Both sides are normalized before comparing. The
                                                            // shortcut arguments have native paths replaced with
                                                            // VFS paths. The manifest shortcut arguments have
                                                            // registry-style paths replaced with VFS paths.
                                                            string appShortcutArguments = StaticClass.ReplaceAllNativePathWithPackageRelativeVFSPath(shortcutTargetArguments);
                                                            string ShortcutAdjustedArguments = StaticClass.ReplaceRegistryPathWithVFS(thisShortcutExtension.Arguments);
                                                            // The second clause lets a manifest shortcut with no
                                                            // Arguments match an empty argument string. It
                                                            // cannot fire on this branch, because the arguments
                                                            // here are longer than 1 character. It matters only
                                                            // where the comparison also runs for the no-argument
                                                            // case.
                                                            if (appShortcutArguments.Equals(ShortcutAdjustedArguments, StringComparison.OrdinalIgnoreCase) ||
                                                                ((appShortcutArguments.Length == 0) && (ShortcutAdjustedArguments == null)))
                                                            {
                                                                // The flag records that a desktop7 shortcut in the
                                                                // manifest reproduces this shortcut, including its
                                                                // arguments.
                                                                shortcut.ManifestHasMatchingDesktop7Shortcut = true;

                                                                // Found an FTA on a shortcut
                                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                                AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                                // This break leaves only the ShortcutList loop. The
                                                                // test after the extension loop is what stops the
                                                                // Application loop.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                // If an extension matched, the loop over
                                                // Applications stops here. The fallback below would
                                                // otherwise add the same shortcut to the APEP a
                                                // second time.
                                                if (matchedAnalyzedPotentialEntryPoints != null)
                                                    break;

                                                // Found no FTA on a shortcut - file type argument, protocol argument, or free form arguments
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                break;
                                            }
                                            else 
                                            {
                                                // FtA with no realtionship
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                break;
                                            }
                                        }
                                        // main lnk pointing at main entry point (i.e. does not have arguments)
                                        else
                                        {
                                            matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                            AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                            break;
                                        }
                                    }
                                }

                                //   an indirect target of the package: EXE to PSF launcher via JSON EXE
                                if (matchingConfigApp != null)
                                { 
                                    // The manifest Executable is compared with the executable name
                                    // that config.json resolves from the shortcut's target, for
                                    // example a PSF launcher that starts the shortcut's exe.
                                    if (StaticClass.ComapareRelativeNames(thisApp.Executable, matchingManifestApplicationName))
                                    {
                                        // Pair the start menu item with the ApplicationID from the manifest jsonapplication - can pair multiple of same ApplicationId
                                        matchedApplication = thisApp;

                                        // Find the APEP which corresponds to the thisApp we are matching the APEP to the legacy shortcut.
                                        AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, matchingManifestApplicationName);
                                        // The APEP is looked up by the config-derived name, not by
                                        // shortcutTarget.
                                        if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                        {
                                            // Both of these are true when we find a legacy shortcut with arguments that point to 
                                            // a Psf shell launcher (FTA, DCOM, ...) that comes in as a typical entry point 
                                            if ((shortcutTargetArguments != null) && (shortcutTargetArguments.Length > 1))
                                            {
                                                // Unlike the direct-match branch, a shortcut with
                                                // arguments and no matching desktop7 entry is not
                                                // linked to the APEP here.
                                                // matchedAnalyzedPotentialEntryPoints stays null, so
                                                // a new APEP is created for the shortcut after the
                                                // loop.
                                                if (thisApp.Extensions != null)
                                                {
                                                    foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                                    {
                                                        if (thisAppExtension.Category.Equals("windows.shortcut"))
                                                        {
                                                            foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                                            {
                                                                string appShortcutArguments = StaticClass.ReplaceAllNativePathWithPackageRelativeVFSPath(shortcutTargetArguments);
                                                                string ShortcutAdjustedArguments = StaticClass.ReplaceRegistryPathWithVFS(thisShortcutExtension.Arguments);
                                                                if (appShortcutArguments.Equals(ShortcutAdjustedArguments, StringComparison.OrdinalIgnoreCase) ||
                                                                    ((appShortcutArguments.Length == 0) && (ShortcutAdjustedArguments == null)))
                                                                {
                                                                    // Found an FTA on a shortcut
                                                                    matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                                    AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // This ends the Application loop even when no
                                                    // extension matched. Later Applications are not
                                                    // checked against this shortcut.
                                                    break;
                                                }
                                                else
                                                {
                                                    // With arguments and no Extensions, the loop also
                                                    // stops without linking, which leads to a new APEP
                                                    // below.
                                                    break;
                                                }
                                            }
                                            // main lnk pointing at main entry point (i.e. does not have arguments)
                                            else
                                            {
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                break;
                                            }
                                        }
                                    }
                                    // Id match: the config app's id is compared with the
                                    // Application Id using a case-sensitive, ordinal comparison.
                                    // This runs even after the executable-name match above, and
                                    // without a break in between.
                                    if (thisApp.Id.Equals(matchingConfigApp.id))
                                    {
                                        matchedApplication = thisApp;
                                        // Here the APEP is looked up by the Application's own
                                        // Executable.
                                        AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, thisApp.Executable);
                                        if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                        {
                                            // When the shortcut has arguments, the same rules
                                            // apply as in the config-name block: a link is made
                                            // only on an exact desktop7 argument match, and the
                                            // Application loop ends either way.
                                            if ((shortcutTargetArguments != null) && (shortcutTargetArguments.Length > 1))
                                            {
                                                if (thisApp.Extensions != null)
                                                {
                                                    foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                                    {
                                                        if (thisAppExtension.Category.Equals("windows.shortcut"))
                                                        {
                                                            foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                                            {
                                                                string appShortcutArguments = StaticClass.ReplaceAllNativePathWithPackageRelativeVFSPath(shortcutTargetArguments);
                                                                string ShortcutAdjustedArguments = StaticClass.ReplaceRegistryPathWithVFS(thisShortcutExtension.Arguments);
                                                                if (appShortcutArguments.Equals(ShortcutAdjustedArguments, StringComparison.OrdinalIgnoreCase) ||
                                                                    ((appShortcutArguments.Length == 0) && (ShortcutAdjustedArguments == null)))
                                                                {
                                                                    // Found an FTA on a shortcut
                                                                    matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                                    AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // This stops the Application loop whether or not a
                                                    // desktop7 shortcut matched.
                                                    break;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            // main lnk pointing at main entry point (i.e. does not have arguments)
                                            else
                                            {
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Look at the STARTUP folder collection (which is known to contain client folders.)
                            if (shortcut.IsLnkTypeItem && shortcut.Lnkfile.OriginalFileLocation.StartsWith(@"VFS\Common Startup"))
                            {
                                // This is set before the startup-task check, so every lnk from the
                                // startup folder is flagged even when no Application matched.
                                shortcut.OriginalInStartupFolder = true;
                                // With no matched Application, FoundStartupTaskExtension stays as
                                // it was, so the issue is raised unless the flag was already set.
                                if ((matchedApplication != null) && (matchedApplication.Extensions != null))
                                {
                                    // A startup task counts if it appears in either the desktop or
                                    // the uap5 extension lists. Both lists are enumerated without
                                    // a null check.
                                    foreach (global::RepackageMsix.IPackage.Desktop.ApplicationExtension thisAppExtension in matchedApplication.Extensions.Desktop_ExtensionsList)
                                    {
                                        if (thisAppExtension.Category.Equals("windows.startupTask"))
                                        {
                                            shortcut.FoundStartupTaskExtension = true;
                                        }
                                    }
                                    foreach (global::RepackageMsix.IPackage.Uap5.ApplicationExtension thisAppExtension in matchedApplication.Extensions.Uap5_ExtensionsList)
                                    {
                                        if (thisAppExtension.Category.Equals("windows.startupTask"))
                                        {
                                            shortcut.FoundStartupTaskExtension = true;
                                        }
                                    }
                                }
                                // Each startup shortcut without a startup task gets its own issue.
                                if (!shortcut.FoundStartupTaskExtension)
                                {
                                    AnalyzedShortcutNeedingStartupExtension startupCulprit = new AnalyzedShortcutNeedingStartupExtension(shortcut);
                                    AnalyzedIssue startupIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_MissingStartupExtension, startupCulprit);
                                    OrderedAddToRecommendedList(startupIssue);
                                }
                            }
                        }

                        // No APEP was linked, so a new entry point is created from the shortcut
                        // target. It is added to the shared list, where later shortcuts with the
                        // same target will find it through FindExistingAPEP.
                        if (matchedAnalyzedPotentialEntryPoints == null)
                        {
                            // For url and website shortcuts the key is the raw target string, not
                            // a VFS path.
                            AnalyzedPotentialEntryPoints newData = new AnalyzedPotentialEntryPoints(shortcutTarget);
                            AnalyzedPotentialEntryPointsList.Add(newData);
                            AddToShortcutListAsAppropriate(shortcut, newData);
                            if (matchedApplication != null)
                            {
                                // The Application is attached only when its Executable equals the
                                // target exactly, ignoring case. An indirect match, such as a PSF
                                // launcher, means the target needs a launcher instead.
                                if (matchedApplication.Executable.Equals(shortcutTarget, StringComparison.OrdinalIgnoreCase))
                                    newData.RelevantManifestApplicationList.Add(matchedApplication);
                                else
                                    Suggest_Launcher = true;
                            }
                        }
                    }
                    else
                    {
                        // process a shortcut based only a fully or partially expanded path: let config.json lind
                        //   to the package manifest, and when we see that, connect the start OriginalMenuItem
                        //   to its config.json expression.
                        //
                        //  -- this only make sense at an experience where a config.json has been provided
                        //  -- a better analyzer might try to construct a config.json, but this one just has
                        //  -- a linker tool that just bypasses the MSix infrastructure

                        Application matchedApplication = null;
                        AnalyzedPotentialEntryPoints matchedAnalyzedPotentialEntryPoints = null;

                        // On this path the shortcut file itself is treated as the target. There is
                        // no lnk, url or website content to resolve.
                        string startmenuTarget = shortcut.ShortcutFilePath;
                        string startmenuTargetVFSPath = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(startmenuTarget);
                        string startmenuTargetFileName = StaticClass.GetFileName(shortcut.ShortcutFilePath);

                        // The config.json lookup only happens if a PSF is present
                        if (_ConfigJson != null)
                        {
                            // Check if we associate to a PSF appliation via it's full file path
                            JConfig_Application matchingConfigApp = _ConfigJson.Psfjson.FindApplicationByTargetArgumentName(shortcut.ShortcutFilePath);
                            // The config app only decides whether the manifest is searched at all.
                            // The manifest match itself compares the Executable with the
                            // shortcut's own path.
                            if (matchingConfigApp != null)
                            {
                                string matchingExecutableNoFolder = matchingConfigApp.executableNoFolder;

                                // Now we know the manifest application name, so we find it in the manifest:
                                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                                {
                                    foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                    {
                                        // All Applications are scanned with no break, so the last
                                        // matching Application is kept. A shortcut can be added to
                                        // more than one APEP if several Applications match.
                                        if (StaticClass.ComapareRelativeNames(thisApp.Executable, startmenuTarget))
                                        {
                                            matchedApplication = thisApp;
                                            AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, thisApp.Executable);
                                            if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                            {
                                                AddToShortcutListAsAppropriate(shortcut, existingMatchedAnalyzedPotentialEntryPoints);
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // If we didn;t find the APEP on the matching application, we are of two types - either we properly linked 
                        // through the manifest making an entry point for us, or we are a dangler and we will make an entry point.
                        if (matchedAnalyzedPotentialEntryPoints == null)
                        {
                            // A dangling entry point is keyed by the VFS form of the shortcut
                            // path. The manifest search above used the native path.
                            AnalyzedPotentialEntryPoints newData = new AnalyzedPotentialEntryPoints(startmenuTargetVFSPath);
                            AnalyzedPotentialEntryPointsList.Add(newData);
                            AddToShortcutListAsAppropriate(shortcut, newData);
                            if (matchedApplication != null)
                                newData.RelevantManifestApplicationList.Add(matchedApplication);
                            else
                                Suggest_Launcher = true;
                        }
                    }

                    // Shortcuts placed in other subfolders of the Start Menu are recorded as Start Menu folders
                    if (shortcut.OriginalInOtherSubfolders && !shortcut.LnkFileTargetIsMissing)
                    {
                        // Only shortcuts in other Start Menu subfolders whose targets are present
                        // are recorded. A missing target excludes the folder from the folder
                        // analysis below.
                        AnalyzedStartMenuFolderList.Add(shortcut.OriginalStartMenuOtherFolder);
                    }
                }

                // Look at all Internal Representations of the Desktop Shortcuts - very similar processing to the Start Menu
                foreach (DesktopMenuItem shortcut in _Interface.DesktopMenuItemList)
                {
                    // Desktop shortcuts follow the Start Menu rules, with these differences: any
                    // advertised lnk is handled here (including web links), no missing-target or
                    // PSF-fixable lists are filled, and no folder bookkeeping is done.
                    if (shortcut.DesktopShortcutFilePath.ToLower().EndsWith(@"desktop.ini"))
                    {
                        // Ignore this file - used by Windows to to decide what icon to show for a folder.
                        continue;
                    }

                    // Unlike the Start Menu loop, this test does not exclude advertised lnks that
                    // point at URLs. Every advertised desktop lnk takes this branch and then stops
                    // at the continue.
                    if ((shortcut.IsLnkTypeItem) && (shortcut.Lnkfile.IsAdvertized))
                    {
                        // See if an app element already exists - use a simple text comapare to avoid problems with "%speceial syntax%"
                        Application matchedApplicationForAdvertizedLnk = null;
                        AnalyzedPotentialEntryPoints matchedAnalyzedPotentialEntryPointsForAdvertizedLnk = null;
                        if (currentAppXManifest.IManifestPackage.man_Applications != null)
                        {
                            foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                            {
                                if (thisApp.Id.Equals(shortcut.GetMenuItemNameNoLnk, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Pair the start menu item with the ApplicationID from the manifest - can pair multiple of same ApplicationId
                                    matchedApplicationForAdvertizedLnk = thisApp;

                                    // Find the APEP (created by the manifest Application entries) which matches the shortcuts"Executable" entry.
                                    matchedAnalyzedPotentialEntryPointsForAdvertizedLnk = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, thisApp.Executable);
                                    if (matchedAnalyzedPotentialEntryPointsForAdvertizedLnk == null) break;
                                    // Desktop shortcuts go straight into the APEP's desktop list
                                    // rather than through AddToShortcutListAsAppropriate.
                                    matchedAnalyzedPotentialEntryPointsForAdvertizedLnk.RelevantLegacyDesktopShortcutList.Add(shortcut);

                                    matchedAnalyzedPotentialEntryPointsForAdvertizedLnk.RelevantManifestApplicationList.Add(matchedApplicationForAdvertizedLnk);
                                    shortcut.OverrideNoReplacement = true;

                                    break;
                                }
                            }
                        }
                        // Advertised desktop shortcuts never get a new APEP, even when nothing
                        // matched.
                        continue;
                    }

                    // this snippet handles non-advertized shortcuts
                    if ((shortcut.Lnkfile != null) || (shortcut.Urlfile != null) || (shortcut.Websitefile != null))
                    {
                        // process an lnk, url or website file that are normal shortcuts that execute targets
                        //   check for package manifest relationship or whether a config.json relationship
                        //     NOTE: Currently .url and .website files are not supported for targets that are folders.
                        //
                        
                        // See if an app element already exists - use a simple text comapare to avoid problems with "%speceial syntax%"
                        Application matchedApplication = null;
                        AnalyzedPotentialEntryPoints matchedAnalyzedPotentialEntryPoints = null;

                        // local variables to get the Internal Representation Easier

                        //   Line below primarily FULLY expands the ShortcutTarget
                        //   Line below reports back relative to INSTALLFOLDER
                        string shortcutTarget = null;
                        string shortcutTargetFileName = null;
                        string shortcutTargetArguments = null;

                        if ((shortcut.Lnkfile != null))
                        {
                            shortcutTarget = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(shortcut.Lnkfile.TargetPath);
                            shortcutTargetFileName = StaticClass.GetFileName(shortcut.Lnkfile.TargetPath);
                            shortcutTargetArguments = shortcut.Lnkfile.TargetArguments;

                            // see if the files are there in the finished package's VFS - anything
                            if (_Ingredients.FindIngredientByPackageName(shortcutTarget) == null)
                            {
                                // see if this is a folder and just fix that (otherwise, cannot resolve...)
                                if (_Ingredients.FindIfFolderIsInIngredients(shortcutTarget))
                                {
                                    // Mark the shortcut as targeting a folder
                                    shortcut.LnkFileTargetIsFolder = true;

                                    // Add a Launcher to run this folder target;
                                    Suggest_Launcher = true;
                                }
                                // See if this is a Lnk to a URL (no arguments will exist).
                                else if (shortcut.Lnkfile.IsLinkToUrl || shortcut.Lnkfile.TargetOfLnkWasUrlFile || shortcut.Lnkfile.TargetOfLnkWasWebsiteFile)
                                {
                                    // if we got here, it is an Lnk that has a URL as a target; nothing is recorded for desktop shortcuts.
                                }
                                // See if this OSes OSComponents
                                else if (IsStandardOsComponentExe(shortcutTarget))
                                {
                                    // Just leave it be and accept that the manifest is to an OS Component.
                                }
                                else 
                                { 
                                    // For desktop shortcuts only the flag is set. The
                                    // missing-target issue below is built only from Start Menu
                                    // items.
                                    shortcut.LnkFileTargetIsMissing = true;
                                }
                            }
                        }
                        else if ((shortcut.Urlfile != null))
                        {
                            shortcutTarget = shortcut.Urlfile.TargetPath;
                            shortcutTargetFileName = StaticClass.GetFileName(shortcut.Urlfile.TargetPath);
                            // Url files are not currently processed for targets expressed as folders.
                        }
                        else if ((shortcut.Websitefile != null))
                        {
                            shortcutTarget = shortcut.Websitefile.TargetPath;
                            shortcutTargetFileName = StaticClass.GetFileName(shortcut.Websitefile.TargetPath);
                            // Website files are not currently processed for targets expressed as folders.
                        }

                        // see if the shortcut's target appears in the config.json for either a target or a target argument;
                        //   --  a simple target will appear in config.json as a Target or a TargetArgument with Id equal to the filename of the target

                        JConfig_Application matchingConfigApp = null;
                        if (shortcut.LnkFileTargetIsFolder)
                        {
                            // Condition where the shortcuts takes a folder as the target, and the exe is ShellLauncher will appear in the 
                            //    json under Type=Application and its Argument=the folder that the link points to - so pass in the folder
                            //    that the lnk file pointed at.
                            matchingConfigApp = StaticClass.GetJsonAppUltimateArgument(_Current_PsfJson, shortcutTarget);
                        }
                        else
                        {
                            matchingConfigApp = StaticClass.GetJsonAppUltimateTarget(_Current_PsfJson, shortcutTargetFileName);
                        }

                        // Figure out where this json application connects to in the manifest...could be a direct relationship (via 
                        //   filename) or an indirect relationship (via shell startup file)
                        string matchingManifestApplicationName = null;
                        if (matchingConfigApp != null)
                        {
                            matchingManifestApplicationName = StaticClass.FindJsonAppUltimateTarget(_Current_PsfJson, shortcutTargetFileName);
                        }

                        if (currentAppXManifest.IManifestPackage.man_Applications != null)
                        {
                            foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                            {
                                if (StaticClass.ComapareRelativeNames(thisApp.Executable, shortcutTarget))
                                {
                                    // We match either by being a direct target of the package, or an indirect 
                                    //   target of the package...we need to tell the MRT the same information.
                                    //   a legacy shortcut might point to any one of these three:
                                    //   a direct target of the package: EXE to EXE relationship
                                    matchedApplication = thisApp;

                                    // Find the APEP which corresponds to the thisApp we are matching the APEP to the legacy shortcut.
                                    AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, shortcutTarget);
                                    if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                    {

                                        // Both of these are true when we find a legacy shortcut with arguments that point to 
                                        // a Psf shell launcher (FTA, DCOM, ...) that comes in as a typical entry point 
                                        if ((shortcutTargetArguments != null) && (shortcutTargetArguments.Length > 1))
                                        {
                                            if (thisApp.Extensions != null)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                                {
                                                    if (thisAppExtension.Category.Equals("windows.shortcut"))
                                                    {
                                                        foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                                        {
                                                            string appShortcutArguments = StaticClass.ReplaceAllNativePathWithPackageRelativeVFSPath(shortcutTargetArguments);
                                                            string ShortcutAdjustedArguments = StaticClass.ReplaceRegistryPathWithVFS(thisShortcutExtension.Arguments);
                                                            if (appShortcutArguments.Equals(ShortcutAdjustedArguments, StringComparison.OrdinalIgnoreCase) ||
                                                                ((appShortcutArguments.Length == 0) && (ShortcutAdjustedArguments == null)))
                                                            {
                                                                shortcut.ManifestHasMatchingDesktop7Shortcut = true;

                                                                // Found an FTA on a shortcut
                                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (matchedAnalyzedPotentialEntryPoints != null)
                                                    break;

                                                // Found no FTA on a shortcut - file type argument, protocol argument, or free form arguments
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                break;
                                            }
                                            else 
                                            {
                                                // FtA with no realtionship
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                break;
                                            }
                                        }
                                        // main lnk pointing at main entry point (i.e. does not have arguments)
                                        else
                                        {
                                            // Unlike the Start Menu loop, the no-argument desktop
                                            // case also looks for a desktop7 shortcut, so
                                            // ManifestHasMatchingDesktop7Shortcut can be set here.
                                            // shortcutTargetArguments may be null in this case,
                                            // and it is passed straight to the path replacement.
                                            if (thisApp.Extensions != null)
                                            {
                                                foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                                {
                                                    if (thisAppExtension.Category.Equals("windows.shortcut"))
                                                    {
                                                        foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                                        {
                                                            string appShortcutArguments = StaticClass.ReplaceAllNativePathWithPackageRelativeVFSPath(shortcutTargetArguments);
                                                            string ShortcutAdjustedArguments = StaticClass.ReplaceRegistryPathWithVFS(thisShortcutExtension.Arguments);
                                                            // The second clause is what lets a shortcut with an
                                                            // empty argument string match a manifest shortcut
                                                            // that has no Arguments.
                                                            if (appShortcutArguments.Equals(ShortcutAdjustedArguments, StringComparison.OrdinalIgnoreCase) ||
                                                                ((appShortcutArguments.Length == 0) && (ShortcutAdjustedArguments == null)))
                                                            {
                                                                shortcut.ManifestHasMatchingDesktop7Shortcut = true;

                                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                // After a desktop7 match, the loop stops so the
                                                // fallback below does not add the shortcut twice.
                                                if (matchedAnalyzedPotentialEntryPoints != null)
                                                    break;

                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                break;
                                            }
                                            // Reached only when the Application has no Extensions.
                                            // The shortcut is linked all the same.
                                            matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                            existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                            break;
                                        }
                                    }
                                }

                                //   an indirect target of the package: EXE to PSF launcher via JSON EXE
                                if (matchingConfigApp != null)
                                { 
                                    if (StaticClass.ComapareRelativeNames(thisApp.Executable, matchingManifestApplicationName))
                                    {
                                        // Pair the start menu item with the ApplicationID from the manifest jsonapplication - can pair multiple of same ApplicationId
                                        matchedApplication = thisApp;

                                        // Find the APEP which corresponds to the thisApp we are matching the APEP to the legacy shortcut.
                                        AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, matchingManifestApplicationName);
                                        if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                        {
                                            // Both of these are true when we find a legacy shortcut with arguments that point to 
                                            // a Psf shell launcher (FTA, DCOM, ...) that comes in as a typical entry point 
                                            if ((shortcutTargetArguments != null) && (shortcutTargetArguments.Length > 1))
                                            {
                                                // As in the Start Menu loop, a desktop shortcut with
                                                // arguments and no matching desktop7 entry ends the
                                                // loop unlinked. A new APEP is then created for it
                                                // below.
                                                if (thisApp.Extensions != null)
                                                {
                                                    foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                                    {
                                                        if (thisAppExtension.Category.Equals("windows.shortcut"))
                                                        {
                                                            foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                                            {
                                                                string appShortcutArguments = StaticClass.ReplaceAllNativePathWithPackageRelativeVFSPath(shortcutTargetArguments);
                                                                string ShortcutAdjustedArguments = StaticClass.ReplaceRegistryPathWithVFS(thisShortcutExtension.Arguments);
                                                                if (appShortcutArguments.Equals(ShortcutAdjustedArguments, StringComparison.OrdinalIgnoreCase) ||
                                                                    ((appShortcutArguments.Length == 0) && (ShortcutAdjustedArguments == null)))
                                                                {
                                                                    // Found an FTA on a shortcut
                                                                    matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                                    existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    break;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            // main lnk pointing at main entry point (i.e. does not have arguments)
                                            else
                                            {
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                break;
                                            }
                                        }
                                    }
                                    if (thisApp.Id.Equals(matchingConfigApp.id))
                                    {
                                        matchedApplication = thisApp;
                                        AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, thisApp.Executable);
                                        if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                        {
                                            if ((shortcutTargetArguments != null) && (shortcutTargetArguments.Length > 1))
                                            {
                                                if (thisApp.Extensions != null)
                                                {
                                                    foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                                    {
                                                        if (thisAppExtension.Category.Equals("windows.shortcut"))
                                                        {
                                                            foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                                            {
                                                                string appShortcutArguments = StaticClass.ReplaceAllNativePathWithPackageRelativeVFSPath(shortcutTargetArguments);
                                                                string ShortcutAdjustedArguments = StaticClass.ReplaceRegistryPathWithVFS(thisShortcutExtension.Arguments);
                                                                if (appShortcutArguments.Equals(ShortcutAdjustedArguments, StringComparison.OrdinalIgnoreCase) ||
                                                                    ((appShortcutArguments.Length == 0) && (ShortcutAdjustedArguments == null)))
                                                                {
                                                                    // Found an FTA on a shortcut
                                                                    matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                                    existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    break;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            // main lnk pointing at main entry point (i.e. does not have arguments)
                                            else
                                            {
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Look at the STARTUP folder collection (which is known to contain client folders.)
                            if (shortcut.IsLnkTypeItem && shortcut.Lnkfile.OriginalFileLocation.StartsWith(@"VFS\Common Startup"))
                            {
                                if ((matchedApplication != null) && (matchedApplication.Extensions != null))
                                {
                                    foreach (global::RepackageMsix.IPackage.Desktop.ApplicationExtension thisAppExtension in matchedApplication.Extensions.Desktop_ExtensionsList)
                                    {
                                        if (thisAppExtension.Category.Equals("windows.startupTask"))
                                        {
                                            shortcut.FoundStartupTaskExtension = true;
                                        }
                                    }
                                    foreach (global::RepackageMsix.IPackage.Uap5.ApplicationExtension thisAppExtension in matchedApplication.Extensions.Uap5_ExtensionsList)
                                    {
                                        if (thisAppExtension.Category.Equals("windows.startupTask"))
                                        {
                                            shortcut.FoundStartupTaskExtension = true;
                                        }
                                    }
                                }
                                if (!shortcut.FoundStartupTaskExtension)
                                {
                                    AnalyzedShortcutNeedingStartupExtension startupCulprit = new AnalyzedShortcutNeedingStartupExtension(shortcut);
                                    AnalyzedIssue startupIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_MissingStartupExtension, startupCulprit);
                                    OrderedAddToRecommendedList(startupIssue);
                                }
                            }
                        }

                        // Creates the desktop shortcut's own entry point, using the same rules as
                        // for Start Menu shortcuts.
                        if (matchedAnalyzedPotentialEntryPoints == null)
                        {
                            AnalyzedPotentialEntryPoints newData = new AnalyzedPotentialEntryPoints(shortcutTarget);
                            AnalyzedPotentialEntryPointsList.Add(newData);
                            newData.RelevantLegacyDesktopShortcutList.Add(shortcut);

                            if (matchedApplication != null)
                            {
                                if (matchedApplication.Executable.Equals(shortcutTarget, StringComparison.OrdinalIgnoreCase))
                                    newData.RelevantManifestApplicationList.Add(matchedApplication);
                                else
                                    Suggest_Launcher = true;
                            }
                        }
                        // This skips the plain-path else branch. It does not change the outcome,
                        // because the branches are already exclusive.
                        continue;
                    }
                    else
                    {
                        // process a shortcut based only a fully or partially expanded path: let config.json lind
                        //   to the package manifest, and when we see that, connect the start MenuItem
                        //   to its config.json expression.
                        //
                        //  -- this only make sense at an experience where a config.json has been provided
                        //  -- a better analyzer might try to construct a config.json, but this one just has
                        //  -- a linker tool that just bypasses the MSix infrastructure

                        Application matchedApplication = null;
                        AnalyzedPotentialEntryPoints matchedAnalyzedPotentialEntryPoints = null;

                        string desktopmenuTarget = shortcut.DesktopShortcutFilePath;
                        string desktopmenuTargetVFSPath = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(desktopmenuTarget);
                        string desktopmenuTargetFileName = StaticClass.GetFileName(shortcut.DesktopShortcutFilePath);

                        // The config.json lookup only happens if a PSF is present
                        if (_ConfigJson != null)
                        {
                            // Check if we associate to a PSF appliation via it's full file path
                            JConfig_Application matchingConfigApp = _ConfigJson.Psfjson.FindApplicationByTargetArgumentName(shortcut.DesktopShortcutFilePath);
                            if (matchingConfigApp != null)
                            {
                                string matchingExecutableNoFolder = matchingConfigApp.executableNoFolder;

                                // Now we know the manifest application name, so we find it in the manifest:
                                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                                {
                                    foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                    {
                                        // As on the Start Menu path, the manifest Executable is
                                        // compared with the desktop shortcut file's own path.
                                        if (StaticClass.ComapareRelativeNames(thisApp.Executable, desktopmenuTarget))
                                        {
                                            matchedApplication = thisApp;
                                            AnalyzedPotentialEntryPoints existingMatchedAnalyzedPotentialEntryPoints = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, thisApp.Executable);
                                            if (existingMatchedAnalyzedPotentialEntryPoints != null)
                                            {
                                                existingMatchedAnalyzedPotentialEntryPoints.RelevantLegacyDesktopShortcutList.Add(shortcut);
                                                matchedAnalyzedPotentialEntryPoints = existingMatchedAnalyzedPotentialEntryPoints;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // If we didn;t find the APEP on the matching application, we are of two types - either we properly linked 
                        // through the manifest making an entry point for us, or we are a dangler and we will make an entry point.
                        if (matchedAnalyzedPotentialEntryPoints == null)
                        {
                            AnalyzedPotentialEntryPoints newData = new AnalyzedPotentialEntryPoints(desktopmenuTargetVFSPath);
                            AnalyzedPotentialEntryPointsList.Add(newData);
                            newData.RelevantLegacyDesktopShortcutList.Add(shortcut);
                            if (matchedApplication != null)
                                newData.RelevantManifestApplicationList.Add(matchedApplication);
                            else
                                Suggest_Launcher = true;
                        }
                    }
                }

                // These counters feed the folder-issue decisions below. "Seen in manifest" for
                // folders actually counts recorded Start Menu folders that have a FullFolder.
                int countOfVisualFoldersSeenInManifest = 0;
                int countOfVisualFoldersMatchedToShortcuts = 0;
                int countOfVisualsSeenInManifest = 0;
                int countOfVisualFolderElementsSeenInManifest = 0;
                foreach (AnalyzedStartMenuFolder thisAnalyzedFolder in AnalyzedStartMenuFolderList)
                {
                    if (thisAnalyzedFolder.FullFolder != null)
                    {
                        countOfVisualFoldersSeenInManifest++;
                    }
                }
                // These count Applications that declare a VisualElements shortcut, or a shortcut
                // folder, in the manifest. Only the folder count is used in the decisions below.
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (thisApp.GetIsThereAVisualElementsShortcut)
                        {
                            countOfVisualsSeenInManifest++;
                        }
                        if (thisApp.GetIsThereAVisualElementsShortcutFolder)
                        {
                            countOfVisualFolderElementsSeenInManifest++;
                        }
                    }
                }
                bool includesAnalyzedIssueForUsingMultipleStartMenuShortcutsInFolders = false;
                // A folder needs attention unless every Application with a display name either
                // matches the folder's shortcut name and VisualGroup, or has a VisualGroup equal
                // to the folder.
                foreach (AnalyzedStartMenuFolder thisAnalyzedFolder in AnalyzedStartMenuFolderList)
                {
                    // Validate the top level of the hierarchy
                    string startMenuFolderShortcut = thisAnalyzedFolder.Shortcut;
                    // Everything from the first dot onward is cut off. For example, "Tool
                    // v2.1.lnk" becomes "Tool v2", and "App.lnk" becomes "App".
                    if (startMenuFolderShortcut.Contains(@"."))
                    {
                        startMenuFolderShortcut = startMenuFolderShortcut.Substring(0, startMenuFolderShortcut.IndexOf(@"."));
                    }
                    bool isMatchingThisFolder = false;
                    if (currentAppXManifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            // An Application without a uap3 display name marks the folder as
                            // needing attention. A later Application with a matching VisualGroup
                            // can reset this through the break below.
                            if (thisApp.Uap3_VisualElementsChoice != null && thisApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName != null)
                            {
                                if (!thisApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName.Equals(startMenuFolderShortcut, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (thisApp.Uap3_VisualElementsChoice.VisualGroup != null)
                                    {
                                        // A different name with the same VisualGroup as the folder
                                        // leaves the flag as it was and moves to the next
                                        // Application.
                                        if (thisApp.Uap3_VisualElementsChoice.VisualGroup.Equals(thisAnalyzedFolder.TopFolder, StringComparison.OrdinalIgnoreCase))
                                        {
                                            continue;
                                        }
                                    }
                                    // A single Application with a different name and a different
                                    // group is enough to flag the folder, unless a later exact
                                    // match resets it and breaks.
                                    isMatchingThisFolder = true;
                                }
                                else
                                {
                                    if (thisApp.Uap3_VisualElementsChoice.VisualGroup != null)
                                    {
                                        // An empty VisualGroup neither matches nor sets the flag.
                                        if (thisApp.Uap3_VisualElementsChoice.VisualGroup.Length > 0)
                                        {
                                            if (thisApp.Uap3_VisualElementsChoice.VisualGroup.Equals(thisAnalyzedFolder.TopFolder, StringComparison.OrdinalIgnoreCase))
                                            {
                                                countOfVisualFoldersMatchedToShortcuts++;
                                                isMatchingThisFolder = false;
                                                // An exact name-and-group match clears the flag and
                                                // stops scanning for this folder, even if earlier
                                                // Applications had set it.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                isMatchingThisFolder = true;
                            }
                        }
                    }
                    if (isMatchingThisFolder)
                    {
                        includesAnalyzedIssueForUsingMultipleStartMenuShortcutsInFolders = true;
                    }
                }

                // Adds folders implied by manifest desktop7 .lnk shortcuts for Applications
                // without a VisualGroup, or with plain uap VisualElements. These folders are added
                // only if not already known by shortcut name.
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (((thisApp.Uap3_VisualElementsChoice != null) && (thisApp.Uap3_VisualElementsChoice.VisualGroup == null)) || (thisApp.Uap_VisualElementsChoice != null))
                        {
                            if ((thisApp.Extensions != null) && (thisApp.Extensions.Desktop7_ExtensionsList != null))
                            {
                                foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension thisAppExtension in thisApp.Extensions.Desktop7_ExtensionsList)
                                {
                                    if (thisAppExtension.Category.Equals("windows.shortcut"))
                                    {
                                        foreach (Shortcut thisShortcutExtension in thisAppExtension.ShortcutList)
                                        {
                                            // Only .lnk files nested at least two levels deep
                                            // count. For example, with a File of the form
                                            // "<base>\Tools\App.lnk", the top folder is "Tools",
                                            // because Split gives 3 parts and index 1 is "Tools".
                                            if ((thisShortcutExtension.File != null) && (thisShortcutExtension.File.ToLower().EndsWith(".lnk")))
                                            {
                                                string[] startmenuLnkParts = thisShortcutExtension.File.Split(new char[] { '\\' });
                                                if (startmenuLnkParts.Length > 2)
                                                {
                                                    string topFolder = startmenuLnkParts[1];
                                                    string shortCutNoLnk;
                                                    // uap3 takes precedence. The uap3 display name is
                                                    // used here without the null check that the earlier
                                                    // loop applies.
                                                    if (thisApp.Uap3_VisualElementsChoice != null)
                                                    {
                                                        shortCutNoLnk = thisApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName;
                                                    }
                                                    else
                                                    {
                                                        shortCutNoLnk = thisApp.Uap_VisualElementsChoice.DisplayName;
                                                    }
                                                    AnalyzedStartMenuFolder candidate = new AnalyzedStartMenuFolder(topFolder, shortCutNoLnk, false);
                                                    bool candidateIsAlreadyKnown = false;
                                                    foreach (AnalyzedStartMenuFolder compareCandidate in AnalyzedStartMenuFolderList)
                                                    {
                                                        // A known folder whose Shortcut ends in ".lnk" is
                                                        // compared with the extension removed. For example,
                                                        // "App.lnk" matches a candidate "App".
                                                        if (compareCandidate.Shortcut.Equals(candidate.Shortcut, StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            candidateIsAlreadyKnown = true;
                                                            break;
                                                        }
                                                        if (compareCandidate.Shortcut.ToLower().EndsWith(@".lnk"))
                                                        {
                                                            if (compareCandidate.Shortcut.Substring(0, compareCandidate.Shortcut.Length - 4).Equals(candidate.Shortcut, StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                candidateIsAlreadyKnown = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (!candidateIsAlreadyKnown)
                                                    {
                                                        // The folder list is modified after the enumeration
                                                        // above has finished, so the foreach is not
                                                        // invalidated.
                                                        AnalyzedStartMenuFolderList.Add(candidate);
                                                        // Any folder implied by the manifest in this way
                                                        // marks the multiple-shortcuts-in-folders issue as
                                                        // still unfixed.
                                                        includesAnalyzedIssueForUsingMultipleStartMenuShortcutsInFolders = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                int countOfVisualFoldersNeedingAction = 0;
                bool unfixableStartMenuFolder = false;
                // Counts folders that came from folder targets and have a FullFolder. This is
                // subtracted from the folder count below.
                foreach (AnalyzedStartMenuFolder thisAnalyzedFolder in AnalyzedStartMenuFolderList)
                {
                    if (thisAnalyzedFolder.FullFolder != null && thisAnalyzedFolder.WasFromFolderTarget)
                    {
                        countOfVisualFoldersNeedingAction++;
                    }
                }
                // Both issue objects share the same folder list. At most one of them is added, and
                // the choice depends on the counts and on AutoFixStartMenuFolders.
                if (AnalyzedStartMenuFolderList.Count > 0)
                {
                    AnalyzedIssue startMenuFoldersAsShortcutIssueWithUse = new AnalyzedIssue(AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu, AnalyzedStartMenuFolderList);
                    AnalyzedIssue startMenuFoldersAsShortcutIssueWithoutUse = new AnalyzedIssue(AnalyzedIssueType.IssueType_SingleStartMenuHasFolder, AnalyzedStartMenuFolderList);
                    // The "with use" issue counts as already fixed when no folder was flagged
                    // above.
                    startMenuFoldersAsShortcutIssueWithUse.IssueFixed = !includesAnalyzedIssueForUsingMultipleStartMenuShortcutsInFolders;
                    // This fixer will be a subset of the PSF item, and when the PSF items are existing, these fixes will occur through the PSF
                    if (AutoFixStartMenuFolders)
                    {
                        // More than one top level folder
                        if (countOfVisualFoldersSeenInManifest > 1)
                        {
                            // One shortcut manifest-only: A folder that is replaced by an EntryPoint Applications (which will have UAP.3 VisualElements)
                            // Less that one shortcut legacy -> require manifest items with folders
                            if ((countOfVisualFoldersSeenInManifest - countOfVisualFoldersNeedingAction) > 0)
                            {
                                // Without a PSF config the issue is queued before PSF processing.
                                // With one, the recommended issue is used because the PSF entry
                                // points cover the folder fix.
                                if (_Current_PsfJson is null)
                                {
                                    // If there is no current psf json, we fix this issue now
                                    OrderedAddToPrePsfList(startMenuFoldersAsShortcutIssueWithUse);
                                    // Setting this skips the Application replacement pass at the
                                    // end of the method.
                                    unfixableStartMenuFolder = true;
                                }
                                else
                                {
                                    // With a current psf json, the AppEntryPoints will fix this issue, so the inital case of
                                    //   auto-fix StartMenuFolder is of no value, so we just recommend the regular "fix" 
                                    OrderedAddToRecommendedList(startMenuFoldersAsShortcutIssueWithoutUse);
                                }
                            }
                        }
                        // One entry point app that uses the multiple folder / multiple shortcut modality of the currently 
                        // implemented Start Menu (instead of TaskbarProperties) UX
                        else if (countOfVisualFolderElementsSeenInManifest == 1)
                        {
                            OrderedAddToRecommendedList(startMenuFoldersAsShortcutIssueWithoutUse);
                        }
                    }
                    else
                    {
                        // With auto-fix off, the single VisualElements-folder case takes priority
                        // and is only optional. It does not block the replacement pass.
                        if (countOfVisualFolderElementsSeenInManifest == 1)
                        {
                            OrderedAddToOptionalList(startMenuFoldersAsShortcutIssueWithoutUse);
                        }
                        else if ((countOfVisualFoldersSeenInManifest - countOfVisualFoldersNeedingAction) > 0)
                        {
                            OrderedAddToOptionalList(startMenuFoldersAsShortcutIssueWithUse);
                            unfixableStartMenuFolder = true;
                        }
                    }
                }

                // This count is read here and not used afterwards.
                int countOfMissingButFixableUncovered = AnalyzedShortcutsMissingButFixableViaPsfList.Count;
                // Only one issue type is raised for all missing targets. Any lnk that is not a web
                // link, or any item without an Lnkfile, makes the whole list count as missing
                // targets. The URL issue is raised only when every entry is a web lnk.
                if (AnalyzedShortcutsToMissingTargetList.Count > 0)
                {
                    int shortcutCount = 0;
                    int webLinkCount = 0;
                    foreach (StartMenuItem thisStartMenuItem in AnalyzedShortcutsToMissingTargetList)
                    {
                        // Items without an Lnkfile are counted as ordinary shortcuts.
                        if (thisStartMenuItem.Lnkfile != null)
                        {
                            if (thisStartMenuItem.Lnkfile.IsLinkToUrl || thisStartMenuItem.Lnkfile.TargetOfLnkWasUrlFile || thisStartMenuItem.Lnkfile.TargetOfLnkWasWebsiteFile)
                            {
                                webLinkCount++;
                            }
                            else
                                shortcutCount++;
                        }
                        else shortcutCount++;
                    }

                    if (shortcutCount > 0)
                    {
                        // Both issues carry the whole missing-target list and go on the unfixable
                        // list with a reason shown to the user.
                        AnalyzedIssue issueMissingButFixableViaEitherJsonOrShortcut = new AnalyzedIssue(AnalyzedIssueType.IssueType_ShortCut_LinkToMissingTarget, AnalyzedShortcutsToMissingTargetList);
                        issueMissingButFixableViaEitherJsonOrShortcut.IssueNotFixableAtCurrent = true;
                        issueMissingButFixableViaEitherJsonOrShortcut.WhyIssueNotFixable = "The target of the shortcut is not in the package, possibly an excluded file.";
                        OrderedAddToUnfixableList(issueMissingButFixableViaEitherJsonOrShortcut);
                    }
                    else
                    {
                        AnalyzedIssue issueMissingShortcutLnkToUrl = new AnalyzedIssue(AnalyzedIssueType.IssueType_ShortCut_LinkToURL, AnalyzedShortcutsToMissingTargetList);
                        issueMissingShortcutLnkToUrl.IssueNotFixableAtCurrent = true;
                        issueMissingShortcutLnkToUrl.WhyIssueNotFixable = "The shortcut is an lnk file that has a URL as a target; must be fixed using the PSF.";
                        OrderedAddToUnfixableList(issueMissingShortcutLnkToUrl);
                    }
                }

                // Skipped when a folder issue was raised as unfixable or queued before PSF
                // processing, so the two folder issues are not both reported.
                if (!unfixableStartMenuFolder)
                {
                    //
                    // Find the Start Menu applications that just need replacing and create replacement entries for them - done in rebuild - build list to make
                    // replacements for here, and clean it up in rebuild
                    // implemented as searching for all applications where there upon analysis is not a shortcut with the applications's Id attribute.
                    // Add replacement instructions for any app XYZ.exe to have XYZ.exe as a match
                    //
                    List<Application> replaceableApplications = new List<Application>();
                    List<Application> collidedApplications = new List<Application>();
                    List<Application> needSpecialRelationship = new List<Application>();

                    // Map each manifest Application to a TaskbarProperties tile, or identify the manifest application need special treatement
                    if (currentAppXManifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (Application thisApp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            // Applications with AppListEntry starting with "none" (ignoring case)
                            // have no Start Menu tile, so they are left out.
                            if ((thisApp.Uap3_VisualElementsChoice != null) && (thisApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName != null))
                            {
                                if ((thisApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry == null) || !thisApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry.StartsWith("none", StringComparison.OrdinalIgnoreCase))
                                {
                                    bool isSpecialApplication = false;
                                    if (thisApp.Executable != null)
                                    {
                                        // For now, any Exe with PsfFtaCom in name is associated with a framework, so it only takes standard markup
                                        if ((thisApp.Executable.IndexOf(@"PsfFtaCom", StringComparison.OrdinalIgnoreCase) >= 0) || (thisApp.HasAService()))
                                        {
                                            needSpecialRelationship.Add(thisApp);
                                            isSpecialApplication = true;
                                        }
                                    }
                                    if (!isSpecialApplication)
                                    {
                                        // Applications without a VisualGroup can be replaced.
                                        // Those with a group are counted as collided.
                                        if (thisApp.Uap3_VisualElementsChoice.VisualGroup == null)
                                        {
                                            replaceableApplications.Add(thisApp);
                                        }
                                        else
                                        {
                                            collidedApplications.Add(thisApp);
                                        }
                                    }
                                }
                            }
                            else if (thisApp.Uap_VisualElementsChoice != null)
                            {
                                // Because of operator precedence, this reads as (Executable
                                // non-null and contains PsfFtaCom) or HasAService(). A service
                                // alone therefore makes the Application special.
                                if ((thisApp.Executable != null) && (thisApp.Executable.IndexOf(@"PsfFtaCom", StringComparison.OrdinalIgnoreCase) >= 0) || (thisApp.HasAService()))
                                {
                                    needSpecialRelationship.Add(thisApp);
                                }
                                else
                                {
                                    replaceableApplications.Add(thisApp);
                                }
                            }
                        }
                    }

                    // The issue is raised only when at least one Application is replaceable and
                    // there are two or more tiles in total. For example, 1 replaceable + 1
                    // collided gives 2, so the issue is raised. 1 replaceable alone does not.
                    if ((replaceableApplications.Count > 0) && (replaceableApplications.Count + collidedApplications.Count) > 1)
                    {
                        AnalyzedIssue missingFolderWithMultiApps = new AnalyzedIssue(AnalyzedIssueType.IssueType_MultipleStartMenuShortcutsNeedFolderOrganization, replaceableApplications);
                        OrderedAddToRecommendedList(missingFolderWithMultiApps);
                        // This value is not read again after this point.
                        unfixableStartMenuFolder = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The event uses _Current_AppXManifest, not the currentAppXManifest parameter, for
                // the package name.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Shortcuts generated an exception", ex.Message);
            }
        }
   }
}
