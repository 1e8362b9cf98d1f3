/*
 * Finds COM classes registered in the captured virtual registry but missing from the package
 * manifest, sorts them into fixable, remediation, exe and non-fixable buckets, and records
 * matching analysis issues. Analyze_MissingComClsidRegistrations clears the shared
 * AnalyzedAll_ComClsid_RegistrationsList and scans the machine and user CLSID roots, native and
 * WOW6432Node, through LookForClsidTraditionalRegistrations, which adds one AnalyzedClsid per
 * CLSID subkey. Each unregistered fixable item then gets TypeLib and ProgID data and passes
 * through disqualifying checks. It is also matched by proxy-stub CLSID against
 * AnalyzedComInterfaceList, which this code reads and updates but never fills, as it does
 * AnalyzedTypelibList. Items are moved between buckets only after those loops, and the issue
 * entries are then rebuilt from the final bucket counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepackageMsix.IPackage.Com;
using RepackageMsix.Statics;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Rebuilds every CLSID issue type from scratch. fileFilters is used only near the end, to
        /// relabel non-fixable items whose file lies outside the package. Any exception is logged
        /// as an event and not rethrown, so callers never see a failure from this method.
        /// </summary>
        public void Analyze_MissingComClsidRegistrations(
            Ingredients ingredients, AppXManifest currentAppXManifest,
            List<string> fileFilters)

        {
            // The buckets read later in this call are filled only by the scan below, so results
            // from an earlier run cannot leak into this one.
            AnalyzedAll_ComClsid_RegistrationsList.Clear();
            // InterfacesFixed becomes true only when an exe-registered CLSID matches an
            // interface's ProxyStubClsid32. It triggers the interface issue recount near the end.
            // VB6Fix records that at least one fixable item relies on the VB6 runtime.
            bool InterfacesFixed = false;
            bool VB6Fix = false;

            try
            {
                // Issues from a previous run are removed first, so re-analysis replaces them
                // rather than duplicating them. The lacking-registration type can sit in either
                // the optional list or the unfixed info list, so both are cleared.
                RemoveFromThisList(this.AnalyzedIssueRecommendedList,
                    AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration);
                RemoveFromThisList(this.AnalyzedIssueRecommendedList,
                    AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation);
                RemoveFromThisList(this.AnalyzedIssueRecommendedList,
                    AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer);
                RemoveFromThisList(this.AnalyzedIssueOptionalList,
                    AnalyzedIssueType.IssueType_ComClsidLackingManifestRegistration);
                RemoveFromThisList(this.AnalyzedIssueUnfixedInfoList,
                    AnalyzedIssueType.IssueType_ComClsidLackingManifestRegistration);

                // Without a virtual registry no scan happens and the cleared buckets stay empty,
                // so no CLSID issues are added. The removal-list pass and the issue creation below
                // still run, but they find nothing.
                if (_VRegistry != null)
                {
                    // User-hive keys are addressed through the placeholder SID segment exactly as
                    // it is written in the virtual registry paths.
                    var ClsIdKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\CLSID");
                    var WowClsIdKey =
                        _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\WOW6432Node\\CLSID");
                    var UserClsidKey =
                        _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\CLSID");
                    var UserWowClsidKey =
                        _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\WOW6432Node\\CLSID");

                    // All four roots are scanned when present. IsWow is true only for the
                    // WOW6432Node roots, so each item records that it came from the 32-bit view.
                    if (ClsIdKey != null)
                    {
                        LookForClsidTraditionalRegistrations(
                            ingredients,
                            currentAppXManifest,
                            ClsIdKey, false);
                    }

                    if (WowClsIdKey != null)
                    {
                        LookForClsidTraditionalRegistrations(
                            ingredients,
                            currentAppXManifest,
                            WowClsIdKey, true);
                    }

                    if (UserClsidKey != null)
                    {
                        LookForClsidTraditionalRegistrations(
                            ingredients,
                            currentAppXManifest,
                            UserClsidKey, false);

                    }
                    if (UserWowClsidKey != null)
                    {
                        LookForClsidTraditionalRegistrations(
                            ingredients,
                            currentAppXManifest,
                            UserWowClsidKey, true);

                    }

                    // These parent Classes roots are used to resolve the TypeLib and ProgID
                    // entries of fixable items. They are looked up even when no fixable item
                    // exists.
                    var ClassesKey = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes");
                    var WowClassesKey =
                        _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\WOW6432Node");
                    var UserClassesKey =
                        _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes");
                    var UserWowClassesKey =
                        _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\WOW6432Node");


                    // All per-item judging happens only when the scan produced at least one
                    // fixable item. Otherwise the code goes straight to the removal-list relabel
                    // and issue creation.
                    if (AnalyzedAll_ComClsid_RegistrationsList.UnregisteredFixableList.Count > 0)
                    {
                        var RecommendedRemoved = new List<AnalyzedClsid>();
                        var NotFixItemList = new List<AnalyzedClsid>();
                        var PossibleRemediationList = new List<AnalyzedClsid>();
                        var TypelibNotFoundItemList = new List<AnalyzedClsid>();
                        var ProxyStubNeedsInterfaceFixItemList = new List<AnalyzedClsid>();

                        // This loop only marks items and queues them in the side lists. Moving
                        // them is deferred to after all loops so the bucket being enumerated is
                        // not changed mid-loop.
                        foreach (var FixItem in AnalyzedAll_ComClsid_RegistrationsList
                            .UnregisteredFixableList)
                        {
                            // Any single VB6-runtime item is enough to request the VB6 issue
                            // later.
                            if (FixItem.isVB6Runtime)
                                VB6Fix = true;
                                
                            // Every available Classes root is searched, so a TypeLib or ProgID
                            // registered in either registry view or in the user hive can be found
                            // for the item.
                            if (ClassesKey != null)
                            {
                                LookForTypeLibDefinition(ClassesKey, FixItem);
                                LookForProgIdDefinition(ClassesKey, FixItem);
                            }

                            if (WowClassesKey != null)
                            {
                                LookForTypeLibDefinition(WowClassesKey, FixItem);
                                LookForProgIdDefinition(WowClassesKey, FixItem);
                            }

                            if (UserClassesKey != null)
                            {
                                LookForTypeLibDefinition(UserClassesKey, FixItem);
                                LookForProgIdDefinition(UserClassesKey, FixItem);
                            }

                            if (UserWowClassesKey != null)
                            {
                                LookForTypeLibDefinition(UserWowClassesKey, FixItem);
                                LookForProgIdDefinition(UserWowClassesKey, FixItem);
                            }

                            bool IsPersistentHandler = false;
                            // A PersistentHandler or PersistentAddinsRegistered subkey marks the
                            // class as a handler registration. The name match ignores case, and
                            // the first match ends the search.
                            if (FixItem.clsid_key.SubKeys.Count > 0)
                            {
                                foreach (var subkey in FixItem.clsid_key.SubKeys)
                                {
                                    if (subkey.KeyName.Equals("PersistentAddinsRegistered", StringComparison.OrdinalIgnoreCase) || subkey.KeyName.Equals("PersistentHandler", StringComparison.OrdinalIgnoreCase))
                                    {
                                        IsPersistentHandler = true;
                                        break;
                                    }
                                }
                            }

                            // This chain sets at most one reason per item, and the first matching
                            // condition wins. Handler detection comes first, so a handler is
                            // rejected no matter what its file path is.
                            if (IsPersistentHandler)
                            {
                                FixItem.IsPossibleToFix = false;
                                FixItem.WhyNotFixable =
                                    "PersistentHandlers have not been supported since Windows XP.";
                                NotFixItemList.Add(FixItem);
                            }
                            else if (FixItem.IsManaged)
                            {
                                // The managed class name has to pass the same character rules as a
                                // ProgID to be written into the manifest.
                                if (!global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ProgId_String(FixItem.managedClass))
                                {
                                    FixItem.IsPossibleToFix = false;
                                    FixItem.WhyNotFixable =
                                        "The form of this managed COM class not supported in the AppXManifest due to character limitations, but should still work.";
                                    NotFixItemList.Add(FixItem);

                                }
                            }
                            else if (FixItem.GetFilePath == null)
                            {
                                // The reason depends on whether any server type flag is set. A set
                                // flag means the vendor registered a server type whose file was
                                // not found. No flag means the key carries no server type at all.
                                FixItem.IsPossibleToFix = false;
                                if (FixItem.isInProcess32 || FixItem.isInProcess32WithExe || FixItem.isLocalServer || FixItem.isService || FixItem.isInProcHandler)
                                {
                                    FixItem.WhyNotFixable =
                                        "Clsid in the registry by vendor for the filepath was not found in the package.";
                                }
                                else
                                {
                                    FixItem.WhyNotFixable =
                                        "No CLSID type (i.e. InProcess32) present in vendor registration.";
                                }
                                NotFixItemList.Add(FixItem);
                            }
                            else if (FixItem.FileIsNotInPackage)
                            {
                                // The file path was resolved, but the file is now flagged as
                                // absent from the package.
                                FixItem.IsPossibleToFix = false;
                                FixItem.WhyNotFixable =
                                    "Vendor clsid filepath no longer in package (cleanup operations).";
                                NotFixItemList.Add(FixItem);
                            }
                            else if (FixItem.typelib != null &&
                                FixItem.typelibKey == null)
                            {
                                // The item references a TypeLib whose registry key was not found.
                                // A well-formed GUID means the TypeLib registration is absent. A
                                // malformed value means the reference itself cannot be resolved.
                                FixItem.IsPossibleToFix = false;
                                if (global::RepackageMsix.IPackage.GeneralTypes.Statics
                                    .Validate_GUID_String(FixItem.typelib))

                                {
                                    FixItem.WhyNotFixable =
                                        "Vendor referenced typelib is not present in the registry.";
                                }
                                else
                                {
                                    FixItem.WhyNotFixable =
                                        "Vendor referenced typelib is not in the form of a GUID.";
                                }
                                NotFixItemList.Add(FixItem);
                            }


                            // This check runs independently of the chain above. An item with
                            // neither a ProgID nor a file path gets this reason, which replaces
                            // any earlier one unless the item is a persistent handler.
                            if (FixItem.progId == null && FixItem.GetFilePath == null)
                            {
                                FixItem.IsPossibleToFix = false;
                                if (!IsPersistentHandler)
                                {
                                    // If a server type flag is set, the vendor declared a server
                                    // but left nothing resolvable behind. Without such a flag, the
                                    // value names on the key decide the message.
                                    if (FixItem.isInProcess32 ||
                                        FixItem.isInProcess32WithExe ||
                                        FixItem.isLocalServer)
                                    {
                                        FixItem.WhyNotFixable =
                                            "Vendor referenced Progid and filepath not found.";
                                    }
                                    else
                                    {
                                        bool IsAppId = false;
                                        if (FixItem.clsid_key != null)
                                        {
                                            // Every value on the CLSID key is checked. If several
                                            // are named AppId, the last one's data ends up quoted
                                            // in the reason.
                                            foreach (var item in FixItem.clsid_key.SubItems)
                                            {
                                                if (item.Name.Equals("AppId", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    FixItem.WhyNotFixable =
                                                        "CLSID appears to only provide an AppID " + Reg_DataArrayToString(item.Data) + " back-reference; not needed.";
                                                    IsAppId = true;
                                                }
                                            }
                                        }
                                        // A key with no server type, no ProgID, no file path and
                                        // no AppId value is treated as a stray entry, not a real
                                        // class registration.
                                        if (!IsAppId)
                                        { 
                                            FixItem.WhyNotFixable =
                                                "Does not seem to really be a CLSID, vendor installer added unused entries or dirty capture of unrelated COM.";
                                        }
                                    }
                                }
                                NotFixItemList.Add(FixItem);
                            }
                            else if (FixItem.typelib != null &&
                                FixItem.typelibKey == null)
                            {
                                // See if it is possible to fix as an item in
                                // comInterface.TypelibItem... AND/OR typelib
                                // interLeaved within
                                // progID-Curver-CurVer and PropgID->
                                // Deal with this as one of these later...
                                if ((FixItem.progId_Key != null))
                                {
                                    PossibleRemediationList.Add(FixItem);
                                }
                                else if (!IsPersistentHandler)
                                {
                                    // A LocalServer item or an exe registered through
                                    // InprocServer32 is not rejected here, even though its TypeLib
                                    // is missing.
                                    if (!FixItem.isLocalServer && !FixItem.isInProcess32WithExe)
                                    {
                                        FixItem.IsPossibleToFix = false;
                                        // The reason names the missing TypeLib only for in-process
                                        // servers and handlers. Any other type is reported as
                                        // unsupported.
                                        if (FixItem.isInProcess32 ||
                                            FixItem.isInProcHandler)

                                        {
                                            FixItem.WhyNotFixable =
                                                "Vendor referenced typelib not found in registry.";
                                        }
                                        else
                                        {
                                            FixItem.WhyNotFixable =
                                                "Is not a supported COM clsid type.";
                                        }
                                        NotFixItemList.Add(FixItem);
                                    }
                                }

                            }
                            else if (FixItem.typelib != null &&
                                FixItem.typelibKey != null)
                            {
                                // When the TypeLib key exists, the item takes over the reason from
                                // the TypeLib analysis. That happens only if the TypeLib is absent
                                // from the manifest and already judged not fixable. The GUID
                                // comparison uses ==, so it is exact and case-sensitive, unlike
                                // the CLSID comparisons below.
                                foreach (var typelib in AnalyzedTypelibList)
                                {

                                    if (typelib.TypelibGuid == FixItem.typelib &&
                                        typelib.IsPresentInManifest == false &&
                                        typelib.IsNotFixable == true)
                                    {


                                        NotFixItemList.Add(FixItem);
                                        FixItem.WhyNotFixable = typelib.WhyNotFixable;
                                    }
                                }
                            }
                        }

                        // Before moving the items, find any item that has a proxystub
                        // interface clsid that is already in App manifest...
                        foreach (var FixItem in AnalyzedAll_ComClsid_RegistrationsList
                            .UnregisteredFixableList)
                        {
                            if (FixItem.isVB6Runtime)
                                VB6Fix = true;

                            // The normalised CLSID is compared with OrdinalIgnoreCase, so letter
                            // case in either registry value does not affect the match.
                            string clsid = Guid_RemoveBracketsLowerCase(FixItem.clsid_guid);
                            // The replacement id is created lazily and at most once per CLSID.
                            // Every interface whose proxy-stub points at this CLSID gets the same
                            // value, while a new Guid.NewGuid value is made for each CLSID and
                            // each run.
                            string reusableMagicStringInterfaceId = null;
                            foreach (var Inter in AnalyzedComInterfaceList)
                            {
                                // Interfaces already judged not fixable are left untouched, so
                                // they never get a replacement id.
                                if (Inter.IsNotFixable)
                                    continue;
                                // ProxyStubClsid takes precedence. ProxyStubClsid32 is consulted
                                // only when ProxyStubClsid is null. A value without surrounding
                                // braces is never matched.
                                if (Inter.ProxyStubClsid != null)
                                {
                                    if (Inter.ProxyStubClsid.StartsWith("{") &&
                                        Inter.ProxyStubClsid.EndsWith("}"))
                                    {
                                        var Interface_clsid =
                                            Guid_RemoveBracketsLowerCase(Inter.ProxyStubClsid);
                                        if (clsid.Equals(Interface_clsid,
                                            StringComparison.OrdinalIgnoreCase))
                                        {
                                            // If the interface is not yet in the manifest, its
                                            // proxy reference is redirected to the generated id,
                                            // so the CLSID itself can still be registered. If it
                                            // is already in the manifest, the CLSID is rejected
                                            // instead.
                                            if (!Inter.IsInManifest)
                                            {
                                                if (reusableMagicStringInterfaceId == null)
                                                {
                                                    reusableMagicStringInterfaceId =
                                                        Guid_RemoveBracketsLowerCase(Guid.NewGuid().ToString());
                                                }

                                                Inter.NeedToReplaceProxyWithThis = reusableMagicStringInterfaceId;
                                            }
                                            else
                                            {
                                                FixItem.IsPossibleToFix = false;
                                                FixItem.WhyNotFixable =
                                                    "The CLSID is already defined in the AppXManifest as a proxystub. This should OK in MSIX, but if you have a case where it is not OK, notify LorroTia.";
                                            }

                                            // The item is queued only when it is already
                                            // unfixable, whether it was rejected just now or
                                            // earlier in the first pass.
                                            if (!FixItem.IsPossibleToFix)
                                            {
                                                NotFixItemList.Add(FixItem);
                                            }
                                        }
                                    }
                                }
                                else if (Inter.ProxyStubClsid32 != null)
                                {
                                    if (Inter.ProxyStubClsid32.StartsWith("{") && Inter.ProxyStubClsid32.EndsWith("}"))
                                    {
                                        var Interface_clsid =
                                            Guid_RemoveBracketsLowerCase(Inter.ProxyStubClsid32);
                                        if (clsid.Equals(Interface_clsid,
                                            StringComparison.OrdinalIgnoreCase))
                                        {
                                            // Same handling as the ProxyStubClsid branch, applied
                                            // to the 32-bit proxy-stub value.
                                            if (!Inter.IsInManifest)
                                            {
                                                if (reusableMagicStringInterfaceId == null)
                                                {
                                                    reusableMagicStringInterfaceId =
                                                        Guid_RemoveBracketsLowerCase(Guid.NewGuid().ToString());
                                                }

                                                
                                                Inter.NeedToReplaceProxyWithThis =
                                                    reusableMagicStringInterfaceId;
                                            }
                                            else
                                            {
                                                FixItem.IsPossibleToFix = false;
                                                FixItem.WhyNotFixable =
                                                    "The CLSID is already defined in the AppXManifest as a proxystub.  This is probably OK to ignore.";
                                            }

                                            if (!FixItem.IsPossibleToFix)
                                            {
                                                NotFixItemList.Add(FixItem);
                                            }
                                        }
                                    }

                                }
                            }
                        }


                        // Exe-registered CLSIDs are matched only against ProxyStubClsid32. A match
                        // makes the interface not fixable, because the CLSID is handled at package
                        // level first, and this is what sets InterfacesFixed.
                        foreach (var FixItem in AnalyzedAll_ComClsid_RegistrationsList
                            .UnregisteredFixableExeList)
                        {
                            string clsid = Guid_RemoveBracketsLowerCase(FixItem.clsid_guid);
                            foreach (var Inter in AnalyzedComInterfaceList)
                            {
                                if (Inter.IsNotFixable)
                                    continue;
                                if (Inter.ProxyStubClsid32 != null)
                                {
                                    if (Inter.ProxyStubClsid32.StartsWith("{") &&
                                        Inter.ProxyStubClsid32.EndsWith("}"))
                                    {
                                        var Interface_clsid =
                                            Guid_RemoveBracketsLowerCase(Inter.ProxyStubClsid32);
                                        if (clsid.Equals(Interface_clsid,
                                            StringComparison.OrdinalIgnoreCase))
                                        {
                                            Inter.IsNotFixable = true;
                                            Inter.WhyNotFixable =
                                                "The CLSID will be fixed at the package-level first.";
                                            InterfacesFixed = true;

                                            // Manifest com extensions are searched only when
                                            // package extensions exist. The category comparison is
                                            // ordinal and case-sensitive.
                                            if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                                            {
                                                foreach (var ext in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                                                {
                                                    if (ext.Category.Equals("windows.comInterface"))
                                                    {
                                                        foreach (var comInterface in ext.ComInterfaces)

                                                        {
                                                            // A CLSID already defined under a comInterface
                                                            // extension is queued for removal from the exe
                                                            // bucket. The break leaves only the comInterface
                                                            // loop, so the remaining extensions are still
                                                            // checked.
                                                            if (comInterface.HasClsidDefinition(FixItem.clsid_guid))
                                                            {
                                                                FixItem.IsPossibleToFix = false;
                                                                FixItem.WhyNotFixable =
                                                                    "The CLSID is already defined using ProxyStub. This is likely OK to ignore.";
                                                                ProxyStubNeedsInterfaceFixItemList.Add(FixItem);
                                                                break;
                                                            }
                                                        }
                                                    }

                                                }
                                            }

                                            // An item rejected by the manifest check goes only to
                                            // the proxy-stub list. Any other matched item is
                                            // queued for the non-fixable bucket. Either way, the
                                            // interface scan for this item stops at its first
                                            // match.
                                            if (!FixItem.IsPossibleToFix)
                                                break;
                                            NotFixItemList.Add(FixItem);
                                            break;
                                        }

                                    }
                                }
                            }

                        }


                        // move the items that were determined fixable, but, still
                        // cannot be fixed for one reason or another.
                        foreach (var RecommendedRemovedItem in RecommendedRemoved)
                        {
                            AnalyzedAll_ComClsid_RegistrationsList.MoveItemToRegistered(
                                RecommendedRemovedItem);
                        }


                        // Remediation items are moved into their own bucket, which later produces
                        // the TypeLib remediation issue.
                        foreach (var notfixitem in PossibleRemediationList)
                        {
                            AnalyzedAll_ComClsid_RegistrationsList
                                .MoveItemToUnregisteredFixableRemediation(notfixitem);
                        }


                        // Items rejected by any check above move to the non-fixable bucket. That
                        // bucket feeds the unfixable issue and the removal-list relabel below.
                        foreach (var notfixitem in NotFixItemList)
                        {
                            AnalyzedAll_ComClsid_RegistrationsList
                                .MoveItemToUnregisteredNonFixable(notfixitem);
                        }

                        foreach (var notfixitem in TypelibNotFoundItemList)
                        {
                            AnalyzedAll_ComClsid_RegistrationsList
                                .RemoveItemFromUnregistered(notfixitem);
                        }

                        // These items are dropped from the exe bucket without entering the
                        // non-fixable bucket, so no issue reports them.
                        foreach (var ProxyNeedInterfaceItem in ProxyStubNeedsInterfaceFixItemList)
                        {
                            AnalyzedAll_ComClsid_RegistrationsList
                                .RemoveItemFromUnregisteredExe(ProxyNeedInterfaceItem);

                        }
                    }
                }

                // Fix any that were disqualified for having an outside filepath
                // if they are slated for removal
                foreach (var eitem in AnalyzedAll_ComClsid_RegistrationsList
                    .UnregisteredNonfixableList)
                {
                    if (eitem.filepath != null)
                    {
                        if (eitem.FileIsNotInPackage)
                        {
                            // The registry-style path is converted to its package VFS form so it
                            // can be compared with the removal patterns. The first matching
                            // pattern wins.
                            string fileToCheck = Statics.StaticClass
                                .ReplaceRegistryPathWithVFS(eitem.filepath);
                            foreach (var filePattern in fileFilters)
                            {
                                try
                                {
                                    // Exceptions from matching are swallowed one pattern at a
                                    // time, so a bad pattern cannot stop the other patterns from
                                    // being tried.
                                    if (MatchFilePattern(fileToCheck, filePattern))
                                    {
                                        eitem.WhyNotFixable = "Associated file was in removal list.";
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                // Only exe-CLSID matches can change interface fixability here, so the interface
                // issues are re-evaluated only in that case.
                if (InterfacesFixed)
                {
                    // some create MappedType interfaces have become fixable
                    // so if any exist that are mark to be fixed, remove from
                    // those marked to be NOT fixed.
                    var fixinter = 0;
                    // If no interface is still fixable after the exe pass marked some not fixable,
                    // the recommended interface issue is removed.
                    foreach (var inter in AnalyzedComInterfaceList)
                    {
                        if (inter.GetIsFixable)
                            fixinter++;
                    }

                    if (fixinter == 0)
                    {
                        RemoveFromThisList(AnalyzedIssueRecommendedList,
                            AnalyzedIssueType
                                .IssueType_ComInterfaceNeedingManifestRegistrationFixable);
                    }

                    // GetIsNotFixable is counted separately from GetIsFixable. Any not-fixable
                    // interface produces one unfixable interface issue, created only if that issue
                    // does not already exist.
                    fixinter = 0;
                    foreach (var inter in AnalyzedComInterfaceList)
                    {
                        if (inter.GetIsNotFixable)
                            fixinter++;
                    }

                    if (fixinter > 0)
                    {
                        // Look for existing issue, do not make a duplicate
                        if (FindExistingIssue(AnalyzedIssueType
                            .IssueType_ComInterfaceLackingManifestRegistrationUnFixable) ==
                            null)
                        {
                            var interfaceIssue =
                                new AnalyzedIssue(
                                    AnalyzedIssueType
                                        .IssueType_ComInterfaceLackingManifestRegistrationUnFixable,
                                    AnalyzedComInterfaceList);

                            interfaceIssue.IssueNotFixableAtCurrent = true;
                            interfaceIssue.WhyIssueNotFixable = "Unable to fix at this time.";
                            OrderedAddToUnfixableList(interfaceIssue);
                        }
                    }
                }

                // The VB6 issue is recommended at most once, and only when no issue of that type
                // is already recorded.
                if (VB6Fix && FindExistingIssue(AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations) == null)
                {
                    var VB6Item = new AnalyzedIssue(AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations);
                    VB6Item.IssueNotFixableAtCurrent = false;
                    OrderedAddToRecommendedList(VB6Item);
                }


                // Each issue type is added only when its final bucket is non-empty. It is built
                // from the bucket after every move above, so it reflects the finished
                // classification.
                if (AnalyzedAll_ComClsid_RegistrationsList.UnregisteredFixableList.Count > 0)
                {

                    var issue = new AnalyzedIssue(
                        AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration,
                        AnalyzedAll_ComClsid_RegistrationsList.UnregisteredFixableList);
                    OrderedAddToRecommendedList(issue);
                }

                if (AnalyzedAll_ComClsid_RegistrationsList
                    .UnregisteredFixableRemediationList.Count > 0)
                {

                    var issue = new AnalyzedIssue(
                        AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation,
                        AnalyzedAll_ComClsid_RegistrationsList
                            .UnregisteredFixableRemediationList);
                    OrderedAddToRecommendedList(issue);
                }

                // Exe CLSIDs still left in the exe bucket after the proxy-stub removals are
                // reported as registered through InprocServer.
                if (AnalyzedAll_ComClsid_RegistrationsList
                    .UnregisteredFixableExeList.Count > 0)
                {

                    var issue = new AnalyzedIssue(
                        AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer,
                        AnalyzedAll_ComClsid_RegistrationsList
                            .UnregisteredFixableExeList);
                    OrderedAddToRecommendedList(issue);
                }

                // The non-fixable bucket, including any reasons relabelled from the removal list,
                // goes to the unfixable list marked as not fixable at present.
                if (AnalyzedAll_ComClsid_RegistrationsList.UnregisteredNonfixableList.Count >
                    0)
                {

                    var issue = new AnalyzedIssue(
                        AnalyzedIssueType.IssueType_ComClsidLackingManifestRegistration,
                        AnalyzedAll_ComClsid_RegistrationsList.UnregisteredNonfixableList);
                    issue.IssueNotFixableAtCurrent = true;
                    issue.WhyIssueNotFixable = "Unable to fix at this time.";
                    OrderedAddToUnfixableList(issue);
                }

            }
            catch (Exception e)
            {
                // An exception here ends the whole analysis. Issues removed at the start stay
                // removed, and issues not yet added are missing for this run.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(
                    _Current_AppXManifest.IManifestPackage.man_Identity.Name,
                    "Analyzing Missing COM Registratons", e.Message);
            }
        }

        /// <summary>
        /// Adds one analysed item per CLSID subkey under the given root. IsWow is passed through so
        /// each item records which registry view it came from.
        /// </summary>
        private void LookForClsidTraditionalRegistrations(
            Ingredients ingredients, AppXManifest currentAppXManifest, VRegKey ClsIdKey,
            bool IsWow)
        {
            try
            {
                foreach (var cls in ClsIdKey.SubKeys)
                {
                    // The try is per subkey, so one malformed CLSID is logged and skipped while
                    // the rest of the root is still scanned.
                    try
                    {
                        var item = CreateAnalyzedClsid(ingredients, currentAppXManifest,
                            ClsIdKey, cls, IsWow);
                        AnalyzedAll_ComClsid_RegistrationsList.AddItem(item);
                    }
                    catch (Exception e)
                    {
                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(
                            _Current_AppXManifest.IManifestPackage.man_Identity.Name,
                            "Analyzing Missing CLSID Registraton", e.Message);

                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch covers failures while enumerating the root's subkeys, which the
                // per-item catch does not reach.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(
                    _Current_AppXManifest.IManifestPackage.man_Identity.Name,
                    "Analyzing Missing CLSID Registratons", e.Message);

            }
        }


    }
}
