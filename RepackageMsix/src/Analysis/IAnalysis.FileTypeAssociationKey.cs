/*
 * Analyzes one file type association key from the virtual registry in two passes. The first pass
 * matches each shell verb entry point under the key against the containers in
 * AnalyzedPotentialEntryPointsList, by program or by JSON application. It records verbs the
 * manifest lacks as shell command issues and creates a new container for entry points that match
 * nothing. The second pass looks for each of the key's shell extension handlers in the manifest's
 * extensions and groups unmatched ones into issues. It then merges every handler into
 * AnalyzedPotentialShellExtensionsList by entry file. _Current_AppXManifest must be set;
 * _Current_PsfJson may be null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap3;
using RepackageMsix.PeInfo;
using RepackageMsix.Statics;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Matches one FTA key's shell verbs against every potential entry point and manifest app,
        /// then checks its shell extension handlers against the manifest extensions, recording gaps
        /// as issues. Appends to both passed lists and to AnalyzedPotentialEntryPointsList and
        /// AnalyzedPotentialShellExtensionsList, and may add issues through
        /// OrderedAddToRecommendedList and OrderedAddToUnfixableList.
        /// </summary>
        void AnalyzeProcessFoundFtaKey(VRegClass _VRegistry, VRegKey fta, List<AnalyzedFtaShellCommandIssue> FTAAnalyzedShellCommandIssueList, List<RegistryEntryPoint> FTA_AnalyzedEntrypointList)
        {
            // The entry points are read before the restriction check, so this call runs even for a
            // restricted key. A restricted key skips only the verb matching below. The shell
            // extension pass at the end of the method still runs for every key.
            List<RegistryEntryPoint> RegAppList = GetEntryPointsFromFTA(_VRegistry, fta);

            // Only process if it's not supposed to be secret....
            if (IsFtaInSecretRestrictedList(fta.KeyName) == false)
            {
                // Each registry entry point is compared with every container collected so far. A
                // container matches when one of its manifest applications runs the same program,
                // judged by direct command comparison or through launchers. It also matches when
                // one of its JSON applications has the same executable path.
                foreach (RegistryEntryPoint rep in RegAppList)
                {
                    // An entry without a shell verb part has nothing to compare, so it is skipped
                    // entirely. It is added to no list and gets no new container.
                    if (rep.shellEntryPoint == null)
                    {
                        continue;
                    }

                    // Starts true and is cleared by a match on either path in any container; if it
                    // is still true after all containers, a new container is built for this entry
                    // point below. Example: with two containers and a match only in the second,
                    // the flag ends false and nothing new is created.
                    bool IsPackageAppWithNoPotential = true;

                    // The shared list is enumerated here, and the new container for an unmatched
                    // entry point is added only after this loop ends, so the list is never changed
                    // while being enumerated. Containers created for earlier entry points of the
                    // same key are already present and are compared with later ones.
                    foreach (AnalyzedPotentialEntryPoints PotentialAppContainer in AnalyzedPotentialEntryPointsList)
                    {
                        // FtaAdded decides whether the entry point is attached to this container's
                        // RelevantFtaEntryPointList. FtaFound decides whether it is reported in
                        // the caller's FTA_AnalyzedEntrypointList. Both are reset for each
                        // container, so one entry point can be attached to, and reported for,
                        // several containers.
                        bool FtaAdded = false;
                        bool FtaFound = false;

                        // A match by command comparison ends this loop, so later manifest
                        // applications in the same container are not tested. A match found only
                        // through the JSON applications does not end it.
                        foreach (Application manifestAPP in PotentialAppContainer.RelevantManifestApplicationList)
                        {
                            // Computed for each manifest application but depends only on the
                            // registry verb. It matters only when a shell command issue is built
                            // and neither reason check returned a reason.
                            bool isVerbFixable = false;
                            // The whole body, both the command comparison and the JSON comparison,
                            // runs only in two cases. One is when FtaComManApp is null; the other
                            // is when the manifest application's executable name contains
                            // "psfftacom" in any letter case. Otherwise this manifest application
                            // contributes nothing for this entry point.
                            if (FtaComManApp == null || manifestAPP.ExecutableNoFolder.ToLower().Contains("psfftacom"))   // Make sure we're not doing a COM lookup...
                            {
                                // fta verb id fix?
                                if (StaticClass.CleanupVerbId(rep.shellEntryPoint.ShellVerb).Equals(rep.shellEntryPoint.ShellVerb,                                                    StringComparison.OrdinalIgnoreCase) == false)
                                {
                                    // The verb counts as fixable when CleanupVerbId returns
                                    // something other than the verb, compared ignoring case. A
                                    // verb that cleanup leaves unchanged, or changes only in
                                    // letter case, stays not fixable.
                                    isVerbFixable = true;
                                }

                                // pexe comes from the entry point's original file path and
                                // launcherexe from its current file path; both have variable-form
                                // paths replaced first. The original path is compared directly
                                // with the manifest executable, while the current path is compared
                                // through launchers.
                                string pexe;
                                string launcherexe;

                                //
                                // Checking to see if the pexe (potentially launcher program from registry) is calling the same program in the manifest...
                                //
                                pexe = StaticClass.ReplaceIfVarFormPath(rep.shellEntryPoint.GetOriginalFilepath);
                                launcherexe = StaticClass.ReplaceIfVarFormPath(rep.shellEntryPoint.GetFilepath);
                                // Either comparison succeeding counts as the same program. It
                                // marks the container as matched and the entry point as found,
                                // whether or not the verb is already registered in the manifest.
                                if (AreTheseCommandsEqualEnough(pexe, manifestAPP.Executable) || AreTheseCommandsEqualThroughLaunchers(launcherexe, manifestAPP.Executable))
                                {
                                    IsPackageAppWithNoPotential = false;
                                    FtaFound = true;
                                    // Registration is checked by key name and verb. When
                                    // registered, the default flag comes from the manifest if that
                                    // gives a definite answer.
                                    if (manifestAPP.HasFileTypeAndVerbRegistered(fta.KeyName, rep.shellEntryPoint.ShellVerb))
                                    {
                                        rep.shellEntryPoint.IsInManifest = true;
                                        var testeventdefault = manifestAPP.IsUapVerbRegisteredAndDefaultInManifest(rep.shellEntryPoint.DotExt, rep.shellEntryPoint.ShellVerb);
                                        // The nullable result has three states. True or false from
                                        // the manifest are taken as they are, while null means the
                                        // manifest is silent and the virtual registry decides
                                        // instead.
                                        if (testeventdefault != null)
                                        {
                                            rep.shellEntryPoint.IsInManifestAsDefault = (bool)testeventdefault;
                                        }
                                        else
                                        {
                                            rep.shellEntryPoint.IsInManifestAsDefault = IsUapVerbMarkedAsDefaultInVRegistry(rep, fta, rep.shellEntryPoint.ShellVerb);
                                        }
                                    }
                                    else
                                    {
                                        // A verb this manifest application lacks is recorded as an
                                        // issue. Its kind depends on whether IsStandardFTA accepts
                                        // the key name. On this path at most one issue is added
                                        // per container, because the loop ends right after.
                                        rep.shellEntryPoint.IsInManifest = false;
                                        if (StaticClass.IsStandardFTA(fta.KeyName))
                                        {
                                            // The issue starts as AddToExistingManifestApp and may
                                            // be changed. The duplicate-name check runs first, and
                                            // the verb ID check runs only when the first found
                                            // nothing, so at most one reason is kept. Any reason
                                            // makes the issue UnsupportableCurrently with that
                                            // reason, which takes precedence over a verb change.
                                            // Example: both checks return null and isVerbFixable
                                            // is true, giving AddWithVerbChange.
                                            AnalyzedFtaShellCommandIssue shellCommandIssue = new AnalyzedFtaShellCommandIssue
                                            {
                                                AfsciType = AFSCI_Type.AddToExistingManifestApp,
                                                Rfse = rep,
                                                Apep = PotentialAppContainer,
                                                RelevantManapp = manifestAPP
                                            };
                                            // Both checks receive the already populated issue,
                                            // with the entry point, container and manifest
                                            // application set, rather than separate values.
                                            var unsupportableReason = DetectDuplicateFtaNameForPotentialAFSCI(shellCommandIssue); //Get existing assignment to same non .#### fta
                                            if (unsupportableReason == null)
                                            {
                                                unsupportableReason = DetectUnfixableFtaVerbId(shellCommandIssue);  // Check for bad FTA verb ID......
                                            }
                                            if (unsupportableReason != null)
                                            {
                                                shellCommandIssue.AfsciType = AFSCI_Type.UnsupportableCurrently;
                                                shellCommandIssue.WhyUnsupportable = unsupportableReason;
                                            }
                                            else if (isVerbFixable == true)
                                            {
                                                shellCommandIssue.AfsciType = AFSCI_Type.AddWithVerbChange;
                                            }
                                            // The issue is added in every outcome of this branch,
                                            // including unsupportable ones, so the caller's list
                                            // mixes fixable and unfixable shell command issues.
                                            FTAAnalyzedShellCommandIssueList.Add(shellCommandIssue);
                                        }
                                        else
                                        {
                                            // Special FTA....
                                            AnalyzedFtaShellCommandIssue shellCommandIssue = new AnalyzedFtaShellCommandIssue
                                            {
                                                AfsciType = AFSCI_Type.UnsupportableCurrently,
                                                WhyUnsupportable = "Special FTA not supported yet for Shell",
                                                Rfse = rep,
                                                Apep = PotentialAppContainer,
                                                RelevantManapp = manifestAPP
                                            };
                                            // Keys that IsStandardFTA rejects skip both reason
                                            // checks. They are always marked unsupportable with a
                                            // fixed reason, whatever the verb is.
                                            FTAAnalyzedShellCommandIssueList.Add(shellCommandIssue);
                                        }
                                    }
                                    // Set in both the registered and the unregistered case, so the
                                    // entry point is attached to this container even when its verb
                                    // is already in the manifest.
                                    FtaAdded = true;
                                    // Leaves the manifest application loop. This skips the JSON
                                    // comparison for this application and all remaining manifest
                                    // applications in the container.
                                    break;
                                }


                                //
                                // Checking to see if I'm supposed to call this application, but the entrypoint specified is not in the manifest....
                                //
                                {
                                    // Reached only when the command comparison failed for this
                                    // manifest application, so the container's JSON applications
                                    // are scanned again for each such manifest application. The
                                    // entry point's current path, after variable-form replacement,
                                    // must equal the JSON executable apart from letter case; no
                                    // launcher comparison is made here.
                                    foreach (PsfJson.JConfig_Application jApp in PotentialAppContainer
                                        .RelevantJsonApplicationList)   // Makes sure this is for the same potential app. 
                                    {
                                        if (StaticClass.ReplaceIfVarFormPath(rep.shellEntryPoint.GetFilepath).Equals(jApp.executable, StringComparison.OrdinalIgnoreCase) == true)
                                            // this auto points to the correct filename in the VFS.
                                        {
                                            // A JSON match clears the no-potential flag just as a
                                            // command match does, so no new container is created
                                            // for this entry point.
                                            IsPackageAppWithNoPotential = false;

                                            // Same registration, default and issue logic as the
                                            // command-match branch. The manifest application under
                                            // test becomes RelevantManapp, although the match
                                            // itself came from the JSON side.
                                            if (manifestAPP.HasFileTypeAndVerbRegistered(fta.KeyName, rep.shellEntryPoint.ShellVerb))
                                            {
                                                rep.shellEntryPoint.IsInManifest = true;
                                                var eventdefault = manifestAPP.IsUapVerbRegisteredAndDefaultInManifest(fta.KeyName, rep.shellEntryPoint.ShellVerb);
                                                if (eventdefault != null)
                                                {
                                                    rep.shellEntryPoint.IsInManifestAsDefault = (bool)eventdefault;
                                                }
                                                else
                                                {
                                                    rep.shellEntryPoint.IsInManifestAsDefault = IsUapVerbMarkedAsDefaultInVRegistry(rep, fta, rep.shellEntryPoint.ShellVerb);
                                                }
                                            }
                                            else
                                            {
                                                rep.shellEntryPoint.IsInManifest = false;
                                                if (StaticClass.IsStandardFTA(fta.KeyName))
                                                {
                                                    AnalyzedFtaShellCommandIssue shellCommandIssue = new AnalyzedFtaShellCommandIssue
                                                    {
                                                        AfsciType = AFSCI_Type.AddToExistingManifestApp,
                                                        Rfse = rep,
                                                        Apep = PotentialAppContainer,
                                                        RelevantManapp = manifestAPP
                                                    };
                                                    var unsupportableReason = DetectDuplicateFtaNameForPotentialAFSCI(shellCommandIssue);
                                                    if (unsupportableReason == null)
                                                    {
                                                        unsupportableReason = DetectUnfixableFtaVerbId(shellCommandIssue);
                                                    }
                                                    if (unsupportableReason != null)
                                                    {
                                                        shellCommandIssue.AfsciType = AFSCI_Type.UnsupportableCurrently;
                                                        shellCommandIssue.WhyUnsupportable = unsupportableReason;
                                                    }
                                                    else if (isVerbFixable == true)
                                                    {
                                                        shellCommandIssue.AfsciType = AFSCI_Type.AddWithVerbChange;
                                                    }
                                                    FTAAnalyzedShellCommandIssueList.Add(shellCommandIssue);
                                                }
                                                else
                                                {
                                                    // Special FTA....
                                                    AnalyzedFtaShellCommandIssue shellCommandIssue = new AnalyzedFtaShellCommandIssue
                                                    {
                                                        AfsciType = AFSCI_Type.UnsupportableCurrently,
                                                        WhyUnsupportable = "Special FTA not supported yet for Shell",
                                                        Rfse = rep,
                                                        Apep = PotentialAppContainer,
                                                        RelevantManapp = manifestAPP
                                                    };
                                                    FTAAnalyzedShellCommandIssueList.Add(shellCommandIssue);
                                                }
                                            }

                                            // FtaAdded is set in both outcomes, but FtaFound only
                                            // when the verb is not in the manifest. Example: a
                                            // JSON match whose verb is registered attaches the
                                            // entry point without reporting it to the caller. That
                                            // holds unless another manifest application in this
                                            // container sets FtaFound.
                                            FtaAdded = true;
                                            // Both branches leave only the JSON loop. The
                                            // enclosing manifest application loop continues, so
                                            // the next manifest application in the container is
                                            // tested again for this entry point and can add a
                                            // further issue.
                                            if (rep.shellEntryPoint.IsInManifest == true)   // We only care if the entrypoint is in the manifest (FTA's) (IsUapVerbRegisteredInFTAsInManifestApp)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                FtaFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Checked after all manifest applications of the container, so the entry
                        // point is attached at most once per container even when several
                        // applications produced issues for it.
                        if (FtaAdded == true)
                        {
                            PotentialAppContainer.RelevantFtaEntryPointList.Add(rep);
                        }

                        // Reported once for each container that set FtaFound, so an entry point
                        // matched in two containers appears twice in the caller's list.
                        if (FtaFound == true)
                        {
                            FTA_AnalyzedEntrypointList.Add(rep);
                        }
                    }

                    // Comes out false if it found something...
                    if (IsPackageAppWithNoPotential == true)
                    {
                        // Fresh with no AnalyzedPotentialEntryPoints option....
                        AnalyzedPotentialEntryPoints NewPoint =
                            new AnalyzedPotentialEntryPoints(StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(rep.shellEntryPoint.GetFilepath))  // VFS application name instead of registry name.
                            {
                                ReplaceNotNew = false
                            };
                        // The new container starts with this entry point and is keyed by the
                        // package-relative VFS form of its path. The lookups below use only the
                        // bare file name, so a manifest or JSON application with that file name in
                        // any folder is linked.
                        NewPoint.RelevantFtaEntryPointList.Add(rep);
                        string appFileName = StaticClass.GetFileName(rep.shellEntryPoint.GetFilepath);  // Non VFS relative file name (actual application name)

                        // Without an applications element the container keeps an empty manifest
                        // application list. Later entry points then match nothing in it, because
                        // the JSON comparison above runs inside the manifest application loop.
                        if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
                        {
                            foreach (Application app in _Current_AppXManifest.IManifestPackage.man_Applications
                                .ApplicationsList)
                            {
                                // Only the first manifest application whose executable file name
                                // equals the entry point's file name, ignoring case, is linked.
                                if (app.ExecutableNoFolder.Equals(appFileName, StringComparison.OrdinalIgnoreCase))
                                {
                                    NewPoint.RelevantManifestApplicationList.Add(app);
                                    break;
                                }
                            }
                        }

                        // The PsfJson configuration is optional; without it the new container has
                        // no JSON application and no process.
                        if (_Current_PsfJson != null)
                        {
                            if (_Current_PsfJson != null)
                            {
                                foreach (PsfJson.JConfig_Application papp in _Current_PsfJson.jconfig.applications)
                                {
                                    // The JSON application is chosen by id. The entry point's file
                                    // name is converted with ConvertNameToJsonID and compared with
                                    // each id using case-sensitive ordinal equality, and the first
                                    // equal id wins.
                                    if (PsfJson.PsfJson.ConvertNameToJsonID(appFileName).Equals(papp.id))
                                    {
                                        NewPoint.RelevantJsonApplicationList.Add(papp);
                                        // Processes are matched against the linked application's
                                        // executable name as returned by GetFileNameNoExe, not
                                        // against the registry file name.
                                        var appNameNoExe = StaticClass.GetFileNameNoExe(papp.executableNoFolder);
                                        foreach (PsfJson.JConfig_Process jproc in _Current_PsfJson.jconfig.processes)
                                        {
                                            // Each process's executable value is compiled as an
                                            // ECMAScript regular expression, and an invalid
                                            // pattern makes the Regex constructor throw
                                            // ArgumentException, which is not caught here. The
                                            // match is unanchored. Example: a pattern "foo"
                                            // matches the name "myfoobar" as well as "foo".
                                            Regex r = new Regex(jproc.executable,  RegexOptions.ECMAScript);
                                            MatchCollection m1 = r.Matches(appNameNoExe);
                                            // Matches never returns null, so only the count
                                            // decides. A pattern that can match the empty string
                                            // always yields at least one match and so claims any
                                            // application. The first process with a match becomes
                                            // RelevantJsonProcess.
                                            if (m1 != null && m1.Count > 0)
                                            {
                                                NewPoint.RelevantJsonProcess = jproc;
                                                break;
                                            }
                                        }

                                        // Only the first JSON application with a matching id is
                                        // linked; the search ends here even when none of the
                                        // processes matched.
                                        break;
                                    }
                                }
                            }
                        }

                        // Added after the container loop, the new container is visible to the
                        // remaining entry points of this key and to later calls that use the same
                        // list.
                        AnalyzedPotentialEntryPointsList.Add(NewPoint);
                    }
                }
            }


            // Shell Extensions not related to FTA's....
            List<RegistryFTAShellExEntryPoint> regfse = GetFTAShellExEntryPoints(fta);
            // Handlers found through the key's shell subkeys are appended to the list of the key's
            // direct shell extension entries. Both sources then go through the same checks and
            // issue grouping, and the restriction check above does not apply to this pass.
            foreach (var ee in GetFTAShellExViaShell(_VRegistry, fta))
            {
                regfse.Add(ee);
            }


            // Each handler goes through three stages: a search for a matching manifest
            // declaration, issue creation when none is found, and, in either case, a merge into
            // AnalyzedPotentialShellExtensionsList by entry point file.
            foreach (var RFSEP in regfse)
            {
                // Only handle the Context Menus currently...

                bool found = false;
                // Without an applications element no application extension is examined, and only
                // the package-level check below can set found.
                if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application it in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        // Applications without an Extensions element are skipped; a handler then
                        // needs a match in another application or in the package extensions.
                        if (it.Extensions != null)
                        {
                            // Only the spaced category names listed here are compared. Any other
                            // string, including unspaced forms such as "ContextMenu", takes the
                            // default case.
                            switch (RFSEP.GetExtensionTypeString)
                            {
                                // Context menus are looked up by the handler's file extension in
                                // both the Desktop4 and the Desktop9 lists. Each break ends only
                                // its own loop, so the Desktop9 list is still searched after a
                                // Desktop4 match; the result does not change.
                                case "Context Menu":
                                    foreach (global::RepackageMsix.IPackage.Desktop4.ApplicationExtension ext in it.Extensions.Desktop4_ExtensionsList)
                                    {
                                        if (ext.HasFileExplorerContextMenuForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }

                                    foreach (global::RepackageMsix.IPackage.Desktop9.ApplicationExtension ext in it.Extensions.Desktop9_ExtensionsList)
                                    {
                                        if (ext.HasFileExplorerContextMenuForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }

                                    break;

                                // A property handler counts as declared when
                                // FindPropertyMetadataListsForFta returns any non-null result for
                                // the extension.
                                case "Metadata (Property) Handler":
                                    foreach (global::RepackageMsix.IPackage.Uap.ApplicationExtension ext in it.Extensions.Uap_ExtensionsList)
                                    {
                                        if (ext.FindPropertyMetadataListsForFta(RFSEP.DotExt) != null)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }

                                    break;

                                // Thumbnail handlers are checked in both the Uap and Uap3
                                // extension lists by file extension, and either list can supply
                                // the match; the handler's CLSID is not compared.
                                case "Thumbnail Handler":
                                    foreach (global::RepackageMsix.IPackage.Uap.ApplicationExtension ext in it.Extensions.Uap_ExtensionsList)
                                    {
                                        if (ext.HasThumbnailHandlerForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }

                                    foreach (global::RepackageMsix.IPackage.Uap3.ApplicationExtension ext in it.Extensions.Uap3_ExtensionsList)
                                    {
                                        if (ext.HasThumbnailHandlerForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }
                                    break;

                                // Preview handlers are checked the same way, with
                                // HasPreviewHandlerForFta on the Uap and Uap3 lists, matching by
                                // extension only.
                                case "Preview Handler":
                                    foreach (global::RepackageMsix.IPackage.Uap.ApplicationExtension ext in it.Extensions.Uap_ExtensionsList)
                                    {
                                        if (ext.HasPreviewHandlerForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }

                                    foreach (global::RepackageMsix.IPackage.Uap3.ApplicationExtension ext in it.Extensions.Uap3_ExtensionsList)
                                    {
                                        if (ext.HasPreviewHandlerForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }
                                    break;
                                // This category and the others marked the same way have no
                                // application extension to compare with. A handler of such a
                                // category can still be matched by the package-level CLSID check
                                // after the switch.
                                case "Data Handler":
                                    found = false;  // Not in manifest...
                                    break;
                                case "Drop Handler":
                                    found = false;  // Not in manifest...
                                    break;


                                // Drag-and-drop handlers match only a classic drag-drop handler
                                // entry with both the same type as the handler's extension and the
                                // same CLSID. The registry CLSID passes through
                                // Guid_RemoveBracketsLowerCase once per extension. The manifest
                                // CLSID is compared as stored, ignoring case only.
                                case "Drag-and-drop Handler":
                                case "DragAndDropHandler":
                                    foreach (global::RepackageMsix.IPackage.Desktop9.ApplicationExtension ext in it.Extensions.Desktop9_ExtensionsList)
                                    {
                                        if (ext.fileExplorerClassicDragDropContextMenuHandler != null)
                                        {
                                            // We need to compare backslash and GUID removed version of guid....
                                            string tguid = StaticClass.Guid_RemoveBracketsLowerCase(RFSEP.Clsid);
                                            foreach (global::RepackageMsix.IPackage.Desktop9.ExtensionHandler eh in ext
                                                .fileExplorerClassicDragDropContextMenuHandler.ExtensionHandlerList)
                                            {
                                                if (eh.Type.Equals(RFSEP.DotExt, StringComparison.OrdinalIgnoreCase) == true &&
                                                    eh.Clsid.Equals(tguid, StringComparison.OrdinalIgnoreCase) == true)
                                                {
                                                    found = true;
                                                    RFSEP.HasMatchingManifestEntry = true;
                                                    // This break ends only the handler entry loop; the
                                                    // remaining Desktop9 extensions and applications are
                                                    // still scanned.
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    break;
                                case "InfoTip Handler":
                                    found = false;  // Not in manifest...
                                    break;

                                // Icon handlers are matched here by extension in the Uap and Uap3
                                // lists; the package-level check below can also match them, or any
                                // other handler, by CLSID alone.
                                case "Icon Handler":
                                    foreach (global::RepackageMsix.IPackage.Uap.ApplicationExtension ext in it.Extensions.Uap_ExtensionsList)
                                    {
                                        if (ext.HasIconHandlerForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }

                                    foreach (global::RepackageMsix.IPackage.Uap3.ApplicationExtension ext in it.Extensions.Uap3_ExtensionsList)
                                    {
                                        if (ext.HasIconHandlerForFta(RFSEP.DotExt) == true)
                                        {
                                            RFSEP.HasMatchingManifestEntry = true;
                                            found = true;
                                            break;
                                        }
                                    }
                                    break;

                                case "Copyhook Provider":
                                    found = false;  // Not in manifest...
                                    break;
                                case "Column Handler":
                                    found = false;  // Not in manifest...
                                    break;
                                case "Property Sheet":
                                    found = false;  // Not in manifest...
                                    break;
                                default:
                                    found = false;  // Not in manifest...
                                    break;
                            }
                        }
                    }
                }

                // This package-level icon handler check matches by CLSID only, not by extension.
                // It runs for every handler type, so any handler whose CLSID equals a declared
                // icon handler's CLSID counts as found. Both CLSIDs are compared with any braces
                // removed.
                if (_Current_AppXManifest.IManifestPackage.man_PackageExtensions != null) // could be null
                {
                    foreach (global::RepackageMsix.IPackage.Desktop10.PackageExtension it in _Current_AppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Desktop10)
                    {
                        // Category is compared with ordinal, case-sensitive equality, so only the
                        // exact text "windows.IconHandler" qualifies, and Category must be
                        // non-null.
                        if (it.Category.Equals("windows.IconHandler") == true)
                        {
                            foreach (global::RepackageMsix.IPackage.Desktop10.IconHandler ih in it.IconHandlerList)
                            {
                                // A handler or manifest entry without a CLSID is skipped rather
                                // than compared, so a handler with a null CLSID can only be found
                                // through the application switch above.
                                if (RFSEP.Clsid != null && ih.Clsid != null)
                                {
                                    if (StaticClass.Guid_RemoveBracketsLowerCase(RFSEP.Clsid).Equals(StaticClass.Guid_RemoveBracketsLowerCase(ih.Clsid), StringComparison.OrdinalIgnoreCase) == true)
                                    {
                                        found = true;
                                        RFSEP.HasMatchingManifestEntry = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }




                // Unmatched handlers are grouped into one AnalyzedIssue per issue type when
                // FindExistingIssue returns one; the new typed entry point is appended to that
                // issue's list. Otherwise a new issue is created around it. For categories that
                // split on IsFixPossible, the new issue goes to the recommended list when true and
                // the unfixable list when false.
                if (found == false)
                {
                    // Create the separate classes......
                    switch (RFSEP.GetExtensionTypeString)
                    {
                        case "Context Menu":
                        case "ContextMenu":
                            // Context menu, property and thumbnail entry points take only the DLL
                            // path. A handler with only an executable path leaves entrypointfile
                            // unset in these three categories.
                            AnalyzedFtaShellEx_ContextMenu_EntryPoint MenuEx = new AnalyzedFtaShellEx_ContextMenu_EntryPoint
                            {
                                entrypointfile = RFSEP.filepathtodll
                            };

                            MenuEx.RegistryFTAShellExEntryPointList.Add(RFSEP);

                            AnalyzedIssue menuex;
                            // The fixable flag chooses both the issue searched for and the list a
                            // new issue goes to, so fixable and unfixable context menus never
                            // share an issue.
                            if (RFSEP.IsFixPossible == true)
                            {
                                menuex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable);
                            }
                            else
                            {
                                menuex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_ContextMenu_NeedingManifestSupportUnFixable);
                            }

                            if (menuex != null)
                            {
                                menuex.ShexAnalyzed_ContentMenu_IssueList.Add(MenuEx);
                            }
                            else
                            {
                                if (RFSEP.IsFixPossible == true)
                                {
                                    menuex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable,
                                        MenuEx);
                                    OrderedAddToRecommendedList(menuex);
                                }
                                else
                                {
                                    menuex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportUnFixable,
                                        MenuEx);
                                    OrderedAddToUnfixableList(menuex);
                                }
                            }
                            break;

                        // Property handlers are accepted only under this spaced name, while most
                        // categories below also accept an unspaced form.
                        case "Metadata (Property) Handler":
                            AnalyzedFtaShellEx_PropertyHandler_EntryPoint PropertyEx = new AnalyzedFtaShellEx_PropertyHandler_EntryPoint
                            {
                                entrypointfile = RFSEP.filepathtodll
                            };
                            PropertyEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue propertyex;
                            if (RFSEP.IsFixPossible == true)
                            {
                                propertyex = FindExistingIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable);
                            }
                            else
                            {
                                propertyex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_PropertyHandler_NeedingManifestSupportUnFixable);
                            }

                            // The new entry point is appended without comparing it to those
                            // already listed, so the same handler reached twice is listed twice;
                            // only preview handlers below are compared.
                            if (propertyex != null)
                            {
                                propertyex.ShexAnalyzed_PropertyHandler_IssueList.Add(PropertyEx);
                            }
                            else
                            {
                                if (RFSEP.IsFixPossible == true)
                                {
                                    propertyex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable,
                                        PropertyEx);
                                    OrderedAddToRecommendedList(propertyex);
                                }
                                else
                                {
                                    propertyex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportUnFixable,
                                        PropertyEx);
                                    OrderedAddToUnfixableList(propertyex);
                                }
                            }
                            break;

                        case "Thumbnail Handler":
                        case "ThumbnailHandler":
                            AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint ThumbEx = new AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint
                            {
                                entrypointfile = RFSEP.filepathtodll
                            };
                            ThumbEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue thumbnailex;
                            if (RFSEP.IsFixPossible == true)
                            {
                                thumbnailex = FindExistingIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable);
                            }
                            else
                            {
                                thumbnailex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportUnFixable);
                            }

                            if (thumbnailex != null)
                            {
                                thumbnailex.ShexAnalyzed_ThumbnailHandler_IssueList.Add(ThumbEx);
                            }
                            else
                            {
                                if (RFSEP.IsFixPossible == true)
                                {
                                    thumbnailex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable,
                                        ThumbEx);
                                    OrderedAddToRecommendedList(thumbnailex);
                                }
                                else
                                {
                                    thumbnailex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportUnFixable,
                                        ThumbEx);
                                    OrderedAddToUnfixableList(thumbnailex);
                                }
                            }
                            break;

                        case "Preview Handler":
                        case "PreviewHandler":
                            // From here on, each category takes the DLL path when present and
                            // falls back to the executable path; with neither, entrypointfile
                            // stays null.
                            AnalyzedFtaShellEx_PreviewHandler_EntryPoint PreviewEx = new AnalyzedFtaShellEx_PreviewHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                PreviewEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                PreviewEx.entrypointfile = RFSEP.filepathtoexe;
                            }

                            PreviewEx.RegistryFTAShellExEntryPointList.Add(RFSEP);

                            AnalyzedIssue previewex;
                            if (RFSEP.IsFixPossible == true)
                            {
                                previewex = FindExistingIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable);
                            }
                            else
                            {
                                previewex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_PreviewHandler_NeedingManifestSupportUnFixable);
                            }

                            // The new entry is compared with every registry entry already listed
                            // under the existing issue, by extension (ignoring case, two nulls
                            // equal) and by CLSID (ignoring case). Example: a second .abc preview
                            // handler with the same CLSID as one already listed sets
                            // isDuplicatePreview and is not added again.
                            if (previewex != null)
                            {
                                // Check for dups, but only for previewhandlers...
                                bool isDuplicatePreview = false;
                                foreach (AnalyzedFtaShellEx_PreviewHandler_EntryPoint pehtest in previewex
                                    .ShexAnalyzed_PreviewHandler_IssueList)
                                {
                                    foreach (RegistryFTAShellExEntryPoint preg1 in pehtest
                                        .RegistryFTAShellExEntryPointList)
                                    {
                                        foreach (RegistryFTAShellExEntryPoint preg2 in PreviewEx
                                            .RegistryFTAShellExEntryPointList)
                                        {
                                            // This throws if Clsid is null on either side.
                                            if (string.Equals(preg1.DotExt, preg2.DotExt, StringComparison.OrdinalIgnoreCase) ==
                                                true &&
                                                preg1.Clsid.Equals(preg2.Clsid, StringComparison.OrdinalIgnoreCase) == true)
                                            {
                                                isDuplicatePreview = true;
                                            }
                                        }
                                    }
                                }

                                // This break leaves the switch, not the handler loop. A duplicate
                                // preview handler skips issue recording but still reaches the
                                // merge into AnalyzedPotentialShellExtensionsList below.
                                if (isDuplicatePreview == true)
                                {
                                    break;
                                }

                                previewex.ShexAnalyzed_PreviewHandler_IssueList.Add(PreviewEx);
                            }
                            else
                            {
                                if (RFSEP.IsFixPossible == true)
                                {
                                    previewex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable,
                                        PreviewEx);
                                    OrderedAddToRecommendedList(previewex);
                                }
                                else
                                {
                                    // An unfixable preview issue takes its reason from the
                                    // Supportability text of the handler that creates it. Handlers
                                    // appended to the issue later do not change that reason.
                                    previewex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportUnFixable,
                                        PreviewEx)
                                    {
                                        IssueNotFixableAtCurrent = true,
                                        WhyIssueNotFixable = RFSEP.Supportability
                                    };
                                    OrderedAddToUnfixableList(previewex);
                                }
                            }
                            break;

                        case "Data Handler":
                        case "DataHandler":
                            // A data handler is recorded only when IsFixPossible is false. It then
                            // always goes to the single unfixable data handler issue with a fixed
                            // reason.
                            if (RFSEP.IsFixPossible == true)
                            {
                            }
                            else
                            {
                                AnalyzedFtaShellEx_DataHandler_EntryPoint DataEx = new AnalyzedFtaShellEx_DataHandler_EntryPoint();


                                if (RFSEP.filepathtodll != null)
                                {
                                    DataEx.entrypointfile = RFSEP.filepathtodll;
                                }
                                else if (RFSEP.filepathtoexe != null)
                                {
                                    DataEx.entrypointfile = RFSEP.filepathtoexe;
                                }

                                DataEx.RegistryFTAShellExEntryPointList.Add(RFSEP);

                                AnalyzedIssue dataex;

                                dataex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable);
                                if (dataex != null)
                                {
                                    dataex.ShexAnalyzed_DataHandler_IssueList.Add(DataEx);
                                }
                                else
                                {
                                    dataex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable,
                                        DataEx)
                                    {
                                        IssueNotFixableAtCurrent = true,
                                        WhyIssueNotFixable = "Not supported in manifest."
                                    };
                                    OrderedAddToUnfixableList(dataex);
                                }
                            }

                            break;

                        // Drop, InfoTip, copyhook, column and property sheet handlers share one
                        // pattern: IsFixPossible is not consulted, and each goes to a single
                        // unfixable issue type. The creator of that issue sets
                        // IssueNotFixableAtCurrent and the fixed reason.
                        case "Drop Handler":
                        case "DropHandler":
                            AnalyzedFtaShellEx_DropHandler_EntryPoint DropEx = new AnalyzedFtaShellEx_DropHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                DropEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                DropEx.entrypointfile = RFSEP.filepathtoexe;
                            }

                            DropEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue dropex;

                            dropex = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable);
                            if (dropex != null)
                            {
                                dropex.ShexAnalyzed_DropHandler_IssueList.Add(DropEx);
                            }
                            else
                            {
                                dropex = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable,
                                    DropEx)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not supported in manifest."
                                };
                                OrderedAddToUnfixableList(dropex);
                            }
                            break;

                        case "Drag-and-drop Handler":
                        case "DragAndDropHandler":
                            // Drag-and-drop entry points also record IsClassic. The entry file
                            // path is converted to a VFS-relative path and looked up among the
                            // ingredients. When an ingredient is found, its PE info decides; if it
                            // has none, a new AnalyzedPeInfo built from the ingredient's source
                            // name decides.
                            AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint DragEx = new AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                DragEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                DragEx.entrypointfile = RFSEP.filepathtoexe;
                            }
                            AnalyzedPeInfo entryPeInfo = null;
                            Ingredient ig = _Ingredients.FindIngredientByPackageName(StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(DragEx.entrypointfile));
                            if (ig != null)
                            {
                                entryPeInfo = ig.peinfo;
                                if (entryPeInfo == null)
                                {
                                    entryPeInfo = new AnalyzedPeInfo(ig.SourceName);
                                }
                            }

                            // With no matching ingredient, entryPeInfo stays null and IsClassic
                            // keeps the value the new entry point was constructed with. Otherwise
                            // isDotNet false sets IsClassic true and isDotNet true sets it false.
                            if (entryPeInfo != null)  // Not always passed in...
                            {

                                if (entryPeInfo.isDotNet == false)
                                {
                                    DragEx.IsClassic = true;
                                }
                                else
                                {
                                    DragEx.IsClassic = false;
                                }
                            }

                            DragEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue dragex;
                            if (RFSEP.IsFixPossible == true)
                            {
                                dragex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable);
                            }
                            else
                            {
                                dragex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportUnFixable);
                            }

                            if (dragex != null)
                            {
                                dragex.ShexAnalyzed_DragAndDropHandler_IssueList.Add(DragEx);
                            }
                            else
                            {
                                if (RFSEP.IsFixPossible == true)
                                {
                                    // The fixable drag-and-drop issue explicitly clears
                                    // IssueNotFixableAtCurrent. The unfixable one sets it with a
                                    // fixed reason about special file types, not the handler's own
                                    // Supportability text.
                                    dragex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable,
                                        DragEx)
                                    {
                                        IssueNotFixableAtCurrent = false
                                    };
                                    OrderedAddToRecommendedList(dragex);
                                }
                                else
                                {
                                    dragex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportUnFixable,
                                        DragEx)
                                    {
                                        IssueNotFixableAtCurrent = true,
                                        WhyIssueNotFixable = "Special file types not supported"
                                    };
                                    OrderedAddToUnfixableList(dragex);
                                }
                            }
                            break;

                        case "InfoTip Handler":
                        case "InfoTipHandler":
                            AnalyzedFtaShellEx_InfoHandler_EntryPoint InfoEx = new AnalyzedFtaShellEx_InfoHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                InfoEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                InfoEx.entrypointfile = RFSEP.filepathtoexe;
                            }

                            InfoEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue infoex;

                            infoex = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable);
                            if (infoex != null)
                            {
                                infoex.ShexAnalyzed_InfoHandler_IssueList.Add(InfoEx);
                            }
                            else
                            {
                                infoex = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable, InfoEx)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not supported in manifest."
                                };
                                OrderedAddToUnfixableList(infoex);
                            }
                            break;
                        // Icon handlers split on IsFixPossible like context menus, and neither new
                        // issue sets IssueNotFixableAtCurrent or a reason here.
                        case "Icon Handler":
                        case "IconHandler":
                            AnalyzedFtaShellEx_IconHandler_EntryPoint IconEx = new AnalyzedFtaShellEx_IconHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                IconEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                IconEx.entrypointfile = RFSEP.filepathtoexe;
                            }

                            IconEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue iconex;

                            if (RFSEP.IsFixPossible == true)
                            {
                                iconex = FindExistingIssue(AnalyzedIssueType
                                    .IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable);
                            }
                            else
                            {
                                iconex = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportUnFixable);
                            }

                            if (iconex != null)
                            {
                                iconex.ShexAnalyzed_IconHandler_IssueList.Add(IconEx);
                            }
                            else
                            {
                                if (RFSEP.IsFixPossible == true)
                                {
                                    iconex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable, IconEx);
                                    OrderedAddToRecommendedList(iconex);
                                }
                                else
                                {
                                    iconex = new AnalyzedIssue(
                                        AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportUnFixable, IconEx);
                                    OrderedAddToUnfixableList(iconex);
                                }
                            }
                            break;
                        // Whichever spelling reaches this case, the application switch above has
                        // left found false for it. Only the package-level CLSID check could have
                        // matched it.
                        case "Copyhook Handler":
                        case "CopyhookHandler":
                            AnalyzedFtaShellEx_CopyhookHandler_EntryPoint copyhookex = new AnalyzedFtaShellEx_CopyhookHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                copyhookex.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                copyhookex.entrypointfile = RFSEP.filepathtoexe;
                            }

                            copyhookex.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue copyhookex2;

                            copyhookex2 = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable);
                            if (copyhookex2 != null)
                            {
                                copyhookex2.ShexAnalyzed_CopyhookHandler_IssueList.Add(copyhookex);
                            }
                            else
                            {
                                copyhookex2 = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable, copyhookex)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not supported in manifest."
                                };
                                OrderedAddToUnfixableList(copyhookex2);
                            }
                            break;
                        case "Column Provider":
                        case "ColumnProvider":
                            AnalyzedFtaShellEx_ColumnHandler_EntryPoint colhandler = new AnalyzedFtaShellEx_ColumnHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                colhandler.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                colhandler.entrypointfile = RFSEP.filepathtoexe;
                            }

                            colhandler.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue colhandler2;

                            colhandler2 = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable);
                            if (colhandler2 != null)
                            {
                                colhandler2.ShexAnalyzed_ColumnHandler_IssueList.Add(colhandler);
                            }
                            else
                            {
                                colhandler2 = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable, colhandler)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not supported in manifest."
                                };
                                OrderedAddToUnfixableList(colhandler2);
                            }
                            break;
                        case "Property Sheet":
                        case "PropertySheet":
                            AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint propshandler = new AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint();
                            if (RFSEP.filepathtodll != null)
                            {
                                propshandler.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                propshandler.entrypointfile = RFSEP.filepathtoexe;
                            }

                            propshandler.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            AnalyzedIssue propshandler2;

                            propshandler2 = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable);
                            if (propshandler2 != null)
                            {
                                propshandler2.ShexAnalyzed_PropertySheetHandler_IssueList.Add(propshandler);
                            }
                            else
                            {
                                propshandler2 = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable, propshandler)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not supported in manifest."
                                };
                                OrderedAddToUnfixableList(propshandler2);
                            }
                            break;
                        case "Image Handler":   // Not sure what this is for.....It shouldn't be for file based
                            // Image, pin to taskbar, pin to Start menu and structured storage
                            // handlers are accepted only by their spaced names, and the
                            // application switch above never matches them. Each goes to the
                            // unfixable list with "Not currently supported in manifest." as its
                            // reason.
                            AnalyzedFtaShellEx_ImageHandler_EntryPoint ImageEx = new AnalyzedFtaShellEx_ImageHandler_EntryPoint();
                            ImageEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            if (RFSEP.filepathtodll != null)
                            {
                                ImageEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                ImageEx.entrypointfile = RFSEP.filepathtoexe;
                            }

                            AnalyzedIssue imageExIssue;

                            imageExIssue = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable);
                            if (imageExIssue != null)
                            {
                                imageExIssue.ShexAnalyzed_ImageHandler_IssueList.Add(ImageEx);
                            }
                            else
                            {
                                imageExIssue = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable, ImageEx)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not currently supported in manifest."
                                };
                                OrderedAddToUnfixableList(imageExIssue);
                            }
                            break;
                        case "Pin to Taskbar":
                            AnalyzedFtaShellEx_PinToTaskbarHandler_EntryPoint taskbarEx = new AnalyzedFtaShellEx_PinToTaskbarHandler_EntryPoint();
                            taskbarEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            if (RFSEP.filepathtodll != null)
                            {
                                taskbarEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                taskbarEx.entrypointfile = RFSEP.filepathtoexe;
                            }

                            AnalyzedIssue taskbarExIssue;

                            // The pin and structured storage issue types carry no Fixable or
                            // UnFixable suffix, yet new issues of these types are always placed in
                            // the unfixable list.
                            taskbarExIssue = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport);
                            if (taskbarExIssue != null)
                            {
                                taskbarExIssue.ShexAnalyzed_PinToTaskbarHandler_IssueList.Add(taskbarEx);
                            }
                            else
                            {
                                taskbarExIssue = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport, taskbarEx)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not currently supported in manifest."
                                };
                                OrderedAddToUnfixableList(taskbarExIssue);
                            }

                            break;
                        case "Pin to Start Menu":
                            AnalyzedFtaShellEx_PinToStartMenuHandler_EntryPoint StartEx = new AnalyzedFtaShellEx_PinToStartMenuHandler_EntryPoint();
                            StartEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            if (RFSEP.filepathtodll != null)
                            {
                                StartEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                StartEx.entrypointfile = RFSEP.filepathtoexe;
                            }
                            AnalyzedIssue StartExIssue;

                            StartExIssue = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport);
                            if (StartExIssue != null)
                            {
                                StartExIssue.ShexAnalyzed_PinToStartMenuHandler_IssueList.Add(StartEx);
                            }
                            else
                            {
                                StartExIssue = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport, StartEx)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not currently supported in manifest."
                                };
                                OrderedAddToUnfixableList(StartExIssue);
                            }

                            break;
                        case "Structured Storage":
                            AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint structEx = new AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint();
                            structEx.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            if (RFSEP.filepathtodll != null)
                            {
                                structEx.entrypointfile = RFSEP.filepathtodll;
                            }
                            else if (RFSEP.filepathtoexe != null)
                            {
                                structEx.entrypointfile = RFSEP.filepathtoexe;
                            }

                            AnalyzedIssue structExIssue;

                            structExIssue = FindExistingIssue(AnalyzedIssueType.IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport);
                            if (structExIssue != null)
                            {
                                structExIssue.ShexAnalyzed_StructuredStorageHandler_IssueList.Add(structEx);
                            }
                            else
                            {
                                structExIssue = new AnalyzedIssue(
                                    AnalyzedIssueType.IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport, structEx)
                                {
                                    IssueNotFixableAtCurrent = true,
                                    WhyIssueNotFixable = "Not currently supported in manifest."
                                };
                                OrderedAddToUnfixableList(structExIssue);
                            }
                            break;
                        // Any other category records no issue, but the handler is still merged
                        // into the shell extension list below.
                        default:
                            break;

                    }
                }



                {
                    // added means a new entry is still needed; it is cleared when an existing
                    // entry already uses this handler's DLL or executable path. Example: handlers
                    // for .abc and .xyz whose DLL paths differ only in letter case end up in one
                    // entry holding both registry entry points.
                    bool added = true;
                    // The DLL path is tried first, then the executable path. A null path on the
                    // handler side is never compared, so a handler with neither path never joins
                    // an existing entry.
                    foreach (AnalyzedFtaShellExEntryPoint it in AnalyzedPotentialShellExtensionsList)
                    {
                        // An existing entry's entrypointfile may be null. Such an entry is
                        // created when a handler has neither a DLL nor an exe path.
                        if ((RFSEP.filepathtodll != null && string.Equals(it.entrypointfile, RFSEP.filepathtodll, StringComparison.OrdinalIgnoreCase) == true) ||
                            (RFSEP.filepathtoexe != null && string.Equals(it.entrypointfile, RFSEP.filepathtoexe, StringComparison.OrdinalIgnoreCase) == true))
                        {
                            // Only the first entry with the same path receives the handler, and
                            // the search stops there.
                            it.RegistryFTAShellExEntryPointList.Add(RFSEP);
                            added = false;
                            break;
                        }
                    }

                    // The new entry is keyed by the DLL path when present, else the executable
                    // path, the same preference the issue entries use. This merge runs whether or
                    // not the handler was found in the manifest.
                    if (added == true)
                    {
                        AnalyzedFtaShellExEntryPoint potentialShellExt =
                            new AnalyzedFtaShellExEntryPoint();
                        if (RFSEP.filepathtodll != null)
                        {
                            potentialShellExt.entrypointfile = RFSEP.filepathtodll;
                        }
                        else if (RFSEP.filepathtoexe != null)
                        {
                            potentialShellExt.entrypointfile = RFSEP.filepathtoexe;
                        }

                        potentialShellExt.RegistryFTAShellExEntryPointList.Add(RFSEP);
                        AnalyzedPotentialShellExtensionsList.Add(potentialShellExt);
                    }
                }
            }
        }
    }
}
