/*
 * Scans the virtual registry's machine and per-user Classes hives for COM ProgId and COM Record
 * registrations and compares them with the current AppXManifest. For ProgIds,
 * Analyze_MissingComProgIdRegistrations collects candidates through
 * Analyze_MissingComProgIdRegistrationsFrom and marks those already declared in the manifest. It
 * then decides fixability from the ProgId format and from whether a manifest COM server serves the
 * CLSID, sorts each entry into one of three lists, and raises an AnalyzedIssue for the fixable and
 * the unfixable groups. Record analysis only appends informational entries to
 * AnalyzedComRecordListInformational. The two LookFor helpers fill registry-key references on an
 * AnalyzedClsid by name matching, and they log rather than throw any exception. Every scan also
 * searches a WOW6432Node child as a second level, so 32-bit and native registrations are read in
 * one pass.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using ZalsaTia;
using ManifestApplication = RepackageMsix.IPackage.Foundation.Application;
using ManifestComServer = RepackageMsix.IPackage.Com.ComServer;
using ManifestCom2Server = RepackageMsix.IPackage.Com2.ComServer;
using ManifestCom4Server = RepackageMsix.IPackage.Com4.ComServer;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Rebuilds the three ProgId result lists on each call, so it needs _VRegistry loaded
        /// first; if neither Classes hive is found, the lists end empty and no issue is added. The
        /// same ProgId can appear in both hives, or twice within one hive when it is registered
        /// natively and under WOW6432Node.
        /// </summary>
        private void Analyze_MissingComProgIdRegistrations(AppXManifest currentAppXManifest)
        {
            // Holds every candidate from both hives; the passes below update the flags on each
            // entry in place before it is binned.
            List<AnalyzedComProgId> acpList_FromRegistryOnly_FinalDraftState = new List<AnalyzedComProgId>();

            // Cleared first so that a repeated analysis of the same package does not carry over
            // entries from an earlier run.
            AnalyzedComProgIdListUnFixable.Clear();
            AnalyzedComProgIdListFixable.Clear();
            AnalyzedComProgIdListInManifest.Clear();

            // Either hive may be absent; a null key leaves its scan skipped.
            VRegKey vregMachine = null;
            VRegKey vregUserAppv = null;
            if (_VRegistry != null)
            {
                // Any exception from the lookup is swallowed and leaves the key null, so a broken
                // or missing hive yields no candidates instead of aborting the analysis.
                try { vregMachine = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes"); }
                catch { }
                try { vregUserAppv = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes"); }
                catch { }
            }
            if (vregMachine != null)
            {
                List<AnalyzedComProgId> list = Analyze_MissingComProgIdRegistrationsFrom(currentAppXManifest, vregMachine);
                foreach (AnalyzedComProgId acp in list)
                {
                    acpList_FromRegistryOnly_FinalDraftState.Add(acp);
                }
            }
            // User-hive candidates are appended after the machine ones; nothing merges duplicates
            // at this stage.
            if (vregUserAppv != null)
            {
                List<AnalyzedComProgId> list = Analyze_MissingComProgIdRegistrationsFrom(currentAppXManifest, vregUserAppv);
                foreach (AnalyzedComProgId acp in list)
                {
                    acpList_FromRegistryOnly_FinalDraftState.Add(acp);
                }
            }

            // Ensure that ProgId is NOT already in Manifest.
            foreach (AnalyzedComProgId acp in acpList_FromRegistryOnly_FinalDraftState)
            {
                // Declaration either among the applications' ProgIds or in a package extension is
                // enough; both checks can set the flag, and neither clears it.
                if (acp.ProgId != null)
                {
                    if (currentAppXManifest.IManifestPackage.man_Applications != null)
                    {
                        ManifestApplication manApp = currentAppXManifest.IManifestPackage.man_Applications.FindApplicationWithProgId(acp.ProgId);
                        if (manApp != null)
                        {
                            acp.isInManifest = true;
                        }
                    }
                    if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                    {
                        bool found = currentAppXManifest.IManifestPackage.man_PackageExtensions.FindPackageExtension_ComProgIdDefinition(acp.ProgId);
                        if (found)
                        {
                            acp.isInManifest = true;
                        }
                    }
                }
            }

            // Only entries not yet in the manifest and with no recorded reason are judged here;
            // in-manifest entries are binned by that flag alone.
            foreach (AnalyzedComProgId acp in acpList_FromRegistryOnly_FinalDraftState)
            {
                if (acp.ProgId != null && !acp.isInManifest && acp.WhyNotFixable == null)
                {
                    // first try. Formatting problems makes it unfixable.
                    bool result = global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ProgId_String(acp.ProgId);
                    // This uses the strict validator, not ValidateProgIdReasonableOrNot, so a name
                    // that was accepted during collection only after its underscores were removed
                    // fails here and lands in the unfixable bin.
                    if (!result)
                    {
                        // This is unfixable; ZalsaTia has no solution.
                        // At this point, we know there is no value in the manifest matching it, either.
                        acp.IsFixable = false;
                        acp.WhyNotFixable = "ProgId string has incorrect format for MSIX. This is a limitation that the vendor ignored but got away with natively.  We have no solution for this issue. ";
                    }
                    else if (acp.CLSID != null)
                    {
                        // The CLSID comes from the ProgId's CLSID subkey. A hit in any of the four
                        // lookups (Com, Com2, Com4 or Com5 in-process server) means the manifest
                        // already defines the server, so only the ProgId registration is missing.
                        ManifestComServer com1Match = currentAppXManifest.IManifestPackage.FindComServerWithClsid(acp.CLSID);
                        ManifestCom2Server com2Match = currentAppXManifest.IManifestPackage.FindCom2ServerWithClsid(acp.CLSID);
                        ManifestCom4Server com4Match = currentAppXManifest.IManifestPackage.FindCom4ServerWithClsid(acp.CLSID);
                        var com5Match = currentAppXManifest.IManifestPackage.FindCom5InprocessServerWithClsid(acp.CLSID);
                        if (com1Match != null || com2Match != null || com4Match != null || com5Match != null)
                        {
                            // Success
                            acp.IsFixable = true;
                            continue;
                        }
                        else
                        {
                            // This is unfixable for now; ZalsaTia has no solution.
                            // At this point, we know there is no ComServer value in the manifest matching it, either.
                            acp.IsFixable = false;
                            acp.WhyNotFixable = "ProgId is not CURRENTLY associated with a CLSID in the AppXManifest.";
                        }
                    }
                }
            }
            // Each entry lands in exactly one bin. In-manifest takes priority over fixable, and
            // any entry not flagged fixable goes to the unfixable bin; how repeats are handled is
            // left to the SortedAdd helpers.
            foreach (AnalyzedComProgId acp in acpList_FromRegistryOnly_FinalDraftState)
            {
                if (acp.isInManifest)
                {
                    // put in the isInManifest bin.
                    SortedAddToComProgIdListInManifestIfNew(acp);
                }
                else if (acp.IsFixable)
                {
                    // put in the ISFIXABLE bin.
                    SortedAddToComProgIdListFixableIfNew(acp);
                }
                else
                {
                    // put in the UNFIXABLE bin.
                    SortedAddToComProgIdListUnFixableIfNew(acp);
                }
            }
            // One issue carries the whole group, so a package with ten fixable ProgIds yields a
            // single recommended issue, not ten.
            if (AnalyzedComProgIdListFixable.Count > 0)
            {
                AnalyzedIssue ai = new AnalyzedIssue(AnalyzedIssueType.IssueType_ComProgIdNeedingManifestRegistrationFixable, AnalyzedComProgIdListFixable);
                OrderedAddToRecommendedList(ai);
            }
            // The unfixable group is flagged and given a reason, and it goes to the unfixable list
            // rather than the recommended one.
            if (AnalyzedComProgIdListUnFixable.Count > 0)
            {
                AnalyzedIssue ai = new AnalyzedIssue(AnalyzedIssueType.IssueType_ComProgIdLackingManifestRegistrationUnFixable, AnalyzedComProgIdListUnFixable);
                ai.IssueNotFixableAtCurrent = true; // not fixable by ZalsaTia now.
                ai.WhyIssueNotFixable = "Code to fix not available at this time.";
                OrderedAddToUnfixableList(ai);
            }
            return;
        }
        /// <summary>
        /// Returns a new list of candidates found directly under the given Classes key and under
        /// its WOW6432Node child. A key is kept only if its name passes the reasonableness check,
        /// it is not one of the excluded structural keys, and it has a CLSID subkey whose default
        /// value is a braced GUID; other keys are dropped without notice.
        /// </summary>
        private List<AnalyzedComProgId> Analyze_MissingComProgIdRegistrationsFrom(AppXManifest currentAppXManifest, VRegKey ProgIdParentKey)
        {
            List<AnalyzedComProgId> consolidatedComProgIds = new List<AnalyzedComProgId>();
            foreach (VRegKey subkey in ProgIdParentKey.SubKeys)
            {
                // first find WOW6432Node before iterating through.
                if (subkey.KeyName.Equals("WOW6432Node"))
                {
                    // The WOW6432Node name match is ordinal and case-sensitive, so a node with
                    // different casing is tested as an ordinary candidate instead. Its children
                    // are filtered with the same rules as top-level keys.
                    foreach (VRegKey wowkey in subkey.SubKeys)
                    {
                        // Excludes file-extension keys (names starting with ".") and the listed
                        // structural keys such as CLSID and TypeLib. The Equals checks ignore
                        // case, but the "AppX" and "ArchiveFolder" prefix checks are
                        // case-sensitive.
                        if (ValidateProgIdReasonableOrNot(wowkey.KeyName) && !wowkey.KeyName.StartsWith(".") && !wowkey.KeyName.Equals("ActivatableClasses", StringComparison.OrdinalIgnoreCase)
                            && !wowkey.KeyName.Equals("AppID", StringComparison.OrdinalIgnoreCase) && !wowkey.KeyName.Equals("Applications", StringComparison.OrdinalIgnoreCase)
                            && !wowkey.KeyName.Equals("AppUserModelId", StringComparison.OrdinalIgnoreCase) && !wowkey.KeyName.StartsWith("AppX")
                            && !wowkey.KeyName.StartsWith("ArchiveFolder") && !wowkey.KeyName.Equals("CLSID", StringComparison.OrdinalIgnoreCase)
                            && !wowkey.KeyName.Equals("Component Categories", StringComparison.OrdinalIgnoreCase) && !wowkey.KeyName.Equals("Record", StringComparison.OrdinalIgnoreCase)
                            && !wowkey.KeyName.Equals("TypeLib", StringComparison.OrdinalIgnoreCase))
                        {
                            // The key's default value becomes the display name. The Version
                            // subkey's default value becomes CurrentVersion when that subkey
                            // exists; otherwise CurrentVersion stays null.
                            string defaultValueString = wowkey.DefaultValueString;
                            VRegKey VersionKey = wowkey.FindSubkey("Version");
                            string version = null;
                            if (VersionKey != null)
                            {
                                version = VersionKey.DefaultValueString;
                            }
                            VRegKey clsidSubkey = wowkey.FindSubkey("CLSID");
                            if (clsidSubkey != null)
                            {
                                // confirm contents are as expected; else ignore it as malformed.
                                string strClsid = clsidSubkey.DefaultValueString;
                                // A value written with both braces is converted by
                                // Guid_RemoveBracketsLowerCase and then validated. A null value,
                                // or one lacking either brace, drops the candidate.
                                if (strClsid != null && strClsid.StartsWith("{") && strClsid.EndsWith("}"))
                                {
                                    // With data
                                    string modifiedClsidString = StaticClass.Guid_RemoveBracketsLowerCase(strClsid);
                                    bool result = global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(modifiedClsidString);
                                    if (result)
                                    {
                                        AnalyzedComProgId acp = new AnalyzedComProgId();
                                        acp.ProgId = wowkey.KeyName;
                                        acp.DisplayName = defaultValueString;
                                        acp.CLSID = modifiedClsidString;
                                        acp.CurrentVersion = version;
                                        consolidatedComProgIds.Add(acp);
                                        // Moving on right after the add yields at most one entry
                                        // per key at this level.
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // Skips the WOW6432Node key itself so it is never taken as a ProgId candidate.
                    continue;
                }
                // Applies the same filter and extraction as the WOW6432Node branch, this time to
                // the native Classes children.
                if (ValidateProgIdReasonableOrNot(subkey.KeyName) && !subkey.KeyName.StartsWith(".") && !subkey.KeyName.Equals("ActivatableClasses", StringComparison.OrdinalIgnoreCase)
                    && !subkey.KeyName.Equals("AppID", StringComparison.OrdinalIgnoreCase) && !subkey.KeyName.Equals("Applications", StringComparison.OrdinalIgnoreCase)
                    && !subkey.KeyName.Equals("AppUserModelId", StringComparison.OrdinalIgnoreCase) && !subkey.KeyName.StartsWith("AppX")
                    && !subkey.KeyName.StartsWith("ArchiveFolder") && !subkey.KeyName.Equals("CLSID", StringComparison.OrdinalIgnoreCase)
                    && !subkey.KeyName.Equals("Component Categories", StringComparison.OrdinalIgnoreCase) && !subkey.KeyName.Equals("Record", StringComparison.OrdinalIgnoreCase)
                    && !subkey.KeyName.Equals("TypeLib", StringComparison.OrdinalIgnoreCase))
                {
                    string defaultValueString = subkey.DefaultValueString;
                    VRegKey VersionKey = subkey.FindSubkey("Version");
                    string version = null;
                    if (VersionKey != null)
                    {
                        version = VersionKey.DefaultValueString;
                    }
                    VRegKey clsidSubkey = subkey.FindSubkey("CLSID");
                    if (clsidSubkey != null)
                    {
                        // confirm contents are as expected; else ignore it as malformed.
                        string strClsid = clsidSubkey.DefaultValueString;
                        if (strClsid != null && strClsid.StartsWith("{") && strClsid.EndsWith("}"))
                        {
                            // With data
                            string modifiedClsidString = StaticClass.Guid_RemoveBracketsLowerCase(strClsid);
                            bool result = global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(modifiedClsidString);
                            if (result)
                            {
                                AnalyzedComProgId acp = new AnalyzedComProgId();
                                acp.ProgId = subkey.KeyName;
                                acp.DisplayName = defaultValueString;
                                acp.CLSID = modifiedClsidString;
                                acp.CurrentVersion = version;
                                consolidatedComProgIds.Add(acp);
                                continue;
                            }
                        }
                    }
                }
            }
            return consolidatedComProgIds;
        }

        /// <summary>
        /// Accepts a name if it passes the ProgId validator as it stands or with every underscore
        /// removed. For example, "Foo_Bar.1" is tested first and then "FooBar.1"; a pass on either
        /// keeps the key under its original name.
        /// </summary>
        private bool ValidateProgIdReasonableOrNot(string name)
        {
            if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ProgId_String(name) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ProgId_String(name.Replace("_", "")))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Searches both Classes hives for COM Record definitions. foundOne starts true and is
        /// AND-ed with each hive's result; since Analyze_MissingComRecordRegistrationsFrom returns
        /// true on every path, this method returns true. Results go to
        /// AnalyzedComRecordListInformational, which is appended to and not cleared here.
        /// </summary>
        private bool Analyze_MissingComRecordRegistrations(AppXManifest currentAppXManifest)
        {
            //        HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Record\{30473DF2-FC20-4806-ADE2-AD367196BFB9} 
            //        HKEY_LOCAL_MACHINE\SOFTWARE\Classes\WOW6432Node\Record\{30473DF2-FC20-4806-ADE2-AD367196BFB9} 
            bool foundOne = true;
            VRegKey vregMachine = null;
            VRegKey vregUserAppv = null;
            if (_VRegistry != null)
            {
                try { vregMachine = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes"); }
                catch { }
                try { vregUserAppv = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes"); }
                catch { }
            }
            if (vregMachine != null)
            {
                // A hive that could not be found is skipped and leaves the result unchanged.
                foundOne &= Analyze_MissingComRecordRegistrationsFrom(currentAppXManifest, vregMachine);
            }
            if (vregUserAppv != null)
            {
                foundOne &= Analyze_MissingComRecordRegistrationsFrom(currentAppXManifest, vregUserAppv);
            }
            return foundOne;
        }
        /// <summary>
        /// Walks Record keys under the Classes key and under its WOW6432Node child. Every version
        /// subkey of a record whose name is a braced GUID becomes one AnalyzedCOMRecord, whether
        /// complete or not. A null key yields nothing and still returns true.
        /// </summary>
        private bool Analyze_MissingComRecordRegistrationsFrom(AppXManifest currentAppXManifest, VRegKey ClassesKey)
        {
            if (ClassesKey != null)
            {
                foreach (VRegKey subkey in ClassesKey.SubKeys)
                {
                    if (subkey.KeyName.Equals("WOW6432Node"))
                    {
                        foreach (VRegKey wowkey in subkey.SubKeys)
                        {
                            if (wowkey.KeyName.Equals("Record", StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (VRegKey rec in wowkey.SubKeys)
                                {
                                    string recKeyName = rec.KeyName;
                                    // Only record names wrapped in braces are considered; the
                                    // converted form is validated and stored as CLSID.
                                    if (recKeyName.StartsWith("{") && recKeyName.EndsWith("}"))
                                    {
                                        recKeyName = StaticClass.Guid_RemoveBracketsLowerCase(recKeyName);
                                        bool result = global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(recKeyName);
                                        if (result)
                                        {
                                            foreach (VRegKey ver in rec.SubKeys)
                                            {
                                                AnalyzedCOMRecord acr = new AnalyzedCOMRecord();
                                                acr.CLSID = recKeyName;
                                                acr.Version = ver.KeyName;
                                                // Marks entries read from WOW6432Node; the native
                                                // branch below never sets this flag.
                                                acr.IsWowEntry = true;
                                                foreach (VRegItem item in ver.SubItems)
                                                {
                                                    // Value names are matched exactly and
                                                    // case-sensitively, and other values are ignored; if
                                                    // a name occurs twice, the last value read wins.
                                                    if (item.Name.Equals("Assembly"))
                                                    {
                                                        acr.Assembly = StaticClass.Reg_DataArrayToString(item.Data);
                                                    }
                                                    else if (item.Name.Equals("Class"))
                                                    {
                                                        acr.Class = StaticClass.Reg_DataArrayToString(item.Data);
                                                    }
                                                    else if (item.Name.Equals("RuntimeVersion"))
                                                    {
                                                        acr.RuntimeVersion = StaticClass.Reg_DataArrayToString(item.Data);
                                                    }
                                                }
                                                if (acr.Assembly != null && acr.Class != null && acr.RuntimeVersion != null)
                                                {
                                                    // an incomplete data entry is an error.
                                                    acr.isCompleteEntry = true;
                                                }
                                                AnalyzedComRecordListInformational.Add(acr);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        continue;
                    }
                    // The top-level Record match ignores case, unlike the case-sensitive
                    // WOW6432Node match above.
                    if (subkey.KeyName.Equals("Record", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (VRegKey rec in subkey.SubKeys)
                        {
                            string recKeyName = rec.KeyName;
                            if (recKeyName.StartsWith("{") && recKeyName.EndsWith("}"))
                            {
                                recKeyName = StaticClass.Guid_RemoveBracketsLowerCase(recKeyName);
                                bool result = global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(recKeyName);
                                if (result)
                                {
                                    recKeyName = StaticClass.Guid_RemoveBracketsLowerCase(recKeyName);
                                    result = global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(recKeyName);
                                    if (result)
                                    {
                                        foreach (VRegKey ver in rec.SubKeys)
                                        {
                                            AnalyzedCOMRecord acr = new AnalyzedCOMRecord();
                                            acr.CLSID = recKeyName;
                                            acr.Version = ver.KeyName;
                                            foreach (VRegItem item in ver.SubItems)
                                            {
                                                if (item.Name.Equals("Assembly"))
                                                {
                                                    acr.Assembly = StaticClass.Reg_DataArrayToString(item.Data);
                                                }
                                                else if (item.Name.Equals("Class"))
                                                {
                                                    acr.Class = StaticClass.Reg_DataArrayToString(item.Data);
                                                }
                                                else if (item.Name.Equals("RuntimeVersion"))
                                                {
                                                    acr.RuntimeVersion = StaticClass.Reg_DataArrayToString(item.Data);
                                                }
                                            }
                                            if (acr.Assembly != null && acr.Class != null && acr.RuntimeVersion != null)
                                            {
                                                // an incomplete data entry is an error.
                                                acr.isCompleteEntry = true;
                                            }
                                            // Records are only reported informationally; no
                                            // AnalyzedIssue is created from them here.
                                            AnalyzedComRecordListInformational.Add(acr);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            }
            return true;
        }
        /// <summary>
        /// Sets acid.typelibKey to the first child of a typelib key whose name equals acid.typelib,
        /// ignoring case. It searches Classes children whose names start with "typelib" in any
        /// case, and the same under WOW6432Node. Because it returns at the first match, subkey
        /// enumeration order decides between a native match and a WOW6432Node match. A null
        /// acid.typelib changes nothing.
        /// </summary>
        private void LookForTypeLibDefinition(VRegKey ProgIdParenHklmKeyKey, AnalyzedClsid acid)
        {
            try
            {
                if (acid.typelib != null)
                {
                    foreach (VRegKey subkey in ProgIdParenHklmKeyKey.SubKeys)
                    {
                        if (subkey.KeyName.Equals("WOW6432Node"))
                        {
                            foreach (VRegKey wowkey in subkey.SubKeys)
                            {
                                if (wowkey.KeyName.StartsWith("typelib", StringComparison.OrdinalIgnoreCase))
                                {
                                    foreach (VRegKey typelibKey in wowkey.SubKeys)
                                    {
                                        // The comparison is plain case-insensitive equality, so
                                        // the stored typelib string must match the key name in the
                                        // same form, including any braces.
                                        if (typelibKey.KeyName.Equals(acid.typelib, StringComparison.OrdinalIgnoreCase))
                                        {
                                            acid.typelibKey = typelibKey;
                                            return;
                                        }
                                    }
                                }
                            }
                            continue;
                        }
                        if (subkey.KeyName.ToLower().StartsWith("typelib"))
                        {
                            foreach (VRegKey typelibKey in subkey.SubKeys)
                            {
                                if (typelibKey.KeyName.Equals(acid.typelib, StringComparison.OrdinalIgnoreCase))
                                {
                                    acid.typelibKey = typelibKey;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged through ZalsaTia_PROVIDER with the current package's
                // identity name and then swallowed, so acid.typelibKey keeps whatever value it
                // had.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name,
                  "Analyzing Missing Typelib Registraton", ex.Message);
            }
            return;
        }
        /// <summary>
        /// Sets acid.progId_Key and acid.versionIndependentProgId_Key to Classes children, native
        /// or under WOW6432Node, whose names equal the stored ProgId strings, ignoring case. Unlike
        /// the typelib lookup, it does not stop at a match, so the last matching key in enumeration
        /// order wins. One key can fill both fields when the two strings are equal.
        /// </summary>
        private void LookForProgIdDefinition(VRegKey ProgIdParenHklmKeyKey, AnalyzedClsid acid)
        {
            try
            {
                // If neither name is set, the scan is skipped and both key fields stay as they
                // were.
                if (acid.progId != null || acid.versionIndependentProgId != null)
                {
                    foreach (VRegKey subkey in ProgIdParenHklmKeyKey.SubKeys)
                    {
                        if (subkey.KeyName.Equals("WOW6432Node"))
                        {
                            foreach (VRegKey wowkey in subkey.SubKeys)
                            {
                                if (acid.progId != null && wowkey.KeyName.Equals(acid.progId, StringComparison.OrdinalIgnoreCase))
                                {
                                    acid.progId_Key = wowkey;
                                }
                                if (acid.versionIndependentProgId != null && wowkey.KeyName.Equals(acid.versionIndependentProgId, StringComparison.OrdinalIgnoreCase))
                                {
                                    acid.versionIndependentProgId_Key = wowkey;
                                }
                            }
                            continue;
                        }
                        if (acid.progId != null && subkey.KeyName.Equals(acid.progId, StringComparison.OrdinalIgnoreCase))
                        {
                            acid.progId_Key = subkey;
                        }
                        if (acid.versionIndependentProgId != null && subkey.KeyName.Equals(acid.versionIndependentProgId, StringComparison.OrdinalIgnoreCase))
                        {
                            acid.versionIndependentProgId_Key = subkey;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed as in the typelib lookup, so any keys
                // matched before the failure stay assigned.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name,
                  "Analyzing Missing Typelib Registraton", ex.Message);
            }
        }
    }
}
