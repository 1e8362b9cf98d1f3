/*
 * Compares a virtual registry and the package's file list with an AppX manifest to find control
 * panel applets, protocol handlers, fonts, PATH folders and App Paths registrations that the
 * manifest does not yet declare, and turns them into analyzed issues. Each Analyze_ method reads
 * keys through the shared _VRegistry field and collects entries into class-level lists such as
 * Analyzed_AllControlPanelApplets, AnalyzedPotentialProtocolsList, AnalyzedEnvironmentVariableList
 * and the two loader search order lists. It then files issues through OrderedAddToUnfixableList,
 * OrderedAddToOptionalList or OrderedAddToRecommendedList. Most failures are caught and written as
 * analysis events tagged with the package identity name instead of being thrown. Applet results
 * depend on what AnalyzedAll_ComClsid_RegistrationsList holds when Analyze_ControlPanelApplets
 * runs, because every applet GUID is looked up there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepackageMsix.IPackage.Desktop7;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using ZalsaTia;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        #region Private Methods

        /// <summary>
        /// Reads the native and WOW64 ControlPanel Namespace keys. Each subkey becomes an
        /// AnalyzedControlPanelApplet whose GUID is the subkey name and whose display name is the
        /// key's default value. Each applet is linked to a CLSID analysis and added to
        /// Analyzed_AllControlPanelApplets, and the fixable and unfixable sublists of that
        /// collection then produce at most two issues. The ingredients and AutoFixCPAs parameters
        /// are not read in this method.
        /// </summary>
        private void Analyze_ControlPanelApplets(Ingredients ingredients, AppXManifest currentAppXManifest, bool AutoFixCPAs)
        {
            // With no virtual registry, no applets are gathered, but the issue step at the end
            // still runs on whatever Analyzed_AllControlPanelApplets already holds.
            if (_VRegistry != null)
            {
                // Native 64-bit view of the namespace list. A missing key simply means there are
                // no native applets to check.
                VRegKey CPapplets = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ControlPanel\\Namespace");
                if (CPapplets != null)
                {
                    foreach (VRegKey key in CPapplets.SubKeys)
                    {
                        AnalyzedControlPanelApplet cpa = new AnalyzedControlPanelApplet();
                        // The subkey name is used directly as the GUID. Brackets and case do not
                        // matter for the manifest check, because IsControlPanelAppletInManifest
                        // passes both sides through Guid_RemoveBracketsLowerCase.
                        cpa.NamespaceGuid = key.KeyName;
                        cpa.DefaultName = key.DefaultValueString;

                        // Records whether any application in the manifest already declares a
                        // windows.controlPanelItem with this CLSID.
                        cpa.IsInManifest = IsControlPanelAppletInManifest(currentAppXManifest, cpa.NamespaceGuid);
                        // Both branches run the same lookup chain and set IsFixable the same way,
                        // so for native applets IsInManifest changes only what is stored on the
                        // applet, not the CLSID search or the fixable result.
                        if (cpa.IsInManifest)
                        {
                            // find AssociatedAnalyzedClsid
                            cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindRegisteredItem(cpa.NamespaceGuid);
                            // Lookup order is registered CLSIDs, then unregistered but fixable exe
                            // CLSIDs, then unregistered unfixable ones. The first non-null result
                            // wins and decides IsFixable.
                            if (cpa.AssociatedAnalyzedClsid == null)
                            {
                                cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredFixableExeItem(cpa.NamespaceGuid);
                                if (cpa.AssociatedAnalyzedClsid == null)
                                {
                                    // If this last lookup also returns null,
                                    // AssociatedAnalyzedClsid stays null and the applet is still
                                    // kept, marked as not fixable.
                                    cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredUnfixableItem(cpa.NamespaceGuid);
                                    cpa.IsFixable = false;
                                }
                                else
                                {
                                    cpa.IsFixable = true;
                                }
                            }
                            else
                            {
                                cpa.IsFixable = true;
                            }
                        }
                        else
                        {
                            // Same three-step search as the in-manifest branch: a registered or
                            // fixable exe match gives IsFixable true, anything else gives false.
                            cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindRegisteredItem(cpa.NamespaceGuid);
                            if (cpa.AssociatedAnalyzedClsid == null)
                            {
                                cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredFixableExeItem(cpa.NamespaceGuid);
                                if (cpa.AssociatedAnalyzedClsid == null)
                                {
                                    cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredUnfixableItem(cpa.NamespaceGuid);
                                    cpa.IsFixable = false;
                                }
                                else
                                {
                                    cpa.IsFixable = true;
                                }
                            }
                            else
                            {
                                cpa.IsFixable = true;
                            }
                        }
                        // Every native applet is added, whether or not a CLSID was found and
                        // whether or not the manifest already declares it.
                        // Analyzed_AllControlPanelApplets exposes the fixable and unfixable
                        // sublists that are read at the end of this method.
                        Analyzed_AllControlPanelApplets.AddToList(cpa);
                    }
                }

                // WOW64 view: this key sits under Wow6432Node and uses ControlPanelWOW64 instead
                // of ControlPanel.
                VRegKey CPappletsWow6432 = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ControlPanelWOW64\\Namespace");
                if (CPappletsWow6432 != null)
                {
                    foreach (VRegKey key in CPappletsWow6432.SubKeys)
                    {
                        AnalyzedControlPanelApplet cpa = new AnalyzedControlPanelApplet();
                        cpa.NamespaceGuid = key.KeyName;
                        cpa.DefaultName = key.DefaultValueString;

                        cpa.IsInManifest = IsControlPanelAppletInManifest(currentAppXManifest, cpa.NamespaceGuid);
                        // Unlike the native key, WOW64 applets that the manifest already declares
                        // are skipped and never added. As in the native branch, IsFixable is false
                        // when neither the registered nor the fixable exe lookup finds the CLSID.
                        if (!cpa.IsInManifest)
                        {
                            // find AssociatedAnalyzedClsid
                            cpa.IsFixable = true;
                            // Same registered, then fixable exe, then unfixable order as in the
                            // native loop.
                            cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindRegisteredItem(cpa.NamespaceGuid);
                            if (cpa.AssociatedAnalyzedClsid == null)
                            {
                                cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredFixableExeItem(cpa.NamespaceGuid);
                                if (cpa.AssociatedAnalyzedClsid == null)
                                {
                                    cpa.AssociatedAnalyzedClsid = AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredUnfixableItem(cpa.NamespaceGuid);
                                    if (cpa.AssociatedAnalyzedClsid == null)
                                    {
                                        cpa.IsFixable = false;
                                    }
                                    else
                                    {
                                        cpa.IsFixable = false;
                                    }
                                }
                                else
                                {
                                    cpa.IsFixable = true;
                                }
                            }
                            else
                            {
                                cpa.IsFixable = true;
                            }
                            // Reached only inside the not-in-manifest branch, so only undeclared
                            // WOW64 applets are added to the shared collection.
                            Analyzed_AllControlPanelApplets.AddToList(cpa);
                        }
                    }
                }
            }

            // Each issue takes the whole sublist as its payload, so all unfixable applets share
            // one issue and all fixable applets share another, rather than one issue per applet.
            if (Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListUnFixable.Count > 0)
            {
                AnalyzedIssue cpaIssueUnFixable = new AnalyzedIssue(AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportUnFixable, Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListUnFixable);
                // The unfixable issue is flagged as not fixable at present and filed on the
                // unfixable list.
                cpaIssueUnFixable.IssueNotFixableAtCurrent = true;
                this.OrderedAddToUnfixableList(cpaIssueUnFixable);
            }
            if (Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListFixable.Count > 0)
            {
                AnalyzedIssue cpaIssueFixable = new AnalyzedIssue(AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportFixable, Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListFixable);
                // The fixable issue is filed on the optional list, so it is offered rather than
                // recommended.
                cpaIssueFixable.IssueNotFixableAtCurrent = false;
                this.OrderedAddToOptionalList(cpaIssueFixable);
            }
        }

        /// <summary>
        /// Returns true when any application in the manifest has a desktop7 extension of category
        /// windows.controlPanelItem that lists a ControlPanelItem whose Clsid matches guid. A null
        /// guid, missing applications or no match all give false.
        /// </summary>
        private bool IsControlPanelAppletInManifest(AppXManifest currentAppXManifest, string guid)
        {
            if (guid != null)
            {
                // The input is normalized once, and each manifest Clsid is normalized the same way
                // inside the loop before comparing.
                string testForGuidNoBrackets = guid.Guid_RemoveBracketsLowerCase();
                // With no Applications element nothing can match, so the method falls through to
                // false.
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        // Applications without an Extensions element are skipped.
                        if (app.Extensions != null)
                        {
                            foreach (ApplicationExtension applicationExtension in app.Extensions.Desktop7_ExtensionsList)
                            {
                                // The category test uses string.Equals without a comparison
                                // argument, which is ordinal and case-sensitive, so only the exact
                                // spelling windows.controlPanelItem matches.
                                if (applicationExtension.Category.Equals("windows.controlPanelItem"))
                                {
                                    foreach (ControlPanelItem cpaNamespace in applicationExtension.ControlPanelItemList)
                                    {
                                        // Both sides have passed through
                                        // Guid_RemoveBracketsLowerCase and are also compared with
                                        // OrdinalIgnoreCase. The first match returns true at once.
                                        if(cpaNamespace.Clsid.Guid_RemoveBracketsLowerCase().Equals(testForGuidNoBrackets, StringComparison.OrdinalIgnoreCase))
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
            return false;
        }
        
        /// <summary>
        /// Scans four Classes roots in turn: machine, machine WOW6432Node, current user, and
        /// current user WOW6432Node. In each root, Handler subkeys under a PROTOCOLS key are read
        /// as COM-based handlers, and other non-dot keys marked as URL protocols are read as ProgID
        /// handlers. Matches are collected in AnalyzedPotentialProtocolsList. The final loop raises
        /// a recommended issue for every collected entry that lacks manifest support.
        /// </summary>
        private void Analyze_Protocols(Ingredients ingredients, AppXManifest currentAppXManifest)
        {
            // The outer try catches anything that escapes the per-key handlers, for example a
            // failure in the final loop. That failure is logged as Analyzing Protocol Handlers and
            // the remaining entries are not processed.
            try
            {
                if (_VRegistry != null)
                {
                    // Machine-wide classes root. Its subkeys mix file extensions, ProgIDs and the
                    // PROTOCOLS key.
                    VRegKey machineKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes");
                    if (machineKey != null)
                    {
                        foreach (VRegKey key in machineKey.SubKeys)
                        {
                            // The per-key try means one malformed key is logged and skipped, and
                            // the scan continues with the next sibling.
                            try
                            {
                                // The PROTOCOLS name is matched ignoring case, so Protocols or
                                // protocols are also accepted.
                                if (key.KeyName.Equals("PROTOCOLS", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Only the Handler subtree is read. Other subkeys of PROTOCOLS
                                    // are not examined.
                                    VRegKey handlerKey = key.FindSubkey("Handler");
                                    if (handlerKey != null)
                                    {
                                        foreach (VRegKey subKey in handlerKey.SubKeys)
                                        {
                                            AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                            // Each Handler subkey is wrapped so that its COM DLL
                                            // path and protocol name can be read. An entry with no
                                            // ComDll is dropped.
                                            RegistryAnalyzedProtocolsProtocol_EntryPoint regProtocolslEntryPoint = new RegistryAnalyzedProtocolsProtocol_EntryPoint(subKey);
                                            if (regProtocolslEntryPoint != null)
                                            {
                                                if (regProtocolslEntryPoint.ComDll != null)
                                                {
                                                    // The handler is kept only if its DLL path, after
                                                    // ReplaceRegistryPathWithVFS, names an ingredient in
                                                    // the package, so handlers that point outside the
                                                    // package are ignored.
                                                    if (ingredients.FindIngredientByPackageName(regProtocolslEntryPoint.ComDll.ReplaceRegistryPathWithVFS()) != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Registry_ProtocolsProtocol_EntryPoint = regProtocolslEntryPoint;
                                                        // Looks up the protocol name in the manifest. A
                                                        // non-null AssociatedEndPointFileName counts as an
                                                        // existing declaration, and only then is the
                                                        // manifest entry attached.
                                                        ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, regProtocolslEntryPoint.Name);
                                                        if (manifestProtocl.AssociatedEndPointFileName != null)
                                                        {
                                                            analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                        }
                                                        // The entry is collected whether or not the manifest
                                                        // declares it. The loop at the end decides which
                                                        // entries become issues.
                                                        AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (!key.KeyName.StartsWith("."))
                                {
                                    // Keys that start with a dot are file extensions and are not
                                    // checked. Any other key counts as a URL protocol if it has a
                                    // URL Protocol value or a default value starting with URL: in
                                    // any case, for example a default of url:MyApp.
                                    VRegItem urlProtocolItem = key.FindSubItem("URL Protocol");
                                    string defaultValue = key.DefaultValueString;
                                    if ((urlProtocolItem != null) || ((defaultValue != null) && (defaultValue.ToUpper().StartsWith("URL:"))))
                                    {
                                        AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                        // The ProgID wrapper supplies the open command's
                                        // executable and the protocol name. A key without an open
                                        // command executable is dropped.
                                        RegistryAnalyzedProgIdProtocol_EntryPoint RegistryAnalyzedProgIdProtocl_EntryPoint = new RegistryAnalyzedProgIdProtocol_EntryPoint(key);
                                        if (RegistryAnalyzedProgIdProtocl_EntryPoint != null)
                                        {
                                            if (RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe != null)
                                            {
                                                // As with COM handlers, the executable must map to
                                                // an ingredient in the package for the protocol to
                                                // be collected.
                                                if (ingredients.FindIngredientByPackageName(RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe.ReplaceRegistryPathWithVFS()) != null)
                                                {
                                                    analyzedProtocolEntryPoint.Registry_ProgIdProtocol_EntryPoint = RegistryAnalyzedProgIdProtocl_EntryPoint;
                                                    ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, RegistryAnalyzedProgIdProtocl_EntryPoint.Name);
                                                    if (manifestProtocl.AssociatedEndPointFileName != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                    }
                                                    AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex1)
                            {
                                // The message records which root was being scanned, and the loop
                                // then moves on to the next subkey.
                                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKLM Protocol Handlers", Ex1.Message);
                            }
                        }
                    }
                }

                if (_VRegistry != null)
                {
                    // Same logic as the machine root, applied to the 32-bit classes view.
                    VRegKey machineKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\WOW6432Node\\Classes");
                    if (machineKey != null)
                    {
                        foreach (VRegKey key in machineKey.SubKeys)
                        {
                            try
                            {
                                if (key.KeyName.Equals("PROTOCOLS", StringComparison.OrdinalIgnoreCase))
                                {
                                    VRegKey handlerKey = key.FindSubkey("Handler");
                                    if (handlerKey != null)
                                    {
                                        foreach (VRegKey subKey in handlerKey.SubKeys)
                                        {
                                            AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                            RegistryAnalyzedProtocolsProtocol_EntryPoint regProtocolslEntryPoint = new RegistryAnalyzedProtocolsProtocol_EntryPoint(subKey);
                                            if (regProtocolslEntryPoint != null)
                                            {
                                                if (regProtocolslEntryPoint.ComDll != null)
                                                {
                                                    if (ingredients.FindIngredientByPackageName(regProtocolslEntryPoint.ComDll.ReplaceRegistryPathWithVFS()) != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Registry_ProtocolsProtocol_EntryPoint = regProtocolslEntryPoint;
                                                        ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, regProtocolslEntryPoint.Name);
                                                        if (manifestProtocl.AssociatedEndPointFileName != null)
                                                        {
                                                            analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                        }
                                                        AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (!key.KeyName.StartsWith("."))
                                {
                                    VRegItem urlProtocolKey = key.FindSubItem("URL Protocol");
                                    string defaultValue = key.DefaultValueString;
                                    if ((urlProtocolKey != null) || ((defaultValue != null) && (defaultValue.ToUpper().StartsWith("URL:"))))
                                    {
                                        AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                        RegistryAnalyzedProgIdProtocol_EntryPoint RegistryAnalyzedProgIdProtocl_EntryPoint = new RegistryAnalyzedProgIdProtocol_EntryPoint(key);
                                        if (RegistryAnalyzedProgIdProtocl_EntryPoint != null)
                                        {
                                            if (RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe != null)
                                            {
                                                if (ingredients.FindIngredientByPackageName(RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe.ReplaceRegistryPathWithVFS()) != null)
                                                {
                                                    analyzedProtocolEntryPoint.Registry_ProgIdProtocol_EntryPoint = RegistryAnalyzedProgIdProtocl_EntryPoint;
                                                    ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, RegistryAnalyzedProgIdProtocl_EntryPoint.Name);
                                                    if (manifestProtocl.AssociatedEndPointFileName != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                    }
                                                    AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex1)
                            {
                                // Logged separately from the native machine scan, so the event
                                // shows which view failed.
                                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKLM(wow) Protocol Handlers", Ex1.Message);
                            }
                        }
                    }
                }

                if (_VRegistry != null)
                {
                    // Current user classes root, addressed through the [{AppVCurrentUserSID}]
                    // placeholder segment that the virtual registry uses for the user hive.
                    VRegKey machineKey = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Classes");
                    if (machineKey != null)
                    {
                        foreach (VRegKey key in machineKey.SubKeys)
                        {
                            try
                            {
                                if (key.KeyName.Equals("PROTOCOLS", StringComparison.OrdinalIgnoreCase))
                                {
                                    VRegKey handlerKey = key.FindSubkey("Handler");
                                    if (handlerKey != null)
                                    {
                                        foreach (VRegKey subKey in handlerKey.SubKeys)
                                        {
                                            AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                            RegistryAnalyzedProtocolsProtocol_EntryPoint regProtocolslEntryPoint = new RegistryAnalyzedProtocolsProtocol_EntryPoint(subKey);
                                            if (regProtocolslEntryPoint != null)
                                            {
                                                // In the user roots, a PROTOCOLS handler is kept
                                                // whenever it has a ComDll, with no check that the
                                                // DLL is an ingredient. The URL protocol branch
                                                // below still requires its executable to be in the
                                                // package.
                                                if(regProtocolslEntryPoint.ComDll != null)
                                                {
                                                    analyzedProtocolEntryPoint.Registry_ProtocolsProtocol_EntryPoint = regProtocolslEntryPoint;
                                                    ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, regProtocolslEntryPoint.Name);
                                                    if (manifestProtocl.AssociatedEndPointFileName != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                    }
                                                    AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (!key.KeyName.StartsWith("."))
                                {
                                    VRegItem urlProtocolKey = key.FindSubItem("URL Protocol");
                                    string urlProtocolValue = key.DefaultValueString;
                                    if ((urlProtocolKey != null) || ((urlProtocolValue != null) && (urlProtocolValue.ToUpper().StartsWith("URL:"))))
                                    {
                                        AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                        RegistryAnalyzedProgIdProtocol_EntryPoint RegistryAnalyzedProgIdProtocl_EntryPoint = new RegistryAnalyzedProgIdProtocol_EntryPoint(key);
                                        if (RegistryAnalyzedProgIdProtocl_EntryPoint != null)
                                        {
                                            if (RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe != null)
                                            {
                                                // The ingredient check still applies to user ProgID
                                                // protocols.
                                                if (ingredients.FindIngredientByPackageName(RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe.ReplaceRegistryPathWithVFS()) != null)
                                                {
                                                    analyzedProtocolEntryPoint.Registry_ProgIdProtocol_EntryPoint = RegistryAnalyzedProgIdProtocl_EntryPoint;
                                                    ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, RegistryAnalyzedProgIdProtocl_EntryPoint.Name);
                                                    if (manifestProtocl.AssociatedEndPointFileName != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                    }
                                                    AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex1)
                            {
                                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKCU Protocol Handlers", Ex1.Message);
                            }
                        }
                    }
                }

                if (_VRegistry != null)
                {
                    // 32-bit view of the user classes root, handled the same way as the user block
                    // above, including keeping COM handlers without an ingredient check.
                    VRegKey machineKey = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Classes\\WOW6432Node");
                    if (machineKey != null)
                    {
                        foreach (VRegKey key in machineKey.SubKeys)
                        {
                            try
                            {
                                if (key.KeyName.Equals("PROTOCOLS", StringComparison.OrdinalIgnoreCase))
                                {
                                    VRegKey handlerKey = key.FindSubkey("Handler");
                                    if (handlerKey != null)
                                    {
                                        foreach (VRegKey subKey in handlerKey.SubKeys)
                                        {
                                            AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                            RegistryAnalyzedProtocolsProtocol_EntryPoint regProtocolEntryPoint = new RegistryAnalyzedProtocolsProtocol_EntryPoint(subKey);
                                            if (regProtocolEntryPoint != null)
                                            {
                                                if (regProtocolEntryPoint.ComDll != null)
                                                {
                                                    analyzedProtocolEntryPoint.Registry_ProtocolsProtocol_EntryPoint = regProtocolEntryPoint;
                                                    ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, regProtocolEntryPoint.Name);
                                                    if (manifestProtocl.AssociatedEndPointFileName != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                    }
                                                    AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (!key.KeyName.StartsWith("."))
                                {
                                    VRegItem urlProtocolKey = key.FindSubItem("URL Protocol");
                                    string urlProtocolValue = key.DefaultValueString;
                                    if ((urlProtocolKey != null) || ((urlProtocolValue != null) && (urlProtocolValue.ToUpper().StartsWith("URL:"))))
                                    {
                                        AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint = new AnalyzedProtocol_EntryPoint();
                                        RegistryAnalyzedProgIdProtocol_EntryPoint RegistryAnalyzedProgIdProtocl_EntryPoint = new RegistryAnalyzedProgIdProtocol_EntryPoint(key);
                                        if (RegistryAnalyzedProgIdProtocl_EntryPoint != null)
                                        {
                                            if (RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe != null)
                                            {
                                                if (ingredients.FindIngredientByPackageName(RegistryAnalyzedProgIdProtocl_EntryPoint.OpenCommandExe.ReplaceRegistryPathWithVFS()) != null)
                                                {
                                                    analyzedProtocolEntryPoint.Registry_ProgIdProtocol_EntryPoint = RegistryAnalyzedProgIdProtocl_EntryPoint;
                                                    ManifestAnalyzedProtocol_EntryPoint manifestProtocl = new ManifestAnalyzedProtocol_EntryPoint(currentAppXManifest, RegistryAnalyzedProgIdProtocl_EntryPoint.Name);
                                                    if (manifestProtocl.AssociatedEndPointFileName != null)
                                                    {
                                                        analyzedProtocolEntryPoint.Manifest_Protocol_EntryPoint = manifestProtocl;
                                                    }
                                                    AnalyzedPotentialProtocolsList.Add(analyzedProtocolEntryPoint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex1)
                            {
                                // This uses the same label as the user classes scan, so the log
                                // does not tell the two user views apart.
                                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKCU Protocol Handlers", Ex1.Message);
                            }
                        }
                    }
                }


                // Entries from all four roots are handled together. An entry already covered by
                // the manifest produces no issue.
                foreach (AnalyzedProtocol_EntryPoint analyzedProtocolEntryPoint in AnalyzedPotentialProtocolsList)
                {
                    if (analyzedProtocolEntryPoint.HasManifest_Protocol == false)
                    {
                        // One issue per entry point, each carrying that single entry as its
                        // payload.
                        AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_Protocol_NeedingManifestSupport, analyzedProtocolEntryPoint);
                        // For entries where UsesCOMOBjectNotExe is true, the issue records the
                        // schema text in WhyIssueNotFixable. Every issue from this loop goes to
                        // the recommended list either way.
                        if (analyzedProtocolEntryPoint.UsesCOMOBjectNotExe == true)
                        {
                            analyzedIssue.IssueNotFixableAtCurrent = false;
                            analyzedIssue.WhyIssueNotFixable = "COM based Protocol handlers not supported by schema.";
                        }
                        this.OrderedAddToRecommendedList(analyzedIssue);
                    }
                }
            }
            catch (Exception Ex1)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Protocol Handlers", Ex1.Message);
            }
        }
        
        /// <summary>
        /// Collects the font file names already declared in the manifest from both the
        /// package-level uap7 shared fonts and the per-application uap4 shared fonts. It then
        /// checks every package ingredient with a font extension against that collection. Fonts
        /// without a declaration, apart from names containing braces, go into a single issue.
        /// AutoFixFonts only decides whether that issue is recommended or optional.
        /// </summary>
        private void Analyze_Fonts(Ingredients ingredients, AppXManifest currentAppXManifest, bool AutoFixFonts)
        {
            try
            {
                // fontsMissing is set together with each addition to fontsNotInPackage, so it is
                // true exactly when that list is non-empty.
                bool fontsMissing = false;
                List<Ingredient> fontsNotInPackage = new List<Ingredient>();
                List<string> fontsCurrentlyInPackage = new List<string>();
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    // Package-level shared fonts declaration. Its entries are gathered in the same
                    // way as the application-level ones below.
                    IPackage.Uap7.PackageExtension SharedFontsWin11 = currentAppXManifest.IManifestPackage.man_PackageExtensions.FindPackageExtensionUap7SharedFonts();
                    if (SharedFontsWin11 != null)
                    {
                        if (SharedFontsWin11.Uap7_SharedFontsList != null)
                        {
                            foreach (var fontList in SharedFontsWin11.Uap7_SharedFontsList)
                            {
                                foreach (var f in fontList.Fonts)
                                {
                                    // The declared File value is kept as written. It is matched
                                    // later by suffix, so any folder prefix in it does not matter.
                                    fontsCurrentlyInPackage.Add(f.File);
                                }
                            }
                        }
                    }
                }
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application application in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (application.Extensions != null)
                        {
                            if (application.Extensions.Uap4_ExtensionsList != null)
                            {
                                foreach (IPackage.Uap4.ApplicationExtension applicationExtension in application.Extensions.Uap4_ExtensionsList)
                                {
                                    // Extensions with a null or empty shared fonts list contribute
                                    // nothing.
                                    if ((applicationExtension.Uap4_SharedFontsList != null) && (applicationExtension.Uap4_SharedFontsList.Count > 0))
                                    {
                                        foreach (IPackage.Uap4.SharedFonts sharedFonts in applicationExtension.Uap4_SharedFontsList)
                                        {
                                            foreach (IPackage.Uap4.Font font in sharedFonts.Fonts)
                                            {
                                                fontsCurrentlyInPackage.Add(font.File);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Every ingredient is checked, and only its package name is used.
                foreach (Ingredient ingredient in ingredients.IngredientList)
                {
                    // The extension test lowercases the name, so .FON, .TTF, .OTF and .FNT also
                    // qualify, for example VFS\Fonts\MyFont.TTF.
                    if (ingredient.PackageName.ToLower().EndsWith(".fon") || ingredient.PackageName.ToLower().EndsWith(".ttf") ||
                        ingredient.PackageName.ToLower().EndsWith(".otf") || ingredient.PackageName.ToLower().EndsWith(".fnt"))
                    {
                        bool fontFoundInManifest = false;
                        // The name is URL-decoded first. ReplacementUrlDecode then turns any
                        // percent sign left in the decoded text into an underscore before
                        // matching.
                        string urlDecode = System.Web.HttpUtility.UrlDecode(ingredient.PackageName);
                        string repllacementUrlDecoded = this.ReplacementUrlDecode(urlDecode);
                        // Only the segment after the last backslash is compared. For example
                        // VFS\Fonts\a.ttf becomes a.ttf, and a name with no backslash is used
                        // whole.
                        if (repllacementUrlDecoded.Contains("\\"))
                        {
                            repllacementUrlDecoded = repllacementUrlDecoded.Substring(repllacementUrlDecoded.LastIndexOf("\\") + 1);
                        }
                        foreach (string fc in fontsCurrentlyInPackage)
                        {
                            // A declared file matches when it ends with the decoded file name,
                            // using the default case-sensitive EndsWith. The first match stops the
                            // search.
                            if (fc.EndsWith(repllacementUrlDecoded))
                            {
                                fontFoundInManifest = true;
                                break;
                            }
                        }

                        // Ingredients whose package name contains { or } are never reported, even
                        // when no declaration matched them.
                        if ((!fontFoundInManifest) && (!ingredient.PackageName.Contains("{")) && (!ingredient.PackageName.Contains("}")))
                        {
                            fontsMissing = true;
                            fontsNotInPackage.Add(ingredient);
                        }
                    }
                }
                if (fontsMissing)
                {
                    // One issue lists every undeclared font ingredient.
                    AnalyzedIssue fontIssue = new AnalyzedIssue(AnalyzedIssueType.IssueTypeFontsNeedingManifestSupport, fontsNotInPackage);
                    // AutoFixFonts set files the issue as recommended. Otherwise it is only
                    // optional.
                    if (AutoFixFonts)
                    {
                        this.OrderedAddToRecommendedList(fontIssue);
                    }
                    else
                    {
                        this.OrderedAddToOptionalList(fontIssue);
                    }
                }
            }
            catch (Exception Ex1)
            {
                // Any failure abandons the font check for the whole package and is logged once.
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Fonts", Ex1.Message);
            }
        }
        
        /// <summary>
        /// Copies input one character at a time and replaces each percent sign with an underscore.
        /// When at least two characters follow the percent sign and those two parse as an int, they
        /// are dropped too, so a%20b becomes a_b. Otherwise only the percent sign is replaced, so
        /// %2F becomes _2F because 2F does not parse. A percent sign in the last two positions is
        /// kept, so ab%1 stays ab%1.
        /// </summary>
        private string ReplacementUrlDecode(string input)
        {

            // The result is built by string concatenation, one character or underscore per step.
            string str = "";
            try
            {
                for (int i = 0; i < input.Length; i++)
                {
                    if (input[i] == '%')
                    {
                        // input.Length greater than i + 2 means at least two characters exist
                        // after the percent sign, so the two-character Substring below cannot run
                        // past the end.
                        if (input.Length > (i + 2))
                        {
                            // Only decimal text passes int.TryParse, so hex escapes containing
                            // letters are not consumed.
                            if (int.TryParse(input.Substring((i + 1), 2), out _))
                            {
                                str += "_";
                                // Skips the two digits. The loop's own increment then moves past
                                // the last one.
                                i += 2;
                            }
                            else
                            {
                                str += "_";
                            }
                        }
                        else
                        {
                            str += input[i].ToString();
                        }
                    }
                    else
                    {
                        str += input[i].ToString();
                    }
                }
            }
            catch
            {
                // Any exception returns the input unchanged. For a null input, the Length access
                // throws and null is returned.
                str = input; //just default to original input
            }
            return str;
        }
        
        /// <summary>
        /// Reads the system and current user Environment keys into AnalyzedEnvironmentVariableList,
        /// marking each variable with WasSystem. Then, for every variable named PATH, it converts
        /// each folder in the value to a package-relative VFS path and sorts it into the fixable or
        /// unfixable loader search order list, keeping the fixable total within five. This method
        /// uses the _Current_AppXManifest and _Ingredients fields instead of taking parameters.
        /// </summary>
        private void Analyze_Env()
        {
            // Counted once before the loop. Each entry added as fixable here raises it, so the
            // room check below counts both the manifest entries and those already proposed.
            int currentLSOCount;

            // Without a virtual registry, nothing is read, but the PATH analysis below still runs
            // over whatever the variable list already holds.
            if (_VRegistry != null)
            {
                // One try covers both keys, so an exception while reading system variables also
                // skips the user variables.
                try
                {
                    VRegKey envKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment");
                    if (envKey != null)
                    {
                        foreach (VRegItem item in envKey.SubItems)
                        {
                            // Reg_DataArrayToString turns the raw value data into the text that is
                            // later split on semicolons.
                            AnalyzedEnvironmentVariable analyzedEnvironmentVariable = new AnalyzedEnvironmentVariable
                            {
                                VariableName = item.Name,
                                VariableValue = item.Data.Reg_DataArrayToString(),
                                WasSystem = true
                            };
                            AnalyzedEnvironmentVariableList.Add(analyzedEnvironmentVariable);
                        }
                    }
                    // The user hive path uses the same SID placeholder as the user classes scans.
                    VRegKey userEnvKey = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Environment");
                    if (userEnvKey != null)
                    {
                        foreach (VRegItem item in userEnvKey.SubItems)
                        {
                            AnalyzedEnvironmentVariable analyzedEnvironmentVariable = new AnalyzedEnvironmentVariable
                            {
                                VariableName = item.Name,
                                VariableValue = item.Data.Reg_DataArrayToString(),
                                WasSystem = false
                            };
                            AnalyzedEnvironmentVariableList.Add(analyzedEnvironmentVariable);
                        }
                    }
                }
                catch (Exception Ex1)
                {
                    ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Environment Variables", Ex1.Message);
                }
            }

            // Counted after both keys are read, so the room check starts from the LSO entries the
            // manifest already has.
            currentLSOCount = CountCurrentLSO(_Current_AppXManifest);
            foreach (AnalyzedEnvironmentVariable envVariable in AnalyzedEnvironmentVariableList)
            {
                // The per-variable try means a failure on one PATH variable is logged and the next
                // variable is still analyzed.
                try
                {
                    // The PATH name is matched ignoring case. A system PATH and a user PATH are
                    // each processed and can each raise their own issues.
                    if (envVariable.VariableName.Equals("PATH", StringComparison.OrdinalIgnoreCase))
                    {
                        bool pathFixables = false;
                        bool pathUnFixables = false;
                        // Empty pieces, such as those from ;; or a trailing semicolon, are skipped
                        // by the length test below.
                        string[] paths = envVariable.VariableValue.Split(';');
                        bool notVFS = false;
                        bool folderNotInPackage = false;
                        bool alreadyAnLSO = false;
                        bool noRoomInList = false;
                        // These flags only record which reasons occurred, and they are used to
                        // build the explanation text of the unfixable issue.
                        bool notAGoodCandidate = false;
                        foreach (string pe in paths)
                        {
                            if (pe.Length > 0)
                            {
                                string convertedPath = pe;
                                // Paths containing % go through three conversions: the environment
                                // variable is replaced with a relative path, that is mapped to a
                                // native path, and the native path is mapped back to a
                                // package-relative VFS path. Other paths are unquoted and have
                                // their registry tokens mapped to VFS.
                                if (convertedPath.Contains("%"))
                                {
                                    convertedPath = convertedPath.ReplacePathEnvVariableWithRelativePath();
                                    convertedPath = convertedPath.ReplacePackageRelativeVFSPathWithNativePath();
                                    convertedPath = convertedPath.ReplaceNativePathWithPackageRelativeVFSPath();
                                }
                                else
                                {
                                    convertedPath = convertedPath.RemoveExternalQuotesIfPresent().ReplaceAllRegistryPathWithVFS();
                                }
                                // Quotes are stripped again, because the percent-sign route above
                                // did not remove them.
                                convertedPath = convertedPath.RemoveExternalQuotesIfPresent();
                                // Only results that begin with VFS\ can become LSO entries. The
                                // test is case-sensitive, and everything else is tagged Not a VFS
                                // path.
                                if (convertedPath.StartsWith("VFS\\"))
                                {
                                    // The folder must exist among the package ingredients.
                                    if (_Ingredients.FindIfFolderIsInIngredients(convertedPath))
                                    {
                                        // A folder already in the manifest's LSO, or already
                                        // accepted by
                                        // IsFolderAlreadyInCountCurrentAppPathsToLSOFixable, is
                                        // tagged as already in the list.
                                        if (!IsFolderAlreadyInCurrentLSO(_Current_AppXManifest, convertedPath) && !IsFolderAlreadyInCountCurrentAppPathsToLSOFixable(convertedPath))
                                        {
                                            // IsFolderNotACandidateForLSO is called with null as
                                            // its second argument, and a true result tags the
                                            // folder as already handled.
                                            if (!IsFolderNotACandidateForLSO(convertedPath, null))
                                            {
                                                // At most five LSO entries in total. For example,
                                                // with three already in the manifest, the first two
                                                // qualifying folders are accepted and raise the
                                                // count to five, and a third is tagged as no more
                                                // room.
                                                if (currentLSOCount < 5)
                                                {
                                                    pathFixables = true;
                                                    // The fixable list is a class-level field, so it
                                                    // holds entries from every PATH variable processed
                                                    // so far.
                                                    AnalyzedPathToLoaderSearchOrderListFixable.Add(convertedPath);
                                                    currentLSOCount++;
                                                }
                                                else
                                                {
                                                    pathUnFixables = true;
                                                    noRoomInList = true;
                                                    // Unfixable entries keep the path followed by four
                                                    // spaces and a bracketed reason, and this text is
                                                    // what is shown in the issue.
                                                    AnalyzedPathToLoaderSearchOrderListUnFixable.Add(convertedPath + "    [No more room in the LSO list]");
                                                }
                                            }
                                            else
                                            {
                                                pathUnFixables = true;
                                                notAGoodCandidate = true;
                                                AnalyzedPathToLoaderSearchOrderListUnFixable.Add(convertedPath + "    [Not a good candidate as already handled]");
                                            }
                                        }
                                        else
                                        {
                                            pathUnFixables = true;
                                            alreadyAnLSO = true;
                                            AnalyzedPathToLoaderSearchOrderListUnFixable.Add(convertedPath + "    [Already in the LSO list]");
                                        }
                                    }
                                    else
                                    {
                                        pathUnFixables = true;
                                        folderNotInPackage = true;
                                        AnalyzedPathToLoaderSearchOrderListUnFixable.Add(convertedPath + "    [Folder is not in the package]");
                                    }
                                }
                                else
                                {
                                    pathUnFixables = true;
                                    notVFS = true;
                                    AnalyzedPathToLoaderSearchOrderListUnFixable.Add(convertedPath + "    [Not a VFS path]");
                                }
                            }
                        }
                        // The issue takes the whole class-level fixable list, so it also contains
                        // entries added while processing any earlier PATH variable.
                        if (pathFixables)
                        {
                            AnalyzedIssue envIssue1 = new AnalyzedIssue(AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable, AnalyzedPathToLoaderSearchOrderListFixable);
                            this.OrderedAddToRecommendedList(envIssue1);
                        }
                        if (pathUnFixables)
                        {
                            AnalyzedIssue envIssue2 = new AnalyzedIssue(AnalyzedIssueType.IssueType_PathToLoaderSearchOrderUnFixable, AnalyzedPathToLoaderSearchOrderListUnFixable);
                            envIssue2.IssueNotFixableAtCurrent = true;
                            // The reason text starts as a single space, so the Length > 1 tests
                            // below add a comma only once a reason is already present. For
                            // example, notVFS plus noRoomInList gives " Not a VFS path, No more
                            // room in the LSO list."
                            envIssue2.WhyIssueNotFixable = " ";
                            if (notVFS)
                            {
                                envIssue2.WhyIssueNotFixable += "Not a VFS path";
                            }
                            if (folderNotInPackage)
                            {
                                if (envIssue2.WhyIssueNotFixable.Length > 1)
                                {
                                    envIssue2.WhyIssueNotFixable += ", ";
                                }
                                envIssue2.WhyIssueNotFixable += "Folder is not in the package";
                            }
                            if (alreadyAnLSO)
                            {
                                if (envIssue2.WhyIssueNotFixable.Length > 1)
                                {
                                    envIssue2.WhyIssueNotFixable += ", ";
                                }
                                envIssue2.WhyIssueNotFixable += "Already in the LSO list";
                            }
                            if (notAGoodCandidate)
                            {
                                if (envIssue2.WhyIssueNotFixable.Length > 1)
                                {
                                    envIssue2.WhyIssueNotFixable += ", ";
                                }
                                envIssue2.WhyIssueNotFixable += "Not a good candidate as already handled";
                            }
                            if (noRoomInList)
                            {
                                if (envIssue2.WhyIssueNotFixable.Length > 1)
                                {
                                    envIssue2.WhyIssueNotFixable += ", ";
                                }
                                envIssue2.WhyIssueNotFixable += "No more room in the LSO list";
                            }
                            // The closing period is appended after every reason whose flag was
                            // set.
                            envIssue2.WhyIssueNotFixable += ".";
                            this.OrderedAddToUnfixableList(envIssue2);
                        }
                    }
                }
                catch (Exception Ex1)
                {
                    ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Environment Variables", Ex1.Message);
                }
            }
        }

        /// <summary>
        /// Looks up the machine and current user App Paths keys and passes each one it finds to
        /// Process_AppPathsKeys with the manifest. Each lookup has its own try, so a failure in the
        /// machine key is logged and the user key is still processed. The outer catch only logs
        /// what escapes those inner handlers.
        /// </summary>
        private void Analyze_AppPaths(AppXManifest currentAppXManifest)
        {
            try
            {
                if (_VRegistry != null)
                {
                    try
                    {
                        // Machine-wide App Paths. A missing key simply skips this part.
                        VRegKey Apps = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths");
                        if (Apps != null)
                        {
                            this.Process_AppPathsKeys(currentAppXManifest, Apps);
                        }
                    }
                    catch (Exception Ex1)
                    {
                        ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing AppPath Registrations", Ex1.Message);
                    }
                    try
                    {
                        // Per-user App Paths, reached through the same SID placeholder segment as
                        // the other user-hive lookups.
                        VRegKey AppsUser = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths");
                        if (AppsUser != null)
                        {
                            this.Process_AppPathsKeys(currentAppXManifest, AppsUser);
                        }
                    }
                    catch (Exception Ex1)
                    {
                        ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing AppPath Registrations", Ex1.Message);
                    }
                }
            }
            catch (Exception Ex1)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing AppPath Registrations", Ex1.Message);
            }
        }
        #endregion
    }
}
