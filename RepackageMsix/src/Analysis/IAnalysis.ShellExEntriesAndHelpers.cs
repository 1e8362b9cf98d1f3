/*
 * Finds shell-extension handlers for file type associations in a virtual registry, resolves them
 * to COM server DLL or EXE paths, and supplies helper predicates for the rest of the analysis.
 * GetShellExEntriesFromShellEx walks the subkeys of a shellex key and looks up each CLSID in the
 * classes hive that matches the key's path. That hive is user, machine or WOW6432Node. Each server
 * it finds becomes a RegistryFTAShellExEntryPoint. The lookups read _VRegistry and _Ingredients,
 * so those must be set first; the FindVregKey* searches return null when _VRegistry is null. The
 * other helpers match registry paths against prefix, suffix and wildcard filters, test port
 * ranges, choose the newer of two "\app-<version>" paths, and recognise GUID strings and handler
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepackageMsix.Statics;
using System.Reflection.Metadata;
using RepackageMsix.Interfaces;
using System.Text.RegularExpressions;
using System.Drawing.Printing;
using System.Windows;
using System.Runtime.Remoting.Messaging;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        public IInterface _Interface { get; set; }
        public IConfigJson _ConfigJson { get; set; }
        public IAssets _Assets { get; set; }
        public bool AppVPackageSourceDetected { get; set; }
        public AnalyzedWriteVirtualization AnalyzedWriteVirtualizationState { get; set; }
        public bool Suggest_PlacePsfOnHold { get; set; }
        public bool Suggest_Launcher { get; set; }
        public bool Suggest_FileRedirectionFixup { get; set; }
        public bool Suggest_DynamicLibraryFixup { get; set; }
        public bool Suggest_EnvVarFixup { get; set; }
        public bool Suggest_FtaComFixup { get; set; }
        public bool MixedBitnessDetected { get; set; }
        public bool HasUtf16Paths { get; set; }
        public bool NeedsMakeAppX { get; set; }
        public bool IsAdvancedInstallerPackageOriginally { get; set; }
        public bool LikelyConvertedPortableAppDetection { get; set; }
        public bool LikelyConvertedFromAppV { get; set; }
        public string AnalysisReportFileName { get; set; }
        /// <summary>
        /// Passed into every RegistryFTAShellExEntryPoint built from a resolved DLL or EXE path in
        /// GetShellExEntriesFromShellEx.
        /// </summary>
        private Ingredients _Ingredients { get; set; }
        /// <summary>
        /// The whole virtual registry. The FindVregKey* lookups and the machine-classes retry for
        /// user-scoped shellex keys read from it, and each of them treats null as "nothing found".
        /// </summary>
        private VRegClass _VRegistry { get; set; }
        /// <summary>
        /// Manifest that UpdateAnalysisForShellEx and UpdateAnalysisForShellExPackage hand to their
        /// first analysis step.
        /// </summary>
        private AppXManifest _Current_AppXManifest { get; set; }
        /// <summary>
        /// Null means no PSF configuration is loaded, which DoesPackageHaveDynamicLibraryFixup
        /// reports as false.
        /// </summary>
        private PsfJson.PsfJson _Current_PsfJson { get; set; }
        /// <summary>
        /// Each subkey of shellex is read through its default value. A GUID is resolved as a CLSID
        /// directly. A value that is neither a GUID nor a known handler name makes the subkey be
        /// treated as a container whose own children's defaults name CLSIDs. pid_name and fta_name
        /// are copied unchanged onto every entry. The returned list is empty when no subkey leads
        /// to a server, and it is never null.
        /// </summary>
        private List<RegistryFTAShellExEntryPoint> GetShellExEntriesFromShellEx(VRegKey shellex, string pid_name, string fta_name)
        {
            List<RegistryFTAShellExEntryPoint> lg = new List<RegistryFTAShellExEntryPoint>();

            // Contains is case-sensitive, so only this exact spelling in the shellex key's path
            // sets the flag. The flag is then passed to every entry built in this call.
            bool Wow6432 = false;
            if (shellex.FullKeyPath.Contains(@"WOW6432Node"))
            {
                Wow6432 = true;
            }

            foreach (VRegKey vregsu in shellex.SubKeys)
            {
                string valuestring = vregsu.DefaultValueString;
                // IsAGuid accepts braced or bare 36-character forms and returns false for null, so
                // a subkey with no default value goes on to the later branches.
                if (IsAGuid(valuestring))
                {
                    string keyname = valuestring;
                    if (keyname != null && keyname.Length>0)
                    {
                        // The CLSID search starts from the root of the hive the shellex key sits
                        // in. A user-scoped association is therefore resolved against user classes
                        // and a machine-scoped one against machine classes. With no root, this
                        // subkey yields nothing.
                        VRegKey vreg_root = shellex.GetRootKeyOfKey;
                        VRegKey WorkingRegistryKey = null;
                        VRegKey WorkingRegistry_CLSID = null;
                        VRegKey vreg_clsid = null;
                        if (vreg_root != null)
                        {
                            // For user-scoped keys, user classes are looked up under
                            // "[{AppVCurrentUserSID}]_Classes" directly below the root rather than
                            // under Software\classes, so this case needs its own path.
                            if (shellex.FullKeyPath.StartsWith(@"REGISTRY\USER\[{AppVCurrentUserSID}]_Classes"))
                            {
                                WorkingRegistryKey = vreg_root.FindSubkey("[{AppVCurrentUserSID}]_Classes");
                                if (WorkingRegistryKey != null)
                                {
                                    WorkingRegistry_CLSID = WorkingRegistryKey.FindSubkey("CLSID");
                                }
                                   
                                if (WorkingRegistry_CLSID != null)
                                {
                                    vreg_clsid = WorkingRegistry_CLSID.FindSubkey(keyname);
                                }                                   

                                // A CLSID that is absent from user classes is retried under
                                // Registry\Machine\SOFTWARE\Classes\CLSID in _VRegistry.
                                if (vreg_clsid == null)
                                {
                                    if (_VRegistry != null)
                                    {
                                        WorkingRegistryKey = _VRegistry.FindKey(@"Registry\Machine\SOFTWARE\Classes");
                                    }

                                    if (WorkingRegistryKey != null)
                                    {
                                        WorkingRegistry_CLSID = WorkingRegistryKey.FindSubkey("CLSID");
                                    }

                                    if (WorkingRegistry_CLSID != null)
                                    {
                                        vreg_clsid = WorkingRegistry_CLSID.FindSubkey(keyname);
                                    }
                                }
                            }
                            else
                            {
                                VRegKey vreg_software = vreg_root.FindSubkey("Software");
                                if (vreg_software != null)
                                {
                                    WorkingRegistryKey = vreg_software.FindSubkey("classes");
                                    if (WorkingRegistryKey != null)
                                    {
                                        WorkingRegistry_CLSID = WorkingRegistryKey.FindSubkey("CLSID");
                                    }
                                        
                                    if (WorkingRegistry_CLSID != null)
                                    {
                                        vreg_clsid = WorkingRegistry_CLSID.FindSubkey(keyname);
                                    }

                                    // Machine-scoped keys get a second search in
                                    // Software\classes\WOW6432Node\CLSID, where 32-bit COM
                                    // registrations are kept. User-scoped keys going through
                                    // Software are not retried.
                                    if (WorkingRegistryKey != null && vreg_clsid == null && shellex.FullKeyPath.StartsWith(@"REGISTRY\MACHINE"))
                                    {
                                        VRegKey vreg_wow6432 = WorkingRegistryKey.FindSubkey("WOW6432Node");
                                        if (vreg_wow6432 != null)
                                        {
                                            WorkingRegistry_CLSID = vreg_wow6432.FindSubkey("CLSID");
                                        }

                                        if (WorkingRegistry_CLSID != null)
                                        {
                                            vreg_clsid = WorkingRegistry_CLSID.FindSubkey(keyname);
                                        }                                           
                                    }
                                }
                            }
                            // One CLSID key can produce two entries. The first is for an
                            // in-process server, read from InprocServer32 or from InprocHandler
                            // when InprocServer32 is missing. The second is for a LocalServer32
                            // executable.
                            if (vreg_clsid != null)
                            {
                                VRegItem vreg_disp = vreg_clsid.FindSubItem("DisplayName");
                                VRegItem vreg_appid = vreg_clsid.FindSubItem("AppID");
                                VRegKey vreg_dll = vreg_clsid.FindSubkey("InprocServer32");
                                if (vreg_dll == null)
                                {
                                    vreg_dll = vreg_clsid.FindSubkey("InprocHandler");
                                }
                                if (vreg_dll != null)
                                {
                                    string filepath = vreg_dll.DefaultValueString;
                                    VRegItem vreg_thread = vreg_dll.FindSubItem("ThreadingModel");
                                    // A DLL entry is added only when the server key's default
                                    // value holds a non-empty path.
                                    if (filepath != null && filepath.Length > 0)
                                    {
                                        RegistryFTAShellExEntryPoint shellExEntryPoint = new RegistryFTAShellExEntryPoint(Wow6432, filepath, _Ingredients);
                                        shellExEntryPoint.filepathtodll = filepath;
                                        shellExEntryPoint.DotExt = fta_name;
                                        shellExEntryPoint.FromPid = pid_name;
                                        shellExEntryPoint.ExtensionTypeOrGuid = vregsu.KeyName;
                                        shellExEntryPoint.Clsid = keyname;
                                        // AppID and DisplayName stay unset on the entry when the
                                        // CLSID key has no such values.
                                        if (vreg_appid != null)
                                        {
                                            shellExEntryPoint.AppID = StaticClass.Reg_DataArrayToString(vreg_appid.Data);
                                        }
                                        if (vreg_disp != null)
                                        {
                                            shellExEntryPoint.DisplayName = StaticClass.Reg_DataArrayToString(vreg_disp.Data);
                                        }
                                        if (vreg_thread != null)
                                        {
                                            string threadingModel = StaticClass.Reg_DataArrayToString(vreg_thread.Data);
                                            // The registry ThreadingModel is mapped to a COM
                                            // apartment name. "Apartment" and "Single" become STA,
                                            // "Free" becomes MTA, and "Both" or any other text is
                                            // kept exactly as stored. ToUpper makes the match
                                            // case-insensitive, so "apartment" also maps to STA.
                                            switch (threadingModel.ToUpper())
                                            {
                                                case "APARTMENT":
                                                    shellExEntryPoint.ThreadingModel = "STA";
                                                    break;
                                                case "FREE":
                                                    shellExEntryPoint.ThreadingModel = "MTA";
                                                    break;
                                                case "SINGLE":
                                                    shellExEntryPoint.ThreadingModel = "STA";
                                                    break;
                                                case "BOTH":
                                                default:
                                                    shellExEntryPoint.ThreadingModel = threadingModel;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            // A CLSID whose server key has no ThreadingModel value
                                            // is recorded as STA.
                                            shellExEntryPoint.ThreadingModel = "STA";
                                        }
                                        lg.Add(shellExEntryPoint);
                                    }
                                }


                                // The executable entry is added whenever LocalServer32 exists and
                                // takes its default value as the path without a length test. It
                                // carries no DisplayName or ThreadingModel.
                                VRegKey vreg_exe = vreg_clsid.FindSubkey("LocalServer32");
                                if (vreg_exe != null)
                                {
                                    string filepath = vreg_exe.DefaultValueString;
                                    RegistryFTAShellExEntryPoint shellExEntryPoint = new RegistryFTAShellExEntryPoint(Wow6432, filepath, _Ingredients);
                                    shellExEntryPoint.filepathtoexe = filepath;
                                    shellExEntryPoint.DotExt = fta_name;
                                    shellExEntryPoint.FromPid = pid_name;
                                    shellExEntryPoint.ExtensionTypeOrGuid = vregsu.KeyName;
                                    shellExEntryPoint.Clsid = keyname;
                                    if (vreg_appid != null)
                                    {
                                        shellExEntryPoint.AppID = StaticClass.Reg_DataArrayToString(vreg_appid.Data);
                                    }
                                    lg.Add(shellExEntryPoint);
                                }


                            }
                        }
                    }
                }
                else if (IsAShellExName(valuestring))
                {
                    RegistryFTAShellExEntryPoint shellExEntryPoint = new RegistryFTAShellExEntryPoint(Wow6432, null, null);
                    shellExEntryPoint.ExtensionTypeOrGuid = valuestring;
                }
                else
                {
                    // A subkey whose default is neither a GUID nor a recognised handler name is
                    // treated as a container. Each child with a non-empty default value is taken
                    // as naming a CLSID to look up.
                    if (vregsu.SubKeys.Count > 0)
                    {
                        foreach (VRegKey vregpk in vregsu.SubKeys)
                        {
                            string keyname = vregpk.DefaultValueString;
                            if (keyname != null && keyname.Length > 0)
                            {
                                VRegKey vreg_root = shellex.GetRootKeyOfKey;
                                if (vreg_root != null)
                                {
                                    // This branch searches only root\Software\classes\CLSID, with
                                    // no user-classes or WOW6432Node fallback. The child's default
                                    // value is used as a key name without checking that it is a
                                    // GUID.
                                    VRegKey vreg_software = vreg_root.FindSubkey("Software");
                                    if (vreg_software != null)
                                    {
                                        VRegKey vreg_classes = vreg_software.FindSubkey("classes");
                                        if (vreg_classes != null)
                                        {
                                            VRegKey vreg_clsid = vreg_classes.FindSubkey("CLSID");
                                            if (vreg_clsid != null)
                                            {
                                                VRegKey handlerClsidKey = vreg_clsid.FindSubkey(keyname);
                                                if (handlerClsidKey != null)
                                                {
                                                    VRegItem vreg_disp = handlerClsidKey.FindSubItem("DisplayName");
                                                    VRegItem vreg_appid = handlerClsidKey.FindSubItem("AppID");
                                                    // Only in-process servers are collected in this
                                                    // branch; LocalServer32 under these CLSIDs is not
                                                    // read.
                                                    VRegKey vreg_dll = handlerClsidKey.FindSubkey("InprocServer32");
                                                    if (vreg_dll == null)
                                                    {
                                                        vreg_dll = handlerClsidKey.FindSubkey("InprocHandler");
                                                    }
                                                    if (vreg_dll != null)
                                                    {
                                                        string filepath = vreg_dll.DefaultValueString;
                                                        VRegItem vreg_thread = vreg_dll.FindSubItem("ThreadingModel");
                                                        if (filepath != null && filepath.Length > 0)
                                                        {
                                                            RegistryFTAShellExEntryPoint shellExEntryPoint = new RegistryFTAShellExEntryPoint(Wow6432, filepath, _Ingredients);
                                                            shellExEntryPoint.filepathtodll = filepath;
                                                            shellExEntryPoint.DotExt = fta_name;
                                                            shellExEntryPoint.FromPid = pid_name;
                                                            shellExEntryPoint.ExtensionTypeOrGuid = vregsu.KeyName;
                                                            // The Clsid is taken from the found key's own name
                                                            // rather than from the default value that was
                                                            // searched for.
                                                            shellExEntryPoint.Clsid = handlerClsidKey.KeyName;
                                                            if (vreg_appid != null)
                                                            {
                                                                shellExEntryPoint.AppID = StaticClass.Reg_DataArrayToString(vreg_appid.Data);
                                                            }
                                                            if (vreg_disp != null)
                                                            {
                                                                shellExEntryPoint.DisplayName = StaticClass.Reg_DataArrayToString(vreg_disp.Data);
                                                            }
                                                            if (vreg_thread != null)
                                                            {
                                                                string threadingModel = StaticClass.Reg_DataArrayToString(vreg_thread.Data);
                                                                // Same mapping as the GUID branch: Apartment and
                                                                // Single give STA, Free gives MTA, anything else is
                                                                // kept as stored, and STA is used when the value is
                                                                // absent.
                                                                switch (threadingModel.ToUpper())
                                                                {
                                                                    case "APARTMENT":
                                                                        shellExEntryPoint.ThreadingModel = "STA";
                                                                        break;
                                                                    case "FREE":
                                                                        shellExEntryPoint.ThreadingModel = "MTA";
                                                                        break;
                                                                    case "SINGLE":
                                                                        shellExEntryPoint.ThreadingModel = "STA";
                                                                        break;
                                                                    case "BOTH":
                                                                    default:
                                                                        shellExEntryPoint.ThreadingModel = threadingModel;
                                                                        break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                shellExEntryPoint.ThreadingModel = "STA";
                                                            }
                                                            lg.Add(shellExEntryPoint);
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

                }
            }

            return lg;
        }
        /// <summary>
        /// Depth-first search that returns the full paths of keys and values under RKey matching
        /// RegistryFilter. A matching key is returned alone, so nothing beneath it is listed
        /// separately. Otherwise this key's matching value names come first, followed by the
        /// matches from each subkey in SubKeys order.
        /// </summary>
        private List<string> MatchRegistryPattern(VRegKey RKey, string RegistryFilter)
        {
            List<string> mlist = new List<string>();
            if (MatchThisRegistryPattern(RKey.FullKeyPath, RegistryFilter))
            {
                mlist.Add(RKey.FullKeyPath);
                return mlist;
            }

            foreach (VRegItem vi in RKey.SubItems)
            {
                if (MatchThisRegistryPattern(vi.FullValueName, RegistryFilter))
                    mlist.Add(vi.FullValueName);
            }

            foreach (VRegKey vrkk in RKey.SubKeys)
            {
                List<string> mlist2 = MatchRegistryPattern(vrkk, RegistryFilter);
                foreach (string vs in mlist2)
                {
                    mlist.Add(vs);
                }
            }
            return mlist;
        }

        /// <summary>
        /// Three tests run in order. First a case-insensitive prefix match. Then, for a filter
        /// starting with "*", a case-insensitive suffix match on the rest of the filter. Otherwise,
        /// when the filter holds "*" or "?", a wildcard regex match. A filter with a leading "*"
        /// never reaches the regex, so any later wildcards in it are compared as literal
        /// characters.
        /// </summary>
        private bool MatchThisRegistryPattern(string fullpath, string registryfilter)
        {
            if (fullpath.ToUpper().StartsWith(registryfilter.ToUpper()))
            {
                return true;
            }
            else
            {
                // Example: filter "*\InprocServer32" matches "...\CLSID\{x}\inprocserver32",
                // because both sides are upper-cased before EndsWith.
                if (registryfilter.StartsWith("*"))
                {
                    if (fullpath.ToUpper().EndsWith(registryfilter.ToUpper().Substring(1)))
                    {
                        return true;
                    }
                }
                else
                {
                    // The regex test is case-sensitive, unlike the prefix and suffix tests,
                    // because IsMatch is called without options.
                    if (registryfilter.Contains("*") || registryfilter.Contains("?"))
                    {
                        string expression = WildCardToRegularExPattern(registryfilter);
                        // If IsMatch throws on the built pattern, the exception is swallowed and
                        // the method falls through to return false.
                        try
                        {
                            if (Regex.IsMatch(fullpath, expression))
                            {
                                return true;
                            }
                        }
                        catch 
                        {
                        }
                    }
                    else
                    {
                        return false;
                    }                    
                }
            }
            return false;
        }
        /// <summary>
        /// Escapes every regex metacharacter, then turns the escaped "?" into "." and the escaped
        /// "*" into ".*". Both ends are anchored so the whole path must match. Example: "A*B?"
        /// escapes to "A\*B\?" and becomes "^A.*B.$".
        /// </summary>
        private string WildCardToRegularExPattern(string value)
        {
            string result = Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*");
            return "^" + result + "$";
        }

        /// <summary>
        /// Returns true when the rule has no port bounds or the tested port is null, so a missing
        /// value counts as a match. Otherwise all three strings are parsed as Int32 and the port
        /// must lie in the inclusive range [min, max]. With min "80" and max "90", port "85" gives
        /// true and port "91" gives false. Non-numeric text throws FormatException, which is caught
        /// and gives false.
        /// </summary>
        private bool ComparePort(string mRule_PortMin, string mRule_PortMax, string arule_Port)
        {
            if (
                (mRule_PortMin == null && mRule_PortMax == null)
                || arule_Port == null
                )
            {
                return true;
            }
            else
            {
                try
                {
                    // Convert.ToInt32 turns a null string into 0. A rule with only a max bound
                    // therefore acts as 0..max, and one with only a positive min bound matches no
                    // port.
                    int ruleportmin = Convert.ToInt32(mRule_PortMin);
                    int ruleportmax = Convert.ToInt32(mRule_PortMax);
                    int portval = Convert.ToInt32(arule_Port);
                    if (portval >= ruleportmin && portval <= ruleportmax)
                    {
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }
        /// <summary>
        /// Picks whichever of two paths holds the higher "\app-&lt;version&gt;" folder. Any
        /// exception falls through to returning secondPath.
        /// </summary>
        private string SquirrelLatestVersion(string firstPath, string secondPath)
        {
            try
            {
                // The "\app" test is case-sensitive, and a null path counts as not found.
                bool found1 = false;
                bool found2 = false;
                if (firstPath != null)
                {
                    if (firstPath.Contains("\\app"))
                    {
                        found1 = true;
                    }
                }
                if (secondPath != null)
                {
                    if (secondPath.Contains("\\app"))
                    {
                        found2 = true;
                    }
                }

                // A path containing "\app" wins over one without it. If neither has it, secondPath is
                // returned, even when it is null.
                if (found1)
                {
                    if (found2)
                    {
                        // Skip past "\app-" (5 characters) to the start of the version. For
                        // "C:\x\app-1.2.3\a.exe" the version read is "1.2.3". If no backslash
                        // follows the version, IndexOf gives -1, Substring throws, and the catch
                        // below returns secondPath.
                        int t1 = firstPath.LastIndexOf("\\app-") + 5;
                        int t2 = secondPath.LastIndexOf("\\app-") + 5;
                        int tt1 = firstPath.Substring(t1).IndexOf("\\");
                        int tt2 = secondPath.Substring(t2).IndexOf("\\");
                        string verstring1 = firstPath.Substring(t1, tt1);
                        string verstring2 = secondPath.Substring(t2, tt2);
                        // This is true only when verstring1 is strictly higher. Equal versions
                        // therefore return secondPath.
                        bool comparef1 = CompareVersionStrings(verstring1, verstring2);
                        if (comparef1)
                        {
                            return firstPath;
                        }
                        else
                        {
                            return secondPath;
                        }
                    }
                    {
                        return firstPath;
                    }
                }
                else
                {
                    return secondPath;
                }
            }
            catch { }
            return secondPath;
        }
        /// <summary>
        /// Returns true only when ver1 is strictly higher, comparing parts numerically from the
        /// left. For example, "1.10.0" beats "1.9.5" at the second part. Equal versions, and
        /// versions with different part counts such as "1.2" and "1.2.0", return false. A part that
        /// is not an integer throws FormatException to the caller; SquirrelLatestVersion catches it
        /// and returns its second path.
        /// </summary>
        private bool CompareVersionStrings(string ver1, string ver2)
        {
            string[] verparts1 = ver1.Split('.');
            string[] verparts2 = ver2.Split('.');

            if (verparts1.Length == verparts2.Length)
            {
                for (int k = 0; k < verparts1.Length; k++)
                {
                    int v1 = Convert.ToInt32(verparts1[k]);
                    int v2 = Convert.ToInt32(verparts2[k]);

                    if (v1 > v2) return true;
                    else if (v2 > v1) return false;
                }
            }

            return false;
        }

        private bool DoesPackageHaveDynamicLibraryFixup()
        {
            if (_Current_PsfJson != null && _Current_PsfJson.DoesJsonHaveDynamicLibraryFixup)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Both update methods end with the same context-menu comparison. They differ only in
        /// whether the application-level or the package-level manifest pass runs first on
        /// _Current_AppXManifest.
        /// </summary>
        public void UpdateAnalysisForShellEx()
        {
            Analyze_FTA_ShellEx_Manifest_Application(_Current_AppXManifest);
            Analyze_ShellEx_vs_RegistryContextMenu();
        }
        public void UpdateAnalysisForShellExPackage()
        {
            Analyze_FTA_ShellEx_Manifest_Package(_Current_AppXManifest);
            Analyze_ShellEx_vs_RegistryContextMenu();
        }
        /// <summary>
        /// NumberStyles.HexNumber accepts hex digits in either letter case with optional
        /// surrounding white space, but no "0x" prefix. More than 16 significant digits overflow
        /// long and give false; IsAGuid passes only parts of 4, 8 or 12 characters.
        /// </summary>
        public bool IsAHexNumberWithout0x(string value)
        {
            long result;
            return long.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out result);
        }
        /// <summary>
        /// Accepts the bare 36-character form or the 38-character form wrapped in braces, and
        /// strips the braces only when both ends have them. The five dash-separated groups must
        /// have lengths 8-4-4-4-12 and each must parse as hex. Null, a string with a single brace,
        /// or any other length returns false.
        /// </summary>
        public bool IsAGuid(string value)
        {
            if (value != null)
            {
                string testvalue = value;
                if (value.Length == 38 && value[0] == '{' && value[37] == '}')
                {
                    testvalue = value.Substring(1, value.Length - 2);
                }

                // The literal is used only for its length, 36 characters.
                if (testvalue.Length == "CB2F6722-AB3A-11D2-9C40-00C04FA30A3E".Length)
                {
                    string[] dashSplit = testvalue.Split('-');
                    if (dashSplit.Length == 5
                        && (dashSplit[0].Length == 8
                        && IsAHexNumberWithout0x(dashSplit[0]))
                        && (dashSplit[1].Length == 4
                        && IsAHexNumberWithout0x(dashSplit[1]))
                        && (dashSplit[2].Length == 4
                        && IsAHexNumberWithout0x(dashSplit[2]))
                        && (dashSplit[3].Length == 4
                        && IsAHexNumberWithout0x(dashSplit[3]))
                        && (dashSplit[4].Length == 12
                        && IsAHexNumberWithout0x(dashSplit[4]))
                        )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive comparison against handler names in both spaced and unspaced
        /// spellings. Any other text, a different letter case, or null returns false.
        /// </summary>
        public bool IsAShellExName(string value)
        {
            if (
                value != null
                && 
                (value == "Context Menu"
                || value =="Data Handler"
                || value =="Drop Handler"
                || value =="Icon Handler"
                || value =="ContextMenu"
                || value =="DataHandler"
                || value =="DropHandler"
                || value =="IconHandler"
                || value == "Metadata (Property) Handler"
                || value == "Thumbnail Handler"
                || value == "ThumbnailHandler"
                || value == "Copyhook Handler"
                || value == "Preview Handler"
                || value == "InfoTip Handler"
                || value == "CopyhookHandler"
                || value == "Column Provider"
                || value == "PreviewHandler"
                || value == "InfoTipHandler"
                || value == "ColumnProvider"
                || value == "Property Sheet"
                || value == "Drag-and-drop Handler"
                || value == "DragAndDropHandler"
                || value == "PropertySheet")
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches four CLSID locations in order: machine classes, machine WOW6432Node,
        /// current-user Software\Classes, then current-user WOW6432Node. It returns the first key
        /// found, with sProgId appended as the last path segment. Returns null if _VRegistry is
        /// null or nothing matches.
        /// </summary>
        public VRegKey FindVregKeyProgId(string sProgId)
        {
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\CLSID\" + sProgId);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\WOW6432Node\CLSID\" + sProgId);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\CLSID\" + sProgId);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\WOW6432Node\CLSID\" + sProgId);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same four-location order as FindVregKeyProgId, but under TypeLib and keyed by
        /// sTypeLibGuid.
        /// </summary>
        public VRegKey FindVregKeyTypelib(string sTypeLibGuid)
        {
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\TypeLib\" + sTypeLibGuid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\WOW6432Node\TypeLib\" + sTypeLibGuid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\TypeLib\" + sTypeLibGuid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\WOW6432Node\TypeLib\" + sTypeLibGuid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds exactly the same four paths in the same order as FindVregKeyProgId, so for the
        /// same string both return the same key.
        /// </summary>
        public VRegKey FindVregKeyClsid(string sClsid)
        {
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\CLSID\" + sClsid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\WOW6432Node\CLSID\" + sClsid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\CLSID\" + sClsid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            if (_VRegistry != null)
            {
                VRegKey foundKey = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\WOW6432Node\CLSID\" + sClsid);
                if (foundKey != null)
                {
                    return foundKey;
                }
            }
            return null;
        }
    }
}
