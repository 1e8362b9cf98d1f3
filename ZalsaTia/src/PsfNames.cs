using System;
using System.Security.Principal;
using System.Windows.Media;
using System.Drawing;
using System.Windows;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Security.Policy;
using Microsoft.Win32;
using DiffPlex.DiffBuilder.Model;
using System.Deployment.Internal;
using System.Web;
using RepackageMsix.Statics;

namespace ZalsaTia
{
    /// <summary>
    /// Holds the bundled fixup file names and their full source paths, all resolved once in the
    /// constructor. Fixed component names get initializers; names that depend on the package,
    /// launcher or runtime set are filled in below.
    /// </summary>
    public class PsfNames
    {
        /// <summary>
        /// Set in the constructor from the package identity and launcher number. The name does not
        /// carry 32 or 64 bit.
        /// </summary>
        public string LauncherName;
        public string Msvcp140_Name;
        public string Msvcp140_1_Name;
        public string Msvcp140_2_Name;
        public string Vcruntime140_Name;
        public string Vcruntime140_1_Name;
        public string Ucrtbase_Name;

        /// <summary>
        /// Debug runtime names end in d, and their sources are resolved from the psfd folder.
        /// </summary>
        public string Msvcp140d_Name;
        public string Msvcp140_1d_Name;
        public string Msvcp140_2d_Name;
        public string Vcruntime140d_Name;
        public string Vcruntime140_1d_Name;
        public string Ucrtbased_Name;

        /// <summary>
        /// Field initializers run before the constructor body, so the source paths below can read
        /// these names. Changing a name after construction leaves its Source path unchanged.
        /// </summary>
        public string RuntimeName32 = "PsfRuntime32.dll";
        public string RuntimeName64 = "PsfRuntime64.dll";
        public string RunDllName32 = "PsfRunDll32.exe";
        public string RunDllName64 = "PsfRunDll64.exe";
        public string PsfFtaComName32 = "PsfFtaCom32.exe";
        public string PsfFtaComName64 = "PsfFtaCom64.exe";
        public string TraceName32 = "TraceFixup32.dll";
        public string TraceName64 = "TraceFixup64.dll";
        public string MonitorName32 = "PsfMonitorx86.exe";
        public string MonitorName64 = "PsfMonitorx64.exe";
        public string FrfName32 = "FileRedirectionFixup32.dll";
        public string FrfName64 = "FileRedirectionFixup64.dll";
        public string MfrName32 = "MFRFixup32.dll";
        public string MfrName64 = "MFRFixup64.dll";
        public string DynDllName32 = "DynamicLibraryFixup32.dll";
        public string DynDllName64 = "DynamicLibraryFixup64.dll";
        public string RegLegacyName32 = "RegLegacyFixups32.dll";
        public string RegLegacyName64 = "RegLegacyFixups64.dll";
        public string EnvVarName32 = "EnvVarFixup32.dll";
        public string EnvVarName64 = "EnvVarFixup64.dll";
        public string WaitName32 = "WaitForDebuggerFixup32.dll";
        public string WaitName64 = "WaitForDebuggerFixup64.dll";
        /// <summary>
        /// The script wrappers have no 32 and 64 bit pair. They are resolved through the same psf
        /// or psfd folder as the fixups.
        /// </summary>
        public string ScriptWrapperName = "StartingScriptWrapper.ps1";
        public string StartMenuCmdScriptWrapperName = "StartMenuCmdScriptWrapper.ps1";
        public string StartMenuShellLaunchWrapperScriptName = "StartMenuShellLaunchWrapperScript.ps1";

        /// <summary>
        /// Full source paths, each under the psf folder beside the running assembly, or psfd when
        /// debug was chosen.
        /// </summary>
        public string SourceLauncher;
        public string SourceRuntime32;
        public string SourceRuntime64;
        public string SourceRunDll32;
        public string SourceRunDll64;
        public string SourcePsfFtaCom32;
        public string SourcePsfFtaCom64;
        public string SourceTrace32;
        public string SourceTrace64;
        public string SourceMonitor32;
        public string SourceMonitor64;
        public string SourceFrf32;
        public string SourceFrf64;
        public string SourceMfr32;
        public string SourceMfr64;
        public string SourceDynDll32;
        public string SourceDynDll64;
        public string SourceRegLegacy32;
        public string SourceRegLegacy64;
        public string SourceEnvVar32;
        public string SourceEnvVar64;
        public string SourceWait32;
        public string SourceWait64;
        public string SourceScriptWrapper;
        public string SourceStartMenuCmdScriptWrapper;
        public string SourceStartMenuShellLaunchWrapperScript;

