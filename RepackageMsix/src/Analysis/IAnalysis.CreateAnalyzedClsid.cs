/*
 * Turns one class key from a virtual registry tree into an AnalyzedClsid. It reads the key's
 * subkeys and values for server files, ProgIds, an AppID surrogate, a TreatAs target, elevation,
 * categories and control panel data, and resolves each referenced file against the package
 * ingredients. It then decides whether the class can be fixed and whether the manifest already
 * declares it. TreatAs targets are analysed by calling the same method again, with _treatAsChain
 * holding the class keys on the current chain. Further helpers resolve file paths, mark interfaces
 * whose proxy stub class is unfixable, and insert ProgIds into three sorted, duplicate-free lists.
 */
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        // Class keys whose TreatAs target is being analysed on the current call chain.
        private readonly HashSet<VRegKey> _treatAsChain = new HashSet<VRegKey>();
        /// <summary>
        /// Analyses the class key subKey found under the container ClsIdKey and returns a new
        /// record on every path. Fields are filled in three passes: first the subkeys of subKey,
        /// then the values on subKey itself, then a verdict against currentAppXManifest. Later
        /// passes overwrite earlier ones, so a server value on the key replaces a path found in a
        /// subkey. Most file lookups use the _Ingredients field; only the final package check uses
        /// the ingredients argument. IsWow is stored and passed unchanged into TreatAs recursion.
        /// </summary>
        private AnalyzedClsid CreateAnalyzedClsid(Ingredients ingredients, AppXManifest currentAppXManifest, 
                                VRegKey ClsIdKey, VRegKey subKey, bool IsWow)
        {
            AnalyzedClsid analyzed = new AnalyzedClsid();
            analyzed.isWow = IsWow;
            analyzed.clsid_key = subKey;

            // extract the class guid from the key
            string clsid = subKey.KeyName.Substring(subKey.KeyName.IndexOf("{") + 1);
            // For the braced name '{1234-...}', the first Substring leaves '1234-...}' and this
            // one drops the trailing brace. A name without '{' keeps its start and still loses its
            // last character.
            clsid = clsid.Substring(0, clsid.Length - 1);
            analyzed.clsid_guid = clsid;

            // The GUID is checked without braces and in lower case. A bad format only sets the
            // flag and the reason, and analysis goes on. Later branches that set IsPossibleToFix
            // to true, such as a CodeBase found in the package, a TreatAs copy or a control panel
            // applet, replace this verdict.
            if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(StaticClass.Guid_RemoveBracketsLowerCase(clsid)) == false)
            {
                analyzed.IsPossibleToFix = false;
                analyzed.WhyNotFixable = "CLSID GUID is not in valid GUID format";
            }

            // Subkeys carry the display name and most registration data. A class key that holds
            // only values skips straight to the value pass further down.
            if (subKey.SubKeys.Count > 0) // is a subitem, any subitems?
            {
                // The class key's default value is the display name. Further down it also feeds
                // the managedClass guess when no Class value exists.
                analyzed.display_name = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(subKey.DefaultValueString);

                // An AppID value links the class to an entry under the AppID key that sits beside
                // the CLSID container, under the same parent. Only that entry's DllSurrogate value
                // is read.
                VRegItem subitem = subKey.FindSubItem("AppID");
                if (subitem != null)
                {
                    // We found the COM object is an AppID object.
                    analyzed.appId = StaticClass.Reg_DataArrayToString(subitem.Data);
                    // appId is kept even when no matching AppID entry or surrogate is found; in
                    // that case this method leaves appIdSurrogate untouched.
                    if (analyzed.appId != null)
                    {
                        // next find the AppID that matters.
                        foreach (VRegKey appidkey in ClsIdKey.ParentKey.SubKeys)
                        {
                            // Names are compared ignoring case. The entry's key name must match
                            // the stored AppID text exactly, braces included.
                            if (appidkey.KeyName.Equals("AppID", StringComparison.OrdinalIgnoreCase))
                            {
                                // found AppID
                                foreach (VRegKey key in appidkey.SubKeys)
                                {
                                    if (key.KeyName.Equals(analyzed.appId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // found Appid definintion.
                                        VRegItem surrogate = key.FindSubItem("DllSurrogate");
                                        if (surrogate == null)
                                        {
                                            // A matching entry without DllSurrogate ends the
                                            // search, and no other entry is looked at.
                                            break;
                                        }
                                        // The surrogate path is converted to the VFS-relative
                                        // form, like every other file path in this method.
                                        analyzed.appIdSurrogate = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(
                                            StaticClass.Reg_DataArrayToString(surrogate.Data));

                                        break;
                                    }
                                }
                                // Only the first sibling key named AppID is searched, whether or
                                // not the GUID was found in it.
                                break;
                            }
                        }
                    }
                }

                // Set once any server file of this class resolves to a package ingredient. While
                // it is true, a later subkey whose file is missing no longer sets the not-found
                // flags in this loop, and a later found file does not touch IsPossibleToFix again.
                bool foundOkFile = false;
                // found non appid CLSID key, want to walk subkeys to see if one of them is an inserver or otherserver32, 
                foreach(VRegKey curKey in subKey.SubKeys)
                {
                    // Subkey names are matched in lower case, and subkeys are handled in the order
                    // the tree lists them. When several server subkeys exist, the last one's path
                    // stays in filepath.
                    switch (curKey.KeyName.ToLower())
                    {
                        case "inprocserver":
                        case "inprocserver32":
                        case "inprochandler32":
                            {
                                // Covers in-process servers and the 32-bit handler. All three
                                // names set isInProcess32, so a handler registered under
                                // InprocHandler32 is judged as an in-process server, not as an
                                // in-process handler.
                                analyzed.isInProcess32 = true;

                                // The default value may carry arguments after the path. They are
                                // split off and stored in localServerArgs even for in-process
                                // servers.
                                var temp = new SplitFilePathAndArguments(curKey.DefaultValueString);
                                analyzed.filepath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(temp.FilePath);

                                // When the converted path is not an ingredient,
                                // UpdateClsIdFilePath falls back to a match without the folder.
                                // This lets the lookups below see the package's own path where one
                                // exists.
                                analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);

                                analyzed.localServerArgs = temp.Arguments;

                                // The extension checks ignore case. An .exe here marks an
                                // in-process registration that points at an executable, which
                                // changes the not-found reason and the final verdict.
                                if (analyzed.filepath != null && 
                                    analyzed.filepath.ToLower().EndsWith(".exe"))
                                {
                                    analyzed.isInProcess32WithExe = true;
                                }
                                if (analyzed.filepath != null &&
                                    analyzed.filepath.ToLower().EndsWith(".ocx"))
                                {
                                    // .ocx files are treated as ActiveX controls, as are classes
                                    // with a Control or Programmable subkey.
                                    analyzed.IsForActiveX = true;
                                }
                                if (analyzed.filepath != null)
                                {
                                    string tmpStr = analyzed.filepath;
                                    if (tmpStr != null && tmpStr.Length > 0)
                                    {
                                        // A path that is not a package ingredient is checked for
                                        // known runtimes before it is reported as missing: the
                                        // .NET shim, then the VB6 runtime, and otherwise it is a
                                        // plain missing file.
                                        if (_Ingredients.FindIngredientByPackageName(tmpStr) == null)
                                        {
                                            // used for filepath if mscorree.dll is the answer because then we have issolation dlls in the CLSID,.
                                            if (!foundOkFile)
                                            {
                                                // Only the bare file name mscoree.dll counts; a path
                                                // with a folder in front takes the missing-file
                                                // branch. The class then becomes an external server,
                                                // and the Assembly value below may repoint filepath
                                                // to the real assembly.
                                                if (tmpStr.Equals("mscoree.dll", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    analyzed.isExternalServer = true;
                                                    analyzed.ExternalServerFile = tmpStr;
                                                    VRegItem subitemAssembly = curKey.FindSubItem("assembly");
                                                }
                                                else if(tmpStr.ToLower().Contains("msvbvm60.dll"))
                                                {
                                                    // need special handling to account for VB6 applications here.
                                                    if(new FileInfo(Path.Combine(
                                                        Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "msvbvm60.dll")).Exists)
                                                    {
                                                        // we are a VB6 application
                                                        analyzed.FileIsNotInPackage = true;
                                                        // The VB6 runtime is looked for in the 32-bit system
                                                        // folder of the machine running this analysis, not
                                                        // in the package. When it is present, the class
                                                        // stays fixable while FileIsNotInPackage is still
                                                        // true.
                                                        analyzed.IsPossibleToFix = true;
                                                        analyzed.isVB6Runtime = true;
                                                    }
                                                    else
                                                    {
                                                        // File not found anyplace, cant fix (not on the computer, and not in the app.. )
                                                        analyzed.FileIsNotInPackage = true;
                                                        analyzed.IsPossibleToFix = false; 
                                                        analyzed.WhyNotFixable = "Referenced Dll is not in the package or native OS.";
                                                    }
                                                }
                                                else
                                                {
                                                    // File not found anyplace, cant fix (not on the computer, and not in the app.. )
                                                    analyzed.FileIsNotInPackage = true;
                                                    analyzed.IsPossibleToFix = false;
                                                    // The reason depends on the .exe check made just
                                                    // above for this same subkey.
                                                    if (analyzed.isInProcess32WithExe)
                                                    {
                                                        analyzed.WhyNotFixable = "Referenced Exe is not in the package.";
                                                    }
                                                    else
                                                    {
                                                        analyzed.WhyNotFixable = "Referenced Dll is not in the package.";
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // found it!
                                            if (!foundOkFile && analyzed.FileIsNotInPackage)
                                            {
                                                // Clears a missing-file verdict set by an earlier
                                                // subkey of this class, but only while no file has
                                                // been found yet. Once foundOkFile is true, the
                                                // flags are left as they are.
                                                analyzed.IsPossibleToFix = true;
                                                analyzed.WhyNotFixable = null;
                                            }
                                            analyzed.FileIsNotInPackage = false;
                                            foundOkFile = true;
                                        }
                                    }
                                }
                                // ThreadingModel names are reduced to three labels by comparing
                                // the upper-cased text. Both or Neutral give 'Both', STA or
                                // Apartment give 'STA', and MTA gives 'MTA'. Any other value, such
                                // as Free, becomes 'Both'.
                                VRegItem subitemTm = curKey.FindSubItem("ThreadingModel");
                                if (subitemTm != null)
                                {
                                    analyzed.threadingModel = StaticClass.Reg_DataArrayToString(subitemTm.Data);
                                    switch (StaticClass.Reg_DataArrayToString(subitemTm.Data).ToUpper())
                                    {
                                        case "BOTH":
                                        case "NEUTRAL":
                                            analyzed.threadingModel = "Both";
                                            break;
                                        case "STA":
                                        case "APARTMENT":
                                            analyzed.threadingModel = "STA";
                                            break;
                                        case "MTA":
                                        case "MainSTA":
                                            analyzed.threadingModel = "MTA";
                                            break;
                                        default:
                                            analyzed.threadingModel = "Both";
                                            break;
                                    }
                                }

                                // Gets the AnalyzedDll if already analyzed, otherwise analyzes dll.
                                Ingredient i = _Ingredients.FindIngredientByPackageName(analyzed.filepath);
                                // The dll analysis is created only when HaveAnalyzedDll is false
                                // and is then cached on the ingredient, so later classes that
                                // share the file reuse it. A .NET image found by that analysis
                                // marks the class managed even without an Assembly value.
                                if (i != null)
                                {
                                    if (i.HaveAnalyzedDll == false)
                                    {
                                        AnalyzedDll analyzedDll = new AnalyzedDll(i);
                                        i.AnalyzedDll = analyzedDll;
                                        i.HaveAnalyzedDll = true;
                                    }
                                    if (i.AnalyzedDll != null && i.AnalyzedDll.peinfo != null &&
                                        i.AnalyzedDll.peinfo.isDotNet)
                                    {
                                        analyzed.IsManaged = true;
                                    }
                                }

                                VRegItem subitemAssmbly = curKey.FindSubItem("Assembly");
                                if (subitemAssmbly != null)
                                {
                                    analyzed.IsManaged = true;
                                    analyzed.managedAssembly = StaticClass.Reg_DataArrayToString(subitemAssmbly.Data);
                                    if (analyzed.isExternalServer &&
                                        analyzed.managedAssembly.Contains(','))
                                    {
                                        // clr.dll overridden by external exe, assemblyname becomes the exe & full version info.
                                        string possibleExe = analyzed.managedAssembly.Substring(0, analyzed.managedAssembly.IndexOf(','));
                                        if (possibleExe != null)
                                        {
                                            if (!possibleExe.Contains(".")) possibleExe += ".dll";
                                            Ingredient ingredient = _Ingredients.FindIngredientEndingInSourceName(possibleExe);
                                            if (ingredient != null)
                                            {
                                                analyzed.filepath = ingredient.PackageName;
                                                analyzed.FileIsNotInPackage = false;
                                            }
                                        }
                                    }
                                }
                                else if (i != null)
                                {
                                    // Without an Assembly value, a .NET ingredient's assembly name
                                    // is read from its source file. Any failure, such as a missing
                                    // or unreadable file, is swallowed and leaves managedAssembly
                                    // unchanged.
                                    try
                                    {
                                        // try get the assembly of the dll
                                        if (i.peinfo != null && i.peinfo.isDotNet)
                                        {
                                            AssemblyName name = System.Reflection.AssemblyName.GetAssemblyName(i.SourceName);
                                            analyzed.managedAssembly = name.Name;
                                        }
                                    }
                                    catch { }
                                }

                                VRegItem codebase = curKey.FindSubItem("CodeBase");
                                if (codebase != null)
                                {
                                    analyzed.IsManaged = true;
                                    string codebasestr = StaticClass.Reg_DataArrayToString(codebase.Data);
                                    if (codebasestr != null)
                                    {
                                        if (codebasestr.ToLower().StartsWith("file:///"))
                                        {
                                            codebasestr = codebasestr.Substring(8);
                                        }
                                        // The stripped codebase goes through the same
                                        // registry-to-VFS conversion as the server paths but not
                                        // through UpdateClsIdFilePath, so only the exact package
                                        // name is tried.
                                        analyzed.managedCodebase = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(codebasestr);
                                        if (_Ingredients.FindIngredientByPackageName(analyzed.managedCodebase) != null)
                                        {
                                            analyzed.IsPossibleToFix = true;
                                            analyzed.WhyNotFixable = null;
                                            analyzed.FileIsNotInPackage = false;
                                            foundOkFile = true;
                                        }
                                    }
                                }

                                // RuntimeVersion is stored as text and is not interpreted here.
                                VRegItem subitemRuntimeVer = curKey.FindSubItem("RuntimeVersion");
                                if (subitemRuntimeVer != null)
                                {
                                    analyzed.managedRuntimeVersion = StaticClass.Reg_DataArrayToString(subitemRuntimeVer.Data);
                                }
                                // A Class value names the managed type and marks the class
                                // managed. Without one, a display name ending in ' class' in any
                                // case is trimmed to a type name, so 'Widget Class' becomes
                                // 'Widget'. The length test keeps at least one character, and this
                                // guess does not set IsManaged.
                                VRegItem subitemClass = curKey.FindSubItem("Class");
                                if (subitemClass != null)
                                {
                                    analyzed.IsManaged = true;
                                    analyzed.managedClass = StaticClass.Reg_DataArrayToString(subitemClass.Data);
                                }
                                else
                                {
                                    if(analyzed.display_name != null &&
                                        analyzed.display_name.Length > 6 &&
                                        analyzed.display_name.ToLower().EndsWith(" class"))
                                    {
                                        analyzed.managedClass = analyzed.display_name.Substring(0, analyzed.display_name.Length - 6);
                                    }
                                }
                                break;
                            }
                        // The InprocHandler key without '32' is the only subkey that sets
                        // isInProcHandler. Its file check repeats the in-process one without the
                        // mscoree and VB6 cases, and it reads no managed-code values.
                        case "inprochandler":
                            analyzed.isInProcHandler = true;

                            var inprocHandler = new SplitFilePathAndArguments(curKey.DefaultValueString);
                            analyzed.filepath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(inprocHandler.FilePath);
                            analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);
                            analyzed.localServerArgs = inprocHandler.Arguments;


                            if (analyzed.filepath != null)
                            {
                                string tmpStr = analyzed.filepath;
                                if (tmpStr != null && tmpStr.Length > 0)
                                {
                                    if (_Ingredients.FindIngredientByPackageName(tmpStr) == null)
                                    {
                                        if (!foundOkFile)
                                        {
                                            // File not found anyplace, cant fix (not on the computer, and not in the app.. )
                                            analyzed.FileIsNotInPackage = true;
                                            analyzed.IsPossibleToFix = false;
                                            // isInProcess32WithExe can only have been set by an
                                            // in-process subkey handled earlier in this loop.
                                            if (analyzed.isInProcess32WithExe)
                                            {
                                                analyzed.WhyNotFixable = "Referenced Exe is not in the package.";
                                            }
                                            else
                                            {
                                                analyzed.WhyNotFixable = "Referenced Dll is not in the package.";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // found it!
                                        if (!foundOkFile && analyzed.FileIsNotInPackage)
                                        {
                                            analyzed.IsPossibleToFix = true;
                                            analyzed.WhyNotFixable = null;
                                        }
                                        analyzed.FileIsNotInPackage = false;
                                        foundOkFile = true;
                                    }
                                }
                            }

                            // Here the threading model comes from the item's ToString text instead
                            // of from converting its Data; the same three-label mapping then
                            // applies.
                            VRegItem subitemTm2 = curKey.FindSubItem("ThreadingModel");
                            if (subitemTm2 != null)
                            {
                                analyzed.threadingModel = subitemTm2.ToString();
                                switch (subitemTm2.ToString().ToUpper())
                                {
                                    case "BOTH":
                                    case "NEUTRAL":
                                        analyzed.threadingModel = "Both";
                                        break;
                                    case "STA":
                                    case "APARTMENT":
                                        analyzed.threadingModel = "STA";
                                        break;
                                    case "MTA":
                                    case "MainSTA":
                                        analyzed.threadingModel = "MTA";
                                        break;
                                    default:
                                        analyzed.threadingModel = "Both";
                                        break;
                                }
                            }
                            break;
                        // LocalServer32 names an executable that runs out of process. The same
                        // found and not-found rules apply, but the reason says 'file' because the
                        // extension is not checked here.
                        case "localserver32":
                            analyzed.isLocalServer = true;

                            var localServer = new SplitFilePathAndArguments(curKey.DefaultValueString);
                            analyzed.filepath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(localServer.FilePath);
                            analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);
                            analyzed.localServerArgs = localServer.Arguments;


                            if (analyzed.filepath != null)
                            {
                                string tmpStr = analyzed.filepath;
                                if (tmpStr != null && tmpStr.Length > 0)
                                {
                                    if (_Ingredients.FindIngredientByPackageName(tmpStr) == null)
                                    {
                                        if (!foundOkFile)
                                        {
                                            // File not found anyplace, cant fix (not on the computer, and not in the app.. )
                                            analyzed.FileIsNotInPackage = true;
                                            analyzed.IsPossibleToFix = false;
                                            analyzed.WhyNotFixable = "Referenced file is not in the package.";
                                        }
                                    }
                                    else
                                    {
                                        // found it!
                                        if (!foundOkFile && analyzed.FileIsNotInPackage)
                                        {
                                            analyzed.IsPossibleToFix = true;
                                            analyzed.WhyNotFixable = null;
                                        }
                                        analyzed.FileIsNotInPackage = false;
                                        foundOkFile = true;
                                    }
                                }
                            }

                            // Same three-label mapping, again using the item's ToString text.
                            VRegItem subitemTm3 = curKey.FindSubItem("ThreadingModel");
                            if (subitemTm3 != null)
                            {
                                analyzed.threadingModel = subitemTm3.ToString();
                                switch (subitemTm3.ToString().ToUpper())
                                {
                                    case "BOTH":
                                    case "NEUTRAL":
                                        analyzed.threadingModel = "Both";
                                        break;
                                    case "STA":
                                    case "APARTMENT":
                                        analyzed.threadingModel = "STA";
                                        break;
                                    case "MTA":
                                    case "MainSTA":
                                        analyzed.threadingModel = "MTA";
                                        break;
                                    default:
                                        analyzed.threadingModel = "Both";
                                        break;
                                }
                            }
                            break;
                        // Control and Programmable subkeys only mark ActiveX use; their contents
                        // are not read.
                        case "control":
                            analyzed.IsForActiveX = true;
                            break;
                        // The ProgID, VersionIndependentProgID, TypeLib and Version subkeys
                        // contribute only their default values; the value pass further down can
                        // replace them.
                        case "progid":
                            analyzed.progId = curKey.DefaultValueString;
                            break;
                        case "versionindependentprogid":
                            analyzed.versionIndependentProgId = curKey.DefaultValueString;
                            break;
                        case "typelib":
                            analyzed.typelib = curKey.DefaultValueString;
                            break;
                        // A ServiceServer subkey only sets isService; its value is not read.
                        case "serviceserver":
                            analyzed.isService = true;
                            break;
                        case "programmable":
                            analyzed.programable = true;
                            analyzed.IsForActiveX = true;
                            break;
                        case "version":
                            analyzed.version = curKey.DefaultValueString;
                            break;
                        // Elevation counts only when its Enabled value converts to the DWORD 1.
                        // Any other value, or a missing Enabled value, leaves elevation as it was.
                        case "elevation":
                            if (curKey.SubItems.Count > 0)
                            {
                                VRegItem subi = curKey.FindSubItem("Enabled");
                                if (subi != null)
                                {
                                    if (StaticClass.Reg_DataArrayToDword(subi.Data) == 1)
                                    {
                                        analyzed.elevation = true;
                                    }
                                }
                            }
                            break;
                        // Each subkey name is kept as the category GUID text and its default value
                        // as the description; neither is validated.
                        case "implemented categories":
                            foreach (VRegKey subik in curKey.SubKeys)
                            {
                                string gcat = subik.KeyName;
                                string dname = subik.DefaultValueString;
                                AnalyzedImplementedCategory implem = new AnalyzedImplementedCategory();
                                implem.Category = gcat;
                                implem.CategoryDescription = dname;
                                analyzed.implementedCategories.Add(implem);
                            }
                            break;
                        case "treatas":
                            {
                                // The default value holds the GUID of the class this one defers
                                // to. With no default value, the TreatAs subkey is ignored.
                                analyzed.treatAs_clsid_guid = curKey.DefaultValueString;

                                if (analyzed.treatAs_clsid_guid == null)
                                {
                                    break;
                                }
                                // The target is first looked for beside this class, in the same
                                // container.
                                analyzed.treatAs_clsid_Key = ClsIdKey.FindSubkey(analyzed.treatAs_clsid_guid);
                                // When the container sits directly under a key named exactly
                                // 'WOW6432Node' (case matters here), the GUID is searched directly
                                // under a subkey 'Classes' of that node's parent.
                                if (analyzed.treatAs_clsid_Key == null && ClsIdKey.ParentKey.KeyName.Equals("WOW6432Node"))
                                {
                                    VRegKey parent = ClsIdKey.ParentKey.ParentKey.FindSubkey("Classes");
                                    if (parent != null)
                                    {
                                        analyzed.treatAs_clsid_Key = parent.FindSubkey(analyzed.treatAs_clsid_guid);
                                    }
                                }
                                // When the container itself is named exactly 'CLSID', its parent's
                                // 'Wow6432Node' subkey is searched for the GUID. Both fallbacks
                                // run only while no target has been found.
                                if (analyzed.treatAs_clsid_Key == null && ClsIdKey.KeyName.Equals("CLSID"))
                                {
                                    VRegKey parent = ClsIdKey.ParentKey.FindSubkey("Wow6432Node");
                                    if (parent != null)
                                    {
                                        analyzed.treatAs_clsid_Key = parent.FindSubkey(analyzed.treatAs_clsid_guid);
                                    }
                                }
                                // The target is followed only when this class has no file path
                                // yet, so a server subkey listed before TreatAs keeps its own
                                // data. _treatAsChain.Add returns false for a key already on the
                                // chain. For example, if A treats as B and B as A: A adds itself,
                                // B adds itself, and the nested analysis of A stops without
                                // following again.
                                if (analyzed.treatAs_clsid_Key != null && analyzed.filepath == null && _treatAsChain.Add(subKey))
                                {
                                    // The target class is analysed recursively with the same
                                    // ClsIdKey, so a chain of TreatAs keys is followed key by key.
                                    // Only the fields listed are copied. Threading model, ActiveX,
                                    // managed details and the GUID stay as they were for this
                                    // class. A class key already on the chain is not followed again.
                                    AnalyzedClsid analyzed2;
                                    // The finally removes this key even when the nested call
                                    // throws. The set therefore holds only the keys on the current
                                    // call stack, and a sibling class may still follow the same
                                    // target later.
                                    try
                                    {
                                        analyzed2 = CreateAnalyzedClsid(ingredients, currentAppXManifest, ClsIdKey, 
                                            analyzed.treatAs_clsid_Key, IsWow);
                                    }
                                    finally
                                    {
                                        _treatAsChain.Remove(subKey);
                                    }
                                    if (analyzed2 != null)
                                    {
                                        analyzed.appId = analyzed2.appId;
                                        analyzed.appIdSurrogate = analyzed2.appIdSurrogate;
                                        analyzed.elevation = analyzed2.elevation;
                                        analyzed.FileIsNotInPackage = analyzed2.FileIsNotInPackage;
                                        analyzed.filepath = analyzed2.filepath;
                                        // The copied path goes through the same package-name
                                        // fallback as every other path set in this method.
                                        analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);
                                        analyzed.implementedCategories = analyzed2.implementedCategories;
                                        analyzed.isInProcess32 = analyzed2.isInProcess32;
                                        analyzed.isInProcess32WithExe = analyzed2.isInProcess32WithExe;
                                        analyzed.isInProcHandler = analyzed2.isInProcHandler;
                                        analyzed.isLocalServer = analyzed2.isLocalServer;
                                        analyzed.IsManaged = analyzed2.IsManaged;
                                        // The target's fixable verdict and reason replace this
                                        // class's own, including an invalid-GUID verdict made at
                                        // the start.
                                        analyzed.IsPossibleToFix = analyzed2.IsPossibleToFix;
                                        analyzed.IsRegistered = analyzed2.IsRegistered;
                                        analyzed.isService = analyzed2.isService;
                                        analyzed.version = analyzed2.version;
                                        analyzed.progId = analyzed2.progId;
                                        analyzed.versionIndependentProgId = analyzed2.versionIndependentProgId;
                                        analyzed.WhyNotFixable = analyzed2.WhyNotFixable;
                                    }
                                }
                            }
                            break;
                        // DefaultIcon is kept only as text, for control panel use.
                        case "defaulticon":
                            analyzed.ControlPanelIcon = curKey.DefaultValueString;
                            break;
                        // Each verb under Shell that has a Command subkey marks the class as a
                        // control panel applet. With several verbs, the last one visited supplies
                        // ControlPanelShellCommand.
                        case "shell":
                            foreach (VRegKey subik in curKey.SubKeys)
                            {
                                VRegKey subsubik = subik.FindSubkey("Command");
                                if (subsubik != null)
                                {
                                    analyzed.ControlPanelShellCommand = subsubik.DefaultValueString;
                                    analyzed.isControlPanelApplet = true;
                                }
                            }
                            // The applet's display text and properties are read from values on the
                            // class key itself, not from the Shell subkey. Each missing value
                            // leaves its field unchanged.
                            if(analyzed.isControlPanelApplet == true)
                            {
                                analyzed.ControlPanelDisplayName = subKey.DefaultValueString;
                                VRegItem subitem2 = subKey.FindSubItem("LocalizedString");
                                if(subitem2 != null)
                                {
                                    analyzed.ControlPanelLocalizedString = StaticClass.Reg_DataArrayToString(subitem2.Data);
                                }
                                subitem2 = subKey.FindSubItem("InfoTip");
                                if (subitem2 != null)
                                {
                                    analyzed.ControlPanelInfoTip = StaticClass.Reg_DataArrayToString(subitem2.Data);
                                }
                                subitem2 = subKey.FindSubItem("System.ApplicationName");
                                if (subitem2 != null)
                                {
                                    analyzed.ControlPanelApplicationName = StaticClass.Reg_DataArrayToString(subitem2.Data);
                                }
                                subitem2 = subKey.FindSubItem("System.ControlPanel.Category");
                                if (subitem2 != null)
                                {
                                    analyzed.ControlPanelCategory = StaticClass.Reg_DataArrayToString(subitem2.Data);
                                }
                                subitem2 = subKey.FindSubItem("System.Software.TasksFileUrl");
                                if (subitem2 != null)
                                {
                                    analyzed.ControlPanelTasksFileUrl = StaticClass.Reg_DataArrayToString(subitem2.Data);
                                }
                            }
                            break;
                        // These subkeys are recognised but carry nothing this analysis uses, so,
                        // like unknown names, they are skipped.
                        case "ole db enumerator":
                            break;
                        case "ole db dm provider":
                            break;
                        case "ole db md provider":
                            break;
                        case "miscstatus":
                            break;
                        default:
                            break;

                    }
                }
            }
            // Some registrations store server paths and other data as values on the class key
            // instead of subkeys. This pass runs after the subkey loop and overwrites what that
            // loop found. Of the four server values, LocalServer32 is read last and wins when
            // several exist. No package lookup is done here; the final check below covers these
            // paths.
            if (subKey.SubItems.Count > 0) // has subitems?
            {
                // inprocserver - not sure where/why this variation is found. might be related to activex
                SplitFilePathAndArguments temp = null;
                VRegItem subitem = subKey.FindSubItem("InProcServer");
                if (subitem != null)
                {
                    analyzed.isInProcess32 = true;
                    // Arguments from the InProcServer and InProcServer32 values are dropped; only
                    // the handler and local server values store localServerArgs.
                    temp = new SplitFilePathAndArguments(StaticClass.Reg_DataArrayToString(subitem.Data));
                    analyzed.filepath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(temp.FilePath);

                    analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);
                }
                // Indicates that the associated component is a DLL-based .dll
                VRegItem subitem2 = subKey.FindSubItem("InProcServer32");
                if (subitem2 != null)
                {
                    // Unlike the InprocServer32 subkey, this value is not checked for an .exe or
                    // .ocx extension.
                    analyzed.isInProcess32 = true;
                    temp = new SplitFilePathAndArguments(StaticClass.Reg_DataArrayToString(subitem2.Data));
                    analyzed.filepath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(temp.FilePath);

                    analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);
                }
                // Indicates that the associated component is an in-process handler .dll
                VRegItem subitem3 = subKey.FindSubItem("InProcHandler32");
                if (subitem3 != null)
                {
                    // The InProcHandler32 value sets isInProcHandler, while the InprocHandler32
                    // subkey above sets isInProcess32 instead.
                    analyzed.isInProcHandler = true;
                    temp = new SplitFilePathAndArguments(StaticClass.Reg_DataArrayToString(subitem3.Data));
                    analyzed.filepath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(temp.FilePath);

                    analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);

                    analyzed.localServerArgs = temp.Arguments;
                }
                //Indicates that the associated component is an .exe file run as a local server.
                VRegItem subitem4 = subKey.FindSubItem("LocalServer32");
                if (subitem4 != null)
                {
                    analyzed.isLocalServer = true;
                    temp = new SplitFilePathAndArguments(StaticClass.Reg_DataArrayToString(subitem4.Data));
                    analyzed.filepath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(temp.FilePath);

                    analyzed.filepath = UpdateClsIdFilePath(analyzed.filepath);
                    analyzed.localServerArgs = temp.Arguments;
                }
                // thread model
                VRegItem subitem5 = subKey.FindSubItem("ThreadingModel");
                // The threading labels are the same as in the subkey pass, read from the value's
                // Data.
                if (subitem5 != null)
                {
                    switch (StaticClass.Reg_DataArrayToString(subitem5.Data).ToUpper())
                    {
                        case "BOTH":
                        case "NEUTRAL":
                            analyzed.threadingModel = "Both";
                            break;
                        case "STA":
                        case "APARTMENT":
                            analyzed.threadingModel = "STA";
                            break;
                        case "MTA":
                        case "MainSTA":
                            analyzed.threadingModel = "MTA";
                            break;
                        default:
                            analyzed.threadingModel = "Both";
                            break;
                    }
                }
                // ProgId, VersionIndependentProgId, TypeLib and Version values override the same
                // fields taken from subkeys.
                VRegItem subitemProgId = subKey.FindSubItem("ProgId");
                if (subitemProgId != null)
                {
                    analyzed.progId = StaticClass.Reg_DataArrayToString(subitemProgId.Data);
                }
                VRegItem subitemVerIndProgId = subKey.FindSubItem("VersionIndependentProgId");
                if (subitemVerIndProgId != null)
                {
                    analyzed.versionIndependentProgId = StaticClass.Reg_DataArrayToString(subitemVerIndProgId.Data);
                }
                VRegItem subitemTypelib = subKey.FindSubItem("TypeLib");
                if (subitemTypelib != null)
                {
                    analyzed.typelib = StaticClass.Reg_DataArrayToString(subitemTypelib.Data);
                }
                VRegItem subitemVersion = subKey.FindSubItem("Version");
                if (subitemVersion != null)
                {
                    analyzed.version = StaticClass.Reg_DataArrayToString(subitemVersion.Data);
                }
                VRegItem subitemElevation = subKey.FindSubItem("Elevation");
                if (subitemElevation != null)
                {
                    // As with the Elevation subkey, only a DWORD of 1 sets the flag, here read
                    // straight from the class key's value.
                    if (StaticClass.Reg_DataArrayToDword(subitemElevation.Data) == 1)
                    {
                        analyzed.elevation = true;
                    }
                }
            }

            // Only classes with a server or handler file get a package and manifest verdict.
            // Control panel applets are judged below, and any other class keeps whatever the
            // passes above set.
            if (analyzed.isInProcess32 || analyzed.isInProcHandler || analyzed.isLocalServer)
            {
                // we only analyze these sorts of items.  (specifically the clsids that exist in the appx).

                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    // A class counts as declared if any application's extensions name its GUID;
                    // the loop does not stop at the first hit.
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null && 
                            app.Extensions.HasClsidDefinition(analyzed.clsid_guid))
                        {
                            analyzed.ManifestApplicationExtDefined = true;
                        }
                    }
                }
                // Package-level extensions are checked separately, and either kind of declaration
                // makes the class count as already present.
                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null &&
                    currentAppXManifest.IManifestPackage.man_PackageExtensions.FindPackageExtension_ComClsidDefinition(analyzed.clsid_guid))
                {
                    analyzed.ManifestPackageExtDefined = true;
                }
                // Paths that contain '~' or mention mscoree.dll skip this final check. Other paths
                // pass through ExtractExeFromLine, and a miss in the ingredients argument marks
                // the class unfixable, replacing any earlier true result.
                if (analyzed.filepath != null &&
                    !analyzed.filepath.Contains("~") &&
                    !analyzed.filepath.Contains("mscoree.dll"))
                {
                    string tmp = StaticClass.ExtractExeFromLine(analyzed.filepath);
                    if (ingredients.FindIngredientByPackageName(tmp) == null)
                    {
                        analyzed.FileIsNotInPackage = true;
                        analyzed.IsPossibleToFix = false;
                        analyzed.WhyNotFixable = "File not found in package.";
                    }
                }

                // Classes not yet declared in the manifest are sorted by server kind. Any
                // in-process server, with or without an .exe, keeps its earlier verdict, because
                // the two-part test is true whenever isInProcess32 is set.
                if (!analyzed.ManifestPackageExtDefined && !analyzed.ManifestApplicationExtDefined)
                {
                    if (analyzed.IsManaged)
                    {
                        if (analyzed.isInProcess32 && !analyzed.isInProcess32WithExe || analyzed.isInProcess32 && analyzed.isInProcess32WithExe)
                        {
                            // managed server
                        }
                        else
                        {
                            // Managed classes that are not in-process are refused, with a reason
                            // that names their kind, checked in this order: handler, then local
                            // server or exe, then anything else.
                            if (analyzed.isInProcHandler)
                            {
                                analyzed.IsPossibleToFix = false;
                                analyzed.WhyNotFixable = "InProcHandler not currently supported.";
                            }
                            else if (analyzed.isLocalServer || analyzed.isInProcess32WithExe)
                            {
                                analyzed.IsPossibleToFix = false;
                                analyzed.WhyNotFixable = "Managed Service exes not currently supported.";
                            }
                            else
                            {
                                analyzed.IsPossibleToFix = false;
                                analyzed.WhyNotFixable = "Other Managed COM not currently supported.";
                            }
                        }
                    }
                    else // not managed.
                    {
                        if (analyzed.isInProcess32 && !analyzed.isInProcess32WithExe || analyzed.isInProcess32 && analyzed.isInProcess32WithExe)
                        {
                            // server - also for ActiveX
                        }
                        else
                        {
                            // For unmanaged classes, only a handler is refused outright; a local
                            // server keeps its earlier verdict.
                            if (analyzed.isInProcHandler)
                            {
                                analyzed.IsPossibleToFix = false;
                                analyzed.WhyNotFixable = "InProcHandler not currently supported.";
                            }
                            else if (!analyzed.isLocalServer && !analyzed.isInProcess32WithExe)
                            {
                                analyzed.IsPossibleToFix = false;
                                analyzed.WhyNotFixable = "Other COM not currently supported.";
                            }
                        }
                    }
                }
                else
                {
                    // A declaration in either part of the manifest makes the class unfixable,
                    // whatever the file checks found.
                    analyzed.IsPossibleToFix = false;
                    analyzed.WhyNotFixable = "Already present in the AppXManifest.";
                }
            }
            else if (analyzed.isControlPanelApplet)
            {
                // Applets are matched only against application extensions, not package extensions.
                if (currentAppXManifest.IManifestPackage.man_Applications != null)
                {
                    foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (app.Extensions != null &&
                            app.Extensions.HasClsidDefinition(analyzed.clsid_guid))
                        {
                            analyzed.ManifestApplicationExtDefined = true;
                        }
                    }
                }
                // we are a control panel applet, we may need to inject a file name
                if (analyzed.ManifestApplicationExtDefined)
                {
                    analyzed.IsPossibleToFix = false;
                    analyzed.WhyNotFixable = "Already present in the AppXManifest.";
                }
                else
                {
                    // An undeclared applet is marked fixable, replacing missing-file or
                    // invalid-GUID verdicts from above; WhyNotFixable keeps whatever text it had.
                    analyzed.IsPossibleToFix = true;
                }
            }
            // Every path reaches this return, so callers get a record even for keys with no
            // recognisable data.
            return analyzed;
        }

        /// <summary>
        /// Converts a registry-style path to its VFS-relative form. When that exact package name is
        /// not an ingredient, it looks the path up again with FindIngredientByPackageNameNoFolder
        /// and takes the found ingredient's package name. If both lookups fail, the converted path
        /// is returned; a null input returns null without any lookup.
        /// </summary>
        private string UpdateClsIdFilePath(string inputPath) // may be null
        {
            if (inputPath != null)
            {
                string updatedPath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(inputPath);
                if (_Ingredients.FindIngredientByPackageName(updatedPath) == null)
                {
                    Ingredient ingredient = _Ingredients.FindIngredientByPackageNameNoFolder(updatedPath);
                    if (ingredient != null)
                    {
                        updatedPath = ingredient.PackageName;
                    }
                }
                return updatedPath;
            }
            return null;
        }

        /// <summary>
        /// For every unregistered, unfixable class, marks each still-fixable interface whose
        /// ProxyStubClsid32 names that class as unfixable too. Both GUIDs are compared without
        /// braces and ignoring case, and a ProxyStubClsid32 not wrapped in braces is never matched.
        /// Only classes already in the list when this runs can mark interfaces.
        /// </summary>
        private void AnalyzeInvalidClsidsAffectingInterfaces()
        {
            foreach (AnalyzedClsid clsid in this.AnalyzedAll_ComClsid_RegistrationsList.UnregisteredNonfixableList)
            {
                string caseclsid = StaticClass.Guid_RemoveBracketsLowerCase(clsid.clsid_guid);
                foreach (AnalyzedComInterface interfaces in this.AnalyzedComInterfaceList)
                {
                    if (!interfaces.IsNotFixable)
                    {
                        if (interfaces.ProxyStubClsid32 != null &&
                            interfaces.ProxyStubClsid32.StartsWith("{") &&
                            interfaces.ProxyStubClsid32.EndsWith("}"))
                        {
                            string caseifaceClsid = StaticClass.Guid_RemoveBracketsLowerCase(interfaces.ProxyStubClsid32);
                            if(caseclsid.Equals(caseifaceClsid, StringComparison.InvariantCultureIgnoreCase))
                            {
                                interfaces.IsNotFixable = true;
                                interfaces.WhyNotFixable = $"The CLSID is not fixable.";
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Wraps a bare ProgId string in a new record and inserts it into the unfixable list; if
        /// the ProgId is already there, the new record is dropped.
        /// </summary>
        private void AddToComProgIdListUnFixableIfNew(string progid)
        {
            AnalyzedComProgId comprogid = new AnalyzedComProgId();
            comprogid.ProgId = progid;
            SortedAddToComProgIdListUnFixableIfNew(comprogid);
        }       
        /// <summary>
        /// Inserts item while keeping the list in ascending string.Compare order (current culture,
        /// case-sensitive), with no two entries sharing a ProgId; it assumes the list is already
        /// sorted. With the list ['A','C']: inserting 'B' passes 'A', meets 'C', which compares
        /// greater, and goes in at index 1. Inserting 'D' reaches the last entry and is appended.
        /// Inserting 'C' hits the equal entry and nothing is added.
        /// </summary>
        private void SortedAddToComProgIdListUnFixableIfNew(AnalyzedComProgId item)
        {
            // An empty list takes the item directly, because the loop below would not run at all.
            if (AnalyzedComProgIdListUnFixable.Count == 0)
            {
                AnalyzedComProgIdListUnFixable.Add(item);
            }
            else
            {
                for (int i = 0; i < AnalyzedComProgIdListUnFixable.Count; i++)
                {
                    // An equal ProgId stops the walk, so the first record stored for a ProgId is
                    // kept and later ones are discarded.
                    if (string.Compare(AnalyzedComProgIdListUnFixable[i].ProgId, item.ProgId) == 0)
                    {
                        break;
                    }
                    else if (string.Compare(AnalyzedComProgIdListUnFixable[i].ProgId, item.ProgId) > 0)
                    {
                        AnalyzedComProgIdListUnFixable.Insert(i, item);
                        break;
                    }
                    else if (i + 1 == AnalyzedComProgIdListUnFixable.Count)
                    {
                        // Reached only at the last entry when every entry compared less, so the
                        // item sorts after all of them.
                        AnalyzedComProgIdListUnFixable.Add(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same sorted, duplicate-free insertion as for the unfixable list, applied to the fixable
        /// ProgIds.
        /// </summary>
        private void SortedAddToComProgIdListFixableIfNew(AnalyzedComProgId item)
        {
            if (AnalyzedComProgIdListFixable.Count == 0)
            {
                AnalyzedComProgIdListFixable.Add(item);
            }
            else
            {
                for (int i = 0; i < AnalyzedComProgIdListFixable.Count; i++)
                {
                    if (string.Compare(AnalyzedComProgIdListFixable[i].ProgId, item.ProgId) == 0)
                    {
                        break;
                    }
                    else if (string.Compare(AnalyzedComProgIdListFixable[i].ProgId, item.ProgId) > 0)
                    {
                        AnalyzedComProgIdListFixable.Insert(i, item);
                        break;
                    }
                    else if (i + 1 == AnalyzedComProgIdListFixable.Count)
                    {
                        AnalyzedComProgIdListFixable.Add(item);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same insertion for ProgIds already declared in the manifest. With 'b' and 'x' present,
        /// 'm' goes between them, and a second 'm' is ignored.
        /// </summary>
        private void SortedAddToComProgIdListInManifestIfNew(AnalyzedComProgId item)
        {
            if (AnalyzedComProgIdListInManifest.Count == 0)
            {
                AnalyzedComProgIdListInManifest.Add(item);
            }
            else
            {
                for (int i = 0; i < AnalyzedComProgIdListInManifest.Count; i++)
                {
                    if (string.Compare(AnalyzedComProgIdListInManifest[i].ProgId, item.ProgId) == 0)
                    {
                        break;
                    }
                    else if (string.Compare(AnalyzedComProgIdListInManifest[i].ProgId, item.ProgId) > 0)
                    {
                        AnalyzedComProgIdListInManifest.Insert(i, item);
                        break;
                    }
                    else if (i + 1 == AnalyzedComProgIdListInManifest.Count)
                    {
                        AnalyzedComProgIdListInManifest.Add(item);
                        break;
                    }
                }
            }
        }
    }
}
