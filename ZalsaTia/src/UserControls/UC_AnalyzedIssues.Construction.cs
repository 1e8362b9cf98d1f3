/*
 * Sets up the analyzed-issues control around one repackaged MSIX package and provides helpers that
 * edit that package's manifest, files and virtual registry. The constructor stores the package and
 * options and shows the report button only when an AnalysisReport.xml ingredient exists; the
 * button's click saves the report when needed and opens it. MakeEmptyApp, MakeUap_FtaBase and
 * CopyUapExtToUap3 build manifest objects, while PossiblyConvertIconFilePath, Relitivize and
 * RelativeVfs2SquareBrackets rewrite paths against the package's temp folder and ingredient list.
 * ProcessVFSMappingIssue drives FixBadVfsMapping, which moves Profile\AppData files to VFS\AppData
 * or VFS\Local AppData, rewrites matching registry values and records what changed in the analysis
 * report.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RepackageMsix;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Analysis;
using System.Xml;
using Application = RepackageMsix.IPackage.Foundation.Application;

namespace ZalsaTia.UserControls
{
    public partial class UC_AnalyzedIssues : UserControl
    {
        /// <summary>
        /// The package may be null; every later use of Current_RepackageMsix here is guarded, and
        /// the report button stays collapsed in that case.
        /// </summary>
        public UC_AnalyzedIssues(RepackageMsix.RepackageMsix currentpkg, MainConfigOperationalRequests mainConfigOperationalRequests, string addSplashFileName, bool IsProductLicensed)
        {
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            MainConfigOperationalRequests = mainConfigOperationalRequests;
            AddSplashFileName = addSplashFileName;

            isProductLicensed = IsProductLicensed;

            // The temp-license flag is only seeded from the product license when it has no value
            // yet and the product is licensed; an existing value, or false for the product, leaves
            // it as it is.
            if (isTempLicensed == null && isProductLicensed == true) isTempLicensed = isProductLicensed;

            TrySetTempLicensing();
            // The report button is shown only when all three hold: a package, its analysis, and an
            // ingredient whose package name is AnalysisReport.xml.
            if (Current_RepackageMsix != null && Current_RepackageMsix.analysis != null &&
                Current_RepackageMsix.FindIngredient_ByPackageName("AnalysisReport.xml") != null)
            {
                ViewAnalysisReport.Visibility = Visibility.Visible;
            }
            else
            {
                ViewAnalysisReport.Visibility = Visibility.Collapsed;
            }

            // Runs last, after the fields and the report button's visibility have been set.
            UpdateDisplay();
        }

        private void ViewAnalysisReport_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the report has a fixes element. Pending changes are written
            // first, so the file opened below holds the latest fixes.
            if (Current_RepackageMsix.analysis.OutputReport != null && Current_RepackageMsix.analysis.OutputReport.El_Fixes != null)
            {
                if (Current_RepackageMsix.analysis.OutputReport.FileNeedsReSaving)
                    Current_RepackageMsix.analysis.AnalysisReport_UpdateFile();
                Ingredient ra = Current_RepackageMsix.FindIngredient_ByPackageName("AnalysisReport.xml");
                if (ra != null)
                {
                    // Process.Start with a single file path hands the on-disk copy of the report
                    // to the shell, which opens it with whatever program is associated with .xml.
                    System.Diagnostics.Process.Start(ra.SourceName);
                }
            }
        }

        /// <summary>
        /// Builds a placeholder application with a dummy executable, a display name, and
        /// AppListEntry none so it stays out of the Start menu. It is appended to the manifest's
        /// application list, and that same object is returned.
        /// </summary>
        private Application MakeEmptyApp(string appname, string DisplayName)
        {
            Application na = new Application(null, Current_RepackageMsix.GetTempFolder());
            na.Executable = "NonApplication.exe";
            na.EntryPoint = "Windows.FullTrustApplication";
            if (appname != null)
            {
                na.Id = appname;
            }
            else
            {
                na.Id = PsfJson.PsfJson.ConvertNameToJsonID(na.Executable);
            }

            // Counts existing placeholders by executable prefix so each new one gets a distinct
            // name. With two already present, the new executable becomes NonApplication_3.exe and
            // a given display name gets the suffix _3.
            int nacount = 0;
            foreach (Application ap in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
            {
                if (ap.Executable.StartsWith("NonApplication")) nacount++;
            }
            if (nacount > 0)
            {
                na.Executable = "NonApplication_" + (nacount + 1).ToString() + ".exe";
                // An Id that is exactly NonApplication is derived again from the numbered
                // executable name; any other Id passed in is kept as it is.
                if (na.Id.Equals("NonApplication"))
                {
                    na.Id = PsfJson.PsfJson.ConvertNameToJsonID(na.Executable);
                }
            }
            string dn = DisplayName;
            if (DisplayName != null)
            {
                if (nacount > 0)
                    dn = dn + "_" + (nacount + 1).ToString();
            }
            else
            {
                // With no display name given, the text Non Application is used with no numeric
                // suffix, even when other placeholders exist.
                dn = "Non Application";
            }

            // When other applications exist, the visual elements come from the first one, in
            // whichever of the two forms it has, and then the name, description, color and list
            // entry are overridden.
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count > 0)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap_VisualElementsChoice != null)
                {
                    na.Uap_VisualElementsChoice = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap_VisualElementsChoice.DeepClone();
                    na.Uap_VisualElementsChoice.DisplayName = dn;
                    na.Uap_VisualElementsChoice.Description = "Placeholder for package extensions that must be registered to an application.";
                    na.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                    na.Uap_VisualElementsChoice.AppListEntry = "none";
                }
                else if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap3_VisualElementsChoice != null)
                {
                    na.Uap3_VisualElementsChoice = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap3_VisualElementsChoice.DeepClone();
                    na.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = dn;
                    na.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = "Placeholder for package extensions that must be registered to an application.";
                    na.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                    na.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry = "none";
                }
                else
                {
                    // This branch is reached only when the first application has neither visual
                    // elements form, so the logos come from the package Logo property.
                    na.Uap_VisualElementsChoice = new VisualElementsChoice(null);
                    na.Uap_VisualElementsChoice.DisplayName = dn;
                    na.Uap_VisualElementsChoice.Description = "Placeholder for package extensions that must be registered to an application.";
                    na.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                    na.Uap_VisualElementsChoice.Square150x150Logo = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                    na.Uap_VisualElementsChoice.Square44x44Logo = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                    na.Uap_VisualElementsChoice.AppListEntry = "none";
                }
            }
            else
            {
                // With no applications in the manifest, the logos come from the first asset of the
                // first app found by the analysis. If that chain is incomplete, or any step in it
                // throws, the package Logo property is used instead.
                try
                {
                    na.Uap_VisualElementsChoice = new VisualElementsChoice(null);
                    na.Uap_VisualElementsChoice.DisplayName = dn;
                    na.Uap_VisualElementsChoice.Description = "Placeholder for package extensions that must be registered to an application.";
                    na.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                    if (Current_RepackageMsix.analysis._Assets.AppList != null && Current_RepackageMsix.analysis._Assets.AppList.Count > 0 &&
                        Current_RepackageMsix.analysis._Assets.AppList[0].AppAssetGroup != null && Current_RepackageMsix.analysis._Assets.AppList[0].AppAssetGroup.AssetList != null &&
                        Current_RepackageMsix.analysis._Assets.AppList[0].AppAssetGroup.AssetList.Count > 0 && Current_RepackageMsix.analysis._Assets.AppList[0].AppAssetGroup.AssetList[0].package_filename != null &&
                        Current_RepackageMsix.analysis._Assets.AppList[0].AppAssetGroup.AssetList[0].package_filename.Length > 0)
                    {
                        na.Uap_VisualElementsChoice.Square150x150Logo = Current_RepackageMsix.analysis._Assets.AppList[0].AppAssetGroup.AssetList[0].package_filename;
                        na.Uap_VisualElementsChoice.Square44x44Logo = Current_RepackageMsix.analysis._Assets.AppList[0].AppAssetGroup.AssetList[0].package_filename;
                    }
                    else
                    {
                        na.Uap_VisualElementsChoice.Square150x150Logo = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                        na.Uap_VisualElementsChoice.Square44x44Logo = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                    }
                }
                catch
                {
                    na.Uap_VisualElementsChoice.Square150x150Logo = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                    na.Uap_VisualElementsChoice.Square44x44Logo = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
                }
                                    // Set after the try/catch so it applies whichever logo source
                                    // was used.
                                    na.Uap_VisualElementsChoice.AppListEntry = "none";
            }
            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Add(na);
            return na;
        }

        /// <summary>
        /// Returns a package-relative icon path, turning .ico or .icon files into .png. For example
        /// Assets\app.ico maps to Assets\app.png under the temp folder: an existing png there is
        /// reused, otherwise a converted one is created and registered as an ingredient. If
        /// conversion fails, the cleaned original path is returned.
        /// </summary>
        private string PossiblyConvertIconFilePath(string iconfilepath)
        {
            string pcif = RepackageMsix.Statics.StaticClass.ReplaceIfVarFormPath(RepackageMsix.Statics.StaticClass.RemoveExternalQuotesIfPresent(iconfilepath));
            string Ext = RepackageMsix.Statics.StaticClass.GetFileExtension(pcif);
            string tdir = Current_RepackageMsix.GetTempFolder();
            string rsfp = tdir + "\\" + pcif;
            // ToLower makes the extension check case-insensitive, so APP.ICO is handled too.
            if (Ext.ToLower().Equals("ico") || Ext.ToLower().Equals("icon"))
            {
                // Only the extension text is cut off, so the dot stays and png is appended after
                // it.
                string newfilesrcpath = rsfp.Substring(0, rsfp.Length - Ext.Length) + "png";
                FileInfo fi = new FileInfo(newfilesrcpath);
                if (fi != null && fi.Exists == true)
                {
                    // Removing the temp folder's length plus one for the backslash gives the path
                    // relative to the package root.
                    return newfilesrcpath.Substring(tdir.Length + 1);
                }
                else
                {
                    if (RepackageMsix.Statics.StaticClass.ConvertIconFileToOtherType(rsfp, newfilesrcpath) == true)
                    {
                        Ingredient i = new Ingredient(newfilesrcpath, newfilesrcpath.Substring(tdir.Length + 1));
                        Current_RepackageMsix.ingredients.AddToList(i);
                        return newfilesrcpath.Substring(tdir.Length + 1);
                    }
                }
            }
            return pcif;
        }

        /// <summary>
        /// Builds a file type association whose name is the value without its leading dot. A dotted
        /// value such as .txt (name txt) goes into the uap FileType list, and any other value goes
        /// into the uap10 FileType list.
        /// </summary>
        private FileTypeAssociation MakeUap_FtaBase(string dotExt)
        {
            FileTypeAssociation nfta = new FileTypeAssociation(null);
            if (dotExt.StartsWith("."))
                nfta.Name = dotExt.Substring(1);
            else nfta.Name = dotExt;
            nfta.SupportedFileTypesList = new SupportedFileTypes(null);
            if (dotExt.StartsWith("."))
            {
                RepackageMsix.IPackage.Uap.FileType nft = new RepackageMsix.IPackage.Uap.FileType(null);
                nft.FileTypeValue = dotExt;
                nfta.SupportedFileTypesList.FileTypes.Add(nft);
            }
            else
            {
                RepackageMsix.IPackage.Uap10.FileType nft = new RepackageMsix.IPackage.Uap10.FileType(null);
                nft.FileTypeValue = dotExt;
                nfta.SupportedFileTypesList.Uap10_FileTypes.Add(nft);
            }
            return nfta;
        }

        /// <summary>
        /// Builds a uap3 application extension carrying the same attribute values as the given uap
        /// one. The child lists are assigned as they are, with no new list built here.
        /// </summary>
        private RepackageMsix.IPackage.Uap3.ApplicationExtension CopyUapExtToUap3(RepackageMsix.IPackage.Uap.ApplicationExtension aext)
        {
            RepackageMsix.IPackage.Uap3.ApplicationExtension ae3 = new RepackageMsix.IPackage.Uap3.ApplicationExtension((XmlNode)null);
            ae3.Category = aext.Category;
            ae3.Desktop7_CompatMode = aext.Desktop7_CompatMode;
            ae3.Desktop7_Scope = aext.Desktop7_Scope;
            ae3.EntryPoint = aext.EntryPoint;
            ae3.Executable = aext.Executable;
            ae3.ResourceGroup = aext.ResourceGroup;
            ae3.RuntimeType = aext.RuntimeType;
            ae3.StartPage = aext.StartPage;
            ae3.Uap10_HostId = aext.Uap10_HostId;
            ae3.Uap10_Parameters = aext.Uap10_Parameters;
            ae3.Uap10_RuntimeBehavior = aext.Uap10_RuntimeBehavior;
            ae3.Uap10_TrustLevel = aext.Uap10_TrustLevel;
            ae3.Uap11_CurrentDirectoryPath = aext.Uap11_CurrentDirectoryPath;
            ae3.Uap11_Id = aext.Uap11_Id;
            ae3.Uap11_Parameters = aext.Uap11_Parameters;
            ae3.Uap11_ResourceGroup = aext.Uap11_ResourceGroup;
            ae3.Uap11_Subsystem = aext.Uap11_Subsystem;
            ae3.Uap11_SupportsMultipleInstances = aext.Uap11_SupportsMultipleInstances;

            ae3.Uap3_AppServiceList = aext.Uap3_AppServiceList;
            ae3.Uap3_FileTypeAssociationList = aext.Uap3_FileTypeAssociationList;
            ae3.Uap3_ProtocolList = aext.Uap3_ProtocolList;
            ae3.Uap_AppServiceList = aext.Uap_AppServiceList;
            ae3.Uap_FileTypeAssociationList = aext.Uap_FileTypeAssociationList;
            ae3.Uap_ProtocolList = aext.Uap_ProtocolList;
            return ae3;
        }

        /// <summary>
        /// Maps a path to an ingredient's package name by file name. A drive-letter path such as
        /// C:\App\icon.png is reduced to icon.png, and the first ingredient in list order whose
        /// package name ends with that text is returned. If nothing matches, the input path is
        /// returned unchanged.
        /// </summary>
        private string Relitivize(string path)
        {
            if (path != null && path.Length > 1)
            {
                if (path[1] == ':')
                {
                    string getfn = path.Substring(path.LastIndexOf('\\') + 1);
                    foreach (Ingredient i in Current_RepackageMsix.ingredients.IngredientList)
                    {
                        if (i.PackageName.EndsWith(getfn))
                        {
                            return i.PackageName;
                        }
                    }
                }
                else if (path.Contains("%"))
                {
                    // Exactly three parts arise only from a path with exactly two percent signs.
                    // For %ProgramFiles%\App\a.ico the parts are empty, ProgramFiles and
                    // \App\a.ico, and the variable's value is joined with the rest. Text before
                    // the first percent sign is dropped.
                    string[] getterItv = path.Split('%');
                    if (getterItv.Count() == 3)
                    {
                        string getterstr = Environment.GetEnvironmentVariable(getterItv[1]) + getterItv[2];
                        string getfn = getterstr.Substring(getterstr.LastIndexOf('\\') + 1);
                        foreach (Ingredient i in Current_RepackageMsix.ingredients.IngredientList)
                        {
                            if (i.PackageName.EndsWith(getfn))
                            {
                                return i.PackageName;
                            }
                        }
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Rewrites a package VFS path into bracketed-folder form. For example
        /// VFS\ProgramFilesX64\App\a.exe becomes [{ProgramFilesX64}]\App\a.exe. A null input gives
        /// null, and paths outside VFS are returned as they are.
        /// </summary>
        string RelativeVfs2SquareBrackets(string path)
        {
            if (path == null) return null;
            if (path.StartsWith("VFS\\"))
            {
                string[] patha = path.Split('\\');
                string outstring = "[{" + patha[1] + "}]";
                for (int i = 2; i < patha.Length; i++)
                {
                    outstring = outstring + "\\" + patha[i];
                }
                return outstring;
            }
            return path;
        }

        #region all_the_Button_Clicks

        /// <summary>
        /// Runs the VFS mapping fix once for each mapping in the issue and marks the issue fixed if
        /// any run reports a change. Issues already marked fixed are skipped and return false.
        /// </summary>
        private bool ProcessVFSMappingIssue(AnalyzedIssue boundItem)
        {
            bool ret = false;
            if (!boundItem.IssueFixed)
            {
                foreach (AnalyzedVFSMapping avm in boundItem.AnalyzedVFSMappingsList)
                {
                    if (FixBadVfsMapping(avm))
                    {
                        boundItem.IssueFixed = true;
                        ret = true; // Doing auto fixes for each type on one by one basis.
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Scans every ingredient and the whole virtual registry for VFS\Profile\AppData paths,
        /// sending Roaming to VFS\AppData and Local to VFS\Local AppData. Any exception ends the
        /// scan, but messages gathered before it are still written to the report.
        /// </summary>
        bool FixBadVfsMapping(AnalyzedVFSMapping avm)
        {
            bool ret = false;
            string Message = "";
            try
            {
                foreach (Ingredient i in Current_RepackageMsix.ingredients.IngredientList)
                {
                    if (i.PackageName.StartsWith("VFS\\Profile\\AppData\\Roaming", StringComparison.OrdinalIgnoreCase))
                    {
                        // The prefix is cut from the ingredient's own name, keeping its casing,
                        // because the later string Replace is case-sensitive while the StartsWith
                        // test above is not. For example vfs\profile\appdata\roaming\App\x.ini
                        // becomes VFS\AppData\App\x.ini.
                        string badPrefix = i.PackageName.Substring(0, "VFS\\Profile\\AppData\\Roaming".Length);
                        if (Fix_VFSMapping_FileBased(i, badPrefix, @"VFS\AppData"))
                        {
                            ret = true;
                            Message += "Changed file mapping from " + badPrefix + @" to VFS\AppData." + "\r\n";
                        }
                    }
                    else if (i.PackageName.StartsWith("VFS\\Profile\\AppData\\Local", StringComparison.OrdinalIgnoreCase))
                    {
                        string badPrefix = i.PackageName.Substring(0, "VFS\\Profile\\AppData\\Local".Length);
                        if (Fix_VFSMapping_FileBased(i, badPrefix, @"VFS\Local AppData"))
                        {
                            ret = true;
                            Message += "Changed file mapping from " + badPrefix + @" to VFS\Local AppData." + "\r\n";
                        }
                    }
                }
                if (Current_RepackageMsix.virtualregistry != null && Current_RepackageMsix.virtualregistry.TopKey != null)
                {
                    if (Fix_VFSMappings_RegistryRecursive(Current_RepackageMsix.virtualregistry.TopKey))
                    {
                        ret = true;
                        Message += @"Changed registry mappings from " +" associated with these changes also." + "\r\n";
                    }
                }
            }
            catch { }
            // A fixes-applied entry under VFSMapping is added only when at least one file or
            // registry change was recorded.
            if (Message.Length > 0)
            {
                Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("VFSMapping", Message);
            }
            return ret;
        }

        /// <summary>
        /// Moves the ingredient's file on disk to its new location and only then updates its source
        /// and package names. If creating the folder or the move throws, the ingredient keeps its
        /// old names and false is returned.
        /// </summary>
        bool Fix_VFSMapping_FileBased(Ingredient ing, string BadPath, string GoodPath)
        {
            bool ret = false;
            try
            {
                // Replace changes every occurrence of the bad prefix in the on-disk path, not just
                // the first one.
                string newname = ing.SourceName.Replace(BadPath, GoodPath);
                string foldername = Path.GetDirectoryName(newname);
                if (!Directory.Exists(foldername))
                {
                    Directory.CreateDirectory(foldername);
                }
                File.Move(ing.SourceName, newname);
                ing.SourceName = newname;
                string newpackagename = ing.PackageName.Replace(BadPath, GoodPath);
                ing.PackageName = newpackagename;
                ret = true;
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Walks the key depth-first: first its own values, then each subkey. Returns true if any
        /// value anywhere in the subtree was rewritten.
        /// </summary>
        bool Fix_VFSMappings_RegistryRecursive(VRegKey regKey)
        {
            bool ret = false;
            foreach (VRegItem ri in regKey.SubItems)
            {
                // Each value's data is turned into a string before the prefix test, so only data
                // that reads as a path starting with the Profile prefix is changed.
                string orig = StaticClass.Reg_DataArrayToString(ri.Data);
                if (orig.StartsWith("VFS\\Profile\\AppData\\Roaming", StringComparison.OrdinalIgnoreCase))
                {
                    Current_RepackageMsix.virtualregistry.M_AddOrUpdateItem(ri.ParentKey, ri.Name, orig.Replace("VFS\\Profile\\AppData\\Roaming", "VFS\\AppData"));
                    ret = true;
                }
                else if (orig.StartsWith("VFS\\Profile\\AppData\\Local", StringComparison.OrdinalIgnoreCase))
                {
                    Current_RepackageMsix.virtualregistry.M_AddOrUpdateItem(ri.ParentKey, ri.Name, orig.Replace("VFS\\Profile\\AppData\\Local", "VFS\\Local AppData"));
                    ret = true;
                }
            }
            foreach (VRegKey rk in regKey.SubKeys)
            {
                if (Fix_VFSMappings_RegistryRecursive(rk)) ret = true;
            }
            return ret;
        }
        #endregion all_the_Button_Clicks


        /// <summary>
        /// Starts at None on each new control.
        /// </summary>
        private AutoFixStage CurrentAutoFixStage = AutoFixStage.None;

       
    }

    /// <summary>
    /// Pairs an operation's result with whether re-analysis was started. The constructor's
    /// RequiresReanalysis argument is stored in startedReAnalysis, and the parameterless
    /// constructor leaves both flags false.
    /// </summary>
    public class BoundItemReturn
    {
        public bool ret;
        public bool startedReAnalysis;
        public BoundItemReturn() { }

        public BoundItemReturn(bool ret, bool RequiresReanalysis)
        {
            this.ret = ret;
            this.startedReAnalysis = RequiresReanalysis;
        }
    }
}
