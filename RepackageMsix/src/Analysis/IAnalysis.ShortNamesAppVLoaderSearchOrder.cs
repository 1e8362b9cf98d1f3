/*
 * Runs analysis passes over a package's files (ingredients), its virtual registry, its manifest
 * and its PSF configuration, and files what it finds as AnalyzedIssue objects in the recommended,
 * optional or unfixable lists through the OrderedAdd methods. Paths are examined for tilde short
 * names under CLSID and TypeLib keys, for App-V leftovers such as metadata files, scripts and
 * empty folders, for portable-app layouts, pkgdef files, Java CLSIDs, Profile-style VFS paths and
 * entries with a zero uncompressed size. DLL folders are screened as new LoaderSearchOrder
 * entries, and PSF settings are checked for optional fixups. Results build up in shared list
 * fields on the partial class. DetectEmptyAppVFolders refills AnalyzedAppVEmptyFolderList, which
 * Analyzed_ConvertedFromAppV reads right after each call, and Analyze_ThisJavaVersion keeps only
 * the highest version across its calls.
 */
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap6;
using PackageExtension = RepackageMsix.IPackage.Uap6.PackageExtension;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.Animation;
using System.Xml;
using ZalsaTia;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Scans each CLSID subkey twice: first its child keys, matched case-insensitively by name,
        /// then the values stored directly on the subkey under the same server names. Each match
        /// whose path holds a short name adds one AnalyzedCOMShortName, so a subkey holding both a
        /// key and a value named InProcServer32 can add two entries.
        /// </summary>
        private void CheckForComShortNamesUnderClsidKey(VRegKey vkClsids)
        {
            // A null or childless CLSID key is skipped without touching AnalyzedCOMShortNameList.
            if (vkClsids != null && vkClsids.SubKeys.Count > 0)
            {
                foreach (VRegKey clsidSub in vkClsids.SubKeys)
                {
                    foreach (VRegKey clsidSubSub in clsidSub.SubKeys)
                    {
                        // Lowercasing makes the switch match regardless of case, so
                        // "InprocServer32" and "INPROCSERVER32" both reach the in-proc branch.
                        string skName = clsidSubSub.KeyName.ToLower();
                        switch (skName)
                        {
                            case "inprocserver":
                            case "inprocserver32":
                            case "inprochandler32":

                                // The key's default value is the server path, e.g.
                                // "C:\PROGRA~1\App\a.dll" is recorded with the key itself, while
                                // "C:\Program Files\App\a.dll" is not.
                                if (PathContainsShortname(clsidSubSub.DefaultValueString))
                                {
                                    AnalyzedCOMShortName a = new AnalyzedCOMShortName(clsidSubSub);
                                    AnalyzedCOMShortNameList.Add(a);
                                }

                                break;
                            case "inprochandler":

                                // InProcHandler is handled like the 32-bit in-proc names: only its
                                // default value is tested.
                                if (PathContainsShortname(clsidSubSub.DefaultValueString))
                                {
                                    AnalyzedCOMShortName a = new AnalyzedCOMShortName(clsidSubSub);
                                    AnalyzedCOMShortNameList.Add(a);
                                }

                                break;
                            case "localserver32":

                                // LocalServer32 holds an executable path, possibly with arguments,
                                // and the whole string is tested for a tilde.
                                if (PathContainsShortname(clsidSubSub.DefaultValueString))
                                {
                                    AnalyzedCOMShortName a = new AnalyzedCOMShortName(clsidSubSub);
                                    AnalyzedCOMShortNameList.Add(a);
                                }
                                break;
                            // These names are recognised but, like any unlisted name, produce no
                            // entry; only the three branches above add to the list.
                            case "serviceserver":
                                break;
                            case "progid":
                                break;
                            case "versionindependentprogid":
                                break;
                            case "typelib":
                                break;
                            case "version":
                                break;
                            case "treatas":
                                break;
                            case "shellex":
                                break;
                            case "elevation":
                                break;
                            case "implemented categories":
                                break;
                            case "defaulticon":
                                break;
                            case "shell":
                                break;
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


                    // The second pass reads values rather than subkeys, so it covers servers
                    // recorded as named values on the CLSID subkey itself.
                    if (clsidSub.SubItems.Count > 0)
                    {
                        VRegItem vInProc = clsidSub.FindSubItem("InProcServer");
                        if (vInProc != null)
                        {
                            // Value data is raw bytes, so it is turned into a string before the
                            // tilde test; the value item, not a key, goes to the
                            // AnalyzedCOMShortName constructor.
                            string strVal = StaticClass.Reg_DataArrayToString(vInProc.Data);
                            if (PathContainsShortname(strVal))
                            {
                                AnalyzedCOMShortName a = new AnalyzedCOMShortName(vInProc);
                                AnalyzedCOMShortNameList.Add(a);
                            }
                        }

                        // Each of the four value names is looked up on its own, so one CLSID can
                        // contribute up to four value-based entries.
                        VRegItem vInProc32 = clsidSub.FindSubItem("InProcServer32");
                        if (vInProc32 != null)
                        {
                            string strVal = StaticClass.Reg_DataArrayToString(vInProc32.Data);
                            if (PathContainsShortname(strVal))
                            {
                                AnalyzedCOMShortName a = new AnalyzedCOMShortName(vInProc32);
                                AnalyzedCOMShortNameList.Add(a);
                            }
                        }

                        VRegItem vInProcHandler32 = clsidSub.FindSubItem("InProcHandler32");
                        if (vInProcHandler32 != null)
                        {
                            string strVal = StaticClass.Reg_DataArrayToString(vInProcHandler32.Data);
                            if (PathContainsShortname(strVal))
                            {
                                AnalyzedCOMShortName a = new AnalyzedCOMShortName(vInProcHandler32);
                                AnalyzedCOMShortNameList.Add(a);
                            }
                        }

                        VRegItem vLocalServer32 = clsidSub.FindSubItem("LocalServer32");
                        if (vLocalServer32 != null)
                        {
                            string strVal = StaticClass.Reg_DataArrayToString(vLocalServer32.Data);
                            if (PathContainsShortname(strVal))
                            {
                                AnalyzedCOMShortName a = new AnalyzedCOMShortName(vLocalServer32);
                                AnalyzedCOMShortNameList.Add(a);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks TypeLib GUID keys, their version keys and the locale keys under those, and only their direct win32 and
        /// win64 children. The path held in those keys' default values is tested for short names.
        /// </summary>
        private void CheckForComShortNamesUnderTypeLibKey(VRegKey vkTypeLib)
        {
            // The walk is TypeLib\{guid}\version\locale\win32 or win64, so keys deeper or
            // shallower than that are never tested.
            if (vkTypeLib != null)
            {
                foreach (VRegKey guidKey in vkTypeLib.SubKeys)
                {
                    foreach (VRegKey verKey in guidKey.SubKeys)
                    foreach (VRegKey numKey in verKey.SubKeys)
                    {
                        // Flags and HelpDir sit beside the locale keys under a version key, and
                        // they are skipped so that their children are not taken for platform keys.
                        if (numKey.KeyName.ToLower().Equals("flags")) continue;
                        if (numKey.KeyName.ToLower().Equals("helpdir")) continue;

                        foreach (VRegKey vkWin32OrWin64 in numKey.SubKeys)
                        {
                            // Only children named win32 or win64 (any case) are tested; any other
                            // child of a locale key is ignored.
                            if (vkWin32OrWin64.KeyName.ToLower().Equals("win32"))
                            {
                                if (PathContainsShortname(vkWin32OrWin64.DefaultValueString))
                                {
                                    AnalyzedCOMShortName a = new AnalyzedCOMShortName(vkWin32OrWin64);
                                    AnalyzedCOMShortNameList.Add(a);
                                }
                            }
                            else if (vkWin32OrWin64.KeyName.ToLower().Equals("win64"))
                            {
                                if (PathContainsShortname(vkWin32OrWin64.DefaultValueString))
                                {
                                    AnalyzedCOMShortName a = new AnalyzedCOMShortName(vkWin32OrWin64);
                                    AnalyzedCOMShortNameList.Add(a);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A tilde anywhere in the string counts as a short name, e.g. "C:\PROGRA~1\x.dll" gives
        /// true; null or a string without "~" gives false.
        /// </summary>
        private bool PathContainsShortname(string path)
        {
            if (path != null && path.Contains("~")) return true;
            return false;
        }

        /// <summary>
        /// Sets LikelyConvertedPortableAppDetection to true only when some ingredient lies under an
        /// undefined VFS top folder, none lies under a defined one, and the package was not
        /// originally built with Advanced Installer. Any exception is logged with the package
        /// identity name and leaves the flag as it was.
        /// </summary>
        private void Analyzed_ConvertedPortableApp(Ingredients ingredients)
        {
            try
            {
                bool likelyPortableApp = false;
                bool vfsFoldersArePresent = false;
                foreach (Ingredient ingredient in ingredients.IngredientList) //We're looking for VFS folders that are not present
                {
                    // The prefix test is ordinal and case-sensitive, so only names starting with
                    // upper-case "VFS" are checked.
                    if (ingredient.PackageName.StartsWith("VFS"))
                    {
                        // The top folder is the segment after "VFS\", e.g.
                        // "VFS\ProgramFilesX64\App\a.exe" gives "ProgramFilesX64", and a file
                        // directly under VFS gives its own file name.
                        var working_string = ingredient.PackageName.Substring(4); //Removes the "VFS\" part
                        var first_vfs = working_string;
                        if (working_string.Contains("\\"))
                        {
                            first_vfs = working_string.Substring(0, working_string.IndexOf("\\"));
                        }
                        // One ingredient under a defined folder sets vfsFoldersArePresent, and
                        // that alone blocks the portable-app result below, however many undefined
                        // folders were seen.
                        if (StaticClass.NotADefinedVFSFolder("VFS\\" + first_vfs)) likelyPortableApp = true;
                        else vfsFoldersArePresent = true;
                    }
                }

                //Contradiction - If original package was Advanced Installer
                if (IsAdvancedInstallerPackageOriginally) likelyPortableApp = false;

                //Contradiction - If one or more standard VFS folders are present, then this is not a portable app
                if (likelyPortableApp && !vfsFoldersArePresent) LikelyConvertedPortableAppDetection = true;
                else LikelyConvertedPortableAppDetection = false;
            }
            catch (Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Portable App", ex.Message);
            }
        }
        /// <summary>
        /// Resets LikelyConvertedFromAppV and the script list, then sets the flag when any
        /// ingredient name ends (any case) in an App-V metadata, template or config file name.
        /// Scripts read from config files become one unfixable issue, and exceptions are logged
        /// under the package identity name.
        /// </summary>
        private void Analyzed_ConvertedFromAppV(Ingredients ingredients, List<string> FileFilters)
        {
            try
            {
                LikelyConvertedFromAppV = false;
                Analyzed_AppVScriptList = new List<AnalyzedAppVScript>();
                foreach (Ingredient ingredient in ingredients.IngredientList) //We're looking for App-V metadata files
                {
                    if (ingredient.PackageName.ToLower().EndsWith("filesystemmetadata.xml"))
                    {
                        LikelyConvertedFromAppV = true;
                        // Each metadata file refills AnalyzedAppVEmptyFolderList, so the check
                        // that follows looks only at the folders of this file.
                        DetectEmptyAppVFolders(ingredients, FileFilters, ingredient);

                        if (AnalyzedAppVEmptyFolderList.Count > 0)
                        {
                            foreach (AnalyzedAppVEmptyFolder eFolder in AnalyzedAppVEmptyFolderList)
                            {
                                // One unfixed folder is enough; the break keeps the issue to one
                                // per metadata file, and it carries the whole list.
                                if (!eFolder.IsFixed)
                                {
                                    AnalyzedIssue a = new AnalyzedIssue(AnalyzedIssueType.IssueType_MissingAppVEmptyFolders, AnalyzedAppVEmptyFolderList);
                                    OrderedAddToRecommendedList(a);
                                    break;
                                }
                            }
                        }
                    }

                    if (ingredient.PackageName.ToLower().EndsWith("sequencertemplate.appvt"))
                    {
                        LikelyConvertedFromAppV = true;
                    }

                    // DeploymentConfig and UserConfig are parsed the same way; the script source
                    // is labelled by the element, UserScripts or MachineScripts, not by which file
                    // it came from.
                    if (ingredient.PackageName.ToLower().EndsWith("deploymentconfig.xml") || ingredient.PackageName.ToLower().EndsWith("userconfig.xml"))
                    {
                        LikelyConvertedFromAppV = true;

                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // The XML is read from SourceName, the file's source location, rather
                            // than from the package-relative name.
                            doc.Load(ingredient.SourceName);

                            // Only the first element of each name is used; XmlNodeList returns
                            // null for index 0 when no such element exists, which the null checks
                            // below rely on.
                            XmlElement userScripts = doc.GetElementsByTagName("UserScripts")[0] as XmlElement;
                            XmlElement machineScripts = doc.GetElementsByTagName("MachineScripts")[0] as XmlElement;

                            if (userScripts != null || machineScripts != null)
                            {
                                if (userScripts != null)
                                {
                                    foreach (XmlNode node in userScripts.ChildNodes)
                                    {
                                        // Child names are compared after Trim_NS and uppercasing;
                                        // recognised user events map to their AppVScriptEventType
                                        // and any other child, including comments, is ignored.
                                        switch (node.Name.Trim_NS().ToUpper())
                                        {
                                            case "STARTPROCESS":
                                                // A node the AnalyzedAppVScript constructor rejects
                                                // is dropped on its own, so the other scripts in the
                                                // same block are still collected.
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.UserConfigFile, AppVScriptEventType.StartProcess, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "EXITPROCESS":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.UserConfigFile, AppVScriptEventType.ExitProcess, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "PUBLISHPACKAGE":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.UserConfigFile, AppVScriptEventType.PublishPackage, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "STARTVIRTUALENVIRONMENT":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.UserConfigFile, AppVScriptEventType.StartVE, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "TERMINATEVIRTUALENVIRONMENT":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.UserConfigFile, AppVScriptEventType.TerminateVE, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "UNPUBLISHPACKAGE":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.UserConfigFile, AppVScriptEventType.UnpublishPackage, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            default:

                                                break;
                                        }
                                    }
                                }
                                if (machineScripts != null)
                                {
                                    foreach (XmlNode node in machineScripts.ChildNodes)
                                    {
                                        // The machine block accepts a different set of events:
                                        // publish and unpublish, plus package add and remove,
                                        // which the user block does not handle.
                                        switch (node.Name.Trim_NS().ToUpper())
                                        {
                                            case "PUBLISHPACKAGE":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.MachineConfigFile, AppVScriptEventType.PublishPackage, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "UNPUBLISHPACKAGE":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.MachineConfigFile, AppVScriptEventType.UnpublishPackage, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "ADDPACKAGE":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.MachineConfigFile, AppVScriptEventType.AddPackage, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            case "REMOVEPACKAGE":
                                                try
                                                {
                                                    AnalyzedAppVScript script = new AnalyzedAppVScript(AppVScriptSource.MachineConfigFile, AppVScriptEventType.RemovePackage, node);
                                                    Analyzed_AppVScriptList.Add(script);
                                                }
                                                catch { }
                                                break;
                                            default:

                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }

                    }

                }

                // All scripts from all config files become one unfixable issue, since they need
                // manual handling.
                if (Analyzed_AppVScriptList.Count > 0)
                {
                    AnalyzedIssue a = new AnalyzedIssue(AnalyzedIssueType.IssueTypeAppVScriptDetected, Analyzed_AppVScriptList);
                    a.IssueNotFixableAtCurrent = true;
                    a.WhyIssueNotFixable = "Requires Manual Intervention";
                    OrderedAddToUnfixableList(a);
                }

            }
            catch (Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Converted From App-V", ex.Message);
            }
        }

        /// <summary>
        /// Refills AnalyzedAppVEmptyFolderList from the EmptyDirectories entries of one App-V
        /// FilesystemMetadata.xml, marking each folder as excluded, linked to a package file, or
        /// ignored. Every Entry is added whatever its flags; a load or parse failure is logged and
        /// may leave the list partly filled.
        /// </summary>
        private void DetectEmptyAppVFolders(Ingredients ingredients, List<string> FileFilters, Ingredient ingFSMD)
        {
            if (ingFSMD != null)
            {
                try
                {
                    // Clearing first makes the list describe only this metadata file, which the
                    // caller relies on when it checks for unfixed folders.
                    AnalyzedAppVEmptyFolderList.Clear();
                    XmlDocument fsmd = new XmlDocument();
                    fsmd.Load(ingFSMD.SourceName);
                    foreach (var eDirList in fsmd.GetElementsByTagName("EmptyDirectories"))
                    {
                        foreach (XmlNode empDir in (XmlNode)eDirList)
                        {
                            if (empDir.Name.Equals("Entry"))
                            {
                                // The Long attribute is read directly, so an Entry without it
                                // throws and ends the scan through the catch below.
                                string p = empDir.Attributes["Long"].Value;
                                // The App-V "Root\" prefix is dropped to get a package-relative
                                // path, e.g. "Root\VFS\ProgramFilesX86\App\Logs" becomes
                                // "VFS\ProgramFilesX86\App\Logs".
                                if (p.StartsWith("Root\\")) p = p.Substring(5);

                                AnalyzedAppVEmptyFolder aaef = new AnalyzedAppVEmptyFolder(p);

                                // A folder matching any file filter pattern is marked excluded,
                                // and the first match ends the search.
                                foreach (string fil in FileFilters)
                                {
                                    if (MatchFilePattern(p, fil))
                                    {
                                        aaef.IsExcluded = true;
                                        break;
                                    }
                                }

                                // The first ingredient inside the folder (name starting with the
                                // folder plus "\") is linked, showing that the folder has content
                                // in the package.
                                foreach (Ingredient ing in ingredients.IngredientList)
                                {
                                    if (ing.PackageName.StartsWith(p + "\\"))
                                    {
                                        aaef.Ingredient = ing;
                                        break;
                                    }
                                }
                                if (aaef.Ingredient != null)
                                {
                                    // A linked file sitting directly under VFS, e.g. folder "VFS"
                                    // with file "VFS\a.txt", marks the entry ignored.
                                    if (aaef.Ingredient.PackageName.StartsWith("VFS\\", StringComparison.OrdinalIgnoreCase) && !aaef.Ingredient.PackageName.Substring(4).Contains("\\")) aaef.IsIgnored = true;

                                    // Profile-style paths are rewritten to the short VFS names,
                                    // e.g. "VFS\Profile\AppData\Roaming\App" becomes
                                    // "VFS\AppData\App"; this only happens when a file was linked.
                                    if (aaef.FolderPackageRelativePath.StartsWith("VFS\\Profile\\AppData\\Roaming", StringComparison.OrdinalIgnoreCase)) aaef.FolderPackageRelativePath = aaef.FolderPackageRelativePath.Replace(aaef.FolderPackageRelativePath.Substring(0, "VFS\\Profile\\AppData\\Roaming".Length), "VFS\\AppData");
                                    else if (aaef.FolderPackageRelativePath.StartsWith("VFS\\Profile\\AppData\\Local", StringComparison.OrdinalIgnoreCase)) aaef.FolderPackageRelativePath = aaef.FolderPackageRelativePath.Replace(aaef.FolderPackageRelativePath.Substring(0, "VFS\\Profile\\AppData\\Local".Length), "VFS\\Local AppData");

                                }

                                AnalyzedAppVEmptyFolderList.Add(aaef);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing App-V FilesystemMetadata.xml file", ex.Message);
                }
            }
        }
        /// <summary>
        /// Adds an AnalyzedPkgDef for each ingredient whose name ends in ".pkgdef" (any case) and,
        /// if there are any, files one unfixable issue listing them all; exceptions are logged
        /// under the package identity name.
        /// </summary>
        private void Analyzed_PkgDefFiles(Ingredients ingredients)
        {
            try
            {
                foreach (Ingredient ingredient in ingredients.IngredientList)
                {
                    if (ingredient.PackageName.ToLower().EndsWith(".pkgdef"))
                    {
                        AnalyzedPkgDef a = new AnalyzedPkgDef() { relativeFilePath = ingredient.PackageName };
                        Analyzed_PkgDefList.Add(a);

                    }

                }

                if (Analyzed_PkgDefList.Count > 0)
                {
                    AnalyzedIssue a = new AnalyzedIssue(AnalyzedIssueType.IssueTypePkgDef, Analyzed_PkgDefList);
                    a.IssueNotFixableAtCurrent = true;
                    a.WhyIssueNotFixable = "Under investigation.";
                    OrderedAddToUnfixableList(a);
                }
            }
            catch (Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing PkgDef files", ex.Message);
            }
        }
        /// <summary>
        /// Looks for Java CLSIDs in the machine classes key, its WOW6432Node view and the per-user
        /// classes key with the App-V SID placeholder. Nothing is checked when there is no virtual
        /// registry.
        /// </summary>
        private void Analyzed_Java()
        {
            try
            {
                if (_VRegistry != null)
                {
                    VRegKey kClsidHKLM = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\Clsid");
                    this.Analyze_ThisJavaVersion(kClsidHKLM);
                    VRegKey kClsidWOW3264 = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\Wow6432Node\\Clsid");
                    this.Analyze_ThisJavaVersion(kClsidWOW3264);
                    VRegKey kClsidHKCU = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes\\Clsid");
                    this.Analyze_ThisJavaVersion(kClsidHKCU);

                    // AnalyzedJavaVersion is not reset here, so it holds the highest version over
                    // all three keys together with whatever it held before the call.
                    if (this.AnalyzedJavaVersion.majorVersion > 0)
                    {
                        bool hasJava = false;
                        // The issue counts as already fixed when the PSF JSON holds a Java
                        // blocker; with no PSF JSON it stays unfixed but can still be fixed.
                        if (_Current_PsfJson != null && _Current_PsfJson.DoesJsonHaveJavaBlocker()) hasJava = true;
                        AnalyzedIssue aIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_HasJava, this.AnalyzedJavaVersion);
                        aIssue.IssueFixed = hasJava;
                        aIssue.IssueNotFixableAtCurrent = false;
                        OrderedAddToOptionalList(aIssue);
                    }
                }
            }
            catch (Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Java", ex.Message);
            }
        }
        /// <summary>
        /// Raises AnalyzedJavaVersion to the highest version found among subkeys starting with
        /// "{CAFEEFAC-00" in any case. A subkey whose name the AnalyzedJavaVersion constructor
        /// rejects is skipped on its own.
        /// </summary>
        private void Analyze_ThisJavaVersion(VRegKey kClsid)
        {
            if (kClsid != null)
            {
                foreach (VRegKey sub in kClsid.SubKeys)
                {
                    try
                    {
                        if (sub.KeyName.ToUpper().StartsWith("{CAFEEFAC-00"))
                        {
                            AnalyzedJavaVersion av = new AnalyzedJavaVersion(sub.KeyName);
                            // Versions are compared major, then minor, then update: with (8,0,5)
                            // held, (8,0,20) replaces it, (8,1,0) replaces it, and (7,0,99) does
                            // not.
                            if (av.majorVersion > this.AnalyzedJavaVersion.majorVersion) this.AnalyzedJavaVersion = av;
                            else if (av.majorVersion == this.AnalyzedJavaVersion.majorVersion)
                            {
                                if (av.minorVersion > this.AnalyzedJavaVersion.minorVersion) this.AnalyzedJavaVersion = av;
                                else if (av.minorVersion == this.AnalyzedJavaVersion.minorVersion)
                                {
                                    if (av.updateVersion > this.AnalyzedJavaVersion.updateVersion) this.AnalyzedJavaVersion = av;
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Collects package files and registry values whose paths begin with the Profile-style
        /// AppData folders and groups them by the prefix as found. The result is one recommended
        /// issue; exceptions are logged under the package identity name.
        /// </summary>
        private void Analyze_VFSMappings(Ingredients ingredients)
        {
            string idealRoaming = @"VFS\Profile\AppData\Roaming";
            string idealLocal = @"VFS\Profile\AppData\Local";

            try
            {
                foreach (Ingredient ingredient in ingredients.IngredientList) //Check the path of all ingredients (files) in package
                {
                    // Roaming is tested before Local, and both tests ignore case.
                    if (ingredient.PackageName.StartsWith(idealRoaming, StringComparison.OrdinalIgnoreCase))
                    {
                        // The bad path is the matched prefix in the file's own casing, e.g.
                        // "vfs\profile\appdata\roaming\App\a.ini" gives
                        // "vfs\profile\appdata\roaming".
                        AddIfNewToAnalyzedIncorrectVFSMappingsList(@"VFS\AppData", ingredient.PackageName.Substring(0, idealRoaming.Length), ingredient.PackageName);
                    }
                    else if (ingredient.PackageName.StartsWith(idealLocal, StringComparison.OrdinalIgnoreCase))
                    {
                        AddIfNewToAnalyzedIncorrectVFSMappingsList(@"VFS\LocalAppData", ingredient.PackageName.Substring(0, idealLocal.Length), ingredient.PackageName);
                    }
                }

                // The registry pass adds to the same list, so file and registry hits with the same
                // prefix share one mapping.
                if (_VRegistry != null && _VRegistry.TopKey != null)
                {
                    Analyze_VFSMappings_Recursive(_VRegistry.TopKey); //Check the virtual registry for incorrect paths
                }

                if (AnalyzedIncorrectVFSMappingsList.Count > 0)
                {
                    AnalyzedIssue a = new AnalyzedIssue(AnalyzedIssueType.IssueType_IncorrectVFSMappings, AnalyzedIncorrectVFSMappingsList);
                    OrderedAddToRecommendedList(a);
                }
            }
            catch (Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing VFS Paths", ex.Message);
            }


        }

        /// <summary>
        /// Walks the virtual registry depth first and records values whose data, read as a string,
        /// begins with a Profile-style AppData path. Keys marked for deletion are skipped along
        /// with their whole subtree.
        /// </summary>
        private void Analyze_VFSMappings_Recursive(VRegKey currKey)
        {
            string idealRoaming = @"VFS\Profile\AppData\Roaming";
            string idealLocal = @"VFS\Profile\AppData\Local";

            if (!currKey.IsDelete)
            {
                foreach (VRegItem item in currKey.SubItems)
                {
                    string dataStr = StaticClass.Reg_DataArrayToString(item.Data);
                    // Only data that starts with the prefix counts; a value holding the path later
                    // in the string, e.g. after a drive letter or a quote, is not recorded.
                    if (dataStr.StartsWith(idealRoaming, StringComparison.OrdinalIgnoreCase))
                    {
                        // Registry hits are listed by the value's full name, so a maintainer can
                        // find the value rather than the path.
                        AddIfNewToAnalyzedIncorrectVFSMappingsList(@"VFS\AppData", dataStr.Substring(0, idealRoaming.Length), item.FullValueName);
                    }
                    else if (dataStr.StartsWith(idealLocal, StringComparison.OrdinalIgnoreCase))
                    {
                        AddIfNewToAnalyzedIncorrectVFSMappingsList(@"VFS\LocalAppData", dataStr.Substring(0, idealLocal.Length), item.FullValueName);
                    }
                }

                foreach (VRegKey subKey in currKey.SubKeys)
                {
                    Analyze_VFSMappings_Recursive(subKey);
                }
            }
        }

        /// <summary>
        /// Groups bad entries by bad path, ignoring case: the first entry for a path creates a
        /// mapping and later ones are appended to it. E.g. "VFS\Profile\AppData\Roaming" and
        /// "vfs\profile\appdata\roaming" share one mapping with two entries, found by a linear
        /// scan.
        /// </summary>
        private void AddIfNewToAnalyzedIncorrectVFSMappingsList(string goodPath, string badPath, string badEntry)
        {
            foreach (AnalyzedVFSMapping vmap in AnalyzedIncorrectVFSMappingsList)
            {
                if (vmap.BadPath.Equals(badPath, StringComparison.OrdinalIgnoreCase))
                {
                    vmap.BadEntries.Add(badEntry);
                    return;
                }
            }
            AnalyzedVFSMapping map = new AnalyzedVFSMapping() { GoodPath = goodPath, BadPath = badPath };
            map.BadEntries.Add(badEntry);
            AnalyzedIncorrectVFSMappingsList.Add(map);
        }

        /// <summary>
        /// Records ingredients with a zero uncompressed size but a non-zero compressed size,
        /// reading the _Ingredients field rather than a parameter. Any such file yields one
        /// unfixable issue.
        /// </summary>
        private void Analyzed_BadOopsFiles()
        {
            foreach (Ingredient ingredient in _Ingredients.IngredientList)
            {
                if (ingredient.UncompressedSize == 0 && ingredient.CompressedSize != 0)
                {
                    AnalyzedBadOppsInPackageList.Add(ingredient);
                }
            }

            if (AnalyzedBadOppsInPackageList.Count > 0)
            {
                AnalyzedIssue a = new AnalyzedIssue(AnalyzedIssueType.IssueType_BadOopsInPackage, AnalyzedBadOppsInPackageList);
                OrderedAddToUnfixableList(a);
            }
        }

        /// <summary>
        /// Rebuilds the list of folders proposed as LoaderSearchOrder entries from the analyzed
        /// DLLs. A DLL's folder is proposed only if its name is unique, it is still in the package,
        /// its folder is under VFS, and it passes every rejection test below. Any result is filed
        /// as an optional issue.
        /// </summary>
        private void Analyze_CandidateLoaderSearchOrder(Ingredients ings, AppXManifest appXManifest)
        {
            AnalyzedLoaderSearchOrderCandidateList = new List<string>();

            // The current entry count decides below whether any candidate can be proposed at all.
            int lsoCount = CountCurrentLSO(appXManifest);

            foreach (AnalyzedDll dllItem in AnalyzedDllList)
            {
                //Find same dll named in more than one place
                int occ = 0;
                // The count includes the DLL itself, so occ is 1 for a unique name; two "a.dll"
                // files in different folders give 2 each and neither folder is proposed.
                foreach (AnalyzedDll x in AnalyzedDllList)
                {
                    if (x.GetFileName.Equals(dllItem.GetFileName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        occ++;
                    }
                }

                if (!dllItem.WasRemovedFromPackage && occ == 1)
                {
                    string folder = dllItem.GetPackageParentFolder;
                    if (folder != null && folder.Length > 0)
                    {
                        bool shouldBreak = false;

                        // The trailing slash is removed so that comparisons with manifest and
                        // candidate entries match, e.g. "VFS\ProgramFilesX86\App\" becomes
                        // "VFS\ProgramFilesX86\App".
                        folder = StaticClass.RemoveTrailingSlashIfPresent(folder);

                        // The prefix test is ordinal and case-sensitive.
                        if (folder.StartsWith("VFS\\"))
                        {
                            if (appXManifest.IManifestPackage.man_Applications != null)
                            {
                                // The folder is converted to the VFS-relative form before it is
                                // compared with each application's executable folder, and the
                                // first application that rejects it ends the loop.
                                string vfsRelativeFilePath = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(folder);
                                foreach (global::RepackageMsix.IPackage.Foundation.Application m_app in appXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                {
                                    string appDir = m_app.ExecutableFolderOnly;
                                    if (IsFolderNotACandidateForLSO(vfsRelativeFilePath, appDir))
                                    {
                                        shouldBreak = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            shouldBreak = true; //Not sub-folder of VFS, therefore LSO likely redundant
                        }


                        if (!shouldBreak)
                        {
                            // A folder already listed in the current manifest's search order is
                            // skipped.
                            if (IsFolderAlreadyInCurrentLSO(_Current_AppXManifest, folder))
                                shouldBreak = true;
                        }

                        if (!shouldBreak)
                        {
                            // A folder already covered by an app-path fixup is skipped.
                            if (IsFolderAlreadyInCountCurrentAppPathsToLSOFixable(folder))
                                shouldBreak = true;
                        }

                        if (!shouldBreak)
                        {
                            // The same candidate test runs again without an application folder, so
                            // a folder can be rejected on its path alone.
                            if (IsFolderNotACandidateForLSO(folder, null))
                                shouldBreak = true;
                        }

                        // Nothing survives this step once the manifest holds 5 or more
                        // entries.
                        if (!shouldBreak && lsoCount >= 5)
                        {
                            shouldBreak = true;
                        }

                        if (!shouldBreak)
                        {
                            // Candidates are compared ignoring case, so the same folder written in
                            // different cases is proposed once.
                            bool alreadyAdded = false;
                            foreach (string str in AnalyzedLoaderSearchOrderCandidateList)
                            {
                                if (str.Equals(folder, StringComparison.OrdinalIgnoreCase)) alreadyAdded = true;
                            }

                            // A folder the given manifest already lists under
                            // loaderSearchPathOverride is not proposed either.
                            if (FindLoaderSearchOrder(appXManifest, folder)) alreadyAdded = true;

                            if (!alreadyAdded) AnalyzedLoaderSearchOrderCandidateList.Add(folder);
                        }


                    }
                }
            }

            if (AnalyzedLoaderSearchOrderCandidateList.Count > 0)
            {
                AnalyzedIssue aissue = new AnalyzedIssue(AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder, AnalyzedLoaderSearchOrderCandidateList);

                if (lsoCount == 5)
                {
                    aissue.IssueNotFixableAtCurrent = true;
                    aissue.WhyIssueNotFixable = "LoaderSearchOrder is limited to a maximum of 5 entries.";
                    OrderedAddToUnfixableList(aissue);
                }
                else OrderedAddToOptionalList(aissue);
            }
        }

        /// <summary>
        /// Returns true when any Uap6 package extension with the exact, case-sensitive category
        /// "windows.loaderSearchPathOverride" has an entry whose FolderPath equals path, ignoring
        /// case. Returns false when the manifest has no package extensions or no Uap6 list.
        /// </summary>
        private bool FindLoaderSearchOrder(AppXManifest appxmanifest, string path)
        {
            if (appxmanifest.IManifestPackage.man_PackageExtensions != null && appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6 != null)
            {
                foreach (PackageExtension x in appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6)
                {
                    if (x.Category.Equals("windows.loaderSearchPathOverride") && x.loaderSearchPathOverride.LoaderSearchPathEntryList != null)
                    {
                        foreach (LoaderSearchPathEntry lsp in x.loaderSearchPathOverride.LoaderSearchPathEntryList)
                        {
                            if (lsp.FolderPath.Equals(path, StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Counts entries across every Uap6 loaderSearchPathOverride extension, so two extensions
        /// holding 2 and 3 entries give 5. Any exception is swallowed and the count reached so far
        /// is returned.
        /// </summary>
        private int CountLoaderSearchOrder(AppXManifest appxmanifest)
        {
            int lsoCount = 0;

            try
            {
                if (appxmanifest.IManifestPackage.man_PackageExtensions != null && appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6 != null)
                {
                    foreach (PackageExtension x in appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6)
                    {
                        if (x.Category.Equals("windows.loaderSearchPathOverride") && x.loaderSearchPathOverride.LoaderSearchPathEntryList != null)
                        {
                            foreach (LoaderSearchPathEntry lsp in x.loaderSearchPathOverride.LoaderSearchPathEntryList)
                            {
                                lsoCount++;
                            }
                        }
                    }
                }
            }
            catch { }

            return lsoCount;
        }

        /// <summary>
        /// Adds optional issues for prevent-multiple-instances and terminate-children when no
        /// application in the PSF JSON sets them. Without PSF JSON both are always added and marked
        /// unfixable until PSF is present.
        /// </summary>
        private void Create_OtherOptionalFixups(AppXManifest currentAppXManifest)
        {
            bool preventMIOnAll = false;
            bool terminateChildrenOnAll = false;
            bool psfPresent = false;

            if (_Current_PsfJson != null)
            {
                psfPresent = true;
                foreach (PsfJson.JConfig_Application m_app in _Current_PsfJson.jconfig.applications)
                {
                    // One application with the setting is enough to set the flag, so the issue is
                    // only added when no application has it.
                    if (m_app.preventMultipleInstances == true) preventMIOnAll = true;
                    if (m_app.terminateChildren == true) terminateChildrenOnAll = true;
                }
            }

            if (!preventMIOnAll)
            {
                AnalyzedIssue a = new AnalyzedIssue(AnalyzedIssueType.IssueType_DisableMultipleInstancesOnApps);
                // With PSF absent, the issue is still listed but marked as needing PSF first, so
                // it appears in the optional list as not fixable yet.
                if (!psfPresent)
                {
                    a.IssueNotFixableAtCurrent = true;
                    a.WhyIssueNotFixable = "Requires PSF to be added first";
                }
                OrderedAddToOptionalList(a);
            }

            if (!terminateChildrenOnAll)
            {
                AnalyzedIssue a = new AnalyzedIssue(AnalyzedIssueType.IssueType_TerminateChildren);
                if (!psfPresent)
                {
                    a.IssueNotFixableAtCurrent = true;
                    a.WhyIssueNotFixable = "Requires PSF to be added first";
                }
                OrderedAddToOptionalList(a);
            }
        }

    }
}
