/*
 * Hosts a WPF window that takes repackaging options and applies them through ApplyChanges, either
 * synchronously from the Apply button or on a BackgroundWorker that reports progress to
 * PsfProgress. Both paths end by setting DidRequestChange and closing the window, so the caller
 * can read DidRequestChange and UsedDebug afterwards.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.Net.WebRequestMethods;
using PsfJson;
using System.Windows.Shapes;
using ZalsaTia.UserControls;
using System.IO.Packaging;
using System.Windows.Threading;
using Path = System.IO.Path;
using System.Runtime.Versioning;
using System.Windows.Controls.Primitives;
using System.IO.Compression;








namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for PsfEditor.xaml
    /// </summary>
    public partial class PsfEditor : Window
    {
        public PsfEditor(RepackageMsix.RepackageMsix Current_RepackageMsix, bool UseDebug, bool CfgDoNotChangePackageMinVersion, bool CfgDoNotAddVCRuntimes, bool CfgAutoDisableShortcutsToDesktop)
        {
            InitializeComponent();
            // These two calls run before the fields below are assigned, so during them
            // _Current_RepackageMsix is still null and the option flags still hold their initial
            // values.
            SetInitialVisibilitiesAndEnables();
            SetInitialValues();
            _Current_RepackageMsix = Current_RepackageMsix;
            _UseDebug = UseDebug;
            DoNotChangePackageMinVersion = CfgDoNotChangePackageMinVersion;
            DoNotAddVcRuntimes |= CfgDoNotAddVCRuntimes;
            AutoDisableShortcutsToDesktop = CfgAutoDisableShortcutsToDesktop;
        }
        /// <summary>
        /// The initial true only lasts until the constructor assigns it.
        /// </summary>
        bool AutoDisableShortcutsToDesktop = true; // default
        string ExecutingAssemblyFolder = AppDomain.CurrentDomain.BaseDirectory;

        private RepackageMsix.RepackageMsix? _Current_RepackageMsix;
        private bool _UseDebug;

        private bool DoNotChangePackageMinVersion;
        private bool DoNotAddVcRuntimes;
        public bool DidRequestChange;

        private RepackageMsix.IPackage.Foundation.Application? manApp_FtaCom;

        public bool UsedDebug { get { return _UseDebug; } }

        private void Button_Click_Apply(object sender, RoutedEventArgs ems)
        {
            // The wait cursor covers the synchronous ApplyChanges call, which blocks the UI thread
            // until it returns; this path always passes AutoFixStage.None.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            ApplyChanges(ZalsaTia.UserControls.AutoFixStage.None);
            System.Windows.Input.Mouse.OverrideCursor = null;
            DidRequestChange = true;
            this.Close();
        }



        /// <summary>
        /// Set back to null when the run completes.
        /// </summary>
        private BackgroundWorker? backgroundWorkerApplyPsf;
        private void ApplyPsf_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.CurrentThread.Name = "ApplyPsf";
            // Argument must be a boxed AutoFixStage given to RunWorkerAsync; the cast throws if it
            // is null or another type.
            ApplyChanges((ZalsaTia.UserControls.AutoFixStage)e.Argument!);
        }
        private void ApplyPsf_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started it, so updating the control
            // here works when the worker was started from the UI thread.
            PsfProgress.Value = e.ProgressPercentage;
        }
        private void ApplyPsf_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PsfProgress.Visibility = Visibility.Hidden;
            // The worker reference and cursor override are cleared, then the window closes the
            // same way as after the Apply button.
            backgroundWorkerApplyPsf = null;

            System.Windows.Input.Mouse.OverrideCursor = null;
            DidRequestChange = true;
            this.Close();
        }
    }
}
