/*
 * Drives several tabs of the main window from the shared Current_RepackageMsix: the analyzed
 * dependencies and VC runtimes sub-tabs, Applications, Assets, Bundle Manifest and the start of
 * Entry Points. Each tab follows one order: its OneTimeInitialization disables it and sets the
 * info button image, its Clearout empties what an earlier display added, and its Display fills it
 * from the loaded package and enables it. The VC runtime methods walk the analysis list of runtime
 * files and delete the eligible ones from the package. For each deleted file they also update the
 * PSF dynamic library mappings, the analysis flags and the analysis report. The replace variant
 * also records each removed runtime as an AppInstaller dependency and points the appxmanifest's
 * uap13 AutoUpdate element at that AppInstaller file. Info buttons open a modal about dialog built
 * from embedded FlowDocument resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using ZalsaTia.Windows;
using RepackageMsix;
using PeInfo = RepackageMsix.PeInfo;
using RepackageMsix.Analysis;
using RepackageMsix.Statics;
using StaticClass = RepackageMsix.Statics.StaticClass;
using RepackageMsix.IAppInstaller;
using RepackageMsix.IPackage;
using RepackageMsix.Interfaces;
using ZalsaTia.UserControls;

namespace ZalsaTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        #region Tabs Visual


        // Tab VcRuntimes //

        public void Display_Tab_AnalyzedDependencies()
        {
            // Every step runs inside a try whose catch is empty. An exception at any point stops
            // the rest of the sub-tabs from being built, with no message. One example is a null
            // AnalyzedVC_RuntimeFileList reaching the foreach further down.
            try
            {
                // Runs the tab's clear-out before any new user control is created and added to the
                // holder panels below, the same Clearout-then-Display order the other tabs in this
                // file use.
                Clearout_PackageUI_Tab_AnalyzedDependencies();

                TabAnalyzedDependencies.IsEnabled = true;
                TabAnalyzedDependencies.Visibility = Visibility.Visible;



                // The AppInstaller control is built from the current package before the sub-tab is
                // chosen, but it is only added to its holder after the selection below.
                ucAppInstallerFile = new UserControls.UC_AppInstallerFile(Current_RepackageMsix);
                Grid.SetRow(ucAppInstallerFile, 0);

                // Sub-tab choice: index 1 when the package carries an AppInstaller file, index 0
                // when there is at least one analyzed VC runtime file, index 2 otherwise. The
                // AppInstaller sub-tab is enabled only in the first case.
                if (Current_RepackageMsix.internalAppInstaller != null && Current_RepackageMsix.internalAppInstaller.IsFilePresentInPackage)
                {
                    SubTab_Dep_AppInstaller.IsEnabled = true;
                    TabAnalyzedDependencies_TabControl.SelectedIndex = 1;

                }
                else if (Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList != null && Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList.Count > 0)
                {
                    SubTab_Dep_AppInstaller.IsEnabled = false;
                    TabAnalyzedDependencies_TabControl.SelectedIndex = 0;
                }
                else
                {
                    SubTab_Dep_AppInstaller.IsEnabled = false;
                    TabAnalyzedDependencies_TabControl.SelectedIndex = 2;
                }

                if (AnalyzedAppInstallerHolder.Children != null)
                {
                    AnalyzedAppInstallerHolder.Children.Add(ucAppInstallerFile);
                }


                ucVcRuntimes = new UserControls.UCVCRuntimes(Current_RepackageMsix);
                Grid.SetRow(ucVcRuntimes, 0);

                // hasreplaceable becomes true when at least one runtime file is still in the
                // package and marked replaceable. The scan stops at the first such file.
                bool hasreplaceable = false;
                foreach (AnalyzedVC_RuntimeFile avcrf in Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList)
                {
                    if (avcrf.WasRemovedFromPackage != true && avcrf.IsReplaceable == true)
                    {
                        hasreplaceable = true;
                        break;
                    }
                }

                // Only Remove All depends on the scan. Replace All is disabled in both branches.
                if (hasreplaceable == true)
                {
                    ucVcRuntimes.VCRuntimeRemoveAll.IsEnabled = true;
                    ucVcRuntimes.VCRuntimeReplaceAll.IsEnabled = false;
                }
                else
                {
                    ucVcRuntimes.VCRuntimeRemoveAll.IsEnabled = false;
                    ucVcRuntimes.VCRuntimeReplaceAll.IsEnabled = false;
                }

                if (AnalyzedVCRuntimesHolder.Children != null)
                {
                    AnalyzedVCRuntimesHolder.Children.Add(ucVcRuntimes);
                }
                // Items.Refresh makes the list view regenerate its items now that the control sits
                // in its holder.
                ucVcRuntimes.EntryPointVCRuntimeOverView.Items.Refresh();

                // UPDATE Tab packaged dependencies

                ucPackagedDependencies = new UserControls.UC_PackagedDependencies(Current_RepackageMsix, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion); 
                // The packaged dependencies control also gets CfgDoNotChangePackageMinVersion. The
                // same setting is passed when ReplaceVCRuntimesWithDependencies adds the uap13
                // namespace.
                Grid.SetRow(ucPackagedDependencies, 0);


                if (AnalyzedPackagedDependenciesHolder.Children != null)
                {
                    AnalyzedPackagedDependenciesHolder.Children.Add(ucPackagedDependencies);
                }
                ucPackagedDependencies.AvailableDependenciesListView.Items.Refresh();



                // Other dependencies follow the same pattern as the controls above: build from
                // Current_RepackageMsix, place in row 0, add to the holder if it has a Children
                // collection, then refresh the list.
                ucOtherDependencies = new UserControls.UC_OtherDependencies(Current_RepackageMsix);
                Grid.SetRow(ucOtherDependencies, 0);

                if (AnalyzedOtherDependenciesHolder.Children != null)
                {
                    AnalyzedOtherDependenciesHolder.Children.Add(ucOtherDependencies);
                }
                ucOtherDependencies.AvailableDependenciesListView.Items.Refresh();

            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes replaceable VC runtime files from the package without recording any dependency,
        /// and returns true when at least one file was removed. A file is removed only when all of
        /// these hold: it has a ReplaceWith value, its PE info is present, ReplaceWith contains
        /// 110, 120 or 140, and its bit type is x86, x64 or AnyCPU. Each removal adds a line under
        /// one VCRuntimeDetected fix node saying the runtime must be installed natively.
        /// </summary>
        public bool RemoveVCRuntimesWithDependencies()
        {
            bool changedpackage = false;
            List<AnalyzedVC_RuntimeFile> Removed_RuntimeFiles = new List<AnalyzedVC_RuntimeFile>();
             
            // With an empty list, no fix node is added to the report, the list is swapped for a
            // new empty one below, and the method returns false.
            if (Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList.Count > 0)
            {
                XmlElement anoderef = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("VCRuntimeDetected", "The following VCRuntime files were removed from the package:");
                // Checked once before the loop. When any PSF process uses the dynamic library
                // fixup, each removed file must also leave the fixup mappings, the analyzed DLL
                // list and the runtime display.
                bool isDynLibPresent = IsPsfDynamicLibraryInPackage();

                foreach (AnalyzedVC_RuntimeFile avrf in Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList)
                {
                    // Files with no ReplaceWith, or whose lower-cased package name contains a
                    // .crt\ segment, stay in the package and are collected into
                    // Removed_RuntimeFiles, which becomes the analysis list at the end. The ||
                    // short-circuits, so ingredient is only read when ReplaceWith is set, and it
                    // must be non-null then.
                    if (avrf.ReplaceWith == null || avrf.ingredient.PackageName.ToLower().Contains(@".crt\"))
                    {
                        Removed_RuntimeFiles.Add(avrf);
                    }
                    else
                    {
                        if(avrf.peinfo != null)
                        {
                            // Example: a ReplaceWith containing 140 goes on to the bit-type
                            // switch. One containing none of 110, 120 or 140 leaves the file in
                            // the package, and the file is not added to Removed_RuntimeFiles.
                            if (avrf.ReplaceWith.Contains("110") || avrf.ReplaceWith.Contains("120") || avrf.ReplaceWith.Contains("140"))
                            {
                                // continue inside the switch jumps to the next runtime file.
                                // Unknown, NOTPEFORMAT and any other bit type therefore leave the
                                // file in place and out of the new list.
                                switch (avrf.peinfo.bitwin.exebittype)
                                {
                                    case PeInfo.ExeBitType.Unknown:
                                        continue;

                                    case PeInfo.ExeBitType.NOTPEFORMAT:
                                        continue;

                                    case PeInfo.ExeBitType.x86:
                                        if (isDynLibPresent)
                                        {
                                            // All three updates match on the same package path,
                                            // and each stops at its first match.
                                            RemoveFromJsonDynamicLibrary(avrf.GetPackageFilePath);
                                            RemovedFromAnalyzedDlls(avrf.GetPackageFilePath);
                                            RemoveFromVCRuntimesDisplay(avrf.GetPackageFilePath);
                                        }
                                        RemoveIngredient(avrf.GetPackageFilePath);
                                        // After the ingredient is removed, the analysis entry no
                                        // longer refers to it.
                                        avrf.ingredient = null;
                                        changedpackage = true;
                                        // UsesArchitecture picks the report wording: 32bit when
                                        // set, all otherwise.
                                        if (avrf.UsesArchitecture == true)
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Removed " + avrf.GetPackageFilePath + " with 32bit, will need " + avrf.ReplaceWith + " natively installed.");
                                        }
                                        else
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Removed " + avrf.GetPackageFilePath + " with all, will need " + avrf.ReplaceWith + " natively installed.");
                                        }
                                        break;

                                    // Same steps as x86. The report says 64bit when
                                    // UsesArchitecture is set.
                                    case PeInfo.ExeBitType.x64:
                                        if (isDynLibPresent)
                                        {
                                            RemoveFromJsonDynamicLibrary(avrf.GetPackageFilePath);
                                            RemovedFromAnalyzedDlls(avrf.GetPackageFilePath);
                                            RemoveFromVCRuntimesDisplay(avrf.GetPackageFilePath);
                                        }
                                        RemoveIngredient(avrf.GetPackageFilePath);
                                        avrf.ingredient = null;
                                        changedpackage = true;
                                        if (avrf.UsesArchitecture == true)
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Removed " + avrf.GetPackageFilePath + " with 64bit, will need " + avrf.ReplaceWith + " natively installed.");
                                        }
                                        else
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Removed " + avrf.GetPackageFilePath + " with all, will need " + avrf.ReplaceWith + " natively installed.");
                                        }
                                        break;

                                    // AnyCPU files skip the UsesArchitecture check and are always
                                    // reported with the all wording.
                                    case PeInfo.ExeBitType.AnyCPU:
                                        if (isDynLibPresent)
                                        {
                                            RemoveFromJsonDynamicLibrary(avrf.GetPackageFilePath);
                                            RemovedFromAnalyzedDlls(avrf.GetPackageFilePath);
                                            RemoveFromVCRuntimesDisplay(avrf.GetPackageFilePath);
                                        }
                                        RemoveIngredient(avrf.GetPackageFilePath);
                                        avrf.ingredient = null;
                                        changedpackage = true;
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Removed " + avrf.GetPackageFilePath + " with all, will need " + avrf.ReplaceWith + " natively installed.");
                                        break;

                                    default:
                                        continue;
                                }
                            }
                        }
                    }
                }
            }

            // The analysis list is replaced by only the entries kept in the package. Removed files
            // therefore no longer appear in later displays or in later runs of this method.
            Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList = Removed_RuntimeFiles;

            return changedpackage;
        }

        /// <summary>
        /// Depending on the VC runtime detected, it will remove the file from the package
        /// and it appropriate add it to a dependency list in the appinstaller file that 
        /// needs to be obtained before installing the package. Also add to Fixes report.
        /// </summary>
        /// <returns></returns>
        public bool ReplaceVCRuntimesWithDependencies()
        {
            bool changedpackage = false;
            List<AnalyzedVC_RuntimeFile> Removed_RuntimeFiles = new List<AnalyzedVC_RuntimeFile>();

            InternalAppInstaller iai;

            // With no AppInstaller yet, one is created with its namespaces and registered as a new
            // ingredient at Dependencies\AppInstaller.appinstaller under the temp folder. It is
            // flagged as present in the package and stored on Current_RepackageMsix, so later
            // calls reuse it through the else branch.
            if (Current_RepackageMsix.internalAppInstaller == null)
            {
                iai = new InternalAppInstaller();
                iai.iAppInstaller = new RepackageMsix.IAppInstaller.IAppInstaller();
                iai.AddNameSpaces();

                string appinstallerlocation = "Dependencies\\" + "AppInstaller.appinstaller";
                Ingredient ingr_iappinstaller = new Ingredient(Current_RepackageMsix.GetTempFolder() + "\\" + appinstallerlocation, appinstallerlocation);
                iai.Ingredient = ingr_iappinstaller;
                iai.IsFilePresentInPackage = true;
                Current_RepackageMsix.ingredients.AddToList(ingr_iappinstaller);
                Current_RepackageMsix.internalAppInstaller = iai;

                // The AppInstaller version and its MainPackage name, publisher, architecture and
                // version are copied from the manifest Identity without null checks, so
                // appxmanifest and its IManifestPackage must be loaded before this method runs.
                iai.iAppInstaller.Version = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Version;
                iai.iAppInstaller.Uri = ingr_iappinstaller.PackageName;

                iai.iAppInstaller.MainPackageElement = new RepackageMsix.IAppInstaller.MainPackage();

                iai.iAppInstaller.MainPackageElement.Name = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Name;
                iai.iAppInstaller.MainPackageElement.Publisher = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher;
                iai.iAppInstaller.MainPackageElement.ProcessorArchitecture = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.ProcessorArchitecture;
                iai.iAppInstaller.MainPackageElement.Version = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Version;
                iai.iAppInstaller.MainPackageElement.Uri = appinstallerlocation;




            }
            else
            {
                iai = Current_RepackageMsix.internalAppInstaller;
            }



            // Same selection and removal as RemoveVCRuntimesWithDependencies. In addition, each
            // removed file adds a VC runtime package dependency to the AppInstaller, and the
            // report line says Replaced.
            if (Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList.Count > 0)
            {
                XmlElement anoderef = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("VCRuntimeDetected", "The following VCRuntime files were removed from the package:");
                bool isDynLibPresent = IsPsfDynamicLibraryInPackage();
                foreach (AnalyzedVC_RuntimeFile avrf in Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList)
                {
                    if (avrf.ReplaceWith == null || avrf.ingredient.PackageName.ToLower().Contains(@".crt\"))
                    {
                        Removed_RuntimeFiles.Add(avrf);
                    }
                    else
                    {
                        if (avrf.peinfo != null)
                        {
                            if (avrf.ReplaceWith.Contains("110") || avrf.ReplaceWith.Contains("120") || avrf.ReplaceWith.Contains("140"))
                            {
                                switch (avrf.peinfo.bitwin.exebittype)
                                {
                                    case PeInfo.ExeBitType.Unknown:
                                        continue;

                                    case PeInfo.ExeBitType.NOTPEFORMAT:
                                        continue;

                                    case PeInfo.ExeBitType.x86:
                                        if (isDynLibPresent)
                                        {
                                            RemoveFromJsonDynamicLibrary(avrf.GetPackageFilePath);
                                            RemovedFromAnalyzedDlls(avrf.GetPackageFilePath);
                                            RemoveFromVCRuntimesDisplay(avrf.GetPackageFilePath);
                                        }
                                        RemoveIngredient(avrf.GetPackageFilePath);
                                        avrf.ingredient = null;
                                        changedpackage = true;
                                        if (avrf.UsesArchitecture == true)
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Replaced " + avrf.GetPackageFilePath + " with 32bit " + avrf.ReplaceWith);
                                            // The dependency carries the file's vcRuntimeVersion
                                            // with x86 when UsesArchitecture is set. Otherwise it
                                            // gets a null architecture, the same null used for
                                            // AnyCPU files.
                                            iai.AddPackageDependencyIfNotPresent(avrf.vcRuntimeVersion, "x86");
                                        }
                                        else
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Replaced " + avrf.GetPackageFilePath + " with all " + avrf.ReplaceWith);
                                            iai.AddPackageDependencyIfNotPresent(avrf.vcRuntimeVersion, null);
                                        }
                                        break;

                                    case PeInfo.ExeBitType.x64:
                                        if (isDynLibPresent)
                                        {
                                            RemoveFromJsonDynamicLibrary(avrf.GetPackageFilePath);
                                            RemovedFromAnalyzedDlls(avrf.GetPackageFilePath);
                                            RemoveFromVCRuntimesDisplay(avrf.GetPackageFilePath);
                                        }
                                        RemoveIngredient(avrf.GetPackageFilePath);
                                        avrf.ingredient = null;
                                        changedpackage = true;
                                        if (avrf.UsesArchitecture == true)
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Replaced " + avrf.GetPackageFilePath + " with 64bit " + avrf.ReplaceWith);
                                            // x64 counterpart: architecture x64 when
                                            // UsesArchitecture is set, null otherwise.
                                            iai.AddPackageDependencyIfNotPresent(avrf.vcRuntimeVersion, "x64");
                                        }
                                        else
                                        {
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Replaced " + avrf.GetPackageFilePath + " with all " + avrf.ReplaceWith);
                                            iai.AddPackageDependencyIfNotPresent(avrf.vcRuntimeVersion, null);
                                        }
                                        break;

                                    case PeInfo.ExeBitType.AnyCPU:
                                        if (isDynLibPresent)
                                        {
                                            RemoveFromJsonDynamicLibrary(avrf.GetPackageFilePath);
                                            RemovedFromAnalyzedDlls(avrf.GetPackageFilePath);
                                            RemoveFromVCRuntimesDisplay(avrf.GetPackageFilePath);
                                        }
                                        RemoveIngredient(avrf.GetPackageFilePath);
                                        avrf.ingredient = null;
                                        changedpackage = true;
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(anoderef, "FileRemoval", "Replaced " + avrf.GetPackageFilePath + " with all " + avrf.ReplaceWith);
                                        iai.AddPackageDependencyIfNotPresent(avrf.vcRuntimeVersion, null);
                                        break;

                                    default:
                                        continue;
                                }
                            }
                        }
                    }
                }
            }

            // WriteToIngredient runs after the loop has added every dependency, and it runs even
            // when no file was removed.
            iai.WriteToIngredient(iai.Ingredient);

            // The appxmanifest needs to point at the installerfile
            //       The uap13 autoupdate needs to be invoked.
            if (Current_RepackageMsix.appxmanifest != null)
            {
                // The manifest is only updated when appxmanifest, IManifestPackage and
                // man_Properties are all non-null. Otherwise the AutoUpdate element is left alone
                // and IsReferencedInManifest is not set here.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage != null)
                {
                    bool? neednamespace_uap13;
                    neednamespace_uap13 = null;


                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties != null)
                    {
                        // neednamespace_uap13 becomes true only when AutoUpdate is created here
                        // from a null XmlNode, so the uap13 namespace is added only for a manifest
                        // that had no AutoUpdate element.
                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap13_AutoUpdate == null)
                        {
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap13_AutoUpdate = new RepackageMsix.IPackage.Uap13.AutoUpdate((XmlNode)null);
                            neednamespace_uap13 = true; 
                        }

                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap13_AutoUpdate.AppInstaller == null)
                        {
                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap13_AutoUpdate.AppInstaller = new RepackageMsix.IPackage.Uap13.AppInstaller((XmlNode)null);
                            
                        }

                        // AppInstaller.File is overwritten with the AppInstaller ingredient's
                        // package name every time, and the AppInstaller is marked as referenced by
                        // the manifest.
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap13_AutoUpdate.AppInstaller.File = iai.Ingredient.PackageName;
                        iai.IsReferencedInManifest = true;
                        
                    }

                    // .appxmanifest must declare http://schemas.microsoft.com/appx/manifest/uap/windows10/13
                    if (neednamespace_uap13 == true){ Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap13(Current_RepackageMsix, neednamespace_uap13, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion); }


                }
            }


            // As in RemoveVCRuntimesWithDependencies, only the entries kept in the package remain
            // in the analysis list.
            Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList = Removed_RuntimeFiles;

            return changedpackage;
        }



        /// <summary>
        /// Finds the ingredient by package path and removes it from the ingredient list. It then
        /// deletes its source file on disk and removes the folder that held it if that folder is
        /// now empty. An unknown path does nothing.
        /// </summary>
        private void RemoveIngredient(string packagePath)
        {
            Ingredient ingr_ToRemove = Current_RepackageMsix.ingredients.FindIngredientByPackageName(packagePath);
            if (ingr_ToRemove != null)
            {
                Current_RepackageMsix.ingredients.RemoveFromList(ingr_ToRemove, true);
                File.Delete(ingr_ToRemove.SourceName);

                //Check whether the directory is empty
                DirectoryInfo containingIngr_folder = new DirectoryInfo(ingr_ToRemove.SourceName.Substring(0, ingr_ToRemove.SourceName.LastIndexOf('\\')));
                // The folder is SourceName up to its last backslash; for example, tmp\VFS\a.dll
                // gives tmp\VFS. SourceName needs a backslash, since Substring with a length of -1
                // throws. Only that one folder is removed, not any parent that becomes empty.
                if (containingIngr_folder.Exists && containingIngr_folder.GetFiles().Length == 0 && containingIngr_folder.GetDirectories().Length == 0)
                {
                    containingIngr_folder.Delete();
                }
            }
        }

        /// <summary>
        /// Walks processes, then fixups, then mappings in order. Among processes with the dynamic
        /// library flag and fixups whose dll name starts with DynamicLibraryFixup (ignoring case),
        /// it removes the first mapping whose filepath equals packagePath.
        /// </summary>
        private void RemoveFromJsonDynamicLibrary(string packagePath)
        {
            if (Current_RepackageMsix.psfJson != null)
            {
                foreach (PsfJson.JConfig_Process jproc in Current_RepackageMsix.psfJson.jconfig.processes)
                {
                    if (jproc.IsDynLibPresent)
                    {
                        foreach (PsfJson.JConfigFixup jfixup in jproc.fixups)
                        {
                            if (jfixup.dll.StartsWith("DynamicLibraryFixup", StringComparison.OrdinalIgnoreCase))
                            {
                                PsfJson.JConfig_FixupConfig_DynamicLibraries dynlib = jfixup.config.dynlib;

                                if (dynlib != null)
                                {

                                    foreach (PsfJson.JConfig_FixupConfig_DllMapping jmap in dynlib.mappings)
                                    {
                                        // This comparison is ordinal and case-sensitive, unlike
                                        // the fixup name check above.
                                        if (jmap.filepath.Equals(packagePath))
                                        {
                                            // Returning right after Remove ends the enumeration of
                                            // mappings at once, so the foreach never advances over
                                            // the collection it just changed. It also means at
                                            // most one mapping is removed per call.
                                            dynlib.mappings.Remove(jmap);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Marks the first analyzed DLL whose path equals packagePath rather than removing it, so
        /// the list keeps its size. No match does nothing.
        /// </summary>
        private void RemovedFromAnalyzedDlls(string packagePath)
        {
            foreach (AnalyzedDll adll in Current_RepackageMsix.analysis.AnalyzedDllList)
            {
                if (adll.GetFilePath.Equals(packagePath))
                {
                    adll.WasRemovedFromPackage = true;
                    return;
                }
            }
        }


        /// <summary>
        /// Only sets WasRemovedFromPackage on the first match and never changes the list. That is
        /// why it can run while the VC runtime methods are still iterating
        /// AnalyzedVC_RuntimeFileList.
        /// </summary>
        private void RemoveFromVCRuntimesDisplay(string packagePath)
        {
            foreach (AnalyzedVC_RuntimeFile avcrf in Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList)
            {
                if (avcrf.GetPackageFilePath.Equals(packagePath))
                {
                    avcrf.WasRemovedFromPackage = true;
                    return;
                }
            }
        }


        /// <summary>
        /// True when any process in the PSF json config has its dynamic library flag set. False
        /// when there is no PSF json or no such process.
        /// </summary>
        private bool IsPsfDynamicLibraryInPackage()
        {
            if (Current_RepackageMsix.psfJson != null)
            {
                foreach (PsfJson.JConfig_Process jproc in Current_RepackageMsix.psfJson.jconfig.processes)
                {
                    if (jproc.IsDynLibPresent)
                    {
                        return true;
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// Builds a read-only RichTextBox with the shared Rtf font, size and colour, loads its
        /// FlowDocument from the embedded About_VCRuntimes.xaml resource of assname, and shows it
        /// in a modal RtfAbout. ShowDialog blocks until the dialog closes, and abt keeps the last
        /// dialog shown.
        /// </summary>
        private void VCRuntimes_Info_Click(object sender, RoutedEventArgs e)
        {

            RichTextBox aboutRTB = new RichTextBox();
            aboutRTB.FontFamily = RtfFontFamily;
            aboutRTB.FontSize = RtfFontSize;
            aboutRTB.Foreground = RtfColor;

            // Turning off return, tab and drop along with IsReadOnly keeps the about text from
            // being edited or receiving dragged content.
            aboutRTB.AcceptsReturn = false;
            aboutRTB.AcceptsTab = false;
            aboutRTB.AllowDrop = false;
            aboutRTB.IsReadOnly = true;


            FlowDocument d = FD_FromEmbedded(assname, @"rtf/About_VCRuntimes.xaml");

            aboutRTB.Document = d;

            abt = new RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia VC Runtimes tab.", aboutRTB);
            abt.ShowDialog();

        }




        // Tab Applications //

        public void OneTimeInitialization_Tab_Applications()
        {
            // The tab stays disabled until Display_Tab_Applications enables it after a package
            // loads. The info button gets the shared ImageSourceInfo24 image as its content.
            TabApplications.IsEnabled = false;
            Image i = new Image();
            i.Source = ImageSourceInfo24;
            Applications_Info.Content = i;
        }

        /// <summary>
        /// Reverse Display_Tab_Applications down to the base UI Tab
        /// </summary>
        public void Clearout_PackageUI_Tab_Applications()
        {
            ApplicationsHolder.Children.Clear();
        }

        /// <summary>
        /// Using the loaded Package, will display the later Applications Tab, 
        /// displaying the values from the appxmanifest
        /// </summary>
        public void Display_Tab_Applications()
        {

            // Clearing the holder first means each display shows exactly one UCApplications, built
            // fresh from Current_RepackageMsix and placed in row 0.
            Clearout_PackageUI_Tab_Applications();

            TabApplications.IsEnabled = true;

            UserControls.UCApplications uci = new UserControls.UCApplications(Current_RepackageMsix);

            Grid.SetRow(uci, 0);

            ApplicationsHolder.Children.Add(uci);

        }
        /// <summary>
        /// Presents the about window for the Applications tab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Applications_Info_Click(object sender, RoutedEventArgs e)
        {

            RichTextBox aboutRTB = new RichTextBox();
            aboutRTB.FontFamily = RtfFontFamily;
            aboutRTB.FontSize = RtfFontSize;
            aboutRTB.Foreground = RtfColor;

            aboutRTB.AcceptsReturn = false;
            aboutRTB.AcceptsTab = false;
            aboutRTB.AllowDrop = false;
            aboutRTB.IsReadOnly = true;


            // Same about-dialog steps as VCRuntimes_Info_Click, using the About_Applications.xaml
            // resource.
            FlowDocument d = FD_FromEmbedded(assname, @"rtf/About_Applications.xaml");

            aboutRTB.Document = d;

            abt = new RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia Applications tab.", aboutRTB);
            abt.ShowDialog();

        }






        // Tab Assets //

        public void OneTimeInitialization_Tab_Assets()
        {
            // Same one-time setup as the Applications tab: disabled until Display_Tab_Assets runs,
            // with the info image on its button.
            TabAssets.IsEnabled = false;
            Image i = new Image();
            i.Source = ImageSourceInfo24;
            Assets_Info.Content = i;

        }

        /// <summary>
        /// Reverse Display_Tab_Assets down to the base UI Tab
        /// </summary>
        public void Clearout_PackageUI_Tab_Assets()
        {
            // Unbinding all four lists leaves them empty until Display_Tab_Assets binds the
            // current package's asset lists.
            LV_AssetLogoGroup.ItemsSource = null;
            LV_AssetAppGroup.ItemsSource = null;
            LV_AssetBadgeGroup.ItemsSource = null;
            LV_AssetSplashGroup.ItemsSource = null;
        }

        /// <summary>
        /// Using the loaded Package, will display the later Assets Tab, 
        /// displaying the files in the various asset sections of the appxmanifest
        /// </summary>
        public void Display_Tab_Assets()
        {

            Clearout_PackageUI_Tab_Assets();

            TabAssets.IsEnabled = true;

            // Each list is bound only when every object up to its group exists. A missing group
            // leaves that list unbound from the clear-out above.
            if (Current_RepackageMsix != null)
            {
                if (Current_RepackageMsix.analysis != null)
                {
                    if (Current_RepackageMsix.analysis._Assets != null)
                    {
                        if (Current_RepackageMsix.analysis._Assets.LogoGroup != null)
                        {
                            LV_AssetLogoGroup.ItemsSource = Current_RepackageMsix.analysis._Assets.LogoGroup.AssetList;
                            // Items.Refresh regenerates the view, so changes to existing asset
                            // objects show up. One such change is the new imagesource set by
                            // AssetsChangeFile_PackageLogo_Click.
                            LV_AssetLogoGroup.Items.Refresh();
                        }

                        if (Current_RepackageMsix.analysis._Assets.AppList != null)
                        {
                            // AppList is bound only when it holds at least one entry; an empty
                            // list leaves the view unbound.
                            if (Current_RepackageMsix.analysis._Assets.AppList.Count > 0)
                            {
                                LV_AssetAppGroup.ItemsSource = Current_RepackageMsix.analysis._Assets.AppList;
                                LV_AssetAppGroup.Items.Refresh();
                            }
                        }

                        if (Current_RepackageMsix.analysis._Assets.BadgeGroup != null)
                        {
                            LV_AssetBadgeGroup.ItemsSource = Current_RepackageMsix.analysis._Assets.BadgeGroup.AssetList;
                            LV_AssetBadgeGroup.Items.Refresh();
                        }

                        if (Current_RepackageMsix.analysis._Assets.SplashGroup != null)
                        {
                            LV_AssetSplashGroup.ItemsSource = Current_RepackageMsix.analysis._Assets.SplashGroup.AssetList;
                            LV_AssetSplashGroup.Items.Refresh();
                        }
                    }
                }
            }
        }

        public void CopyFromUI_Tab_Assets()
        {
        }

        /// <summary>
        /// Presents the about window for the Assets tab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Assets_Info_Click(object sender, RoutedEventArgs e)
        {

            RichTextBox aboutRTB = new RichTextBox();
            aboutRTB.FontFamily = RtfFontFamily;
            aboutRTB.FontSize = RtfFontSize;
            aboutRTB.Foreground = RtfColor;

            aboutRTB.AcceptsReturn = false;
            aboutRTB.AcceptsTab = false;
            aboutRTB.AllowDrop = false;
            aboutRTB.IsReadOnly = true;


            // Same about-dialog steps as VCRuntimes_Info_Click, using the About_Assets.xaml
            // resource.
            FlowDocument d = FD_FromEmbedded(assname, @"rtf/About_Assets.xaml");

            aboutRTB.Document = d;

            abt = new RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia Assets tab.", aboutRTB);
            abt.ShowDialog();

        }



        /// <summary>
        /// Replaces an asset's PNG file with one the user picks and reloads the asset image. The
        /// pick is resized to the original's width and height when they differ. The Assets tab is
        /// then redrawn.
        /// </summary>
        private void AssetsChangeFile_PackageLogo_Click(object sender, RoutedEventArgs e)
        {
            // sender is the button that has the hidden datacontext
            RepackageMsix.Interfaces.Asset a = (sender as Button).DataContext as RepackageMsix.Interfaces.Asset;

            Microsoft.Win32.OpenFileDialog oPhotoDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Select the PNG file to use as replacment; it will be resized.",
                Filter = "PNG Files|*.png",
                Multiselect = false
            };

            if (oPhotoDialog.ShowDialog() == true)
            {
              
                string replacmentpic = oPhotoDialog.FileName;
                // Any exception, such as a file that cannot be read or one Image.FromStream cannot
                // decode, goes to the empty catch and ends the handler with no message.
                try
                {
                    FileStream fs;
                    System.Drawing.Image imgOrig;
                    // Each file is copied into a MemoryStream and its FileStream closed before the
                    // image is used. Image.FromStream needs its stream kept open, so reading from
                    // memory keeps the original file free to be overwritten below.
                    fs = File.OpenRead(a.source_filename);
                    if (fs != null)
                    {
                        MemoryStream msOrig = new MemoryStream();
                        fs.CopyTo(msOrig);
                        msOrig.Position = 0;
                        imgOrig = System.Drawing.Image.FromStream(msOrig);
                        fs.Close();
                        if (imgOrig != null)
                        {
                            // Nothing is replaced unless the existing asset is a PNG, but the tab
                            // is still redrawn.
                            if (System.Drawing.Imaging.ImageFormat.Png.Equals(imgOrig.RawFormat))
                            {
                                fs = File.OpenRead(replacmentpic);
                                if (fs != null)
                                {
                                    MemoryStream msReplacement = new MemoryStream();
                                    fs.CopyTo(msReplacement);
                                    msReplacement.Position = 0;
                                    System.Drawing.Image imgReplacement = System.Drawing.Image.FromStream(msReplacement);
                                    fs.Close();
                                    if (imgReplacement != null)
                                    {
                                        // A non-PNG replacement leaves the asset file unchanged,
                                        // though imagesource is still reloaded from it.
                                        if (System.Drawing.Imaging.ImageFormat.Png.Equals(imgReplacement.RawFormat))
                                        {
                                            // Example: with a 44x44 original and a 150x150 pick,
                                            // StaticClass.ResizeImage is called with 44 and 44 and
                                            // the result is saved as PNG over source_filename. A
                                            // 44x44 pick is copied over the file unchanged.
                                            if (imgOrig.Height != imgReplacement.Height || imgOrig.Width != imgReplacement.Width)
                                            {
                                                System.Drawing.Bitmap b = StaticClass.ResizeImage(imgReplacement, imgOrig.Width, imgOrig.Height);
                                                b.Save(a.source_filename, System.Drawing.Imaging.ImageFormat.Png);
                                                b.Dispose();
                                            }
                                            else
                                            {
                                                FileInfo fileInfo = new FileInfo(replacmentpic);
                                                fileInfo.CopyTo(a.source_filename, true);
                                            }
                                        }

                                        a.imagesource = StaticClass.GetImageSourceFromFile(a.source_filename);
                                        imgReplacement.Dispose();
                                    }

                                }
                            }
                            imgOrig.Dispose();
                            Display_Tab_Assets();
                        }
                    }
                }
                catch
                {
                }
            }
        }




        // Tab Bundle Manifest //

        public void OneTimeInitialization_Tab_BundleManifest()
        {
            // Same one-time setup as the other tabs: disabled until Display_Tab_BundleManifest
            // runs, with the info image on its button.
            TabBundleManifest.IsEnabled = false;
            Image i = new Image();
            i.Source = ImageSourceInfo24;
            BundleManifest_InfoButton.Content = i;
        }

        /// <summary>
        /// Reverse Display_Tab_BundleManifest down to the base UI Tab
        /// </summary>
        public void Clearout_PackageUI_Tab_BundleManifest()
        {
            DisplayedBundleManifest.Text = "";
        }

        /// <summary>
        /// Using the loaded Package, will display the later BundleManifest Tab, with formatted xml
        /// </summary>
        public void Display_Tab_BundleManifest()
        {

            Clearout_PackageUI_Tab_BundleManifest();

            DisplayedBundleManifest.Text = Current_RepackageMsix.bundleappxmanifest.CurrentBundleManifestToPrettyString();

            TabBundleManifest.IsEnabled = true;

            // These run after the text is set because assigning Text raises
            // DisplayedBundleManifest_TextChanged. That handler shows the unsaved warning and
            // enables the save button, and these two lines undo it.
            Warning_TabBundleManifest_NeedsSave.Visibility = Visibility.Collapsed;
            ValidateSaveBundleManifestEdits.IsEnabled = false;

        }


        private void BundleManifest_InfoButton_Click(object sender, RoutedEventArgs e)
        {

            RichTextBox aboutRTB = new RichTextBox();
            aboutRTB.FontFamily = RtfFontFamily;
            aboutRTB.FontSize = RtfFontSize;
            aboutRTB.Foreground = RtfColor;

            aboutRTB.AcceptsReturn = false;
            aboutRTB.AcceptsTab = false;
            aboutRTB.AllowDrop = false;
            aboutRTB.IsReadOnly = true;


            // Same about-dialog steps as VCRuntimes_Info_Click, using the
            // About_BundleManifest.xaml resource.
            FlowDocument d = FD_FromEmbedded(assname, @"rtf/About_BundleManifest.xaml");

            aboutRTB.Document = d;

            abt = new RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia BundleManifest tab.", aboutRTB);
            abt.ShowDialog();
        }

        private void UndoBundleManifestEdits_Click(object sender, RoutedEventArgs e)
        {
            DisplayedBundleManifest.Text = Current_RepackageMsix.bundleappxmanifest.CurrentBundleManifestToPrettyString();
            // Reloading the text fires TextChanged, which marks the box as unsaved. So the warning
            // and buttons are reset only after the text is set.
            Warning_TabBundleManifest_NeedsSave.Visibility = Visibility.Hidden;
            UndoBundleManifestEdits.Visibility = Visibility.Hidden;
            ValidateSaveBundleManifestEdits.IsEnabled = false;
        }

        private void SaveBundleManifestEdits_Click(object sender, RoutedEventArgs e)
        {
            // The current manifest is captured as text before the edit is applied, so it can be
            // restored if UpdateBundleManifestFromString throws.
            string restore = Current_RepackageMsix.bundleappxmanifest.CurrentBundleManifestToPrettyString();
            try
            {
                // On success the text is reloaded from the manifest, which reformats it and fires
                // TextChanged, so the warning and buttons are reset afterwards. When the update
                // returns false, the edited text and the unsaved warning stay for the user to
                // correct.
                if (Current_RepackageMsix.bundleappxmanifest.UpdateBundleManifestFromString(DisplayedBundleManifest.Text))
                {
                    //Present the updated appmanifest as now saved.
                    DisplayedBundleManifest.Text = Current_RepackageMsix.bundleappxmanifest.CurrentBundleManifestToPrettyString();
                    Warning_TabBundleManifest_NeedsSave.Visibility = Visibility.Hidden;
                    UndoBundleManifestEdits.Visibility = Visibility.Hidden;
                    ValidateSaveBundleManifestEdits.IsEnabled = false;
                }
                else
                {
                    MessageBox.Show("Bundle Manifest Validation Error. Changes not saved.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Bundle Manifest Validation Error. Changes will be undone. Error: " + ex.Message);

                // Applying the captured text and redisplaying it discards the user's edits. If
                // this second update also throws, the exception leaves the handler.
                Current_RepackageMsix.bundleappxmanifest.UpdateBundleManifestFromString(restore);

                DisplayedBundleManifest.Text = Current_RepackageMsix.bundleappxmanifest.CurrentBundleManifestToPrettyString();
                Warning_TabBundleManifest_NeedsSave.Visibility = Visibility.Hidden;
                UndoBundleManifestEdits.Visibility = Visibility.Hidden;
                ValidateSaveBundleManifestEdits.IsEnabled = false;
            }
        }



        /// <summary>
        /// Mouse down, key up and text changes all refresh the caret position readout in
        /// TabBundleManifest_EditLine.
        /// </summary>
        private void DisplayBundleManifest_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Update_DisplayBundleManifestPosition((TextBox)sender, TabBundleManifest_EditLine);
        }

        private void DisplayedBundleManifest_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any change to the text, typed or set in code, marks the manifest as unsaved.
            Warning_TabBundleManifest_NeedsSave.Visibility = Visibility.Visible;
            UndoBundleManifestEdits.Visibility = Visibility.Visible;
            ValidateSaveBundleManifestEdits.IsEnabled = true;
            Update_DisplayBundleManifestPosition((TextBox)sender, TabBundleManifest_EditLine);
        }

        private void DisplayBundleManifest_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Update_DisplayBundleManifestPosition((TextBox)sender, TabBundleManifest_EditLine);
        }

        /// <summary>Shows the caret's line and column in editLine.</summary>
        private void Update_DisplayBundleManifestPosition(TextBox textBox, TextBlock editLine)
        {
            try
            {
                // The caret index stays 0 for an empty box. Line and column are both zero-based.
                // Example: with the text ab\r\ncd and the caret at 5, the line is 1, the line
                // start is 4 and the column is 1, shown as Line:Col 1:1.
                int currcaretindex = 0;
                int linestartindex = 0;
                if (textBox != null)
                {
                    if (textBox.Text != null)
                    {
                        if (textBox.Text.Length > 0)
                        {
                            try
                            {
                                currcaretindex = textBox.CaretIndex;
                            }
                            catch
                            {
                            }                            
                        }
                    }
                }

                // A null textBox skips the caret read but then fails here. The outer catch
                // swallows that, and editLine keeps its previous text.
                int linenumber = textBox.GetLineIndexFromCharacterIndex(currcaretindex);
                // When linenumber is negative, linestartindex stays 0. The column then equals the
                // caret index and the line shows as negative.
                if (linenumber >= 0)
                {
                    linestartindex = textBox.GetCharacterIndexFromLineIndex(linenumber);
                }

                int colnumber = currcaretindex - linestartindex;

                editLine.Text = "Line:Col " + (linenumber).ToString() + ":" + (colnumber).ToString();
            }
            catch
            {
            }

        }






        // Tab Entry Points //

        /// <summary>
        /// To be run before any package is loaded. For first-time initialization after the system is loaded.
        /// </summary>
        public void OneTimeInitialization_Tab_EntryPoints()
        {
            // Same one-time setup as the other tabs: the Entry Points tab starts disabled, and its
            // info button gets the ImageSourceInfo24 image.
            TabEntryPoints.IsEnabled = false;
            Image i = new Image();
            i.Source = ImageSourceInfo24;
            EntryPoints_Info.Content = i;


        }


        #endregion Tabs Visual
    }
}
