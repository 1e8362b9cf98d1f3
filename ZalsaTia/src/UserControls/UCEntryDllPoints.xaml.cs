/*
 * Shows the package's analysed shell-extension candidates in a list and writes checkbox changes
 * straight back into the loaded manifest model. The constructor keeps the RepackageMsix instance
 * and binds the list to analysis.AnalyzedPotentialShellExtensionsList, and a size handler fits
 * that list to the control. Eight click handlers take the clicked row's bound object and walk
 * every application's uap extensions of category windows.fileTypeAssociation. On each desktop
 * property or preview handler whose Clsid matches the row's Clsid without regard to letter case,
 * they copy the checkbox's IsChecked into one flag. No state is kept besides the package
 * reference, so the edits exist only on the manifest object it holds.
 */
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Rescap;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCEntryDllPoints.xaml
    /// </summary>
    public partial class UCEntryDllPoints : UserControl
    {
        /// <summary>
        /// The click handlers edit this object's appxmanifest model directly; the control keeps
        /// nothing else between clicks.
        /// </summary>
        RepackageMsix.RepackageMsix Current_RepackageMsix;
        /// <summary>
        /// currentpkg and its analysis are both dereferenced at once, so neither may be null.
        /// </summary>
        public UCEntryDllPoints(RepackageMsix.RepackageMsix currentpkg)
        {
            // Must run first, because EntryPointDllOverView exists only after the XAML has been
            // loaded.
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            // Binds to the analysis list itself, not a snapshot; its items become the rows'
            // DataContext objects that the click handlers read their Clsid from.
            EntryPointDllOverView.ItemsSource = currentpkg.analysis.AnalyzedPotentialShellExtensionsList;
        }
        /// <summary>
        /// Left empty; all sizing is done in EntryPointOverView_SizeChanged.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Fits the list to the control after a resize. The sender is read as a UserControl, so
        /// this does work only when the event comes from the control itself; any other sender makes
        /// ucs null.
        /// </summary>
        private void EntryPointOverView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any exception, such as the null ucs above, is swallowed, and the list then keeps its
            // previous size.
            try
            {
                // Get your variables
                UserControl ucs = sender as UserControl;
                // ActualHeight and ActualWidth are the rendered sizes after layout, not the
                // requested Height and Width.
                double ucshieght = ucs.ActualHeight;
                double ucswidth = ucs.ActualWidth;

                // Adjust them to accommodate window chrome variances and margins.
                if (ucshieght > 58)
                    ucshieght = ucshieght - 58; // To reflect the top and bottom of the chrome and bottom margin.
                // Margins are taken off only when the size exceeds them, so results never go
                // negative. Example: a 600 by 400 control gives a 580 by 342 list, while a control
                // 15 wide gives a list 15 wide.
                if (ucswidth > 20)
                    ucswidth = ucswidth - 20; // To reflect the left and right margins of the control

                // Explicit sizes replace whatever the XAML set, on every resize.
                EntryPointDllOverView.Height = ucshieght;
                EntryPointDllOverView.Width = ucswidth;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles the property handler share-deny-none checkbox. All eight click handlers follow
        /// this walk; only the row type, the handler slot and the flag differ.
        /// </summary>
        private void PropertyHandler_EnableShareDenyNone_Click(object sender, RoutedEventArgs e)
        {
            // The row's DataContext is read as ManifestFtaShellEx_IconHandler; only its Clsid is
            // used, as the key for finding matching manifest entries, and the comparison below
            // needs it non-null.
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_IconHandler;
            // With no applications element there is nothing to update, and the click changes only
            // the checkbox.
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                // No loop breaks early, so every association in every application that points at
                // this Clsid gets the same flag.
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    // Applications without an extensions element are skipped.
                    if (ath.Extensions != null)
                    {
                        // Only the uap extension list is walked; other extension lists are left
                        // untouched.
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            // The category match is exact and case-sensitive; only these
                            // extensions carry the association list read below.
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                // An association extension without a list is skipped.
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        // An association with no desktop property handler is
                                        // skipped.
                                        if (ntype.Desktop2_DesktopPropertyHandler != null)
                                        {
                                            // Both CLSIDs are lower-cased first, so an upper-case
                                            // entry in the manifest still matches a lower-case
                                            // row, while braces and digits must agree exactly.
                                            if (ntype.Desktop2_DesktopPropertyHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // IsChecked is a nullable bool, so an indeterminate
                                                // three-state box writes null. The value read is the
                                                // one after the click, because WPF toggles the box
                                                // before raising Click.
                                                ntype.Desktop2_DesktopPropertyHandler.EnableShareDenyNone = (sender as System.Windows.Controls.CheckBox).IsChecked;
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

        /// <summary>
        /// Same walk, setting the property handler's EnableShareDenyWrite flag.
        /// </summary>
        private void PropertyHandler_ShareDenyWrite_Click(object sender, RoutedEventArgs e)
        {
            // Read as ManifestFtaShellEx_IconHandler again; only the Clsid is used.
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_IconHandler;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (ath.Extensions != null)
                    {
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        if (ntype.Desktop2_DesktopPropertyHandler != null)
                                        {
                                            // Matching is on Clsid alone, so two file types
                                            // sharing one property handler both change.
                                            if (ntype.Desktop2_DesktopPropertyHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // Only this flag changes; the handler's other three
                                                // flags keep their values.
                                                ntype.Desktop2_DesktopPropertyHandler.EnableShareDenyWrite = (sender as System.Windows.Controls.CheckBox).IsChecked;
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

        /// <summary>
        /// Same walk, setting the property handler's NoOplock flag.
        /// </summary>
        private void PropertyHandler_NoOplock_Click(object sender, RoutedEventArgs e)
        {
            // The row's Clsid identifies the handler; the checkbox's own state supplies the value.
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_IconHandler;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (ath.Extensions != null)
                    {
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        if (ntype.Desktop2_DesktopPropertyHandler != null)
                                        {
                                            // Letter case of either CLSID does not affect the
                                            // match.
                                            if (ntype.Desktop2_DesktopPropertyHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // Writes the checkbox state, null included, into
                                                // NoOplock on each match.
                                                ntype.Desktop2_DesktopPropertyHandler.NoOplock = (sender as System.Windows.Controls.CheckBox).IsChecked;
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

        /// <summary>
        /// Same walk, setting the property handler's ManualSafeSave flag.
        /// </summary>
        private void PropertyHandler_ManualSafeSave_Click(object sender, RoutedEventArgs e)
        {
            // The row object is not modified; only the manifest entries are.
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_IconHandler;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (ath.Extensions != null)
                    {
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        if (ntype.Desktop2_DesktopPropertyHandler != null)
                                        {
                                            // Every matching association is updated, not just the
                                            // first.
                                            if (ntype.Desktop2_DesktopPropertyHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // Writes the checkbox state into ManualSafeSave on
                                                // each match.
                                                ntype.Desktop2_DesktopPropertyHandler.ManualSafeSave = (sender as System.Windows.Controls.CheckBox).IsChecked;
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

        /// <summary>
        /// The preview handler checkboxes bind to ManifestFtaShellEx_PreviewHandler_EntryPoint rows
        /// and edit Desktop2_DesktopPreviewHandler instead; the walk is otherwise unchanged.
        /// </summary>
        private void PreviewHandler_EnableShareDenyNone_Click(object sender, RoutedEventArgs e)
        {
            // The Clsid of this preview-handler row is the key matched below.
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_PreviewHandler_EntryPoint;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (ath.Extensions != null)
                    {
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        // Associations that have only a property handler are
                                        // skipped here, just as the property handler clicks skip
                                        // those that have only a preview handler.
                                        if (ntype.Desktop2_DesktopPreviewHandler != null)
                                        {
                                            // The same lower-cased comparison, now against the
                                            // preview handler's Clsid.
                                            if (ntype.Desktop2_DesktopPreviewHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // Writes the checkbox state into the preview
                                                // handler's EnableShareDenyNone.
                                                ntype.Desktop2_DesktopPreviewHandler.EnableShareDenyNone = (sender as System.Windows.Controls.CheckBox).IsChecked;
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

        /// <summary>
        /// Same walk, setting the preview handler's EnableShareDenyWrite flag.
        /// </summary>
        private void PreviewHandler_EnableShareDenyWrite_Click(object sender, RoutedEventArgs e)
        {
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_PreviewHandler_EntryPoint;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (ath.Extensions != null)
                    {
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        if (ntype.Desktop2_DesktopPreviewHandler != null)
                                        {
                                            if (ntype.Desktop2_DesktopPreviewHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // Other preview handler flags on the same entry keep
                                                // their values.
                                                ntype.Desktop2_DesktopPreviewHandler.EnableShareDenyWrite = (sender as System.Windows.Controls.CheckBox).IsChecked;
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

        /// <summary>
        /// Same walk, setting the preview handler's NoOplock flag.
        /// </summary>
        private void PreviewHandler_NoOplock_Click(object sender, RoutedEventArgs e)
        {
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_PreviewHandler_EntryPoint;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (ath.Extensions != null)
                    {
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        if (ntype.Desktop2_DesktopPreviewHandler != null)
                                        {
                                            if (ntype.Desktop2_DesktopPreviewHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // Writes the checkbox state into NoOplock on every
                                                // matching preview handler.
                                                ntype.Desktop2_DesktopPreviewHandler.NoOplock = (sender as System.Windows.Controls.CheckBox).IsChecked;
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

        /// <summary>
        /// Same walk, setting the preview handler's ManualSafeSave flag.
        /// </summary>
        private void PreviewHandler_ManualSafeSave_Click(object sender, RoutedEventArgs e)
        {
            var mat = (sender as System.Windows.Controls.CheckBox).DataContext as ManifestFtaShellEx_PreviewHandler_EntryPoint;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application ath in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (ath.Extensions != null)
                    {
                        foreach (RepackageMsix.IPackage.Uap.ApplicationExtension atext in ath.Extensions.Uap_ExtensionsList)
                        {
                            if (atext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (atext.Uap_FileTypeAssociationList != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation ntype in atext.Uap_FileTypeAssociationList)
                                    {
                                        if (ntype.Desktop2_DesktopPreviewHandler != null)
                                        {
                                            if (ntype.Desktop2_DesktopPreviewHandler.Clsid.ToLower().Equals(mat.Clsid.ToLower()))
                                            {
                                                // Writes the checkbox state into ManualSafeSave on
                                                // every matching preview handler.
                                                ntype.Desktop2_DesktopPreviewHandler.ManualSafeSave = (sender as System.Windows.Controls.CheckBox).IsChecked;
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
