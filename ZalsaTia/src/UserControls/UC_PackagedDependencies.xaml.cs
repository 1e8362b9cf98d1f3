/*
 * Builds a fixed catalog of framework and runtime dependencies, marks the ones the loaded package
 * manifest already names, and shows them in a list view from which the user can add one. The
 * constructor stores the package and a configuration flag, then builds the catalog. The click
 * handler takes the clicked row's item and passes it to AddPackageDependency, which edits the
 * in-memory manifest model. For the WebView2 entry it also writes fix records into the analysis
 * report. The catalog scan and the add step both read and write the manifest held in
 * Current_RepackageMsix, so the package must be stored before the catalog is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;



namespace ZalsaTia.UserControls
{
    public partial class UC_PackagedDependencies : UserControl
    {
        /// <summary>
        /// Package being edited. CreateMasterDependencyList reads its appxmanifest model,
        /// AddPackageDependency changes it, and its analysis report receives fix entries. It is set
        /// once in the constructor and not replaced afterwards.
        /// </summary>
        private RepackageMsix.RepackageMsix Current_RepackageMsix;

        /// <summary>
        /// Catalog bound to the list view. CreateMasterDependencyList replaces this initializer
        /// value, so the bound list is the one that method builds, with one item per catalog entry
        /// in the order they are added.
        /// </summary>
        List<PossibleDependencyItem> MasterDependencyList = new List<PossibleDependencyItem>();

        /// <summary>
        /// Configuration value passed unchanged to the namespace helpers whenever a dependency is
        /// added; this control does not read it itself.
        /// </summary>
        private bool DoNotChangePackageMinVersion;

        /// <summary>
        /// Takes the package to edit and the configuration flag. Order matters here:
        /// InitializeComponent runs first so AvailableDependenciesListView exists, and the package
        /// is stored before the catalog is built because building it reads the package's manifest.
        /// </summary>
        public UC_PackagedDependencies(RepackageMsix.RepackageMsix currentpkg, bool CfgDoNotChangePackageMinVersion)
        {
            this.InitializeComponent();

            this.Current_RepackageMsix = currentpkg;

            this.DoNotChangePackageMinVersion = CfgDoNotChangePackageMinVersion;


            // The return value is ignored. The method also assigns the field, and the field is
            // what gets bound below.
            CreateMasterDependencyList();

            // Binding the list sets each row's DataContext to its PossibleDependencyItem, which is
            // how the click handler finds out which entry was clicked. A plain List raises no
            // collection-change notifications, so items added to or removed from it later would
            // not refresh the view.
            AvailableDependenciesListView.ItemsSource = MasterDependencyList;
        }

        /// <summary>
        /// Click handler for a row's add button. Any exception from the casts, the manifest edit or
        /// the tab switch is caught and discarded. A failure therefore shows nothing to the user,
        /// and any manifest edits made before it stay in place.
        /// </summary>
        private void Button_AddDependency_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button inherits its row's DataContext, so this is the catalog item shown in
                // that row. The cast throws if the sender is not a Button or its context is not a
                // PossibleDependencyItem, and control then ends in the empty catch.
                PossibleDependencyItem dependencyitem = (PossibleDependencyItem)((Button)sender).DataContext;

                // Runs before the main window switches to the analyzed-dependencies tab, so that
                // view is shown after the manifest already holds the new entry.
                AddPackageDependency(dependencyitem);

                ((MainWindow)Application.Current.MainWindow).Display_Tab_AnalyzedDependencies();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends one dependency built from a catalog item to the manifest model. The name
        /// "Microsoft.WebView2" goes into the Win32 external dependency list, and every other name
        /// goes into the package dependency list. Each call appends a new entry and does not look
        /// for an existing one with the same Name, so adding the same item twice gives two entries.
        /// </summary>
        private void AddPackageDependency(PossibleDependencyItem depItem)
        {
            // The Dependencies container is created on demand so both branches below can rely on
            // it. The lists inside it are created on demand in the same way.
            if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies == null)
            {
                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies = new RepackageMsix.IPackage.Foundation.Dependencies(null);
            }
            // Exact, case-sensitive ordinal comparison. Only the catalog's WebView2 entry takes
            // the else branch, which writes to a different list and also touches capabilities and
            // the report.
            if(!depItem.Name.Equals("Microsoft.WebView2"))
            {
                // Passed as null to AddNamespaceIf_Uap6 below; nothing in this branch assigns it.
                bool? AlsoWin32Dependency = null;
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.PackageDependencyList == null)
                {
                    // Created on first use, so the Add further down never meets a null list.
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.PackageDependencyList = new List<RepackageMsix.IPackage.Foundation.PackageDependency>();
                }
                // Built with a null constructor argument and then filled in field by field from
                // the catalog item.
                RepackageMsix.IPackage.Foundation.PackageDependency newdep = new RepackageMsix.IPackage.Foundation.PackageDependency(null);
                newdep.Name = depItem.Name;
                newdep.Publisher = depItem.Publisher;
                if (depItem.MinVersion != null)
                {
                    newdep.MinVersion = depItem.MinVersion;
                }
                else
                {
                    newdep.MinVersion = "1.0.0.0";
                }

                // Only the VCRedist entries carry an Architecture ("x86" or "x64"). For every
                // other entry, ProcessorArchitecture keeps whatever value the new object starts
                // with.
                if (depItem.Architecture != null)
                {
                    newdep.ProcessorArchitecture = depItem.Architecture;
                }

                // Optional is a string here. true.ToString() gives "True", and ToLower turns it
                // into "true", the lowercase form XML booleans use.
                newdep.Optional = true.ToString().ToLower();


                // The entry is added before the namespace helper runs, so the helper sees a
                // manifest that already contains the new dependency. Unlike the WebView2 branch,
                // this path writes nothing to the analysis report and does not set
                // FileNeedsReSaving.
                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.PackageDependencyList.Add(newdep);
                this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap6(this.Current_RepackageMsix, AlsoWin32Dependency, this.DoNotChangePackageMinVersion);
            }
            else
            {
                // WebView2 is recorded as a Win32 external dependency rather than a package
                // dependency. Its list is created on demand, like the package list above.
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.Win32Dependencies_ExternalDependencyList == null)
                {
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.Win32Dependencies_ExternalDependencyList = new List<RepackageMsix.IPackage.Win32Dependencies.ExternalDependency>();
                }
                RepackageMsix.IPackage.Win32Dependencies.ExternalDependency newdep = new RepackageMsix.IPackage.Win32Dependencies.ExternalDependency(null);
                newdep.Name = depItem.Name;
                newdep.Publisher = depItem.Publisher;
                if (depItem.MinVersion != null)
                {
                    newdep.MinVersion = depItem.MinVersion;
                }
                else
                {
                    newdep.MinVersion = "1.0.0.0";
                }
                // Here Optional is a bool, unlike the string used for package dependencies. When
                // concatenated into the report text it prints as "True".
                newdep.Optional = true;

                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.Win32Dependencies_ExternalDependencyList.Add(newdep);
                // This path passes true as the helper's second argument, where the other branch
                // passes null to its Uap6 helper.
                this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Win32Dependencies(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                // Builds a report node: a FixApplied element with a Description attribute of
                // "AppXManifest" and one Information child. The nodes are created from
                // El_Fixes.OwnerDocument because AppendChild throws for a node created by a
                // different XmlDocument.
                System.Xml.XmlElement XmlElem_Fix = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("FixApplied");
                System.Xml.XmlAttribute XmlElem_Fix_Ana_Issue = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateAttribute("Description");
                XmlElem_Fix_Ana_Issue.Value = "AppXManifest";
                XmlElem_Fix.Attributes.Append(XmlElem_Fix_Ana_Issue);
                System.Xml.XmlElement XmlElem_Fix_Info = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("Information");
                XmlElem_Fix_Info.InnerText = "Added dependency " + newdep.Name + " " + newdep.MinVersion + " " + newdep.Optional;
                XmlElem_Fix.AppendChild(XmlElem_Fix_Info);
                // The finished element is attached to El_Fixes only after its attribute and child
                // are in place.
                this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.AppendChild(XmlElem_Fix);
                // Marks the report as changed so it gets written again. It is set after each fix
                // node appended in this branch.
                this.Current_RepackageMsix.analysis.OutputReport.FileNeedsReSaving = true;
                // Tracks whether the foundation capability list already holds a capability named
                // exactly "internetClient". The loop stops at the first match.
                bool InternetClientCapAlready = false;
                foreach (RepackageMsix.IPackage.Foundation.Capability cap in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Foundation_List)
                {
                    if (cap.Name.Equals("internetClient"))
                    {
                        InternetClientCapAlready = true;
                        break;
                    }
                }
                // The capability is added only when none was found, so repeated WebView2 additions
                // add it at most once. A second FixApplied node in the same shape as the first is
                // recorded, reusing the same local variables.
                if (!InternetClientCapAlready)
                {
                    // Built with a null constructor argument and only Name set, then appended to
                    // the same list the loop searched.
                    RepackageMsix.IPackage.Foundation.Capability InternetClientCap = new RepackageMsix.IPackage.Foundation.Capability(null);
                    InternetClientCap.Name = "internetClient";
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Foundation_List.Add(InternetClientCap);
                    XmlElem_Fix = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("FixApplied");
                    XmlElem_Fix_Ana_Issue = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateAttribute("Description");
                    XmlElem_Fix_Ana_Issue.Value = "AppXManifest";
                    XmlElem_Fix.Attributes.Append(XmlElem_Fix_Ana_Issue);
                    XmlElem_Fix_Info = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("Information");
                    XmlElem_Fix_Info.InnerText = "Added internetClient capability to the AppXManifest.";
                    XmlElem_Fix.AppendChild(XmlElem_Fix_Info);
                    this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.AppendChild(XmlElem_Fix);
                    this.Current_RepackageMsix.analysis.OutputReport.FileNeedsReSaving = true;
                }
            }
        }

        /// <summary>
        /// Builds the catalog shown in the list view and flags the entries whose Name already
        /// appears in the manifest. It assigns the result to MasterDependencyList and returns that
        /// same list. Matching uses the Name alone; the existing entry's version, publisher and
        /// architecture are not compared.
        /// </summary>
        private List<PossibleDependencyItem> CreateMasterDependencyList()
        {
            // Replaces the field's list with a new one, so a repeat call starts from an empty
            // catalog filled with freshly created items.
            MasterDependencyList = new List<PossibleDependencyItem>();
            
            // Each entry holds a Name, a Publisher given as a distinguished-name string, and a
            // MinVersion. AddPackageDependency copies these into the manifest when the entry is
            // added.
            PossibleDependencyItem Microsoft_VCLibs_110_00 = new PossibleDependencyItem{ Name= "Microsoft.VCLibs.110.00", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "11.0.61135.0"};
            PossibleDependencyItem Microsoft_VCLibs_110_00_UWPDesktop = new PossibleDependencyItem{ Name= "Microsoft.VCLibs.110.00.UWPDesktop", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "11.0.61135.0"};
            PossibleDependencyItem Microsoft_VCLibs_120_00 = new PossibleDependencyItem{ Name= "Microsoft.VCLibs.120.00", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "12.0.21005.1"};
            PossibleDependencyItem Microsoft_VCLibs_120_00_UWPDesktop = new PossibleDependencyItem{ Name= "Microsoft.VCLibs.120.00.UWPDesktop", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "12.0.21005.1"};
            PossibleDependencyItem Microsoft_VCLibs_140_00 = new PossibleDependencyItem{ Name= "Microsoft.VCLibs.140.00", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "14.0.32530.0"};
            PossibleDependencyItem Microsoft_VCLibs_140_00_UWPDesktop = new PossibleDependencyItem{ Name= "Microsoft.VCLibs.140.00.UWPDesktop", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "14.0.32530.0"};
            // The VCRedist entries also carry an Architecture. These entries, together with the
            // WindowsAppRuntime and DesktopRuntime entries, set NotPossibleCurrently; nothing in
            // this file reads that flag.
            PossibleDependencyItem Microsoft_VCRedist_2005_x86 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2005.x86", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "8.0.61001", Architecture= "x86", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2005_x64 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2005.x64", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "8.0.61000", Architecture= "x64", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2008_x86 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2008.x86", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "9.0.30729.6161", Architecture= "x86", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2008_x64 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2008.x64", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "9.0.30729.6161", Architecture= "x64", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2010_x86 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2010.x86", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "10.0.40219", Architecture= "x86", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2010_x64 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2010.x64", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "10.0.40219", Architecture= "x64", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2012_x86 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2012.x86", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "11.0.61030.0", Architecture= "x86", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2012_x64 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2012.x64", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "11.0.61030.0", Architecture= "x64", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2013_x86 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2013.x86", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "12.0.40664.0", Architecture= "x86", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2013_x64 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2013.x64", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "12.0.40664.0", Architecture= "x64", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2015_x86 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2015+.x86", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "14.42.34433.0", Architecture= "x86", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_VCRedist_2015_x64 = new PossibleDependencyItem{ Name= "Microsoft.VCRedist.2015+.x64", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "14.42.34433.0", Architecture= "x64", NotPossibleCurrently = true};
            // The WindowsAppRuntime entries set no Architecture, so AddPackageDependency copies
            // none for them.
            PossibleDependencyItem Microsoft_WindowsAppRuntime_1_0 = new PossibleDependencyItem{ Name= "Microsoft.WindowsAppRuntime.1.0", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "2000.802.31.0", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_WindowsAppRuntime_1_1 = new PossibleDependencyItem{ Name= "Microsoft.WindowsAppRuntime.1.1", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "2000.802.31.0", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_WindowsAppRuntime_1_2 = new PossibleDependencyItem{ Name= "Microsoft.WindowsAppRuntime.1.2", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "2000.802.31.0", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_WindowsAppRuntime_1_3 = new PossibleDependencyItem{ Name= "Microsoft.WindowsAppRuntime.1.3", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "3000.934.1904.0", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_WindowsAppRuntime_1_4 = new PossibleDependencyItem{ Name= "Microsoft.WindowsAppRuntime.1.4", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "4000.1010.1349.0", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_WindowsAppRuntime_1_5 = new PossibleDependencyItem{ Name= "Microsoft.WindowsAppRuntime.1.5", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "5001.311.2039.0", NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_WindowsAppRuntime_1_6 = new PossibleDependencyItem{ Name= "Microsoft.WindowsAppRuntime.1.6", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "6000.318.2304.0", NotPossibleCurrently = true };
            PossibleDependencyItem Microsoft_UI_Xaml_2_7 = new PossibleDependencyItem{ Name= "Microsoft.UI.Xaml.2.7", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "6000.318.2304.0" };
            PossibleDependencyItem Microsoft_UI_Xaml_2_8 = new PossibleDependencyItem{ Name= "Microsoft.UI.Xaml.2.8", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "6000.318.2304.0" };
            PossibleDependencyItem Microsoft_Net_Native_Framework_2_2 = new PossibleDependencyItem{ Name= "Microsoft.Net.Native.Framework.2.2", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "6000.318.2304.0"  };
            PossibleDependencyItem Microsoft_Net_Native_Framework_2_2_UWPDesktop = new PossibleDependencyItem{ Name= "Microsoft.Net.Native.Framework.2.2", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "6000.318.2304.0"  };
            // The DesktopRuntime entries set Architecture to null explicitly, which has the same
            // effect as leaving it unset, so AddPackageDependency copies none.
            PossibleDependencyItem Microsoft_DotNet_DesktopRuntime_3_1 = new PossibleDependencyItem{ Name= "Microsoft.DotNet.DesktopRuntime.3_1", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "5.0.0.0", Architecture= null, NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_DotNet_DesktopRuntime_5 = new PossibleDependencyItem{ Name= "Microsoft.DotNet.DesktopRuntime.5", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "5.0.0.0", Architecture= null, NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_DotNet_DesktopRuntime_6 = new PossibleDependencyItem{ Name= "Microsoft.DotNet.DesktopRuntime.6", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "6.0.0.0", Architecture= null, NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_DotNet_DesktopRuntime_7 = new PossibleDependencyItem{ Name= "Microsoft.DotNet.DesktopRuntime.7", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "7.0.0.0", Architecture= null, NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_DotNet_DesktopRuntime_8 = new PossibleDependencyItem{ Name= "Microsoft.DotNet.DesktopRuntime.8", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "8.0.0.0", Architecture= null, NotPossibleCurrently = true};
            PossibleDependencyItem Microsoft_DotNet_DesktopRuntime_9 = new PossibleDependencyItem{ Name= "Microsoft.DotNet.DesktopRuntime.9", Publisher= "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "9.0.0.0", Architecture= null, NotPossibleCurrently = true};

            // Both scans below run only when the package dependency list exists, because the
            // main-package dependency loop is nested inside this same check.
            if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.PackageDependencyList != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.PackageDependency ExistingDependency in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.PackageDependencyList)
                {
                    // Each existing dependency's Name is compared exactly and case-sensitively
                    // against the catalog in an if/else-if chain, and InManifest is set on the
                    // entry it matches. So "Microsoft.VCLibs.110.00.UWPDesktop" does not mark the
                    // plain Microsoft.VCLibs.110.00 entry.
                    if (ExistingDependency.Name.Equals(Microsoft_VCLibs_110_00.Name))
                    {
                        Microsoft_VCLibs_110_00.InManifest = true;
                    }
                    // This test starts a new chain, so after a Microsoft.VCLibs.110.00 match the
                    // remaining tests still run; none of them can match that same name.
                    if (ExistingDependency.Name.Equals(Microsoft_VCLibs_110_00_UWPDesktop.Name))
                    {
                        Microsoft_VCLibs_110_00_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_120_00.Name))
                    {
                        Microsoft_VCLibs_120_00.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_120_00_UWPDesktop.Name))
                    {
                        Microsoft_VCLibs_120_00_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_140_00.Name))
                    {
                        Microsoft_VCLibs_140_00.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_140_00_UWPDesktop.Name))
                    {
                        Microsoft_VCLibs_140_00_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2005_x86.Name))
                    {
                        Microsoft_VCRedist_2005_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2005_x64.Name))
                    {
                        Microsoft_VCRedist_2005_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2008_x86.Name))
                    {
                        Microsoft_VCRedist_2008_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2008_x64.Name))
                    {
                        Microsoft_VCRedist_2008_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2010_x86.Name))
                    {
                        Microsoft_VCRedist_2010_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2010_x64.Name))
                    {
                        Microsoft_VCRedist_2010_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2012_x86.Name))
                    {
                        Microsoft_VCRedist_2012_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2012_x64.Name))
                    {
                        Microsoft_VCRedist_2012_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2013_x86.Name))
                    {
                        Microsoft_VCRedist_2013_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2013_x64.Name))
                    {
                        Microsoft_VCRedist_2013_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2015_x86.Name))
                    {
                        Microsoft_VCRedist_2015_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2015_x64.Name))
                    {
                        Microsoft_VCRedist_2015_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_0.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_0.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_1.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_1.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_2.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_2.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_3.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_3.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_4.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_4.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_5.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_5.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_6.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_6.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_UI_Xaml_2_7.Name))
                    {
                        Microsoft_UI_Xaml_2_7.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_UI_Xaml_2_8.Name))
                    {
                        Microsoft_UI_Xaml_2_8.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_Net_Native_Framework_2_2.Name))
                    {
                        Microsoft_Net_Native_Framework_2_2.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_Net_Native_Framework_2_2_UWPDesktop.Name))
                    {
                        Microsoft_Net_Native_Framework_2_2_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_3_1.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_3_1.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_5.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_5.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_6.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_6.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_7.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_7.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_8.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_8.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_9.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_9.InManifest = true;
                    }

                }

                // Repeats the same Name chain over the uap4 main package dependencies, so a
                // catalog entry counts as present when it appears in either list. A flag already
                // set by the first loop stays true.
                foreach (RepackageMsix.IPackage.Uap4.MainPackageDependency ExistingDependency in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.Uap4_MainPackageDependencyList)
                {
                    if (ExistingDependency.Name.Equals(Microsoft_VCLibs_110_00.Name))
                    {
                        Microsoft_VCLibs_110_00.InManifest = true;
                    }
                    if (ExistingDependency.Name.Equals(Microsoft_VCLibs_110_00_UWPDesktop.Name))
                    {
                        Microsoft_VCLibs_110_00_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_120_00.Name))
                    {
                        Microsoft_VCLibs_120_00.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_120_00_UWPDesktop.Name))
                    {
                        Microsoft_VCLibs_120_00_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_140_00.Name))
                    {
                        Microsoft_VCLibs_140_00.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCLibs_140_00_UWPDesktop.Name))
                    {
                        Microsoft_VCLibs_140_00_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2005_x86.Name))
                    {
                        Microsoft_VCRedist_2005_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2005_x64.Name))
                    {
                        Microsoft_VCRedist_2005_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2008_x86.Name))
                    {
                        Microsoft_VCRedist_2008_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2008_x64.Name))
                    {
                        Microsoft_VCRedist_2008_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2010_x86.Name))
                    {
                        Microsoft_VCRedist_2010_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2010_x64.Name))
                    {
                        Microsoft_VCRedist_2010_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2012_x86.Name))
                    {
                        Microsoft_VCRedist_2012_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2012_x64.Name))
                    {
                        Microsoft_VCRedist_2012_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2013_x86.Name))
                    {
                        Microsoft_VCRedist_2013_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2013_x64.Name))
                    {
                        Microsoft_VCRedist_2013_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2015_x86.Name))
                    {
                        Microsoft_VCRedist_2015_x86.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_VCRedist_2015_x64.Name))
                    {
                        Microsoft_VCRedist_2015_x64.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_0.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_0.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_1.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_1.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_2.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_2.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_3.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_3.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_4.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_4.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_5.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_5.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_WindowsAppRuntime_1_6.Name))
                    {
                        Microsoft_WindowsAppRuntime_1_6.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_UI_Xaml_2_7.Name))
                    {
                        Microsoft_UI_Xaml_2_7.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_UI_Xaml_2_8.Name))
                    {
                        Microsoft_UI_Xaml_2_8.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_Net_Native_Framework_2_2.Name))
                    {
                        Microsoft_Net_Native_Framework_2_2.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_Net_Native_Framework_2_2_UWPDesktop.Name))
                    {
                        Microsoft_Net_Native_Framework_2_2_UWPDesktop.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_3_1.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_3_1.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_5.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_5.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_6.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_6.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_7.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_7.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_8.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_8.InManifest = true;
                    }
                    else if (ExistingDependency.Name.Equals(Microsoft_DotNet_DesktopRuntime_9.Name))
                    {
                        Microsoft_DotNet_DesktopRuntime_9.InManifest = true;
                    }

                }
            }

            // The order of these calls is the row order in the list view: VCLibs, VCRedist,
            // WindowsAppRuntime, UI.Xaml, .NET Native, DesktopRuntime, and WebView2 last.
            MasterDependencyList.Add(Microsoft_VCLibs_110_00);
            MasterDependencyList.Add(Microsoft_VCLibs_110_00_UWPDesktop);
            MasterDependencyList.Add(Microsoft_VCLibs_120_00);
            MasterDependencyList.Add(Microsoft_VCLibs_120_00_UWPDesktop);
            MasterDependencyList.Add(Microsoft_VCLibs_140_00);
            MasterDependencyList.Add(Microsoft_VCLibs_140_00_UWPDesktop);
            MasterDependencyList.Add(Microsoft_VCRedist_2005_x86);
            MasterDependencyList.Add(Microsoft_VCRedist_2005_x64);
            MasterDependencyList.Add(Microsoft_VCRedist_2008_x86);
            MasterDependencyList.Add(Microsoft_VCRedist_2008_x64);
            MasterDependencyList.Add(Microsoft_VCRedist_2010_x86);
            MasterDependencyList.Add(Microsoft_VCRedist_2010_x64);
            MasterDependencyList.Add(Microsoft_VCRedist_2012_x86);
            MasterDependencyList.Add(Microsoft_VCRedist_2012_x64);
            MasterDependencyList.Add(Microsoft_VCRedist_2013_x86);
            MasterDependencyList.Add(Microsoft_VCRedist_2013_x64);
            MasterDependencyList.Add(Microsoft_VCRedist_2015_x86);
            MasterDependencyList.Add(Microsoft_VCRedist_2015_x64);
            MasterDependencyList.Add(Microsoft_WindowsAppRuntime_1_0);
            MasterDependencyList.Add(Microsoft_WindowsAppRuntime_1_1);
            MasterDependencyList.Add(Microsoft_WindowsAppRuntime_1_2);
            MasterDependencyList.Add(Microsoft_WindowsAppRuntime_1_3);
            MasterDependencyList.Add(Microsoft_WindowsAppRuntime_1_4);
            MasterDependencyList.Add(Microsoft_WindowsAppRuntime_1_5);
            MasterDependencyList.Add(Microsoft_WindowsAppRuntime_1_6);
            MasterDependencyList.Add(Microsoft_UI_Xaml_2_7);
            MasterDependencyList.Add(Microsoft_UI_Xaml_2_8);
            MasterDependencyList.Add(Microsoft_Net_Native_Framework_2_2);
            MasterDependencyList.Add(Microsoft_Net_Native_Framework_2_2_UWPDesktop);
            MasterDependencyList.Add(Microsoft_DotNet_DesktopRuntime_3_1);
            MasterDependencyList.Add(Microsoft_DotNet_DesktopRuntime_5);
            MasterDependencyList.Add(Microsoft_DotNet_DesktopRuntime_6);
            MasterDependencyList.Add(Microsoft_DotNet_DesktopRuntime_7);
            MasterDependencyList.Add(Microsoft_DotNet_DesktopRuntime_8);
            MasterDependencyList.Add(Microsoft_DotNet_DesktopRuntime_9);

            // Built separately because it is checked against a different manifest list. Its
            // Publisher string differs from the other entries', and it sets no Architecture or
            // NotPossibleCurrently.
            PossibleDependencyItem Microsoft_WebView2_Win32 = new PossibleDependencyItem { Name= "Microsoft.WebView2", Publisher= "CN=Microsoft Windows, O=Microsoft Corporation, L=Redmond, S=Washington, C=US", MinVersion= "1.0.0.0"};

            // Only this entry is compared with the Win32 external dependencies, and only when that
            // list exists. Otherwise its InManifest keeps the value it was created with.
            if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.Win32Dependencies_ExternalDependencyList != null)
            {
                foreach (RepackageMsix.IPackage.Win32Dependencies.ExternalDependency ExistingDependency in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.Win32Dependencies_ExternalDependencyList)
                {
                    if (ExistingDependency.Name.Equals(Microsoft_WebView2_Win32.Name))
                    {
                        Microsoft_WebView2_Win32.InManifest = true;
                    }
                }
            }
            // Appended after its scan, so its row reflects the flag set above.
            MasterDependencyList.Add(Microsoft_WebView2_Win32);
           
            // This is the same object as the field; the constructor binds the field, not this
            // return value.
            return MasterDependencyList;
        }
    }
}
