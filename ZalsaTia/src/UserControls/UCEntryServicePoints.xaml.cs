/*
 * Lists the services found by the package analysis and lets the user delete one from both the
 * manifest model and the analysis. The constructor binds the list to analysis.AnalyzedServiceList,
 * and a size handler fits that list to the control. A delete finds the first desktop6
 * windows.service extension whose Executable equals the row's executable and removes it. If its
 * application is then left with no extensions and hidden from the app list, the application is
 * removed too. The row follows, and once no rows remain the localSystemServices, localServices,
 * networkServices and packagedServices rescap capabilities go as well; a refresh then updates the
 * view.
 */
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Rescap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCEntryServicePoints.xaml
    /// </summary>
    public partial class UCEntryServicePoints : UserControl
    {
        /// <summary>
        /// The delete handler edits both this object's manifest model and its analysis lists.
        /// </summary>
        RepackageMsix.RepackageMsix Current_RepackageMsix;
        /// <summary>
        /// currentpkg and its analysis are dereferenced at once, so neither may be null.
        /// </summary>
        public UCEntryServicePoints(RepackageMsix.RepackageMsix currentpkg)
        {
            // Must come first, so that EntryPointServicesOverView exists.
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            // The list shows the analysis list itself, which is why removing a row there and
            // refreshing is enough to update the view.
            EntryPointServicesOverView.ItemsSource = currentpkg.analysis.AnalyzedServiceList;
        }
        /// <summary>
        /// Left empty; sizing happens in EntryPointServicesOverView_SizeChanged.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Works only when the sender is the UserControl; any other sender makes ucs null.
        /// </summary>
        private void EntryPointServicesOverView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Exceptions are swallowed, and the list then keeps its previous size.
            try
            {
                // Get your variables
                UserControl ucs = sender as UserControl;
                double ucshieght = ucs.ActualHeight;
                double ucswidth = ucs.ActualWidth;

                // Adjust them to accommodate window chrome variances and margins.
                if (ucshieght > 58)
                    ucshieght = ucshieght - 58; // To reflect the top and bottom of the chrome and bottom margin.
                // Margins are taken off only when the size exceeds them. Example: a 700 by 300
                // control gives a 680 by 242 list.
                if (ucswidth > 20)
                    ucswidth = ucswidth - 20; // To reflect the left and right margins of the control

                EntryPointServicesOverView.Height = ucshieght;
                EntryPointServicesOverView.Width = ucswidth;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the service on the clicked button's row. Only the first matching extension is
        /// handled, because the handler returns right after it, so a second application with the
        /// same executable keeps its service.
        /// </summary>
        private void Button_DeleteClick(object sender, RoutedEventArgs e)
        {
            // Any exception ends the handler silently; removals already made stay, and the list is
            // not refreshed.
            try
            {
                // A direct cast, so a DataContext of another type throws, and the catch below
                // leaves everything as it was.
                AnalyzedService item = (AnalyzedService)((System.Windows.Controls.Button)(sender)).DataContext;
                // Without an applications element nothing is removed, not even the row.
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
                {
                    foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                    {
                        if (ath.Extensions != null)
                        {
                            // Only desktop6 extensions are searched for services.
                            foreach (RepackageMsix.IPackage.Desktop6.ApplicationExtension atext in ath.Extensions.Desktop6_ExtensionsList)
                            {
                                if (atext.Category.Equals("windows.service"))
                                {
                                    // The match is an exact, case-sensitive comparison of the
                                    // executable string; the cast to ExtensionBase is how
                                    // Executable is reached.
                                    if (((RepackageMsix.IPackage.ExtensionBase)atext).Executable.Equals(item.executable))
                                    {
                                        // Removing inside this foreach works because the branch
                                        // always ends in the return below, so this list's
                                        // enumerator never advances after the change.
                                        ath.Extensions.Desktop6_ExtensionsList.Remove(atext);
                                        // Has the application Entry in the VisualElement
                                        if (!ath.HasAnyExtensions())
                                        {
                                            // The application is dropped only when it is hidden
                                            // from the app list. An application that still shows
                                            // an app list entry is kept even with no extensions.
                                            bool removeapp = false;
                                            // AppListEntry must be exactly none, read from the uap
                                            // visual elements first and otherwise from the uap3
                                            // ones; missing elements just leave removeapp false.
                                            if (ath.Uap_VisualElementsChoice != null && ath.Uap_VisualElementsChoice.AppListEntry != null && ath.Uap_VisualElementsChoice.AppListEntry.Equals("none"))
                                            {
                                                removeapp = true;
                                            }
                                            else if (ath.Uap3_VisualElementsChoice != null && ath.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry != null && ath.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry.Equals("none"))
                                            {
                                                removeapp = true;
                                            }
                                            // Entry point references are cleared before the
                                            // application itself leaves the manifest.
                                            if (removeapp)
                                            {
                                                // So that no analysed entry point keeps pointing at
                                                // an application that is no longer in the manifest.
                                                foreach (AnalyzedPotentialEntryPoints apep in Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList)
                                                {
                                                    // Entry points without a manifest entry hold no
                                                    // application references to clear.
                                                    if (apep.HasManifestEntry)
                                                    {
                                                        foreach (RepackageMsix.IPackage.Foundation.Application appitem in apep.RelevantManifestApplicationList)
                                                        {
                                                            // Compares Application objects with Equals; at most
                                                            // one reference per entry point is removed.
                                                            if (appitem.Equals(ath))
                                                            {
                                                                apep.RelevantManifestApplicationList.Remove(appitem);
                                                                // Leaves the loop at once, since the list it
                                                                // enumerates was just changed.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                // This happens while the outer application loop is
                                                // still running; the return below stops that loop
                                                // from moving on.
                                                Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Remove(ath);
                                            }
                                        }

                                        // Remove it from the AnalyzedServiceList
                                        Current_RepackageMsix.analysis.AnalyzedServiceList.Remove(item);
                                        // Remove Cpabilities if no services remain
                                        if (Current_RepackageMsix.analysis.AnalyzedServiceList.Count == 0)
                                        {
                                            // Capabilities are pruned only once the list is empty.
                                            // Example: with two services, the first delete keeps
                                            // them and the second removes them. No capabilities
                                            // element means nothing to prune.
                                            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities != null)
                                            {
                                                // Each capability name gets its own pass, and only
                                                // its first entry is removed; a name that is absent
                                                // leaves the list unchanged.
                                                foreach (RepackageMsix.IPackage.Rescap.Capability ath2 in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List)
                                                {
                                                    if (ath2.Name.Equals("localSystemServices"))
                                                    {
                                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Remove(ath2);
                                                        // Stops right after Remove changes the list, before
                                                        // the enumerator would move on.
                                                        break;
                                                    }
                                                }

                                                // Second pass, for localServices.
                                                foreach (RepackageMsix.IPackage.Rescap.Capability ath2 in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List)
                                                {
                                                    if (ath2.Name.Equals("localServices"))
                                                    {
                                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Remove(ath2);
                                                        break;
                                                    }
                                                }

                                                // Third pass, for networkServices.
                                                foreach (RepackageMsix.IPackage.Rescap.Capability ath2 in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List)
                                                {
                                                    if (ath2.Name.Equals("networkServices"))
                                                    {
                                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Remove(ath2);
                                                        break;
                                                    }
                                                }

                                                // Fourth pass, for packagedServices.
                                                foreach (RepackageMsix.IPackage.Rescap.Capability ath2 in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List)
                                                {
                                                    if (ath2.Name.Equals("packagedServices"))
                                                    {
                                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Remove(ath2);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // Re-reads the bound AnalyzedServiceList so that the
                                        // deleted row leaves the view.
                                        EntryPointServicesOverView.Items.Refresh();
                                        // Ends the handler after the first match; this is what
                                        // makes the removals inside the loops above workable.
                                        return;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch 
            { 
            }
        }
    }
}
