/*
 * Adds runtime and tracing DLLs to the package being repackaged, reorganises its manifest
 * applications, and wires the option checkboxes of the PSF editor window to their configuration
 * panels. The injection methods call InjectToSystemX86, InjectToSystemX64 or InjectThis for each
 * file, and they record every non-empty result as a FileInjection detail under the fix element
 * passed in. AddPsfFtaComAsApplication returns an existing or new PsfFtaCom application in the
 * manifest held by _Current_RepackageMsix. PsfFtaCom_MoveExistingFTAsAndCom then calls
 * FindMoveNextFtaCom repeatedly to shift file-type, COM and shell-extension extensions from the
 * other applications onto that one. The checkbox handlers mostly toggle panels through
 * EnableBorder, while UpdateForDebugBuild sets the _UseDebug field that ApplyTraceFriends reads
 * when it builds source paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using PsfJson;
using RepackageMsix;
using ZalsaTia.UserControls;
using RepackageMsix.Statics;
using static RepackageMsix.Statics.StaticClass;

namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for PsfEditor.xaml
    /// </summary>
    public partial class PsfEditor : Window
    {
        /// <summary>
        /// Injects the C and C++ runtime DLLs named in psfNames into both the 32-bit and the 64-bit
        /// system folders of the package, and records each one in the analysis report under el_Fix.
        /// The _UseDebug parameter hides the field of the same name, so the caller decides which
        /// debug choice applies here. The debug and release sets are independent: with _UseDebug
        /// true and DoNotAddVcRuntimes false, all four blocks run, giving 5 + 6 + 4 + 5 = 20
        /// injection calls and at most 20 FileInjection details.
        /// </summary>
        void ApplyMsvcpVcr(bool _UseDebug, PsfNames psfNames, XmlElement el_Fix)
        {

            // The debug runtimes are added on top of the release ones handled further down, not
            // instead of them. The 32-bit debug set has five files and the 64-bit set has six,
            // because the vcruntime140_1 debug file is injected only for 64-bit.
            if (_UseDebug)
            {

                //32 bit debug
                string injectedMsvcp140_32 = InjectToSystemX86(psfNames.Msvcp140d_Name, psfNames.SourceMsvcp140d__32);
                // A null or empty string from the injector counts as nothing injected, so no
                // report entry is written; the same test guards every injection below, and a
                // skipped one does not stop the later ones.
                if ((injectedMsvcp140_32 != null) && (injectedMsvcp140_32.Length > 0))
                {
                    // Each successful injection becomes one child detail named FileInjection under
                    // el_Fix, holding the string the injector returned.
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_32
                                    );
                }

                string injectedMsvcp140_1_32 = InjectToSystemX86(psfNames.Msvcp140_1d_Name, psfNames.SourceMsvcp140_1d__32);
                if ((injectedMsvcp140_1_32 != null) && (injectedMsvcp140_1_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_1_32
                                    );
                }

                string injectedMsvcp140_2_32 = InjectToSystemX86(psfNames.Msvcp140_2d_Name, psfNames.SourceMsvcp140_2d__32);
                if ((injectedMsvcp140_2_32 != null) && (injectedMsvcp140_2_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_2_32
                                    );
                }

                string injectedVcruntime140_32 = InjectToSystemX86(psfNames.Vcruntime140d_Name, psfNames.SourceVcruntime140d__32);
                if ((injectedVcruntime140_32 != null) && (injectedVcruntime140_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedVcruntime140_32
                                    );
                }

                // ucrtbased belongs to the 32-bit debug set, whereas the 32-bit release block
                // below adds no ucrtbase file at all.
                string injectedUcrtbase_32 = InjectToSystemX86(psfNames.Ucrtbased_Name, psfNames.SourceUcrtbased__32);
                if ((injectedUcrtbase_32 != null) && (injectedUcrtbase_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedUcrtbase_32
                                    );
                }

                //64 bit debug
                string injectedMsvcp140_64 = InjectToSystemX64(psfNames.Msvcp140d_Name, psfNames.SourceMsvcp140d__64);
                // The 64-bit debug block mirrors the 32-bit one using InjectToSystemX64 and the
                // __64 source paths, so each shared file name is placed once per bitness.
                if ((injectedMsvcp140_64 != null) && (injectedMsvcp140_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_64
                                    );
                }

                string injectedMsvcp140_1_64 = InjectToSystemX64(psfNames.Msvcp140_1d_Name, psfNames.SourceMsvcp140_1d__64);
                if ((injectedMsvcp140_1_64 != null) && (injectedMsvcp140_1_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_1_64
                                    );
                }

                string injectedMsvcp140_2_64 = InjectToSystemX64(psfNames.Msvcp140_2d_Name, psfNames.SourceMsvcp140_2d__64);
                if ((injectedMsvcp140_2_64 != null) && (injectedMsvcp140_2_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_2_64
                                    );
                }

                string injectedVcruntime140_64 = InjectToSystemX64(psfNames.Vcruntime140d_Name, psfNames.SourceVcruntime140d__64);
                if ((injectedVcruntime140_64 != null) && (injectedVcruntime140_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedVcruntime140_64
                                    );
                }

                // Only the 64-bit sets include the vcruntime140_1 variants; neither the debug nor
                // the release 32-bit block has a counterpart.
                string injectedVcruntime140_1_64 = InjectToSystemX64(psfNames.Vcruntime140_1d_Name, psfNames.SourceVcruntime140_1d__64);
                if ((injectedVcruntime140_1_64 != null) && (injectedVcruntime140_1_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedVcruntime140_1_64
                                    );
                }

                string injectedUcrtbase_64 = InjectToSystemX64(psfNames.Ucrtbased_Name, psfNames.SourceUcrtbased__64);
                if ((injectedUcrtbase_64 != null) && (injectedUcrtbase_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedUcrtbase_64
                                    );
                }



            }

            // The release runtimes depend only on DoNotAddVcRuntimes and run whatever the debug
            // choice is. Setting that flag to true skips all nine release injections (four 32-bit,
            // five 64-bit) but leaves the debug ones in place.
            if (DoNotAddVcRuntimes == false)
            {

                //32 bit release
                string injectedMsvcp140_32 = InjectToSystemX86(psfNames.Msvcp140_Name, psfNames.SourceMsvcp140__32);
                // The release pairs follow the debug pattern without the d suffix, for example
                // Msvcp140_Name with SourceMsvcp140__32.
                if ((injectedMsvcp140_32 != null) && (injectedMsvcp140_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_32
                                    );
                }

                string injectedMsvcp140_1_32 = InjectToSystemX86(psfNames.Msvcp140_1_Name, psfNames.SourceMsvcp140_1__32);
                if ((injectedMsvcp140_1_32 != null) && (injectedMsvcp140_1_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_1_32
                                    );
                }

                string injectedMsvcp140_2_32 = InjectToSystemX86(psfNames.Msvcp140_2_Name, psfNames.SourceMsvcp140_2__32);
                if ((injectedMsvcp140_2_32 != null) && (injectedMsvcp140_2_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_2_32
                                    );
                }

                // The 32-bit release set ends here with four files.
                string injectedVcruntime140_32 = InjectToSystemX86(psfNames.Vcruntime140_Name, psfNames.SourceVcruntime140__32);
                if ((injectedVcruntime140_32 != null) && (injectedVcruntime140_32.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedVcruntime140_32
                                    );
                }


                //64 bit release
                string injectedMsvcp140_64 = InjectToSystemX64(psfNames.Msvcp140_Name, psfNames.SourceMsvcp140__64);
                if ((injectedMsvcp140_64 != null) && (injectedMsvcp140_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_64
                                    );
                }

                string injectedMsvcp140_1_64 = InjectToSystemX64(psfNames.Msvcp140_1_Name, psfNames.SourceMsvcp140_1__64);
                if ((injectedMsvcp140_1_64 != null) && (injectedMsvcp140_1_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_1_64
                                    );
                }

                string injectedMsvcp140_2_64 = InjectToSystemX64(psfNames.Msvcp140_2_Name, psfNames.SourceMsvcp140_2__64);
                if ((injectedMsvcp140_2_64 != null) && (injectedMsvcp140_2_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedMsvcp140_2_64
                                    );
                }

                string injectedVcruntime140_64 = InjectToSystemX64(psfNames.Vcruntime140_Name, psfNames.SourceVcruntime140__64);
                if ((injectedVcruntime140_64 != null) && (injectedVcruntime140_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedVcruntime140_64
                                    );
                }

                // As in the debug block, vcruntime140_1 goes only into the 64-bit system folder.
                string injectedVcruntime140_1_64 = InjectToSystemX64(psfNames.Vcruntime140_1_Name, psfNames.SourceVcruntime140_1__64);
                if ((injectedVcruntime140_1_64 != null) && (injectedVcruntime140_1_64.Length > 0))
                {
                    _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                    el_Fix: el_Fix,
                                    detailElementName: "FileInjection",
                                    fixDetail: injectedVcruntime140_1_64
                                    );
                }


            }


        }

        /// <summary>
        /// Injects the tracing helper DLLs stored beside this executable into the package, and
        /// records each non-empty result under el_Fix. Source paths come from FormPsfSourceFilename
        /// with the _UseDebug field, so whatever UpdateForDebugBuild last set decides which build's
        /// files are used. Eight injections are attempted: three through InjectToSystemX86, two
        /// through InjectToSystemX64 and three through InjectThis.
        /// </summary>
        void ApplyTraceFriends(XmlElement el_Fix)
        {
            // These bare file names serve both as the injected file names and as the last segment
            // of each source path built below.
            string kernelTraceControlName = "KernelTraceControl.dll";
            string kernelTraceControlWin61Name = "KernelTraceControl.Win61.dll";
            string fastSerializationName = "Microsoft.Diagnostics.FastSerialization.dll";
            string traceEventName = "Microsoft.Diagnostics.Tracing.TraceEvent.dll";
            string msdia140Name = "msdia140.dll";
            string osExtensionsName = "OsExtensions.dll";

            // Each source path is an architecture folder prefix plus the bare name, resolved from
            // ExecutingAssemblyFolder; for example, "win32\\" + kernelTraceControlName gives
            // win32\KernelTraceControl.dll as the relative part.
            string kernelTraceControl_32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "win32\\" + kernelTraceControlName);
            string kernelTraceControl_64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "amd64\\" + kernelTraceControlName);
            string kernelTraceControlWin61_32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "win32\\" + kernelTraceControlWin61Name);
            // The 64-bit source for kernelTraceControlWin61Name is built from this folder prefix, unlike the "amd64\\"
            // prefix used for the other 64-bit files.
            string kernelTraceControlWin61_64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "amd642\\" + kernelTraceControlWin61Name);
            string microsoftDiagnosticsFastSerialization_32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "win32\\" + fastSerializationName);
            // fastSerializationName, traceEventName and osExtensionsName come only from the 32-bit folder. Below they go through
            // InjectThis rather than a bitness-specific injector.
            string microsoftDiagnosticsTracingTraceEvent_32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "win32\\" + traceEventName);
            // msdia140 has both a win32 and an amd64 source, and it is injected once for each
            // bitness below.
            string msdia140_32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "win32\\" + msdia140Name);
            string msdia140_64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "amd64\\" + msdia140Name);
            string osExtensions_32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "win32\\" + osExtensionsName);

            //32
            string injectedKernelTraceControl_32 = InjectToSystemX86(kernelTraceControlName, kernelTraceControl_32);
            // The same null-or-empty test as elsewhere applies: a missing result only skips the
            // report entry.
            if ((injectedKernelTraceControl_32 != null) && (injectedKernelTraceControl_32.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedKernelTraceControl_32
                                );
            }

            //64
            string injectedKernelTraceControl_64 = InjectToSystemX64(kernelTraceControlName, kernelTraceControl_64);
            if ((injectedKernelTraceControl_64 != null) && (injectedKernelTraceControl_64.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedKernelTraceControl_64
                                );
            }

            //32
            string injectedKernelTraceControlWin61_32 = InjectToSystemX86(kernelTraceControlWin61Name, kernelTraceControlWin61_32);
            if ((injectedKernelTraceControlWin61_32 != null) && (injectedKernelTraceControlWin61_32.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedKernelTraceControlWin61_32
                                );
            }

            //32
            string injectedFastSerialization_32 = InjectThis(fastSerializationName, microsoftDiagnosticsFastSerialization_32);
            if ((injectedFastSerialization_32 != null) && (injectedFastSerialization_32.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedFastSerialization_32
                                );
            }

            //32
            string injectedTraceEvent_32 = InjectThis(traceEventName, microsoftDiagnosticsTracingTraceEvent_32);
            if ((injectedTraceEvent_32 != null) && (injectedTraceEvent_32.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedTraceEvent_32
                                );
            }

            //32
            string injectedMsdia140_32 = InjectToSystemX86(msdia140Name, msdia140_32);
            if ((injectedMsdia140_32 != null) && (injectedMsdia140_32.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedMsdia140_32
                                );
            }

            //64
            string injectedMsdia140_64 = InjectToSystemX64(msdia140Name, msdia140_64);
            if ((injectedMsdia140_64 != null) && (injectedMsdia140_64.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedMsdia140_64
                                );
            }

            //32
            string injectedOsExtensions_32 = InjectThis(osExtensionsName, osExtensions_32);
            if ((injectedOsExtensions_32 != null) && (injectedOsExtensions_32.Length > 0))
            {
                _Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                el_Fix: el_Fix,
                                detailElementName: "FileInjection",
                                fixDetail: injectedOsExtensions_32
                                );
            }


        }

        /// <summary>
        /// Checking UseVFSRef locks the folder choice to all known folders. The AppData Roaming and
        /// Local options are disabled, and FRF_IsAllKnownFolders is forced on and greyed out so
        /// that it cannot be cleared while this option is set.
        /// </summary>
        private void UseVFSRef_Checked(object sender, RoutedEventArgs e)
        {
            // The null checks let the handler run before the named controls exist, as when a
            // Checked event is raised while the window's XAML is still loading.
            if (FRF_IsAppDataRoaming != null)
            {
                FRF_IsAppDataRoaming.IsEnabled = false;
            }

            if (FRF_IsAppDataLocal != null)
            {
                FRF_IsAppDataLocal.IsEnabled = false;
            }

            if (FRF_IsAllKnownFolders != null)
            {
                // IsChecked is set before the control is disabled, so the forced value is in place
                // even though the user can no longer change it.
                FRF_IsAllKnownFolders.IsChecked = true;
                FRF_IsAllKnownFolders.IsEnabled = false;
            }

        }
        /// <summary>
        /// Unchecking re-enables the three folder options but leaves FRF_IsAllKnownFolders checked,
        /// so the user has to clear it by hand to get a narrower choice.
        /// </summary>
        private void UseVFSRef_Unchecked(object sender, RoutedEventArgs e)
        {
            if (FRF_IsAppDataRoaming != null)
            {
                FRF_IsAppDataRoaming.IsEnabled = true;
            }

            if (FRF_IsAppDataLocal != null)
            {
                FRF_IsAppDataLocal.IsEnabled = true;
            }

            if (FRF_IsAllKnownFolders != null)
            {
                FRF_IsAllKnownFolders.IsEnabled = true;
            }

        }

        private void ApplyAllBitness_Checked(object sender, RoutedEventArgs e)
        {


        }

        private void ApplyAllBitness_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// UpdateForDebugBuild reads IsChecked itself rather than assuming a checked box, so
        /// calling it after any change of the box gives the matching state.
        /// </summary>
        private void UsePsfDebugBuild_Checked(object sender, RoutedEventArgs e)
        {
            UpdateForDebugBuild();
        }

        /// <summary>
        /// Syncs _UseDebug and the wait-for-debugger controls with UsePsfDebugBuild. IsChecked is a
        /// nullable bool and the test is against false, so only an explicit false takes the release
        /// path; an indeterminate null falls into the else branch and turns debug on.
        /// </summary>
        void UpdateForDebugBuild()
        {
            if (UsePsfDebugBuild.IsChecked == false)
            {
                // Clearing _UseDebug changes which source files FormPsfSourceFilename resolves the
                // next time ApplyTraceFriends runs.
                _UseDebug = false;
                // Both wait-for-debugger options are disabled, and the tooltips and description
                // text explain that they need the debug build.
                LauncherWaitForDebug.IsEnabled = false;
                LauncherWaitForDebug.ToolTip = "Only available when using the debug build.";

                InjectWaitForDebugger.IsEnabled = false;
                InjectWaitForDebugger.ToolTip = "Only available when using the debug build.";
                WFD_TextDescription.Text = "Only available when using the debug build.";
            }
            else
            {
                // Selecting the debug build re-enables both wait-for-debugger controls and
                // replaces the description text.
                _UseDebug = true;
                LauncherWaitForDebug.IsEnabled = true;

                InjectWaitForDebugger.IsEnabled = true;
                WFD_TextDescription.Text = "No configuration necessary.";
            }
        }

        /// <summary>
        /// Toggling UsePsfLaunch enables or disables the whole PsfLaunchConfig panel through
        /// EnableBorder.
        /// </summary>
        private void UsePsfLaunch_Checked(object sender, RoutedEventArgs e)
        {
            SetPsfLaunchConfigItemEnablement(true);
        }
        private void UsePsfLaunch_Unchecked(object sender, RoutedEventArgs e)
        {
            SetPsfLaunchConfigItemEnablement(false);
        }

        private void SetPsfLaunchConfigItemEnablement(bool doEnable)
        {
            EnableBorder(PsfLaunchConfig, doEnable);
        }

        private void UseNativeLaunch_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void UseNativeLaunch_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void LauncherPreventMultipleInstances_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void LauncherPreventMultipleInstances_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void LauncherTerminateChildren_Checked(object sender, RoutedEventArgs e)
        {

        }
        private void LauncherTerminateChildren_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The FTA/COM panel follows the UsePsfFtaCom box in the same way that the launch panel
        /// follows UsePsfLaunch.
        /// </summary>
        private void UsePsfFtaCom_Checked(object sender, RoutedEventArgs e)
        {
            SetPsfFtaComConfigItemEnablement(true);
        }
        private void UsePsfFtaCom_Unchecked(object sender, RoutedEventArgs e)
        {
            SetPsfFtaComConfigItemEnablement(false);
        }

        private void SetPsfFtaComConfigItemEnablement(bool doEnable)
        {
            EnableBorder(PsfFtaComConfig, doEnable);
        }

        /// <summary>
        /// Finds or adds the PsfFtaCom application in the manifest and returns it. An existing
        /// application whose Executable contains psfftacom in any letter case is returned at once,
        /// so a second call adds no duplicate entry. Otherwise, the 64-bit PsfFtaCom source is
        /// copied into the temp folder under a package-specific name and registered as an
        /// ingredient. A new full-trust application pointing at that file is then built, given
        /// visual elements and added to the manifest application list.
        /// </summary>
        RepackageMsix.IPackage.Foundation.Application AddPsfFtaComAsApplication(PsfNames psfNames)
        {
            string destJsonFilename;
            if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (RepackageMsix.IPackage.Foundation.Application manApp_Work in _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    // ToLower makes the match case-insensitive, so PsfFtaCom64.exe and
                    // psfftacom32.exe both match. The test is a substring search, so a folder
                    // prefix on the executable still matches.
                    if (manApp_Work.Executable.ToLower().Contains("psfftacom"))
                    {
                        return manApp_Work;
                    }

                }
            }

            // The destination name is derived from the package identity name and the 64-bit
            // PsfFtaCom file name. The same string becomes the temp-folder file name and the
            // manifest Executable, and after conversion it becomes the application Id.
            destJsonFilename = StaticClass.CreateJsonIdableFilename(_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Name, psfNames.PsfFtaComName64);

            System.IO.FileInfo SourcePsfFtaCom = new System.IO.FileInfo(psfNames.SourcePsfFtaCom64);
            // If the source file is absent, nothing is copied or listed as an ingredient, yet the
            // application entry below is still created and points at destJsonFilename.
            if (SourcePsfFtaCom.Exists)
            {
                // FileInfo.CopyTo without an overwrite argument throws IOException when a file of
                // that name already exists in the temp folder.
                SourcePsfFtaCom.CopyTo(_Current_RepackageMsix.GetTempFolder() + "\\" + destJsonFilename);
                // The ingredient pairs the full temp path with the bare file name, and the bare
                // name is what the manifest Executable refers to.
                Ingredient newIngredient = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + destJsonFilename, destJsonFilename);
                _Current_RepackageMsix.ingredients.AddToList(newIngredient);
            }

            RepackageMsix.IPackage.Foundation.Application destManApp = new RepackageMsix.IPackage.Foundation.Application(null, _Current_RepackageMsix.GetTempFolder());
            // Windows.FullTrustApplication is the manifest entry point used for full-trust desktop
            // executables.
            destManApp.EntryPoint = "Windows.FullTrustApplication";
            destManApp.Executable = destJsonFilename;
            // The Id comes from destJsonFilename through ConvertNameToJsonID rather than being
            // chosen separately, so it tracks the file name.
            destManApp.Id = PsfJson.PsfJson.ConvertNameToJsonID(destJsonFilename);

            // When the manifest already has applications, the new one borrows the visual elements
            // of the first application. The uap form is preferred, and uap3 is used only when uap
            // is null. If the first application has neither, destManApp has no visual elements and
            // both naming branches below are skipped.
            if ((_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null) && (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count > 0))
            {
                if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap_VisualElementsChoice != null)
                {
                    // DeepClone leaves the first application's visual elements untouched when
                    // DisplayName, Description and AppListEntry are overwritten below.
                    destManApp.Uap_VisualElementsChoice = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap_VisualElementsChoice.DeepClone();
                }
                else if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap3_VisualElementsChoice != null)
                {
                    destManApp.Uap3_VisualElementsChoice = _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Uap3_VisualElementsChoice.DeepClone();
                }
            }
            else
            {
                // This branch also covers a collection that exists but holds no applications. The
                // Applications collection is created only when man_Applications is null, while the
                // default visual elements are built in either case.
                if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                {
                    _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new RepackageMsix.IPackage.Foundation.Applications(null, _Current_RepackageMsix.GetTempFolder());
                }

                destManApp.Uap_VisualElementsChoice = new RepackageMsix.IPackage.Uap.VisualElementsChoice(null);
                // The defaults are a transparent background and a single StoreLogo.png asset used
                // for both the 150x150 and the 44x44 logo.
                destManApp.Uap_VisualElementsChoice.BackgroundColor = "transparent";
                destManApp.Uap_VisualElementsChoice.Square150x150Logo = "Assets\\StoreLogo.png";
                destManApp.Uap_VisualElementsChoice.Square44x44Logo = "Assets\\StoreLogo.png";
            }

            if (destManApp.Uap_VisualElementsChoice != null)
            {
                // DisplayName is the file name minus its last four characters, which drops a
                // three-letter extension: a destJsonFilename of Sample.exe gives the display name
                // Sample.
                destManApp.Uap_VisualElementsChoice.DisplayName = destJsonFilename.Substring(0, destJsonFilename.Length - 4);
                destManApp.Uap_VisualElementsChoice.Description = "Launcher for FTA Shell Verbs and Dummy holder for COM";
                // AppListEntry none keeps this application out of the app list shown to users.
                destManApp.Uap_VisualElementsChoice.AppListEntry = "none";
            }
            else if (destManApp.Uap3_VisualElementsChoice != null)
            {
                // For the uap3 form, the same three values are set on its nested uap visual
                // elements object.
                destManApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = destJsonFilename.Substring(0, destJsonFilename.Length - 4);
                destManApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = "Launcher for FTA Shell Verbs and Dummy holder for COM";
                destManApp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry = "none";
            }



            // An XML comment is queued on the application's XmlCommentList to mark the entry as
            // added for FTA verbs, shell extensions and COM.
            destManApp.XmlCommentList.Add(RepackageMsix.Statics.StaticClass.FormatComment("Added PsfFtaCom64.exe for FTA Shell Verb Commands, Shell Extensions, and COM elements by ZalsaTia"));

            // The helper receives the manifest package, the new application and the temp folder,
            // and its third argument is true when the manApp_FtaCom field is already set.
            RepackageMsix.Statics.StaticClass.AddApplicationToManifestApplicationList(
                _Current_RepackageMsix.appxmanifest.IManifestPackage,
                destManApp,
                (manApp_FtaCom != null),
                _Current_RepackageMsix.GetTempFolder()
                );

            return destManApp;
        }

        /// <summary>
        /// Moves file-type, COM and shell-extension extensions from every other application onto
        /// destManApp. It creates destManApp's Extensions if needed, then calls FindMoveNextFtaCom
        /// for each other application until that call reports nothing more to move. It expects
        /// man_Applications to be non-null, which holds once AddPsfFtaComAsApplication has run.
        /// </summary>
        void PsfFtaCom_MoveExistingFTAsAndCom(RepackageMsix.IPackage.Foundation.Application destManApp)
        {
            if (destManApp.Extensions == null)
            {
                destManApp.Extensions = new RepackageMsix.IPackage.Foundation.ApplicationExtensions(manPackageDocument: null);
            }

            foreach (RepackageMsix.IPackage.Foundation.Application manApp in _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
            {
                // The reference comparison skips destManApp itself, so its own extensions are
                // never moved back onto it.
                if (manApp != destManApp)
                {
                    // Each FindMoveNextFtaCom call moves at most one extension and returns, so the
                    // empty-bodied loop repeats until a whole pass finds nothing. Moving one
                    // extension at a time means no foreach in that method continues over a list it
                    // has just changed.
                    if (manApp.Extensions != null)
                    {
                        while (FindMoveNextFtaCom(manApp, destManApp)) { };
                    }
                }
            }
        }

        /// <summary>
        /// Moves the next qualifying extension from manApp to destManApp and returns true, or
        /// returns false when none is left. It first rewrites every uap file-type-association
        /// extension on manApp into a uap3 one in place. It then checks uap3 file-type
        /// associations, COM, COM2, COM4, desktop4 context menus, desktop7 shell extensions and
        /// desktop9 classic handlers, in that order, and moves the first match. For example, an app
        /// with one uap file-type extension and one windows.comServer COM extension needs three
        /// calls: the first converts and moves the file-type extension, the second moves the COM
        /// one, and the third returns false.
        /// </summary>
        bool FindMoveNextFtaCom(RepackageMsix.IPackage.Foundation.Application manApp, RepackageMsix.IPackage.Foundation.Application destManApp)
        {
            if (manApp.Extensions != null)
            {
                if (manApp.Extensions.Uap_ExtensionsList != null)
                {
                    // ToList takes a snapshot, so removing the converted extension from
                    // Uap_ExtensionsList inside the loop does not break the enumeration.
                    foreach (RepackageMsix.IPackage.Uap.ApplicationExtension appExtension in manApp.Extensions.Uap_ExtensionsList.ToList())
                    {
                        // String Equals here is ordinal and case-sensitive, so only the exact
                        // spelling windows.fileTypeAssociation is converted.
                        if (appExtension.Category.Equals("windows.fileTypeAssociation"))
                        {
                            RepackageMsix.IPackage.Uap3.ApplicationExtension newAppExtension = new RepackageMsix.IPackage.Uap3.ApplicationExtension(null);
                            newAppExtension.Category = appExtension.Category;
                            // Each uap association is rebuilt as a uap3 one. Only the verb Ids are
                            // carried over, and every new verb starts with empty Parameters.
                            foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation fileTypeAssociation in appExtension.Uap_FileTypeAssociationList.ToList())
                            {
                                RepackageMsix.IPackage.Uap3.FileTypeAssociation newFileTypeAssociation = new RepackageMsix.IPackage.Uap3.FileTypeAssociation(null);

                                if (fileTypeAssociation.Uap2_SupportedVerbs != null)
                                {
                                    foreach (RepackageMsix.IPackage.Uap2.Verb verb in fileTypeAssociation.Uap2_SupportedVerbs.Uap2_Verbs)
                                    {
                                        RepackageMsix.IPackage.Uap3.Verb newVerb = new RepackageMsix.IPackage.Uap3.Verb(null);
                                        newVerb.Id = verb.Id;
                                        newVerb.Parameters = "";
                                        newFileTypeAssociation.BaseUAP_FileAssociation.Uap2_SupportedVerbs.Uap3_Verbs.Add(newVerb);
                                    }
                                }

                                newAppExtension.Uap3_FileTypeAssociationList.Add(newFileTypeAssociation);
                                // Removing from the original list is allowed here because the loop
                                // runs over a ToList copy.
                                appExtension.Uap_FileTypeAssociationList.Remove(fileTypeAssociation);
                            }

                            // The uap3 list is created on demand to hold the converted extension.
                            // That extension stays on manApp and is moved by the uap3 stage that
                            // follows in the same call.
                            if (manApp.Extensions.Uap3_ExtensionsList == null)
                            {
                                manApp.Extensions.Uap3_ExtensionsList = new List<RepackageMsix.IPackage.Uap3.ApplicationExtension>();
                            }
                            manApp.Extensions.Uap3_ExtensionsList.Add(newAppExtension);
                            manApp.Extensions.Uap_ExtensionsList.Remove(appExtension);
                        }
                    }
                }

                // Uap3 file-type extensions, including those just converted above, are moved one
                // per call.
                if (manApp.Extensions.Uap3_ExtensionsList != null)
                {
                    foreach (RepackageMsix.IPackage.Uap3.ApplicationExtension appExtension in manApp.Extensions.Uap3_ExtensionsList)
                    {
                        if (appExtension.Category.Equals("windows.fileTypeAssociation"))
                        {
                            //UAP, if there, shouldn't be for Uap3, but we never know.
                            if (appExtension.Uap_FileTypeAssociationList != null)
                            {
                                // Any uap associations still inside a uap3 extension are converted
                                // in the same way as in the first stage, again over a ToList copy.
                                foreach (RepackageMsix.IPackage.Uap.FileTypeAssociation fileTypeAssociation in appExtension.Uap_FileTypeAssociationList.ToList())
                                {
                                    RepackageMsix.IPackage.Uap3.FileTypeAssociation newFileTypeAssociation = new RepackageMsix.IPackage.Uap3.FileTypeAssociation(null);

                                    if (fileTypeAssociation.Uap2_SupportedVerbs != null)
                                    {
                                        foreach (RepackageMsix.IPackage.Uap2.Verb verb in fileTypeAssociation.Uap2_SupportedVerbs.Uap2_Verbs)
                                        {
                                            RepackageMsix.IPackage.Uap3.Verb newVerb = new RepackageMsix.IPackage.Uap3.Verb(null);
                                            newVerb.Id = verb.Id;
                                            newVerb.Parameters = "";
                                            newFileTypeAssociation.BaseUAP_FileAssociation.Uap2_SupportedVerbs.Uap3_Verbs.Add(newVerb);
                                        }
                                    }

                                    appExtension.Uap3_FileTypeAssociationList.Add(newFileTypeAssociation);
                                    appExtension.Uap_FileTypeAssociationList.Remove(fileTypeAssociation);
                                }
                            }

                            // The parameter prefixing below runs only when Uap3_AppExtensionList
                            // is non-null, and then it rewrites the verbs of every uap3
                            // association in the extension.
                            if (appExtension.Uap3_AppExtensionList != null)
                            {
                                foreach (RepackageMsix.IPackage.Uap3.FileTypeAssociation fileTypeAssociation in appExtension.Uap3_FileTypeAssociationList)
                                {
                                    if (fileTypeAssociation.BaseUAP_FileAssociation.Uap2_SupportedVerbs != null)
                                    {
                                        foreach (RepackageMsix.IPackage.Uap3.Verb verb in fileTypeAssociation.BaseUAP_FileAssociation.Uap2_SupportedVerbs.Uap3_Verbs)
                                        {
                                            // Each verb's parameters gain the source application's
                                            // executable, quoted, in front. For an Executable of
                                            // App\tool.exe and empty Parameters, the result is
                                            // "App\tool.exe" followed by a single space.
                                            verb.Parameters = "\"" + manApp.Executable + "\" " + verb.Parameters;
                                        }
                                    }
                                }
                            }

                            // The extension object itself is moved, not copied. The method returns
                            // straight after the Remove, so the foreach over the live
                            // Uap3_ExtensionsList never advances after the list has changed.
                            destManApp.Extensions.Uap3_ExtensionsList.Add(appExtension);
                            manApp.Extensions.Uap3_ExtensionsList.Remove(appExtension);
                            return true;
                        }
                    }
                }

                // In the COM, COM2 and COM4 stages, windows.comServer and windows.interface
                // extensions move one per call, and the destination list is created when it is
                // first needed; other categories stay on manApp.
                if (manApp.Extensions.Com_ApplicationExtensionList != null)
                {
                    foreach (RepackageMsix.IPackage.Com.ApplicationExtension appExtension in manApp.Extensions.Com_ApplicationExtensionList)
                    {
                        if (appExtension.Category.Equals("windows.comServer") || appExtension.Category.Equals("windows.interface"))
                        {
                            if (destManApp.Extensions.Com_ApplicationExtensionList == null)
                            {
                                destManApp.Extensions.Com_ApplicationExtensionList = new List<RepackageMsix.IPackage.Com.ApplicationExtension>();
                            }
                            destManApp.Extensions.Com_ApplicationExtensionList.Add(appExtension);
                            manApp.Extensions.Com_ApplicationExtensionList.Remove(appExtension);
                            return true;
                        }
                    }
                }

                if (manApp.Extensions.Com2_ApplicationExtensionList != null)
                {
                    foreach (RepackageMsix.IPackage.Com2.ApplicationExtension appExtension in manApp.Extensions.Com2_ApplicationExtensionList)
                    {
                        if (appExtension.Category.Equals("windows.comServer") || appExtension.Category.Equals("windows.interface"))
                        {
                            if (destManApp.Extensions.Com2_ApplicationExtensionList == null)
                            {
                                destManApp.Extensions.Com2_ApplicationExtensionList = new List<RepackageMsix.IPackage.Com2.ApplicationExtension>();
                            }
                            destManApp.Extensions.Com2_ApplicationExtensionList.Add(appExtension);
                            manApp.Extensions.Com2_ApplicationExtensionList.Remove(appExtension);
                            return true;
                        }
                    }
                }

                if (manApp.Extensions.Com4_ApplicationExtensionList != null)
                {
                    foreach (RepackageMsix.IPackage.Com4.ApplicationExtension appExtension in manApp.Extensions.Com4_ApplicationExtensionList)
                    {
                        if (appExtension.Category.Equals("windows.comServer") || appExtension.Category.Equals("windows.interface"))
                        {
                            if (destManApp.Extensions.Com4_ApplicationExtensionList == null)
                            {
                                destManApp.Extensions.Com4_ApplicationExtensionList = new List<RepackageMsix.IPackage.Com4.ApplicationExtension>();
                            }
                            destManApp.Extensions.Com4_ApplicationExtensionList.Add(appExtension);
                            manApp.Extensions.Com4_ApplicationExtensionList.Remove(appExtension);
                            return true;
                        }
                    }
                }

                // Desktop4 moves only windows.fileExplorerContextMenus entries; other desktop4
                // categories stay on manApp.
                if (manApp.Extensions.Desktop4_ExtensionsList != null)
                {
                    foreach (RepackageMsix.IPackage.Desktop4.ApplicationExtension appExtension in manApp.Extensions.Desktop4_ExtensionsList)
                    {
                        if (appExtension.Category.Equals("windows.fileExplorerContextMenus"))
                        {
                            if (destManApp.Extensions.Desktop4_ExtensionsList == null)
                            {
                                destManApp.Extensions.Desktop4_ExtensionsList = new List<RepackageMsix.IPackage.Desktop4.ApplicationExtension>();
                            }
                            destManApp.Extensions.Desktop4_ExtensionsList.Add(appExtension);
                            manApp.Extensions.Desktop4_ExtensionsList.Remove(appExtension);
                            return true;
                        }
                    }
                }

                // Desktop7 moves windows.approvedShellExtension and windows.systemFileAssociation
                // entries.
                if (manApp.Extensions.Desktop7_ExtensionsList != null)
                {
                    foreach (RepackageMsix.IPackage.Desktop7.ApplicationExtension appExtension in manApp.Extensions.Desktop7_ExtensionsList)
                    {
                        if (appExtension.Category.Equals("windows.approvedShellExtension") || appExtension.Category.Equals("windows.systemFileAssociation"))
                        {
                            if (destManApp.Extensions.Desktop7_ExtensionsList == null)
                            {
                                destManApp.Extensions.Desktop7_ExtensionsList = new List<RepackageMsix.IPackage.Desktop7.ApplicationExtension>();
                            }
                            destManApp.Extensions.Desktop7_ExtensionsList.Add(appExtension);
                            manApp.Extensions.Desktop7_ExtensionsList.Remove(appExtension);
                            return true;
                        }
                    }
                }

                // Desktop9 moves both the classic context-menu handler and the classic drag-drop
                // context-menu handler categories.
                if (manApp.Extensions.Desktop9_ExtensionsList != null)
                {
                    foreach (RepackageMsix.IPackage.Desktop9.ApplicationExtension appExtension in manApp.Extensions.Desktop9_ExtensionsList)
                    {
                        if (appExtension.Category.Equals("windows.fileExplorerClassicContextMenuHandler") || appExtension.Category.Equals("windows.fileExplorerClassicDragDropContextMenuHandler"))
                        {
                            if (destManApp.Extensions.Desktop9_ExtensionsList == null)
                            {
                                destManApp.Extensions.Desktop9_ExtensionsList = new List<RepackageMsix.IPackage.Desktop9.ApplicationExtension>();
                            }
                            destManApp.Extensions.Desktop9_ExtensionsList.Add(appExtension);
                            manApp.Extensions.Desktop9_ExtensionsList.Remove(appExtension);
                            return true;
                        }
                    }
                }
            }

            // Reached when manApp has no Extensions or no list holds a qualifying extension, and
            // this return ends the caller's loop for that application.
            return false;
        }

        /// <summary>
        /// Enables the registry fixup panel and seeds five default entries only when its list is
        /// empty. Re-checking the box therefore neither duplicates the defaults nor discards the
        /// user's edits.
        /// </summary>
        private void InjectRegLegacy_Checked(object sender, RoutedEventArgs e)
        {
            SetRegLegacyConfigItemEnablement(true);

            if (UC_RegLegacyConfigInstance.ConfigItems.Count == 0)
            {
                //HKLM - 32 - AttachReadOnly
                RegLegacyItem hklmAttachReadOnly = new RegLegacyItem();
                hklmAttachReadOnly.type = JConfig_FixupConfig_RegLegacyFixups_Types.remediation;
                hklmAttachReadOnly.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
                // The pattern .* is a regular expression that matches every key name, so each
                // default rule covers its whole hive.
                hklmAttachReadOnly.pattern = ".*";
                hklmAttachReadOnly.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.AttachReadOnly;
                UC_RegLegacyConfigInstance.ConfigItems.Add(hklmAttachReadOnly);

                //HKLM - 32 - Redirect (use this to get permissions set right on the external registry hives)
                RegLegacyItem hklmRedirect = new RegLegacyItem();
                hklmRedirect.type = JConfig_FixupConfig_RegLegacyFixups_Types.remediation;
                hklmRedirect.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
                hklmRedirect.pattern = ".*";
                hklmRedirect.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Redirect;
                UC_RegLegacyConfigInstance.ConfigItems.Add(hklmRedirect);

                //HKCU - 64 - AttachReadWrite
                RegLegacyItem hkcuAttachReadWrite = new RegLegacyItem();
                hkcuAttachReadWrite.type = JConfig_FixupConfig_RegLegacyFixups_Types.remediation;
                hkcuAttachReadWrite.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU;
                hkcuAttachReadWrite.pattern = ".*";
                hkcuAttachReadWrite.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.AttachReadWrite;
                UC_RegLegacyConfigInstance.ConfigItems.Add(hkcuAttachReadWrite);

                //HKCU - 64 - Merge
                RegLegacyItem hkcuMerge = new RegLegacyItem();
                hkcuMerge.type = JConfig_FixupConfig_RegLegacyFixups_Types.remediation;
                hkcuMerge.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU;
                hkcuMerge.pattern = ".*";
                hkcuMerge.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Merge;
                UC_RegLegacyConfigInstance.ConfigItems.Add(hkcuMerge);

                //On Windows versions prior to Windows 10, version 1809/17763,
                //PSF needs to inject some special code to make our registry redirect
                //work when the PSF code itself is not in the package.
                RegLegacyItem hklmThreadIdJunction = new RegLegacyItem();
                // This last entry is an exclusion rather than a remediation, and it uses the
                // InsertCallingThreadIdJunction access on HKLM.
                hklmThreadIdJunction.type = JConfig_FixupConfig_RegLegacyFixups_Types.exclusion;
                hklmThreadIdJunction.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
                hklmThreadIdJunction.pattern = ".*";
                hklmThreadIdJunction.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.InsertCallingThreadIdJunction;
                UC_RegLegacyConfigInstance.ConfigItems.Add(hklmThreadIdJunction);

                // ViewRefresh runs after all five adds so that the control shows the new items.
                UC_RegLegacyConfigInstance.ViewRefresh();
            }
        }
        /// <summary>
        /// Unchecking only disables the panel; the configured items are kept and reappear when the
        /// box is checked again.
        /// </summary>
        private void InjectRegLegacy_Unchecked(object sender, RoutedEventArgs e)
        {
            SetRegLegacyConfigItemEnablement(false);
        }

        /// <summary>
        /// Besides the surrounding border, the user control's own SetEnablements is called with the
        /// same flag.
        /// </summary>
        private void SetRegLegacyConfigItemEnablement(bool doEnable)
        {
            EnableBorder(RegLegacyConfig, doEnable);
            UC_RegLegacyConfigInstance.SetEnablements(doEnable);
        }

        /// <summary>
        /// The environment-variable, wait-for-debugger and script panels follow their checkboxes
        /// through the same enable-or-disable pattern and keep no extra state.
        /// </summary>
        private void InjectEnvVar_Checked(object sender, RoutedEventArgs e)
        {
            SetEnvVarConfigItemEnablement(true);
        }

        private void InjectEnvVar_Unchecked(object sender, RoutedEventArgs e)
        {
            SetEnvVarConfigItemEnablement(false);
        }

        private void SetEnvVarConfigItemEnablement(bool doEnable)
        {
            EnableBorder(EnvVarConfig, doEnable);
        }

        /// <summary>
        /// The user can toggle InjectWaitForDebugger only while UpdateForDebugBuild has it enabled,
        /// which happens only when the debug build is selected.
        /// </summary>
        private void InjectWaitForDebugger_Checked(object sender, RoutedEventArgs e)
        {
            SetWaitForDebuggerConfigItemEnablement(true);
        }

        private void InjectWaitForDebugger_Unchecked(object sender, RoutedEventArgs e)
        {
            SetWaitForDebuggerConfigItemEnablement(false);
        }

        private void SetWaitForDebuggerConfigItemEnablement(bool doEnable)
        {
            EnableBorder(WaitForDebuggerConfig, doEnable);
        }

        private void InjectScripts_Checked(object sender, RoutedEventArgs e)
        {
            SetScriptsConfigItemEnablement(true);
        }
        private void InjectScripts_Unchecked(object sender, RoutedEventArgs e)
        {
            SetScriptsConfigItemEnablement(false);
        }
    }
}
