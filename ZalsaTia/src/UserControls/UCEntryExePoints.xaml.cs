using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Windows.Controls.Primitives;
using System.Runtime.Serialization.Json;

using RepackageMsix;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCEntryExePoints.xaml
    /// </summary>
    public partial class UCEntryExePoints : UserControl
    {
        private RepackageMsix.RepackageMsix Current_RepackageMsix;

        public UCEntryExePoints(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            // With no package or no analysis the list is left empty and a line goes to the event
            // log, so the view can still be shown.
            if (Current_RepackageMsix == null || Current_RepackageMsix.analysis == null)
            {
                RepackageMsix.RepackageMsix.DumpToEventlog(RepackageMsix.RepackageMsix.logtype.Default, "Display Phase: UCEntryExePoints called with NULL analysis.", (int)RepackageMsix.RepackageMsix.TMEventIDs.GeneralError);
                EntryPointOverView.Items.Clear();
            }
            else
            { 
                // The list binds to the analysis list itself, so it shows that list's items rather
                // than a copy of them.
                EntryPointOverView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList;
            }
        }
 

        /// <summary>
        /// User control is being resized.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        /// <summary>
        /// Nothing in the markup shown attaches this handler; it assumes the sender is a
        /// UserControl and sizes the list from that control's size.
        /// </summary>
        private void EntryPointOverView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                UserControl mysender = (sender as UserControl);
                double newheight = mysender.ActualHeight;
                double newwidth = mysender.ActualWidth;

                // Takes 58 from the height and 20 from the width only when the size is larger than
                // that, so neither goes negative; a height of 300 gives 242.
                if (newheight > 58) newheight -= 58; if (newwidth > 20) newwidth -= 20;

                EntryPointOverView.Height = newheight;
                EntryPointOverView.Width = newwidth;

                return;
            }
            catch
            {
                // ignored
            }
        }
    }

    /// <summary>
    /// Describes one package dependency, whether it is already in the manifest or only found as a
    /// candidate.
    /// </summary>
    public class PossibleDependencyItem
    {
        public string Name { get; set; }        // The 'name' of the dependency. Like: Microsoft.VCLibs.140.00.Debug
        public string Publisher { get; set; }   // The 'publisher'. Like: CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US
        public bool InManifest { get; set; }    // Is this dependency in the manifest, or only identified as a potential
        public string MinVersion { get; set; }  // Version to search/install, like: 14.0.24217.0
        public string Architecture { get; set; }    // Like: x64

        public bool NotPossibleCurrently { get; set; }    // Is this dependency publically available

        // just to convert to a strings
        public string GetInManifest => InManifest.ToString();
        /// <summary>
        /// Unlike GetInManifest, this returns the bool itself, not a string.
        /// </summary>
        public bool GetNotPossibleCurrently => NotPossibleCurrently;
    }
}
