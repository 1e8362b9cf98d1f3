/*
 * Walks a virtual registry model to find what a packaged app registers for file types, then judges
 * whether those registrations can be carried into a manifest. Four collectors gather entry points
 * from the FTA key: its own Shell, OpenWithProgIds, the default ProgID and OpenWithList. A
 * separate collector gathers ShellEx handlers, and another gathers ExplorerCommandHandler COM
 * servers. Each collector adds an entry only when no equivalent one is already held, so the order
 * of the sources decides which duplicate survives. The checks read the current manifest and PSF
 * configuration held by this partial class, and return a message string when an issue cannot be
 * carried across, or null when it can.
 */
namespace RepackageMsix.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::RepackageMsix.Interfaces;
    using PsfJson;
    using System.Windows;
    using System.IO.Compression;
    using global::RepackageMsix.Statics;
    using global::RepackageMsix.IPackage;
    using global::RepackageMsix.IPackage.Uap3;
    using global::RepackageMsix.IPackage.Foundation;
    using global::RepackageMsix.IPackage.Uap;

    public partial class IAnalysis
    {
        /// <summary>
        /// Returns true when Verb is the default verb, compared ignoring case, in one of two
        /// places. The first is the FTA key's own Shell subkey. The second is the Shell subkey of
        /// the sibling ProgID that the FTA's default value names. Example: .txt has default
        /// "txtfile" and txtfile\Shell has default "edit", so Verb "Edit" gives true. Nothing is
        /// checked when rfse carries no shell entry point.
        /// </summary>
        private bool IsUapVerbMarkedAsDefaultInVRegistry(RegistryEntryPoint rfse, VRegKey fta, string Verb)
        {
            // check if default value is in shell and matches verb
            if (rfse.IsShellPresent)
            {
                // The FTA key's own Shell default is tried first, so a match here returns without
                // looking for a ProgID.
                VRegKey vkey1 = fta.FindSubkey("Shell");
                if (vkey1 != null)
                {
                    // A Shell key whose default value is null can never match, and the code falls
                    // through to the ProgID search.
                    string? defaultValue = vkey1.DefaultValueString;
                    if (defaultValue != null && defaultValue.Equals(Verb, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }

                // check if there is a ProgID value, find progid, check the shell
                if (fta.DefaultValueString != null && fta.DefaultValueString.Length > 0)
                {
                    // The FTA's default value is taken to be a ProgID name, which is resolved
                    // among the keys beside the FTA under the same parent.
                    string progIdValue = fta.DefaultValueString;
                    if (fta.ParentKey != null)
                    {
                        // Sibling names are compared ignoring case, and every sibling whose name
                        // matches is checked in turn.
                        foreach (VRegKey subfta in fta.ParentKey.SubKeys)
                        {
                            if (subfta.KeyName.Equals(progIdValue, StringComparison.OrdinalIgnoreCase))
                            {
                                VRegKey subkeyshell = subfta.FindSubkey("Shell");
                                if (subkeyshell != null)
                                {
                                    string? defaultValue = subkeyshell.DefaultValueString;
                                    // An empty default verb is rejected outright, so it never
                                    // matches an empty Verb.
                                    if (defaultValue != null && defaultValue.Length > 0 && defaultValue.Equals(Verb, StringComparison.OrdinalIgnoreCase))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Also reached when rfse has no shell entry point, because both searches sit inside
            // that check.
            return false;
        }


        /// <summary>
        /// Returns a conflict message when another application in the current manifest already
        /// registers the issue's dot extension. Returns null when no application conflicts, when
        /// the issue has no shell entry, when the manifest has no applications, or when any step
        /// throws, because the catch discards the exception.
        /// </summary>
        private string? DetectDuplicateFtaNameForPotentialAFSCI(AnalyzedFtaShellCommandIssue afsci)
        {
            try
            {
                // This is the application that the manifest helper picks as carrying the PSF FTA
                // COM setup; it is left out of the conflict scan below.
                global::RepackageMsix.IPackage.Foundation.Application targetedApp = global::RepackageMsix.IPackage.IPackage.FindManifestApplicationWithPsfFtaCom(_Current_AppXManifest.IManifestPackage);
                if (afsci.Rfse.IsShellPresent)
                {
                    // DotExt is the extension with its leading dot; HasFileTypeRegistered is asked
                    // about it for each other application.
                    string extWithDot = afsci.Rfse.shellEntryPoint.DotExt;

                    if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (global::RepackageMsix.IPackage.Foundation.Application app in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            // The issue's own application and the targeted application are
                            // skipped, so only a third application counts as a conflict.
                            if (app == afsci.RelevantManapp) continue;
                            if (app == targetedApp) continue;
                            if (app.HasFileTypeRegistered(extWithDot))
                            {
                                // The scan stops at the first conflict, and the message names that
                                // application's Id.
                                return "Would conflict with Fta for application " + app.Id;
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Uses a scratch Verb built with null only to run MakeVerbValid on the registry verb name.
        /// A null result means no valid manifest verb can be made from the name, and a message is
        /// returned. An exception leads to the same null result as a verb that can be fixed.
        /// </summary>
        public string? DetectUnfixableFtaVerbId(AnalyzedFtaShellCommandIssue afsci)
        {
            try
            {
                // The Verb object is not kept; it only supplies MakeVerbValid.
                global::RepackageMsix.IPackage.Uap3.Verb verb = new global::RepackageMsix.IPackage.Uap3.Verb(null);
                if (verb.MakeVerbValid(afsci.Rfse.shellEntryPoint.ShellVerb) == null)
                {
                    return "Unable to make a valid Shell Verb from the entry.";
                }
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Case-insensitive check of the extension against two fixed entries; a null extension
        /// gives false.
        /// </summary>
        private bool IsFtaInSecretRestrictedList(string dotFta)
        {
            if (dotFta != null)
            {
                // Lowercasing first lets ".TTF" match, but the dot is required, so "ttf" does not.
                string fta = dotFta.ToLower();
                if (fta == ".ttf" || fta == ".scr") return true;
            }
            return false;
        }
        /// <summary>
        /// Treats two command names as the same when they match ignoring case, or when one equals
        /// the other with ".exe" appended. Example: "notepad" and "NOTEPAD.EXE" give true, and so
        /// do "tool.exe" and "tool". Paths are not stripped, so "C:\x\tool.exe" against "tool.exe"
        /// gives false.
        /// </summary>
        private bool AreTheseCommandsEqualEnough(string first, string second)
        {
            if (first.Equals(second, StringComparison.OrdinalIgnoreCase) == true) return true;
            // Covers first missing the .exe suffix that second has.
            if ((first + ".exe").Equals(second, StringComparison.OrdinalIgnoreCase)) return true;
            // Covers the reverse, where second lacks the suffix.
            if (first.Equals(second + ".exe", StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// Treats second as a possible launcher command. When it names psflauncher and a PSF
        /// configuration is loaded, the configured application for that path decides the match by
        /// comparing its executable with first. Any second that names psfftacom matches whatever
        /// first is.
        /// </summary>
        private bool AreTheseCommandsEqualThroughLaunchers(string first, string second)
        {
            // ToLower makes the launcher name test case-insensitive; with no PSF configuration
            // loaded this branch is skipped.
            if (second.ToLower().Contains("psflauncher") && _Current_PsfJson != null)
            {
                JConfig_Application app = _Current_PsfJson.FindApplicationByApplicationPath(second);
                // A lookup that finds no application or another executable does not return false
                // here; the psfftacom test still runs.
                if (app != null && app.executable.Equals(first, StringComparison.OrdinalIgnoreCase)) return true;
            }
            // No comparison with first takes place for this launcher.
            if (second.ToLower().Contains("psfftacom")) return true;
            return false;
        }

        /// <summary>
        /// Builds the shell verb entry points for one FTA key from four sources in a fixed order.
        /// The order is the FTA's Shell, the ProgIDs in OpenWithProgIds, the ProgID named by the
        /// FTA's default value, then OpenWithList with its Shell and its .exe entries. Each entry
        /// is tagged with the current default icon and the registry default flag. Each entry is
        /// kept only if IsRepUnique finds no equal entry already in results, so earlier sources win
        /// when two give the same verb and command.
        /// </summary>
        private List<RegistryEntryPoint> GetEntryPointsFromFTA(VRegClass _VRegistry, VRegKey fta)
        {
            List<RegistryEntryPoint> results = new List<RegistryEntryPoint>();

            // check for a potential Default Icon
            string? DefaultIcon = null;
            // The icon starts as the FTA's own DefaultIcon. A later ProgID or application with its
            // own DefaultIcon replaces it, and the replacement carries over to every source
            // handled after it.
            VRegKey? vkey = fta.FindSubkey("DefaultIcon");
            if (vkey != null)
            {
                DefaultIcon = vkey.DefaultValueString;
            }
            // Stays null, meaning unknown, unless the FTA key has a non-empty default value; it is
            // never set to false here.
            bool? ThisAppIsDefaultForThisFileTypeInRegistry;
            ThisAppIsDefaultForThisFileTypeInRegistry = null;

            if (fta.DefaultValueString != null && fta.DefaultValueString.Length > 0)
            {
                ThisAppIsDefaultForThisFileTypeInRegistry = true;
            }

            // look in the FTA for a Shell
            VRegKey? vkeyFtaShell = fta.FindSubkey("Shell");
            if (vkeyFtaShell != null)
            {
                //Get any FtaShells
                List<RegistryEntryPoint> FtaShellEntries = GetFTaShellEntriesFromShell(vkeyFtaShell, fta.KeyName);
                // The verbs come back already free of duplicates among themselves; the check below
                // also removes duplicates against earlier sources.
                foreach (RegistryEntryPoint rep in FtaShellEntries)
                {
                    rep.DefaultIcon = DefaultIcon;
                    rep.ThisAppIsDefaultForThisFileTypeInRegistry = ThisAppIsDefaultForThisFileTypeInRegistry;
                    if (IsRepUnique(rep, results)) results.Add(rep);
                }
            }

            // look in the FTA for OpenWithProgIds which holds Pid within application instead of Shell
            VRegKey? vkeyOpenWithProgIds = fta.FindSubkey("OpenWithProgIds");
            if (vkeyOpenWithProgIds != null)
            {
                // Under SystemFileAssociations the FTA's parent is not the classes root, so one
                // more step up is taken. Example: Classes\SystemFileAssociations\.jpg goes up to
                // Classes, where ProgIDs live.
                VRegKey? vkeyClasses = fta.ParentKey;          // Capture Classes (or Machine hive)
                // The key name is compared exactly, with case, against "SystemFileAssociations".
                if (vkeyClasses.KeyName.Equals("SystemFileAssociations"))
                {
                    vkeyClasses = vkeyClasses.ParentKey;       // and because SystemFileAssociations sometimes implemented by OpenWithProgIds
                }
                // Each value under OpenWithProgIds names a ProgID. The name is read from the
                // value's data, converted to a string, not from the value's name.
                foreach (VRegItem vi in vkeyOpenWithProgIds.SubItems)
                {
                    // A ProgID that has no key under the classes root is skipped without any
                    // entry.
                    VRegKey? sub = vkeyClasses.FindSubkey(StaticClass.Reg_DataArrayToString(vi.Data));

                    if (sub != null)
                    {
                        VRegKey? defaultIconKey = sub.FindSubkey("DefaultIcon");
                        if (defaultIconKey != null)
                        {
                            DefaultIcon = defaultIconKey.DefaultValueString;
                        }
                        // GetFTaShellEntriesFromPid follows a CurVer redirect when the ProgID has
                        // no Shell of its own, and tags each entry with the ProgID it came from.
                        List<RegistryEntryPoint> PidEntries = GetFTaShellEntriesFromPid(sub, fta.KeyName);
                        foreach (RegistryEntryPoint rep in PidEntries)
                        {
                            rep.DefaultIcon = DefaultIcon;
                            rep.ThisAppIsDefaultForThisFileTypeInRegistry = ThisAppIsDefaultForThisFileTypeInRegistry;

                            if (IsRepUnique(rep, results)) results.Add(rep);
                        }
                    }
                }
            }

            // look in the FTA for a default Pid
            string? defaultPid = fta.DefaultValueString;
            // A default value starting with "." names another extension rather than a ProgID, so
            // it is not resolved here.
            if (defaultPid != null && defaultPid.Length > 0 && !defaultPid.StartsWith("."))
            {
                VRegKey? vkeyClasses = fta.ParentKey;          // Capture Classes (or Machine hive)
                if (vkeyClasses.KeyName.Equals("SystemFileAssociations"))
                {
                    vkeyClasses = vkeyClasses.ParentKey;       // and because SystemFileAssociations sometimes implemented by OpenWithProgIds
                }

                // Resolving the ProgID is left to the StaticClass helper, which is given the FTA
                // key and the default value.
                VRegKey? ftaTargetpkey = StaticClass.FindPotentialProgIdFromFTA(fta, defaultPid);
                if (ftaTargetpkey != null)
                {
                    VRegKey? defaultIconKey = ftaTargetpkey.FindSubkey("DefaultIcon");
                    if (defaultIconKey != null)
                    {
                        DefaultIcon = defaultIconKey.DefaultValueString;
                    }
                    List<RegistryEntryPoint> PidEntries = GetFTaShellEntriesFromPid(ftaTargetpkey, fta.KeyName);
                    foreach (RegistryEntryPoint rep in PidEntries)
                    {
                        rep.DefaultIcon = DefaultIcon;
                        rep.ThisAppIsDefaultForThisFileTypeInRegistry = ThisAppIsDefaultForThisFileTypeInRegistry;
                        if (IsRepUnique(rep, results)) results.Add(rep);

                    }
                }
            }

            // look in the FTA for OpenWithList which holds applications (exes)
            VRegKey? vkeyOpenWithList = fta.FindSubkey("OpenWithList");
            // OpenWithList can hold both a Shell key and one subkey per application executable.
            if (vkeyOpenWithList != null)
            {
                //get any openWithListEntries
                vkeyFtaShell = vkeyOpenWithList.FindSubkey("Shell");
                if (vkeyFtaShell != null)
                {
                    //Get any FtaShells
                    List<RegistryEntryPoint> FtaShellEntries = GetFTaShellEntriesFromShell(vkeyFtaShell, fta.KeyName);
                    foreach (RegistryEntryPoint rep in FtaShellEntries)
                    {
                        rep.DefaultIcon = DefaultIcon;
                        rep.ThisAppIsDefaultForThisFileTypeInRegistry = ThisAppIsDefaultForThisFileTypeInRegistry;
                        if (IsRepUnique(rep, results)) results.Add(rep);
                    }
                }

                // Only subkeys ending in .exe, ignoring case, are treated as applications. Each is
                // looked up as Applications\<exe> under the classes root.
                foreach (VRegKey sub in vkeyOpenWithList.SubKeys)
                {
                    if (sub.KeyName.ToLower().EndsWith(".exe"))
                    {
                        VRegKey? vkeyClasses = fta.ParentKey;          // Capture Classes (or Machine hive)
                        if (vkeyClasses.KeyName.Equals("SystemFileAssociations"))
                        {
                            vkeyClasses = vkeyClasses.ParentKey;       // and because SystemFileAssociations sometimes implemented by OpenWithList
                        }


                        VRegKey? vkeyApps = vkeyClasses.FindSubkey("Applications");
                        if (vkeyApps != null)
                        {
                            // The executable name from OpenWithList is used unchanged as the key
                            // name under Applications.
                            VRegKey? thisapp = vkeyApps.FindSubkey(sub.KeyName);
                            if (thisapp != null)
                            {
                                VRegKey? defaultIconKey = thisapp.FindSubkey("DefaultIcon");
                                if (defaultIconKey != null)
                                {
                                    DefaultIcon = defaultIconKey.DefaultValueString;
                                }

                                // The application's own verbs are tagged with this FTA's
                                // extension, because the application is offered for this file
                                // type.
                                VRegKey? vkeyAppShell = thisapp.FindSubkey("Shell");
                                if (vkeyAppShell != null)
                                {
                                    List<RegistryEntryPoint> FtaShellEntries = GetFTaShellEntriesFromShell(vkeyAppShell, fta.KeyName);
                                    foreach (RegistryEntryPoint rep in FtaShellEntries)
                                    {
                                        rep.DefaultIcon = DefaultIcon;
                                        rep.ThisAppIsDefaultForThisFileTypeInRegistry = ThisAppIsDefaultForThisFileTypeInRegistry;
                                        if (IsRepUnique(rep, results)) results.Add(rep);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // May be empty when the FTA has none of the four sources, or when none of them holds a
            // verb with a non-empty command.
            return results;
        }
        /// <summary>
        /// Walks the fta key's four sources in the same order and with the same duplicate rule as
        /// GetEntryPointsFromFTA. The registry default flag is copied only onto entries from the
        /// FTA's own Shell; entries from ProgIDs and OpenWithList keep the flag their entry point
        /// objects were created with.
        /// </summary>
        private List<RegistryEntryPoint> GetEntryPointsFromPidKey(VRegKey PidKey, VRegKey fta)
        {
            List<RegistryEntryPoint> results = new List<RegistryEntryPoint>();

            // check for a potential Default Icon
            string? DefaultIcon = null;
            VRegKey? vkey = fta.FindSubkey("DefaultIcon");
            if (vkey != null)
            {
                DefaultIcon = vkey.DefaultValueString;
            }
            bool? ThisAppIsDefaultForThisFileTypeInRegistry;
            ThisAppIsDefaultForThisFileTypeInRegistry = null;

            // Only a non-empty default value sets the flag to true; otherwise it stays null.
            if (fta.DefaultValueString != null && fta.DefaultValueString.Length > 0)
            {
                ThisAppIsDefaultForThisFileTypeInRegistry = true;
            }

            // look in the FTA for a Shell
            VRegKey? vkeyFtaShell = fta.FindSubkey("Shell");
            if (vkeyFtaShell != null)
            {
                //Get any FtaShells
                List<RegistryEntryPoint> FtaShellEntries = GetFTaShellEntriesFromShell(vkeyFtaShell, fta.KeyName);
                foreach (RegistryEntryPoint rep in FtaShellEntries)
                {
                    rep.DefaultIcon = DefaultIcon;
                    rep.ThisAppIsDefaultForThisFileTypeInRegistry = ThisAppIsDefaultForThisFileTypeInRegistry;
                    if (IsRepUnique(rep, results)) results.Add(rep);
                }
            }

            // look in the FTA for OpenWithProgIds which holds Pid within application instead of Shell
            VRegKey? vkeyOpenWithProgIds = fta.FindSubkey("OpenWithProgIds");
            if (vkeyOpenWithProgIds != null)
            {
                // Steps up past SystemFileAssociations to reach the classes root, as in
                // GetEntryPointsFromFTA.
                VRegKey? vkeyClasses = fta.ParentKey;          // Capture Classes (or Machine hive)
                if (vkeyClasses.KeyName.Equals("SystemFileAssociations"))
                {
                    vkeyClasses = vkeyClasses.ParentKey;       // and because SystemFileAssociations sometimes implemented by OpenWithProgIds
                }
                foreach (VRegItem vi in vkeyOpenWithProgIds.SubItems)
                {
                    // The ProgID name comes from each value's data, converted to a string.
                    VRegKey? sub = vkeyClasses.FindSubkey(StaticClass.Reg_DataArrayToString(vi.Data));

                    if (sub != null)
                    {
                        VRegKey? defaultIconKey = sub.FindSubkey("DefaultIcon");
                        if (defaultIconKey != null)
                        {
                            DefaultIcon = defaultIconKey.DefaultValueString;
                        }
                        List<RegistryEntryPoint> PidEntries = GetFTaShellEntriesFromPid(sub, fta.KeyName);
                        foreach (RegistryEntryPoint rep in PidEntries)
                        {
                            rep.DefaultIcon = DefaultIcon;
                            // Unlike the FTA version, only the icon is set here, not the default
                            // flag.
                            if (IsRepUnique(rep, results)) results.Add(rep);
                        }
                    }
                }
            }

            // look in the FTA for a default Pid
            string? defaultPid = fta.DefaultValueString;
            // Values starting with "." are skipped because they name an extension, not a ProgID.
            if (defaultPid != null && defaultPid.Length > 0 && !defaultPid.StartsWith("."))
            {
                VRegKey? vkeyClasses = fta.ParentKey;          // Capture Classes (or Machine hive)
                if (vkeyClasses.KeyName.Equals("SystemFileAssociations"))
                {
                    vkeyClasses = vkeyClasses.ParentKey;       // and because SystemFileAssociations sometimes implemented by OpenWithProgIds
                }


                // ProgID resolution goes through the same StaticClass helper as in
                // GetEntryPointsFromFTA.
                VRegKey? ftaTargetpkey = StaticClass.FindPotentialProgIdFromFTA(fta, defaultPid);
                if (ftaTargetpkey != null)
                {
                    VRegKey? defaultIconKey = ftaTargetpkey.FindSubkey("DefaultIcon");
                    if (defaultIconKey != null)
                    {
                        DefaultIcon = defaultIconKey.DefaultValueString;
                    }
                    List<RegistryEntryPoint> PidEntries = GetFTaShellEntriesFromPid(ftaTargetpkey, fta.KeyName);
                    foreach (RegistryEntryPoint rep in PidEntries)
                    {
                        rep.DefaultIcon = DefaultIcon;
                        if (IsRepUnique(rep, results)) results.Add(rep);
                    }
                }
            }

            // look in the FTA for OpenWithList which holds applications (exes)
            VRegKey? vkeyOpenWithList = fta.FindSubkey("OpenWithList");
            if (vkeyOpenWithList != null)
            {
                //get any openWithListEntries
                vkeyFtaShell = vkeyOpenWithList.FindSubkey("Shell");
                if (vkeyFtaShell != null)
                {
                    //Get any FtaShells
                    List<RegistryEntryPoint> FtaShellEntries = GetFTaShellEntriesFromShell(vkeyFtaShell, fta.KeyName);
                    foreach (RegistryEntryPoint rep in FtaShellEntries)
                    {
                        rep.DefaultIcon = DefaultIcon;
                        if (IsRepUnique(rep, results)) results.Add(rep);
                    }
                }

                foreach (VRegKey sub in vkeyOpenWithList.SubKeys)
                {
                    // Only .exe subkeys, ignoring case, are resolved under Applications.
                    if (sub.KeyName.ToLower().EndsWith(".exe"))
                    {

                        VRegKey? vkeyClasses = fta.ParentKey;          // Capture Classes (or Machine hive)
                        if (vkeyClasses.KeyName.Equals("SystemFileAssociations"))
                        {
                            vkeyClasses = vkeyClasses.ParentKey;       // and because SystemFileAssociations sometimes implemented by OpenWithList
                        }

                        VRegKey? vkeyApps = vkeyClasses.FindSubkey("Applications");
                        if (vkeyApps != null)
                        {
                            VRegKey? thisapp = vkeyApps.FindSubkey(sub.KeyName);
                            if (thisapp != null)
                            {
                                VRegKey? defaultIconKey = thisapp.FindSubkey("DefaultIcon");
                                if (defaultIconKey != null)
                                {
                                    DefaultIcon = defaultIconKey.DefaultValueString;
                                }

                                VRegKey? vkeyAppShell = thisapp.FindSubkey("Shell");
                                if (vkeyAppShell != null)
                                {
                                    List<RegistryEntryPoint> FtaShellEntries = GetFTaShellEntriesFromShell(vkeyAppShell, fta.KeyName);
                                    foreach (RegistryEntryPoint rep in FtaShellEntries)
                                    {
                                        rep.DefaultIcon = DefaultIcon;
                                        if (IsRepUnique(rep, results)) results.Add(rep);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Holds no two entries that IsRepUnique considers equal.
            return results;
        }
        /// <summary>
        /// Collects ShellEx handler entry points for a key that is either an extension or a ProgID.
        /// The key name is stored as dotext when a StaticClass check accepts it as a file type, and
        /// as pid otherwise, so exactly one of the two is set. Handlers are taken from the key's
        /// ShellEx, from OpenWithList\ShellEx, from the ShellEx of each ProgID in OpenWithProgIds,
        /// and from the default ProgID's ShellEx. The first three sources merge through
        /// FindRegFtaShellExEntryPoint. The last source appends without that lookup.
        /// </summary>
        private List<RegistryFTAShellExEntryPoint> GetFTAShellExEntryPoints(VRegKey ftaprogid)
        {
            List<RegistryFTAShellExEntryPoint> results = new List<RegistryFTAShellExEntryPoint>();
            string? pid = null;
            string? dotext = null;


            // Any of the three StaticClass checks is enough to treat the name as an extension.
            if (StaticClass.IsStandardFTA(ftaprogid.KeyName) ||
                StaticClass.IsSpecialFTA(ftaprogid.KeyName) ||
                StaticClass.IsAllowedSpecialFTA(ftaprogid.KeyName))
            {
                dotext = ftaprogid.KeyName;
            }
            else
            {
                pid = ftaprogid.KeyName;
            }

            VRegKey? ftashellex = ftaprogid.FindSubkey("ShellEx");
            if (ftashellex != null)
            {
                //Get any FtaShellExs
                foreach (RegistryFTAShellExEntryPoint refsep1 in GetShellExEntriesFromShellEx(ftashellex, pid, dotext))
                {
                    bool isResultsPreview = refsep1.GetExtensionTypeString.StartsWith("Preview");
                    // Looks for an entry already held with the same extension, handler type or
                    // GUID, and path.
                    RegistryFTAShellExEntryPoint? refsep = FindRegFtaShellExEntryPoint(refsep1.DotExt, refsep1.ExtensionTypeOrGuid, refsep1.filepath, refsep1.filepathtodll, results);
                    // A new handler is appended; for a match, the earlier entry is kept.
                    if (refsep == null) results.Add(refsep1);
                    else
                    {
                        if(refsep1.FromPid != null)
                        {
                            // The earlier entry only takes the later entry's non-null FromPid, so
                            // the last ProgID seen wins.
                            refsep.FromPid = refsep1.FromPid;
                        }
                    }
                }
            }

            VRegKey? vkeyOpenWithList = ftaprogid.FindSubkey("OpenWithList");
            if (vkeyOpenWithList != null)
            {
                // OpenWithList\ShellEx is read with the same pid and dotext as the key's own
                // ShellEx.
                ftashellex = vkeyOpenWithList.FindSubkey("ShellEx");
                if (ftashellex != null)
                {
                    //Get any FtaShellExs
                    foreach (RegistryFTAShellExEntryPoint refsep1 in GetShellExEntriesFromShellEx(ftashellex, pid, dotext))
                    {
                        bool isResultsPreview = refsep1.GetExtensionTypeString.StartsWith("Preview");
                        RegistryFTAShellExEntryPoint? refsep = FindRegFtaShellExEntryPoint(refsep1.DotExt, refsep1.ExtensionTypeOrGuid, refsep1.filepath, refsep1.filepathtodll, results);
                        if (refsep == null) results.Add(refsep1);
                        else
                        {
                            if (refsep1.FromPid != null)
                            {
                                refsep.FromPid = refsep1.FromPid;
                            }
                        }
                    }
                }
            }

            VRegKey? vkeyOpenWithProgIds = ftaprogid.FindSubkey("OpenWithProgIds");
            if (vkeyOpenWithProgIds != null)
            {
                // Here the FTA's parent is used as the classes root directly, with no
                // SystemFileAssociations step.
                VRegKey? vkeyClasses = ftaprogid.ParentKey;          // Capture Classes (or Machine hive)
                foreach (VRegItem vi in vkeyOpenWithProgIds.SubItems)
                {
                    // As with the shell verbs, the ProgID name is read from each value's data.
                    VRegKey? sub = vkeyClasses.FindSubkey(StaticClass.Reg_DataArrayToString(vi.Data));

                    if (sub != null)
                    {
                        ftashellex = sub.FindSubkey("ShellEx");
                        if (ftashellex != null)
                        {
                            // The ProgID's key name is passed as pid, so entries record which
                            // ProgID supplied them, while dotext stays the original extension.
                            foreach (RegistryFTAShellExEntryPoint refsep2 in GetShellExEntriesFromShellEx(ftashellex, sub.KeyName, dotext))
                            {
                                bool isResultsPreview = refsep2.GetExtensionTypeString.StartsWith("Preview");
                                RegistryFTAShellExEntryPoint? refsep = FindRegFtaShellExEntryPoint(refsep2.DotExt, refsep2.ExtensionTypeOrGuid, refsep2.filepath, refsep2.filepathtodll, results);
                                if (refsep == null) results.Add(refsep2);
                                else
                                {
                                    if (refsep2.FromPid != null)
                                    {
                                        refsep.FromPid = refsep2.FromPid;
                                    }
                                }
                            }
                        }

                    }

                }
            }

            // look in the FTA for a default Pid
            string? defaultProgid = ftaprogid.DefaultValueString;
            // A default value starting with "." names an extension and is skipped.
            if (defaultProgid != null && defaultProgid.Length > 0 && !defaultProgid.StartsWith("."))
            {
                VRegKey? vkeyClasses = ftaprogid.ParentKey;          // Capture Classes (or Machine hive)
                // The default ProgID is looked up directly under the parent, with no StaticClass
                // resolution helper.
                VRegKey? ftaTargetpkey = vkeyClasses.FindSubkey(defaultProgid);
                if (ftaTargetpkey != null)
                {
                    VRegKey? vkeyFtaShellEx = ftaTargetpkey.FindSubkey("ShellEx");
                    if (vkeyFtaShellEx != null)
                    {
                        //Get any FtaShellExs
                        List<RegistryFTAShellExEntryPoint> FtaShellEntries = GetShellExEntriesFromShellEx(vkeyFtaShellEx, ftaTargetpkey.KeyName, dotext);
                        foreach (RegistryFTAShellExEntryPoint refsep in FtaShellEntries)
                        {
                            // These entries go in without the match lookup used above.
                            results.Add(refsep);
                        }
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Returns the first entry in theList with the same DotExt and ExtensionTypeOrGuid, both
        /// ignoring case, and with the same dll path or the same file path. Any entry that reaches
        /// the inner checks has a non-null ExtensionTypeOrGuid, because the type comparison is
        /// false against null. So a candidate whose filepathtodll is null never matches, and
        /// callers add it as a new entry. Example: a held entry (.txt, ContextMenuHandlers,
        /// C:\a.dll) and a candidate (.TXT, contextmenuhandlers, c:\A.DLL) return the held entry.
        /// </summary>
        private RegistryFTAShellExEntryPoint? FindRegFtaShellExEntryPoint(string DotExt, string ExtensionTypeOrGuid, string? filepath, string? filepathtodll, List<RegistryFTAShellExEntryPoint> theList)
        {
            foreach (RegistryFTAShellExEntryPoint refsep in theList)
            {
                if (string.Equals(DotExt, refsep.DotExt, StringComparison.OrdinalIgnoreCase) && ExtensionTypeOrGuid.Equals(refsep.ExtensionTypeOrGuid, StringComparison.OrdinalIgnoreCase))
                {
                    if (filepathtodll != null)
                    {
                        if (refsep.ExtensionTypeOrGuid != null)
                        {
                            // we want to refrain from having more than one dll filepath unless it is null... and the first
                            if (filepathtodll != null && filepathtodll.Equals(refsep.filepathtodll, StringComparison.OrdinalIgnoreCase)) return refsep;
                            // A different dll can still match when the file paths agree, ignoring
                            // case.
                            if (filepath != null && filepath.Equals(refsep.filepath, StringComparison.OrdinalIgnoreCase)) return refsep;
                        }
                    }
                    else
                    {
                        if (refsep.ExtensionTypeOrGuid != null) continue;
                        return refsep;
                    }
                }
            }


            // Null means no equal entry is held, and the caller should add the candidate.
            return null;
        }
        /// <summary>
        /// Finds ExplorerCommandHandler values under each verb of fta\Shell and resolves each GUID
        /// to its COM registration. It searches the user classes with a fallback to machine
        /// SOFTWARE\Classes, or the hive's Software\classes with a WOW6432Node retry for machine
        /// paths. An InprocServer32 or InprocHandler dll gives one entry, and a LocalServer32 exe
        /// gives another. Both entries are typed ContextMenuHandlers under the FTA's name.
        /// </summary>
        private List<RegistryFTAShellExEntryPoint> GetFTAShellExViaShell(VRegClass _VRegistry, VRegKey fta)
        {
            List<RegistryFTAShellExEntryPoint> results = new List<RegistryFTAShellExEntryPoint>();

            bool is32bit = false;
            // A key path containing WOW6432Node, matched with case, marks every entry from this
            // FTA as 32-bit.
            if (fta.FullKeyPath.Contains(@"WOW6432Node"))
            {
                is32bit = true;
            }

            // look in the FTA for a Shell
            VRegKey? vkeyShell = fta.FindSubkey("Shell");
            if (vkeyShell != null)
            {
                //Get any FtaShells
                foreach (VRegKey sub in vkeyShell.SubKeys)
                {
                    // Every value of every verb key is checked, so one FTA can give entries for
                    // several verbs.
                    foreach (VRegItem vi in sub.SubItems)
                    {
                        if (vi.Name.Equals("ExplorerCommandHandler"))
                        {
                            string ExplorerCommandHandler_Guid = StaticClass.Reg_DataArrayToString(vi.Data);

                            // Only values that IsAGuid accepts are resolved; other values are
                            // ignored.
                            if (IsAGuid(ExplorerCommandHandler_Guid))
                            {
                                // look for the guid in the right spot
                                VRegKey? rootkey = fta.GetRootKeyOfKey;
                                VRegKey? userkey = null;
                                VRegKey? ClassesKey = null;
                                VRegKey? CLSIDKey = null;
                                VRegKey? GuidKey = null;

                                if (rootkey != null)
                                {
                                    // The prefix test is case-sensitive, so a path spelled with
                                    // another case takes the Software\classes branch instead.
                                    if (fta.FullKeyPath.StartsWith(@"REGISTRY\USER\[{AppVCurrentUserSID}]_Classes"))
                                    {
                                        // Each lookup in this chain runs only if the step before
                                        // found its key, so a missing step leaves GuidKey null.
                                        userkey = rootkey.FindSubkey(@"[{AppVCurrentUserSID}]_Classes");
                                        if (userkey != null) CLSIDKey = userkey.FindSubkey("CLSID");
                                        if (CLSIDKey != null) GuidKey = CLSIDKey.FindSubkey(ExplorerCommandHandler_Guid);
                                        if (GuidKey == null)
                                        {
                                            if (_VRegistry != null)
                                            {
                                                // The machine classes key is fetched from the whole
                                                // registry model, because the user root does not
                                                // contain it.
                                                userkey = _VRegistry.FindKey(@"Registry\Machine\SOFTWARE\Classes");
                                            }
                                            if (userkey != null) CLSIDKey = userkey.FindSubkey("CLSID");
                                            if (CLSIDKey != null) GuidKey = CLSIDKey.FindSubkey(ExplorerCommandHandler_Guid);
                                        }
                                    }
                                    else
                                    {
                                        // For other hives the CLSID is searched under the root's
                                        // Software\classes.
                                        VRegKey? softwarekey = rootkey.FindSubkey("Software");
                                        if (softwarekey != null)
                                        {
                                            ClassesKey = softwarekey.FindSubkey("classes");
                                            if (ClassesKey != null) CLSIDKey = ClassesKey.FindSubkey("CLSID");
                                            if (CLSIDKey != null) GuidKey = CLSIDKey.FindSubkey(ExplorerCommandHandler_Guid);

                                            // The WOW6432Node retry runs only for keys whose path
                                            // starts with "REGISTRY\MACHINE", matched with case,
                                            // and only when the normal lookup failed.
                                            if (ClassesKey != null && GuidKey == null && fta.FullKeyPath.StartsWith(@"REGISTRY\MACHINE"))
                                            {
                                                // When WOW6432Node is missing, CLSIDKey keeps its
                                                // value from the normal lookup, and the search below
                                                // runs on that same key again.
                                                VRegKey? wow6432NodeKey = ClassesKey.FindSubkey(@"WOW6432Node");
                                                if (wow6432NodeKey != null)
                                                {
                                                    CLSIDKey = wow6432NodeKey.FindSubkey("CLSID");
                                                }
                                                if (CLSIDKey != null)
                                                {
                                                    GuidKey = CLSIDKey.FindSubkey(ExplorerCommandHandler_Guid);
                                                }
                                            }
                                        }
                                    }

                                    if (GuidKey != null)
                                    {
                                        VRegItem? displayname = GuidKey.FindSubItem("DisplayName");
                                        VRegItem? appid = GuidKey.FindSubItem("AppID");
                                        // InprocServer32 is preferred; InprocHandler is used only
                                        // when InprocServer32 is missing.
                                        VRegKey? inprocserver = GuidKey.FindSubkey(@"InprocServer32");
                                        if (inprocserver == null)
                                        {
                                            inprocserver = GuidKey.FindSubkey(@"InprocHandler");
                                        }
                                        if (inprocserver != null)
                                        {
                                            string? filename = inprocserver.DefaultValueString;
                                            VRegItem? threadmod = inprocserver.FindSubItem("ThreadingModel");

                                            // No in-process entry is made when the server key's
                                            // default value is null or empty.
                                            if (filename != null && filename.Length > 0)
                                            {
                                                RegistryFTAShellExEntryPoint farep = new RegistryFTAShellExEntryPoint(is32bit, filename, _Ingredients);
                                                farep.filepathtodll = filename;
                                                farep.DotExt = fta.KeyName;
                                                farep.ExtensionTypeOrGuid = "ContextMenuHandlers";
                                                farep.Clsid = ExplorerCommandHandler_Guid;
                                                if (appid != null) farep.AppID = StaticClass.Reg_DataArrayToString(appid.Data);
                                                if (displayname != null) farep.DisplayName = StaticClass.Reg_DataArrayToString(displayname.Data);
                                                if (threadmod != null)
                                                {
                                                    string? threadintro = StaticClass.Reg_DataArrayToString(threadmod.Data);
                                                    // Apartment and Single become STA and Free becomes
                                                    // MTA. Both, and any other value, are kept as
                                                    // written, in their original case. Example: "free"
                                                    // becomes MTA, while "Neutral" stays "Neutral".
                                                    switch (threadintro.ToUpper())
                                                    {
                                                        case "APARTMENT":
                                                        case "SINGLE":
                                                            farep.ThreadingModel = @"STA";
                                                            break;
                                                        case "FREE":
                                                            farep.ThreadingModel = @"MTA";
                                                            break;
                                                        case "BOTH":
                                                        default:
                                                            farep.ThreadingModel = threadintro;
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    // A server key with no ThreadingModel value is given
                                                    // STA.
                                                    farep.ThreadingModel = @"STA";
                                                }
                                                results.Add(farep);
                                            }
                                        }
                                        // Checked whether or not an in-process server was found,
                                        // so one GUID can give both a dll entry and an exe entry.
                                        VRegKey? localserver = GuidKey.FindSubkey(@"LocalServer32");
                                        if (localserver != null)
                                        {
                                            string? filenamepath = localserver.DefaultValueString;
                                            // This entry is added even when the LocalServer32
                                            // default value is null or empty.
                                            RegistryFTAShellExEntryPoint farep = new RegistryFTAShellExEntryPoint(is32bit, filenamepath, _Ingredients);
                                            farep.filepathtoexe = filenamepath;
                                            farep.DotExt = fta.KeyName;
                                            farep.ExtensionTypeOrGuid = "ContextMenuHandlers";
                                            farep.Clsid = ExplorerCommandHandler_Guid;
                                            if (appid != null) farep.AppID = StaticClass.Reg_DataArrayToString(appid.Data);
                                            results.Add(farep);
                                        }

                                    }
                                }

                            }
                        }
                    }
                }
            }

            return results;
        }
        /// <summary>
        /// Returns false when theList already holds an equal entry. Two shell entries are equal
        /// when they share the verb, the command with its arguments, and DotExt, all ignoring case.
        /// Two ShellEx entries are equal when they share the dll path, ignoring case. Example:
        /// "open" running "app.exe %1" for .txt equals "Open" with the same command for .TXT, but
        /// the same verb with another command is unique.
        /// </summary>
        private bool IsRepUnique(RegistryEntryPoint item, List<RegistryEntryPoint> theList)
        {
            foreach (RegistryEntryPoint repItem in theList)
            {
                if (repItem.IsShellPresent && item.IsShellPresent)
                {
                    // The verb is checked first; the command and extension are compared only when
                    // the verbs agree.
                    if (repItem.shellEntryPoint.ShellVerb.Equals(item.shellEntryPoint.ShellVerb, StringComparison.OrdinalIgnoreCase))
                    {
                        if (repItem.shellEntryPoint.filepathandarguments.Equals(item.shellEntryPoint.filepathandarguments, StringComparison.OrdinalIgnoreCase) &&
                            repItem.shellEntryPoint.DotExt.Equals(item.shellEntryPoint.DotExt, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                }
                // An entry holding both kinds can be rejected by either rule.
                if (repItem.IsShellExPresent && item.IsShellExPresent && repItem.shellExEntryPoint.filepathtodll.Equals(item.shellExEntryPoint.filepathtodll, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Turns each verb under a Shell key into an entry point, provided the verb has a Command
        /// subkey with a non-empty default value. The verb key's own default value becomes the
        /// display name. One verb can be marked as the registry default. When the Shell key has no
        /// default value, the verb "open" is marked, ignoring case. Otherwise the verb equal to
        /// that default is marked. Example: with no Shell default, of open and edit only open is
        /// marked; with Shell default "edit", only edit is.
        /// </summary>
        private List<RegistryEntryPoint> GetFTaShellEntriesFromShell(VRegKey shell, string fta_KeyName)
        {
            List<RegistryEntryPoint> results = new List<RegistryEntryPoint>();
            string? defaultVerb = shell.DefaultValueString;
            //Get any FtaShells
            foreach (VRegKey sub in shell.SubKeys)
            {
                string? verbdisplayname = sub.DefaultValueString;
                foreach (VRegKey veg in sub.SubKeys)
                {
                    // The Command subkey is found ignoring case; the verb's other subkeys are
                    // ignored.
                    if (veg.KeyName.Equals(@"Command", StringComparison.OrdinalIgnoreCase))
                    {

                        string? filepathandarguments = veg.DefaultValueString;
                        // A verb whose command is missing or empty gives no entry.
                        if (filepathandarguments != null && filepathandarguments.Length > 0)
                        {
                            RegistryFTAShellEntryPoint refsp = new RegistryFTAShellEntryPoint();
                            // Both fields start as the registry command text.
                            refsp.originalfilepathandarguments = filepathandarguments;
                            refsp.filepathandarguments = filepathandarguments;
                            refsp.DotExt = fta_KeyName;
                            refsp.ShellVerb = sub.KeyName;
                            refsp.ShellVerbDisplayName = verbdisplayname;

                            // A Shell default that is empty but not null does not trigger the
                            // "open" rule; only a verb equal to the empty string would be marked.
                            if (defaultVerb == null && refsp.ShellVerb.ToLower().Equals(@"open"))
                            {
                                refsp.IsDefaultVerbWithinFtaShellInRegistry = true;
                            }
                            else if (refsp.ShellVerb.Equals(defaultVerb, StringComparison.OrdinalIgnoreCase))
                            {
                                refsp.IsDefaultVerbWithinFtaShellInRegistry = true;
                            }
                            RegistryEntryPoint rep = new RegistryEntryPoint(refsp);
                            // Duplicates are removed only within this Shell key; callers check
                            // again against their own lists.
                            if(IsRepUnique(rep,results)) results.Add(rep);
                        }
                    }
                }
            }

            return results;
        }
        /// <summary>
        /// Does the same as GetFTaShellEntriesFromShell for pid\Shell, and also records the ProgID
        /// name in FromPid and the verb key in RelevantShellKey. When the ProgID has no Shell key,
        /// its CurVer default value names a sibling ProgID, and the method recurses into it.
        /// Example: App.Doc with CurVer "App.Doc.2" gives the verbs of App.Doc.2\Shell with FromPid
        /// "App.Doc.2".
        /// </summary>
        private List<RegistryEntryPoint> GetFTaShellEntriesFromPid(VRegKey pid, string fta_KeyName)
        {
            List<RegistryEntryPoint> results = new List<RegistryEntryPoint>();

            VRegKey? vkeyFtaShell = pid.FindSubkey("Shell");
            if (vkeyFtaShell != null)
            {
                string? defaultVerb = vkeyFtaShell.DefaultValueString;
                //Get any FtaShells
                foreach (VRegKey sub in vkeyFtaShell.SubKeys)
                {
                    string? verbdisplayname = sub.DefaultValueString;
                    foreach (VRegKey veg in sub.SubKeys)
                    {
                        if (veg.KeyName.Equals(@"Command", StringComparison.OrdinalIgnoreCase))
                        {
                            string? filepathandarguments = veg.DefaultValueString;
                            if (filepathandarguments != null && filepathandarguments.Length > 0)
                            {
                                RegistryFTAShellEntryPoint refsp = new RegistryFTAShellEntryPoint();
                                refsp.originalfilepathandarguments = filepathandarguments;
                                refsp.filepathandarguments = filepathandarguments;
                                refsp.DotExt = fta_KeyName;
                                refsp.ShellVerb = sub.KeyName;
                                refsp.ShellVerbDisplayName = verbdisplayname;
                                // FromPid names the ProgID whose Shell was actually read, which
                                // after a CurVer redirect is the target ProgID.
                                refsp.FromPid = pid.KeyName;

                                if (defaultVerb == null && refsp.ShellVerb.ToLower().Equals(@"open"))
                                {
                                    refsp.IsDefaultVerbWithinFtaShellInRegistry = true;
                                }
                                else if (refsp.ShellVerb.Equals(defaultVerb, StringComparison.OrdinalIgnoreCase))
                                {
                                    refsp.IsDefaultVerbWithinFtaShellInRegistry = true;
                                }

                                RegistryEntryPoint rep = new RegistryEntryPoint(refsp);
                                // Keeps the verb key itself, so later code can reach the verb's
                                // other subkeys.
                                rep.RelevantShellKey = sub;

                                if (IsRepUnique(rep, results)) results.Add(rep);
                            }
                        }
                    }
                }
            }
            else
            {
                VRegKey? subkeyCurVer = pid.FindSubkey("CurVer");
                if (subkeyCurVer != null)
                {
                    // The CurVer target is looked up among the ProgID's siblings under the same
                    // parent.
                    VRegKey? progidtarg = pid.ParentKey.FindSubkey(subkeyCurVer.DefaultValueString);
                    if (progidtarg != null)
                    {
                        return GetFTaShellEntriesFromPid(progidtarg, fta_KeyName);
                    }
                }
            }
            // Empty when the ProgID has neither a Shell key nor a CurVer that resolves.
            return results;
        }
        /// <summary>
        /// Case-insensitive membership test; null items in the list never match.
        /// </summary>
        private bool IsInStringList(string name, List<string> list)
        {
            foreach (string? litem in list)
            {
                if (name.Equals(litem, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }
    }
}
