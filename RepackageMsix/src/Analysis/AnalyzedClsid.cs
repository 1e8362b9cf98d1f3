/*
 * AnalyzedClsid records one analysed CLSID registration, and AnalyzedAllClsids sorts these records
 * into lists by manifest state and fixability. AddItem picks a list through a fixed order of
 * checks. The Move methods first take an item out of every list and then add it to the target
 * list. The Find methods search a single list, normalizing both the query and each stored GUID
 * before comparing. The class has no Equals override, so removals match the exact object, not an
 * equal GUID.
 */
using RepackageMsix.Statics;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// One CLSID registration read from the package registry (CreateAnalyzedClsid), with its
    /// server file, ProgIDs, managed and control panel details and whether the manifest has it.
    /// </summary>
    public class AnalyzedClsid
    {
        public string clsid_guid { get; set; }
        public VRegKey clsid_key { get; set; }
        public bool isWow { get; set; }
        public string display_name { get; set; }
        public string filepath { get; set; }
        /// <summary>
        /// Read-only alias of filepath.
        /// </summary>
        public string GetFilePath => filepath;
        public string localServerArgs { get; set; }
        public string threadingModel { get; set; }
        public string version { get; set; }
        public string progId { get; set; }
        public VRegKey progId_Key { get; set; }
        public string versionIndependentProgId { get; set; }
        public VRegKey versionIndependentProgId_Key { get; set; }
        public string typelib { get; set; }
        public VRegKey typelibKey { get; set; }
        public string appId { get; set; }
        public string appIdSurrogate { get; set; }
        public string treatAs_clsid_guid { get; set; }
        public VRegKey treatAs_clsid_Key { get; set; }
        /// <summary>
        /// Starts empty, so categories can be added without creating the list.
        /// </summary>
        public List<AnalyzedImplementedCategory> implementedCategories { get; set; } = new List<AnalyzedImplementedCategory>();
        public AnalyzedClsid SecondaryAcidEntry { get; set; }

        public bool isInProcess32 { get; set; }
        /// <summary>
        /// AddItem sends an item that is not in the manifest and is fixable to
        /// UnregisteredFixableExeList when this is set, and to UnregisteredFixableList otherwise.
        /// </summary>
        public bool isInProcess32WithExe { get; set; }
        public bool isInProcHandler { get; set; }
        public bool isLocalServer { get; set; }
        public bool isExternalServer { get; set; }
        public string ExternalServerFile { get; set; }
        public bool isService { get; set; }
        public bool elevation { get; set; }
        public bool programable { get; set; }
        public bool IsForActiveX { get; set; }
        public bool isVB6Runtime { get; set; }

        public bool IsManaged { get; set; }
        public string managedAssembly { get; set; }
        public string managedClass { get; set; }
        public string managedCodebase { get; set; }
        public string managedRuntimeVersion { get; set; }

        public bool isControlPanelApplet { get; set; }
        public string ControlPanelApplicationName { get; set; }
        public string ControlPanelCategory { get; set; }
        public string ControlPanelDisplayName { get; set; }
        public string ControlPanelIcon { get; set; }
        public string ControlPanelInfoTip { get; set; }
        public string ControlPanelLocalizedString { get; set; }
        public string ControlPanelShellCommand { get; set; }
        public string ControlPanelTasksFileUrl { get; set; }

        /// <summary>
        /// Either of these flags puts an item into RegisteredList in AddItem, before fixability is
        /// checked.
        /// </summary>
        public bool ManifestApplicationExtDefined { get; set; }
        public bool ManifestPackageExtDefined { get; set; }
        public bool IsRegistered { get; set; }
        public bool FileIsNotInPackage { get; set; }
        /// <summary>
        /// Defaults to true, so an item counts as fixable until this is cleared. When false,
        /// AddItem sends it to the nonfixable list unless the manifest already defines it.
        /// </summary>
        public bool IsPossibleToFix { get; set; } = true;
        public string WhyNotFixable { get; set; }
        public bool IsFixed { get; set; }
    }

    public class AnalyzedImplementedCategory
    {
        public string Category { get; set; }
        public string CategoryDescription { get; set; }
    }

    /// <summary>
    /// Every analysed CLSID, in one of four lists: already in the manifest (Registered), missing
    /// and fixable, missing and fixable only with an exe server (FixableExe), or not fixable; a
    /// fifth list holds fixable ones that need a remediation first.
    /// </summary>
    public class AnalyzedAllClsids
    {
        public List<AnalyzedClsid> RegisteredList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedClsid> UnregisteredFixableList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedClsid> UnregisteredFixableExeList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedClsid> UnregisteredFixableRemediationList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedClsid> UnregisteredNonfixableList { get; set; } = new List<AnalyzedClsid>();

        /// <summary>
        /// Empties the five lists but keeps the same list objects, so references held elsewhere
        /// stay valid.
        /// </summary>
        public void Clear()
        {
            RegisteredList.Clear();
            UnregisteredFixableList.Clear();
            UnregisteredFixableExeList.Clear();
            UnregisteredFixableRemediationList.Clear();
            UnregisteredNonfixableList.Clear();
        }

        /// <summary>
        /// The checks run in order: manifest, then fixability, then exe server. For example, an
        /// item with ManifestPackageExtDefined set and IsPossibleToFix false goes to
        /// RegisteredList. An item with neither flag set, IsPossibleToFix true and
        /// isInProcess32WithExe set goes to UnregisteredFixableExeList. AddItem never uses the
        /// remediation list and does not check for duplicates.
        /// </summary>
        public void AddItem(AnalyzedClsid item)
        {
            if (item.ManifestApplicationExtDefined || item.ManifestPackageExtDefined) RegisteredList.Add(item);
            else if (!item.IsPossibleToFix) UnregisteredNonfixableList.Add(item);
            else if (item.isInProcess32WithExe) UnregisteredFixableExeList.Add(item);
            else UnregisteredFixableList.Add(item);
        }

        /// <summary>
        /// Because Remove runs first, the item leaves whatever list it was in before landing here.
        /// </summary>
        public void MoveItemToRegistered(AnalyzedClsid item) { Remove(item); RegisteredList.Add(item); }
        public void MoveItemToUnregisteredFixableRemediation(AnalyzedClsid item) { Remove(item); UnregisteredFixableRemediationList.Add(item); }
        public void MoveItemToUnregisteredNonFixable(AnalyzedClsid item) { Remove(item); UnregisteredNonfixableList.Add(item); }
        /// <summary>
        /// Only touches UnregisteredFixableList, so the item ends up in no list. An item that is
        /// not there is ignored, because List.Remove just returns false.
        /// </summary>
        public void RemoveItemFromUnregistered(AnalyzedClsid item) { UnregisteredFixableList.Remove(item); }
        public void RemoveItemFromUnregisteredExe(AnalyzedClsid item) { UnregisteredFixableExeList.Remove(item); }

        /// <summary>
        /// Removes one occurrence, matched by reference, from each of the five lists. An item added
        /// twice to the same list keeps its second copy.
        /// </summary>
        void Remove(AnalyzedClsid item)
        {
            RegisteredList.Remove(item);
            UnregisteredFixableList.Remove(item);
            UnregisteredFixableExeList.Remove(item);
            UnregisteredFixableRemediationList.Remove(item);
            UnregisteredNonfixableList.Remove(item);
        }

        /// <summary>The GUID is compared without braces and case.</summary>
        public AnalyzedClsid FindRegisteredItem(string clsid) => Find(RegisteredList, clsid);
        /// <summary>
        /// Each searches only its own list, so an item in UnregisteredFixableList or the
        /// remediation list is never found by these.
        /// </summary>
        public AnalyzedClsid FindUnregisteredFixableExeItem(string clsid) => Find(UnregisteredFixableExeList, clsid);
        public AnalyzedClsid FindUnregisteredUnfixableItem(string clsid) => Find(UnregisteredNonfixableList, clsid);

        /// <summary>
        /// Returns the first match in list order, or null when none matches.
        /// </summary>
        static AnalyzedClsid Find(List<AnalyzedClsid> list, string clsid)
        {
            string guid = StaticClass.Guid_RemoveBracketsLowerCase(clsid);
            return list.FirstOrDefault(c => StaticClass.Guid_RemoveBracketsLowerCase(c.clsid_guid) == guid);
        }
    }
}
