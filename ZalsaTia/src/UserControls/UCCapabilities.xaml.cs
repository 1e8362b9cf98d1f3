/*
 * Shows a package manifest's capabilities as a sorted list of checkboxes and edits the manifest's
 * capability lists as the user ticks and unticks them. The constructor stores the package and
 * builds a fixed catalog of rows, each labelled with a schema group. It then ticks the rows whose
 * names the manifest already lists and adds rows for unknown Rescap and Wincap names, before
 * binding and sorting the list. AmUpdating keeps both checkbox handlers inert during that load.
 * After it, a tick adds an entry of the row's group to the matching manifest list, plus a
 * namespace request for groups past UAP, and an untick removes the first entry of that name from
 * the same list. A size handler keeps the description column filling the list's width.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;
using System.ComponentModel;
using RepackageMsix;
using RepackageMsix.IPackage.Foundation;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCCapabilities.xaml
    /// </summary>
    public partial class UCCapabilities : UserControl
    {

        /// <summary>
        /// The package being edited. Both checkbox handlers write into its
        /// appxmanifest.IManifestPackage capability lists directly, so a tick or untick changes
        /// this object at once.
        /// </summary>
        private RepackageMsix.RepackageMsix Current_RepackageMsix;
        /// <summary>
        /// One row per capability in the catalog below, plus a row for each unknown Rescap or
        /// Wincap name found at load. SetupCapabilitiesList assigns a new list here, so anything
        /// still holding the earlier reference keeps seeing the old, empty list.
        /// </summary>
        private List<CapsClass> CapsClassList { get; set; } = new List<CapsClass>();

        /// <summary>
        /// Passed unchanged as the last argument of every AddNamespaceIf_* call in
        /// CheckBox_Checked.
        /// </summary>
        private bool DoNotChangePackageMinVersion;

        /// <summary>
        /// Builds the catalog, ticks what the package already declares, then binds and sorts the
        /// list. currentpkg must have a non-null appxmanifest.IManifestPackage, because the load
        /// pass dereferences it without a check.
        /// </summary>
        public UCCapabilities(RepackageMsix.RepackageMsix currentpkg, bool CfgDoNotChangePackageMinVersion)
        {
            // Must run first. It creates CapabilitiesView and CapabilitiesGridView from the XAML,
            // and both the ItemsSource assignment below and the size handler use those elements.
            InitializeComponent();

            // Set before UpdateFromManifest, which reads appxmanifest.IManifestPackage through
            // this field. Both checkbox handlers later edit that same object.
            this.Current_RepackageMsix = currentpkg;

            // Stored before the load, though only CheckBox_Checked reads it, and that handler does
            // nothing until AmUpdating is cleared.
            this.DoNotChangePackageMinVersion = CfgDoNotChangePackageMinVersion;

            // This must run before ItemsSource is assigned. SetupCapabilitiesList replaces
            // CapsClassList with a new list, so binding first would leave the view showing the
            // discarded list.
            UpdateFromManifest();

            // A plain List<T> raises no collection-change notifications. Rows added to
            // CapsClassList after this point do not appear unless ItemsSource is set again.
            CapabilitiesView.ItemsSource = CapsClassList;
            // This is the default view every control bound to this same list shares, so the sort
            // below applies to all of them.
            ICollectionView view = CollectionViewSource.GetDefaultView(CapabilitiesView.ItemsSource);
            // Display order comes from this sort, not from the order the Add_Capabilities_*
            // methods insert rows. For example, "allJoyn" shows above "internetClient" even though
            // it is added after it. "Name" must match the CapsClass property name.
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            this.DoNotChangePackageMinVersion = CfgDoNotChangePackageMinVersion;
        }

        /// <summary>
        /// Set only for the duration of UpdateFromManifest. While it is true, both checkbox
        /// handlers return without touching the manifest.
        /// </summary>
        private bool AmUpdating;


        /// <summary>
        /// Rebuilds the catalog and applies the manifest's current capabilities to it. There is no
        /// try/finally, so if either step throws, the exception reaches the constructor and
        /// AmUpdating stays true, which keeps both checkbox handlers inert from then on.
        /// </summary>
        private void UpdateFromManifest()
        {
            // Raised before any row exists or is ticked, so a checkbox event fired while Enabled
            // values are being set returns without editing the manifest.
            AmUpdating = true;
            // The catalog has to exist first, because the next step only ticks rows it can find by
            // name.
            SetupCapabilitiesList();
            // Marks rows Enabled for names the manifest already holds and appends rows for unknown
            // Rescap and Wincap names. If man_Capabilities is null, it returns early with nothing
            // ticked.
            UpdateSetupFromManifest();
            // Cleared only after both steps finish. From this point every tick and untick writes
            // to the manifest.
            AmUpdating = false;
        }




        /// <summary>
        /// Returns the first row whose Name equals name, or null when none does. The search runs in
        /// catalog insertion order, so Name values should be unique across all groups for a lookup
        /// to hit the intended row.
        /// </summary>
        private CapsClass FindCapClass(string name)
        {
            // A linear scan over every row. UpdateSetupFromManifest calls this once per manifest
            // entry, so each name missing from the catalog walks the whole list before null comes
            // back. Ten unknown names cost ten full passes.
            foreach (CapsClass c in this.CapsClassList)
            {
                // The comparison is ordinal and case-sensitive, so "InternetClient" in a manifest
                // would not match the "internetClient" row. A null name throws here.
                if (name.Equals(c.Name))
                {
                    // The first match wins, so any later row with an equal Name is never returned.
                    return c;
                }
            }

            // null is the only not-found signal. Every caller in UpdateSetupFromManifest tests for
            // it before setting Enabled. The Rescap and Wincap loops also use it to decide whether
            // to append a new row.
            return null;
        }


        /// <summary>
        /// Writes a newly ticked capability into the manifest list that its row's SchemaSource
        /// selects. For groups after UAP, it also asks for the matching namespace declaration.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

            // Does nothing while UpdateFromManifest is running.
            if (!AmUpdating)
            {
                // The empty catch at the end absorbs any exception raised inside, for example a
                // sender whose DataContext is not a CapsClass. Steps finished before the throw are
                // kept, so an entry already added to its list stays there if the AddNamespaceIf_*
                // call after it fails. The checkbox stays ticked either way.
                try
                {

                    // Created on the first tick when the loaded package had no Capabilities
                    // object, so such a package can still receive its first capability.
                    if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                    {
                        // Stored on the package, so every later tick and untick finds this same
                        // object instead of creating another.
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new RepackageMsix.IPackage.Foundation.Capabilities(null);
                    }


                    // Each cell's CheckBox inherits the CapsClass row of its ListView item as
                    // DataContext.
                    CapsClass cap = (CapsClass)((CheckBox)sender).DataContext;

                    // SchemaSource must equal one of these labels exactly as written by the
                    // Add_Capabilities_* methods or Add_Capability_Restricted. Any other value
                    // matches no case and leaves the manifest unchanged.
                    switch (cap.SchemaSource)
                    {
                        // Foundation and UAP entries are only added to their list. Unlike the
                        // later groups, there is no AddNamespaceIf_* call.
                        case "Foundation":
                            // Each group has its own Capability type, so the entry is built from
                            // the type that belongs to the list it joins. Only Name is taken from
                            // the row.
                            RepackageMsix.IPackage.Foundation.Capability f_newcap = new RepackageMsix.IPackage.Foundation.Capability(null);
                            // Copied verbatim, so ticking the internetClient row adds an entry
                            // whose Name is exactly internetClient. DisplayNameInAppInstaller and
                            // Description never reach the manifest.
                            f_newcap.Name = cap.Name;
                            // No existing entry with the same name is looked for before this Add,
                            // so the list takes the new entry whatever it already holds.
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Foundation_List.Add(f_newcap);
                            // Ends this case only. The outer try still wraps it, so a failure in
                            // Add is absorbed by the empty catch.
                            break;

                        // UAP rows, such as documentsLibrary or contacts, go to
                        // Capability_Uap_List.
                        case "UAP":
                            RepackageMsix.IPackage.Uap.Capability uap_newcap = new RepackageMsix.IPackage.Uap.Capability(null);
                            uap_newcap.Name = cap.Name;
                            // As in the Foundation case, the entry is appended with no duplicate
                            // check and no namespace request.
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap_List.Add(uap_newcap);
                            break;



                        // From here on, each case adds the entry and then calls its group's
                        // AddNamespaceIf_* with the package, true, and the
                        // DoNotChangePackageMinVersion setting.
                        case "UAP_2":
                            // For example, ticking spatialPerception builds a Uap2 capability
                            // named spatialPerception and appends it to Capability_Uap2_List.
                            RepackageMsix.IPackage.Uap2.Capability uap2_newcap = new RepackageMsix.IPackage.Uap2.Capability(null);
                            uap2_newcap.Name = cap.Name;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap2_List.Add(uap2_newcap);
                            // Receives the whole package rather than just the manifest, together
                            // with the setting stored at construction. It runs after the entry is
                            // already in the list.
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap2(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;

                        case "UAP_3":
                            // backgroundMediaPlayback, userNotificationListener and remoteSystem
                            // are the catalog rows that reach this case.
                            RepackageMsix.IPackage.Uap3.Capability uap3_newcap = new RepackageMsix.IPackage.Uap3.Capability(null);
                            uap3_newcap.Name = cap.Name;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap3_List.Add(uap3_newcap);
                            // Each ticked UAP_3 row makes this call again. Whether a repeated call
                            // adds anything is decided inside AddNamespaceIf_Uap3.
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap3(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;

                        case "UAP_4":
                            // offlineMapsManagement and userDataTasks are the catalog rows that
                            // reach this case.
                            RepackageMsix.IPackage.Uap4.Capability uap4_newcap = new RepackageMsix.IPackage.Uap4.Capability(null);
                            uap4_newcap.Name = cap.Name;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap4_List.Add(uap4_newcap);
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap4(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;

                        case "UAP_6":
                            // Only graphicsCapture carries UAP_6, so it is the single catalog row
                            // that reaches this case.
                            RepackageMsix.IPackage.Uap6.Capability uap6_newcap = new RepackageMsix.IPackage.Uap6.Capability(null);
                            uap6_newcap.Name = cap.Name;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap6_List.Add(uap6_newcap);
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap6(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;



                        case "UAP_7":
                            // globalMediaControl and gazeInput reach this case.
                            RepackageMsix.IPackage.Uap7.Capability uap7_newcap = new RepackageMsix.IPackage.Uap7.Capability(null);
                            uap7_newcap.Name = cap.Name;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap7_List.Add(uap7_newcap);
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap7(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;

                        case "UAP_11":
                            // graphicsCaptureProgrammatic and graphicsCaptureWithoutBorder reach
                            // this case.
                            RepackageMsix.IPackage.Uap11.Capability uap11_newcap = new RepackageMsix.IPackage.Uap11.Capability(null);
                            uap11_newcap.Name = cap.Name;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap11_List.Add(uap11_newcap);
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap11(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;
                        // Restricted rows go into Capability_Rescap_List, the same list
                        // UpdateSetupFromManifest reads to tick restricted rows at load.
                        case "Restricted":
                            // Reached by every catalog row built in Add_Capabilities_Restricted
                            // and by every unknown Rescap name appended at load.
                            RepackageMsix.IPackage.Rescap.Capability newcap = new RepackageMsix.IPackage.Rescap.Capability(null);
                            newcap.Name = cap.Name;
                            // For example, ticking runFullTrust appends a Rescap capability named
                            // runFullTrust to this list.
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Add(newcap);
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Rescap(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;
                        // Only rows added at load for unknown Wincap names carry this label.
                        case "Wincap":
                            // A Wincap row exists only if the loaded manifest listed a Wincap name
                            // the catalog lacks. After that row is unticked, this case is the way
                            // its name goes back into Capability_Wincap_List.
                            RepackageMsix.IPackage.Wincap.Capability wincap_newcap = new RepackageMsix.IPackage.Wincap.Capability(null);
                            wincap_newcap.Name = cap.Name;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Wincap_List.Add(wincap_newcap);
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Wincap(this.Current_RepackageMsix, true, this.DoNotChangePackageMinVersion);
                            break;
                        // Foundation_2010, Foundation_2014 and Mobile are recognised but change
                        // nothing. No row in this catalog carries any of these labels.
                        case "Foundation_2010":
                            break;

                        case "Foundation_2014":
                            break;
                        case "Mobile":
                            break;

                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// Removes the first manifest entry whose name matches the unticked row, from the list its
        /// SchemaSource selects. Namespace declarations added when the row was ticked are left in
        /// place.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {

            // The same guard as in CheckBox_Checked, so unticks raised during the load leave the
            // manifest alone.
            if (!AmUpdating)
            {
                // If man_Capabilities is null, the first dereference below throws and the empty
                // catch absorbs it, so the manifest stays as it was.
                try
                {
                    // Taken from the checkbox's DataContext exactly as in CheckBox_Checked, so
                    // both handlers act on the same row and the same SchemaSource.
                    CapsClass cap = (CapsClass)((CheckBox)sender).DataContext;

                    // The same labels as in CheckBox_Checked. A value no case names leaves the
                    // manifest unchanged.
                    var type = cap.SchemaSource;

                    // The group chosen here decides the only list that is searched. Take a
                    // Restricted row ticked at load because the Wincap list named it: its untick
                    // searches Capability_Rescap_List, and the Wincap entry stays in place.
                    switch (type)
                    {
                        case "Foundation":
                            // Only the first entry with this name is removed. Any further entries
                            // with the same name stay in the list.
                            foreach (RepackageMsix.IPackage.Foundation.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Foundation_List)
                            {
                                // Ordinal, case-sensitive match on the capability name. A manifest
                                // entry with a null Name would throw here.
                                if (c.Name.Equals(cap.Name))
                                {
                                    // If a list holds the name twice, say internetClient twice,
                                    // one untick removes only the first. The second keeps the
                                    // capability declared while the row shows unticked.
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Foundation_List.Remove(c);
                                    // Leaves the loop straight after Remove, so the enumerator
                                    // never advances over the list it was walking.
                                    break;
                                }
                            }
                            // Reached whether or not a match was found. With no match the list is
                            // unchanged and no error is raised.
                            break;



                        // The same pattern as the Foundation case, applied to Capability_Uap_List.
                        case "UAP":
                            // For example, unticking contacts walks only Capability_Uap_List and
                            // removes its first contacts entry.
                            foreach (RepackageMsix.IPackage.Uap.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    // No namespace is touched here, which matches the UAP tick
                                    // path, since that path requested none.
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap_List.Remove(c);
                                    break;
                                }
                            }
                            break;




                        // From here to the Restricted case, each group repeats the find,
                        // remove-first, break pattern on its own list.
                        case "UAP_2":
                            // Unticking spatialPerception, for instance, searches only
                            // Capability_Uap2_List.
                            foreach (RepackageMsix.IPackage.Uap2.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap2_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap2_List.Remove(c);
                                    break;
                                }
                            }
                            break;

                        case "UAP_3":
                            // remoteSystem and the other UAP_3 rows are removed from
                            // Capability_Uap3_List only.
                            foreach (RepackageMsix.IPackage.Uap3.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap3_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap3_List.Remove(c);
                                    break;
                                }
                            }
                            break;

                        case "UAP_4":
                            // userDataTasks and offlineMapsManagement are removed from
                            // Capability_Uap4_List.
                            foreach (RepackageMsix.IPackage.Uap4.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap4_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap4_List.Remove(c);
                                    break;
                                }
                            }
                            break;

                        case "UAP_6":
                            // graphicsCapture is the only catalog row that unticks through this
                            // case.
                            foreach (RepackageMsix.IPackage.Uap6.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap6_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap6_List.Remove(c);
                                    break;
                                }
                            }
                            break;



                        case "UAP_7":
                            // globalMediaControl and gazeInput are removed from
                            // Capability_Uap7_List.
                            foreach (RepackageMsix.IPackage.Uap7.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap7_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap7_List.Remove(c);
                                    break;
                                }
                            }
                            break;

                        case "UAP_11":
                            // The two UAP_11 rows are removed from Capability_Uap11_List.
                            foreach (RepackageMsix.IPackage.Uap11.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap11_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap11_List.Remove(c);
                                    break;
                                }
                            }
                            break;
                        // Restricted rows are removed from Capability_Rescap_List, matching where
                        // CheckBox_Checked adds them.
                        case "Restricted":
                            // Unknown Rescap rows added at load also carry Restricted, so
                            // unticking one removes its entry here just as for a catalog row.
                            foreach (RepackageMsix.IPackage.Rescap.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    // The row itself stays in CapsClassList. The user can tick it
                                    // again, and CheckBox_Checked then appends a fresh entry.
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List.Remove(c);
                                    break;
                                }
                            }
                            break;
                        case "Wincap":
                            // Reached only by rows that Add_Capability_Restricted created with the
                            // Wincap label.
                            foreach (RepackageMsix.IPackage.Wincap.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Wincap_List)
                            {
                                if (c.Name.Equals(cap.Name))
                                {
                                    // The Wincap row stays in the view, unticked. Ticking it again
                                    // sends it back through the Wincap case of CheckBox_Checked.
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Wincap_List.Remove(c);
                                    break;
                                }
                            }
                            break;
                        // Recognised labels with no list to edit, as in CheckBox_Checked.
                        case "Foundation_2010":
                            break;

                        case "Foundation_2014":
                            break;
                        case "Mobile":
                            break;

                    }
                }
                catch { }

            }  // if (!AmUpdating)
        } //private void CheckBox_Unchecked 





        /// <summary>
        /// Ticks every catalog row whose name appears in any of the manifest's capability lists.
        /// Matching is by name only, so a manifest entry ticks whichever row shares its name,
        /// whatever group that row was defined under. Unknown names are added as rows only for the
        /// Rescap and Wincap lists. Unknown names in the other lists are ignored and stay
        /// invisible.
        /// </summary>
        private void UpdateSetupFromManifest()
        {

            //Foundation
            if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
            {
                // With no Capabilities object, every row stays unticked and no unknown rows are
                // added.
                return;
            }


            // Enabled is only ever set true in this method. Rows absent from the manifest keep the
            // false they were built with.
            foreach (RepackageMsix.IPackage.Foundation.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Foundation_List)
            {
                // Foundation names in the catalog tick their rows. For example, an entry named
                // internetClientServer ticks that row and leaves internetClient unticked.
                CapsClass cap = this.FindCapClass(c.Name);
                // Unknown Foundation names are skipped. They stay in the manifest but have no row,
                // so this control cannot untick them.
                if (cap != null)
                {
                    // Setting true a second time changes nothing. A name listed twice in the
                    // manifest, or in two lists, still leaves a single row ticked.
                    cap.Enabled = true;
                }
            }


            //Uap
            foreach (RepackageMsix.IPackage.Uap.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap_List)
            {
                // UAP entries use the same lookup. A UAP entry named documentsLibrary ticks the
                // documentsLibrary row.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }

            //Uap_2
            foreach (RepackageMsix.IPackage.Uap2.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap2_List)
            {
                // Uap2 names such as spatialPerception tick their UAP_2 rows. Unknown Uap2 names
                // get no row.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }

            //Uap_3
            foreach (RepackageMsix.IPackage.Uap3.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap3_List)
            {
                // Uap3 names follow the same rule: known ones tick their rows, and unknown ones
                // stay hidden but remain in the manifest.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }

            //Uap_4
            foreach (RepackageMsix.IPackage.Uap4.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap4_List)
            {
                // The Uap4 list is read the same way, by exact name only.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }


            //Uap_6
            foreach (RepackageMsix.IPackage.Uap6.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap6_List)
            {
                // A Uap6 entry named graphicsCapture ticks the single UAP_6 row.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }

            //Uap_7
            foreach (RepackageMsix.IPackage.Uap7.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap7_List)
            {
                // Uap7 entries tick globalMediaControl or gazeInput when they are spelled exactly
                // so.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }

            //Uap_11
            foreach (RepackageMsix.IPackage.Uap11.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Uap11_List)
            {
                // Uap11 is the last UAP list read before the Rescap list.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }

            //Restricted
            foreach (RepackageMsix.IPackage.Rescap.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Rescap_List)
            {
                // Because rows added below join CapsClassList, a later repeat of the same unknown
                // name finds that new row here and ticks it.
                CapsClass cap = this.FindCapClass(c.Name);
                // Rows that are found are ticked in place. Unknown names go to the else branch.
                if (cap != null)
                {
                    // A name such as runFullTrust, which the catalog defines, ticks that row, and
                    // no new row is made.
                    cap.Enabled = true;
                }
                else
                {
                    // The new row shows "unknown" and an empty description, and starts ticked.
                    // Its SchemaSource is "Restricted", so unticking and ticking it edit
                    // Capability_Rescap_List like any restricted row.
                    Add_Capability_Restricted(c.Name, "Restricted");
                }
            }

            // No catalog row is defined for this list. A Wincap name is either matched to another
            // group's row by name, or added as a new ticked row with SchemaSource "Wincap", which
            // the checkbox handlers map to Capability_Wincap_List.
            foreach (RepackageMsix.IPackage.Wincap.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Wincap_List)
            {
                // Searches the whole list, including any rows the Rescap loop above has just
                // appended.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
                else
                {
                    // A Wincap name the catalog lacks becomes a ticked row labelled Wincap, with
                    // display name unknown. If the same unknown name was already in the Rescap
                    // list, the Rescap loop added it first. FindCapClass then finds that
                    // Restricted row, and no Wincap row is added.
                    Add_Capability_Restricted(c.Name, "Wincap");
                }
            }

            // For the Iot list, unknown names are not added, so they stay out of the view.
            foreach (RepackageMsix.IPackage.Iot.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Iot_List)
            {
                // An Iot name that matches a catalog row ticks it, but the row keeps its own
                // group's SchemaSource. Its later untick therefore searches that group's list, and
                // the Iot entry stays.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }


            // Same as Iot: only names already in the catalog are ticked.
            foreach (RepackageMsix.IPackage.Mobile.Capability c in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.Capability_Mobile_List)
            {
                // As in the Iot loop, a matched row keeps its catalog group, so its later untick
                // searches that group's list rather than Capability_Mobile_List.
                CapsClass cap = this.FindCapClass(c.Name);
                if (cap != null)
                {
                    cap.Enabled = true;
                }
            }

        }  // UpdateSetupFromManifest




        /// <summary>
        /// Rebuilds the catalog from scratch, with every row unticked. Call order fixes the order
        /// of rows in CapsClassList, and therefore which row FindCapClass returns first if a name
        /// were ever defined twice. The on-screen order is set by the sort instead.
        /// </summary>
        private void SetupCapabilitiesList()
        {

            // Starting from an empty list means a second call would also drop the rows added for
            // unknown Rescap and Wincap names, because only UpdateSetupFromManifest adds those.
            this.CapsClassList = new List<CapsClass>();

            // Foundation comes first: five rows, from internetClient to codeGeneration.
            this.Add_Capabilities_Foundation();
            // Fifteen UAP rows, from documentsLibrary to chat.
            this.Add_Capabilities_Uap();
            // Two UAP_2 rows.
            this.Add_Capabilities_Uap_2();
            // Three UAP_3 rows.
            this.Add_Capabilities_Uap_3();
            // Two UAP_4 rows.
            this.Add_Capabilities_Uap_4();
            // One UAP_6 row.
            this.Add_Capabilities_Uap_6();
            // Two UAP_7 rows.
            this.Add_Capabilities_Uap_7();
            // Two UAP_11 rows.
            this.Add_Capabilities_Uap_11();
            // The Restricted rows come last, so the catalog is complete before
            // UpdateSetupFromManifest appends unknown names after it.
            this.Add_Capabilities_Restricted();
        }

        /// <summary>
        /// Rows labelled "Foundation". Ticking one adds a Foundation capability with no namespace
        /// call.
        /// </summary>
        private void Add_Capabilities_Foundation()
        {

            // Name is written verbatim into the manifest on tick and matched case-sensitively
            // against manifest entries on load, so it must keep the manifest's exact spelling.
            // This applies to every row below.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "internetClient",
                DisplayNameInAppInstaller = "Internet and public networks",
                Description = "The internetClient capability indicates that apps can receive incoming data from the Internet. Cannot act as a server. No local network access.\n\nOn Windows, most apps that have a web service component will use internetClient. Apps that enable peer-to-peer (P2P) scenarios where the app needs to listen for incoming network connections should use internetClientServer. The internetClientServer capability includes the access that the internetClient capability provides, so you don't need to specify internetClient when you specify internetClientServer.",
                SchemaSource = "Foundation"
            });

            // Shares its display name with the internetClient row. Only Name tells the two apart
            // when writing or matching. Ticking both writes two separate Foundation entries, and
            // nothing here makes one imply the other.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "internetClientServer",
                DisplayNameInAppInstaller = "Internet and public networks",
                Description = "The internetClientServer capability indicates that apps can receive incoming data from the Internet. Can act as a server. No local network access.\n\nOn Windows, most apps that have a web service component will use internetClient. Apps that enable peer-to-peer (P2P) scenarios where the app needs to listen for incoming network connections should use internetClientServer. The internetClientServer capability includes the access that the internetClient capability provides, so you don't need to specify internetClient when you specify internetClientServer.",
                SchemaSource = "Foundation"
            });

            // Goes to Capability_Foundation_List like the rows above. Its description holds no \n,
            // so it stays one paragraph.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "privateNetworkClientServer",
                DisplayNameInAppInstaller = "Homes and work networks",
                Description = "The privateNetworkClientServer capability provides inbound and outbound access to home and work networks through the firewall. This capability is typically used for games that communicate across the local area network (LAN), and for apps that share data across a variety of local devices. If your app specifies musicLibrary, picturesLibrary, or videosLibrary, you don't need to use this capability to access the corresponding library in a Home Group. On Windows, this capability does not provide access to the Internet.",
                SchemaSource = "Foundation"
            });

            // The display name is shown text only. Ticking writes the Name allJoyn to
            // Capability_Foundation_List with no namespace request.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "allJoyn",
                DisplayNameInAppInstaller = "Alljoin",
                Description = "The allJoyn capability allows AllJoyn-enabled apps and devices on a network to discover and interact with each other.",
                SchemaSource = "Foundation"
            });

            // The \n\n and \n   -\t sequences in this text put the listed function names on
            // separate, indented lines after a blank line.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "codeGeneration",
                DisplayNameInAppInstaller = "Code generation",
                Description = "The codeGeneration capability allows apps to access the following functions which provide JIT capabilities to apps.\n\nMicrosoft mentions the following APIs which appear to need this capability:\n   -\tVirtualProtectFromApp\n   -\tCreateFileMappingFromApp\n   -\tOpenFileMappingFromApp\n   -\tMapViewOfFileFromApp ",
                SchemaSource = "Foundation"
            });


        }

        /// <summary>
        /// Rows labelled "UAP". Ticking one adds to Capability_Uap_List with no namespace call.
        /// </summary>
        private void Add_Capabilities_Uap()
        {

            // First UAP row. Ticking appends a UAP capability named documentsLibrary to
            // Capability_Uap_List, and no namespace call is made for this group.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "documentsLibrary",
                DisplayNameInAppInstaller = "Documents",
                Description = "The documentsLibrary capability provides programmatic access to the user's Documents library, filtered to the file type associations declared in the package manifest. For example, if a word processing app declared a .doc file type association, it can open .doc files in the user's Documents library.\n\nThe documentsLibrary capability is only needed if your application programmatically accesses the Documents library without user intervention. Your application does not need the documentsLibrary capability to access the Documents library if the user chooses it with a standard filepicker API.  Consult Microsoft Documentation for more details.",
                SchemaSource = "UAP"
            });

            // Matched case-sensitively at load. A UAP entry spelled PicturesLibrary would leave
            // this row unticked, and because UAP unknowns are not added, no row would appear for
            // it either.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "picturesLibrary",
                DisplayNameInAppInstaller = "Pictures",
                Description = "The picturesLibrary capability provides programmatic access to the user's Pictures library, allowing the app to enumerate and access all files in the library without user interaction. This capability is typically used in photo apps that make use of the entire Pictures library.\n\nThe file picker provides a robust UI mechanism that lets users open files for use with an app.Declare the picturesLibrary capability only when the scenarios for your app require programmatic access and can't be realized them by using the file picker.",
                SchemaSource = "UAP"
            });

            // Rows that look alike still map to their own entries. videosLibrary, musicLibrary and
            // picturesLibrary are each written and removed independently.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "videosLibrary",
                DisplayNameInAppInstaller = "Videos",
                Description = "The videosLibrary capability provides programmatic access to the user's Videos, allowing the app to enumerate and access all files in the library without user interaction. This capability is typically used in movie-playback apps that make use of the entire Videos library.\n\nThe file picker provides a robust UI mechanism that lets users open files for use with an app.Declare the videosLibrary capability only when the scenarios for your app require programmatic access and can't be realized by using the file picker.",
                SchemaSource = "UAP"
            });

            // Unticking removes the first Capability_Uap_List entry named musicLibrary. An entry
            // of that name in another list is not searched.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "musicLibrary",
                DisplayNameInAppInstaller = "Music",
                Description = "The musicLibrary capability provides programmatic access to the user's Music library, allowing the app to enumerate and access all files in the library without user interaction. This capability is typically used in jukebox apps that make use of the entire Music library.\n\nThe file picker provides a robust UI mechanism that lets users open files for use with an app.Declare the musicLibrary capability only when the scenarios for your app require programmatic access and can't be realized by using the file picker.",
                SchemaSource = "UAP"
            });

            // Its display name, Enterprise, is also used by the enterpriseDataPolicy row. The two
            // still write to different lists: this one to Capability_Uap_List, that one to
            // Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "enterpriseAuthentication",
                DisplayNameInAppInstaller = "Enterprise",
                Description = "Windows domain credentials enable a user to log into remote resources using their credentials, and act as if a user provided their user name and password. The enterpriseAuthentication capability is typically used in line-of-business apps that connect to servers within an enterprise.\n\nYou don't need this capability for generic communication across the Internet.\n\nThe enterpriseAuthentication capability is intended to support common line - of - business apps.Don't declare it in apps that don't need to access corporate resources.The file picker provides a robust UI mechanism that enables users to open files on a network share for use with an app.Declare the enterpriseAuthentication capability only when the scenarios for your app require programmatic access, and you cannot realize them by using the file picker.",
                SchemaSource = "UAP"
            });

            // A single-paragraph description. As with every row, the handlers use only the Name.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "sharedUserCertificates",
                DisplayNameInAppInstaller = "Shared user certificates",
                Description = "The sharedUserCertificates capability enables an app to add and access software and hardware-based certificates in the Shared User store, such as certificates stored on a smart card. This capability is typically used for financial or enterprise apps that require a smart card for authentication.",
                SchemaSource = "UAP"
            });

            // Starts unticked, like every catalog row. Only an entry named exactly
            // userAccountInformation, in any list read at load, ticks it.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "userAccountInformation",
                DisplayNameInAppInstaller = "User Account Information",
                Description = "The userAccountInformation capability gives apps the ability to access the user's name and picture.\n\nThis capability is required to access some APIs in the Windows.System.UserProfile namespace.",
                SchemaSource = "UAP"
            });

            // The two \n\n sequences split the description into three paragraphs. Description has
            // no effect on matching or on what is written.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "removableStorage",
                DisplayNameInAppInstaller = "Removable storage",
                Description = "The removableStorage capability provides programmatic access to files on removable storage, like USB keys and external hard drives, filtered to the file-type associations declared in the package manifest. For example, if a document-reader app declares a .doc file-type association, it can open .doc files on the removable storage device, but not other types of files. Be careful when you declare this capability, because users may include a variety of info in their removable storage devices, and will expect your app to provide a valid justification for programmatic access to the removable storage for all files of the declared type.\n\nUsers will expect your app to handle any file associations that you declare.So don't declare file associations that your app cannot handle responsibly. The file picker provides a robust UI mechanism that lets users open files for use with an app.\n\nDeclare the removableStorage capability only when the scenarios for your app require programmatic access and can't be realized by using the file picker.",
                SchemaSource = "UAP"
            });

            // Separate from the Restricted appointmentsSystem row. Ticking this one writes to
            // Capability_Uap_List, while ticking that one writes to Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "appointments",
                DisplayNameInAppInstaller = "Appointments",
                Description = "The appointments capability provides access to the user's appointment store. This capability allows read access to appointments obtained from the synced network accounts and to other apps that write to the appointment store. With this capability, your app can create new calendars and write appointments to calendars that it creates.",
                SchemaSource = "UAP"
            });

            // Likewise separate from contactsSystem, which is a Restricted row. A manifest naming
            // contacts ticks only this row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "contacts",
                DisplayNameInAppInstaller = "Contacts",
                Description = "The contacts capability provides access to the aggregated view of the contacts from various contacts stores. This capability gives the app limited access (network permitting rules apply) to contacts that were synced from various networks and the local contact store.",
                SchemaSource = "UAP"
            });

            // Shares the display name Phone calls with phoneCallHistoryPublic, a UAP_2 row.
            // Unticking one never removes the other's entry, because the names differ.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "phoneCall",
                DisplayNameInAppInstaller = "Phone calls",
                Description = "The phoneCall capability allows apps to access all of the phone lines on the device and perform the following functions.:\n   -\tPlace a call on the phone line and show the system dialer without prompting the user.\n   -\tAccess line-related metadata.\n   -\tAccess line-related triggers.\n   -\tAllows the user-selected spam filter app to set and check block list and call origin information.\n\nThere is also be a PhoneCallHistoryPublic capability in the documentation, but missing in the schema.",
                SchemaSource = "UAP"
            });

            // A UAP row, so ticking it makes no namespace request, unlike the UAP_2 and later
            // groups.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "blockedChatMessages",
                DisplayNameInAppInstaller = "Read Blocked Messages",
                Description = "The blockedChatMessages capability allows apps to read SMS and MMS messages that have been blocked by the Spam Filter app.\n\nThis capability is required to access the blocked messages using APIs in the Windows.ApplicationModel.Chat namespace.",
                SchemaSource = "UAP"
            });


            // The digit in objects3D is part of the exact Name that FindCapClass compares.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "objects3D",
                DisplayNameInAppInstaller = "3D Objects",
                Description = "The objects3D capability allows apps to have programmatic access to the 3D object files. This capability is typically used in 3D apps and games that need access to the entire 3D objects library.\n\nThis capability is required to access the folder that contains the 3D objects using APIs in the Windows.Storage namespace.",
                SchemaSource = "UAP"
            });


            // Distinct from backgroundVoIP and oneProcessVoIP, which are Restricted rows. Matching
            // is exact, so none of the three ticks another.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "voipCall",
                DisplayNameInAppInstaller = "VoIP calling",
                Description = "The voipCall capability allows apps to access the VoIP calling APIs in the Windows.ApplicationModel.Calls namespace.",
                SchemaSource = "UAP"
            });

            // Last UAP row. An entry named chatSystem does not tick it, because FindCapClass
            // compares whole strings, not prefixes.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "chat",
                DisplayNameInAppInstaller = "Chat Message Access",
                Description = "The chat capability allows apps to read and delete text messages. This capability also allows apps to store chat messages in the system datastore.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Chat namespace.",
                SchemaSource = "UAP"
            });

        } // Add_Capabilities_Uap

        /// <summary>
        /// Rows labelled "UAP_2". Ticking one adds to Capability_Uap2_List and calls
        /// AddNamespaceIf_Uap2.
        /// </summary>
        private void Add_Capabilities_Uap_2()
        {

            // In the sorted view this row sits directly below phoneCall, a UAP row. Ticking it
            // still writes to Capability_Uap2_List and calls AddNamespaceIf_Uap2.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "phoneCallHistoryPublic",
                DisplayNameInAppInstaller = "Phone calls",
                Description = "The phoneCallHistoryPublic capability allows apps to read cellular and some VoIP call history information on the device. This capability also allows the app to write VoIP call history entries. This capability is required to access all members of the PhoneCallHistoryStore class.",
                SchemaSource = "UAP_2"
            });

            // Separate from the Restricted backgroundSpatialPerception row. Exact matching keeps
            // their ticks independent.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "spatialPerception",
                DisplayNameInAppInstaller = "Spatial Perception",
                Description = "The spatialPerception capability provides programmatic access to spatial mapping data, giving mixed reality apps information about surfaces in application-specified regions of space near the user. Declare the spatialPerception capability only when your app will explicitly use these surface meshes, as the capability is not required for mixed reality apps to perform holographic rendering based on the user's head pose.",
                SchemaSource = "UAP_2"
            });

        }

        /// <summary>
        /// Rows labelled "UAP_3", handled by the Uap3 list and AddNamespaceIf_Uap3.
        /// </summary>
        private void Add_Capabilities_Uap_3()
        {

            // backgroundMediaRecording is a different Name in a different group. Ticking this row
            // goes to Capability_Uap3_List only.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "backgroundMediaPlayback",
                DisplayNameInAppInstaller = "Background Media Playback",
                Description = "The backgroundMediaPlayback capability changes the behavior of the media-specific APIs like the MediaPlayer and AudioGraph classes to enable media playback while your app is in the background. All active audio streams will no longer mute, but will continue to be audible when an app transitions to the background. Additionally, app lifetime will be extended automatically while playback is occurring.",
                SchemaSource = "UAP_3"
            });

            // An empty Description leaves this row's description cell blank.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "userNotificationListener",
                DisplayNameInAppInstaller = "User Notification Listener",
                Description = "",
                SchemaSource = "UAP_3"
            });


            // The description lists three items with \n   -\t prefixes. Only the Name remoteSystem
            // is written when the row is ticked.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "remoteSystem",
                DisplayNameInAppInstaller = "Remote System",
                Description = "The remoteSystem capability allows apps to have access to a list of devices associated with the user's Microsoft Account. Access to the device list is necessary to perform any operations that persist across devices. This capability is required to access to all members of the following.\n   -\tWindows.System.RemoteSystems namespace.\n   -\tWindows.System.RemoteLauncher class.\n   -\tAppServiceConnection.OpenRemoteAsync method.",
                SchemaSource = "UAP_3"
            });
        }

        /// <summary>
        /// Rows labelled "UAP_4", handled by the Uap4 list and AddNamespaceIf_Uap4.
        /// </summary>
        private void Add_Capabilities_Uap_4()
        {

            // Its display name is unknown, the same text given to rows added for unrecognised
            // names. This is still a catalog row: it carries UAP_4 and is written to
            // Capability_Uap4_List when ticked.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "offlineMapsManagement",
                DisplayNameInAppInstaller = "unknown",
                Description = "No documentation found, but it is defined in the schema.",
                SchemaSource = "UAP_4"
            });

            // A UAP_4 row, so unticking searches only Capability_Uap4_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "userDataTasks",
                DisplayNameInAppInstaller = "User Data Tasks",
                Description = "The userDataTasks capability provides access to APIs in the Windows.ApplicationModel.UserDataTasks namespace, which provide access to the task items that are stored in Windows by Exchange ActiveSync (EAS) connections and other provider apps.",
                SchemaSource = "UAP_4"
            });
        }

        /// <summary>
        /// Rows labelled "UAP_6", handled by the Uap6 list and AddNamespaceIf_Uap6.
        /// </summary>
        private void Add_Capabilities_Uap_6()
        {

            // Entries named graphicsCaptureProgrammatic or graphicsCaptureWithoutBorder do not
            // match this row. Each of the three names ticks only its own row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "graphicsCapture",
                DisplayNameInAppInstaller = "Graphics Capture",
                Description = "Allows apps to take screenshots of windows or displays when allowed by the user.",
                SchemaSource = "UAP_6"
            });

        }

        /// <summary>
        /// Rows labelled "UAP_7", handled by the Uap7 list and AddNamespaceIf_Uap7.
        /// </summary>
        private void Add_Capabilities_Uap_7()
        {

            // Ticking appends to Capability_Uap7_List and requests the Uap7 namespace with the
            // stored DoNotChangePackageMinVersion value.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "globalMediaControl",
                DisplayNameInAppInstaller = "Global Media Control",
                Description = "The globalMediaControl capability allows apps to access to playback sessions throughout the system that have integrated with SystemMediaTransportControls to provide playback info and allow remote control. This capability is required to use some APIs in the Windows.Media.Control namespace.",
                SchemaSource = "UAP_7"
            });

            // The description mentions several namespaces, but the handlers use only Name, so
            // gazeInput is all that reaches the manifest.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "gazeInput",
                DisplayNameInAppInstaller = "Eye Tracker",
                Description = "The gazeInput capability allows apps to detect where the user is looking within the application bounds when a compatible eye tracking device is connected or for Mixed Reality devices that support gaze tracking. This capability is required to use some APIs in the Windows.Devices.Input.Preview namespace. For Mixed Reality devices, this capability is required for APIs in the Windows.Perception.People.EyesPose.",
                SchemaSource = "UAP_7"
            });

        }




        /// <summary>
        /// Rows labelled "UAP_11", handled by the Uap11 list and AddNamespaceIf_Uap11.
        /// </summary>
        private void Add_Capabilities_Uap_11()
        {

            // UAP_11 is the highest UAP group in the catalog. A tick here calls
            // AddNamespaceIf_Uap11.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "graphicsCaptureProgrammatic",
                DisplayNameInAppInstaller = "Programmatic Graphics Capture",
                Description = "The graphicsCaptureProgrammatic capability has not yet been documented.",
                SchemaSource = "UAP_11"
            });

            // Shares the graphicsCapture prefix with two other rows, but FindCapClass needs the
            // full name, so each row ticks on its own.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "graphicsCaptureWithoutBorder",
                DisplayNameInAppInstaller = "Borderless Graphics Capture",
                Description = "The graphicsCaptureWithoutBorder capability has not yet been documented.",
                SchemaSource = "UAP_11"
            });


        }






        /// <summary>
        /// Rows labelled "Restricted". Ticking one adds to Capability_Rescap_List and calls
        /// AddNamespaceIf_Rescap. Names read from that list at load tick these rows.
        /// </summary>
        private void Add_Capabilities_Restricted()
        {

            // If a manifest's Rescap list spelled this as RunFullTrust, FindCapClass would miss
            // this row. A separate ticked row labelled unknown would then be added under that
            // spelling, and this row would stay unticked.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "runFullTrust",
                DisplayNameInAppInstaller = "Full Trust Permission Level",
                Description = "The runFullTrust RESTRICTED capability allows apps to run at the full trust permission level on the user's machine. This capability is required to use the FullTrustProcessLauncher API.\n\nThis capability is also required for any desktop application that is delivered as an appx or msix package, and it will automatically appear in your manifest when packaging these apps using many package builder and repackaging tools.",
                SchemaSource = "Restricted"
            });


            // Ticking appends a Rescap capability named startScreenManagement and requests the
            // Rescap namespace with the stored DoNotChangePackageMinVersion value.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "startScreenManagement",
                DisplayNameInAppInstaller = "Start Screen Management",
                Description = "The startScreenManagement RESTRICTED capability allows apps to silently pin Tiles to the Start screen. Apps can also pin from the background. Not having the startScreenManagement capability does not block any APIs; rather, using startScreenManagement means that the Shell will not display any UI when an app uses the Pin API.",
                SchemaSource = "Restricted"
            });

            // At load, a Rescap entry named allowElevation ticks this row instead of adding an
            // unknown row, because FindCapClass finds it.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "allowElevation",
                DisplayNameInAppInstaller = "Elevation",
                Description = "The allowElevation RESTRICTED capability allows apps that are created by Microsoft partners and enterprises to preserve existing desktop functionality that requires auto-elevation on launch or during an app's lifetime.\n\nOn earlier OS versions, not declaring this capability would prevent the elevation, but this is no longer the case.",
                SchemaSource = "Restricted"
            });


            // Ticking or unticking edits only the capability list and the namespace declarations.
            // This control touches no other manifest element named in the description.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "unvirtualizedResources",
                DisplayNameInAppInstaller = "Unvirtualized Resources",
                Description = "The unvirtualizedResources RESTRICTED capability enables your application to declare the RegistryWriteVirtualization and FileSystemWriteVirtualization elements in its package manifest to disable virtualization for the registry and file system. These declarations prevent the system from virtualizing any writes to HKEY_CURRENT_USER or to the user's AppData folder, respectively. This is useful in scenarios where your application expects other applications to read or write the same registry or file system entries as your application.",
                SchemaSource = "Restricted"
            });

            // The handlers never read Description, so changing this text changes only what the
            // user sees.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "modifiableApp",
                DisplayNameInAppInstaller = "Modifiable App",
                Description = "The modifiableApp RESTRICTED capability enables your application to declare the windows.mutablePackageDirectories extension in its package manifest. This enables you to provide a name for the folder where your application expects modified or added files to be located. The OS will create this folder and enable your application to use the files in this folder instead of (or in addition to) the files originally installed by the application.",
                SchemaSource = "Restricted"
            });


            // FindCapClass needs this full name. A shortened or differently cased spelling in the
            // Rescap list would become a separate unknown row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "packageWriteRedirectionCompatibilityShim",
                DisplayNameInAppInstaller = "Package Write Redirection Compatibility Shim",
                Description = "The packageWriteRedirectionCompatibilityShim RESTRICTED capability configures your application to create all new files in a per-user location. Any preexisting files opened for writes are first copied into a per-user location and modifications happen to the file in that location. This capability is useful for applications that create or modify files in their installation folder.\n\nIt is possible that this could server as an alternative to the PSF FileRedirectionFixup in cases where the package does not also have files in the VFS AppData or LocalAppData areas.",
                SchemaSource = "Restricted"
            });

            // Independent of localSystemServices. Ticking one does not tick the other, whatever
            // the descriptions say about needing both.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "packagedServices",
                DisplayNameInAppInstaller = "Packaged Services",
                Description = "The packagedServices RESTRICTED capability allows applications that are created by Microsoft partners and enterprises to declare the windows.service extension in its package manifest so that it can install one or more services along with the app. These services can be configured to run under the Local Service, Network Service or Local System accounts. Local Service and Network Service services only require the packagedServices capability. Local System services require both the packagedServices and localSystemServices capabilities.",
                SchemaSource = "Restricted"
            });

            // To declare both service capabilities, the user ticks this row and packagedServices
            // separately, which gives two Rescap entries.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "localSystemServices",
                DisplayNameInAppInstaller = "Local System Services",
                Description = "The localSystemServices RESTRICTED capability allows applications that are created by Microsoft partners and enterprises to install one or more Local System services along with the app (that is, your application can declare the StartAccount for the services to be LocalSystem). This scenario also requires the packagesServices capability.",
                SchemaSource = "Restricted"
            });


            // Unticking removes the first Rescap entry named appLicensing. If there is none, the
            // list is unchanged and no error shows.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "appLicensing",
                DisplayNameInAppInstaller = "App Licensing",
                Description = "The appLicensing RESTRICTED capability allows apps to run without the need of a store license. You cannot submit your app to the store if you declare this capability in your manifest and if you don't submit it to the store you don't need it.",
                SchemaSource = "Restricted"
            });



            // Its display name, Enterprise, is shared with the UAP enterpriseAuthentication row.
            // The user must go by Name to tell them apart, and each row writes to its own list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "enterpriseDataPolicy",
                DisplayNameInAppInstaller = "Enterprise",
                Description = "The enterpriseDataPolicy RESTRICTED capability allows apps to handle enterprise data separately and safely when the app is managed with Windows Information Protection policy (For example: Mobile Device Management and Mobile Application Management systems).\n\nThis capability is required to use all members of the following classes.\n   -\tFileProtectionManager\n   -\tDataProtectionManager\n   -\tProtectionPolicyManager",
                SchemaSource = "Restricted"
            });


            // Distinct from appCaptureServices further down. Exact comparison keeps their ticks
            // separate.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "appCaptureSettings",
                DisplayNameInAppInstaller = "Game DVR Settings",
                Description = "The appCaptureSettings RESTRICTED capability allows apps to control the user settings for the Game DVR.",
                SchemaSource = "Restricted"
            });


            // One of four input rows, along with inputObservation, inputSuppression and
            // inputForegroundObservation. Each has its own Rescap entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "inputInjectionBrokered",
                DisplayNameInAppInstaller = "System Input Injection",
                Description = "The inputInjectionBrokered RESTRICTED capability allows apps to inject various forms of input such as HID, touch, pen, keyboard or mouse into the system programmatically. This capability is typically used for collaboration apps that can take control of the system.\n\nFor a PC, input injection from an app that has this capability will only be received by processes in the same App Container.",
                SchemaSource = "Restricted"
            });


            // A tick, untick, tick sequence adds, removes and adds again. If the list had no
            // inputObservation entry before, it ends with one.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "inputObservation",
                DisplayNameInAppInstaller = "Observe Input",
                Description = "The inputObservation RESTRICTED capability allows apps to observe various forms of raw input such as HID, touch, pen, keyboard, or mouse being received by the system regardless of its final destination.\n\nThis capability and the APIs related to it are only available for use by select Microsoft partners.",
                SchemaSource = "Restricted"
            });


            // Ticked at load only by an exact inputSuppression entry in a list
            // UpdateSetupFromManifest reads.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "inputSuppression",
                DisplayNameInAppInstaller = "Suppress Input",
                Description = "The inputSuppression RESTRICTED capability allows apps to suppress various forms of raw input such as HID, touch, pen, keyboard, or mouse from being received by the system.\n\nThis capability and the APIs related to it are only available for use by select Microsoft partners.",
                SchemaSource = "Restricted"
            });

            // The \n\n in the description adds a blank line before the namespace note. Only the
            // Name goes to the manifest.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "networkingVpnProvider",
                DisplayNameInAppInstaller = "VPN App",
                Description = "The networkingVpnProvider RESTRICTED capability allows apps to have full access to VPN features, including the ability to manage connections and provide VPN Plugin functionality.\n\nThis capability is required to use some APIs in the Windows.Networking.Vpn namespace.",
                SchemaSource = "Restricted"
            });


            // Shares the display name Other App Management with packageQuery. They remain separate
            // Rescap entries.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "packageManagement",
                DisplayNameInAppInstaller = "Other App Management",
                Description = "The packageManagement RESTRICTED capability allows apps to manage other apps directly.",
                SchemaSource = "Restricted"
            });


            // Unticking this row leaves a packageManagement entry untouched, because the untick
            // loop compares the full Name.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "packageQuery",
                DisplayNameInAppInstaller = "Other App Management",
                Description = "The packageQuery RESTRICTED device capability allows apps to gather information about other apps.",
                SchemaSource = "Restricted"
            });


            // Written to Capability_Rescap_List on tick and removed from it on untick.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "screenDuplication",
                DisplayNameInAppInstaller = "Screen Projection",
                Description = "The screenDuplication RESTRICTED capability allows apps to project the screen on another device.\n\nThis capability is required to use APIs in the DirectX namespace.",
                SchemaSource = "Restricted"
            });


            // Starts unticked. A Rescap entry named userPrincipalName ticks it at load.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "userPrincipalName",
                DisplayNameInAppInstaller = "User Principal Name",
                Description = "The userPrincipalName RESTRICTED capability allows apps to access the user principal name (UPN) of the current user.\n\nThis capability is required to call the GetUserNameEx function.",
                SchemaSource = "Restricted"
            });


            // A Wincap entry of this name would also tick this row at load. Its untick would still
            // search only the Rescap list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "walletSystem",
                DisplayNameInAppInstaller = "Wallet",
                Description = "The walletSystem RESTRICTED capability allows apps to have full access to the stored wallet cards.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Wallet.System namespace.",
                SchemaSource = "Restricted"
            });


            // Separate from locationSystem further down, because matching is exact.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "locationHistory",
                DisplayNameInAppInstaller = "Location History",
                Description = "The locationHistory RESTRICTED restricted capability allows apps to access the location history of the device.\n\nThis capability is required to use APIs in the Windows.Devices.Geolocation namespace.",
                SchemaSource = "Restricted"
            });

            // First of three rows with the display name Cellular. Ticking it does not tick
            // cellularDeviceIdentity or cellularMessaging.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "cellularDeviceControl",
                DisplayNameInAppInstaller = "Cellular",
                Description = "The cellularDeviceControl RESTRICTED capability allows apps to have control over the cellular device.\n\nThe cellularDeviceControl and cellularDeviceIdentity may be subsets of this.",
                SchemaSource = "Restricted"
            });



            // The second Cellular row. Its own Rescap entry is added or removed independently of
            // the other two.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "cellularDeviceIdentity",
                DisplayNameInAppInstaller = "Cellular",
                Description = "The cellularDeviceIdentity RESTRICTED capability allows apps to access cellular identification data.\n\nThis may be subsets of cellularDeviceControl.",
                SchemaSource = "Restricted"
            });



            // The third Cellular row. Ticking all three writes three Rescap entries and calls
            // AddNamespaceIf_Rescap three times.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "cellularMessaging",
                DisplayNameInAppInstaller = "Cellular",
                Description = "The cellularMessaging RESTRICTED capability allows apps to make use of SMS and RCS.\n\nThis may be subsets of cellularDeviceControl.",
                SchemaSource = "Restricted"
            });



            // Ticking writes deviceUnlock to Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "deviceUnlock",
                DisplayNameInAppInstaller = "Device Unlock",
                Description = "The deviceUnlock RESTRICTED capability allows apps to unlock a device for developer and enterprise sideloading scenarios.",
                SchemaSource = "Restricted"
            });



            // A differently cased spelling in the Rescap list would show as an extra unknown row
            // beside this one.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "dualSimTiles",
                DisplayNameInAppInstaller = "Dual SIM Tiles",
                Description = "The dualSimTiles RESTRICTED capability allows apps to create an additional app list entry on devices that have multiple SIMs.",
                SchemaSource = "Restricted"
            });



            // Its display name differs from its Name, but the handlers never look at the display
            // name.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "enterpriseDeviceLockdown",
                DisplayNameInAppInstaller = "Enterprise Shared Storage",
                Description = "The enterpriseDeviceLockdown RESTRICTED capability allows apps to use the device lock down API and access the enterprise shared storage folders.",
                SchemaSource = "Restricted"
            });

            // Ticked at load only by an exact confirmAppClose entry in one of the lists
            // UpdateSetupFromManifest reads.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "confirmAppClose",
                DisplayNameInAppInstaller = "App Close Confirmation",
                Description = "The confirmAppClose RESTRICTED capability allows apps to close themselves, their own windows, and delay the closing of their app.",
                SchemaSource = "Restricted"
            });

            // Separate from the UAP appointments row. This one writes to Capability_Rescap_List
            // and calls AddNamespaceIf_Rescap.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "appointmentsSystem",
                DisplayNameInAppInstaller = "System Level Appointment Access",
                Description = "The appointmentsSystem RESTRICTED capability allows apps to read and modify all appointments on the user's calendar.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Appointment namespace.",
                SchemaSource = "Restricted"
            });

            // Separate from the UAP chat row. A manifest naming chat does not tick this row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "chatSystem",
                DisplayNameInAppInstaller = "System Level Chat Message Access",
                Description = "The chatSystem RESTRICTED capability allows apps to read and write all SMS and MMS messages.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Chat namespace.",
                SchemaSource = "Restricted"
            });


            // Separate from the UAP contacts row. Each untick searches only its own group's list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "contactsSystem",
                DisplayNameInAppInstaller = "System Level Contact Access",
                Description = "The contactsSystem RESTRICTED capability allows apps to read and write all SMS and MMS messages.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Chat namespace.",
                SchemaSource = "Restricted"
            });

            // A short Name, but FindCapClass still needs the whole string, so emailSystem entries
            // do not tick this row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "email",
                DisplayNameInAppInstaller = "Email Access",
                Description = "The email RESTRICTED capability allows apps to read, triage, and send user emails.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Email namespace.",
                SchemaSource = "Restricted"
            });



            // Unticking removes the first emailSystem entry from the Rescap list and leaves any
            // email entry alone.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "emailSystem",
                DisplayNameInAppInstaller = "System Level Email Access",
                Description = "The emailSystem RESTRICTED capability allows apps to read, triage, and send user restricted or sensitive emails.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Email namespace.",
                SchemaSource = "Restricted"
            });

            // Differs from the UAP_2 phoneCallHistoryPublic row by Name and group, so the two
            // write to different lists.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "phoneCallHistorySystem",
                DisplayNameInAppInstaller = "System Level Call History Access",
                Description = "The phoneCallHistorySystem RESTRICTED capability allows apps to fully modify the call history by changing existing entries and writing new ones.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Calls namespace.",
                SchemaSource = "Restricted"
            });

            // Ticking appends smsSend to the Rescap list and requests the Rescap namespace.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "smsSend",
                DisplayNameInAppInstaller = "Send Text Messages",
                Description = "The smsSend RESTRICTED capability allows apps to send SMS and MMS messages.\n\nThis capability is required to use APIs in the Windows.ApplicationModel.Chat namespace.",
                SchemaSource = "Restricted"
            });

            // Independent of userDataAccountsProvider and userDataTasks, because each Name maps to
            // its own row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "userDataSystem",
                DisplayNameInAppInstaller = "System Level Access to All User Data",
                Description = "The userDataSystem RESTRICTED capability allows apps to access the user data system datastore.",
                SchemaSource = "Restricted"
            });

            // Unticking removes only the first previewStore entry from Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "previewStore",
                DisplayNameInAppInstaller = "Store Preview Features",
                Description = "The previewStore RESTRICTED capability allows apps to retrieve and purchase SKUs of in-app products.\n\nThis capability is required to use certain APIs in the Windows.ApplicationModel.Store.Preview namespace.",
                SchemaSource = "Restricted"
            });

            // This row's position in CapsClassList matters only to FindCapClass. The on-screen
            // position comes from the sort.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "firstSignInSettings",
                DisplayNameInAppInstaller = "First-Time Sign-in Settings",
                Description = "The firstSignInSettings RESTRICTED capability allows apps to access user settings that were set when the user first signed in to their device.",
                SchemaSource = "Restricted"
            });

            // One of three rows whose Names begin with teamEdition. Each has its own Name and its
            // own Rescap entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "teamEditionExperience",
                DisplayNameInAppInstaller = "Windows Team Experience",
                Description = "The teamEditionExperience RESTRICTED capability allows apps to access internal APIs that control many experiential aspects of a Windows Team session. A Windows Team session is likely to be running on a team device such as a Microsoft Surface Hub.",
                SchemaSource = "Restricted"
            });



            // Starts unticked. An exact entry of this name in the Rescap list, the Wincap list or
            // another list read at load ticks it.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "remotePassportAuthentication",
                DisplayNameInAppInstaller = "Remote Unlock",
                Description = "The remotePassportAuthentication RESTRICTED capability allows apps to access credentials that can be used to unlock a remote PC.\n\nNote that Passport was the original name for your Microsoft Account.",
                SchemaSource = "Restricted"
            });


            // Only the Name is written when ticked. The description is display text only.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "previewUiComposition",
                DisplayNameInAppInstaller = "Preview Composition",
                Description = "The previewUiComposition RESTRICTED capability allows apps to preview the Windows.UI.Composition namespace for their user interface so they can provide feedback on the API before it is completed. Please contact wincomposition@microsoft.com for more information.",
                SchemaSource = "Restricted"
            });


            // Ticking adds secureAssessment to the Rescap list, and unticking removes its first
            // entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "secureAssessment",
                DisplayNameInAppInstaller = "Secure Assessment Lockdown",
                Description = "The secureAssessment RESTRICTED capability allows apps to lockdown Windows into a single app mode for secure assessments.",
                SchemaSource = "Restricted"
            });


            // No DisplayNameInAppInstaller is set in this initializer, so the row keeps whatever
            // value CapsClass gives that property by default. Ticking and matching still use Name
            // only.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "networkConnectionManagerProvisioning",
                Description = "The networkConnectionManagerProvisioning RESTRICTED capability allows apps to define the policies that connect the device with WWAN and WLAN interfaces. Apps that use this capability are created by Mobile Operators to govern the devices that connect to their mobile network.",
                SchemaSource = "Restricted"
            });


            // Its display name reads Connection Manager Provisioning. The handlers ignore it and
            // write networkDataPlanProvisioning.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "networkDataPlanProvisioning",
                DisplayNameInAppInstaller = "Connection Manager Provisioning",
                Description = "The networkDataPlanProvisioning RESTRICTED capability allows apps to gather information about data plans on the device and read network usage. Apps that use this capability are created by Mobile Operators to integrate their customers' actual data usage into the OS Data usage setting.",
                SchemaSource = "Restricted"
            });


            // The Name is used as it stands, both for matching at load and for writing on tick.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "slapiQueryLicenseValue",
                DisplayNameInAppInstaller = "Software Licensing",
                Description = "The slapiQueryLicenseValue RESTRICTED capability allows apps to query software licensing policies.",
                SchemaSource = "Restricted"
            });


            // First of four rows with the display name Extended Execution. Ticking it does not
            // tick the related extendedExecution rows, even though the descriptions call it a
            // superset.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "extendedBackgroundTaskTime",
                DisplayNameInAppInstaller = "Extended Execution",
                Description = "The extendedBackgroundTaskTime RESTRICTED capability prevents background tasks from being cancelled or terminated due to execution time limits. They are still subject to all other memory and energy usage limits. This capability can be restricted using the Battery Usage or Privacy Background Apps Settings. Note that consumers and administrators still have the ability to control background tasks through the Group Policy settings.\n\nSee subsets of this capability that may be used instead.",
                SchemaSource = "Restricted"
            });


            // Its description points to extendedBackgroundTaskTime, but the rows are independent
            // and each writes its own Rescap entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "extendedExecutionBackgroundAudio",
                DisplayNameInAppInstaller = "Extended Execution",
                Description = "The extendedExecutionBackgroundAudio RESTRICTED capability allows apps to play audio when the app is not in the foreground.\n\nSee subsets of this capability that may be used instead.\n\nSee extendedBackgroundTaskTime which is a superset capability.",
                SchemaSource = "Restricted"
            });


            // Ticking adds extendedExecutionCritical only. The other Extended Execution rows keep
            // their own state.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "extendedExecutionCritical",
                DisplayNameInAppInstaller = "Extended Execution",
                Description = "The extendedExecutionCritical RESTRICTED capability allows apps to begin a critical extended execution session.\n\nSee subsets of this capability that may be used instead.\n\nSee extendedBackgroundTaskTime which is a superset capability.",
                SchemaSource = "Restricted"
            });


            // The last Extended Execution row. Ticking all four writes four separate Rescap
            // entries.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "extendedExecutionUnconstrained",
                DisplayNameInAppInstaller = "Extended Execution",
                Description = "The extendedExecutionUnconstrained RESTRICTED capability allows apps to begin an unconstrained extended execution session.\n\nSee subsets of this capability that may be used instead.\n\nSee extendedBackgroundTaskTime which is a superset capability.",
                SchemaSource = "Restricted"
            });

            // First of four rows with the display name Mobile Device Management. A tick affects
            // only this Name.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "deviceManagementDmAccount",
                DisplayNameInAppInstaller = "Mobile Device Management",
                Description = "The deviceManagementDmAccount RESTRICTED capability allows apps to provision and configure Mobile Operator Open Mobile Alliance - Device Management (MO OMA-DM) accounts.\n\nSee other deviceManagement* capabilities that usually work together to support an MDM.",
                SchemaSource = "Restricted"
            });


            // Only the Name deviceManagementFoundation is written and compared. The description
            // text plays no part in either.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "deviceManagementFoundation",
                DisplayNameInAppInstaller = "Mobile Device Management",
                Description = "The devicedeviceManagementFoundationManagementDmAccount RESTRICTED capability allows apps to have basic access to the Mobile Device Management (MDM) configuration service provider (CSP) infrastructure on the device. Note that other capabilities are needed to access specific CSPs.\n\nSee other deviceManagement* capabilities that usually work together to support an MDM.",
                SchemaSource = "Restricted"
            });



            // Another Mobile Device Management row, with its own Rescap entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "deviceManagementWapSecurityPolicies",
                DisplayNameInAppInstaller = "Mobile Device Management",
                Description = "The deviceManagementWapSecurityPolicies RESTRICTED capability allows apps to configure Wireless Application Protocol (WAP)-based services such as MMs, Service Indication/Service Loading (SI/SL), and Open Mobile Alliance - Client Provisioning (OMA-CP).\n\nSee other deviceManagement* capabilities that usually work together to support an MDM.",
                SchemaSource = "Restricted"
            });


            // The last Mobile Device Management row. Unticking it leaves the other three rows'
            // entries in place.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "deviceManagementEmailAccount",
                DisplayNameInAppInstaller = "Mobile Device Management",
                Description = "The deviceManagementEmailAccount RESTRICTED capability allows apps created by Mobile Operators to add and manage an email account on devices they provision to users.\n\nSee other deviceManagement* capabilities that usually work together to support an MDM.",
                SchemaSource = "Restricted"
            });

            // Ticking appends packagePolicySystem to Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "packagePolicySystem",
                DisplayNameInAppInstaller = "Package Policy Control",
                Description = "The packagePolicySystem RESTRICTED capability allows apps to have control of system policies related to apps that are installed on the device.",
                SchemaSource = "Restricted"
            });

            // Ticked at load by an exact gameList entry. A Rescap entry with other casing becomes
            // an unknown row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "gameList",
                DisplayNameInAppInstaller = "Games List",
                Description = "The gameList RESTRICTED capability allows apps to get a list of known games installed on the system.",
                SchemaSource = "Restricted"
            });

            // A Restricted row. Ticking and unticking touch only its own Rescap entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "xboxAccessoryManagement",
                DisplayNameInAppInstaller = "Xbox Accessory",
                Description = "The xboxAccessoryManagement RESTRICTED capability allows apps to directly manage Xbox devices that conform to the Xbox hardware specification.",
                SchemaSource = "Restricted"
            });


            // A Restricted row. Its tick writes just this Name, with no other capability implied.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "cortanaSpeechAccessory",
                DisplayNameInAppInstaller = "Speech Recognition for Accessories",
                Description = "The cortanaSpeechAccessory RESTRICTED capability allows apps to invoke and pass commands to Cortana.",
                SchemaSource = "Restricted"
            });


            // Ticking adds accessoryManager to the Rescap list, and unticking removes its first
            // entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "accessoryManager",
                DisplayNameInAppInstaller = "Accessory Management",
                Description = "The accessoryManager RESTRICTED capability allows apps to register as an accessory app and opt-in to specific app notifications so that they may be forwarded to accessories and display to the user.",
                SchemaSource = "Restricted"
            });


            // Unticking removes the first interopServices entry from the Rescap list and nothing
            // else.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "interopServices",
                DisplayNameInAppInstaller = "Driver access",
                Description = "The interopServices RESTRICTED capability allows apps to interact directly with drivers.",
                SchemaSource = "Restricted"
            });

            // The description's \n\n puts the class note on its own paragraph. Only the Name is
            // used.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "inputForegroundObservation",
                DisplayNameInAppInstaller = "Foreground observation",
                Description = "The inputForegroundObservation RESTRICTED capability allows apps in the foreground to intercept keyboard input and byasses all non-app keyboard input processing. SAS combinations cannot be intercepted by this capability\n\nThis capability is required to access members of the KeyboardDeliveryInterceptor class.",
                SchemaSource = "Restricted"
            });

            // Shares its display name with oemPublicDirectory. The two descriptions point to each
            // other, but a tick affects only one row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "oemDeployment",
                DisplayNameInAppInstaller = "OEM and MO Partner apps",
                Description = "The oemDeployment RESTRICTED capability allows apps that are created by Microsoft partners to install new apps and query currently installed apps on the device.\n\nSee also oemPublicDirectory capability. ",
                SchemaSource = "Restricted"
            });


            // Its trailing spaces are in the description, not the Name, so they do not affect
            // matching.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "oemPublicDirectory",
                DisplayNameInAppInstaller = "OEM and MO Partner apps",
                Description = "The oemPublicDirectory RESTRICTED capability allows apps that are created by Microsoft partners to have access to the shared app folder. \n\nSee also oemDeployment capability. ",
                SchemaSource = "Restricted"
            });


            // A separate Restricted row from locationHistory, with its own Rescap entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "locationSystem",
                DisplayNameInAppInstaller = "Location System",
                Description = "The locationSystem RESTRICTED capability allows apps to perform certain privileged location configurations like setting the default location for the device.",
                SchemaSource = "Restricted"
            });

            // Ticking adds userDataAccountsProvider to the Rescap list and requests the Rescap
            // namespace.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "userDataAccountsProvider",
                DisplayNameInAppInstaller = "User Data Accounts Provider",
                Description = "The userDataAccountsProvider RESTRICTED capability allows apps to fully manage the mail, calendar, and contact accounts.",
                SchemaSource = "Restricted"
            });



            // Ticked at load only by an exact previewPenWorkspace entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "previewPenWorkspace",
                DisplayNameInAppInstaller = "Pen Workspace",
                Description = "The previewPenWorkspace RESTRICTED capability allows apps to access the Windows.ApplicationModel.Preview.Notes namespace to be hosted inside the pen workspace as the remember action handler.",
                SchemaSource = "Restricted"
            });

            // Unticking removes the first secondaryAuthenticationFactor entry from
            // Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "secondaryAuthenticationFactor",
                DisplayNameInAppInstaller = "Secondary Authentication Factor",
                Description = "The secondaryAuthenticationFactor RESTRICTED capability allows apps to unlock a PC by passing the secrets store on a nearby companion authentication device. For example, a companion fitness band can be used to unlock the PC\n\nThis capability is required to access APIs in the Windows.Security.Authentication.Identity.Provider namespace.",
                SchemaSource = "Restricted"
            });

            // A Restricted row whose tick writes storeLicenseManagement to the Rescap list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "storeLicenseManagement",
                DisplayNameInAppInstaller = "Store License Management",
                Description = "The storeLicenseManagement RESTRICTED capability allows Microsoft partner hub-apps to manage store licenses on the device\n\nThis capability is required to access APIs in the Windows.ApplicationModel.Store.LicenseManagement namespace.",
                SchemaSource = "Restricted"
            });

            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "userSystemId",
                DisplayNameInAppInstaller = "User System ID",
                Description = "The userSystemId RESTRICTED capability allows apps to get a system identifier specific to the user. This identifier uniquely identifies the current user on a specific system and can be used to correlate information across apps\n\nThis capability is required to access the SystemIdentification.GetSystemIdForUser(User) method.",
                SchemaSource = "Restricted"
            });

            // Ticking adds targetedContent to Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "targetedContent",
                DisplayNameInAppInstaller = "Targeted Content",
                Description = "The targetedContent RESTRICTED capability provides an application the ability to retrieve and use targeted subscription content provided by the Windows.Services.TargetedContent namespace.\n\nThis capability is required to use some APIs in the Windows.System.Profile.SystemIdentification namespace.",
                SchemaSource = "Restricted"
            });

            // Ticked at load by an exact gameBarServices entry in any list read.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "gameBarServices",
                DisplayNameInAppInstaller = "Game Bar Services",
                Description = "The gameBarServices RESTRICTED capability is restricted to 1st party store updatable inbox UWAs.\n\nThis capability is required to use the Windows.Media.Capture.GameBarsSrvices class.",
                SchemaSource = "Restricted"
            });

            // Distinct from appCaptureSettings and appBroadcastServices, because each Name is
            // compared whole.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "appCaptureServices",
                DisplayNameInAppInstaller = "App Capture Services",
                Description = "The appCaptureServices RESTRICTED capability is limited to parties with which Microsoft has contractual relationships. These relationships are granted based on partner agreements, which are being driven with the help of Xbox Services and bizdev.\n\nThis capability is required to use the Windows.Media.Capture.AppCaptureServices class.",
                SchemaSource = "Restricted"
            });

            // Ticking writes appBroadcastServices to the Rescap list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "appBroadcastServices",
                DisplayNameInAppInstaller = "App Broadcast Services",
                Description = "The appBroadcastServices RESTRICTED capability is limited to parties with which Microsoft has contractual relationships. These relationships are granted based on partner agreements, which are being driven with the help of Xbox Services.\n\nThis capability is required to use the Windows.Media.capture.AppBroadcastServices class.",
                SchemaSource = "Restricted"
            });

            // Unticking removes the first audioDeviceConfiguration entry from
            // Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "audioDeviceConfiguration",
                DisplayNameInAppInstaller = "Audio Device Configuration",
                Description = "The audioDeviceConfiguration RESTRICTED capability allows an application to query, configure, enable, and disable audio effects exposed by the audio driver.\n\nThis capability is required to use the Windows.Media.Devices.AudioDeviceModulesManager class.",
                SchemaSource = "Restricted"
            });

            // The Restricted counterpart of the UAP_3 backgroundMediaPlayback row. The two write
            // to different lists.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "backgroundMediaRecording",
                DisplayNameInAppInstaller = "Background Media Recording",
                Description = "The backgroundMediaRecording RESTRICTED capability changes the behavior of the media-specific APIs like the MediaCapture and AudioGraph classes to enable media recording while your app is in the background.",
                SchemaSource = "Restricted"
            });

            // Separate from previewPenWorkspace, because matching is exact.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "previewInkWorkspace",
                DisplayNameInAppInstaller = "Preview Ink Workspace",
                Description = "The previewInkWorkspace RESTRICTED capability allows an app to access the Preview Ink namespace hosted inside the ink workspace. Generally speaking, this is used by an OEM to replace the whiteboard application on a device.\n\nThis capability is required to the APIs in the Windows.ApplicationModel.Preview.InkWorkspace namespace.",
                SchemaSource = "Restricted"
            });

            // The doubled backslashes in the description are C# escapes, each standing for one
            // backslash in the displayed path.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "cortanaPermissions",
                DisplayNameInAppInstaller = "Cortana Permissions",
                Description = "The cortanaPermissions RESTRICTED capability allows an app to enumerate the permissions that the user has granted Cortana on the device. The capability also allows an app to grant and revoke Cortana permissions on the device. Note that using cortanaPermissions requires that the device display legal text before granting permissions. As such, it is the responsiblity of the app to inform the user of the legal consequences of modifying permissions.\n\nThis capability is required to gain read access to the HKCU\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Search registry settings.",
                SchemaSource = "Restricted"
            });

            // Ticking adds allAppMods to the Rescap list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "allAppMods",
                DisplayNameInAppInstaller = "All App Mods",
                Description = "The allAppMods RESTRICTED capability allows an app to access the AppMods folder for all apps. Mod Management utilities use allAppMods to manage mods outside of the game or app that consume them.",
                SchemaSource = "Restricted"
            });

            // Ticked at load only by an exact expandedResources entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "expandedResources",
                DisplayNameInAppInstaller = "Expanded Resources",
                Description = "The expandedResources RESTRICTED capability allows an app access to the Game Mode resources. On Xbox, and on PCs that meet a sufficient bar, Game Mode resources represent a subset of the available CPU cores that are reserved for the app's exclusive use. On Xbox, the app also has exclusive use of a memory partition of at least 4GB.",
                SchemaSource = "Restricted"
            });

            // The blank line before the closing brace does not affect the initializer, and
            // SchemaSource is still the last property set.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "protectedApp",
                DisplayNameInAppInstaller = "Protected App",
                Description = "The protectedApp RESTRICTED capability grants an app the ability to be loaded into a procteded process by the store. When the app is ingested into the store, the store adds a blob to the executable. The store also page signs the executable with a Microsoft key. The process loader checks for this blob rather than the capability to enforce protected process, as the blob needs a Microsoft signature.",
                SchemaSource = "Restricted"

            });

            // Ticking writes gameMonitor to Capability_Rescap_List, and unticking removes its
            // first entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "gameMonitor",
                DisplayNameInAppInstaller = "Game Monitor",
                Description = "The gameMonitor RESTRICTED capability causes the system to use active monitoring to detect game cheats by the app.",
                SchemaSource = "Restricted"
            });



            // The description is two paragraphs split by \n\n. Only the Name is used by the
            // handlers.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "appDiagnostics",
                DisplayNameInAppInstaller = "App Diagnostics",
                Description = "The appDiagnostics RESTRICTED capability allows an app to get diagnostic information, (such as package information, memory usage, and account name) for any other running UWP app. The information returned includes the domain/machine account name under which the app is running; if the calling app is launched with Administrator rights then the app can retrieve a list of all running apps for all accounts on the machine.\n\nThis capability is required to use the Windows.System.AppDiagnosticInfo, Windows.System.AppDiagnosticInfo.RequestAppDiagnosticInfoAsync, and Windows.ApplicationModel.AppInfo classes.",
                SchemaSource = "Restricted"
            });

            // Shares the display name Device Portal Providers with the enterpriseCloudSSO row that
            // follows.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "devicePortalProvider",
                DisplayNameInAppInstaller = "Device Portal Providers",
                Description = "The devicePortalProvider RESTRICTED capability allows apps to call the Windows.System.Diagnostics.DevicePortal APIs, and serve as a webserver for diagnostic tooling while in Developer Mode.",
                SchemaSource = "Restricted"
            });



            // The capitals inside this Name must match the manifest exactly, because the
            // comparison is case-sensitive.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "enterpriseCloudSSO",
                DisplayNameInAppInstaller = "Device Portal Providers",
                Description = "The enterpriseCloudSSO RESTRICTED capability allows apps to use single sign on with Azure Active Director (AAD) resources inside a hosted web view control.",
                SchemaSource = "Restricted"
            });

            // Distinct from the UAP voipCall row. This one writes to the Rescap list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "backgroundVoIP",
                DisplayNameInAppInstaller = "Automatically accept VoIP calls",
                Description = "The backgroundVoIP RESTRICTED capability allows you to automatically receive and accept incoming VoIP calls without requiring the user to accept the call explicitly. Apps utilizing this capability are granted full control of camera and microphone and can use these resources in the background.",
                SchemaSource = "Restricted"
            });


            // Ticking adds oneProcessVoIP to the Rescap list, independently of backgroundVoIP.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "oneProcessVoIP",
                DisplayNameInAppInstaller = "Reserve resources for VoIP calls",
                Description = "The oneProcessVoIP RESTRICTED capability allows you to reserve the CPU and memory resources necessary for a VoIP call in a single-process application.",
                SchemaSource = "Restricted"
            });

            // Ticked at load by an exact developmentModeNetwork entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "developmentModeNetwork",
                DisplayNameInAppInstaller = "Development Mode Network",
                Description = "The developmentModeNetwork RESTRICTED capability  allows apps to access network paths using the credentials from the signed-in user when calling the OpenFile Win32 API in a C++/CX UWP app or C++ Windows Runtime component.",
                SchemaSource = "Restricted"
            });

            // Unticking removes the first broadFileSystemAccess entry from Capability_Rescap_List.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "broadFileSystemAccess",
                DisplayNameInAppInstaller = "Broad Filesystem Access",
                Description = "The broadFileSystemAccess RESTRICTED capability allows apps to get the same access to the file system as the user who is currently running the app without any additional file-picker style prompts during runtime. It is important to note that this capability is not required to access files that the user has already chosen using the FilePicker or FolderPicker.\n\nSee documetation for more details.",
                SchemaSource = "Restricted"
            });



            // An all-lowercase Name, so a manifest spelling with capitals would not match this
            // row.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "smbios",
                DisplayNameInAppInstaller = "System Firmware and BIOS",
                Description = "The smbios RESTRICTED capability allows apps to access bios data and system firmware data.",
                SchemaSource = "Restricted"
            });


            // One of the teamEdition rows, ticked and unticked on its own.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "teamEditionDeviceCredential",
                DisplayNameInAppInstaller = "Windows Team Device Credentials",
                Description = "The teamEditionDeviceCredential RESTRICTED capability allows apps to access APIs that request device account credentials on a Surface Hub device running Windows 10, version 1703 or later.",
                SchemaSource = "Restricted"
            });


            // The last teamEdition row, with its own Rescap entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "teamEditionView",
                DisplayNameInAppInstaller = "Windows Team Application View",
                Description = "The teamEditionView RESTRICTED capability allows apps to access APIs for hosting an application view on a Surface Hub device running Windows 10, version 1703 or later.",
                SchemaSource = "Restricted"
            });

            // Ticking writes cameraProcessingExtension to the Rescap list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "cameraProcessingExtension",
                DisplayNameInAppInstaller = "Camera Processing Extension",
                Description = "The cameraProcessingExtension RESTRICTED capability allows apps to process images captured from the camera without direct camera control.\n\nThis capability is required to call APIs in the Windows.Devices.PointOfService.Provider namespace.",
                SchemaSource = "Restricted"
            });


            // Separate from networkDataPlanProvisioning, because the full Name must match.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "networkDataUsageManagement",
                DisplayNameInAppInstaller = "Data usage Management",
                Description = "The networkDataUsageManagement RESTRICTED capability allows apps to gather network data usage information.\n\nThis capability is required to call GetAttributedNetworkUsageAsync.",
                SchemaSource = "Restricted"
            });

            // Unticking removes only the first phoneLineTransportManagement entry.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "phoneLineTransportManagement",
                DisplayNameInAppInstaller = "Manage phone line connectivity",
                Description = "The phoneLineTransportManagement RESTRICTED capability allows apps to manage system devices responsible for phone line connectivity.\n\nThis capability is required to use PhoneLineTransportDevice APIs in the Windows.ApplicationModel.Calls namespace.",
                SchemaSource = "Restricted"
            });


            // Ticking adds only the capability. This control adds no extension or installer
            // element to the manifest.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "customInstallActions",
                DisplayNameInAppInstaller = "Custom Install Actions",
                Description = "The customInstallActions RESTRICTED capability enables your application to declare the windows.customInstall extension in its package manifest so that it can specify one or more additional installer files (.exe or .msi) that are executed with your application. This allows you to specify custom actions for any of the standard deployment scenarios: install, update, repair, or uninstall. For example, this is useful for applications that bundle a 3rd party redistributable component.\n\nDon't get too excited about this... User must elevate to install",
                SchemaSource = "Restricted"
            });


            // The Restricted counterpart of the UAP_2 spatialPerception row, with a different Name
            // and list.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "backgroundSpatialPerception",
                DisplayNameInAppInstaller = "Background Spatial Perception",
                Description = "The backgroundSpatialPerception RESTRICTED capability allows an application to access the movement of the user's head, hands, motion controllers, and other tracked objects while the app is running in the background.",
                SchemaSource = "Restricted"
            });

            // Labelled unknown like the rows added at load, but this is a catalog row. A manifest
            // naming previewHfx ticks it instead of creating another.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "previewHfx",
                DisplayNameInAppInstaller = "unknown",
                Description = "This capability was detected in the Microsoft.Microsoft3DViewer package.  We throught it might be useful, although no documentation for it exists.",
                SchemaSource = "Restricted"
            });


            // Also labelled unknown. Because it is in the catalog, a Rescap entry named uiAccess
            // ticks this row rather than adding a duplicate.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "uiAccess",
                DisplayNameInAppInstaller = "unknown",
                Description = "This capability was detected in a GitHub issue post, although no documentation for it exists. May be needed for processes with an internal/external manifest with uiAccess = true. Note: Process might need to start with native path VFS'd to WindowsApps.",
                SchemaSource = "Restricted"
            });

            // The last catalog row. After it, UpdateSetupFromManifest may append rows for unknown
            // names. uiAccess and uiAutomation share only a prefix, so each is matched separately.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = false,
                Name = "uiAutomation",
                DisplayNameInAppInstaller = "UI Automation",
                Description = "This capability allows a UI automation client, such as Narrator, to connect to a UI Automation server or provider. This capability is required to use some APIs in the Windows.Xbox.Media.Capture.Broadcaster namespace. Is related to UIAccess?\n\nThis capability is required to use some APIs in the Windows.Xbox.Media.Capture.Broadcaster namespace.",
                SchemaSource = "Restricted"
            });



        }

        /// <summary>
        /// Appends a ticked row for a name the manifest declares but the catalog lacks. It is
        /// called for both the Rescap and the Wincap lists, and schemaSource is stored as given:
        /// "Restricted" or "Wincap", both labels the checkbox handlers' switches list.
        /// </summary>
        private void Add_Capability_Restricted(string name, string schemaSource)
        {
            // The row is appended after the catalog, but it still appears in name order because of
            // the view's sort.
            this.CapsClassList.Add(new CapsClass()
            {
                Enabled = true,
                Name = name,
                DisplayNameInAppInstaller = "unknown",
                Description = "",
                SchemaSource = schemaSource
            });
        }




        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Stretches the description column to fill the width left over by the first two columns,
        /// since horizontal scrolling is disabled on the ListView. Those two columns count as at
        /// least 300 wide. With 220 + 180 = 400 and a new width of 1000, the description column
        /// gets 600. With 100 + 150 = 250, the floor applies and it gets 1000 − 300 = 700. When the
        /// new width is not larger than that sum, the column keeps its previous width. The grid
        /// must keep at least three columns, with the description column at index 2.
        /// </summary>
        private void CapabilitiesView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The empty catch absorbs any failure here, such as a missing column, so resizing
            // never raises out of the handler.
            try
            {

                //If the width changes, determine the new width of the last column
                if (e.WidthChanged)
                {
                    //Determine the width of the other two columns
                    double sumColumnWidth = CapabilitiesGridView.Columns[0].ActualWidth + CapabilitiesGridView.Columns[1].ActualWidth;
                    //Set a reasonable mimimum
                    if (sumColumnWidth < 300)
                        sumColumnWidth = 300;
                    //Ensure the size is larger than the others
                    if (e.NewSize.Width > sumColumnWidth)
                    {
                        //Set the width to fill the space
                        CapabilitiesGridView.Columns[2].Width = e.NewSize.Width - sumColumnWidth;
                    }
                }
            }
            catch
            {

            }

        } //        private void CapabilitiesView_SizeChanged

    }
}
