/*
 * Inspects a package being repackaged for problems and improvements: Run and RunOnce values in its
 * virtual registry, executables that could get an execution alias, .NET runtime dependencies, COM
 * typelib and interface registrations, UTF-8 active code pages in executable manifests, and
 * whether update-while-in-use is declared. Most findings become AnalyzedIssue objects, which are
 * filed into the recommended, optional or unfixable lists through the OrderedAdd methods; some
 * auto-fix flags decide between recommended and optional. The methods share the class's virtual
 * registry, current AppX manifest, PSF json, ingredient list and result lists.
 * Analyze_ActiveCodePages and the typelib and interface finders return lists to their caller
 * instead of filing issues.
 */
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap5;
using RepackageMsix.IPackage.Uap7;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Documents;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Reads the eight Run and RunOnce keys of the virtual registry (machine or user, native or
        /// WOW6432Node). Each named value becomes a Run entry or a RunOnce entry. Only Run entries
        /// are checked against the manifest's startup tasks. The entry lists are appended to here,
        /// not cleared.
        /// </summary>
        private void Analyze_Run_Once_Keys(bool AutoFixRunKeys)
        {
            // Without a virtual registry the key scan is skipped, but the issue checks further
            // down still run on whatever the two lists already hold.
            if (_VRegistry != null)
            {
                // Any of these lookups may yield null; each one is tested before its loop. The
                // user paths use the literal [{AppVCurrentUserSID}] segment in place of a concrete
                // user hive.
                VRegKey RunLocalMachineKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                VRegKey RunOnceLocalMachineKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce");
                VRegKey RunLocalUserKey = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                VRegKey RunOnceLocalUserKey = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce");
                VRegKey WowRunLocalMachineKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run");
                VRegKey WowRunOnceLocalMachineKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\RunOnce");
                VRegKey WowRunLocalUserKey = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run");
                VRegKey WowRunOnceLocalUserKey = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\RunOnce");

                if (RunLocalMachineKey != null)
                {
                    foreach (VRegItem item in RunLocalMachineKey.SubItems)
                    {
                        // A value with an empty name or the name "@" is skipped, so a key's
                        // unnamed default value never becomes an entry. The same pair of tests
                        // guards all eight loops.
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                AnalyzedRunRegistryEntry entry = new AnalyzedRunRegistryEntry();
                                // The three flags record which of the eight keys the value came
                                // from: machine or user, native or WOW, Run or RunOnce.
                                entry.IsLM = true;
                                entry.IsWow = false;
                                entry.IsRunOnce = false;
                                entry.ItemName = item.Name;
                                // The raw value data is turned into the command-line text that
                                // LookInManifestForStartup later parses for an executable path.
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                entry.IsInManifest = LookInManifestForStartup(entry);
                                AnalyzedRunRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
                if (RunOnceLocalMachineKey != null)
                {
                    foreach (VRegItem item in RunOnceLocalMachineKey.SubItems)
                    {
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                // RunOnce entries get no manifest lookup, because every one of
                                // them ends up in a single unfixable issue below.
                                AnalyzedRunOnceRegistryEntry entry = new AnalyzedRunOnceRegistryEntry();
                                entry.IsLM = true;
                                entry.IsWow = false;
                                entry.IsRunOnce = true;
                                entry.ItemName = item.Name;
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                AnalyzedRunOnceRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
                if (RunLocalUserKey != null)
                {
                    foreach (VRegItem item in RunLocalUserKey.SubItems)
                    {
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                AnalyzedRunRegistryEntry entry = new AnalyzedRunRegistryEntry();
                                entry.IsLM = false;
                                entry.IsWow = false;
                                entry.IsRunOnce = false;
                                entry.ItemName = item.Name;
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                entry.IsInManifest = LookInManifestForStartup(entry);
                                AnalyzedRunRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
                if (RunOnceLocalUserKey != null)
                {
                    foreach (VRegItem item in RunOnceLocalUserKey.SubItems)
                    {
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                AnalyzedRunOnceRegistryEntry entry = new AnalyzedRunOnceRegistryEntry();
                                entry.IsLM = false;
                                entry.IsWow = false;
                                entry.IsRunOnce = true;
                                entry.ItemName = item.Name;
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                AnalyzedRunOnceRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
                if (WowRunLocalMachineKey != null)
                {
                    foreach (VRegItem item in WowRunLocalMachineKey.SubItems)
                    {
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                AnalyzedRunRegistryEntry entry = new AnalyzedRunRegistryEntry();
                                entry.IsLM = true;
                                entry.IsWow = true;
                                entry.IsRunOnce = false;
                                entry.ItemName = item.Name;
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                entry.IsInManifest = LookInManifestForStartup(entry);
                                AnalyzedRunRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
                if (WowRunOnceLocalMachineKey != null)
                {
                    foreach (VRegItem item in WowRunOnceLocalMachineKey.SubItems)
                    {
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                AnalyzedRunOnceRegistryEntry entry = new AnalyzedRunOnceRegistryEntry();
                                entry.IsLM = true;
                                entry.IsWow = true;
                                entry.IsRunOnce = true;
                                entry.ItemName = item.Name;
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                AnalyzedRunOnceRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
                if (WowRunLocalUserKey != null)
                {
                    foreach (VRegItem item in WowRunLocalUserKey.SubItems)
                    {
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                AnalyzedRunRegistryEntry entry = new AnalyzedRunRegistryEntry();
                                entry.IsLM = false;
                                entry.IsWow = true;
                                entry.IsRunOnce = false;
                                entry.ItemName = item.Name;
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                entry.IsInManifest = LookInManifestForStartup(entry);
                                AnalyzedRunRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
                if (WowRunOnceLocalUserKey != null)
                {
                    foreach (VRegItem item in WowRunOnceLocalUserKey.SubItems)
                    {
                        if (item.Name != "")
                        {
                            if (item.Name != "@")
                            {
                                AnalyzedRunOnceRegistryEntry entry = new AnalyzedRunOnceRegistryEntry();
                                entry.IsLM = false;
                                entry.IsWow = true;
                                entry.IsRunOnce = true;
                                entry.ItemName = item.Name;
                                entry.ItemValue = StaticClass.Reg_DataArrayToString(item.Data);
                                AnalyzedRunOnceRegistryEntryList.Add(entry);
                            }
                        }
                    }
                }
            }

            // Counts Run entries that have no matching startup task. The issue is raised only if
            // at least one is missing, but it carries the whole list, including entries already
            // found in the manifest.
            if (AnalyzedRunRegistryEntryList.Count > 0)
            {
                int cntNotInManifest = 0;
                foreach (AnalyzedRunRegistryEntry item in AnalyzedRunRegistryEntryList)
                {
                    if (!item.IsInManifest)
                    {
                        cntNotInManifest++;
                    }
                }
                if (cntNotInManifest > 0)
                {
                    // Marked as fixable. AutoFixRunKeys only decides whether the issue goes to the
                    // recommended list or the optional list.
                    AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueTypeRunRegistryEntryNotFixed, AnalyzedRunRegistryEntryList);
                    issue.IssueNotFixableAtCurrent = false;
                    if (AutoFixRunKeys)
                    {
                        OrderedAddToRecommendedList(issue);
                    }
                    else
                    {
                        OrderedAddToOptionalList(issue);
                    }
                }
            }
            if (AnalyzedRunOnceRegistryEntryList.Count > 0)
            {
                // Any RunOnce entry at all produces exactly one unfixable issue that holds the
                // full RunOnce list.
                OrderedAddToUnfixableList(new AnalyzedIssue(AnalyzedIssueType.IssueTypeRunOnceRegistryEntryNotSupportable, AnalyzedRunOnceRegistryEntryList));
            }
        }

        /// <summary>
        /// Decides whether a Run entry is already covered by a uap5 windows.startupTask extension.
        /// The executable path is cut out of the command line and mapped to its VFS form. That path
        /// is then compared with each startup task's Executable, and the PSF json serves as a
        /// fallback. With no applications, or no startup task that matches, the result is false.
        /// </summary>
        private bool LookInManifestForStartup(AnalyzedRunRegistryEntry entry)
        {
            string sEntryPath = entry.ItemValue;
            string sPath = extractExePathFromString(sEntryPath);
            // The Executable values in the manifest are package-relative, so the registry path is
            // converted to the VFS form before any comparison. The comparison on the next lines is
            // an exact, case-sensitive string match.
            string rPath = StaticClass.ReplaceRegistryPathWithVFS(sPath);
            if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
            {
                foreach (Application app in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    // Only applications that report extensions are searched, and only their uap5
                    // extension list is examined.
                    if (app.AnyExtensions)
                    {
                        foreach (global::RepackageMsix.IPackage.Uap5.ApplicationExtension uap5ApplicationExtension in app.Extensions.Uap5_ExtensionsList)
                        {
                            if (uap5ApplicationExtension.Category == "windows.startupTask")
                            {
                                if (uap5ApplicationExtension.Executable == rPath)
                                {
                                    return true;
                                }
                                else
                                {
                                    // When the Executable differs, the json configuration for the
                                    // same application Id is consulted. The entry still counts as
                                    // covered if rPath ends with that configuration's
                                    // executableNoFolder. For example, rPath
                                    // "VFS\ProgramFilesX64\App\tool.exe" and executableNoFolder
                                    // "tool.exe" return true.
                                    if (_Current_PsfJson != null)
                                    {
                                        // The json lookup is attempted only when a json exists and
                                        // it defines at least one application.
                                        if (_Current_PsfJson.GetAppCount > 0)
                                        {
                                            PsfJson.JConfig_Application jApp = _Current_PsfJson.FindApplicationByApplicationId(app.Id);
                                            if (jApp != null)
                                            {
                                                if (rPath.EndsWith(jApp.executableNoFolder))
                                                {
                                                    return true;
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

            return false;
        }
        /// <summary>
        /// Pulls the executable path out of a command line. A leading double or single quote
        /// returns the text up to the matching closing quote. Otherwise the text is cut at the
        /// first space, and input with no space is returned whole.
        /// </summary>
        private string extractExePathFromString(string input)
        {
            if (input.StartsWith("\""))
            {
                // The search runs on the text after the opening quote, so the index found is
                // already the length to take. For "\"C:\A B\x.exe\" -s", the closing quote sits at
                // index 12 of the rest, which yields the 12 characters C:\A B\x.exe.
                return input.Substring(1, input.Substring(1).IndexOf("\""));
            }
            else if (input.StartsWith("'"))
            {
                return input.Substring(1, input.Substring(1).IndexOf("'"));
            }
            else if (input.Contains(" "))
            {
                // Unquoted text such as "C:\x.exe /s" yields "C:\x.exe".
                return input.Substring(0, input.IndexOf(" "));
            }
            return input;
        }

        /// <summary>
        /// Rebuilds the list of executables that are not yet an application but could be offered an
        /// execution alias. A candidate must be an .exe whose name contains none of the excluded
        /// tool names. Its PE info must report x86, x64 or AnyCPU. It must match no manifest
        /// application, either directly or through the PSF json. One issue holding all candidates
        /// is filed as recommended or optional, depending on the flag.
        /// </summary>
        private void Analyze_ExesForExecutionAlias(Ingredients ingredients, AppXManifest currentAppXManifest, bool AutoAddCandidateExesForApplicationAlias)
        {
            // Cleared first so that repeated analysis runs do not accumulate duplicate candidates.
            AnalyzedExeCandidatesForExecutionAlias.Clear();
            foreach (var item in ingredients.IngredientList)
            {
                // All tests run on the lowercased path, so they ignore case. The excluded names
                // match anywhere in the path, folder names included.
                if (item.PackageName.ToLower().EndsWith(".exe") &&
                    (!item.PackageName.ToLower().Contains("psflauncher") &&
                    (!item.PackageName.ToLower().Contains("psfftacom") &&
                    (!item.PackageName.ToLower().Contains("psfrundll") &&
                    (!item.PackageName.ToLower().Contains("nonapplication"))))))
                {
                    bool AlreadyDefined = false;
                    try
                    {
                        // Items without PE info, or with any other bit type, never become
                        // candidates.
                        if (item.peinfo != null)
                        {
                            if ((item.peinfo.bitwin.exebittype == PeInfo.ExeBitType.x86) ||
                                (item.peinfo.bitwin.exebittype == PeInfo.ExeBitType.x64) ||
                                (item.peinfo.bitwin.exebittype == PeInfo.ExeBitType.AnyCPU)
                                )
                            {
                                // Strips folders so the name can be compared with
                                // ExecutableNoFolder. For example,
                                // "VFS\ProgramFilesX64\App\tool.exe" becomes "tool.exe".
                                string noDirectoryName = item.PackageName;
                                if (noDirectoryName.Contains("\\"))
                                {
                                    noDirectoryName = noDirectoryName.Substring(noDirectoryName.LastIndexOf('\\') + 1);
                                }
                                // If the manifest has no applications, AlreadyDefined stays false
                                // and every qualifying executable becomes a candidate.
                                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                                {
                                    bool foundApp = false;
                                    foreach (var app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                    {
                                        // A case-insensitive match on the bare file name counts as
                                        // already defined.
                                        if (app.ExecutableNoFolder.ToLower().Equals(noDirectoryName.ToLower()))
                                        {
                                            foundApp = true;
                                        }
                                        else
                                        {
                                            if (_Current_PsfJson != null)
                                            {
                                                // Looks up the full package path in the json. A
                                                // non-null target is treated as an application that
                                                // already reaches this executable.
                                                PsfJson.JConfig_Application target = StaticClass.GetJsonAppUltimateTarget(_Current_PsfJson, item.PackageName);
                                                if (target != null)
                                                {
                                                    foundApp = true;
                                                }
                                            }
                                        }
                                        if (foundApp)
                                        {
                                            AlreadyDefined = true;
                                        }


                                    }
                                }
                                if (AlreadyDefined == false)
                                {
                                    // Candidates are stored as references to the ingredient items
                                    // themselves.
                                    AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList.Add(item);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The issue is raised only when at least one candidate survived the filters. The
            // exception handler above silently skips any item whose checks throw.
            if (AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList.Count > 0)
            {
                AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias, AnalyzedExeCandidatesForExecutionAlias);
                if (AutoAddCandidateExesForApplicationAlias)
                {
                    OrderedAddToRecommendedList(issue);
                }
                else
                {
                    OrderedAddToOptionalList(issue);
                }
            }

        }
        /// <summary>
        /// Builds a sorted, duplicate-free list of .NET runtime versions needed by the package's
        /// .exe and .dll files. Each file's version comes from the runtime version in its PE info,
        /// or failing that from a sibling .deps.json. The file's bit type becomes x86 and x64
        /// flags. Any versions found produce an unfixable issue, and possibly a second unfixable
        /// issue for a desktop runtime requirement.
        /// </summary>
        public void Analyze_DotNetDependencies(Ingredients ingredients)
        {
            // Cleared first, because AddAnalyzedDotNetDependencyIfNew merges into whatever the
            // list already holds.
            Analyzed_DotNetDependenciesList.Clear();
            foreach (var item in ingredients.IngredientList)
            {
                bool ItemHandled = false;
                if (item.PackageName.ToLower().EndsWith(".exe") || item.PackageName.ToLower().EndsWith(".dll"))
                {
                    try
                    {
                        // First source: PE info that carries a runtime version. If this path
                        // throws, or finds no version, ItemHandled stays false and the deps.json
                        // fallback below is tried.
                        if ((item.peinfo != null) && (item.peinfo.DotRuntimeVersion != null))
                        {
                            bool exeX86 = false;
                            bool exeX64 = false;
                            // AnyCPU sets both flags. Other bit types leave both flags false, but
                            // the version is still recorded.
                            switch (item.peinfo.bitwin.exebittype)
                            {
                                case PeInfo.ExeBitType.x86:
                                    exeX86 = true;
                                    break;
                                case PeInfo.ExeBitType.x64:
                                    exeX64 = true;
                                    break;
                                case PeInfo.ExeBitType.AnyCPU:
                                    exeX64 = true;
                                    exeX86 = true;
                                    break;
                            }
                            bool PartOfDotNetRuntime = false;
                            // Files inside a dotnet folder of the package mark their version as
                            // part of the runtime only when the major version exceeds 4. For
                            // example, 6.0 under VFS\ProgramFilesX64\dotnet\ is marked, while 4.0
                            // is not.
                            if (item.PackageName.StartsWith("VFS\\ProgramFilesX64\\dotnet\\", StringComparison.InvariantCultureIgnoreCase) ||
                                item.PackageName.StartsWith("VFS\\ProgramFilesX86\\dotnet\\", StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (item.peinfo.DotRuntimeVersion.Major > 4)   // Exclude 3.5 Packages
                                {
                                    PartOfDotNetRuntime = true;
                                }
                            }
                            // Merges with an existing entry of the same version or inserts it in
                            // order; a null version is ignored there.
                            AddAnalyzedDotNetDependencyIfNew(item.peinfo.DotRuntimeVersion, exeX86, exeX64, PartOfDotNetRuntime);
                            ItemHandled = true;
                        }
                    }
                    catch
                    {
                    }

                    // Fallback for files whose PE info gives no runtime version: look for a
                    // sibling deps.json.
                    if (!ItemHandled)
                    {
                        try
                        {
                            string sDepsPath = item.PackageName;
                            // Keeps everything up to and including the last dot.
                            // "VFS\App\tool.exe" becomes "VFS\App\tool." and the lookup is then
                            // for "VFS\App\tool.deps.json". A name with no dot leaves an empty
                            // prefix, so the search is for "deps.json" itself.
                            sDepsPath = sDepsPath.Substring(0, sDepsPath.LastIndexOf('.') + 1);
                            Ingredient depJson = ingredients.FindIngredientByPackageName(sDepsPath + "deps.json");
                            if (depJson != null)
                            {
                                // The json text is read from the ingredient's SourceName. A null
                                // result means no version could be found or parsed, and the file
                                // is skipped.
                                System.Version version = GetDotNetDependencyVersion(depJson.SourceName);
                                if (version != null)
                                {
                                    bool exeX86 = false;
                                    bool exeX64 = false;
                                    // Here bitwin is checked separately, since PE info may exist
                                    // without a runtime version. Without it both flags stay false.
                                    if ((item.peinfo != null) && (item.peinfo.bitwin != null))
                                    {
                                        switch (item.peinfo.bitwin.exebittype)
                                        {
                                            case PeInfo.ExeBitType.x86:
                                                exeX86 = true;
                                                break;
                                            case PeInfo.ExeBitType.x64:
                                                exeX64 = true;
                                                break;
                                            case PeInfo.ExeBitType.AnyCPU:
                                                exeX64 = true;
                                                exeX86 = true;
                                                break;
                                        }
                                    }
                                    bool PartOfDotNetRuntime = false;
                                    if (item.PackageName.StartsWith("VFS\\ProgramFilesX64\\dotnet\\", StringComparison.InvariantCultureIgnoreCase) ||
                                        item.PackageName.StartsWith("VFS\\ProgramFilesX86\\dotnet\\", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        if (version.Major > 4)   // Exclude 3.5 Packages
                                        {
                                            PartOfDotNetRuntime = true;
                                        }
                                    }
                                    AddAnalyzedDotNetDependencyIfNew(version, exeX86, exeX64, PartOfDotNetRuntime);
                                    ItemHandled = true;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            if (Analyzed_DotNetDependenciesList.Count > 0)
            {
                // Filed as unfixable with a fixed reason text, carrying the sorted dependency
                // list.
                AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_DotNetDepedenciesDetected, Analyzed_DotNetDependenciesList);
                issue.IssueNotFixableAtCurrent = true;
                issue.WhyIssueNotFixable = "May require manual intervention to handle dependencies.";
                OrderedAddToUnfixableList(issue);

                bool ShouldAddRuntimeRequirement = false;
                bool DotnetDesktopRuntimeAlreadyFromIssues = false;
                // Scans the unfixed info list. If a desktop runtime requirement issue is already
                // there, the scan stops and nothing more is added. Otherwise any dependency issue
                // holding a version whose named form starts with neither "3" nor "4" calls for the
                // requirement. For example, "6.0" sets the flag and "4.8" does not.
                foreach (AnalyzedIssue tIssue in AnalyzedIssueUnfixedInfoList)
                {
                    if (tIssue.IssueType == AnalyzedIssueType.IssueType_DotNetDesktopRuntimeRequiermentDetected)
                    {
                        DotnetDesktopRuntimeAlreadyFromIssues = true;
                        break;
                    }
                    if (tIssue.IssueType == AnalyzedIssueType.IssueType_DotNetDepedenciesDetected)
                    {
                        foreach (AnalyzedDotNetDependency ngDependency in tIssue.AnalyzedDotNetDepedenciesDetectedList)
                        {
                            if ((!ngDependency.GetNamedVersion.StartsWith("3")) && (!ngDependency.GetNamedVersion.StartsWith("4")))
                            {
                                ShouldAddRuntimeRequirement = true;
                            }
                        }
                    }
                }
                if (ShouldAddRuntimeRequirement)
                {
                    // This check keeps the desktop runtime requirement issue from being filed
                    // twice across repeated runs.
                    if (!DotnetDesktopRuntimeAlreadyFromIssues)
                    {
                        AnalyzedIssue RuntimeRequirementIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_DotNetDesktopRuntimeRequiermentDetected);
                        RuntimeRequirementIssue.IssueNotFixableAtCurrent = true;
                        RuntimeRequirementIssue.WhyIssueNotFixable = "Dependency requires native or winget install.";
                        OrderedAddToUnfixableList(RuntimeRequirementIssue);
                    }
                }
            }
        }
        /// <summary>
        /// Reads a whole deps.json file and finds ".NETCoreApp,Version=v" with a case-insensitive
        /// search. The text from there up to the next double quote is parsed as a Version. For
        /// example, "\".NETCoreApp,Version=v6.0\"" yields 6.0. Any read or parse failure returns
        /// null.
        /// </summary>
        private Version GetDotNetDependencyVersion(string SourceName)
        {
            Version version = null;

            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(SourceName);
                string sText = sr.ReadToEnd();
                sr.Close();
                if (sText != null)
                {
                    string sSearchTarget = ".NETCoreApp,Version=v";
                    int posStart = sText.IndexOf(sSearchTarget, StringComparison.CurrentCultureIgnoreCase);
                    // A match is accepted only after the first character, and only if a closing
                    // quote follows at least one character later; otherwise version stays null.
                    if (posStart > 0)
                    {
                        string sText2 = sText.Substring(posStart + sSearchTarget.Length);
                        int posEnd = sText2.IndexOf("\"");
                        if (posEnd > 0)
                        {
                            version = new Version(sText2.Substring(0, posEnd));
                        }
                    }
                }
            }
            catch
            {
            }

            return version;
        }
        /// <summary>
        /// Keeps Analyzed_DotNetDependenciesList in ascending version order with one entry per
        /// version. An equal version has its flags ORed in. Otherwise a new item is inserted before
        /// the first larger version, or appended when none is larger. For example, adding 5.0 to
        /// [4.0, 6.0] stops at index 1 and gives [4.0, 5.0, 6.0].
        /// </summary>
        private void AddAnalyzedDotNetDependencyIfNew(Version version, bool NeedX86, bool NeedX64, bool IsPartOfDotNetRuntime)
        {
            if (version != null)
            {
                for (int iLoop = 0; iLoop < Analyzed_DotNetDependenciesList.Count; iLoop++)
                {
                    // Version's equality operator compares values, component by component. A
                    // version with fewer components counts as a different, smaller version: 6.0
                    // and 6.0.0 become two entries, with 6.0 first.
                    if (Analyzed_DotNetDependenciesList[iLoop].version == version)
                    {
                        // Flags are only ever switched on by a merge, never cleared. So one AnyCPU
                        // file leaves both flags set for that version.
                        if (NeedX86) { Analyzed_DotNetDependenciesList[iLoop].x86 = true; }
                        if (NeedX64) { Analyzed_DotNetDependenciesList[iLoop].x64 = true; }
                        if (IsPartOfDotNetRuntime) { Analyzed_DotNetDependenciesList[iLoop].isPartOfDotNetRuntime = true; }
                        return;
                    }
                    if (Analyzed_DotNetDependenciesList[iLoop].version > version)
                    {
                        AnalyzedDotNetDependency newInsertItem = new AnalyzedDotNetDependency();
                        newInsertItem.version = version;
                        newInsertItem.x86 = NeedX86;
                        newInsertItem.x64 = NeedX64;
                        newInsertItem.isPartOfDotNetRuntime = IsPartOfDotNetRuntime;
                        Analyzed_DotNetDependenciesList.Insert(iLoop, newInsertItem);
                        return;
                    }
                }
                AnalyzedDotNetDependency newItem = new AnalyzedDotNetDependency();
                newItem.version = version;
                newItem.x86 = NeedX86;
                newItem.x64 = NeedX64;
                newItem.isPartOfDotNetRuntime = IsPartOfDotNetRuntime;
                Analyzed_DotNetDependenciesList.Add(newItem);
            }
        }

        /// <summary>
        /// Collects typelib registrations beneath a registry key. A direct subkey whose name starts
        /// with "typelib" (any case) is read, and so is a matching subkey one level down inside a
        /// WOW6432Node child. Each subkey of such a key becomes an AnalyzedComTypelib whose file
        /// paths are then resolved against the package. Failures are logged with the package
        /// identity name and skipped.
        /// </summary>
        private List<AnalyzedComTypelib> FindAllTypeLibDefinitions(VRegKey ProgIdParenHkKeyKey, Ingredients ingredients)
        {
            List<AnalyzedComTypelib> foundTypelibs = new List<AnalyzedComTypelib>();
            foreach (VRegKey subKey in ProgIdParenHkKeyKey.SubKeys)
            {
                try
                {
                    // The WOW6432Node name is matched case-sensitively, unlike the typelib prefix.
                    if (subKey.KeyName.Equals("WOW6432Node"))
                    {
                        foreach (VRegKey wowKey in subKey.SubKeys)
                        {
                            if (wowKey.KeyName.ToLower().StartsWith("typelib"))
                            {
                                foreach (VRegKey libVersionKey in wowKey.SubKeys)
                                {
                                    try
                                    {
                                        // The typelib is built straight from its registry subkey.
                                        // If construction or path resolution throws, only that one
                                        // subkey is lost, because the exception is caught per
                                        // item.
                                        AnalyzedComTypelib typelib = new AnalyzedComTypelib(libVersionKey);
                                        UpdateTypeLibFilePaths(typelib, ingredients);
                                        foundTypelibs.Add(typelib);
                                    }
                                    catch (Exception ex)
                                    {
                                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Missing Typelib/Wow Registraton", ex.Message);
                                    }
                                }
                            }
                        }
                    }
                    else if (subKey.KeyName.ToLower().StartsWith("typelib"))
                    {
                        foreach (VRegKey libVersionKey in subKey.SubKeys)
                        {
                            try
                            {
                                AnalyzedComTypelib typelib = new AnalyzedComTypelib(libVersionKey);
                                UpdateTypeLibFilePaths(typelib, ingredients);
                                foundTypelibs.Add(typelib);
                            }
                            catch (Exception ex)
                            {
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Missing Typelib Registraton", ex.Message);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Missing Typelibs Registraton", ex.Message);
                }
            }

            return foundTypelibs;
        }
        /// <summary>
        /// Resolves a typelib's Win32 and Win64 file paths to files in the package and sets the
        /// matching in-package flags. Short names containing '~' are first expanded to long names.
        /// Each path is cleaned of variable forms and then matched by exact package name. Failing
        /// that, it is matched by file name alone, and finally by truncating anything after .exe or
        /// .dll. If neither file is in the package, the typelib is marked not fixable, unless it is
        /// the VB6 runtime and that file exists on the local system.
        /// </summary>
        private void UpdateTypeLibFilePaths(AnalyzedComTypelib typelib, Ingredients ingredients)
        {
            if (typelib.OriginalWin32Path != null)
            {
                // Win32Path is overwritten only when the original registered path holds a '~'.
                // Otherwise it keeps the value it already had.
                if (typelib.OriginalWin32Path.Contains('~'))
                {
                    typelib.Win32Path = StaticClass.ReplaceShortnameIfCanFindLongName2(typelib.OriginalWin32Path, ingredients);
                }
            }
            if (typelib.OriginalWin64Path != null)
            {
                if (typelib.OriginalWin64Path.Contains('~'))
                {
                    typelib.Win64Path = StaticClass.ReplaceShortnameIfCanFindLongName2(typelib.OriginalWin64Path, ingredients);
                }
            }
            // The lookups below use the _Ingredients field; the ingredients parameter is used only
            // for the short-name expansion above.
            if (typelib.Win32Path != null && typelib.Win32Path.Length > 0)
            {
                string cleanedPath = StaticClass.ReplaceIfVarFormPath(typelib.Win32Path);
                // The length test of more than one character ensures that something remains after
                // a leading separator is stripped.
                if (cleanedPath != null && cleanedPath.Length > 1)
                {
                    // A leading "\" or "/" is dropped before the lookups. If only a file-name
                    // match succeeds, cleanedPath becomes that package name, so the exact-name
                    // check below then succeeds as well.
                    if (cleanedPath.StartsWith("\\") || cleanedPath.StartsWith("/"))
                    {
                        string cPath = cleanedPath.Substring(1);
                        if (_Ingredients.FindIngredientByPackageName(cPath) == null)
                        {
                            Ingredient ingredient = _Ingredients.FindIngredientByPackageNameNoFolder(cPath);
                            if (ingredient != null)
                            {
                                cleanedPath = ingredient.PackageName;
                                typelib.Win32Path = ingredient.PackageName;
                                typelib.IsWin32FileInPackage = true;
                            }
                        }
                    }
                }
                if (cleanedPath != null && cleanedPath.Length > 0)
                {
                    // An exact package-name match leaves Win32Path as it was and only sets the
                    // flag; the other branches replace Win32Path with the found package name.
                    if (_Ingredients.FindIngredientByPackageName(cleanedPath) == null)
                    {
                        Ingredient ingredient = _Ingredients.FindIngredientByPackageNameNoFolder(cleanedPath);
                        if (ingredient != null)
                        {
                            typelib.Win32Path = ingredient.PackageName;
                            typelib.IsWin32FileInPackage = true;
                        }
                        else if (cleanedPath.ToLower().Contains(".exe") && !cleanedPath.ToLower().EndsWith(".exe"))
                        {
                            string cPath = cleanedPath.Substring(0, cleanedPath.ToLower().IndexOf(".exe") + 4);
                            Ingredient ingredient2 = _Ingredients.FindIngredientByPackageNameNoFolder(cPath);
                            if (ingredient2 != null)
                            {
                                typelib.Win32Path = ingredient2.PackageName;
                                typelib.IsWin32FileInPackage = true;
                            }

                        }
                        else if (cleanedPath.ToLower().Contains(".dll") && !cleanedPath.ToLower().EndsWith(".dll"))
                        {
                            string cPath = cleanedPath.Substring(0, cleanedPath.ToLower().IndexOf(".dll") + 4);
                            Ingredient ingredient2 = _Ingredients.FindIngredientByPackageNameNoFolder(cPath);
                            if (ingredient2 != null)
                            {
                                typelib.Win32Path = ingredient2.PackageName;
                                typelib.IsWin32FileInPackage = true;
                            }

                        }
                    }
                    else
                    {
                        typelib.IsWin32FileInPackage = true;
                    }
                }
            }
            // Mirrors the Win32 resolution exactly, using the Win64 path and flag.
            if (typelib.Win64Path != null && typelib.Win64Path.Length > 0)
            {
                string cleanedPath = StaticClass.ReplaceIfVarFormPath(typelib.Win64Path);
                if (cleanedPath != null && cleanedPath.Length > 1)
                {
                    if (cleanedPath.StartsWith("\\") || cleanedPath.StartsWith("/"))
                    {
                        string cPath = cleanedPath.Substring(1);
                        if (_Ingredients.FindIngredientByPackageName(cPath) == null)
                        {
                            Ingredient ingredient = _Ingredients.FindIngredientByPackageNameNoFolder(cPath);
                            if (ingredient != null)
                            {
                                cleanedPath = ingredient.PackageName;
                                typelib.Win64Path = ingredient.PackageName;
                                typelib.IsWin64FileInPackage = true;
                            }
                        }
                    }
                }
                if (cleanedPath != null && cleanedPath.Length > 0)
                {
                    if (_Ingredients.FindIngredientByPackageName(cleanedPath) == null)
                    {
                        Ingredient ingredient = _Ingredients.FindIngredientByPackageNameNoFolder(cleanedPath);
                        if (ingredient != null)
                        {
                            typelib.Win64Path = ingredient.PackageName;
                            typelib.IsWin64FileInPackage = true;
                        }
                        else if (cleanedPath.ToLower().Contains(".exe") && !cleanedPath.ToLower().EndsWith(".exe"))
                        {
                            string cPath = cleanedPath.Substring(0, cleanedPath.ToLower().IndexOf(".exe") + 4);
                            Ingredient ingredient2 = _Ingredients.FindIngredientByPackageNameNoFolder(cPath);
                            if (ingredient2 != null)
                            {
                                typelib.Win64Path = ingredient2.PackageName;
                                typelib.IsWin64FileInPackage = true;
                            }

                        }
                        else if (cleanedPath.ToLower().Contains(".dll") && !cleanedPath.ToLower().EndsWith(".dll"))
                        {
                            string cPath = cleanedPath.Substring(0, cleanedPath.ToLower().IndexOf(".dll") + 4);
                            Ingredient ingredient2 = _Ingredients.FindIngredientByPackageNameNoFolder(cPath);
                            if (ingredient2 != null)
                            {
                                typelib.Win64Path = ingredient2.PackageName;
                                typelib.IsWin64FileInPackage = true;
                            }

                        }
                    }
                    else
                    {
                        typelib.IsWin64FileInPackage = true;
                    }
                }
            }
            // Runs only when neither path resolved to a package file. Only Win32Path is checked
            // for the VB6 runtime name.
            if (typelib.IsWin64FileInPackage == false && typelib.IsWin32FileInPackage == false)
            {
                if (typelib.Win32Path != null)
                {
                    if (typelib.Win32Path.ToLower().Contains("msvbvm60.dll"))
                    {
                        // The check runs against the SystemX86 folder of the machine running this
                        // analysis, not against the package.
                        if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "msvbvm60.dll")))
                        {
                            // A VB6 runtime present there is flagged isVB6Runtime and left
                            // fixable.
                            typelib.IsNotFixable = false;
                            typelib.isVB6Runtime = true;
                        }
                        else
                        {
                            typelib.IsNotFixable = true;
                            typelib.WhyNotFixable = "No associated file in the package or on native system.";
                        }
                    }
                    else
                    {
                        typelib.IsNotFixable = true;
                        typelib.WhyNotFixable = "No associated file in the package.";
                    }
                }
                else
                {
                    // With no Win32Path at all, the typelib is not fixable even if a Win64Path was
                    // registered but not found.
                    typelib.IsNotFixable = true;
                    typelib.WhyNotFixable = "No associated file in the package.";
                }
            }
        }
        /// <summary>
        /// Turns every subkey whose name starts with "{" into an AnalyzedComInterface; other
        /// subkeys are ignored. A subkey whose construction throws is logged with the package
        /// identity name and skipped, and the rest are still returned.
        /// </summary>
        private List<AnalyzedComInterface> FindAllComInterfaceDefinitions(VRegKey InterfaceHkKey)
        {
            List<AnalyzedComInterface> foundInterfaces = new List<AnalyzedComInterface>();
            foreach (VRegKey subKey in InterfaceHkKey.SubKeys)
            {
                try
                {
                    if (subKey.KeyName.StartsWith("{"))
                    {
                        AnalyzedComInterface foundInterface = new AnalyzedComInterface(subKey);
                        if (foundInterface != null)
                        {
                            foundInterfaces.Add(foundInterface);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Missing Interface Registraton", ex.Message);
                }
            }
            return foundInterfaces;
        }

        /// <summary>
        /// Lists the executables whose embedded manifest asks for a UTF-8 active code page, given
        /// as "65001" or "UTF-8" in any case, but whose AppX application does not declare the same
        /// value. It returns the list and files no issue. Executables with no matching application,
        /// with other code pages, or whose checks throw are left out.
        /// </summary>
        public List<AnalyzedActiveCodePage> Analyze_ActiveCodePages(Ingredients ingredients, AppXManifest currentAppXManifest, PsfJson.PsfJson currentJson)
        {
            List<AnalyzedActiveCodePage> foundPages = new List<AnalyzedActiveCodePage>();
            foreach (var item in ingredients.IngredientList)
            {
                if (item.PackageName.ToLower().EndsWith(".exe"))
                {
                    try
                    {
                        if (item.peinfo != null)
                        {
                            if (item.peinfo.AnalyzedExeManifest != null)
                            {
                                if (item.peinfo.AnalyzedExeManifest.ActiveCodePage != null && item.peinfo.AnalyzedExeManifest.ActiveCodePage.Length > 0)
                                {
                                    string encodingIndex = item.peinfo.AnalyzedExeManifest.ActiveCodePage;
                                    // Only the two UTF-8 spellings fall into the case below; any
                                    // other code page falls through the switch and is ignored.
                                    switch (encodingIndex.ToUpper())
                                    {
                                        case "65001":
                                        case "UTF-8":
                                            string Key = item.PackageName;
                                            Application app = null;
                                            // Finds the application by package path first, then
                                            // through the json when one was passed in.
                                            app = currentAppXManifest.IManifestPackage.FindManifestApplication(Key);
                                            if (app == null)
                                            {
                                                if (currentJson != null)
                                                {
                                                    app = currentAppXManifest.IManifestPackage.FindManifestApplicationViaJson(Key, currentJson);
                                                }
                                            }
                                            if (app != null)
                                            {
                                                bool AlreadyCovered = false;
                                                if (app.Uap7_Properties != null)
                                                {
                                                    if (app.Uap7_Properties.Uap8_ActiveCodePage != null)
                                                    {
                                                        // Coverage is a case-insensitive text match against
                                                        // the same spelling. So "65001" in the executable
                                                        // against "UTF-8" in the manifest is still reported
                                                        // as not covered.
                                                        if (app.Uap7_Properties.Uap8_ActiveCodePage.Equals(encodingIndex, StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            AlreadyCovered = true;
                                                        }
                                                    }
                                                }
                                                if (!AlreadyCovered)
                                                {
                                                    // A new page is created only when the code page is
                                                    // not yet covered, so IsAlreadyCoveredInAppXManifest
                                                    // is always false here.
                                                    AnalyzedActiveCodePage newPage = new AnalyzedActiveCodePage();
                                                    newPage.ingredient = item;
                                                    newPage.EncodingName = encodingIndex;
                                                    newPage.IsAlreadyCoveredInAppXManifest = false;
                                                    foundPages.Add(newPage);
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return foundPages;
        }
        /// <summary>
        /// Files an optional issue suggesting update-while-in-use unless the manifest properties
        /// already hold at least one uap16 or uap17 entry. A null manifest, or null properties,
        /// also leads to the issue being filed.
        /// </summary>
        private void Analyze_UpdateWhileInUse(AppXManifest currentAppXManifest)
        {
            bool FoundUpdateWhileInUse = false;
            if (currentAppXManifest != null)
            {
                if (currentAppXManifest.IManifestPackage.man_Properties != null)
                {
                    if (currentAppXManifest.IManifestPackage.man_Properties.Uap16_UpdateWhileInUseList.Count > 0)
                    {
                        FoundUpdateWhileInUse = true;
                    }
                    if (currentAppXManifest.IManifestPackage.man_Properties.Uap17_UpdateWhileInUseList.Count > 0)
                    {
                        FoundUpdateWhileInUse = true;
                    }
                }
            }
            if (!FoundUpdateWhileInUse)
            {
                AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddUpdateWhileInUse);
                OrderedAddToOptionalList(issue);

            }
        }

    }

}