        /// <summary>
        /// Runtime source paths carry a win32 or amd64 subfolder. Both bitness sets are resolved
        /// regardless of Use32bitLauncher.
        /// </summary>
        public string SourceMsvcp140__32;
        public string SourceMsvcp140_1__32;
        public string SourceMsvcp140_2__32;
        public string SourceMsvcp140__64;
        public string SourceMsvcp140_1__64;
        public string SourceMsvcp140_2__64;
        public string SourceVcruntime140__32;
        public string SourceVcruntime140__64;
        public string SourceVcruntime140_1__32;
        public string SourceVcruntime140_1__64;
        public string SourceUcrtbase__32;
        public string SourceUcrtbase__64;

        public string SourceMsvcp140d__32;
        public string SourceMsvcp140_1d__32;
        public string SourceMsvcp140_2d__32;
        public string SourceMsvcp140d__64;
        public string SourceMsvcp140_1d__64;
        public string SourceMsvcp140_2d__64;
        public string SourceVcruntime140d__32;
        public string SourceVcruntime140d__64;
        public string SourceVcruntime140_1d__32;
        public string SourceVcruntime140_1d__64;
        public string SourceUcrtbased__32;
        public string SourceUcrtbased__64;

        /// <summary>
        /// Resolves every name and source path once, and nothing here recomputes them later. A null
        /// package, manifest or identity throws on the first line.
        /// </summary>
        public PsfNames(RepackageMsix.RepackageMsix Current_RepackageMsix, string ExecutingAssemblyFolder, bool _UseDebug, int LauncherNumber, bool Use32bitLauncher)
        {
            // The launcher name is made unique per package identity and launcher number, so
            // several launchers in one package get distinct files; for example, number 2 yields a
            // name built from "PsfLauncher2.exe".
            LauncherName = StaticClass.CreateJsonIdableFilename(Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Name, "PsfLauncher" + LauncherNumber.ToString() + ".exe");

            // Only the source picks 32 or 64 bit; the name written into the package does not carry
            // the bitness.
            if (Use32bitLauncher)
            {
                SourceLauncher = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "PsfLauncher32.exe");
            }
            else
            {
                SourceLauncher = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, "PsfLauncher64.exe");
            }
            // Every fixup is resolved for both bitnesses whatever Use32bitLauncher says; only the
            // launcher source depends on it.
            SourceRuntime32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, RuntimeName32);
            SourceRuntime64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, RuntimeName64);
            SourceRunDll32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, RunDllName32);
            SourceRunDll64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, RunDllName64);
            SourcePsfFtaCom32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, PsfFtaComName32);
            SourcePsfFtaCom64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, PsfFtaComName64);
            SourceTrace32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, TraceName32);

            SourceTrace64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, TraceName64);
            SourceMonitor32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, MonitorName32);
            SourceMonitor64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, MonitorName64);
            SourceFrf32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, FrfName32);
            SourceFrf64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, FrfName64);
            SourceMfr32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, MfrName32);
            SourceMfr64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, MfrName64);
            SourceDynDll32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, DynDllName32);
            SourceDynDll64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, DynDllName64);
            SourceRegLegacy32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, RegLegacyName32);
            SourceRegLegacy64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, RegLegacyName64);
            SourceEnvVar32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, EnvVarName32);
            SourceEnvVar64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, EnvVarName64);
            SourceWait32 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, WaitName32);
            SourceWait64 = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, WaitName64);
            SourceScriptWrapper = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, ScriptWrapperName);
            SourceStartMenuCmdScriptWrapper = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, StartMenuCmdScriptWrapperName);
            SourceStartMenuShellLaunchWrapperScript = FormPsfSourceFilename(ExecutingAssemblyFolder, _UseDebug, StartMenuShellLaunchWrapperScriptName);
            // These names must be assigned before the runtime source paths below use them. A null
            // name would concatenate as an empty string and yield a folder path instead of a file.
            Msvcp140_Name = "msvcp140.dll";
            Msvcp140_1_Name = "msvcp140_1.dll";
            Msvcp140_2_Name = "msvcp140_2.dll";
            Vcruntime140_Name = "vcruntime140.dll";
            Vcruntime140_1_Name = "vcruntime140_1.dll";
            Ucrtbase_Name = "ucrtbase.dll";

            Msvcp140d_Name = "msvcp140d.dll";
            Msvcp140_1d_Name = "msvcp140_1d.dll";
            Msvcp140_2d_Name = "msvcp140_2d.dll";
            Vcruntime140d_Name = "vcruntime140d.dll";
            Vcruntime140_1d_Name = "vcruntime140_1d.dll";
            Ucrtbased_Name = "ucrtbased.dll";

            // Runtime sources ignore the debug choice: release runtimes always come from the psf
            // folder and debug runtimes from psfd, each under win32 or amd64 subfolders.
            SourceMsvcp140__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"win32\" + Msvcp140_Name);
            SourceMsvcp140_1__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"win32\" + Msvcp140_1_Name);
            SourceMsvcp140_2__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"win32\" + Msvcp140_2_Name);
            // No 32-bit vcruntime140_1 source is set, so SourceVcruntime140_1__32 and
            // SourceVcruntime140_1d__32 stay null and callers must handle that.
            SourceVcruntime140__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"win32\" + Vcruntime140_Name);
            SourceUcrtbase__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"win32\" + Ucrtbase_Name);

            // Passing true picks the psfd folder even when _UseDebug is false.
            SourceMsvcp140d__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"win32\" + Msvcp140d_Name);
            SourceMsvcp140_1d__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"win32\" + Msvcp140_1d_Name);
            SourceMsvcp140_2d__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"win32\" + Msvcp140_2d_Name);
            SourceVcruntime140d__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"win32\" + Vcruntime140d_Name);
            SourceUcrtbased__32 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"win32\" + Ucrtbased_Name);

            // Unlike win32, the amd64 set includes vcruntime140_1 and its debug variant.
            SourceMsvcp140__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"amd64\" + Msvcp140_Name);
            SourceMsvcp140_1__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"amd64\" + Msvcp140_1_Name);
            SourceMsvcp140_2__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"amd64\" + Msvcp140_2_Name);
            SourceVcruntime140__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"amd64\" + Vcruntime140_Name);
            SourceVcruntime140_1__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"amd64\" + Vcruntime140_1_Name);
            SourceUcrtbase__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, false, @"amd64\" + Ucrtbase_Name);

            SourceMsvcp140d__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"amd64\" + Msvcp140d_Name);
            SourceMsvcp140_1d__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"amd64\" + Msvcp140_1d_Name);
            SourceMsvcp140_2d__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"amd64\" + Msvcp140_2d_Name);
            SourceVcruntime140d__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"amd64\" + Vcruntime140d_Name);
            SourceVcruntime140_1d__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"amd64\" + Vcruntime140_1d_Name);
            SourceUcrtbased__64 = FormPsfSourceFilename(ExecutingAssemblyFolder, true, @"amd64\" + Ucrtbased_Name);
        }

        /// <summary>
        /// Builds baseFolder\psf\Filename, or uses psfd when UseDebug is set. For example, C:\Tool
        /// with debug and TraceFixup32.dll gives C:\Tool\psfd\TraceFixup32.dll. Filename may
        /// include a subfolder such as win32.
        /// </summary>
        string FormPsfSourceFilename(string baseFolder, bool UseDebug, string Filename)
        {
            string basepath = baseFolder;
            // The separator is added only when missing, so C:\Tool and C:\Tool\ give the same
            // path. A null baseFolder throws here.
            if (!baseFolder.EndsWith(@"\")) basepath += @"\";
            basepath = basepath + "psf";
            // The debug suffix makes the folder psfd, so release and debug builds sit in sibling
            // folders.
            if (UseDebug) basepath = basepath + "d";
            // Filename is appended as given, with no check that the file exists.
            basepath = basepath + @"\" + Filename;

            return basepath;
        }

    }

}
