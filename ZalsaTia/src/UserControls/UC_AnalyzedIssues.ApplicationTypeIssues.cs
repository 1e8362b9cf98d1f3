/*
 * Applies fixes to one user control's analyzed packaging issues by editing the in-memory model of
 * Current_RepackageMsix, meaning its manifest objects, its PSF JSON configuration and its analysis
 * report. Each issue handler receives an AnalyzedIssue, works only while IssueFixed is false,
 * makes its edits, and then sets IssueFixed. Manifest handlers collect boolean flags while they
 * edit. They then pass those flags to the matching NameSpaceDefinitions.AddNamespaceIf_* calls,
 * together with the CfgDoNotChangePackageMinVersion setting. The flags only request a namespace
 * when a handler added something that needs it. A separate method sets a temporary licensing flag
 * once for an unlicensed product.
 */
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Uap17;
using RepackageMsix.IPackage.Virtualization;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;
using Application = RepackageMsix.IPackage.Foundation.Application;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UC_AnalyzedIssues.xaml.
    /// </summary>
    public partial class UC_AnalyzedIssues : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Assigns isTempLicensed at most once, and only when the product is not licensed. After
        /// that, the value is kept for the life of the control.
        /// </summary>
        public void TrySetTempLicensing()
        {
            // A licensed product never reaches the random draw, so isTempLicensed keeps whatever
            // value it already had.
            if (!isProductLicensed)
            {
                if (isTempLicensed == null)
                {
                    // Next(0, 10) returns 0 through 9. Values 5 to 9 give false and values 0 to 4
                    // give true, so each outcome takes five of the ten values.
                    if (new Random().Next(0, 10) > 4)
                    {
                        isTempLicensed = false;
                    }
                    else
                    {
                        isTempLicensed = true;
                    }
                }
            }
        }

        #region ApplicationType Determined Issue 

        /// <summary>
        /// Adds an UpdateWhileInUse property with the value "defer" to the manifest properties and
        /// records the change in the analysis report. Every path returns true. If the issue is
        /// already fixed, nothing is changed.
        /// </summary>
        private bool ProcessIssueType_AddUpdateWhileInUse_Issue(AnalyzedIssue boundItem)
        {
            bool success = true;
            bool will_uap17_namespace_be_added = false;
            // This guard stops a second call for the same issue from appending another
            // UpdateWhileInUse entry, because the list is appended to without checking what it
            // already holds.
            if (boundItem.IssueFixed == false)
            {
                // The returned report element is the parent for the detail entry written below, so
                // the fix is created before any detail is added.
                XmlElement analyzedFixesAppliedXmlElem_UpdateWhileInUse = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("UpdateWhileInUse", "Property added to package.");
                // A manifest without a Properties element gets an empty one, so that the list
                // access below has an object to work on.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties == null) Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties = new RepackageMsix.IPackage.Foundation.Properties(null);
                var new_updateWhileInUse = new UpdateWhileInUse() { Value = "defer" };
                Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap17_UpdateWhileInUseList.Add(new_updateWhileInUse);
                will_uap17_namespace_be_added = true;
                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(analyzedFixesAppliedXmlElem_UpdateWhileInUse, "AppXManifest", "Added with defer option.");
                // The flag is always true at this point, so the uap17 namespace is requested
                // whenever the property is added. The CfgDoNotChangePackageMinVersion setting is
                // passed through unchanged.
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap17(Current_RepackageMsix, will_uap17_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                boundItem.IssueFixed = true;
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Turns off file-system write virtualization for the package. It ensures the
        /// packageUnvirtualizedResources capability, sets the desktop6 property to "disabled", and
        /// excludes the LocalAppData and RoamingAppData known folders. It also switches any
        /// matching PSF MFR redirections to "local". It returns the IssueFixed value, which is true
        /// after a successful pass and unchanged on a repeat call.
        /// </summary>
        public bool ProcessIssueAddFileSystemWriteVirtualization(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed == false)
            {
                bool will_desktop6_namespace_be_added = false;
                bool will_rescap_namespace_be_added = false;
                bool will_virtualization_namespace_be_added = true;
                // A missing Capabilities element is created first, because both the capability
                // lookup and the capability add need it.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new RepackageMsix.IPackage.Foundation.Capabilities(null); }
                // The capability is added only when it is absent. The rescap namespace is
                // requested only in that case, so an existing declaration is left untouched.
                if (!Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_packageUnvirtualizedResources())
                {
                    will_rescap_namespace_be_added = true;
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_packageUnvirtualizedResources();
                    boundItem.AnalyzedWriteVirtualizationState.UnvirtualizedResourcesCapabilityInManifest = true;
                }

                // Properties must exist before the desktop6 and virtualization values below are
                // written into it.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties = new RepackageMsix.IPackage.Foundation.Properties(null); }
                // The analyzed state is a three-way value. Null means the attribute was not in the
                // manifest, so it is added and the desktop6 namespace is requested. False means it
                // was present but not disabled, so only the value changes. True means nothing to
                // do.
                if (boundItem.AnalyzedWriteVirtualizationState.Desktop6_FileSystemWriteVirtualization == null)
                {
                    will_desktop6_namespace_be_added = true;
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_FileSystemWriteVirtualization = "disabled";
                    boundItem.AnalyzedWriteVirtualizationState.Desktop6_FileSystemWriteVirtualization = true;
                }
                else
                {
                    // The attribute already exists in this branch, so
                    // will_desktop6_namespace_be_added stays false and no namespace is requested
                    // for it.
                    if (boundItem.AnalyzedWriteVirtualizationState.Desktop6_FileSystemWriteVirtualization == false)
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_FileSystemWriteVirtualization = "disabled";
                        boundItem.AnalyzedWriteVirtualizationState.Desktop6_FileSystemWriteVirtualization = true;
                    }
                }

                // Each missing level of the exclusion path (FileSystemWriteVirtualization,
                // ExcludedDirectories, ExcludedDirectoryList) is created in turn before the list
                // is scanned. This ordering prevents a null dereference on the nested access.
                if (boundItem.AnalyzedWriteVirtualizationState.FileExclusionElementInManifest == false)
                {
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization = new RepackageMsix.IPackage.Virtualization.FileSystemWriteVirtualization(null); }
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories = new RepackageMsix.IPackage.Virtualization.ExcludedDirectories(null); }
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories.ExcludedDirectoryList == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories.ExcludedDirectoryList = new List<ExcludedDirectory>(); }
                    bool LocalAppData_exists = false;
                    bool RemoteAppData_exists = false;
                    // The match is a substring test on ValueAsText. For example,
                    // "$(KnownFolder:LocalAppData)\\Sub" still counts as LocalAppData being
                    // present, and that entry is not added again.
                    foreach (var existingDirectory in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories.ExcludedDirectoryList)
                    {
                        if (existingDirectory.ValueAsText.Contains("LocalAppData")) LocalAppData_exists = true;
                        if (existingDirectory.ValueAsText.Contains("RoamingAppData")) RemoteAppData_exists = true;
                    }

                    // If both folders are already listed, neither block runs and
                    // FileExclusionElementInManifest keeps its previous false value.
                    if (!LocalAppData_exists)
                    {
                        var newDirectory = new ExcludedDirectory(null);
                        newDirectory.ValueAsText = "$(KnownFolder:LocalAppData)";
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories.ExcludedDirectoryList.Add(newDirectory);
                        boundItem.AnalyzedWriteVirtualizationState.FileExclusionElementInManifest = true;
                    }
                    if (!RemoteAppData_exists)
                    {
                        var newDirectory = new ExcludedDirectory(null);
                        newDirectory.ValueAsText = "$(KnownFolder:RoamingAppData)";
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories.ExcludedDirectoryList.Add(newDirectory);
                        boundItem.AnalyzedWriteVirtualizationState.FileExclusionElementInManifest = true;
                    }

                    // The MFR override changes happen only when a PSF JSON configuration exists
                    // and defines processes. Without one, only the manifest is edited.
                    if (Current_RepackageMsix.psfJson != null)
                    {
                        if (Current_RepackageMsix.psfJson.jconfig.processes != null)
                        {
                            foreach (var process in Current_RepackageMsix.psfJson.jconfig.processes)
                            {
                                if (process.IsMfrPresent)
                                {
                                    foreach (var fixup in process.fixups)
                                    {
                                        // The dll name is lowercased before the substring test. A
                                        // name such as "MFRFixup64.dll" therefore matches as well
                                        // as "mfrfixup.dll".
                                        if (fixup.dll.ToLower().Contains("mfrfixup"))
                                        {
                                            // A null override list is replaced with an empty one,
                                            // so that the loop and the Add calls below can work on
                                            // it.
                                            if (fixup.config.mfr.overrideTraditionalRedirectionsList == null)
                                            {
                                                fixup.config.mfr.overrideTraditionalRedirectionsList = new List<PsfJson.JConfig_FixupConfig_MfrOverrideTraditionalMapping>();
                                            }
                                            // These flags start true, meaning "still needs an
                                            // entry". The first entry named "Local AppData" and
                                            // the first named "AppData" are set to "local" and
                                            // clear their flag. Later entries with the same name
                                            // are left as they are.
                                            bool localAppDataFound = true;
                                            bool appDataFound = true;
                                            // Names are compared with case-sensitive Equals. An
                                            // entry named "appdata" therefore does not match and
                                            // does not clear appDataFound.
                                            foreach (var mapping in fixup.config.mfr.overrideTraditionalRedirectionsList)
                                            {
                                                if (mapping.name.Equals("Local AppData"))
                                                {
                                                    if (localAppDataFound == true)
                                                    {
                                                        mapping.mode = "local";
                                                        localAppDataFound = false;
                                                    }
                                                }
                                                else if (mapping.name.Equals("AppData"))
                                                {
                                                    if (appDataFound == true)
                                                    {
                                                        mapping.mode = "local";
                                                        appDataFound = false;
                                                    }
                                                }
                                            }
                                            // Any name not seen in the loop gets a new entry with
                                            // mode "local". For example, a list holding only
                                            // {AppData, traditional} ends as {AppData, local} plus
                                            // a new {Local AppData, local}.
                                            if (localAppDataFound)
                                            {
                                                PsfJson.JConfig_FixupConfig_MfrOverrideTraditionalMapping overrideMapping = new PsfJson.JConfig_FixupConfig_MfrOverrideTraditionalMapping();
                                                overrideMapping.name = "Local AppData";
                                                overrideMapping.mode = "local";
                                                fixup.config.mfr.overrideTraditionalRedirectionsList.Add(overrideMapping);
                                            }
                                            if (appDataFound)
                                            {
                                                PsfJson.JConfig_FixupConfig_MfrOverrideTraditionalMapping overrideMapping = new PsfJson.JConfig_FixupConfig_MfrOverrideTraditionalMapping();
                                                overrideMapping.name = "AppData";
                                                overrideMapping.mode = "local";
                                                fixup.config.mfr.overrideTraditionalRedirectionsList.Add(overrideMapping);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Namespace requests run after all edits so the flags reflect every change.
                // Desktop6 and rescap are requested only if this call added them, while
                // virtualization is requested on every pass through this block.
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop6(Current_RepackageMsix, will_desktop6_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Rescap(Current_RepackageMsix, will_rescap_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Virtualization(Current_RepackageMsix, will_virtualization_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                boundItem.IssueFixed = true;
            }
            return boundItem.IssueFixed;
        }

        /// <summary>
        /// Turns off registry write virtualization in the same way the file-system handler does for
        /// files. It ensures the packageUnvirtualizedResources capability and sets the desktop6
        /// registry property to "disabled". It also adds one fixed HKEY_CURRENT_USER key to the
        /// virtualization exclusion list, and returns IssueFixed.
        /// </summary>
        public bool ProcessIssueAddRegistryWriteVirtualization(AnalyzedIssue boundItem)
        {
            if (boundItem.IssueFixed == false)
            {
                bool will_desktop6_namespace_be_added = false;
                bool will_rescap_namespace_be_added = false;
                bool will_virtualization_namespace_be_added = true;

                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new RepackageMsix.IPackage.Foundation.Capabilities(null); }
                if (!Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_packageUnvirtualizedResources())
                {
                    will_rescap_namespace_be_added = true;
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_packageUnvirtualizedResources();
                    boundItem.AnalyzedWriteVirtualizationState.UnvirtualizedResourcesCapabilityInManifest = true;
                }

                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties = new RepackageMsix.IPackage.Foundation.Properties(null); }
                // The states match the file-system handler. Null adds the attribute and requests
                // desktop6, false only rewrites the value to "disabled", and true leaves the value
                // unchanged.
                if (boundItem.AnalyzedWriteVirtualizationState.Desktop6_RegistryWriteVirtualization == null)
                {
                    will_desktop6_namespace_be_added = true;
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_RegistryWriteVirtualization = "disabled";
                    boundItem.AnalyzedWriteVirtualizationState.Desktop6_RegistryWriteVirtualization = true;
                }
                else
                {
                    if (boundItem.AnalyzedWriteVirtualizationState.Desktop6_RegistryWriteVirtualization == false)
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_RegistryWriteVirtualization = "disabled";
                        boundItem.AnalyzedWriteVirtualizationState.Desktop6_RegistryWriteVirtualization = true;
                    }
                }

                // The nested RegistryWriteVirtualization, ExcludedKeys and ExcludedKeyList objects
                // are created outermost first, so that the Add call below always has a list to add
                // to.
                if (boundItem.AnalyzedWriteVirtualizationState.RegistryExclusionElementInManifest == false)
                {
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization = new RepackageMsix.IPackage.Virtualization.RegistryWriteVirtualization(null); }
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys = new RepackageMsix.IPackage.Virtualization.ExcludedKeys(null); }
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys.ExcludedKeyList == null) { Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys.ExcludedKeyList = new List<ExcludedKey>(); }

                    // The key is appended without scanning ExcludedKeyList. Only the
                    // RegistryExclusionElementInManifest flag guards against adding it twice.
                    var newDirectory = new ExcludedKey(null);
                    newDirectory.ValueAsText = "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ComDlg32";
                    Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys.ExcludedKeyList.Add(newDirectory);
                    boundItem.AnalyzedWriteVirtualizationState.RegistryExclusionElementInManifest = true;
                }

                // The virtualization flag was initialised to true, so that namespace is requested
                // whenever this block runs. Desktop6 and rescap are requested only when this call
                // introduced them.
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop6(Current_RepackageMsix, will_desktop6_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Rescap(Current_RepackageMsix, will_rescap_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Virtualization(Current_RepackageMsix, will_virtualization_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                boundItem.IssueFixed = true;
            }
            return boundItem.IssueFixed;
        }

        /// <summary>
        /// Delegates the work to ProcessRemoveAdvancedInstallerPsf and marks the issue fixed
        /// afterwards. It runs even if IssueFixed is already true. If that call throws, the
        /// exception propagates and IssueFixed is left as it was.
        /// </summary>
        private bool ProcessIssueAdvancedInstaller(AnalyzedIssue boundItem)
        {
            bool success = false;
            // IssueFixed is set only after this call returns, so an exception here leaves the
            // issue unfixed.
            ProcessRemoveAdvancedInstallerPsf();
            success = true;
            boundItem.IssueFixed = success;
            return success;
        }

        /// <summary>
        /// Gives each candidate executable an execution alias. When no manifest Application matches
        /// the candidate, a hidden placeholder Application is built with the alias extension. When
        /// one matches but lacks the alias, the extension is added to it. Console executables also
        /// get a console subsystem and multiple-instance support. The method returns false if any
        /// candidate threw, and the namespace requests at the end run on every call.
        /// </summary>
        private bool ProcessCandidateExesFor_ExecutionAlias(AnalyzedIssue boundItem)
        {
            bool success = true;
            bool will_uap3_namespace_be_added = false;
            bool will_uap5_namespace_be_added = false;
            bool will_uap10_namespace_be_added = false;
            bool will_desktop4_namespace_be_added = false;
            // When the issue is already fixed, or there are no candidates, all flags stay false,
            // so the namespace calls at the end request nothing.
            if (boundItem.IssueFixed == false)
            {
                if (boundItem.AnalyzedExeCandidatesForExecutionAlias != null)
                {
                    if (boundItem.AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList.Count > 0)
                    {
                        // One report element covers every alias added in this call, and each
                        // candidate writes its detail lines under it.
                        XmlElement analyzedFixesAppliedXmlElem_AppExecutionAlias = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("AppExecutionAlias", "The following items were added as ExecutionAliases.");
                        // New Applications are collected here and added to the manifest only after
                        // the loop. The manifest's application list therefore does not change
                        // while the candidates are processed.
                        List<Application> apps_to_be_applied = new List<Application>();
                        foreach (Ingredient exe in boundItem.AnalyzedExeCandidatesForExecutionAlias.IngredientReferenceList)
                        {
                            try
                            {
                                // Only the part after the last backslash is kept. For example,
                                // "VFS\\ProgramFilesX64\\App\\tool.exe" becomes "tool.exe", which
                                // is used as the alias and as the source for the Id and display
                                // name.
                                string trimmedIngredientPackageName = exe.PackageName;
                                if (trimmedIngredientPackageName.Contains("\\"))
                                {
                                    trimmedIngredientPackageName = trimmedIngredientPackageName.Substring(trimmedIngredientPackageName.LastIndexOf('\\') + 1);
                                }

                                // Matching is tried by executable path first, then through the PSF
                                // JSON configuration. A new Application is built only if both
                                // lookups return null.
                                var manifestApplication = Current_RepackageMsix.appxmanifest.IManifestPackage.FindManifestApplication(exe.PackageName);
                                if (manifestApplication == null) { manifestApplication = Current_RepackageMsix.appxmanifest.IManifestPackage.FindManifestApplicationViaJson(exe.PackageName, Current_RepackageMsix.psfJson); }
                                // Building a placeholder needs ApplicationsList[0] to exist as a
                                // template. The display name also needs a '.' in the file name,
                                // because "tool.exe" gives "tool". Without a dot, LastIndexOf
                                // returns -1 and Substring throws, and the catch below turns that
                                // into success = false.
                                if (manifestApplication == null)
                                {

                                    //Add the application first
                                    manifestApplication = new RepackageMsix.IPackage.Foundation.Application(null, Current_RepackageMsix.GetTempFolder());
                                    manifestApplication.Executable = exe.PackageName;
                                    manifestApplication.EntryPoint = "Windows.FullTrustApplication";
                                    manifestApplication.Id = PsfJson.PsfJson.ConvertNameToJsonID(trimmedIngredientPackageName);
                                    manifestApplication.Extensions = new RepackageMsix.IPackage.Foundation.ApplicationExtensions(null);

                                    // The placeholder copies the first application's visual
                                    // elements through DeepClone, so the edits below do not change
                                    // that application. It is then disabled and given AppListEntry
                                    // "none" so that it does not show in the app list.
                                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap_VisualElementsChoice != null)
                                    {
                                        manifestApplication.Uap_VisualElementsChoice = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap_VisualElementsChoice.DeepClone();
                                        manifestApplication.Uap_VisualElementsChoice.Description = "Placeholder for ApplicationAlias for " + exe.PackageName;
                                        manifestApplication.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                                        manifestApplication.Uap_VisualElementsChoice.Enabled = false;
                                        manifestApplication.Uap_VisualElementsChoice.AppListEntry = "none";
                                        manifestApplication.Uap_VisualElementsChoice.DisplayName = trimmedIngredientPackageName.Substring(0, trimmedIngredientPackageName.LastIndexOf("."));
                                    }
                                    else if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap3_VisualElementsChoice != null)
                                    {
                                        // In the uap3 branch the visual elements are nested one
                                        // level deeper, and VisualGroup is cleared on the copy.
                                        will_uap5_namespace_be_added = true;
                                        manifestApplication.Uap3_VisualElementsChoice = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap3_VisualElementsChoice.DeepClone();
                                        manifestApplication.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = "Placeholder for ApplicationAlias for " + exe.PackageName;
                                        manifestApplication.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                                        manifestApplication.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Enabled = false;
                                        manifestApplication.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry = "none";
                                        manifestApplication.Uap3_VisualElementsChoice.VisualGroup = null;                                       
                                        manifestApplication.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = trimmedIngredientPackageName.Substring(0, trimmedIngredientPackageName.LastIndexOf("."));
                                    }
                                    else
                                    {
                                        // When the first application has neither form of visual
                                        // elements, a new uap element is built from scratch. It
                                        // points both logos at "Assets\\store.logo".
                                        manifestApplication.Uap_VisualElementsChoice = new RepackageMsix.IPackage.Uap.VisualElementsChoice(null);
                                        manifestApplication.Uap_VisualElementsChoice.Description = "Placeholder for ApplicationAlias for " + exe.PackageName;
                                        manifestApplication.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                                        manifestApplication.Uap_VisualElementsChoice.Enabled = false;
                                        manifestApplication.Uap_VisualElementsChoice.AppListEntry = "none";
                                        manifestApplication.Uap_VisualElementsChoice.DisplayName = trimmedIngredientPackageName.Substring(0, trimmedIngredientPackageName.LastIndexOf("."));
                                        manifestApplication.Uap_VisualElementsChoice.Square150x150Logo = "Assets\\store.logo";
                                        manifestApplication.Uap_VisualElementsChoice.Square44x44Logo = "Assets\\store.logo";
                                    }

                                    //The alias extension always needs the Uap5 namespace.
                                    will_uap5_namespace_be_added = true;

                                    //add the extension
                                    RepackageMsix.IPackage.Uap5.AppExecutionAlias appExecutionAlias = new RepackageMsix.IPackage.Uap5.AppExecutionAlias(null);
                                    RepackageMsix.IPackage.Uap5.ExecutionAlias execAlias = new RepackageMsix.IPackage.Uap5.ExecutionAlias(null);
                                    execAlias.Alias = trimmedIngredientPackageName;
                                    // For a console executable, the extension's Uap10 subsystem is
                                    // set to "console" and the Application allows multiple
                                    // instances. This is the only place the uap10 namespace is
                                    // requested.
                                    if (ExecutableIsConsoleApp(exe))
                                    {
                                        appExecutionAlias.Uap10_Subsystem = "console";
                                        will_uap10_namespace_be_added = true;
                                        manifestApplication.Uap10_SupportsMultipleInstances = true;
                                    }
                                    // Structure built here: Application.Extensions holds the uap5
                                    // ApplicationExtension, which holds the AppExecutionAlias,
                                    // which holds the ExecutionAlias named after the trimmed file.
                                    appExecutionAlias.Uap5_ExecutionAliasList.Add(execAlias);
                                    RepackageMsix.IPackage.Uap5.ApplicationExtension appExtension = new RepackageMsix.IPackage.Uap5.ApplicationExtension(null);
                                    appExtension.Category = "windows.appExecutionAlias";
                                    ((RepackageMsix.IPackage.ExtensionBase)appExtension).EntryPoint = manifestApplication.EntryPoint;
                                    appExtension.AppExecutionAliasList.Add(appExecutionAlias);

                                    // The placeholder is queued rather than added, and the report
                                    // records both the added Application and the alias.
                                    manifestApplication.Extensions.Uap5_ExtensionsList.Add(appExtension);
                                    apps_to_be_applied.Add(manifestApplication);
                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(analyzedFixesAppliedXmlElem_AppExecutionAlias, "AppXManifest", "Added application " + manifestApplication.Executable + " to AppXManifest for application alias.");

                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(analyzedFixesAppliedXmlElem_AppExecutionAlias, "AppXManifest", "Added Uap5:AppExecutionAlias " + execAlias.Alias + " for " + trimmedIngredientPackageName + " to the AppXManifest.");
                                    // The extra report line is written only when the console
                                    // branch above set the subsystem.
                                    if (appExecutionAlias.Uap10_Subsystem != null)
                                    {
                                        if (appExecutionAlias.Uap10_Subsystem.ToLower() == "console")
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(analyzedFixesAppliedXmlElem_AppExecutionAlias, "AppXManifest", "Also added Uap10:Subsystem=\"console\" to the extension and Uap10:SupportsMultipleInstances=\"true\" to the Application in the AppXManifest.");
                                        }
                                    }

                                }
                                else if (manifestApplication.HasApplicationAlias(trimmedIngredientPackageName) == false)
                                {
                                    // An existing Application that already has this alias is
                                    // skipped. Otherwise the same extension is attached directly
                                    // to that Application, which is already in the manifest, so it
                                    // is not queued.
                                    will_uap5_namespace_be_added = true;
                                    //add the extension
                                    RepackageMsix.IPackage.Uap5.AppExecutionAlias appExecutionAlias = new RepackageMsix.IPackage.Uap5.AppExecutionAlias(null);
                                    RepackageMsix.IPackage.Uap5.ExecutionAlias execAlias = new RepackageMsix.IPackage.Uap5.ExecutionAlias(null);
                                    execAlias.Alias = trimmedIngredientPackageName;
                                    if (ExecutableIsConsoleApp(exe))
                                    {
                                        appExecutionAlias.Uap10_Subsystem = "console";
                                        will_uap10_namespace_be_added = true;
                                        manifestApplication.Uap10_SupportsMultipleInstances = true;
                                    }
                                    appExecutionAlias.Uap5_ExecutionAliasList.Add(execAlias);
                                    RepackageMsix.IPackage.Uap5.ApplicationExtension appExtension = new RepackageMsix.IPackage.Uap5.ApplicationExtension(null);
                                    appExtension.Category = "windows.appExecutionAlias";
                                    ((RepackageMsix.IPackage.ExtensionBase)appExtension).EntryPoint = manifestApplication.EntryPoint;
                                    appExtension.AppExecutionAliasList.Add(appExecutionAlias);

                                    // Extensions is used as it stands on the existing Application.
                                    // If it were null, the exception would be caught and counted
                                    // as a failed candidate.
                                    manifestApplication.Extensions.Uap5_ExtensionsList.Add(appExtension);

                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(analyzedFixesAppliedXmlElem_AppExecutionAlias, "AppXManifest", "Added Uap5:AppExecutionAlias " + execAlias.Alias + " for " + trimmedIngredientPackageName + " to the AppXManifest.");
                                    if (appExecutionAlias.Uap10_Subsystem != null)
                                    {
                                        if (appExecutionAlias.Uap10_Subsystem.ToLower() == "console")
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(analyzedFixesAppliedXmlElem_AppExecutionAlias, "AppXManifest", "Also added Uap10:Subsystem=\"console\" to the extension and Uap10:SupportsMultipleInstances=\"true\" to the Application in the AppXManifest.");
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                // A failing candidate does not stop the loop. The remaining
                                // candidates are still processed, and only the overall result
                                // becomes false.
                                success = false;
                            }
                            // The issue is marked fixed after every candidate, including one that
                            // threw. A single pass with at least one candidate therefore closes
                            // the issue.
                            boundItem.IssueFixed = true;
                        }
                        // The queued placeholders are handed to
                        // StaticClass.AddApplicationToManifestApplicationList with the temp
                        // folder, after all candidates have been handled.
                        foreach (Application app in apps_to_be_applied)
                        {
                            StaticClass.AddApplicationToManifestApplicationList(Current_RepackageMsix.appxmanifest.IManifestPackage, app, false, Current_RepackageMsix.GetTempFolder());
                        }
                    }
                }
            }

            // These calls sit outside the IssueFixed check and run on every call. Only flags set
            // during this call can request a namespace.
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap3(Current_RepackageMsix, will_uap3_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap5(Current_RepackageMsix, will_uap5_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap10(Current_RepackageMsix, will_uap10_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop4(Current_RepackageMsix, will_desktop4_namespace_be_added, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            return success;
        }

        #endregion ApplicationType Determined Issue

        #region JSON-based issues

        /// <summary>
        /// Writes debugNewValue into psfDebugLevel of the PSF JSON configuration. It returns true
        /// only when that write happens.
        /// </summary>
        private bool ProcessPsfDebuggingIssue(AnalyzedIssue boundItem, int debugNewValue)
        {
            // Both conditions must hold. An issue that is already fixed, or that is flagged as not
            // fixable now, returns false without touching the configuration.
            if ((boundItem.IssueFixed == false) && (boundItem.IssueNotFixableAtCurrent == false)) {
                if ((Current_RepackageMsix != null) && (Current_RepackageMsix.psfJson != null))
                {
                    // The value is stored as given, with no range check. The issue is marked fixed
                    // in the same step, so a second call with a different value returns false and
                    // does not change the level.
                    Current_RepackageMsix.psfJson.jconfig.psfDebugLevel = debugNewValue;
                    boundItem.IssueFixed = true;
                    return true;
                }
            }
            return false;
        }
        #endregion JSON-based issues
    }
}
