/*
 * Builds the human-readable description of one analyzed packaging issue as a list of text lines. A
 * single switch on IssueType picks the case, and each case reads only the analysis list or object
 * for that issue type. Most cases write a header line and then one line per item, often filtered
 * by whether the item is already in the AppXManifest or whether it can be fixed. The only state
 * shared across cases is the set of VC runtime flags declared before the switch. After the switch,
 * a closing line is added for issues marked not fixable. Each read of the property builds and
 * returns a new list.
 */
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Desktop;
using RepackageMsix.IPackage.Desktop2;
using RepackageMsix.IPackage.Desktop4;
using RepackageMsix.IPackage.Desktop6;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Security.Policy;
using System.Windows;
using System.Windows.Documents;
using RepackageMsix.Analysis.RegistrationFreeCom;
using RepackageMsix.Interfaces;
using System.Linq;
using System.Security.Cryptography;
using Application = RepackageMsix.IPackage.Foundation.Application;

namespace RepackageMsix.Analysis
{
    public partial class AnalyzedIssue
    {
        /// <summary>
        /// Read-only, computed property that returns the display lines for this issue. Nothing is
        /// cached: each access walks the relevant analysis lists again. Callers that read it in a
        /// loop pay that cost every time, and they see any change made to the lists since the last
        /// read.
        /// </summary>
        public List<string> IssueScopeAsList
        {
            // Flow: declare the shared flags, fill the list from exactly one switch case, append
            // the overall not-fixable note if that flag is set, then return the list. No case
            // returns early, so the closing note is added for every issue type, including the
            // placeholder and unknown cases.
            get
            {
                // A new list for each call, so callers may change the returned list without
                // affecting later reads of the property.
                List<string> lines = new List<string> { };
                // The eight VC runtime flags are declared here, outside the switch, but only the
                // IssueTypeVCRuntime case sets or reads them. The "next" flags record which
                // redistributable dependency (110, 120 or 140) at least one replaceable file maps
                // to, split by bitness.
                bool vc32runtime110next = false;
                bool vc32runtime120next = false;
                bool vc64runtime110next = false;
                bool vc64runtime120next = false;
                bool vc32runtime140next = false;
                // The "before" flags mark replaceable files whose ReplaceWith value is null or
                // matches none of the known runtime numbers. Those files can only be removed,
                // because no dependency package is named for them.
                bool vc32runtime140before = false;
                bool vc64runtime140next = false;
                bool vc64runtime140before = false;

                // Each case label matches one AnalyzedIssueType value. Any value without a label
                // falls through to the default branch, which writes the same single line as
                // IssueTypeUnknown.
                switch (IssueType)
                {
                    // Gives one fixed line and reads no analysis data. The overall not-fixable
                    // note can still be added after the switch.
                    case AnalyzedIssueType.IssueTypeUnknown:
                        lines.Add("Unknown.");
                        break;

                    // Static explanation for this packager-specific guid casing fix. It reads no
                    // list, so it always yields exactly one line before the closing check.
                    case AnalyzedIssueType.IssueType_Fix_MasterPackager:
                        lines.Add("Guids in the AppXManifest file are case sensitive and Master Packager uses lower case whereas all other packagers use upper case.  We'll adjust.");

                        break;

                    // Fixed single-line advice for this packager case. No analysis data is read.
                    case AnalyzedIssueType.IssueType_Fix_AdvancedInstaller:
                        lines.Add("If you want to apply our PSF you must remove theirs first.");

                        break;

                    // The header includes the count of
                    // AnalyzedShortcutToDesktopInManifest_IssueList, so with three entries it
                    // reads "...remove these 3 desktop shortcuts." followed by three indented
                    // lines. With an empty list the count reads 0 and only the header is written.
                    case AnalyzedIssueType.IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest:
                        lines.Add("Tool configuration asked to remove these " + AnalyzedShortcutToDesktopInManifest_IssueList.Count + " desktop shortcuts.");
                        foreach (AnalyzedShortcutToDesktopInManifest analyzedIssue in AnalyzedShortcutToDesktopInManifest_IssueList)
                        {
                            // Prefers the shortcut's Desktop10_DisplayName when it is non-null and
                            // non-empty. Otherwise the shortcut's File value is shown. Each entry
                            // therefore always gives exactly one indented line, for example "
                            // My App" or, with no display name, the file path.
                            if (analyzedIssue.d7Shortcut.Desktop10_DisplayName != null && analyzedIssue.d7Shortcut.Desktop10_DisplayName.Length > 0)
                            {
                                lines.Add("    " + analyzedIssue.d7Shortcut.Desktop10_DisplayName);
                            }
                            else
                                lines.Add("    " + analyzedIssue.d7Shortcut.File);
                        }
                        break;

                    // Lists COM registrations that use short-name paths. The header is written
                    // before the loop and the closing advice after it, so both appear even when
                    // Analyzed_COMShortNameList is empty.
                    case AnalyzedIssueType.IssueType_Fix_ShortNamesInCom:
                        lines.Add("There are COM registrations that used Short name format of some folder/files.");
                        foreach (AnalyzedCOMShortName analyzedIssue in Analyzed_COMShortNameList)
                        {
                            // A registry key takes precedence: its default value string is shown.
                            // A value item is shown only when no key is present. An entry with
                            // both VRegKey and VRegItem null writes no line.
                            if (analyzedIssue.VRegKey != null)
                            {
                                lines.Add("    " + analyzedIssue.VRegKey.DefaultValueString);
                            }
                            else
                            if (analyzedIssue.VRegItem != null)
                            {
                                // The value data array is turned into text by
                                // StaticClass.Reg_DataArrayToString before it is shown, because
                                // VRegItem.Data is not a plain string.
                                lines.Add("    " + StaticClass.Reg_DataArrayToString(analyzedIssue.VRegItem.Data));
                            }
                        }
                        lines.Add("Short Names are not portable. Registry entries will need to 16-be replaced with the normal names.");

                        break;

                    // Output for the updater-detection issue depends on whether any replaceable
                    // entry executables were found.
                    case AnalyzedIssueType.IssueType_Squirrel:
                        // With an empty Analyzed_Squirrel_Data_IssueList there is nothing to
                        // replace, so two advisory lines are written and no entries are listed.
                        if (Analyzed_Squirrel_Data_IssueList.Count == 0)
                        {
                            lines.Add("Although the presense of Squirrel is detected, there is no action possible to this package.");
                            lines.Add("Possibly making sure to launch the app and wait for update while packaging might help.");
                        }
                        else
                        {
                            lines.Add("The following entrypoint exes should be bypassed to avoid triggering entrypoints:");
                            foreach (AnalyzedSquirrel_Data asd in Analyzed_Squirrel_Data_IssueList)
                            {
                                // A null Json_Application means the replacement applies to the
                                // AppXManifest entry, shown as " Manifest Replace:A With:B".
                                // Otherwise the replacement applies inside a JSON configuration
                                // for the named application, and " On:<application>" is appended
                                // to the line.
                                if (asd.Json_Application == null)
                                {
                                    lines.Add(" Manifest Replace:" + asd.Entry_Exe_Path + " With:" + asd.Replacement_Exe_Path);
                                }
                                else
                                {
                                    lines.Add(" Json Replace:" + asd.Entry_Exe_Path + " With:" + asd.Replacement_Exe_Path + " On:" + asd.Json_Application);
                                }
                            }
                        }
                        break;

                    // Each incorrect VFS mapping shows its bad path on its own line, followed by
                    // the mapping's bad entries indented by three spaces.
                    case AnalyzedIssueType.IssueType_IncorrectVFSMappings:
                        lines.Add("The following VFS Mappings are incorrect and need fixing:");
                        // The lines nest two levels: one BadPath line per mapping, then its
                        // entries. A mapping with no BadEntries still shows its path line.
                        foreach (AnalyzedVFSMapping analyzedVFSMapping in AnalyzedVFSMappingsList)
                        {
                            lines.Add(analyzedVFSMapping.BadPath);
                            foreach (string sr in analyzedVFSMapping.BadEntries)
                            {
                                lines.Add("   " + sr);
                            }
                        }
                        break;

                    // Reuses AnalyzedShortcutsToMissingTargetList but keeps only lnk items whose
                    // link points to a URL. The header is always written, even when no item passes
                    // the filter.
                    case AnalyzedIssueType.IssueType_ShortCut_LinkToURL:
                        lines.Add("The following lnk files are shortcuts to URLs and need fixing via PSF:");
                        if (AnalyzedShortcutsToMissingTargetList.Count > 0)
                        {
                            foreach (StartMenuItem item in AnalyzedShortcutsToMissingTargetList)
                            {
                                // Only lnk-type items carry a Lnkfile to inspect. An item that is
                                // a URL link directly, or whose target was a URL or website file,
                                // is listed as "name ==> target".
                                if (item.IsLnkTypeItem)
                                {
                                    if (item.Lnkfile.IsLinkToUrl || item.Lnkfile.TargetOfLnkWasUrlFile || item.Lnkfile.TargetOfLnkWasWebsiteFile)
                                    {
                                        lines.Add(item.GetMenuItemName + " ==> " + item.Lnkfile.TargetPath);
                                    }
                                }
                            }
                        }
                        break;

                    // One line per manifest Application that needs Start Menu folders, identified
                    // by its Id.
                    case AnalyzedIssueType.IssueType_MultipleStartMenuShortcutsNeedFolderOrganization:
                        lines.Add("The following applications need folders added for the Start Menu in the AppXManifest:");
                        foreach (Application sr in AnalyzedMultipleStartMenuShortcutsNeedFolderOrganizationList)
                        {
                            lines.Add("    Application: " + sr.Id);
                        }
                        break;

                    // The header is always written. Each AnalyzedUninstaller then adds its
                    // manifest applications, Start Menu items and file ingredients, in that fixed
                    // order.
                    case AnalyzedIssueType.IssueType_RemoveUninstallers:
                        lines.Add("The following uninstallers will be removed:");
                        if (AnalyzedUninstallerList.Count > 0)
                        {
                            // An uninstaller contributes one line for each entry in its three
                            // lists. An uninstaller with all three lists empty contributes
                            // nothing, so its presence cannot be seen in the output.
                            foreach(AnalyzedUninstaller au in AnalyzedUninstallerList)
                            {
                                foreach (Application item in au.ManifestApplicationList)
                                {
                                    lines.Add("    Manifest app: " +  item.Executable);
                                }
                                foreach (StartMenuItem item in au.StartMenuItemList)
                                {
                                    lines.Add("    StartMenu name: " + item.GetMenuItemName);
                                }
                                foreach (Ingredient item in au.IngredientReferenceList)
                                {
                                    lines.Add("    File: " + item.PackageName);
                                }
                            }
                        }
                        break;

                    // Lists the Start Menu folder and shortcut pairs that the application used.
                    case AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu:
                        lines.Add("The following Start Menu Folders are used by the application and need fixing:");
                        foreach (AnalyzedStartMenuFolder sr in AnalyzedStartMenuFolderList)
                        {
                            // Joined with a single backslash. A FullFolder of "Start\Tools" and a
                            // Shortcut of "App.lnk" give "Start\Tools\App.lnk".
                            lines.Add(sr.FullFolder + "\\" + sr.Shortcut);
                        }
                        break;

                    // Fonts are taken from IngredientList and shown by package name, one per line.
                    case AnalyzedIssueType.IssueTypeFontsNeedingManifestSupport:
                        lines.Add("The following Fonts are not published in the AppXManifest and need fixing:");
                        foreach (Ingredient id in IngredientList)
                        {
                            lines.Add(id.PackageName);
                        }
                        break;

                    // Each reserved file type string from AnalyzedFTA_Type_NotSupportedList is
                    // written as it is, with no indent.
                    case AnalyzedIssueType.IssueTypeFTA_Type_NotSupported:
                        lines.Add("The following Filetypes are reserved and cannot be used:");
                        foreach (string s in AnalyzedFTA_Type_NotSupportedList)
                        {
                            lines.Add(s);
                        }
                        break;

                    // Fixable shell-verb FTA issues come in two parts: incompletely published
                    // shell commands, then registry shell entry points published as defaults.
                    case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportFixable:
                        lines.Add("The following FTAs have 'Shell Menu's that is/are incompletely published in the AppXManifest and may need fixing:");
                        foreach (AnalyzedFtaShellCommandIssue item in FTAAnalyzedShellCommandIssueList)
                        {
                            // Unsupportable entries are left to the UnFixable case. Among the
                            // remaining entries, only AddToExistingManifestApp and
                            // AddWithVerbChange produce a line. Any other AfsciType is skipped
                            // silently by the inner switch.
                            if (item.AfsciType != AFSCI_Type.UnsupportableCurrently)
                            {
                                switch (item.AfsciType)
                                {
                                    case AFSCI_Type.AddToExistingManifestApp:
                                        lines.Add("   Fta " + item.Rfse.shellEntryPoint.DotExt + " Shell command " + item.Rfse.shellEntryPoint.ShellVerb
                                            + " MISSING for " + item.Rfse.shellEntryPoint.GetFilepath);
                                        break;

                                    case AFSCI_Type.AddWithVerbChange:
                                        lines.Add("   Fta " + item.Rfse.shellEntryPoint.DotExt + " Shell command " + item.Rfse.shellEntryPoint.ShellVerb +
                                            " Requires Verb Change " + item.Rfse.shellEntryPoint.GetFilepath);
                                        break;
                                }
                            }
                        }
                        // The second section is shown only when the registry list has entries. The
                        // header is written before the filter runs, so it can appear with no lines
                        // under it if every entry fails the shell-present and not-in-manifest
                        // checks.
                        if (FTA_AnalyzedRegistryFTAShellEntrypointList.Count > 0)
                        {
                            lines.Add("The following FTAs have 'Shell Menu's that are incorrectly published in the AppXManifest as default FTAs:");
                            foreach (RegistryEntryPoint zEntryPoint in FTA_AnalyzedRegistryFTAShellEntrypointList)
                            {
                                if (zEntryPoint.IsShellPresent)
                                {
                                    if (!zEntryPoint.shellEntryPoint.IsInManifest)
                                    {
                                        lines.Add("   Fta " + zEntryPoint.shellEntryPoint.DotExt + " Shell command " + zEntryPoint.shellEntryPoint.ShellVerb
                                            + " for " + zEntryPoint.shellEntryPoint.GetFilepath);
                                    }
                                }
                            }
                        }
                        break;

                    // Mirrors the fixable case but lists only the entries marked
                    // UnsupportableCurrently, each with its reason on the following line.
                    case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportUnFixable:
                        // The header embeds WhyIssueNotFixable, so when IssueNotFixableAtCurrent
                        // is also set the same reason text appears again in the closing note.
                        if (FTAAnalyzedShellCommandIssueList.Count > 0)
                        {
                            // The header is written whenever the list is non-empty, even if none
                            // of its entries has the UnsupportableCurrently type.
                            lines.Add("The following FTAs have 'Shell Menu's that is/are incompletely published in the AppXManifest but cannot be fixed because " + WhyIssueNotFixable + " :");
                            foreach (AnalyzedFtaShellCommandIssue item in FTAAnalyzedShellCommandIssueList)
                            {
                                if (item.AfsciType == AFSCI_Type.UnsupportableCurrently)
                                {
                                    lines.Add("   Fta " + item.Rfse.shellEntryPoint.DotExt + " Shell command " + item.Rfse.shellEntryPoint.ShellVerb
                                        + " NOT SUPPORTED for " + item.Rfse.shellEntryPoint.GetFilepath);
                                    lines.Add("            Reason: " + item.WhyUnsupportable);
                                }
                            }
                        }
                        // The same default-FTA section as the fixable case, with the same filter,
                        // so both cases list identical registry entry lines.
                        if (FTA_AnalyzedRegistryFTAShellEntrypointList.Count > 0)
                        {
                            lines.Add("The following FTAs have 'Shell Menu's that are incorrectly published in the AppXManifest as default FTAs:");
                            foreach (RegistryEntryPoint zEntryPoint in FTA_AnalyzedRegistryFTAShellEntrypointList)
                            {
                                if (zEntryPoint.IsShellPresent)
                                {
                                    if (!zEntryPoint.shellEntryPoint.IsInManifest)
                                    {
                                        lines.Add("   Fta " + zEntryPoint.shellEntryPoint.DotExt + " Shell command " + zEntryPoint.shellEntryPoint.ShellVerb
                                            + " for " + zEntryPoint.shellEntryPoint.GetFilepath);
                                    }
                                }
                            }
                        }
                        break;

                    // Shell-extension cases share one line layout: "fta=<ext> \tType=<type>[
                    // \tWow6432] \tName=<name> \tClsid=<clsid> \tFile=<path>". The tabs keep the
                    // columns aligned when the lines are shown in a text view.
                    case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable:
                        lines.Add("The following Shell Extension 'Context Menu's is/are not published in the AppXManifest and need fixing:");
                        foreach (AnalyzedFtaShellEx_ContextMenu_EntryPoint i in ShexAnalyzed_ContentMenu_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                // Entry points already matched by a manifest entry are excluded,
                                // so the listing shows only registrations still missing from the
                                // AppXManifest.
                                if (!j.HasMatchingManifestEntry)
                                {
                                    // This fixable listing further keeps only entries the analysis
                                    // marks as possible to support.
                                    if (j.IsPossibleToSupport)
                                    {
                                        // Built in three steps so the optional Wow6432 tag falls
                                        // between Type and Name. A 32-bit ".abc" registration
                                        // gives "fta=.abc \tType=T \tWow6432 \tName=..." while a
                                        // native one omits that tag.
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        // Marks registrations that were found under the 32-bit
                                        // (WOW6432Node) view of the registry.
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        break;

                    // The unfixable context-menu listing applies exactly the same filter as the
                    // fixable one: no manifest match and possible to support. Only the header text
                    // differs.
                    case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Context Menu's is/are not published in the AppXManifest and cannot fix:");
                        foreach (AnalyzedFtaShellEx_ContextMenu_EntryPoint i in ShexAnalyzed_ContentMenu_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    if (j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        break;

                    // Property handler issues use the same nested loop: outer per analyzed entry
                    // point, inner per registry shell-ex entry point.
                    case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable:
                        lines.Add("The following Shell Extension 'Property Handler's is/are not published in the AppXManifest and need fixing:");
                        foreach (AnalyzedFtaShellEx_PropertyHandler_EntryPoint i in ShexAnalyzed_PropertyHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    if (j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        break;

                    // Same filters as the fixable property handler case, with a different header.
                    case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Property Handler's is/are not published in the AppXManifest and cannot be fixed:");
                        foreach (AnalyzedFtaShellEx_PropertyHandler_EntryPoint i in ShexAnalyzed_PropertyHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    if (j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        break;

                    // Property metadata handlers are flat records with FileType, progId, ComGuid
                    // and entrypointfile, not nested registry entry points, so the line layout
                    // differs from the shell-extension cases.
                    case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportFixable:
                        lines.Add("The following Shell Extension 'Property Metadata Handler's is/are not published in the AppXManifest and need fixing:");
                        foreach (Analyzed_PropertyMetadataHandler_EntryPoint i in Analyzed_PropertyMetadataHandler_IssueList)
                        {
                            // Only handlers lacking a manifest entry are listed. The line reads
                            // "fta=<type> \tProgId=... \tClsid=... \tEntrypoint=...".
                            if (!i.HasMatchingManifestEntry)
                            {
                                string s = "fta=" + i.FileType;
                                s = s + " \tProgId=" + i.progId + " \tClsid=" + i.ComGuid + " \tEntrypoint=" + i.entrypointfile;
                                lines.Add(s);
                            }
                        }
                        // The note is added when the list holds two or more handlers, whether or
                        // not those handlers already have manifest entries. With two handlers that
                        // are both already matched, the output is the header plus the note, with
                        // no handler lines.
                        if (1<Analyzed_PropertyMetadataHandler_IssueList.Count)
                        {
                            lines.Add("Note: MSIX does not yet provide for the same Com Surrogate GUID used in different applications in the AppXManifest. Multiples will be migrated to a single application. ");
                        }
                        break;

                    // Identical output rules to the fixable property metadata case, including the
                    // note for more than one handler.
                    case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Property Metadata Handler's is/are not published in the AppXManifest and cannot be fixed:");
                        foreach (Analyzed_PropertyMetadataHandler_EntryPoint i in Analyzed_PropertyMetadataHandler_IssueList)
                        {
                            if (!i.HasMatchingManifestEntry)
                            {
                                string s = "fta=" + i.FileType;
                                s = s + " \tProgId=" + i.progId + " \tClsid=" + i.ComGuid + " \tEntrypoint=" + i.entrypointfile;
                                lines.Add(s);
                            }
                        }
                        if (1 < Analyzed_PropertyMetadataHandler_IssueList.Count)
                        {
                            lines.Add("Note: MSIX does not yet provide for the same Com Surrogate GUID used in different applications in the AppXManifest. Multiples will be migrated to a single application. ");
                        }
                        break;

                    // Thumbnail handler output uses the shared shell-extension layout plus the
                    // multiple-handler note.
                    case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable:
                        lines.Add("The following Shell Extension 'Thumbnail Handler's is/are not published in the AppXManifest and need fixing:");
                        foreach (AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint i in ShexAnalyzed_ThumbnailHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    if (j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        // Counts outer thumbnail entry points, not printed lines. One entry point
                        // holding three registrations does not add the note, while two entry
                        // points do.
                        if (1 < ShexAnalyzed_ThumbnailHandler_IssueList.Count)
                        {
                            lines.Add("Note: MSIX does not yet provide for the same Com Surrogate GUID used in different applications in the AppXManifest. Multiples will be migrated to a single application. ");
                        }
                        break;

                    // Same filtering and note rule as the fixable thumbnail case.
                    case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Thumbnail Handler's is/are not published in the AppXManifest but cannot be fixed:");
                        foreach (AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint i in ShexAnalyzed_ThumbnailHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    if (j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        if (1 < ShexAnalyzed_ThumbnailHandler_IssueList.Count)
                        {
                            lines.Add("Note: MSIX does not yet provide for the same Com Surrogate GUID used in different applications in the AppXManifest. Multiples will be migrated to a single application. ");
                        }
                        break;

                    // Preview handlers that are missing from the manifest and possible to support,
                    // in the shared layout.
                    case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable:
                        lines.Add("The following Shell Extension 'Preview Handler's is/are not published in the AppXManifest and need fixing:");
                        foreach (AnalyzedFtaShellEx_PreviewHandler_EntryPoint i in ShexAnalyzed_PreviewHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    if (j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        break;

                    // This preview listing inverts the support test, so it shows entries the
                    // analysis marks as not possible to support.
                    case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Preview Handler's is/are not published in the AppXManifest and cannot fix:");
                        foreach (AnalyzedFtaShellEx_PreviewHandler_EntryPoint i in ShexAnalyzed_PreviewHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    // Negated check: an entry that is possible to support is left
                                    // out here.
                                    if (!j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        break;

                    // The header is always written. Each drop handler line needs both a missing
                    // manifest match and a supportable flag.
                    case AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Drop Handler's is/are not yet supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_DropHandler_EntryPoint i in ShexAnalyzed_DropHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    if (j.IsPossibleToSupport)
                                    {
                                        string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                        if (j.CameFromWowRegistration)
                                        {
                                            s = s + " \tWow6432";
                                        }
                                        s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                        lines.Add(s);
                                    }
                                }
                            }
                        }
                        break;

                    // InfoTip handlers filter only on the manifest match. No support check is
                    // applied, so every unmatched registration is listed.
                    case AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'InfoTip Handler's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_InfoHandler_EntryPoint i in ShexAnalyzed_InfoHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                // Unlike the context-menu and preview cases, there is no
                                // IsPossibleToSupport test in this loop.
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Data handlers follow the InfoTip pattern: any registration without a
                    // manifest entry is listed.
                    case AnalyzedIssueType.IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Data Handler's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_DataHandler_EntryPoint i in ShexAnalyzed_DataHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Drag-and-drop fixable entries are filtered on the manifest match alone.
                    case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable:
                        lines.Add("The following Shell Extension 'Drag-and-Drop Handler's is/are not published in the AppXManifest and need fixing:");
                        foreach (AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint i in ShexAnalyzed_DragAndDropHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // This listing reads ShexAnalyzed_DropHandler_IssueList and filters only on
                    // IsPossibleToSupport.
                    case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Drag and Drop Handler's to special FTAs are not yet supportable by the manifest:");
                        foreach (AnalyzedFtaShellEx_DropHandler_EntryPoint i in ShexAnalyzed_DropHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                // The manifest match is not consulted here, so an unsupportable
                                // registration is listed even if a manifest entry matches it.
                                if (!j.IsPossibleToSupport)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Icon handlers without a manifest entry are listed. No support check is
                    // applied.
                    case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable:
                        lines.Add("The following Shell Extension 'Icon Handler's is/are supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_IconHandler_EntryPoint i in ShexAnalyzed_IconHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Same loop and filter as the fixable icon handler case, with a different
                    // header.
                    case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Icon Handler's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_IconHandler_EntryPoint i in ShexAnalyzed_IconHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Copy hook handlers without a manifest entry, in the shared layout.
                    case AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'CopyHook Handler's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_CopyhookHandler_EntryPoint i in ShexAnalyzed_CopyhookHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Column provider registrations missing from the manifest.
                    case AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Column Provider's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_ColumnHandler_EntryPoint i in ShexAnalyzed_ColumnHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Property sheet providers missing from the manifest, one line per registry
                    // entry point.
                    case AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'PropertySheet' Providers is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint i in ShexAnalyzed_PropertySheetHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // This case has no fixable or unfixable split. Every unmatched pin-to-taskbar
                    // registration is listed.
                    case AnalyzedIssueType.IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport:
                        lines.Add("The following Shell Extension 'Pin To Taskbar's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_PinToTaskbarHandler_EntryPoint i in ShexAnalyzed_PinToTaskbarHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Unmatched pin-to-Start-menu registrations, listed the same way as the
                    // taskbar case.
                    case AnalyzedIssueType.IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport:
                        lines.Add("The following Shell Extension Pin To 'Start Menu's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_PinToStartMenuHandler_EntryPoint i in ShexAnalyzed_PinToStartMenuHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Image handler registrations missing from the manifest.
                    case AnalyzedIssueType.IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable:
                        lines.Add("The following Shell Extension 'Image Handler's is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_ImageHandler_EntryPoint i in ShexAnalyzed_ImageHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Structured storage registrations missing from the manifest, with no support
                    // filter.
                    case AnalyzedIssueType.IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport:
                        lines.Add("The following Shell Extension 'Structured Storage' is/are not supported in the AppXManifest:");
                        foreach (AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint i in ShexAnalyzed_StructuredStorageHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint j in i.RegistryFTAShellExEntryPointList)
                            {
                                if (!j.HasMatchingManifestEntry)
                                {
                                    string s = "fta=" + j.DotExt + " \tType=" + j.GetExtensionTypeString;
                                    if (j.CameFromWowRegistration)
                                    {
                                        s = s + " \tWow6432";
                                    }
                                    s = s + " \tName=" + j.ExtensionTypeOrGuid + " \tClsid=" + j.Clsid + " \tFile=" + j.filepath;
                                    lines.Add(s);
                                }
                            }
                        }
                        break;

                    // Fixable and unfixable control panel applets come from two separate lists.
                    // Both cases skip applets already in the manifest.
                    case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportFixable:
                        lines.Add("The following Control Panel Applet may be supported in the AppXManifest:");
                        foreach(AnalyzedControlPanelApplet ii in AnalyzedControlPanelApplet_IssueListFixable)
                        {
                            // Each line shows the applet's namespace guid and default name
                            // separated by a tab, for example "Name={guid} \tDefault=Settings".
                            if (!ii.IsInManifest)
                            {
                                string s = "Name=" + ii.NamespaceGuid + " \tDefault=" + ii.DefaultName;
                                lines.Add(s);
                            }
                        }
                        break;
                    // The unfixable list is formatted exactly like the fixable one. Only the
                    // header and the source list change.
                    case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportUnFixable:
                        lines.Add("The following Control Panel Applet are not supported in the AppXManifest:");
                        foreach(AnalyzedControlPanelApplet ii in AnalyzedControlPanelApplet_IssueListUnFixable)
                        {
                            if (!ii.IsInManifest)
                            {
                                string s = "Name=" + ii.NamespaceGuid + " \tDefault=" + ii.DefaultName;
                                lines.Add(s);
                            }
                        }
                        break;

                    // Each protocol gets one line. The extra detail depends on which kind of
                    // registration the analysis found.
                    case AnalyzedIssueType.IssueType_Protocol_NeedingManifestSupport:
                        lines.Add("The following Protocol Handlers are not published in the AppXManifest and need fixing:");
                        foreach (AnalyzedProtocol_EntryPoint ii in Analyzed_Protocol_IssueList)
                        {
                            string s = "protocol=" + ii.GetProtocolName;
                            // A Protocols-key registration wins and adds its CLSID and COM dll.
                            // Only when it is absent is the ProgId open command used. With neither
                            // present, the line is just "protocol=<name>".
                            if (ii.HasRegistry_ProtocolsProtocol)
                            {
                                s = s + " \tClsid=" + ii.Registry_ProtocolsProtocol_EntryPoint.Clsid;
                                s = s + " \tFile=" + ii.Registry_ProtocolsProtocol_EntryPoint.ComDll;
                            }
                            else
                            if (ii.HasRegistry_ProgIdProtocol)
                            {
                                s = s + " \tCommand=" + ii.Registry_ProgIdProtocol_EntryPoint.OpenCommandLine;
                            }
                            lines.Add(s);
                        }
                        break;

                    // Lists ingredient package names, one per line, with no indent.
                    case AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval:
                        lines.Add("The following files/folders in the package are unnecessary and suitable for removal:");

                        foreach (Ingredient item in AnalyzedFilesForRemoval)
                        {
                            lines.Add(item.PackageName);
                        }
                        break;

                    // The registry paths for removal are already strings, so they are written as
                    // they are.
                    case AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval:
                        lines.Add("The following registry items in the package are unnecessary and suitable for removal:");

                        foreach (string item in AnalyzedRegistryForRemoval)
                        {
                            lines.Add(item);
                        }
                        break;

                    // Each schema namespace is shown as "prefix:uri" from its Key and Value.
                    case AnalyzedIssueType.IssueType_UnnecessarySchemas_ForRemoval:
                        lines.Add("The following schema items in the package are unnecessary/incorrect and suitable for removal:");

                        foreach (NameSpace ns in AnalyzedSchemasForRemoval)
                        {
                            // A namespace with Key "desktop6" and its schema URI as Value prints
                            // as "desktop6:" followed by that URI.
                            lines.Add(ns.Key + ":" + ns.Value);
                        }
                        break;

                    // Folders taken from the Path variable that can go into LoaderSearchOrder,
                    // indented by six spaces.
                    case AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable:
                        lines.Add("The following folders were extracted from the Path variable and may require a LoaderSearchOrder manifest fix");
                        foreach (string s in AnalyzedPathToLoaderSearchOrderListFixable)
                        {
                            lines.Add("      " + s);
                        }
                        break;

                    // Two fixed explanatory lines come first, then the folders that were rejected
                    // as LoaderSearchOrder candidates.
                    case AnalyzedIssueType.IssueType_PathToLoaderSearchOrderUnFixable:
                        lines.Add("The captured Path variable contained all folders from the captured system's Path variable, not just those that were added.");
                        lines.Add("The following folders were added to the Path variable, but are not good candidates for LoaderSearchOrder manifest fix.");
                        foreach (string s in AnalyzedPathToLoaderSearchOrderListUnFixable)
                        {
                            lines.Add("      " + s);
                        }
                        break;

                    // Per process, lists the directories to add to LoaderSearchOrder, then a
                    // single optional explanation at the end.
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable:
                        string i1 = "The following processes might require LoaderSearchOrder manifest fix";
                        lines.Add(i1);
                        // wci1 and wwi1 keep the last non-null WhyInOptionalFixable seen across
                        // all processes. If several processes carry one, only the last text is
                        // printed, once, after the loop.
                        bool wci1 = false;
                        string wwi1 = null;
                        foreach(AnalyzedAppPath afir in Analyzed_AppPaths_Dll_IssueListFixable)
                        {
                            // A null reason leaves an earlier captured reason in place rather than
                            // clearing it.
                            if (afir.WhyInOptionalFixable != null)
                            {
                                wci1 = true;
                                wwi1 = afir.WhyInOptionalFixable;
                            }
                            lines.Add(afir.ExeName + " DirectoryCount=" + afir.GetCountOfDirectoriesToFix);
                            // Two passes over Directories: this one lists normal candidates, the
                            // next appends low-priority ones. Regular entries therefore always
                            // come before "(Low priority)" entries for the same exe. Both passes
                            // require the directory to be in the package and not already in
                            // LoaderSearchOrder.
                            foreach(AppPathDirectory apd in afir.Directories)
                            {
                                if (apd.IsCandidateForLSO && apd.IsInPackage && !apd.IsInLSO)
                                {
                                    lines.Add("\t" + apd.Directory);
                                }
                            }
                            // A directory flagged as both a candidate and a low-priority candidate
                            // would be printed twice, once in each pass.
                            foreach (AppPathDirectory apd in afir.Directories)
                            {
                                if (apd.IsLowPriorityCandidateForLSO && apd.IsInPackage && !apd.IsInLSO)
                                {
                                    lines.Add("\t" + apd.Directory + " (Low priority)");
                                }
                            }
                        }
                        // Placed after the loop so that the explanation is printed once, not
                        // repeated under each process.
                        if (wci1)
                        {
                            lines.Add(wwi1);
                        }
                        break;

                    // Classifies each directory by the first condition it fails, checked in this
                    // order: not in package, not a candidate, already present.
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable:
                        string i2 = "The following processes might require LoaderSearchOrder manifest fix, but there is a limit of only 5 slots available in the list.";
                        lines.Add(i2);
                        foreach (AnalyzedAppPath afir in Analyzed_AppPaths_Dll_IssueListUnFixable)
                        {
                            lines.Add(afir.ExeName + " DirectoryCount=" + afir.GetCountOfDirectoriesToFix);
                            foreach (AppPathDirectory apd in afir.Directories)
                            {
                                // The else-chain means a directory outside the package is reported
                                // only as NotInPackage, even if it also fails the later checks.
                                if (!apd.IsInPackage)
                                {
                                    lines.Add("\tNotInPackage: " + apd.Directory);
                                }
                                else
                                if (!apd.IsCandidateForLSO)
                                {
                                    lines.Add("\tNotACandidate: " + apd.Directory);
                                }
                                else
                                if (apd.IsInLSO)
                                {
                                    lines.Add("\tAlreadyPresent: " + apd.Directory);
                                }
                            }
                        }
                        break;

                    // Each exe is shown with its package-relative path after " --> ", in
                    // variablized form.
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable:
                        string i1b = "The following processes might need ExecutionAlias manifest fix";
                        lines.Add(i1b);
                        foreach (AnalyzedAppPath afir in Analyzed_AppPaths_Exe_IssueList)
                        {
                            lines.Add(afir.ExeName + " --> " + afir.VariablizedRelativePackagePath);
                        }
                        break;

                    // The unfixable ExecutionAlias case writes a reason line after each exe line,
                    // so every process takes two lines.
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasUnFixable:
                        string i2b = "The following processes might need ExecutionAlias manifest fix, but target is not in package, at least as specified";
                        lines.Add(i2b);
                        foreach (AnalyzedAppPath afir in Analyzed_AppPaths_Exe_IssueList)
                        {
                            lines.Add(afir.ExeName + " --> " + afir.VariablizedRelativePackagePath);
                            lines.Add("Reason not fixable: " + afir.WhyNotFixable);
                        }
                        break;

                    // One line per ETW manifest file, with the provider name appended when one was
                    // parsed.
                    case AnalyzedIssueType.IssueType_EventProvider_NeedingManifestSupport:
                        lines.Add("The following ETW Manifests were found");
                        foreach (AnalyzedEventHandlerManFile aehmf in Analyzed_EventHandlerManFile_IssueList)
                        {
                            string s = aehmf.ManFileNamePackage;
                            // Both Provider and Provider.Name are checked because either may be
                            // absent. Without them the line is just the .man file's package name.
                            if (aehmf.Provider != null && aehmf.Provider.Name != null)
                            {
                                s = s + " " + aehmf.Provider.Name;
                            }
                            lines.Add(s);
                        }
                        break;

                    // Registry firewall rules are split between this fixable case and the
                    // unfixable case by IsNotFixable. Both skip rules already in the manifest.
                    case AnalyzedIssueType.IssueType_AddFirewallRulesToManifest:
                        lines.Add("The following Firewall rules were found in the registry that may be fixed.");
                        foreach (AnalyzedFirewallRegistryRule afr in Analyzed_FirewallRegistryRule_IssueList)
                        {
                            // Only rules neither present in the manifest nor flagged unfixable are
                            // listed here.
                            if (!afr.IsInManifest && !afr.IsNotFixable)
                            {
                                string s = "Dir=" + afr.Dir;
                                s = s + " Protocol=" + afr.Protocol;
                                // Private and public profiles are independent flags. A rule for
                                // both gives "... Profile=Private Profile=Public", and a rule for
                                // neither gives no Profile part.
                                if (afr.ProfilePrivate)
                                {
                                    s = s + " Profile=Private";
                                }
                                if (afr.ProfilePublic)
                                {
                                    s = s + " Profile=Public";
                                }
                                // Port lists are added only when non-null and non-empty. A rule
                                // with LocalPorts "80,443" and no remote ports gives "...
                                // LocalPorts=80,443 Name=...".
                                if (afr.GetLocalPorts != null && afr.GetLocalPorts.Length > 0)
                                {
                                    s = s + " LocalPorts=" + afr.GetLocalPorts;
                                }
                                if (afr.GetRemotePorts != null && afr.GetRemotePorts.Length > 0)
                                {
                                    s = s + " RemotePorts=" + afr.GetRemotePorts;
                                }
                                s = s + " Name=" + afr.Name;
                                lines.Add(s);
                            }
                        }
                        break;

                    // Same line format as the fixable firewall case, filtered the opposite way on
                    // IsNotFixable, with " Why=<reason>" appended.
                    case AnalyzedIssueType.IssueType_AddFirewallRuleUnfixible:
                        lines.Add("The following Firewall rules were found in the registry but cannot be fixed.");
                        foreach (AnalyzedFirewallRegistryRule afr in Analyzed_FirewallRegistryRule_IssueList)
                        {
                            if (!afr.IsInManifest && afr.IsNotFixable)
                            {
                                string s = "Dir=" + afr.Dir;
                                s = s + " Protocol=" + afr.Protocol;
                                if (afr.ProfilePrivate)
                                {
                                    s = s + " Profile=Private";
                                }
                                if (afr.ProfilePublic)
                                {
                                    s = s + " Profile=Public";
                                }
                                if (afr.GetLocalPorts != null && afr.GetLocalPorts.Length > 0)
                                {
                                    s = s + " LocalPorts=" + afr.GetLocalPorts;
                                }
                                if (afr.GetRemotePorts != null && afr.GetRemotePorts.Length > 0)
                                {
                                    s = s + " RemotePorts=" + afr.GetRemotePorts;
                                }
                                s = s + " Name=" + afr.Name;
                                s = s + " Why=" + afr.WhyNotFixable;
                                lines.Add(s);
                            }
                        }
                        break;

                    // Firewall rules already in the manifest are grouped by executable, with each
                    // rule indented beneath its Executable line.
                    case AnalyzedIssueType.IssueType_RemoveFirewallRulesFromManifest:
                        lines.Add("The following Firewall rules were found in the AppXManifest to be removed.");
                        foreach (AnalyzedFirewallManifestRules afm in Analyzed_FirewallManifestRules_IssueList)
                        {
                            lines.Add("Executable=" + afm.MRules.Executable);
                            // Each rule shows direction and profile, then whichever of the four
                            // port bounds are set, in the order LocalMin, LocalMax, RemoteMin,
                            // RemoteMax.
                            foreach (FirewallRules_Rule rule in afm.MRules.FirewallRules_RuleList)
                            {
                                string s = "    Direction=" + rule.Direction + " Profile=" + rule.Profile;
                                // Port bounds are optional. Only non-null ones are printed, so a
                                // single-port rule may show just LocalPortMin.
                                if (rule.LocalPortMin != null)
                                {
                                    s = s + " LocalPortMin=" + rule.LocalPortMin;
                                }
                                if (rule.LocalPortMax != null)
                                {
                                    s = s + " LocalPortMax=" + rule.LocalPortMax;
                                }
                                if (rule.RemotePortMin != null)
                                {
                                    s = s + " RemotePortMin=" + rule.RemotePortMin;
                                }
                                if (rule.RemotePortMax != null)
                                {
                                    s = s + " RemotePortMax=" + rule.RemotePortMax;
                                }
                                lines.Add(s);
                            }
                        }
                        break;

                    // Each manifest reference to a missing file is labelled as either a font file
                    // or a general file.
                    case AnalyzedIssueType.IssueType_MissingFile:
                        lines.Add("The following manifest entries reference files not in the ingredients and should be removed:");
                        foreach (AnalyzedMissingFile amf in Analyzed_MissingFiles)
                        {
                            if (amf.IsMissingFont)
                            {
                                lines.Add(" Missing font file: " + amf.FilePath);
                            }
                            else
                            {
                                lines.Add(" Missing file: " + amf.FilePath);
                            }
                        }
                        break;

                    // Every item in the list is shown with the target the shortcut resolves to,
                    // from GetEffectiveTarget. No filter is applied, unlike the URL case that
                    // reads the same list.
                    case AnalyzedIssueType.IssueType_ShortCut_LinkToMissingTarget:
                        lines.Add("The following shortcuts are linked to missing targets (possibly an exluded file):");
                        foreach (StartMenuItem item in AnalyzedShortcutsToMissingTargetList)
                        {
                            lines.Add(item.GetMenuItemName + " to target " + item.GetEffectiveTarget);
                        }
                        break;

                    // Lists the .pkgdef files by package-relative path, indented by four spaces.
                    case AnalyzedIssueType.IssueTypePkgDef:
                        lines.Add("The following files with file type extension .pkgdef were found.");
                        foreach(AnalyzedPkgDef apd in AnalyzedPkgDefList)
                        {
                            lines.Add("    " + apd.relativeFilePath);
                        }
                        break;

                    // Each detected script becomes one line made of optional "key=value " parts,
                    // each ending in a trailing space.
                    case AnalyzedIssueType.IssueTypeAppVScriptDetected:
                        lines.Add("App-V Scripts detected.  These must be dealt with manually.");
                        foreach (AnalyzedAppVScript aBson in AnalyzedAppVScriptList)
                        {
                            string i1r = "    ";
                            // Source and event type are mapped to fixed labels. A value with no
                            // matching case adds nothing, so such a line shows only the parts that
                            // follow.
                            switch (aBson.Source)
                            {
                                case AppVScriptSource.AppVManifestFile:
                                    i1r = i1r + "Source=AppVManifestFile ";
                                    break;

                                case AppVScriptSource.UserConfigFile:
                                    i1r = i1r + "Source=UserConfig ";
                                    break;

                                case AppVScriptSource.MachineConfigFile:
                                    i1r = i1r + "Source=MachineConfig ";
                                    break;
                            }

                            // A script that runs at process start would read "
                            // Source=UserConfig Event=StartProcess Path=\"...\" Arguments=\"...\"
                            // ".
                            switch (aBson.EventType)
                            {
                                case AppVScriptEventType.AddPackage:
                                    i1r = i1r + "Event=AddPackage ";
                                    break;

                                case AppVScriptEventType.ExitProcess:
                                    i1r = i1r + "Event=ExitProcess ";
                                    break;

                                case AppVScriptEventType.PublishPackage:
                                    i1r = i1r + "Event=PublishPackage ";
                                    break;

                                case AppVScriptEventType.RemovePackage:
                                    i1r = i1r + "Event=RemovePackage ";
                                    break;

                                case AppVScriptEventType.StartProcess:
                                    i1r = i1r + "Event=StartProcess ";
                                    break;

                                case AppVScriptEventType.StartVE:
                                    i1r = i1r + "Event=StartVE ";
                                    break;

                                case AppVScriptEventType.TerminateVE:
                                    i1r = i1r + "Event=TerminateVE ";
                                    break;

                                case AppVScriptEventType.UnpublishPackage:
                                    i1r = i1r + "Event=UnpublishPackage ";
                                    break;
                            }

                            // Path and arguments are quoted so that embedded spaces stay readable.
                            // A null value leaves its part out entirely.
                            if (aBson.Path != null)
                            {
                                i1r = i1r + "Path=\"" + aBson.Path + "\" ";
                            }

                            if (aBson.Arguments != null)
                            {
                                i1r = i1r + "Arguments=\"" + aBson.Arguments + "\" ";
                            }

                            lines.Add(i1r);
                        }
                        break;

                    // First pass: sets the runtime flags from the replaceable files. Second pass:
                    // writes one action line per flag group, so several files mapping to the same
                    // runtime give only one line.
                    case AnalyzedIssueType.IssueTypeVCRuntime:
                        foreach(AnalyzedVC_RuntimeFile aVCrt in AnalyzedVCRuntimeFileList)
                        {
                            // Each file is inspected inside its own try. An exception, for example
                            // from calling Equals on a null GetBitness, skips only that file, and
                            // the flags set by earlier files stay in place.
                            try
                            {
                                if (aVCrt.IsReplaceable)
                                {
                                    // Only the exact labels "32-bit" and "AnyCPU (prefer 32)"
                                    // count as 32-bit. Any other bitness string, including an
                                    // unlisted AnyCPU form, sets no flag at all.
                                    if (aVCrt.GetBitness.Equals("32-bit") || aVCrt.GetBitness.Equals("AnyCPU (prefer 32)"))
                                    {
                                        // The checks run in order, and the first match wins: null,
                                        // then "110", "120", "140", and otherwise "before". A
                                        // ReplaceWith containing "120" sets only the 120 flag, and
                                        // one with none of the three numbers is treated like null.
                                        if (aVCrt.ReplaceWith == null)
                                        {
                                            vc32runtime140before = true;
                                        }
                                        else
                                        if (aVCrt.ReplaceWith.Contains("110"))
                                        {
                                            // Matched by substring, so any ReplaceWith text
                                            // containing "110" lands here.
                                            vc32runtime110next = true;
                                        }
                                        else
                                        if (aVCrt.ReplaceWith.Contains("120"))
                                        {
                                            vc32runtime120next = true;
                                        }
                                        else
                                        if (aVCrt.ReplaceWith.Contains("140"))
                                        {
                                            vc32runtime140next = true;
                                        }
                                        else
                                        {
                                            vc32runtime140before = true;
                                        }
                                    }
                                    else
                                    if (aVCrt.GetBitness.Equals("64-bit") || aVCrt.GetBitness.Equals("AnyCPU (prefer 64)"))
                                    {
                                        // The 64-bit branch applies the same ordered
                                        // classification as the 32-bit branch, but sets the vc64
                                        // flags.
                                        if (aVCrt.ReplaceWith == null)
                                        {
                                            vc64runtime140before = true;
                                        }
                                        else
                                        if (aVCrt.ReplaceWith.Contains("110"))
                                        {
                                            vc64runtime110next = true;
                                        }
                                        else
                                        if (aVCrt.ReplaceWith.Contains("120"))
                                        {
                                            vc64runtime120next = true;
                                        }
                                        else
                                        if (aVCrt.ReplaceWith.Contains("140"))
                                        {
                                            vc64runtime140next = true;
                                        }
                                        else
                                        {
                                            vc64runtime140before = true;
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                        // This line and the closing tab reference are written even when no file
                        // was replaceable, in which case nothing appears between them.
                        lines.Add("The following actions will be performed by this fixup:");
                        // Bitness is merged here: a 32-bit 110 file and a 64-bit 110 file together
                        // produce a single dependency line. The non-short-circuit | gives the same
                        // result as || because both operands are plain locals.
                        if( vc32runtime110next | vc64runtime110next)
                        {
                            lines.Add("   Remove files from package and add PackageDependency for Microsoft.VCLibs.110.00.UWPDesktop.");
                        }
                        if (vc32runtime120next | vc64runtime120next)
                        {
                            lines.Add("   Remove files from package and add PackageDependency for Microsoft.VCLibs.120.00.UWPDesktop.");
                        }
                        if (vc32runtime140next | vc64runtime140next)
                        {
                            lines.Add("   Remove files from package and add PackageDependency for Microsoft.VCLibs.140.00.UWPDesktop.");
                        }
                        // Set by any replaceable file whose ReplaceWith is null or matches none of
                        // the known runtimes, on either bitness.
                        if (vc32runtime140before | vc64runtime140before)
                        {
                            lines.Add("   Remove files only.  No PackageDependency exists for older VC Runtimes.  Client systems would need native install of these VC Runtimes if removed.");
                        }
                        // Points to a separate tab for per-file detail, because this summary keeps
                        // only the flags and drops the file names.
                        lines.Add("See 'VC Runtimes' tab for detected file details.");
                        break;

                    // Fixed three-line explanation. No list is read.
                    case AnalyzedIssueType.IssueTypeVCRuntimeNewer:
                        lines.Add("The vendor added a newer version of VCRuntime files in private folders that are newer than the VCRuntimes placed in the SystemX## folders for the PSF.");
                        lines.Add("This may lead to a runtime issue or crash.");
                        lines.Add("The best solution is to use the optional fixup to remove VCRuntimes from the package, and then deploy the latest version to client systems externally.");
                        break;

                    // Lists each detected .NET dependency, then adds guidance lines chosen by the
                    // major versions seen.
                    case AnalyzedIssueType.IssueType_DotNetDepedenciesDetected:
                        lines.Add("The following .Net Runtimes may be needed to support this package:");
                        // flag_Microsoft marks framework-style versions. flag_DotNet and
                        // flag_MultipleDotNetSpread track runtime-style versions. Min and Max hold
                        // the range of those runtime versions only.
                        bool flag_Microsoft = false;
                        bool flag_DotNet = false;
                        bool flag_MultipleDotNetSpread = false;
                        Version MinnetVersion = null;
                        Version MaxnetVersion = null;
                        // Each issue.version must be non-null, because Major is read without a
                        // guard. Architecture tags and the in-package runtime note are appended in
                        // a fixed order.
                        foreach (AnalyzedDotNetDependency issue in AnalyzedDotNetDepedenciesDetectedList)
                        {
                            string s = "    " + issue.GetNamedVersion;
                            if (issue.x86)
                            {
                                s = s + " (x86)";
                            }
                            if (issue.x64)
                            {
                                s = s + " (x64)";
                            }
                            if (issue.isPartOfDotNetRuntime == true)
                            {
                                s = s + " - has .Net Runtime in package";
                            }
                            lines.Add(s);

                            // Majors 3 and anything above 4 count as runtime-style here. Majors 0,
                            // 1, 2 and 4 take the else branch and set flag_Microsoft.
                            if (issue.version.Major > 4 || issue.version.Major == 3)
                            {
                                // The second runtime-style entry sets the spread flag, even if its
                                // version equals the first. Versions 6.0 and 8.0 give Min 6.0 and
                                // Max 8.0.
                                if (flag_DotNet == true)
                                {
                                    flag_MultipleDotNetSpread = true;
                                }
                                else
                                    flag_DotNet = true;
                                // System.Version comparison operators keep the lowest and highest
                                // runtime-style versions. Null checks seed both values from the
                                // first entry.
                                if (MinnetVersion == null || MinnetVersion > issue.version)
                                {
                                    MinnetVersion = issue.version;
                                }
                                if (MaxnetVersion == null || MaxnetVersion < issue.version)
                                {
                                    MaxnetVersion = issue.version;
                                }
                            }
                            else
                            {
                                flag_Microsoft = true;
                            }
                        }
                        // Guidance lines are independent, so a package with both framework-style
                        // and runtime-style versions gets both lines.
                        if (flag_Microsoft)
                        {
                            lines.Add(".Net Frameworks are installed from Microsoft Downloads center or OS Optional Features.");
                        }
                        if (flag_DotNet)
                        {
                            lines.Add("DotNet Runtimes are framework packages. An example command to add would be 'winget install Microsoft.DotNet.DesktopRuntime.9.0'");
                        }
                        // Both bounds are non-null whenever the spread flag is set, because
                        // reaching it requires at least two runtime-style entries. With 6.0.0 and
                        // 8.0.1 the note ends "6.0.0 - 8.0.1 and not each version listed within
                        // that range."
                        if (flag_MultipleDotNetSpread)
                        {
                            lines.Add("Note: When multiple versions from.Net 5 and above appear, the client system will need a .Net Runtime version at or above the the latest version of that range " + MinnetVersion.ToString() + " - " + MaxnetVersion.ToString() + " and not each version listed within that range.");
                        }
                        break;

                    // Six fixed explanatory lines come first, then each dependency, then the
                    // framework and runtime hints.
                    case AnalyzedIssueType.IssueType_DotNetDesktopRuntimeRequiermentDetected:
                        lines.Add("Components from Windows App SDK were detected in the package.");
                        lines.Add("This means that the system where this package is installed needs a version of the .Net DotNetRuntime package.");
                        lines.Add("Unfortunately we cannot add this as a PackageDependency in the AppXManifest.");
                        lines.Add("The dependency must be manually applied to the client machine.");
                        lines.Add("We are currently unable to determine which Microsoft.DotNet.DesktopRuntime.* version that is required.");
                        lines.Add("Check vendor documentation, the app may prompt the user for the version needed also.");

                        // The split differs from the previous case: only majors 2 and 4 count as
                        // framework here. Every other major, 3 included, sets debugFlag, which
                        // adds the runtime package hint.
                        bool debugFlag = false;
                        bool frameworkFlag = false;
                        foreach (AnalyzedDotNetDependency issue in AnalyzedDotNetDepedenciesDetectedList)
                        {
                            string s = "    " + issue.GetNamedVersion;
                            lines.Add(s);
                            // For example, versions 4.8 and 6.0 set both flags, so both hint lines
                            // follow the list.
                            if (issue.version.Major == 2 || issue.version.Major == 4)
                            {
                                frameworkFlag = true;
                            }
                            else
                            {
                                debugFlag = true;
                            }
                        }
                        if (frameworkFlag)
                        {
                            lines.Add(".Net Frameworks are installed from Microsoft Downloads center or OS Optional Features.");
                        }
                        if (debugFlag)
                        {
                            lines.Add("DotNet Runtimes are framework packages. An example command to add would be 'winget install Microsoft.DotNet.DesktopRuntime.9.0'");
                        }
                        break;

                    // Each executable is shown with its detected type and package path, for
                    // example "    <type>: <path>".
                    case AnalyzedIssueType.IssueTypeUnsupportedExecutable:
                        lines.Add("Components won't run without an emulator like DosBox or on an ARM processor.");
                        foreach (AnalyzedUnsupportedExecutable aue in AnalyzedUnsupportedExecutableList)
                        {
                            lines.Add("    " + aue.Type + ": " + aue.GetPackagePath);
                        }
                        break;

                    // RunOnce entries are shown with hive, an optional WOW6432Node tag, and name
                    // and value.
                    case AnalyzedIssueType.IssueTypeRunOnceRegistryEntryNotSupportable:
                        lines.Add("RunOnce registry entries were captured but will never be run.");
                        foreach (AnalyzedRunOnceRegistryEntry ai in AnalyzedRunOnceRegistryEntryList)
                        {
                            string s = "    ";
                            s = s + "RunOnce ";
                            // IsLM selects HKLM, otherwise HKCU. A 32-bit machine entry reads "
                            // RunOnce HKLM Wow6432Node Name : Value".
                            if (ai.IsLM)
                            {
                                s = s + "HKLM ";
                            }
                            else
                            {
                                s = s + "HKCU ";
                            }
                            if (ai.IsWow)
                            {
                                s = s + "Wow6432Node ";
                            }
                            s = s + ai.ItemName + " : " + ai.ItemValue;
                            lines.Add(s);
                        }
                        break;

                    // Same layout as the RunOnce case. "Run     " is padded with spaces to the
                    // width of "RunOnce " so that lines from the two cases line up in columns.
                    case AnalyzedIssueType.IssueTypeRunRegistryEntryNotFixed:
                        lines.Add("Run registry entries were captured but will never be run.");
                        foreach (AnalyzedRunRegistryEntry ai in AnalyzedRunRegistryEntryList)
                        {
                            string s = "    ";
                            s = s + "Run     ";
                            if (ai.IsLM)
                            {
                                s = s + "HKLM ";
                            }
                            else
                            {
                                s = s + "HKCU ";
                            }
                            if (ai.IsWow)
                            {
                                s = s + "Wow6432Node ";
                            }
                            s = s + ai.ItemName + " : " + ai.ItemValue;
                            lines.Add(s);
                        }
                        break;

                    // Ingredients that could not be extracted from the package, by package name.
                    case AnalyzedIssueType.IssueType_BadOopsInPackage:
                        lines.Add("The following files could not be extracted from the package:");
                        foreach (Ingredient i in AnalyzedBadOppsInPackageList)
                        {
                            lines.Add("    " + i.PackageName);
                        }
                        break;

                    // Fixed placeholder line for a package with no open issues.
                    case AnalyzedIssueType.IssueType_PlaceholderForNoIssues:
                        lines.Add("No issues have been detected, or they have been addressed.");
                        break;

                    // No header is written. Only shortcuts that are both in the manifest and
                    // flagged with a bad lnk are listed, so an all-clear list gives no lines at
                    // all.
                    case AnalyzedIssueType.IssueType_BadLnk_Desktop7Shortcut:
                        foreach (AnalyzedDesktop7Shortcut aDs in Analyzed_Desktop7Shortcut_IssueList)
                        {
                            if (aDs.IsPresentInManifest && aDs.HasBadLnk)
                            {
                                lines.Add(" Desktop7:Shortcut has bad lnk " + aDs.GetRelativeShortcutPath);
                            }
                        }
                        break;

                    case AnalyzedIssueType.IssueType_SingleStartMenuHasFolder:
                        lines.Add("The original install used a folder in the start menu,but now there is just one shortcut.");
                        lines.Add("This fixup will remove the folder and move the shortcut to the root.");
                        break;

                    // No header is written. Lists only the duplicate shortcuts that are present in
                    // the manifest, by effective display name.
                    case AnalyzedIssueType.IssueType_ShortcutDuplication:
                        foreach (AnalyzedDesktop7Shortcut aDs in Analyzed_DuplicateShortcut_IssueList)
                        {
                            if (aDs.IsPresentInManifest)
                            {
                                lines.Add(" Desktop7:Shortcut has bad should be removed " + aDs.GetEffectiveDisplayName);
                            }
                        }
                        break;

                    // No header is written. Each missing empty folder is shown by its
                    // package-relative path with a one-space indent.
                    case AnalyzedIssueType.IssueType_MissingAppVEmptyFolders:
                        foreach(AnalyzedAppVEmptyFolder ae in AnalyzedAppVEmptyFolders_IssueList)
                        {
                            lines.Add(" "+ae.FolderPackageRelativePath);
                        }
                        break;

                    // Candidate paths, each indented by two spaces under a single header.
                    case AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder:
                        lines.Add("The following paths have dlls that should be added to the LoaderSearchOrderList");
                        foreach(string asLso in AnalyzedCandidateForLoaderSearchOrderList)
                        {
                            lines.Add("  " + asLso);
                        }
                        break;

                    // An entry may carry an item, a dItem, or both. Each non-null one adds a line
                    // with its lnk target path, so one entry can produce two lines.
                    case AnalyzedIssueType.IssueType_MissingStartupExtension:
                        lines.Add("The Desktop/Uap5 Extension StartupTask is needed for the app to automatically start upon login.");
                        foreach (AnalyzedShortcutNeedingStartupExtension i in Analyzed_ShortcutNeedingStartupExtension)
                        {
                            // Both fields are dereferenced through Lnkfile without a further
                            // check, so each non-null item is expected to carry a lnk file.
                            if (i.item != null)
                            {
                                lines.Add(" " + i.item.Lnkfile.TargetPath);
                            }
                            if (i.dItem != null)
                            {
                                lines.Add(" " + i.dItem.Lnkfile.TargetPath);
                            }
                        }
                        break;

                    // Fixed single line. The affected applications are not named.
                    case AnalyzedIssueType.IssueType_AddSplashScreen:
                        lines.Add("One or more applications in the AppXManifest are without SplashScreens.");
                        break;

                    // Walks the registration-free COM data four levels deep: analysis, component
                    // manifest, assembly file, then classes and type libraries. Each level prints
                    // only ids that are not yet in the AppXManifest.
                    case AnalyzedIssueType.IssueType_RegistrationFreeCom_NeedingManifestSupport:
                        lines.Add("One or more Registration Free COM objects are missing from AppXManifest.");
                        foreach (AnalyzedRegistrationFreeComs aanrf in Analyzed_RegistrationFreeComs_IssueList)
                        {
                            // Every component manifest prints its "From file" line, even if all
                            // its children are already in the manifest, so such a manifest appears
                            // with nothing under it.
                            foreach (RegistrationFreeCom.Component_Manifest acm in aanrf.ComponentManifests)
                            {
                                lines.Add("From file = " + acm.PackageRelativeFilename);
                                foreach (RegistrationFreeCom.AssemblyFile acf in acm.AssemblyFileList)
                                {
                                    lines.Add("  For assembly = " + acf.Name);
                                    foreach (RegistrationFreeCom.AssemblyFileComClass accc in acf.comclassList)
                                    {
                                        // A class needs a non-null clsid and no existing manifest
                                        // entry to be listed. Type libraries below use the same
                                        // two checks with tlbid.
                                        if (accc.clsid != null)
                                        {
                                            if (!accc.found_comclass_in_appxmanifest)
                                            {
                                                lines.Add("    CLSID = " + accc.clsid);
                                            }
                                        }
                                    }
                                    foreach (RegistrationFreeCom.AssemblyFileTypelib aift in acf.typelibList)
                                    {
                                        if (aift.tlbid != null)
                                        {
                                            if (!aift.found_typelib_in_appxmanifest)
                                            {
                                                lines.Add("    TypeLib = " + aift.tlbid);
                                            }
                                        }
                                    }
                                }
                                // Proxy stub classes sit on the component manifest, not the
                                // assembly file, so they follow all of that manifest's assemblies
                                // and share its indent.
                                foreach (RegistrationFreeCom.AssemblyFileComInterfaceProxyStubClass accipsc in acm.cominterfaceproxystubclassList)
                                {
                                    if (accipsc.Iid != null)
                                    {
                                        if (!accipsc.found_proxystub_in_appxmanifest)
                                        {
                                            lines.Add("    ProxyInterface = " + accipsc.Iid);
                                        }
                                    }
                                }
                                // External proxy stubs print with the same "ProxyInterface ="
                                // label, so the output does not separate the two kinds.
                                foreach (RegistrationFreeCom.AssemblyFileComInterfaceExternalProxyStubClass accipsc in acm.cominterfaceexternalproxystubclassList)
                                {
                                    if (accipsc.Iid != null)
                                    {
                                        if (!accipsc.found_proxystub_in_appxmanifest)
                                        {
                                            lines.Add("    ProxyInterface = " + accipsc.Iid);
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    // Unlike most cases, the header is written only when there are candidates, so
                    // an empty list gives no lines from this case.
                    case AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias:
                        if (AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList.Count > 0)
                        {
                            lines.Add("The following Exe files are candidates for ExecutionAlias:");
                            foreach (Ingredient ingredient in AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList)
                            {
                                lines.Add("   " + ingredient.PackageName);
                            }
                        }
                        break;

                    // The header is always written. Details follow only when
                    // Analyzed_InternalAppInstaller_Issue is set.
                    case AnalyzedIssueType.IssueType_HasInternalAppInstallerSetting:
                        lines.Add("An AppInstaller update setting is present inside the package/Manifest. This may be removed.");
                        // A null issue object leaves just the header. The trailing fixup note also
                        // depends on this check, because it sits inside the block.
                        if (Analyzed_InternalAppInstaller_Issue != null)
                        {
                            if (Analyzed_InternalAppInstaller_Issue.EffectiveUpdateUri != null)
                            {
                                lines.Add("   URI=" + Analyzed_InternalAppInstaller_Issue.EffectiveUpdateUri);
                            }
                            // Update interval, activation blocking and prompt are shown only under
                            // OnLaunch, and each only when non-null.
                            if (Analyzed_InternalAppInstaller_Issue.OnLaunchPresent)
                            {
                                lines.Add("   OnLaunch setting is present.");
                                if (Analyzed_InternalAppInstaller_Issue.UpdateHours != null)
                                {
                                    lines.Add("      TimeBetweenUpdates=" + Analyzed_InternalAppInstaller_Issue.UpdateHours + " hours.");
                                }
                                if (Analyzed_InternalAppInstaller_Issue.UpdateBlocksActivation != null)
                                {
                                    lines.Add("      UpdateBlocksActivation? " + Analyzed_InternalAppInstaller_Issue.UpdateBlocksActivation);
                                }
                                if (Analyzed_InternalAppInstaller_Issue.UpdateShowPrompt != null)
                                {
                                    lines.Add("      Show prompt on update? " + Analyzed_InternalAppInstaller_Issue.UpdateShowPrompt);
                                }
                            }
                            if (Analyzed_InternalAppInstaller_Issue.ForceUpdateFromAnyVersion != null)
                            {
                                lines.Add("   Force update from any version? " + Analyzed_InternalAppInstaller_Issue.ForceUpdateFromAnyVersion);
                            }
                            // Written whenever the issue object exists, even if none of the
                            // optional settings above was printed.
                            lines.Add("This fixup will remove the setting from the AppXManifest to prevent automatic updates.  It does not touch the file.");

                        }
                        break;
                    // With a null issue object this case writes nothing, unlike the setting case,
                    // which always writes its header.
                    case AnalyzedIssueType.IssueType_HasInternalAppInstallerFile:
                        if (Analyzed_InternalAppInstaller_Issue != null)
                        {
                            lines.Add("An AppInstaller file is present inside the package with file path=" + Analyzed_InternalAppInstaller_Issue.RelativePath);
                            lines.Add("It is only used if there is a setting referencing the file in the AppXManifest.");
                            // A referenced file gets manual guidance plus the same settings
                            // breakdown as the setting case. An unreferenced file gets one line
                            // saying its settings are not in effect.
                            if (Analyzed_InternalAppInstaller_Issue.IsPresentInManifest)
                            {
                                lines.Add("It is also referenced in the AppXManifest.");
                                lines.Add("We are not providing an automated fix for this issue at this time, but you may choose to disable the updates by performing one of these steps:");
                                lines.Add("   Go to the C.Files tab, right click Edit the file, removing the updater elements.");
                                lines.Add("   Go to the AppXManifest and remove the 'uap:AutoUpdate' element under 'Properties'; there is an Optional fixup to do this for you.");
                                lines.Add("The settings that affect updates in this file are as follows:");

                                if (Analyzed_InternalAppInstaller_Issue.EffectiveUpdateUri != null)
                                {
                                    lines.Add("   URI=" + Analyzed_InternalAppInstaller_Issue.EffectiveUpdateUri);
                                }
                                if (Analyzed_InternalAppInstaller_Issue.OnLaunchPresent)
                                {
                                    lines.Add("   OnLaunch setting is present.");
                                    if (Analyzed_InternalAppInstaller_Issue.UpdateHours != null)
                                    {
                                        lines.Add("      TimeBetweenUpdates=" + Analyzed_InternalAppInstaller_Issue.UpdateHours + " hours.");
                                    }
                                    if (Analyzed_InternalAppInstaller_Issue.UpdateBlocksActivation != null)
                                    {
                                        lines.Add("      UpdateBlocksActivation? " + Analyzed_InternalAppInstaller_Issue.UpdateBlocksActivation);
                                    }
                                    if (Analyzed_InternalAppInstaller_Issue.UpdateShowPrompt != null)
                                    {
                                        lines.Add("      Show prompt on update? " + Analyzed_InternalAppInstaller_Issue.UpdateShowPrompt);
                                    }
                                }
                                if (Analyzed_InternalAppInstaller_Issue.ForceUpdateFromAnyVersion != null)
                                {
                                    lines.Add("   Force update from any version? " + Analyzed_InternalAppInstaller_Issue.ForceUpdateFromAnyVersion);
                                }
                            }
                            else
                            {
                                // Nothing more is printed for an unreferenced file, because its
                                // settings do not apply.
                                lines.Add("This file is NOT currently referenced in the AppXManifest, and therefore any settings present are not in effect.");
                            }
                        }
                        break;

                    // Lists the services whose arguments will be rewritten, by Name, indented by
                    // three spaces.
                    case AnalyzedIssueType.IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment:
                        lines.Add("This option will parse the registry style variable and change the AppXManifest entry using a package relative path.");
                        foreach (Service service in Analyzed_d6Service)
                        {
                            lines.Add("   " + service.Name);
                        }
                        break;

                    // Executables that need the restricted capability are listed between a header
                    // and two fixed note lines.
                    case AnalyzedIssueType.IssueType_UiAccessDetected:
                        lines.Add("This fix will add the restricted capability 'uiAccess' to the manifest, needed for the following exe files:");
                        foreach (AnalyzedFileWithUiAccess fwua in AnalyzedFileWithUiAccessList)
                        {
                            lines.Add("    " + fwua.ingredient.PackageName);
                        }
                        lines.Add("NOTE: Manual package manipulation may be required to cause the exe to be started using native pathing.");
                        lines.Add("      See info button on recommended fix for more information.");

                        break;

                    // Each FTA default being restored is shown as its extension and the file path
                    // with arguments.
                    case AnalyzedIssueType.IssueType_IncorrectFTADefault:
                        lines.Add("This fix will restore the following FTA Shell Integrations with Verbs to be defined, but without being the default.");
                        foreach (AnalyzedFtaShellInCorrectlySetDefault aFt in FTA_AnalyzedRegistryFTAShellInCorrectlySetDefaultList)
                        {
                            lines.Add("    " + aFt.registryEntryPoint.shellEntryPoint.DotExt+ " for " + aFt.registryEntryPoint.shellEntryPoint.filepathandarguments);
                        }
                        break;

                    // Fixed three-line explanation. No list is read.
                    case AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations:
                        lines.Add("The application is registering some COM CLSID and/or Interfaces that point to msvbvm60.dll");
                        lines.Add("This file is part of the native OS and not part of the package, preventing the registration in the AppXManifest");
                        lines.Add("The fix will be to add the file into the package, allowing the other registrations to complete.");
                        break;

                    // Type libraries are split between this case and the unfixable case by
                    // IsNotFixable. Entries already in the manifest are skipped in both.
                    case AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable:
                        lines.Add("This fix will add the following TypeLibs to the AppXManifest.");
                        foreach (AnalyzedComTypelib aCt in AnalyzedTypeLibList)
                        {
                            // A listed entry reads "    {guid} [\tWow6432] \tVersion=...
                            // [\tWin32=...] [\tWin64=...]". Each path is shown only when non-null,
                            // so a 32-bit-only library shows Win32 alone.
                            if (!aCt.IsPresentInManifest && !aCt.IsNotFixable)
                            {
                                string s = "    " + aCt.TypelibGuid;
                                if (aCt.IsFromWowRegistration)
                                {
                                    s = s + " \tWow6432";
                                }
                                s = s + " \tVersion=" + aCt.Version;
                                if (aCt.Win32Path != null)
                                {
                                    s = s + " \tWin32=" + aCt.Win32Path;
                                }
                                if (aCt.Win64Path != null)
                                {
                                    s = s + " \tWin64=" + aCt.Win64Path;
                                }
                                lines.Add(s);
                            }
                        }
                        break;

                    // Reads two lists, AppX files then MSIX files, and writes their package paths
                    // between fixed explanatory lines.
                    case AnalyzedIssueType.IssueType_MSIXAPPX_FileDetectedInPackage:
                        lines.Add("The following AppX/Msix files were detected in the package.");
                        lines.Add("This indicates that the original installer may have installed them (and contents were likely excluded), or.");
                        lines.Add("the app intends to install them at runtime.  Neither of these work.");
                        foreach (AnalyzedAppXMsixFileInPackage aafip in AnalyzedAppXMsixFilesInPackageLists.AnalyzedAppXFileInPackageList)
                        {
                            lines.Add(aafip.PackagePath);
                        }
                        foreach (AnalyzedAppXMsixFileInPackage aafip in AnalyzedAppXMsixFilesInPackageLists.AnalyzedMsixFileInPackageList)
                        {
                            lines.Add(aafip.PackagePath);
                        }
                        lines.Add("These are often modern extensions replacing the older extensions that apps used to use.");
                        lines.Add("It may be possible for you to manually bring content from those packages AppXManifest.xml files into this one.");
                        lines.Add("You may also need to bring along a file if the content requires it.");
                        break;

                    // Same layout as the fixable type library case, reading the same list with the
                    // opposite IsNotFixable filter.
                    case AnalyzedIssueType.IssueType_ComTypelibLackingManifestRegistrationUnFixable:
                        lines.Add("Unable to fix the following TypeLibs because of incomplete original registration or missing file.");
                        foreach (AnalyzedComTypelib aCt in AnalyzedTypeLibList)
                        {
                            if (!aCt.IsPresentInManifest && aCt.IsNotFixable)
                            {
                                string s = "    " + aCt.TypelibGuid;
                                if (aCt.IsFromWowRegistration)
                                {
                                    s = s + " \tWow6432";
                                }
                                s = s + " \tVersion=" + aCt.Version;
                                if (aCt.Win32Path != null)
                                {
                                    s = s + " \tWin32=" + aCt.Win32Path;
                                }
                                if (aCt.Win64Path != null)
                                {
                                    s = s + " \tWin64=" + aCt.Win64Path;
                                }
                                lines.Add(s);
                            }
                        }
                        break;

                    // One line per ProgId, with " \tfor clsid: <clsid>" added when a CLSID is
                    // known.
                    case AnalyzedIssueType.IssueType_ComProgIdNeedingManifestRegistrationFixable:
                        lines.Add("This fix will add the following Com ProgIds to the AppXManifest.");
                        foreach (AnalyzedComProgId aCp in AnalyzedFixable_Com_ProgIdRegistrations_IssueList)
                        {
                            string s = "    " + aCp.ProgId;
                            if (aCp.CLSID != null)
                            {
                                s = s + " \tfor clsid: " + aCp.CLSID;
                            }
                            lines.Add(s);
                        }
                        break;

                    // Like the fixable ProgId case but from the non-fixable list, with the reason
                    // appended after a tab when one is set. A fixed advice line follows the list.
                    case AnalyzedIssueType.IssueType_ComProgIdLackingManifestRegistrationUnFixable:
                        lines.Add("Unable to fix the following Com ProgIDs.");
                        foreach (AnalyzedComProgId aCp in AnalyzedNonfixable_Com_ProgIdRegistrations_IssueList)
                        {
                            string s = "    " + aCp.ProgId;
                            if (aCp.CLSID != null)
                            {
                                s = s + " \tfor clsid: " + aCp.CLSID;
                            }
                            if (aCp.WhyNotFixable != null)
                            {
                                s = s + " \t" + aCp.WhyNotFixable;
                            }
                            lines.Add(s);
                        }
                        // Written after the loop, so it appears once even when the list is empty.
                        lines.Add("     If any are not a 'incorrect format', it might be possible to fix these by adding the missing Com:ProgId entries to the AppXManifest, in the relevant ComServer element.");
                        break;

                    // Interfaces are split between this case and the unfixable case by
                    // IsNotFixable. Each listed interface is preceded by a whitespace-only
                    // separator line.
                    case AnalyzedIssueType.IssueType_ComInterfaceNeedingManifestRegistrationFixable:
                        lines.Add("This category covers COM Interfaces that are in the registry, but missing AppXManifest support.");
                        lines.Add("This fix will manufacture the following COM Interfaces by using a Universal Marshaller Proxy:");
                        foreach (AnalyzedComInterface acic in AnalyzedComInterfaceList)
                        {
                            // Entries already in the manifest or flagged unfixable are skipped.
                            // Everything else is shown with its guid, optional Wow6432 tag and
                            // version.
                            if (!acic.IsPresentInManifest && !acic.IsNotFixable)
                            {
                                lines.Add("      ");
                                string s = "    " + acic.InterfaceGuid;
                                if (acic.IsFromWowRegistration)
                                {
                                    s = s + " \tWow6432";
                                }
                                s = s + " \tVersion=" + acic.Version;
                                // Interfaces using the universal marshaller get a tag. Otherwise
                                // both proxy stub CLSIDs are shown, joined by " or ".
                                if (acic.IsProxy4Universal == true)
                                {
                                    s = s + " \tUniversalProxy";
                                }
                                else
                                {
                                    s = s + "\tProxy=" + acic.ProxyStubClsid + " or " + acic.ProxyStubClsid32;
                                }
                                lines.Add(s);
                            }
                        }
                        break;

                    // Each unfixable interface takes five lines: a separator, the guid line, the
                    // typelib, the proxy detail and the cause.
                    case AnalyzedIssueType.IssueType_ComInterfaceLackingManifestRegistrationUnFixable:
                        lines.Add("This category covers COM Interfaces that are in the registry, missing AppXManifest support, but cannot be fixed.");
                        lines.Add("The cause is often the vendor installer having incomplete or inaccurate registrations,");
                        lines.Add("but it may also indicate a partial capture of background update to the system or other application.");
                        lines.Add("The following COM Interfaces were found but cannot be added to the AppXManifest:");
                        foreach (AnalyzedComInterface acic in AnalyzedComInterfaceList)
                        {
                            if (!acic.IsPresentInManifest && acic.IsNotFixable)
                            {
                                lines.Add("      ");
                                string s = "    If=" + acic.InterfaceGuid;
                                if (acic.IsFromWowRegistration)
                                {
                                    s = s + " \tWow6432";
                                }
                                s = s + " \tVersion=" + acic.Version;
                                lines.Add(s);
                                lines.Add("      Typelib=" + acic.TypelibGuid);
                                // The same universal-versus-explicit proxy choice as the fixable
                                // case, but written as its own line instead of appended.
                                if (acic.IsProxy4Universal == true)
                                { lines.Add(" \tUniversalProxy requested"); }
                                else
                                {
                                    lines.Add("\tProxy=" + acic.ProxyStubClsid + " or " + acic.ProxyStubClsid32);
                                }
                                lines.Add("      CAUSE: " + acic.WhyNotFixable);
                            }
                        }
                        break;

                    // Each fixable CLSID block holds a flags line and a bitness/path line, then
                    // optional secondary, managed and ProgId/Typelib lines, ending with a CAUSE
                    // line for an exe used as InProcServer32.
                    case AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration:
                        lines.Add("The following COM Clsids are missing in the AppXManifest:");
                        foreach (AnalyzedClsid ac in AnalyzedFixable_Com_Registrations_IssueList)
                        {
                            // The first line opens with guid and quoted display name, followed by
                            // role flags in a fixed order: Managed, InProcess32, InProcHandler,
                            // LocalServer, Service.
                            string s = "   " + ac.clsid_guid + " '" + ac.display_name + "'";

                            if (ac.IsManaged)
                            {
                                s = s + " Managed";
                            }
                            if (ac.isInProcess32)
                            {
                                s = s + " InProcess32";
                            }
                            if (ac.isInProcHandler)
                            {
                                s = s + " InProcHandler";
                            }
                            if (ac.isLocalServer)
                            {
                                s = s + " LocalServer";
                            }
                            if (ac.isService)
                            {
                                s = s + " Service";
                            }
                            // After the first line is added, s is reset to the seven-space indent
                            // so the second line starts aligned under the guid.
                            lines.Add(s); s = "       ";
                            if (ac.isWow)
                            {
                                s = s + " (32bit)";
                            }
                            else
                            {
                                s = s + " (64bit)";
                            }
                            if (ac.version != null)
                            {
                                s = s + " " + ac.version;
                            }
                            s = s + "  path=\"" + ac.filepath + "\"";
                            if (ac.localServerArgs != null)
                            {
                                s = s + " args='" + ac.localServerArgs + "'";
                            }
                            // In this case " w/Programable" is appended to every second line with
                            // no condition. The non-fixable case appends it only when
                            // ac.programable is set.
                            s = s + " w/Programable";
                            if (ac.elevation)
                            {
                                s = s + " w/Elevation";
                            }
                            lines.Add(s);

                            // A secondary entry, when present, adds its own bitness/path line with
                            // the same indent, so both views of one CLSID can be listed.
                            if (ac.SecondaryAcidEntry != null)
                            {
                                s = "       ";
                                if (ac.SecondaryAcidEntry.isWow)
                                {
                                    s = s + " (32bit)";
                                }
                                else
                                {
                                    s = s + " (64bit)";
                                }
                                if (ac.SecondaryAcidEntry.version != null)
                                {
                                    s = s + " " + ac.SecondaryAcidEntry.version;
                                }

                                s = s + "  \"" + ac.SecondaryAcidEntry.filepath + "\"";
                                s = s + " w/Programable";
                                if (ac.SecondaryAcidEntry.elevation)
                                {
                                    s = s + " w/Elevation";
                                }
                                lines.Add(s);
                            }

                            // Each managed field goes on its own indented line and is skipped when
                            // null, so a managed class with only an assembly name adds one line.
                            if (ac.IsManaged)
                            {
                                if (ac.managedAssembly != null)
                                {
                                    s = "       ";
                                    s = s + " Assembly=" + ac.managedAssembly;
                                    lines.Add(s);
                                }
                                if (ac.managedCodebase != null)
                                {
                                    s = "       ";
                                    s = s + " Codebase=" + ac.managedCodebase;
                                    lines.Add(s);
                                }
                                if (ac.managedRuntimeVersion != null)
                                {
                                    s = "       ";
                                    s = s + " Runtime=" + ac.managedRuntimeVersion;
                                    lines.Add(s);
                                }
                                if (ac.managedClass != null)
                                {
                                    s = "       ";
                                    s = s + " Class=" + ac.managedClass;
                                    lines.Add(s);
                                }
                            }
                            // Secondary managed details are written under a "Secondary:" label and
                            // indented three extra spaces to set them apart from the primary
                            // entry.
                            if (ac.SecondaryAcidEntry != null)
                            {
                                if (ac.SecondaryAcidEntry.IsManaged)
                                {
                                    s = "       Secondary:";
                                    lines.Add(s);

                                    if (ac.SecondaryAcidEntry.managedAssembly != null)
                                    {
                                        s = "          ";
                                        s = s + " Assembly=" + ac.SecondaryAcidEntry.managedAssembly;
                                        lines.Add(s);
                                    }
                                    if (ac.SecondaryAcidEntry.managedCodebase != null)
                                    {
                                        s = "          ";
                                        s = s + " Codebase=" + ac.SecondaryAcidEntry.managedCodebase;
                                        lines.Add(s);
                                    }
                                    if (ac.SecondaryAcidEntry.managedRuntimeVersion != null)
                                    {
                                        s = "          ";
                                        s = s + " Runtime=" + ac.SecondaryAcidEntry.managedRuntimeVersion;
                                        lines.Add(s);
                                    }
                                    if (ac.SecondaryAcidEntry.managedClass != null)
                                    {
                                        s = "          ";
                                        s = s + " Class=" + ac.SecondaryAcidEntry.managedClass;
                                        lines.Add(s);
                                    }
                                }
                            }
                            // ProgId and Typelib share one line. The check below drops it when
                            // both are null, so no whitespace-only line is written.
                            s = "       ";
                            if (ac.progId != null)
                            {
                                s = s + " ProgId=" + ac.progId;
                            }
                            if (ac.typelib != null)
                            {
                                s = s + " Typelib=" + ac.typelib;
                            }
                            // For example, a ProgId only gives "        ProgId=App.Object". With
                            // neither value set, the line is skipped.
                            if (ac.progId != null || ac.typelib != null)
                            {
                                lines.Add(s);
                            }
                            // Marks registrations where InProcServer32 points at an exe.
                            if (ac.isInProcess32WithExe)
                            {
                                lines.Add("       CAUSE: Regstered EXE file for InProcServer32 loading.");
                            }
                        }
                        // Written after the loop to note the ordering relative to shell-extension
                        // fixes, which also register COM.
                        lines.Add("This item should be done after processing missing extensions that use COM such as shell extensions.");
                        break;

                    // A compact form: one line per CLSID with guid, display name, then ProgId and
                    // Typelib when present. The seven-space gap is added inside the line, not as
                    // an indent.
                    case AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation:
                        lines.Add("The following COM Clsids are missing in the AppXManifest:");
                        foreach (AnalyzedClsid ac in AnalyzedFixable_Com_And_ProgId_AntiDisRegardation_IssueList)
                        {
                            string s = "   " + ac.clsid_guid + " '" + ac.display_name + "'";
                            s = s + "       ";
                            if (ac.progId != null)
                            {
                                s = s + " ProgId=" + ac.progId;
                            }
                            if (ac.typelib != null)
                            {
                                s = s + " Typelib=" + ac.typelib;
                            }
                            lines.Add(s);
                        }
                        break;

                    // Five fixed explanatory lines come first. Each non-fixable CLSID is then
                    // shown as a block that begins with a whitespace-only separator line.
                    case AnalyzedIssueType.IssueType_ComClsidLackingManifestRegistration:
                        lines.Add("This category covers COM Clsids that are in the registry, missing AppXManifest support, but cannot be fixed.");
                        lines.Add("The cause is sometimes the vendor installer placing incomplete or incorrect registrations.");
                        lines.Add("This may be due to changes over time, coding mistakes, or not following documentation.");
                        lines.Add("It may also be intended things such as an AppId back-reference or non-COM usage.");
                        lines.Add("But it may also indicate a partial capture of background update to the system or other application.");
                        lines.Add("The following COM Clsids cannot be added to the AppXManifest:");
                        foreach (AnalyzedClsid ac in AnalyzedNonfixable_Com_Registrations_IssueList)
                        {
                            lines.Add("       ");
                            // The path comes from GetFilePath, not the filepath field used by the
                            // fixable case. Local server arguments are appended in double quotes
                            // when present.
                            string s = "   " + ac.clsid_guid + " '" + ac.display_name + "' path=\"" + ac.GetFilePath + "\"";
                            if (ac.localServerArgs != null)
                            {
                                s = s + " args=\""+ ac.localServerArgs+"\"";
                            }
                            lines.Add(s);
                            s = "       ";
                            if (ac.version != null)
                            {
                                s = s + " " + ac.version;
                            }
                            if (ac.isWow)
                            {
                                s = s + " (32bit)";
                            }
                            else
                            {
                                s = s + " (64bit)";
                            }
                            // Managed classes show only the in-process role flags. Unmanaged
                            // classes also show LocalServer, Service and ControlPanelApplet.
                            if (ac.IsManaged)
                            {
                                s = s + " Managed";
                                if (ac.isInProcess32)
                                {
                                    s = s + " InProcess32";
                                }
                                if (ac.isInProcHandler)
                                {
                                    s = s + " InProcHandler";
                                }
                            }
                            else
                            {
                                if (ac.isInProcess32)
                                {
                                    s = s + " InProcess32";
                                }
                                if (ac.isInProcHandler)
                                {
                                    s = s + " InProcHandler";
                                }
                                if (ac.isLocalServer)
                                {
                                    s = s + " LocalServer";
                                }
                                if (ac.isService)
                                {
                                    s = s + " Service";
                                }
                                if (ac.isControlPanelApplet)
                                {
                                    s = s + " ControlPanelApplet";
                                }
                            }
                            // Here Programable and Elevation are each appended only when their
                            // flags are set.
                            if (ac.programable)
                            {
                                s = s + " w/Programable";
                            }
                            if (ac.elevation)
                            {
                                s = s + " w/Elevation";
                            }
                            lines.Add(s);
                            if (ac.IsManaged)
                            {
                                if (ac.managedAssembly != null)
                                {
                                    s = "       ";
                                    s = s + " Assembly=" + ac.managedAssembly;
                                    lines.Add(s);
                                }
                                if (ac.managedCodebase != null)
                                {
                                    s = "       ";
                                    s = s + " Codebase=" + ac.managedCodebase;
                                    lines.Add(s);
                                }
                                if (ac.managedRuntimeVersion != null)
                                {
                                    s = "       ";
                                    s = s + " Runtime=" + ac.managedRuntimeVersion;
                                    lines.Add(s);
                                }
                                if (ac.managedClass != null)
                                {
                                    s = "       ";
                                    s = s + " Class=" + ac.managedClass;
                                    lines.Add(s);
                                }
                            }
                            s = "       ";
                            if (ac.progId != null)
                            {
                                s = s + " ProgId=" + ac.progId;
                            }
                            if (ac.typelib != null)
                            {
                                s = s + " Typelib=" + ac.typelib;
                            }
                            if (ac.progId != null || ac.typelib != null)
                            {
                                lines.Add(s);
                            }
                            // Control panel applet registrations add a line with each of
                            // ApplicationName, Category and TasksFileUrl that is non-null. Each of
                            // the first two ends with a space. With all three null, only the
                            // indent is written.
                            if (ac.isControlPanelApplet)
                            {
                                s = "       ";
                                if (ac.ControlPanelApplicationName != null)
                                {
                                    s = s + "ApplicationName=" + ac.ControlPanelApplicationName +" ";
                                }
                                if (ac.ControlPanelCategory != null)
                                {
                                    s = s + "Category=" + ac.ControlPanelCategory +" ";
                                }
                                if (ac.ControlPanelTasksFileUrl != null)
                                {
                                    s = s + "TasksFileUrl=" + ac.ControlPanelTasksFileUrl;
                                }
                                lines.Add(s);

                            }
                            // Every block ends with exactly one CAUSE line: fixed text for an exe
                            // used as InProcServer32, otherwise WhyNotFixable.
                            if (ac.isInProcess32WithExe)
                            {
                                lines.Add("       CAUSE: Regstered EXE file for InProcServer32 loading.");
                            }
                            else
                            {
                                lines.Add("       CAUSE: " + ac.WhyNotFixable);
                            }
                        }
                        break;

                    // Uses the fixable CLSID block layout but reads the InProcServer-with-exe list
                    // and ends without a per-entry CAUSE line.
                    case AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer:
                        lines.Add("The following COM CLSIDs are registered via InProcServer32 but are EXE and should be fixed:");
                        foreach (AnalyzedClsid ac in AnalyzedFixable_Com_InProcServerWith_Exe_IssueList)
                        {
                            string s = "   " + ac.clsid_guid + " '" + ac.display_name + "'";
                            if (ac.IsManaged)
                            {
                                s = s + " Managed";
                            }
                            if (ac.isInProcess32)
                            {
                                s = s + " InProcess32";
                            }
                            if (ac.isInProcHandler)
                            {
                                s = s + " InProcHandler";
                            }
                            if (ac.isLocalServer)
                            {
                                s = s + " LocalServer";
                            }
                            if (ac.isService)
                            {
                                s = s + " Service";
                            }
                            lines.Add(s);
                            s = "       ";
                            if (ac.isWow)
                            {
                                s = s + " (32bit)";
                            }
                            else
                            {
                                s = s + " (64bit)";
                            }
                            if (ac.version != null)
                            {
                                s = s + " " + ac.version;
                            }
                            // The path is quoted without the "path=" label used in the fixable
                            // CLSID case.
                            s = s + "  \"" + ac.filepath + "\"";
                            s = s + " w/Programable";
                            if (ac.elevation)
                            {
                                s = s + " w/Elevation";
                            }
                            lines.Add(s);

                            if (ac.SecondaryAcidEntry != null)
                            {
                                s = "       ";
                                if (ac.SecondaryAcidEntry.isWow)
                                {
                                    s = s + " (32bit)";
                                }
                                else
                                {
                                    s = s + " (64bit)";
                                }
                                if (ac.SecondaryAcidEntry.version != null)
                                {
                                    s = s + " " + ac.SecondaryAcidEntry.version;
                                }
                                s = s + "  \"" + ac.SecondaryAcidEntry.filepath + "\"";
                                s = s + " w/Programable";
                                if (ac.SecondaryAcidEntry.elevation)
                                {
                                    s = s + " w/Elevation";
                                }
                                lines.Add(s);
                            }
                            if (ac.IsManaged)
                            {
                                if (ac.managedAssembly != null)
                                {
                                    s = "       ";
                                    s = s + " Assembly=" + ac.managedAssembly;
                                    lines.Add(s);
                                }
                                if (ac.managedCodebase != null)
                                {
                                    s = "       ";
                                    s = s + " Codebase=" + ac.managedCodebase;
                                    lines.Add(s);
                                }
                                if (ac.managedRuntimeVersion != null)
                                {
                                    s = "       ";
                                    s = s + " Runtime=" + ac.managedRuntimeVersion;
                                    lines.Add(s);
                                }
                                if (ac.managedClass != null)
                                {
                                    s = "       ";
                                    s = s + " Class=" + ac.managedClass;
                                    lines.Add(s);
                                }
                            }
                            if (ac.SecondaryAcidEntry != null)
                            {
                                if (ac.SecondaryAcidEntry.IsManaged)
                                {
                                    s = "       Secondary:";
                                    lines.Add(s);

                                    if (ac.SecondaryAcidEntry.managedAssembly != null)
                                    {
                                        s = "          ";
                                        s = s + " Assembly=" + ac.SecondaryAcidEntry.managedAssembly;
                                        lines.Add(s);
                                    }
                                    if (ac.SecondaryAcidEntry.managedCodebase != null)
                                    {
                                        s = "          ";
                                        s = s + " Codebase=" + ac.SecondaryAcidEntry.managedCodebase;
                                        lines.Add(s);
                                    }
                                    if (ac.SecondaryAcidEntry.managedRuntimeVersion != null)
                                    {
                                        s = "          ";
                                        s = s + " Runtime=" + ac.SecondaryAcidEntry.managedRuntimeVersion;
                                        lines.Add(s);
                                    }
                                    if (ac.SecondaryAcidEntry.managedClass != null)
                                    {
                                        s = "          ";
                                        s = s + " Class=" + ac.SecondaryAcidEntry.managedClass;
                                        lines.Add(s);
                                    }
                                }
                            }
                            s = "       ";
                            if (ac.progId != null)
                            {
                                s = s + " ProgId=" + ac.progId;
                            }
                            if (ac.typelib != null)
                            {
                                s = s + " Typelib=" + ac.typelib;
                            }
                            if (ac.progId != null || ac.typelib != null)
                            {
                                lines.Add(s);
                            }
                        }
                        break;

                    // Fixed three-line description of the dependency and capability the fix adds.
                    case AnalyzedIssueType.IssueType_WebView2RequiementDetected:
                        lines.Add("WebView2 was detected in the package.  This fix will add the following:");
                        lines.Add("\tAdd Package Dependency for Microsoft.Web.WebView2.0");
                        lines.Add("\tEnsure Package Capapility for InternetClient is expressed");
                        break;

                    // Executables needing Active Code Page support, by ingredient package name.
                    case AnalyzedIssueType.IssueType_ActiveCodePageNeedDetected:
                        lines.Add("The following Application Executables need Active Code Page support:");
                        foreach(AnalyzedActiveCodePage acp in AnalyzedActiveCodePage_IssueList)
                        {
                            lines.Add("    " + acp.ingredient.PackageName);
                        }
                        break;

                    // Fixed four-line explanation. No list is read.
                    case AnalyzedIssueType.IssueType_IsCandidateFor_InstalledLocationVirtualization:
                        lines.Add("Adding this to the manifest allows package configuration files to be created/updated without use of FRF/MFR.");
                        lines.Add("This option is intended for apps that write configuration data to the installation folder using the System.Configuration API.");
                        lines.Add("This virtualization feature is underdocumented by Microsoft, but might help apps that write their configuration using the System.Configuration API.");
                        lines.Add("This fix may be compatible with the FRF/MFR, but testing is advised.");
                        break;

                    // Each analyzed entry adds its own evidence lines, then three fixed lines
                    // follow. With several entries the evidence lines repeat once per entry.
                    case AnalyzedIssueType.IssueType_IsCandidateFor_DisableElectronSandbox:
                        foreach (AnalyzedElectron ae in Analyzed_Electrons)
                        {
                            if (ae.SquirrelDetected)
                            {
                                lines.Add("Evidence of Squirrel in the package indicates this is likely an Electron app.");
                            }
                            // The else is tied only to the ASAR check, so an entry with updater
                            // evidence but no ASAR files gets both the updater line and the
                            // "difficult to detect" line.
                            if (ae.ElectronAsarDetected)
                            {
                                lines.Add("Evidence of ASAR files in the package indicates that this is likely an Electron app.");
                            }
                            else
                            {
                                lines.Add("It is difficult to detect if an app is electron based, but it should have no impact to add this to non-Electron apps.");
                            }
                        }
                        // These lines come after the loop, so they appear even when
                        // Analyzed_Electrons is empty.
                        lines.Add("The fix adds a new environment variable to the package to disable the sandbox for Electron based apps.");
                        lines.Add("This fix requires the EnvVarFixup of the PSF to have been added previously.");
                        lines.Add("Electron based apps have their own sandbox which is incompatible with MSIX and should be disabled.");
                        break;

                    // Fixed text describing the debug level change from 2 to 4. The opposite case
                    // below describes going from 4 back to 2.
                    case AnalyzedIssueType.IssueType_EnablePsfRuntimeDebugging:
                        lines.Add("PsfDebugLevel is set to LogLevel_Launching (2) by default.");
                        lines.Add("This fix will increase the logging level to LogLevel_DebugIntermediate (4).");
                        break;

                    case AnalyzedIssueType.IssueType_DisablePsfRuntimeDebugging:
                        lines.Add("PsfDebugLevel is set to LogLevel_DebugIntermediate (4) currently.");
                        lines.Add("This fix will decrease the logging level back to the default value LogLevel_Launching (2).");
                        break;

                    // Single fixed line. The package's applications are not listed.
                    case AnalyzedIssueType.IssueType_DisableMultipleInstancesOnApps:
                        lines.Add("This fix will mark all applications to prevent the end-user from running a second instance while the first is running in the user session.");
                        break;

                    case AnalyzedIssueType.IssueType_TerminateChildren:
                        lines.Add("This fix will mark all applications in the package such that when the target application exits, all child apps are terminated.");
                        lines.Add("There is no warning dialog to the user, nor possibility to save any data in the child app.");
                        break;

                    // Fixed two-line description. No analysis data is read.
                    case AnalyzedIssueType.IssueType_IsCandidateFor_packageWriteRedirectionCompatibilityShim:
                        lines.Add("Adding this to the manifest allows package files to be updated without use of FRF/MFR.");
                        lines.Add("This does not apply to VFS\\AppData or VFS\\LocalAppData or VFS\\Common AppData.");
                        break;

                    // The two copy-dll cases are fixed text, each offered as an alternative to the
                    // other dll-loading fixes.
                    case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToSystemFolders:
                        lines.Add("Copying package dlls to the System32/SysWow64 folders is an alternative solution to dll not found issues.");
                        lines.Add("Do this instead of PSF DynamicLibraryFixup or LoaderSearchOrder.");
                        break;

                    case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToPkgRoot:
                        lines.Add("Copying package dlls to the package root folder is an alternative solution to dll not found issues.");
                        lines.Add("Only applicable when all dlls are same bitness; you may still want PSF DynamicLibraryFixup or LoaderSearchOrder.");
                        break;

                    // The capability cases write a fixed action line and a fixed reason line.
                    case AnalyzedIssueType.IssueType_IsCandidateFor_AllowElevation_Capability:
                        lines.Add("Add the 'Allow Elevation' capability to the manifest.");
                        lines.Add("Needed when the entry app is not elevated but want to launch an elevated child.");
                        break;

                    case AnalyzedIssueType.IssueType_AddCapability_InternetClient:
                        lines.Add("Add the 'Internet Client' capability to the manifest.");
                        lines.Add("Needed when the app uses WebView2 and other modern web APIs.");
                        break;

                    case AnalyzedIssueType.IssueType_AddCapability_InternetClientServer:
                        lines.Add("Add the 'Internet ClientServer' capability to the manifest.");
                        lines.Add("May be needed when the app includes it's own web server.");
                        break;

                    // The file-system and registry write-virtualization cases share their first
                    // three lines. Only the element and the exclusions differ.
                    case AnalyzedIssueType.IssueType_AddFileSystemWriteVirtualization:
                        lines.Add("Adds the VirtualizationManifestSchema to the list of referenced schemas and IgnorableNameapsces.");
                        lines.Add("Adds the unvirtualizaedResources restricted capability.");
                        lines.Add("Adds the desktop6:FileSystemWriteVirtualization element to Properties.");
                        lines.Add("Adds the FileSystemWriteVirtualization element to Properties.");
                        lines.Add("Adds the local and remote appdata folders as exclusions.");
                        break;

                    case AnalyzedIssueType.IssueType_AddRegistryWriteVirtualization:
                        lines.Add("Adds the VirtualizationManifestSchema to the list of referenced schemas and IgnorableNameapsces.");
                        lines.Add("Adds the unvirtualizaedResources restricted capability.");
                        lines.Add("Adds the desktop6:FileSystemWriteVirtualization element to Properties.");
                        lines.Add("Adds the RegistryWriteVirtualization element to Properties.");
                        lines.Add("Adds the Explorer\\ComDlg32 key as exclusion.");
                        break;

                    // Fixed explanation of update-while-in-use behavior. No list is read.
                    case AnalyzedIssueType.IssueType_AddUpdateWhileInUse:
                        lines.Add("If a package is updated while the user is running the app, the behavior changed in the 24h2 version of windows.");
                        lines.Add("The new behavior is that installation of a package update will be processed immediately, even if the app is in use.");
                        lines.Add("This means the running app will be terminated without notice to the user.");
                        lines.Add("The 25h2 OS version supports a new element, uap17:UpdateWhileInUse, which will cause the update to be deferred if in use.");
                        lines.Add("The new element is ignored on prior operating systems.");
                        break;

                    // The version is built from three fields as "major.minorUupdate". Major 1,
                    // minor 8 and update 301 give "1.8U301". AnalyzedJavaVersion must be non-null
                    // for this case.
                    case AnalyzedIssueType.IssueType_HasJava:
                        lines.Add("Java Version " + AnalyzedJavaVersion.majorVersion + "." + AnalyzedJavaVersion.minorVersion + "U" + AnalyzedJavaVersion.updateVersion + " detected.");
                        lines.Add("This fix is only available as part of adding the PSF with RegLegacyFixup to the package.");
                        break;

                    // Any issue type without its own label lands here and gets the same text as
                    // IssueTypeUnknown.
                    default:
                        lines.Add("Unknown.");
                        break;
                }
                // Applied after every case, so any issue type, including fixed-text ones, can end
                // with the not-fixable reason when the flag is set.
                if (IssueNotFixableAtCurrent)
                {
                    lines.Add("Overall, this issue is not fully fixable at this time. Reasons include: " + WhyIssueNotFixable);
                }
                // Returns the list built on this call. An issue type whose case wrote nothing,
                // with the flag unset, yields an empty list.
                return lines;
            }
        }
    }
}
