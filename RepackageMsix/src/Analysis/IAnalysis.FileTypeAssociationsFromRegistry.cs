/*
 * Scans a virtual registry for file-type and shell-verb registrations and reconciles them with the
 * package manifest and the PSF json configuration. Analyze_FTA_Shell_ShellEx_FromRegistry runs
 * five passes in a fixed order: machine Classes, machine SystemFileAssociations, per-user classes,
 * then machine and per-user RegisteredApplications. The three class passes hand qualifying keys,
 * together with both caller lists, to AnalyzeProcessFoundFtaKey. The RegisteredApplications passes
 * collect shell entry points and match each one against manifest applications: a shortfall becomes
 * an issue in the caller's list, and an unmatched command becomes a new candidate in the shared
 * AnalyzedPotentialEntryPointsList. Analyze_FTA_Shell_RegisteredApplications only reads the
 * IsInManifest and IsInManifestAsDefault flags that those matching stages set.
 */
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// Code extracted from IAnalysis so as not to impact anaylsys/analysis buils calculations
    /// </summary>
    public partial class IAnalysis
    {
        /// <summary>
        /// Fills two caller-owned lists in place: the issue list receives
        /// AnalyzedFtaShellCommandIssue records and the entry-point list receives
        /// RegistryEntryPoint items. Entry points gathered by an earlier pass stay in the list and
        /// are examined again by every later RegisteredApplications pass, so the order of the
        /// passes below matters. Nothing is returned; exceptions raised in the body are logged
        /// rather than rethrown.
        /// </summary>
        void Analyze_FTA_Shell_ShellEx_FromRegistry(List<AnalyzedFtaShellCommandIssue> FTAAnalyzedShellCommandIssueList, List<RegistryEntryPoint> FTA_AnalyzedEntrypointList)
        {
            try
            {
                // With no virtual registry loaded, the method returns without touching either
                // list.
                if (_VRegistry != null)
                {
                    //"REGISTRY\MACHINE\SOFTWARE\Classes\
                    VRegKey keyHKLMClasses = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes");
                    // A package without this key skips the machine class pass; FindKey returning
                    // null is the normal absent case here, not an error.
                    if (keyHKLMClasses != null)
                    {
                        // Each subkey name under Classes is classified in a fixed order: the
                        // restricted-list test first, then IsStandardFTA, then IsSpecialFTA.
                        // Because the tests are chained with else, a name that is both restricted
                        // and standard is only recorded as not supported and is never analysed.
                        // Names matching none of the three tests are ignored.
                        foreach (var itemHKLMClassSK in keyHKLMClasses.SubKeys)
                        {
                            try
                            {
                                // Restricted names are only noted by key name in
                                // AnalyzedFTA_Type_NotSupportedList; no entry point or issue is
                                // produced for them in this pass.
                                if (IsFtaInSecretRestrictedList(itemHKLMClassSK.KeyName))
                                    AnalyzedFTA_Type_NotSupportedList.Add(itemHKLMClassSK.KeyName);
                                else if (Statics.StaticClass.IsStandardFTA(itemHKLMClassSK.KeyName))
                                {
                                    // Standard and special names take the same route here; the
                                    // difference between them matters only in the matching stages,
                                    // where an unregistered verb is turned into an issue.
                                    AnalyzeProcessFoundFtaKey(_VRegistry, itemHKLMClassSK, FTAAnalyzedShellCommandIssueList, FTA_AnalyzedEntrypointList);
                                }
                                else if (Statics.StaticClass.IsSpecialFTA(itemHKLMClassSK.KeyName))
                                {
                                    AnalyzeProcessFoundFtaKey(_VRegistry, itemHKLMClassSK, FTAAnalyzedShellCommandIssueList, FTA_AnalyzedEntrypointList);
                                }
                            }
                            catch (Exception e)
                            {
                                // Each subkey has its own try, so a key that throws is logged
                                // under this pass's label and the loop continues with the next
                                // subkey instead of ending the pass.
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKLM Shell Commands", e.Message);
                            }
                        }
                    }

                    // SystemFileAssociations,
                    //"REGISTRY\MACHINE\SOFTWARE\Classes\SystemFileAssociations
                    VRegKey keyHKLMClassesSFA = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\SystemFileAssociations");
                    // SystemFileAssociations is classified with the same three tests as the
                    // Classes pass; only the key root and the logged label differ.
                    if (keyHKLMClassesSFA != null)
                    {
                        foreach (var itemHKLMClassSK in keyHKLMClassesSFA.SubKeys)
                        {
                            try
                            {
                                if (IsFtaInSecretRestrictedList(itemHKLMClassSK.KeyName))
                                    AnalyzedFTA_Type_NotSupportedList.Add(itemHKLMClassSK.KeyName);
                                else if (Statics.StaticClass.IsStandardFTA(itemHKLMClassSK.KeyName))
                                {
                                    AnalyzeProcessFoundFtaKey(_VRegistry, itemHKLMClassSK, FTAAnalyzedShellCommandIssueList, FTA_AnalyzedEntrypointList);
                                }
                                else if (Statics.StaticClass.IsSpecialFTA(itemHKLMClassSK.KeyName))
                                {
                                    AnalyzeProcessFoundFtaKey(_VRegistry, itemHKLMClassSK, FTAAnalyzedShellCommandIssueList, FTA_AnalyzedEntrypointList);
                                }
                            }
                            catch (Exception e)
                            {
                                // The distinct label lets failures in this pass be told apart from
                                // the plain Classes pass in the event log.
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKLM System Shell Commands", e.Message);
                            }
                        }
                    }

                    // Now do Class Entries
                    //"REGISTRY\USER\[{AppVCurrentUserSID}]_Classes
                    VRegKey keyHKCUClasses = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes");
                    // The per-user classes key is found through the literal bracketed placeholder
                    // segment in the path, so it is located only if the virtual registry stores it
                    // under exactly that name.
                    if (keyHKCUClasses != null)
                    {
                        foreach (var itemHKCUClassSK in keyHKCUClasses.SubKeys)
                        {
                            try
                            {
                                // Same three-way classification as the machine passes; a type
                                // registered both per machine and per user reaches
                                // AnalyzeProcessFoundFtaKey once for each hive.
                                if (IsFtaInSecretRestrictedList(itemHKCUClassSK.KeyName))
                                    AnalyzedFTA_Type_NotSupportedList.Add(itemHKCUClassSK.KeyName);
                                else if (Statics.StaticClass.IsStandardFTA(itemHKCUClassSK.KeyName))
                                {
                                    AnalyzeProcessFoundFtaKey(_VRegistry, itemHKCUClassSK, FTAAnalyzedShellCommandIssueList, FTA_AnalyzedEntrypointList);
                                }
                                else if (Statics.StaticClass.IsSpecialFTA(itemHKCUClassSK.KeyName))
                                {
                                    AnalyzeProcessFoundFtaKey(_VRegistry, itemHKCUClassSK, FTAAnalyzedShellCommandIssueList, FTA_AnalyzedEntrypointList);
                                }
                            }
                            catch (Exception e)
                            {
                                // Failures here are tagged as HKCU so they can be told apart from
                                // the two machine passes.
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKCU Shell Commands", e.Message);
                            }
                        }
                    }

                    //Register Stanadrd Apps
                    //REGISTRY\MACHINE\SOFTWARE\RegisteredApplications
                    VRegKey keyHKLMRegisteredApps = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\RegisteredApplications");
                    // This pass works on values, not subkeys: the string data of each value is
                    // used as a path, relative to the machine root, to a key that is expected to
                    // hold a FileAssociations subkey.
                    if (keyHKLMRegisteredApps != null)
                    {
                        // Each value is handled inside its own try, so an exception for one
                        // registered application, including one thrown in the matching stage,
                        // discards only the remaining work for that value.
                        foreach (var itemHKLMRegAppSK in keyHKLMRegisteredApps.SubItems)
                        {
                            try
                            {
                                // regAppName stays empty unless the value holds string data; the
                                // length test below is what skips both non-string values and the
                                // value named "@".
                                string regAppName = "";
                                if (!itemHKLMRegAppSK.Name.Equals("@"))
                                {
                                    // Only the low byte of DataType is compared, so any bits above
                                    // it are ignored: two DataType values that differ only above
                                    // the low byte are treated the same.
                                    if (((itemHKLMRegAppSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_SZ) || ((itemHKLMRegAppSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ) || ((itemHKLMRegAppSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_MULTI_SZ))
                                    {
                                        // Reg_DataArrayToString turns the raw data bytes into the
                                        // path string; REG_MULTI_SZ data goes through the same
                                        // conversion, so how its several strings come out is up to
                                        // that helper.
                                        regAppName = Statics.StaticClass.Reg_DataArrayToString(itemHKLMRegAppSK.Data);
                                    }
                                }
                                // Example: value data SOFTWARE\Vendor\App\Capabilities makes the
                                // lookup below REGISTRY\MACHINE\SOFTWARE\Vendor\App\Capabilities.
                                // If that key is missing, the value is skipped silently.
                                if (regAppName.Length > 0)
                                {
                                    //"REGISTRY\MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\vlc.exe\FileAssociations
                                    VRegKey keyHKLMRegisteredAppPath = _VRegistry.FindKey(@"REGISTRY\MACHINE\" + regAppName);
                                    if (keyHKLMRegisteredAppPath != null)
                                    {
                                        // Without a FileAssociations subkey the value contributes
                                        // nothing, and the matching stage below is not run for it
                                        // either.
                                        VRegKey keyHKLMRegisteredAppPathSK = keyHKLMRegisteredAppPath.FindSubkey("FileAssociations");
                                        if (keyHKLMRegisteredAppPathSK != null)
                                        {
                                            // Each value under FileAssociations pairs a name, kept
                                            // as the type, with string data naming a class key.
                                            // For example, a value named .abc with data Vendor.Doc
                                            // leads to
                                            // REGISTRY\MACHINE\SOFTWARE\Classes\Vendor.Doc.
                                            foreach (var itemHKLMRegisteredAppPathSK in keyHKLMRegisteredAppPathSK.SubItems)
                                            {
                                                string regAppPathType = itemHKLMRegisteredAppPathSK.Name;
                                                string regAppPathName = "";
                                                // Same low-byte type test as above; non-string data
                                                // leaves regAppPathName empty, and that association
                                                // is skipped.
                                                if (((itemHKLMRegisteredAppPathSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_SZ) || ((itemHKLMRegisteredAppPathSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ) || ((itemHKLMRegisteredAppPathSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_MULTI_SZ))
                                                {
                                                    regAppPathName = Statics.StaticClass.Reg_DataArrayToString(itemHKLMRegisteredAppPathSK.Data);
                                                }
                                                if (regAppPathName.Length > 0)
                                                {
                                                    // In this pass the class key is resolved only under
                                                    // the machine Classes root, so a class that exists
                                                    // only per user is not found from a machine
                                                    // registration.
                                                    VRegKey keyRegisteredAppPathType = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\" + regAppPathName);
                                                    if (keyRegisteredAppPathType != null)
                                                    {
                                                        // GetFTaShellEntriesFromPid yields the
                                                        // RegistryEntryPoint items for this class key and
                                                        // the type taken from the value name.
                                                        foreach (var rep in GetFTaShellEntriesFromPid(keyRegisteredAppPathType, regAppPathType))
                                                        {
                                                            // Items without a shellEntryPoint are dropped here,
                                                            // so only entries that carry a shell verb reach the
                                                            // entry-point list from this pass.
                                                            if (rep.shellEntryPoint != null)
                                                            {
                                                                // A restricted type found this way is noted by its
                                                                // DotExt, in the same way the class passes note a
                                                                // restricted key name.
                                                                if (IsFtaInSecretRestrictedList(rep.shellEntryPoint.DotExt))
                                                                    AnalyzedFTA_Type_NotSupportedList.Add(rep.shellEntryPoint.DotExt);
                                                                else
                                                                {
                                                                    // DefaultIcon is read from the class key itself, so
                                                                    // every entry point yielded for one class gets the
                                                                    // same icon string, or null when the class has no
                                                                    // DefaultIcon subkey.
                                                                    string defIcon = null;
                                                                    VRegKey defkey = keyRegisteredAppPathType.FindSubkey("DefaultIcon");
                                                                    if (defkey != null)
                                                                        defIcon = defkey.DefaultValueString;
                                                                    rep.DefaultIcon = defIcon;
                                                                    // IsRepUnique decides whether the list already holds
                                                                    // an equivalent entry, so a class reached again
                                                                    // through another registered application need not be
                                                                    // added twice.
                                                                    if (IsRepUnique(rep, FTA_AnalyzedEntrypointList))
                                                                        FTA_AnalyzedEntrypointList.Add(rep);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // The matching stage walks the whole shared
                                            // entry-point list, including entries from the class
                                            // passes and from earlier registered applications. It
                                            // runs again for every registered application that has
                                            // a FileAssociations key, so the flags on an entry can
                                            // be set several times, and the last assignment wins.
                                            foreach (var itemAnalyzedEntrypoint in FTA_AnalyzedEntrypointList)
                                            {
                                                // Only entries with a shell entry point are matched;
                                                // other entries keep whatever flags they already
                                                // had.
                                                if (itemAnalyzedEntrypoint.shellEntryPoint != null)
                                                {
                                                    // addToPotentialList belongs to the entry point, not
                                                    // to a single app. It starts true and is cleared by
                                                    // the first manifest app or PSF json application
                                                    // that matches; after that, no further candidates
                                                    // are created for this entry point.
                                                    bool addToPotentialList = true;
                                                    // New candidates are gathered here and merged into
                                                    // AnalyzedPotentialEntryPointsList only after the
                                                    // loops, because the loops below are enumerating
                                                    // that same list.
                                                    List<AnalyzedPotentialEntryPoints> localAnalyzedPotentialEntryPoints = new List<AnalyzedPotentialEntryPoints>();
                                                    // Each existing candidate carries the manifest
                                                    // applications and PSF json applications it was
                                                    // linked to, and the entry point is tried against
                                                    // every manifest app of every candidate.
                                                    foreach (AnalyzedPotentialEntryPoints itemAPEPList in AnalyzedPotentialEntryPointsList)
                                                    {
                                                        foreach (Application itemManifestApp in itemAPEPList.RelevantManifestApplicationList)
                                                        {
                                                            // A null FtaComManApp lets every manifest app take
                                                            // part; when it is set, only that exact app instance
                                                            // is compared, by reference.
                                                            if (FtaComManApp == null || itemManifestApp == FtaComManApp)
                                                            {
                                                                bool addToFTAAnalyzedEntrypoint = false;
                                                                bool addToRelevantFtaEntryPointList = false;
                                                                // Two forms of the command are compared, each after
                                                                // ReplaceIfVarFormPath: the original file path
                                                                // through AreTheseCommandsEqualEnough, and the
                                                                // current file path through
                                                                // AreTheseCommandsEqualThroughLaunchers. Either
                                                                // match is enough.
                                                                string cmd = Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedEntrypoint.shellEntryPoint.GetOriginalFilepath);
                                                                string cmd2 = Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath);
                                                                if (AreTheseCommandsEqualEnough(cmd, itemManifestApp.Executable) || AreTheseCommandsEqualThroughLaunchers(cmd2, itemManifestApp.Executable))
                                                                {
                                                                    // Once matched, this entry point no longer needs a
                                                                    // new candidate, whether or not its verb is already
                                                                    // declared in the manifest.
                                                                    addToPotentialList = false;
                                                                    // If the verb is already registered for this type,
                                                                    // the entry is marked as present in the manifest.
                                                                    // The default flag is then updated only when the
                                                                    // type is registered with a default; otherwise it
                                                                    // keeps its earlier value.
                                                                    if (itemManifestApp.HasFileTypeAndVerbRegistered(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb))
                                                                    {
                                                                        // IsInManifest is set before the default check, so
                                                                        // it holds even when the type has no default in the
                                                                        // manifest.
                                                                        itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = true;
                                                                        if (itemManifestApp.HasFileTypeRegisteredInManifestWithDefault(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                        {
                                                                            bool? isDefault = itemManifestApp.IsUapVerbRegisteredAndDefaultInManifest(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb);
                                                                            // A null answer from
                                                                            // IsUapVerbRegisteredAndDefaultInManifest is treated
                                                                            // as not default.
                                                                            if (isDefault != null)
                                                                                itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = isDefault.Value;
                                                                            else
                                                                                itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = false;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Verb not registered: a standard type becomes an
                                                                        // AddToExistingManifestApp issue and a special type
                                                                        // becomes an unsupportable issue. Any other type
                                                                        // only has IsInManifest cleared, and no issue is
                                                                        // raised.
                                                                        itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = false;
                                                                        if (global::RepackageMsix.Statics.StaticClass.IsStandardFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                        {
                                                                            AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem1 = new AnalyzedFtaShellCommandIssue()
                                                                            {
                                                                                AfsciType = AFSCI_Type.AddToExistingManifestApp,
                                                                                Rfse = itemAnalyzedEntrypoint,
                                                                                Apep = itemAPEPList,
                                                                                RelevantManapp = itemManifestApp
                                                                            };
                                                                            // The duplicate-name check runs first, and
                                                                            // DetectUnfixableFtaVerbId runs only when it found
                                                                            // nothing, so at most one reason is kept. Any
                                                                            // non-null reason downgrades the issue to
                                                                            // UnsupportableCurrently.
                                                                            string whyUnsupported = DetectDuplicateFtaNameForPotentialAFSCI(FTAAnalyzedShellCommandIssueItem1);
                                                                            if (whyUnsupported == null)
                                                                                whyUnsupported = DetectUnfixableFtaVerbId(FTAAnalyzedShellCommandIssueItem1);
                                                                            if (whyUnsupported != null)
                                                                            {
                                                                                // Only the kind and the reason change; the entry
                                                                                // point, candidate and app set above stay on the
                                                                                // issue.
                                                                                FTAAnalyzedShellCommandIssueItem1.AfsciType = AFSCI_Type.UnsupportableCurrently;
                                                                                FTAAnalyzedShellCommandIssueItem1.WhyUnsupportable = whyUnsupported;
                                                                            }
                                                                            // The issue is added in both outcomes, fixable or
                                                                            // not, so the caller sees every unregistered
                                                                            // standard verb that matched an app.
                                                                            FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem1);
                                                                        }
                                                                        else if (global::RepackageMsix.Statics.StaticClass.IsSpecialFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                        {
                                                                            // Special types get no fix offer on this path; they
                                                                            // are recorded with a fixed reason text.
                                                                            AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem4 = new AnalyzedFtaShellCommandIssue()
                                                                            {
                                                                                AfsciType = AFSCI_Type.UnsupportableCurrently,
                                                                                WhyUnsupportable = "Special FTA not supported yet for Shell",
                                                                                Rfse = itemAnalyzedEntrypoint,
                                                                                Apep = itemAPEPList,
                                                                                RelevantManapp = itemManifestApp
                                                                            };
                                                                            FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem4);
                                                                        }
                                                                    }
                                                                    // Every entry point matched through the manifest is
                                                                    // linked to the candidate, registered or not, so the
                                                                    // candidate lists all shell verbs that resolve to
                                                                    // its app.
                                                                    addToRelevantFtaEntryPointList = true;
                                                                }
                                                                else
                                                                {
                                                                    // When the command does not match the manifest
                                                                    // executable, the candidate's PSF json applications
                                                                    // are tried instead. Their executable must equal the
                                                                    // entry point's file path exactly, ignoring case,
                                                                    // with no launcher resolution.
                                                                    foreach (PsfJson.JConfig_Application janapp in itemAPEPList.RelevantJsonApplicationList)
                                                                    {
                                                                        if (Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath).Equals(janapp.executable, StringComparison.OrdinalIgnoreCase))
                                                                        {
                                                                            // A json match stops new candidate creation just as
                                                                            // a manifest match does.
                                                                            addToPotentialList = false;
                                                                            if (itemManifestApp.HasFileTypeAndVerbRegistered(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb))
                                                                            {
                                                                                itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = true;
                                                                                // On this path the default flag is taken directly
                                                                                // from IsUapVerbRegisteredAndDefaultInManifest,
                                                                                // without the
                                                                                // HasFileTypeRegisteredInManifestWithDefault check
                                                                                // used on the direct manifest path.
                                                                                bool? isDefault = itemManifestApp.IsUapVerbRegisteredAndDefaultInManifest(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb);
                                                                                if (isDefault != null)
                                                                                    itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = isDefault.Value;
                                                                                else
                                                                                    itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = false;
                                                                            }
                                                                            else
                                                                            {
                                                                                itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = false;
                                                                                // Issue creation mirrors the direct manifest match
                                                                                // above, with the duplicate-name check and the
                                                                                // verb-id check run in the same order.
                                                                                if (global::RepackageMsix.Statics.StaticClass.IsStandardFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                                {
                                                                                    AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem1 = new AnalyzedFtaShellCommandIssue()
                                                                                    {
                                                                                        AfsciType = AFSCI_Type.AddToExistingManifestApp,
                                                                                        Rfse = itemAnalyzedEntrypoint,
                                                                                        Apep = itemAPEPList,
                                                                                        RelevantManapp = itemManifestApp
                                                                                    };
                                                                                    string whyUnsupported = DetectDuplicateFtaNameForPotentialAFSCI(FTAAnalyzedShellCommandIssueItem1);
                                                                                    if (whyUnsupported == null)
                                                                                        whyUnsupported = DetectUnfixableFtaVerbId(FTAAnalyzedShellCommandIssueItem1);
                                                                                    if (whyUnsupported != null)
                                                                                    {
                                                                                        FTAAnalyzedShellCommandIssueItem1.AfsciType = AFSCI_Type.UnsupportableCurrently;
                                                                                        FTAAnalyzedShellCommandIssueItem1.WhyUnsupportable = whyUnsupported;
                                                                                    }
                                                                                    FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem1);
                                                                                }
                                                                                else if (global::RepackageMsix.Statics.StaticClass.IsSpecialFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                                {
                                                                                    AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem4 = new AnalyzedFtaShellCommandIssue()
                                                                                    {
                                                                                        AfsciType = AFSCI_Type.UnsupportableCurrently,
                                                                                        WhyUnsupportable = "Special FTA not supported yet for Shell",
                                                                                        Rfse = itemAnalyzedEntrypoint,
                                                                                        Apep = itemAPEPList,
                                                                                        RelevantManapp = itemManifestApp
                                                                                    };
                                                                                    FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem4);
                                                                                }
                                                                            }
                                                                            // The first matching json application ends the json
                                                                            // loop. The entry point is linked to the candidate
                                                                            // only when its verb is missing from the manifest; a
                                                                            // registered verb is left unlinked.
                                                                            addToFTAAnalyzedEntrypoint = true;
                                                                            if (itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest == true)
                                                                            {
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                addToRelevantFtaEntryPointList = true;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // These flags are reset for each manifest app, so
                                                                // when several apps of one candidate match, the
                                                                // candidate's list receives the entry point once per
                                                                // matching app.
                                                                if (addToRelevantFtaEntryPointList)
                                                                    itemAPEPList.RelevantFtaEntryPointList.Add(itemAnalyzedEntrypoint);
                                                                // The entry point is added to the shared list only
                                                                // when Contains does not already find it there.
                                                                if (addToFTAAnalyzedEntrypoint && !FTA_AnalyzedEntrypointList.Contains(itemAnalyzedEntrypoint))
                                                                    FTA_AnalyzedEntrypointList.Add(itemAnalyzedEntrypoint);
                                                                // This block runs for each manifest app visited
                                                                // before the first match, and each such visit builds
                                                                // a candidate; the merge below folds candidates with
                                                                // equal file paths together. When no existing
                                                                // candidate has any manifest app, the block never
                                                                // runs, and an unmatched entry point produces no
                                                                // candidate at all.
                                                                if (addToPotentialList)
                                                                {
                                                                    // The candidate's file path is the entry point's
                                                                    // file path converted to a package-relative VFS
                                                                    // path. ReplaceNotNew is false, and the candidate
                                                                    // starts with this one entry point linked.
                                                                    AnalyzedPotentialEntryPoints itemAnalyzedPotentialEntryType_ShellOnly = new AnalyzedPotentialEntryPoints(Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath));
                                                                    itemAnalyzedPotentialEntryType_ShellOnly.ReplaceNotNew = false;
                                                                    // cmprepo is the bare file name of the command. It
                                                                    // is used to find a manifest app by
                                                                    // ExecutableNoFolder, ignoring case, and a json
                                                                    // application by ConvertNameToJsonID.
                                                                    string cmprepo = Statics.StaticClass.GetFileName(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath);
                                                                    itemAnalyzedPotentialEntryType_ShellOnly.RelevantFtaEntryPointList.Add(itemAnalyzedEntrypoint);
                                                                    // A manifest without an Applications element leaves
                                                                    // the candidate with no manifest apps.
                                                                    if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
                                                                    {
                                                                        foreach (Application manApp in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                                                        {
                                                                            if (manApp.ExecutableNoFolder.Equals(cmprepo, StringComparison.OrdinalIgnoreCase))
                                                                            {
                                                                                // Only the first manifest app with that file name is
                                                                                // linked, even if several share it.
                                                                                itemAnalyzedPotentialEntryType_ShellOnly.RelevantManifestApplicationList.Add(manApp);
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                    // Without a PSF json config, the candidate gets no
                                                                    // json application and no process.
                                                                    if (_Current_PsfJson != null)
                                                                    {
                                                                        if (_Current_PsfJson != null)
                                                                        {
                                                                            // The json id is compared with plain string
                                                                            // equality, so case matters here, unlike in the
                                                                            // executable comparisons.
                                                                            foreach (PsfJson.JConfig_Application appjsonItem in _Current_PsfJson.jconfig.applications)
                                                                            {
                                                                                if (PsfJson.PsfJson.ConvertNameToJsonID(cmprepo).Equals(appjsonItem.id))
                                                                                {
                                                                                    itemAnalyzedPotentialEntryType_ShellOnly.RelevantJsonApplicationList.Add(appjsonItem);
                                                                                    //Try to find matching process
                                                                                    string execname = Statics.StaticClass.GetFileNameNoExe(appjsonItem.executableNoFolder);
                                                                                    // Each process entry's executable is compiled as an
                                                                                    // ECMAScript regular expression and tested against
                                                                                    // the json app's executable name without its
                                                                                    // extension. For example, the pattern ^Tool matches
                                                                                    // the name ToolHost. An invalid pattern throws, and
                                                                                    // the per-value catch below then drops the rest of
                                                                                    // this registered application's work.
                                                                                    foreach (PsfJson.JConfig_Process procItem in _Current_PsfJson.jconfig.processes)
                                                                                    {
                                                                                        System.Text.RegularExpressions.Regex re1 = new System.Text.RegularExpressions.Regex(procItem.executable, System.Text.RegularExpressions.RegexOptions.ECMAScript);
                                                                                        System.Text.RegularExpressions.MatchCollection matches = re1.Matches(execname);
                                                                                        if (matches != null && matches.Count > 0)
                                                                                        {
                                                                                            // Only the first process whose pattern matches is
                                                                                            // stored; if none matches, RelevantJsonProcess is
                                                                                            // left unset.
                                                                                            itemAnalyzedPotentialEntryType_ShellOnly.RelevantJsonProcess = procItem;
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                    // Only the first json application with a matching id
                                                                                    // is linked, whether or not a process was found for
                                                                                    // it.
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    localAnalyzedPotentialEntryPoints.Add(itemAnalyzedPotentialEntryType_ShellOnly);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Merge step: a local candidate whose Filepath
                                                    // equals an existing one, ignoring case, hands its
                                                    // linked entry points to that existing candidate and
                                                    // is dropped. Example: two local candidates with the
                                                    // same Filepath and no existing match give one
                                                    // appended candidate, with the second candidate's
                                                    // entry points added to it.
                                                    foreach (AnalyzedPotentialEntryPoints itemAnalyzedPotentialEntryType_ShellOnly in localAnalyzedPotentialEntryPoints)
                                                    {
                                                        bool missing_candidate = true;
                                                        Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedPotentialEntryType_ShellOnly.Filepath);
                                                        foreach (AnalyzedPotentialEntryPoints itemAnalyzedPotentialEntryTypeGlobal in AnalyzedPotentialEntryPointsList)
                                                        {
                                                            if (itemAnalyzedPotentialEntryTypeGlobal.Filepath.Equals(itemAnalyzedPotentialEntryType_ShellOnly.Filepath, StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                missing_candidate = false;
                                                                foreach (RegistryEntryPoint itemShellList in itemAnalyzedPotentialEntryType_ShellOnly.RelevantFtaEntryPointList)
                                                                {
                                                                    itemAnalyzedPotentialEntryTypeGlobal.RelevantFtaEntryPointList.Add(itemShellList);
                                                                }
                                                                break;
                                                            }
                                                        }
                                                        // A candidate is appended only when no existing
                                                        // candidate has the same Filepath ignoring case; its
                                                        // own linked entry points come with it.
                                                        if (missing_candidate)
                                                            AnalyzedPotentialEntryPointsList.Add(itemAnalyzedPotentialEntryType_ShellOnly);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure for one registered application is logged under this
                                // label, and the loop continues with the next value.
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Shell Commands, RA", e.Message);
                            }

                        }
                    }

                    //Register User
                    VRegKey keyHKCURegisteredApps = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\RegisteredApplications");
                    if (keyHKCURegisteredApps != null)
                    {
                        foreach (var itemHKCURegAppSK in keyHKCURegisteredApps.SubItems)
                        {
                            try
                            {
                                string regAppName = "";
                                if (!itemHKCURegAppSK.Name.Equals("@"))
                                {
                                    if (((itemHKCURegAppSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_SZ) || ((itemHKCURegAppSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ) || ((itemHKCURegAppSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_MULTI_SZ))
                                    {
                                        regAppName = Statics.StaticClass.Reg_DataArrayToString(itemHKCURegAppSK.Data);
                                    }
                                }
                                if (regAppName.Length > 0)
                                {
                                    // Example: data SOFTWARE\Vendor\App\Capabilities is resolved
                                    // under the user root; the pass continues only if that key has
                                    // a FileAssociations subkey.
                                    VRegKey keyHKCURegisteredAppPath = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\" + regAppName);
                                    if (keyHKCURegisteredAppPath != null)
                                    {
                                        VRegKey keyHKCURegisteredAppPathSK = keyHKCURegisteredAppPath.FindSubkey("FileAssociations");
                                        if (keyHKCURegisteredAppPathSK != null)
                                        {
                                            foreach (var itemHKCURegisteredAppPathSK in keyHKCURegisteredAppPathSK.SubItems)
                                            {
                                                // As in the machine pass, the value name is the type
                                                // and the string data names a class key.
                                                string regAppPathType = itemHKCURegisteredAppPathSK.Name;
                                                string regAppPathName = "";
                                                if (((itemHKCURegisteredAppPathSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_SZ) || ((itemHKCURegisteredAppPathSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ) || ((itemHKCURegisteredAppPathSK.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_MULTI_SZ))
                                                {
                                                    regAppPathName = Statics.StaticClass.Reg_DataArrayToString(itemHKCURegisteredAppPathSK.Data);
                                                }
                                                if (regAppPathName.Length > 0)
                                                {
                                                    // Class keys are looked up only under the user's
                                                    // SOFTWARE\Classes here, so a class defined only per
                                                    // machine is not found from a per-user registration.
                                                    VRegKey keyRegisteredAppPathType = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\" + regAppPathName);
                                                    if (keyRegisteredAppPathType != null)
                                                    {
                                                        foreach (var rep in GetFTaShellEntriesFromPid(keyRegisteredAppPathType, regAppPathType))
                                                        {
                                                            // As in the machine-wide pass, a restricted type is
                                                            // recorded as not supported, and other per-user verbs
                                                            // with a shell entry point can be added.
                                                            if (rep.shellEntryPoint != null && IsFtaInSecretRestrictedList(rep.shellEntryPoint.DotExt))
                                                                AnalyzedFTA_Type_NotSupportedList.Add(rep.shellEntryPoint.DotExt);
                                                            else if (rep.shellEntryPoint != null)
                                                            {
                                                                // The icon comes from the per-user class key, and is
                                                                // null when that key has no DefaultIcon subkey.
                                                                string defIcon = null;
                                                                VRegKey defkey = keyRegisteredAppPathType.FindSubkey("DefaultIcon");
                                                                if (defkey != null)
                                                                    defIcon = defkey.DefaultValueString;
                                                                rep.DefaultIcon = defIcon;
                                                                // IsRepUnique decides whether an equivalent entry is
                                                                // already present, so a per-user registration that
                                                                // repeats a machine one need not be added again.
                                                                if (IsRepUnique(rep, FTA_AnalyzedEntrypointList))
                                                                    FTA_AnalyzedEntrypointList.Add(rep);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // The matching stage repeats the machine one over the
                                            // whole shared list, which now also holds per-user
                                            // entries. It runs once for each per-user registered
                                            // application that has FileAssociations.
                                            foreach (var itemAnalyzedEntrypoint in FTA_AnalyzedEntrypointList)
                                            {
                                                if (itemAnalyzedEntrypoint.shellEntryPoint != null)
                                                {
                                                    bool addToPotentialList = true;
                                                    List<AnalyzedPotentialEntryPoints> localAnalyzedPotentialEntryPoints = new List<AnalyzedPotentialEntryPoints>();
                                                    foreach (var itemAPEPList in AnalyzedPotentialEntryPointsList)
                                                    {
                                                        foreach (Application itemManifestApp in itemAPEPList.RelevantManifestApplicationList)
                                                        {
                                                            // Unlike the machine pass, no FtaComManApp filter is
                                                            // applied here, so every manifest app of every
                                                            // candidate is compared. The two link flags are
                                                            // reset for each app.
                                                            bool addToFTAAnalyzedEntrypoint = false;
                                                            bool addToRelevantFtaEntryPointList = false;
                                                            string cmd = Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedEntrypoint.shellEntryPoint.GetOriginalFilepath);
                                                            string cmd2 = Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath);
                                                            // Either the original path through
                                                            // AreTheseCommandsEqualEnough or the current path
                                                            // through AreTheseCommandsEqualThroughLaunchers is
                                                            // enough for a match.
                                                            if (AreTheseCommandsEqualEnough(cmd, itemManifestApp.Executable) || AreTheseCommandsEqualThroughLaunchers(cmd2, itemManifestApp.Executable))
                                                            {
                                                                // A match at any app stops further candidate
                                                                // creation for this entry point.
                                                                addToPotentialList = false;
                                                                if (itemManifestApp.HasFileTypeAndVerbRegistered(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb))
                                                                {
                                                                    itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = true;
                                                                    // The default flag is refreshed only when the type
                                                                    // has a default in the manifest, and a null answer
                                                                    // counts as not default.
                                                                    if (itemManifestApp.HasFileTypeRegisteredInManifestWithDefault(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                    {
                                                                        bool? isDefault = itemManifestApp.IsUapVerbRegisteredAndDefaultInManifest(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb);
                                                                        if (isDefault != null)
                                                                            itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = isDefault.Value;
                                                                        else
                                                                            itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = false;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Unregistered verbs produce the same issue kinds as
                                                                    // in the machine pass: standard types get an
                                                                    // AddToExistingManifestApp issue that may be
                                                                    // downgraded, and special types get an unsupportable
                                                                    // one.
                                                                    itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = false;
                                                                    if (global::RepackageMsix.Statics.StaticClass.IsStandardFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                    {
                                                                        AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem1 = new AnalyzedFtaShellCommandIssue()
                                                                        {
                                                                            AfsciType = AFSCI_Type.AddToExistingManifestApp,
                                                                            Rfse = itemAnalyzedEntrypoint,
                                                                            Apep = itemAPEPList,
                                                                            RelevantManapp = itemManifestApp
                                                                        };
                                                                        // A duplicate-name reason takes priority; the
                                                                        // verb-id check runs only when no such reason was
                                                                        // found.
                                                                        string whyUnsupported = DetectDuplicateFtaNameForPotentialAFSCI(FTAAnalyzedShellCommandIssueItem1);
                                                                        if (whyUnsupported == null)
                                                                            whyUnsupported = DetectUnfixableFtaVerbId(FTAAnalyzedShellCommandIssueItem1);
                                                                        if (whyUnsupported != null)
                                                                        {
                                                                            FTAAnalyzedShellCommandIssueItem1.AfsciType = AFSCI_Type.UnsupportableCurrently;
                                                                            FTAAnalyzedShellCommandIssueItem1.WhyUnsupportable = whyUnsupported;
                                                                        }
                                                                        FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem1);
                                                                    }
                                                                    else if (global::RepackageMsix.Statics.StaticClass.IsSpecialFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                    {
                                                                        AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem4 = new AnalyzedFtaShellCommandIssue()
                                                                        {
                                                                            AfsciType = AFSCI_Type.UnsupportableCurrently,
                                                                            WhyUnsupportable = "Special FTA not supported yet for Shell",
                                                                            Rfse = itemAnalyzedEntrypoint,
                                                                            Apep = itemAPEPList,
                                                                            RelevantManapp = itemManifestApp
                                                                        };
                                                                        FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem4);
                                                                    }
                                                                }
                                                                // A manifest match links the entry point to its
                                                                // candidate regardless of registration.
                                                                addToRelevantFtaEntryPointList = true;
                                                            }
                                                            else
                                                            {
                                                                // Fallback to the candidate's json applications,
                                                                // matched by exact case-insensitive equality with
                                                                // the entry point's file path.
                                                                foreach (PsfJson.JConfig_Application janapp in itemAPEPList.RelevantJsonApplicationList)
                                                                {
                                                                    if (Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath).Equals(janapp.executable, StringComparison.OrdinalIgnoreCase))
                                                                    {
                                                                        addToPotentialList = false;
                                                                        if (itemManifestApp.HasFileTypeAndVerbRegistered(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb))
                                                                        {
                                                                            itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = true;
                                                                            // As in the machine json path, the default flag is
                                                                            // read here without the
                                                                            // HasFileTypeRegisteredInManifestWithDefault check.
                                                                            bool? isDefault = itemManifestApp.IsUapVerbRegisteredAndDefaultInManifest(itemAnalyzedEntrypoint.shellEntryPoint.DotExt, itemAnalyzedEntrypoint.shellEntryPoint.ShellVerb);
                                                                            if (isDefault != null)
                                                                                itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = isDefault.Value;
                                                                            else
                                                                                itemAnalyzedEntrypoint.shellEntryPoint.IsInManifestAsDefault = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest = false;
                                                                            if (global::RepackageMsix.Statics.StaticClass.IsStandardFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                            {
                                                                                AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem1 = new AnalyzedFtaShellCommandIssue()
                                                                                {
                                                                                    AfsciType = AFSCI_Type.AddToExistingManifestApp,
                                                                                    Rfse = itemAnalyzedEntrypoint,
                                                                                    Apep = itemAPEPList,
                                                                                    RelevantManapp = itemManifestApp
                                                                                };
                                                                                string whyUnsupported = DetectDuplicateFtaNameForPotentialAFSCI(FTAAnalyzedShellCommandIssueItem1);
                                                                                if (whyUnsupported == null)
                                                                                    whyUnsupported = DetectUnfixableFtaVerbId(FTAAnalyzedShellCommandIssueItem1);
                                                                                if (whyUnsupported != null)
                                                                                {
                                                                                    FTAAnalyzedShellCommandIssueItem1.AfsciType = AFSCI_Type.UnsupportableCurrently;
                                                                                    FTAAnalyzedShellCommandIssueItem1.WhyUnsupportable = whyUnsupported;
                                                                                }
                                                                                FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem1);
                                                                            }
                                                                            else if (global::RepackageMsix.Statics.StaticClass.IsSpecialFTA(itemAnalyzedEntrypoint.shellEntryPoint.DotExt))
                                                                            {
                                                                                AnalyzedFtaShellCommandIssue FTAAnalyzedShellCommandIssueItem4 = new AnalyzedFtaShellCommandIssue()
                                                                                {
                                                                                    AfsciType = AFSCI_Type.UnsupportableCurrently,
                                                                                    WhyUnsupportable = "Special FTA not supported yet for Shell",
                                                                                    Rfse = itemAnalyzedEntrypoint,
                                                                                    Apep = itemAPEPList,
                                                                                    RelevantManapp = itemManifestApp
                                                                                };
                                                                                FTAAnalyzedShellCommandIssueList.Add(FTAAnalyzedShellCommandIssueItem4);
                                                                            }
                                                                        }
                                                                        // The first json match ends the loop; only an entry
                                                                        // whose verb is missing from the manifest is linked
                                                                        // to the candidate.
                                                                        addToFTAAnalyzedEntrypoint = true;
                                                                        if (itemAnalyzedEntrypoint.shellEntryPoint.IsInManifest == true)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            addToRelevantFtaEntryPointList = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // Applied per manifest app, so a candidate with
                                                            // several matching apps receives the entry point
                                                            // once per app.
                                                            if (addToRelevantFtaEntryPointList)
                                                                itemAPEPList.RelevantFtaEntryPointList.Add(itemAnalyzedEntrypoint);
                                                            if (addToFTAAnalyzedEntrypoint && !FTA_AnalyzedEntrypointList.Contains(itemAnalyzedEntrypoint))
                                                                FTA_AnalyzedEntrypointList.Add(itemAnalyzedEntrypoint);
                                                            // Built for each app visited before the first match,
                                                            // and not at all when no candidate has a manifest
                                                            // app.
                                                            if (addToPotentialList)
                                                            {
                                                                // The new candidate is built as in the machine pass:
                                                                // package-relative VFS file path, ReplaceNotNew
                                                                // false, and this entry point linked.
                                                                AnalyzedPotentialEntryPoints itemAnalyzedPotentialEntryType_ShellOnly = new AnalyzedPotentialEntryPoints(Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath));
                                                                itemAnalyzedPotentialEntryType_ShellOnly.ReplaceNotNew = false;
                                                                // Manifest apps are found by ExecutableNoFolder
                                                                // ignoring case, and json apps by the exact id from
                                                                // ConvertNameToJsonID; only the first match of each
                                                                // is linked.
                                                                string cmprepo = Statics.StaticClass.GetFileName(itemAnalyzedEntrypoint.shellEntryPoint.GetFilepath);
                                                                itemAnalyzedPotentialEntryType_ShellOnly.RelevantFtaEntryPointList.Add(itemAnalyzedEntrypoint);
                                                                if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
                                                                {
                                                                    foreach (Application manApp in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                                                    {
                                                                        if (manApp.ExecutableNoFolder.Equals(cmprepo, StringComparison.OrdinalIgnoreCase))
                                                                        {
                                                                            itemAnalyzedPotentialEntryType_ShellOnly.RelevantManifestApplicationList.Add(manApp);
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (_Current_PsfJson != null)
                                                                {
                                                                    if (_Current_PsfJson != null)
                                                                    {
                                                                        foreach (PsfJson.JConfig_Application appjsonItem in _Current_PsfJson.jconfig.applications)
                                                                        {
                                                                            if (PsfJson.PsfJson.ConvertNameToJsonID(cmprepo).Equals(appjsonItem.id))
                                                                            {
                                                                                itemAnalyzedPotentialEntryType_ShellOnly.RelevantJsonApplicationList.Add(appjsonItem);
                                                                                //Try to find matching process
                                                                                string execname = Statics.StaticClass.GetFileNameNoExe(appjsonItem.executableNoFolder);
                                                                                // Process executables are used as ECMAScript
                                                                                // patterns and applied to the name without its
                                                                                // extension; an invalid pattern throws into the
                                                                                // per-value catch.
                                                                                foreach (PsfJson.JConfig_Process procItem in _Current_PsfJson.jconfig.processes)
                                                                                {
                                                                                    System.Text.RegularExpressions.Regex re1 = new System.Text.RegularExpressions.Regex(procItem.executable, System.Text.RegularExpressions.RegexOptions.ECMAScript);
                                                                                    System.Text.RegularExpressions.MatchCollection matches = re1.Matches(execname);
                                                                                    if (matches != null && matches.Count > 0)
                                                                                    {
                                                                                        itemAnalyzedPotentialEntryType_ShellOnly.RelevantJsonProcess = procItem;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                localAnalyzedPotentialEntryPoints.Add(itemAnalyzedPotentialEntryType_ShellOnly);
                                                            }
                                                        }
                                                    }

                                                    // Same merge as in the machine pass: an equal
                                                    // Filepath, ignoring case, folds the entry points
                                                    // into the existing candidate; otherwise the
                                                    // candidate is appended.
                                                    foreach (AnalyzedPotentialEntryPoints itemAnalyzedPotentialEntryType_ShellOnly in localAnalyzedPotentialEntryPoints)
                                                    {
                                                        bool missing_candidate = true;
                                                        Statics.StaticClass.ReplaceIfVarFormPath(itemAnalyzedPotentialEntryType_ShellOnly.Filepath);
                                                        foreach (AnalyzedPotentialEntryPoints itemAnalyzedPotentialEntryTypeGlobal in AnalyzedPotentialEntryPointsList)
                                                        {
                                                            if (itemAnalyzedPotentialEntryTypeGlobal.Filepath.Equals(itemAnalyzedPotentialEntryType_ShellOnly.Filepath, StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                missing_candidate = false;
                                                                foreach (RegistryEntryPoint itemShellList in itemAnalyzedPotentialEntryType_ShellOnly.RelevantFtaEntryPointList)
                                                                {
                                                                    itemAnalyzedPotentialEntryTypeGlobal.RelevantFtaEntryPointList.Add(itemShellList);
                                                                }
                                                                break;
                                                            }
                                                        }
                                                        // Appended candidates become part of the shared
                                                        // list, so later registered applications in this
                                                        // loop are matched against them too.
                                                        if (missing_candidate)
                                                            AnalyzedPotentialEntryPointsList.Add(itemAnalyzedPotentialEntryType_ShellOnly);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Per-user failures are logged under the same label as the machine
                                // RegisteredApplications pass, so the log does not tell the two
                                // apart.
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Shell Commands, RA", e.Message);
                            }

                        }
                    }
                }
            }

            catch (Exception e)
            {
                // Anything that escapes the per-item handlers ends the whole method here after one
                // log event, and the passes after the failure point do not run.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Shell Commands", e.Message);
            }
        }


        /// <summary>
        /// Picks out entry points whose manifest entry declares the verb as default while the
        /// registry marks it as not the default verb for its type. It appends one
        /// AnalyzedFtaShellInCorrectlySetDefault per such entry to the caller's list. It only reads
        /// flags, so its result is meaningful only after the matching stages of
        /// Analyze_FTA_Shell_ShellEx_FromRegistry have set IsInManifest and IsInManifestAsDefault.
        /// </summary>
        private void Analyze_FTA_Shell_RegisteredApplications(List<AnalyzedFtaShellInCorrectlySetDefault> AnalyzedFtaShelInCorrectlySetDefaultList, List<RegistryEntryPoint> FTA_AnalyzedEntrypointList)
        {
            foreach (var rep in FTA_AnalyzedEntrypointList)
            {
                // Because && short-circuits, rep.shellEntryPoint is read only when IsShellPresent
                // is true. The explicit == false and == true comparisons keep the test strict: for
                // example, an entry that is default in the manifest and whose registry flag is
                // also true is skipped, as is an entry not in the manifest at all.
                if (rep.IsShellPresent && rep.shellEntryPoint.IsDefaultVerbWithinFtaShellInRegistry == false
                    && rep.shellEntryPoint.IsInManifest && rep.shellEntryPoint.IsInManifestAsDefault == true)
                {
                    // One record is added per qualifying entry, in the entry-point list's order,
                    // with no check against records already in the caller's list.
                    AnalyzedFtaShellInCorrectlySetDefault newAnalyzedFtaShelInCorrectlySetDefault = new AnalyzedFtaShellInCorrectlySetDefault();
                    newAnalyzedFtaShelInCorrectlySetDefault.registryEntryPoint = rep;
                    AnalyzedFtaShelInCorrectlySetDefaultList.Add(newAnalyzedFtaShelInCorrectlySetDefault);
                }
            }
        }
    }
}
