/*
 * Opens an MSIX package or bundle into a new temporary folder, tracks its files as Ingredient
 * entries, lets the editor change the manifest, registry, PSF config and loader search paths, and
 * then rebuilds, signs or images the result. UnPack2 has to run first. It sets _TempFolder,
 * ingredients, appxmanifest or bundleappxmanifest, virtualregistry, internalAppInstaller and
 * psfJson, which Analyze_Package, AddAFileToPackage2, EditorAction_RemoveItem and Pack then read
 * and change. Extraction tries ZipFile first and falls back to the native PkgWrap.dll reader.
 * Packing, signing and imaging run external command-line tools whose output is collected into
 * DebugSaveLog. Most errors are caught and turned into flags, log text and provider events, and
 * status messages go through the static DumpToEventlog, filtered by a debug level that all
 * instances share.
 */
using Microsoft.Win32;
using PsfJson;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap6;
using RepackageMsix.IPackage.Uap10;
using PackageExtension = RepackageMsix.IPackage.Uap6.PackageExtension;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using ZalsaTia;

namespace RepackageMsix
{
    /// <summary>
    /// Holds one opened package at a time. Clear drops the loaded objects and resets the open and
    /// pack state so that another package can be loaded into the same instance.
    /// </summary>
    public class RepackageMsix
    {
        /// <summary>
        /// Becomes true after the first InitializeEventLogs run, even when creating the source
        /// failed. Registration is therefore tried at most once per process, and the check in
        /// DumpToEventlog skips it afterwards.
        /// </summary>
        private static bool EventLogCreationState = false;
        /// <summary>
        /// Entries are written under this source name, and InitializeEventLogs registers the source
        /// in the eLog log when it does not exist yet.
        /// </summary>
        static string eSource = "RepackageMsix";
        static string eLog = "LorroTia";
        /// <summary>
        /// Threshold used by DumpToEventlog: messages whose level is above it are dropped. The
        /// field is static, so the value set by the most recent UnPack2 call applies to every
        /// instance. With the default of 80, level-80 messages are written and level-85 or level-90
        /// messages are not.
        /// </summary>
        static int TC_DebugLevel = 80;
        /// <summary>
        /// Path of the file last given to GetStats or UnPack2. Pack's image branch reads from this
        /// file rather than from the temporary folder.
        /// </summary>
        public string SourcePackageFilePath;
        public bool IsProductLicensed;
        public string PsfVersion;

        /// <summary>
        /// Cast to int and passed as the EventID of each event-log entry, so entries can be
        /// filtered by kind: errors, information, start and end timings, and analyzer output.
        /// </summary>
        public enum TMEventIDs
        {
            GeneralError = 1,
            GeneralInfo = 2,
            Performance = 3,
            Analyzer = 4
        }

        public enum RepackagingResult { Repackaging_Error = 1, Repackaging_Warning = 2 }
        public enum logtype { Default }

        /// <summary>
        /// Running text logs. DebugOpenLog is reset and filled by GetStats and UnPack2, and
        /// DebugSaveLog by Pack and the signing helper. Clear empties all three.
        /// </summary>
        public string DebugOpenLog = "";
        public string DebugSaveLog = "";
        public string DebugTestLog = "";
        /// <summary>
        /// Fixed package file names compared against Ingredient package names. s_appinstaller is an
        /// extension handed to the extension lookup, and s_json is looked up without regard to
        /// folder.
        /// </summary>
        string s_contenttypes = "[Content_Types].xml";
        string s_blockmap = "AppxBlockMap.xml";
        string s_appxsignature = "AppxSignature.p7x";
        string s_registry = "Registry.dat";
        string s_appinstaller = ".appinstaller";
        string s_json = "Config.Json";
        string s_psfRuntimeX64 = "PsfRuntime64.dll";
        string s_psfRuntimeX86 = "PsfRuntime32.dll";
        string s_codeintegrity = "CodeIntegrity.cat";
        /// <summary>
        /// Progress state for ProcessExtractedDirectoryWithProgress, set by UnPack2 right before
        /// the call. The counter starts at 5000 and grows by 5000 / fileCount per file, so the
        /// ingredient pass covers 5000 to 10000 of UnPack2's progress scale.
        /// </summary>
        private double _ProgressExtractedProgressCounter;
        private double _ProgressExtractedPctIncrement;
        private int _ProgressExtractedTotalFileCount;
        private int _ProgressExtractedCurrentFileCount;
        /// <summary>
        /// Result holder for EditorAction_RemoveItem. Because it is a field, it keeps its last
        /// value between calls.
        /// </summary>
        private bool bRet;
        private static EventSourceCreationData mySourceData;
        /// <summary>
        /// Root of the unpacked package. Each UnPack2 call creates a new one, and Pack hands it to
        /// makemsix or makeappx as the content folder.
        /// </summary>
        private string _TempFolder;
        /// <summary>
        /// Tracked files of the unpacked package, rebuilt by UnPack2. BaseLocalTempFolder is the
        /// folder it was created with, and Pack writes its backups to a sibling folder named after
        /// it with .Backup added.
        /// </summary>
        public Ingredients ingredients;
        public Content_Types content_types;
        public bool           UsedDebug;
        /// <summary>
        /// Set by GetStats from the native reader. UnPack2 replaces it, ending with the number of
        /// entries in the main ingredient list.
        /// </summary>
        public int fileCount;
        public int longestPath;
        /// <summary>
        /// True only when ZipFile extraction failed and the native reader then extracted at least
        /// one file.
        /// </summary>
        public bool alternateOpenerUsed;
        public string longestStringPath;
        /// <summary>
        /// Set to true only at the very end of a successful UnPack2 run. GetStats, UnPack2's start
        /// and Clear set it to false.
        /// </summary>
        public bool bIsUnpacked;
        /// <summary>
        /// Failure flags for the last Pack. bPackingError covers the manifest, JSON and registry
        /// saves, the pack tool and the image tool. bTimestampingError records a signing tool that
        /// exited with a nonzero code. A successful signing run clears both flags.
        /// </summary>
        public bool bPackingError;
        public bool bTimestampingError;
        public AppXManifest appxmanifest;
        public bool IsActuallyABundle;   //  Flags this as a bundle instead of a package
        public BundleAppXManifest bundleappxmanifest;
        public VRegClass virtualregistry;
        public InternalAppInstaller internalAppInstaller;
        public global::RepackageMsix.Analysis.IAnalysis analysis;
        public PsfJson.PsfJson psfJson;
        /// <summary>
        /// Shadowed by the Analyze_Package parameter of the same name, which is the value handed to
        /// the analysis object.
        /// </summary>
        public bool HaveCopiedDllsAlready = false;
        public bool HasBeenSaved;
        public RepackageMsix_OutputReport.OutputReportClass OutputReportAnalysis;

        /// <summary>
        /// Status text shared with the analysis object. Analyze_Package hands it this same
        /// instance, so both extraction and analysis write into it.
        /// </summary>
        public LastStrings LastStrings = new LastStrings();

        /// <summary>
        /// Only the report writer and the licence flag are set here. All package state stays empty
        /// until GetStats or UnPack2 runs.
        /// </summary>
        public RepackageMsix(int debuglevel, string relativeAnalysisReportFilename, bool isProductLicensed)
        {
            OutputReportAnalysis = new RepackageMsix_OutputReport.OutputReportClass(relativeAnalysisReportFilename);
            IsProductLicensed = isProductLicensed;
        }

        #region PackReader native code interop

        /// <summary>
        /// Native package reader. CreateUnPackageClass returns a handle that every other call
        /// takes, and CloseReader releases it. GetStats passes a null folder and reads only counts.
        /// UnPack2 passes the temporary folder as the unpack target and then reads each entry in
        /// turn.
        /// </summary>
        [DllImport("PkgWrap.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreateUnPackageClass(
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder AppVFilename,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder BaseUnpackFolder,
            [Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder log
            );

        /// <summary>
        /// Number of entries the reader reports. UnPack2 uses it as the loop count for
        /// ProcessReadNextIngredientW.
        /// </summary>
        [DllImport("PkgWrap.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetFileCount(IntPtr PackageReader);

        [DllImport("PkgWrap.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLongestPath(IntPtr PackageReader);

        /// <summary>
        /// Called once per entry. UnPack2 passes buffers of 2048 characters for the name and 128
        /// for the content type, and keeps only the low 16 bits of the return value.
        /// </summary>
        [DllImport("PkgWrap.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern long ProcessReadNextIngredientW(
            IntPtr PackageReader,
            [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder packagefilename,
            [In][MarshalAs(UnmanagedType.I8)] long max_packagefilename,
            [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder content_type,
            [In][MarshalAs(UnmanagedType.I8)] long max_content_type,
            ref UInt64 size,
            [Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder log,
            [In][MarshalAs(UnmanagedType.I8)] long max_log
            );

        /// <summary>
        /// Used by UnPack2 only to confirm that the manifest exists. A true result adds one to
        /// fileCount.
        /// </summary>
        [DllImport("PkgWrap.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetAppXManifestFile(
            IntPtr PackageReader,
            [Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder packagefilename,
            [In][MarshalAs(UnmanagedType.I8)] long max_packagefilename,
            [Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder log,
            [In][MarshalAs(UnmanagedType.I8)] long max_log
            );

        /// <summary>
        /// UnPack2 fills the name buffer with the expected file name before each call and adds one
        /// to fileCount for every file found.
        /// </summary>
        [DllImport("PkgWrap.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetFootprintFile(
            [In]IntPtr PackageReader,
            [In, MarshalAs(UnmanagedType.I4)] int fType,  //  0, Unknown; 1, BlockMap; 2, Signature; 3, CodeIntegrity; 4, Content_Types
            [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder packagefilename,
            [In][MarshalAs(UnmanagedType.I8)] long max_packagefilename,
            [Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder log,
            [In][MarshalAs(UnmanagedType.I8)] long max_log
            );

        [DllImport("PkgWrap.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        static extern void CloseReader(IntPtr PackageReader);
        #endregion

        /// <summary>
        /// Each loaded object is told to clear itself before its reference is dropped, so the lists
        /// it holds are emptied even if something else still refers to it. Fields not touched here,
        /// such as IsActuallyABundle, bTimestampingError, PsfVersion and longestStringPath, keep
        /// their values into the next open.
        /// </summary>
        public void Clear()
        {
            if (appxmanifest != null)
            {
                appxmanifest.Clear();
                appxmanifest = null;
            }
            if (bundleappxmanifest != null)
            {
                bundleappxmanifest.Clear();
                bundleappxmanifest = null;
            }
            if (virtualregistry != null)
            {
                virtualregistry.Clear();
                virtualregistry = null;
            }
            if (internalAppInstaller != null)
            {
                internalAppInstaller.Clear();
                internalAppInstaller = null;
            }
            if (analysis != null)
            {
                // Passing false asks for a full clear rather than only the work queue.
                analysis.Clear(/*bOnlyWorkQueue = */ false);
                analysis = null;
            }
            if (psfJson != null)
            {
                psfJson.Clear();
                psfJson = null;
            }
            // Both the main ingredient list and the list holding the block map and content-types
            // entries are emptied before the reference is dropped.
            if (ingredients != null)
            {
                ingredients.IngredientList.Clear();
                ingredients.NonBlockMapIngredientList.Clear();
                ingredients = null;
            }
            if (content_types != null)
            {
                content_types.types.Clear();
                content_types = null;
            }
            
            DebugOpenLog = "";
            DebugSaveLog = "";
            DebugTestLog = "";

            // Status strings go back to null, so a progress reader sees no stale file name from
            // the previous package.
            LastStrings.LastExtractProcessedFile = null;
            LastStrings.LastAnalyzeProcessedFile = null;

            bIsUnpacked = false;
            bPackingError = false;
        }

        /// <summary>
        /// Returns null until UnPack2 has run. After that it returns the root folder of the current
        /// unpack.
        /// </summary>
        public string GetTempFolder()
        {
            return _TempFolder;
        }

        #region Add File code

        /// <summary>
        /// Copies source into the unpacked tree at relativedestinationfolder\destinationfilename
        /// and records it as an ingredient. Returns null when source does not exist, or when the
        /// destination already existed and an ingredient named relativedestinationfolder was found,
        /// in which case only that ingredient's size is updated. The destination folder must
        /// already exist. Otherwise CopyTo throws, and this method does not catch the exception.
        /// </summary>
        public Ingredient AddAFileToPackage2(string source, string relativedestinationfolder, string destinationfilename)
        {
            Ingredient retVal = null;
            var afile = new System.IO.FileInfo(source);
            if (afile.Exists)
            {
                // For folder "VFS\ProgramFilesX64\App" and file "tool.exe", this gives
                // <BaseLocalTempFolder>\VFS\ProgramFilesX64\App\tool.exe.
                string destination = this.ingredients.BaseLocalTempFolder + "\\" + relativedestinationfolder + "\\" + destinationfilename;
                bool bAlreadyExists = false;
                var tempafile = new System.IO.FileInfo(destination);
                if (tempafile.Exists)
                {
                    bAlreadyExists = true;
                }
                // The copy is skipped when source already is the destination file (the full paths
                // compare equal, ignoring case), because there is nothing to copy.
                if (!(afile.FullName.Equals(tempafile.FullName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Overwrite is allowed exactly when the destination already exists, so a new
                    // file is created and an existing one is replaced.
                    afile.CopyTo(destination, /*bOverwrite =*/ bAlreadyExists);
                }

                //  Original design is that a file with multiple instances. We want to hack this to allow exe (like Elevate_Fix) to appear multiple times.
                retVal = ingredients.FindIngredientByPackageName(relativedestinationfolder);
                // Null is returned on this path, so callers receive an Ingredient only when a new
                // one was added to the list.
                if (bAlreadyExists == true && retVal != null)
                {
                    //  This is probably wrong!  What if it is the same file with new information eg Signing?
                    if (retVal != null)
                    {
                        retVal.UncompressedSize = afile.Length;
                        retVal = null;
                    }
                }
                else
                {
                    // PackageName is the path relative to the unpacked root, for example
                    // "VFS\ProgramFilesX64\App" plus "\tool.exe". An empty folder puts the file
                    // at the package root, with no leading backslash.
                    string packageName = destinationfilename;
                    // With an empty relativedestinationfolder, packageName is the bare file name,
                    // so the ingredient sits at the package root.
                    if (relativedestinationfolder != "")
                    {
                        packageName = relativedestinationfolder + "\\" + destinationfilename;
                    }
                    // The new ingredient points at the copied file in the temporary folder and
                    // takes the size of the source file.
                    retVal = new Ingredient(destination, packageName);
                    retVal.UncompressedSize = afile.Length;
                    ingredients.AddToList(retVal);
                    if (retVal.PackageName.StartsWith("Root"))
                    {
                        string temppath = StaticClass.GetShortPath(destination);
                        int idx = temppath.LastIndexOf('\\');
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region Ingrediant finding code

        /// <summary>
        /// Matches the whole package name, ignoring case, by upper-casing both sides. Returns the
        /// first match in list order, or null. ingredients must already be loaded, or the loop
        /// throws.
        /// </summary>
        public Ingredient FindIngredient_ByPackageName(string packagename)
        {
            foreach (Ingredient ingredient in ingredients.IngredientList)
            {
                if (ingredient.PackageName.ToUpper().Equals(packagename.ToUpper()))
                    return ingredient;
            }
            return null;
        }

        /// <summary>
        /// Matches any package name that ends with packagefilename, ignoring case. So "tool.exe"
        /// also matches "VFS\App\mytool.exe", and the first hit in list order wins.
        /// </summary>
        public Ingredient FindIngredient_ByPackageFileName(string packagefilename)
        {
            foreach (Ingredient ingredient in ingredients.IngredientList)
            {
                if (ingredient.PackageName.ToUpper().EndsWith(packagefilename.ToUpper()))
                    return ingredient;
            }
            return null;
        }
        #endregion

        #region Signing Code
        /// <summary>
        /// Runs one signing tool on packageFilename, chosen by SigningMethod. 0 signs with a
        /// certificate file through signtool, 1 uses a key-pair alias tool, 2 signs with a
        /// certificate chosen by thumbprint, and 3 or 99 runs a user-supplied command. Returns true
        /// only when the tool exits with 0. An empty setting for the chosen method, or any other
        /// method value, returns false without starting a process. msg is only reassigned locally,
        /// for logging.
        /// </summary>
        private bool trySigningPackage(PackArguments packArguments, string packageFilename, string msg)
        {
            bool retVal = false;
            switch (packArguments.SigningMethod)
            {
                case 0:     //    Internal
                    // Method 0 needs a certificate file path. The timestamp server is optional
                    // here, unlike method 2, which supplies a default.
                    if ((packArguments.signtoolcertfilename != null) && packArguments.signtoolcertfilename.Length > 0)
                    {
                        string timestampserver = "";
                        if ((packArguments.signtooltimestamp != null) && packArguments.signtooltimestamp.Length > 0)
                        {
                            timestampserver = packArguments.signtooltimestamp;
                        }

                        Process signProcess = new Process();
                        signProcess.StartInfo.UseShellExecute = false;
                        signProcess.StartInfo.FileName = "signtool.exe";
                        // /fd and /td set SHA256 as the file digest and the timestamp digest. /tr
                        // is added only when a timestamp server was configured.
                        signProcess.StartInfo.Arguments = "sign " +
                            " /a /debug /v /fd SHA256 /f \"" + packArguments.signtoolcertfilename + "\"" +
                            " /td SHA256";
                        if (timestampserver != null && timestampserver.Length > 0)
                        {
                            signProcess.StartInfo.Arguments += " /tr " + timestampserver;
                        }
                        // secretArgLog follows the arguments, but the password becomes one '#' per
                        // character. This masked form is the only one written to DebugSaveLog and
                        // the event log.
                        string secretArgLog = signProcess.StartInfo.Arguments;
                        // signtoolcertpassword must not be null here, because its Length is read
                        // directly. A password containing a space is wrapped in quotes unless it
                        // already starts with one, so a b becomes /p "a b".
                        if (packArguments.signtoolcertpassword.Length > 0)
                        {
                            if (!packArguments.signtoolcertpassword.StartsWith("\"") && packArguments.signtoolcertpassword.Contains(" "))
                            {
                                signProcess.StartInfo.Arguments += " /p \"" + packArguments.signtoolcertpassword + "\"";
                            }
                            else
                            {
                                signProcess.StartInfo.Arguments += " /p " + packArguments.signtoolcertpassword;
                            }
                            secretArgLog += " /p ";
                            foreach (char currentC in packArguments.signtoolcertpassword)
                            {
                                secretArgLog += "#";
                            }
                        }

                        // The quoted package path comes last, after every option, in both the real
                        // arguments and the logged form.
                        signProcess.StartInfo.Arguments += " \"" + packageFilename + "\"";
                        secretArgLog += " \"" + packageFilename + "\"";

                        // SignShowWindow decides whether the tool gets a console window. Output is
                        // still captured, because only stderr is redirected.
                        signProcess.StartInfo.CreateNoWindow = !(packArguments.SignShowWindow);
                        signProcess.StartInfo.UseShellExecute = false;
                        // Only stderr is redirected, so reading it to the end before WaitForExit
                        // cannot stall on a full stdout pipe.
                        signProcess.StartInfo.RedirectStandardError = true;

                        msg = signProcess.StartInfo.FileName + " " + secretArgLog;

                        DebugSaveLog += "\n" + msg + "\n";
                        DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);

                        signProcess.Start();
                        string errorOutput = signProcess.StandardError.ReadToEnd();
                        signProcess.WaitForExit();
                        // Any nonzero exit is recorded as bTimestampingError, whatever the tool's
                        // reason. A zero exit clears both error flags and makes the method return
                        // true.
                        if (signProcess.ExitCode != 0)
                        {
                            bTimestampingError = true;
                        }
                        else
                        {
                            retVal = true;
                            bPackingError = false;
                            bTimestampingError = false;
                        }
                        // Each line of the tool's error text is indented under the command line in
                        // DebugSaveLog.
                        if (errorOutput.Length > 0)
                        {
                            errorOutput = errorOutput.Replace("\n", "\n\t");
                            DebugSaveLog += "\n\t" + errorOutput;
                        }
                        // Formatting with "X" shows a negative int as its two's-complement value.
                        // For example, -2147024894 prints as 0x80070002.
                        msg = signProcess.StartInfo.FileName + " returns exit code: 0x" + signProcess.ExitCode.ToString("X");

                        DebugSaveLog += "\n" + msg + "\n";
                        // Logged at level 85, above the default TC_DebugLevel of 80, so the exit
                        // code reaches the event log only after UnPack2 ran with a level of 85 or
                        // more.
                        DumpToEventlog(85, msg, (int)TMEventIDs.GeneralInfo);

                    }
                    break;
                case 1: //  KeyLocker
                    // Method 1 needs a key-pair alias. The alias is inserted without quotes, so it
                    // has to be a single token with no spaces.
                    if ((packArguments.keylockerkeypair != null) && packArguments.keylockerkeypair.Length > 0)
                    {
                        // If the tool's install location is found in the registry, it becomes the
                        // process working directory. A null or empty result leaves the working
                        // directory unset.
                        string keypasspath = GetKeyPassToolsPath();
                        Process signProcess = new Process();
                        signProcess.StartInfo.UseShellExecute = false;
                        signProcess.StartInfo.FileName = "smctl.exe";
                        // --input takes the quoted package path. This method adds no password or
                        // timestamp options for this tool.
                        signProcess.StartInfo.Arguments = " sign --verbose --keypair-alias " +
                            packArguments.keylockerkeypair + " --input " + "\"" + packageFilename + "\"";

                        signProcess.StartInfo.CreateNoWindow = !(packArguments.SignShowWindow);
                        signProcess.StartInfo.UseShellExecute = false;
                        signProcess.StartInfo.RedirectStandardError = true;
                        if (keypasspath != null && keypasspath.Length > 0)
                        {
                            signProcess.StartInfo.WorkingDirectory = keypasspath;
                        }

                        // Logged without masking, because these arguments contain no password.
                        msg = signProcess.StartInfo.FileName + " " + signProcess.StartInfo.Arguments;

                        DebugSaveLog += "\n" + msg + "\n";
                        DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);

                        signProcess.Start();
                        string errorOutput = signProcess.StandardError.ReadToEnd();
                        signProcess.WaitForExit();
                        if (signProcess.ExitCode != 0)
                        {
                            bTimestampingError = true;
                        }
                        else
                        {
                            retVal = true;
                            bTimestampingError = false;
                            bPackingError = false;
                        }
                        if (errorOutput.Length > 0)
                        {
                            errorOutput = errorOutput.Replace("\n", "\n\t");
                            DebugSaveLog += "\n\t" + errorOutput;
                        }
                        msg = signProcess.StartInfo.FileName + " returns exit code: 0x" + signProcess.ExitCode.ToString("X");

                        DebugSaveLog += "\n" + msg + "\n";
                        DumpToEventlog(85, msg, (int)TMEventIDs.GeneralInfo);

                    }
                    break;
                case 2: //  Azure KeyVault
                    // Method 2 needs a certificate thumbprint. /sha1 selects the certificate by
                    // that thumbprint.
                    if ((packArguments.tokenthumbprint != null) && packArguments.tokenthumbprint.Length > 0)
                    {
                        // When tokentimestamp is empty a fixed default server is used, so this
                        // method always adds /tr.
                        string timestampserver = "http://timestamp.digicert.com";
                        if ((packArguments.tokentimestamp != null) && packArguments.tokentimestamp.Length > 0)
                        {
                            timestampserver = packArguments.tokentimestamp;
                        }

                        Process signProcess = new Process();
                        signProcess.StartInfo.UseShellExecute = false;
                        signProcess.StartInfo.FileName = "signtool.exe";
                        signProcess.StartInfo.Arguments =
                            "sign  " +
                            "/sha1 " + packArguments.tokenthumbprint +
                            " /a /debug /v /fd SHA256" +
                            " /td SHA256";
                        if ((timestampserver != null) && timestampserver.Length > 0)
                        {
                            signProcess.StartInfo.Arguments += " /tr " + timestampserver;
                        }

                        // There is no password in this command, so the logged form is the same as
                        // the real arguments.
                        string secretArgLog = signProcess.StartInfo.Arguments;
                        signProcess.StartInfo.Arguments += " \"" + packageFilename + "\"";
                        secretArgLog += " \"" + packageFilename + "\"";

                        signProcess.StartInfo.CreateNoWindow = !(packArguments.SignShowWindow);
                        signProcess.StartInfo.UseShellExecute = false;
                        signProcess.StartInfo.RedirectStandardError = true;

                        msg = signProcess.StartInfo.FileName + " " + secretArgLog;

                        DebugSaveLog += "\n" + msg + "\n";
                        DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);

                        signProcess.Start();
                        string errorOutput = signProcess.StandardError.ReadToEnd();
                        signProcess.WaitForExit();
                        if (signProcess.ExitCode != 0)
                        {
                            bTimestampingError = true;
                        }
                        else
                        {
                            retVal = true;
                            bTimestampingError = false;
                            bPackingError = false;
                        }
                        if (errorOutput.Length > 0)
                        {
                            errorOutput = errorOutput.Replace("\n", "\n\t");
                            DebugSaveLog += "\n\t" + errorOutput;
                        }
                        msg = signProcess.StartInfo.FileName + " returns exit code: 0x" + signProcess.ExitCode.ToString("X");

                        DebugSaveLog += "\n" + msg + "\n";
                        DumpToEventlog(85, msg, (int)TMEventIDs.GeneralInfo);
                    }
                    break;
                case 3:     //  custom signing command
                case 99:    //  developer signing command
                    // Methods 3 and 99 share this code and need a non-empty command string.
                    if ((packArguments.customSigningString != null) && packArguments.customSigningString.Length > 0)
                    {
                        Process signProcess = new Process();
                        signProcess.StartInfo.UseShellExecute = false;
                        // The user's command string is split into an executable path and its
                        // arguments.
                        SplitFilePathAndArguments argSplitup = new SplitFilePathAndArguments(packArguments.customSigningString);
                        signProcess.StartInfo.FileName = argSplitup.FilePath;
                        // The quoted package path is always appended after the user's arguments,
                        // so the command must take the file to sign as its final argument.
                        signProcess.StartInfo.Arguments = argSplitup.Arguments + " \"" + packageFilename + "\"";
                        string secretArgLog = signProcess.StartInfo.Arguments;

                        signProcess.StartInfo.CreateNoWindow = !(packArguments.SignShowWindow);
                        signProcess.StartInfo.UseShellExecute = false;
                        signProcess.StartInfo.RedirectStandardError = true;

                        msg = signProcess.StartInfo.FileName + " " + secretArgLog;

                        DebugSaveLog += "\n" + msg + "\n";
                        DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);

                        signProcess.Start();
                        string errorOutput = signProcess.StandardError.ReadToEnd();
                        signProcess.WaitForExit();
                        if (signProcess.ExitCode != 0)
                        {
                            bTimestampingError = true;
                        }
                        else
                        {
                            retVal = true;
                            bTimestampingError = false;
                            bPackingError = false;
                        }
                        if (errorOutput.Length > 0)
                        {
                            errorOutput = errorOutput.Replace("\n", "\n\t");
                            DebugSaveLog += "\n\t" + errorOutput;
                        }
                        msg = signProcess.StartInfo.FileName + " returns exit code: 0x" + signProcess.ExitCode.ToString("X");
                        DebugSaveLog += "\n" + msg + "\n";

                        DumpToEventlog(85, msg, (int)TMEventIDs.GeneralInfo);
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Reads InstallLocation from the 32-bit registry view under HKLM. Returns null when the
        /// key is missing, and any exception, such as denied access, is swallowed and also gives
        /// null. If the key exists without that value, Convert.ToString returns an empty string,
        /// which the caller treats like null.
        /// </summary>
        private string GetKeyPassToolsPath()
        {
            string retVal = null;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\DigiCert\InstalledProducts\DigiCert Keylocker Tools");
                if (key != null)
                {
                    retVal = Convert.ToString(key.GetValue("InstallLocation"));
                }
            }
            catch
            { }
            return retVal;
        }

        #endregion

        #region Customize code
        /// <summary>
        /// Returns true when a uap6 extension with category windows.loaderSearchPathOverride
        /// already lists path. The category must match exactly, case included, while folder paths
        /// are compared ignoring case under the current culture. A null anywhere along the manifest
        /// chain gives false.
        /// </summary>
        public bool FindLoaderSearchOrder(string path)
        {
            if (appxmanifest != null && appxmanifest.IManifestPackage != null &&
                appxmanifest.IManifestPackage.man_PackageExtensions != null &&
                appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6 != null)
            {
                foreach (PackageExtension package in appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6)
                {
                    // Extensions of that category whose entry list is null are skipped instead of
                    // being dereferenced.
                    if (package.Category.Equals("windows.loaderSearchPathOverride") &&
                        package.loaderSearchPathOverride.LoaderSearchPathEntryList != null)
                    {
                        foreach (LoaderSearchPathEntry entry in package.loaderSearchPathOverride.LoaderSearchPathEntryList)
                        {
                            if (entry.FolderPath.Equals(path, StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds path as a new entry in the first loaderSearchPathOverride extension that has fewer
        /// than five entries. When the extension list is empty, it creates the list and the
        /// extension first. Returns false when the path is already listed, when no matching
        /// extension has room, when the list holds only other categories, or when anything throws,
        /// for example when no manifest is loaded.
        /// </summary>
        public bool AddLoaderSearchOrderPath(string path)
        {
            bool bRetVal = false;
            try
            {
                //  Check for if it exists...
                if (!FindLoaderSearchOrder(path))
                {
                    // The extension container and its uap6 list are created on demand, so a
                    // manifest that had no package extensions can still receive one.
                    if (appxmanifest.IManifestPackage.man_PackageExtensions == null)
                    {
                        appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                    }
                    if (appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6 == null)
                    {
                        appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6 = new List<PackageExtension>();
                    }
                    // A new override extension is created only when the uap6 list is empty. If the
                    // list already holds other categories, no override is added and the loop below
                    // finds nothing to fill.
                    if (appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6.Count == 0)
                    {
                        var newExt = new PackageExtension(null);
                        newExt.Category = "windows.loaderSearchPathOverride";
                        newExt.loaderSearchPathOverride = new LoaderSearchPathOverride(null);
                        appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6.Add(newExt);
                    }
                    // An override extension whose inner objects are null is repaired in place
                    // before an entry is added.
                    foreach (PackageExtension package in appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Uap6)
                    {
                        if (package.Category.Equals("windows.loaderSearchPathOverride"))
                        {
                            if (package.loaderSearchPathOverride == null)
                            {
                                package.loaderSearchPathOverride = new LoaderSearchPathOverride(null);
                            }
                            if (package.loaderSearchPathOverride.LoaderSearchPathEntryList == null)
                            {
                                package.loaderSearchPathOverride.LoaderSearchPathEntryList = new List<LoaderSearchPathEntry>();
                            }
                            // Each override extension holds at most five entries. A full one is
                            // passed over, and the loop moves on to any later matching extension.
                            if (package.loaderSearchPathOverride.LoaderSearchPathEntryList.Count < 5)
                            {
                                LoaderSearchPathEntry entry = new LoaderSearchPathEntry(null);
                                entry.FolderPath = path;
                                package.loaderSearchPathOverride.LoaderSearchPathEntryList.Add(entry);
                                bRetVal = true;
                                return bRetVal;
                            }
                        }
                    }
                }
            }
            catch
            { }
            return bRetVal;
        }
        #endregion

        #region Packing / UnPacking code
        /// <summary>
        /// GetStats - a fast routine to save the info for the startup status lines.
        /// </summary>
        /// <param name="filename">package filename</param>
        /// <returns>success/failure</returns>
        public bool GetStats(string filename)
        {
            // The result is false only when an exception is thrown; the try block otherwise
            // returns true directly.
            bool retVal = false;
            bIsUnpacked = false;
            SourcePackageFilePath = filename;
            StringBuilder AppVFilenameSB = new StringBuilder(filename);
            DebugOpenLog = "";

            StringBuilder LogStringBuilder = new StringBuilder(64000);
            try
            {
                // A null unpack folder is passed, so only the file count and the longest path are
                // read.
                IntPtr meReader = CreateUnPackageClass(AppVFilenameSB, null, LogStringBuilder);
                if (meReader != IntPtr.Zero)
                {
                    fileCount = GetFileCount(meReader);
                    longestPath = GetLongestPath(meReader);
                }
                // CloseReader is called even when the handle is IntPtr.Zero, and the method then
                // returns true. In that case fileCount and longestPath keep their previous values.
                CloseReader(meReader);
                return true;
            }
            catch (Exception ex)
            {
                // GetLastWin32Error returns the last error recorded on this thread by a P/Invoke
                // call declared with SetLastError, which may come from an earlier native call than
                // the one that threw.
                int errorCode = Marshal.GetLastWin32Error();
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred getting package stats", ex.Message + " ERROR=" + errorCode.ToString());
                DebugOpenLog += "\nEXCEPTION: " + ex.Message + " ERROR=" + errorCode.ToString();
            }
            return retVal;
        }


        /// <summary>
        /// Saves the edited manifest, config JSON and registry with backups, then rebuilds the
        /// package from the temp folder and optionally signs it, or, with UseCim or UseVHDx, makes an
        /// App Attach image of the opened package file instead. Failures are reported through
        /// bPackingError and bTimestampingError rather than thrown. Progress is reported on a fixed
        /// 0..100 scale; startpct and endpct are not used.
        /// </summary>
        public void Pack(PackArguments packargs, BackgroundWorker worker = null, int startpct=0, int endpct=100)
        {
            // DebugSaveLog is reset, and both failure flags are cleared, at the start of every
            // save.
            DebugSaveLog = "Log of save activity...\n";
            bPackingError = false;
            bTimestampingError = false;
            // packargs.filename is the output of the pack or image tool and also the file that
            // gets signed.
            string packageFilename = packargs.filename;

            try
            {
                //  Manifest to save
                Ingredient manifest = FindIngredient_ByPackageName("AppXManifest.xml");
                // Writes the edited manifest over the AppXManifest.xml ingredient and keeps a
                // backup. appxmanifest must be loaded, so for a bundle this throws into the catch
                // at the end. A false result sets bPackingError, but the JSON and registry saves
                // still run.
                bool bSaveOk = appxmanifest.UpdateManifestWithBackup(manifest, packargs.VersionCommentForManifest);

                if (!bSaveOk)
                {
                    bPackingError = true;
                }
                string msg = "Manifest backup complete.";
                DebugSaveLog += "\n" + msg + "\n";
                msg = "Manifest save with backup result = " + bSaveOk.ToString();
                DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);
                DebugSaveLog += msg + "\n";
                if (worker != null)
                {
                    // Pack reports progress on a 0 to 100 scale: 15 after the manifest, 20 after
                    // the JSON, 30 after the registry, 80 after the pack tool, and 100 at the end
                    // or on an exception.
                    worker.ReportProgress(15);
                }
                //  Json file to save
                Ingredient json = ingredients.FindIngredientByPackageNameNoFolder(s_json);
                // A Config.Json found anywhere in the tree is checked by reading the file as it is
                // on disk into a separate PsfJson. If that file cannot be read or lists no apps,
                // it is not used as the save target. The edited in-memory psfJson is what gets
                // written either way.
                if (json != null)
                {
                    PsfJson.PsfJson psfjson = new PsfJson.PsfJson();
                    if (psfjson.ReadFile(json.SourceName))
                    {
                        if (psfjson.GetAppCount == 0)
                        {
                            json = null;  // Don't bother saving
                        }
                    }
                    else
                    { json = null; }
                }
                if (json != null)
                {
                    //  first copy old packageFilename to backup
                    try
                    {
                        // Backups go to a sibling folder named after the temporary folder with
                        // .Backup added, so they are not packed. An older backup is deleted first,
                        // so only the copy from just before this save remains.
                        DirectoryInfo di = new DirectoryInfo(this.ingredients.BaseLocalTempFolder + ".Backup");
                        if (!di.Exists)
                        {
                            di.Create();
                        }
                        FileInfo fi = new FileInfo(di.FullName + "\\config.json.bak");
                        if (fi.Exists)
                        {
                            fi.Delete();
                        }
                        File.Copy(json.SourceName, fi.FullName);
                        DebugSaveLog += "\nBackup copy of json file saved.\n";
                        DumpToEventlog(80, "Backup copy of json file saved.", (int)TMEventIDs.GeneralInfo);

                    }
                    catch (Exception ex)
                    {
                        // A failed backup is reported but does not stop the JSON save below.
                        ZalsaTia.ZalsaTia_PROVIDER.EventWritePackGeneralException(this.ingredients.BaseLocalTempFolder + ".Backup\\config.json.bak", "An unexpected exception occurred in Json backup processing", ex.Message);
                    }
                    //  then save the new packageFilename
                    bool bJSONSaveOk = psfJson.WriteFile(json.SourceName);

                    // psfJson must be set whenever such a file exists. It overwrites the file on
                    // disk, and a failed write sets bPackingError.
                    if (!bJSONSaveOk)
                    {
                        bPackingError = true;
                    }
                    msg = "Json file saved result = " + bJSONSaveOk.ToString();
                    DebugSaveLog += msg + "\n";
                    DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);
                }
                else if (psfJson != null)
                {
                    // With no usable Config.Json in the tree, an in-memory psfJson is still
                    // written back to the path it was read from.
                    bool bJSONSaveOk = psfJson.WriteFile(psfJson.OrigFile);

                    if (!bJSONSaveOk)
                    {
                        bPackingError = true;
                    }
                    msg = "\nJson file saved result = " + bJSONSaveOk.ToString();
                    DebugSaveLog += "\n" + msg + "\n";
                    DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);
                }
                else
                {
                    msg = "No json file required.";
                    DebugSaveLog += "\n" + msg + "\n";
                    DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);
                }
                if (worker != null)
                {
                    worker.ReportProgress(20);
                }
                //  Registry file
                Ingredient registry = FindIngredient_ByPackageName(s_registry);
                // Registry.dat is looked up by its exact package name, so only a root-level file
                // is backed up and rewritten from virtualregistry.
                if (registry != null)
                {
                    //  first copy old packageFilename to backup
                    DirectoryInfo di = new DirectoryInfo(this.ingredients.BaseLocalTempFolder + ".Backup");
                    if (!di.Exists)
                    {
                        di.Create();
                    }
                    FileInfo fi = new FileInfo(di.FullName + "\\Registry.dat.bak");
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }
                    // Unlike the JSON backup, this copy has no local try. A failure here abandons
                    // the rest of the save through the outer catch.
                    File.Copy(registry.SourceName, fi.FullName);
                    DebugSaveLog += "\nBackup copy of Registry file created.\n";
                    DumpToEventlog(80, "Backup copy of Registry file created.", (int)TMEventIDs.GeneralInfo);
                    //  then save the new packageFilename
                    bool bRegistrySaveOk = virtualregistry.WriteFile(registry.SourceName);
                    if (!bRegistrySaveOk)
                    {
                        bPackingError = true;
                    }
                    msg = "Registry file saved result = " + bRegistrySaveOk.ToString();
                    DebugSaveLog += msg + "\n";
                    DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);
                }
                if (worker != null)
                {
                    worker.ReportProgress(30);
                }
                //  save the packageFilename
                if (!packargs.UseCim && !packargs.UseVHDx)
                {
                    // Without UseCim or UseVHDx, the temporary folder is packed into a new package
                    // file and then optionally signed. Otherwise an image is built instead, and
                    // there is no signing step.
                    Process repackProcess = new Process();

                    // makemsix is the default. makeappx is used when the package has UTF-16 paths
                    // or UseMakeAppX asks for it. Both read content from _TempFolder and write to
                    // packageFilename, and makeappx gets /o so that an existing output file is
                    // overwritten.
                    if (!packargs.HasUtf16Paths && !packargs.UseMakeAppX)
                    {
                        repackProcess.StartInfo.UseShellExecute = false;
                        //  MAKE_MSIX.EXE
                        repackProcess.StartInfo.FileName = "makemsix.exe";
                        repackProcess.StartInfo.Arguments = "pack -d \"" + _TempFolder + "\" -p \"" + packageFilename + "\"";
                        repackProcess.StartInfo.CreateNoWindow = true;
                        repackProcess.StartInfo.UseShellExecute = false;
                        repackProcess.StartInfo.RedirectStandardOutput = true;
                        repackProcess.StartInfo.RedirectStandardError = true;

                        DebugSaveLog += "\n" + repackProcess.StartInfo.FileName + " " + repackProcess.StartInfo.Arguments + "\n";
                        DumpToEventlog(80, repackProcess.StartInfo.FileName + " " + repackProcess.StartInfo.Arguments, (int)TMEventIDs.GeneralInfo);
                    }
                    else
                    {
                        //  MAKEAPPX.EXE
                        repackProcess.StartInfo.UseShellExecute = false;
                        repackProcess.StartInfo.FileName = "makeappx.exe";
                        repackProcess.StartInfo.Arguments = "pack /o /d \"" + _TempFolder + "\" /p \"" + packageFilename + "\"";
                        repackProcess.StartInfo.CreateNoWindow = true;
                        repackProcess.StartInfo.UseShellExecute = false;
                        repackProcess.StartInfo.RedirectStandardOutput = true;
                        repackProcess.StartInfo.RedirectStandardError = true;

                        DebugSaveLog += "\n" + repackProcess.StartInfo.FileName + " " + repackProcess.StartInfo.Arguments + "\n";
                        DumpToEventlog(80, repackProcess.StartInfo.FileName + " " + repackProcess.StartInfo.Arguments, (int)TMEventIDs.GeneralInfo);
                    }
                    // The whole command line is already in DebugSaveLog and the event log before
                    // the tool starts, so it is recorded even if Start throws.
                    repackProcess.Start();

                    // stderr is read in the background while stdout is read here, so a tool that
                    // fills the stderr pipe while stdout is still open does not block.
                    System.Threading.Tasks.Task<string> errorRead = repackProcess.StandardError.ReadToEndAsync();
                    // stdout is read to the end before WaitForExit, so a tool with a lot of output
                    // cannot block on a full pipe while this thread waits.
                    string standardOutput = repackProcess.StandardOutput.ReadToEnd();
                    string errorOutput = errorRead.Result;
                    repackProcess.WaitForExit();
                    if (standardOutput.Length > 0)
                    {
                        // Long output is trimmed in DebugSaveLog to its first 240 characters plus
                        // a tail. On success the tail is the last 320 characters. On failure it is
                        // the last 1120 characters, or everything after the head when the output
                        // is at most 1360 long. For 1000 characters and a nonzero exit, len is
                        // 760, so characters 240 to 999 follow the head with nothing repeated.
                        if (standardOutput.Length > 640)
                        {
                            string appendStdOutput = standardOutput.Substring(0, 240);
                            appendStdOutput = appendStdOutput.Replace("\n", "\n\t");
                            DebugSaveLog += "\n\t" + appendStdOutput + " .....\n";
                            int len;
                            if (repackProcess.ExitCode == 0)
                            {
                                if (standardOutput.Length > 560)
                                {
                                    len = 320;
                                }
                                else
                                {
                                    len = standardOutput.Length - 240;
                                }
                            }
                            else
                            {
                                if (standardOutput.Length > 1360)
                                {
                                    len = 1120;
                                }
                                else
                                {
                                    len = standardOutput.Length - 240;
                                }
                            }
                            appendStdOutput = standardOutput.Substring(standardOutput.Length - len);
                            appendStdOutput = appendStdOutput.Replace("\n", "\n\t");
                            DebugSaveLog += "\t.....\n\t" + appendStdOutput + "\n";
                        }
                        else
                        {
                            standardOutput = standardOutput.Replace("\n", "\n\t");
                            DebugSaveLog += "\n\t" + standardOutput;
                        }
                    }
                    if (errorOutput.Length > 0)
                    {
                        errorOutput = errorOutput.Replace("\n", "\n\t");
                        DebugSaveLog += "\n\t" + errorOutput;
                    }

                    msg = repackProcess.StartInfo.FileName + " returns exit code: 0x" + repackProcess.ExitCode.ToString("X");

                    DebugSaveLog += "\n" + msg + "\n";

                    // The exit code is cast to uint so that codes above int.MaxValue, such as
                    // 0x80070002, can be matched as case labels. Each known code appends its name
                    // to DebugSaveLog, and an unknown code adds nothing beyond the hex value
                    // already logged.
                    switch ((uint)(repackProcess.ExitCode))
                    {
                        case 0: break;
                        case 0x80004001: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is NotImplemented error.\n"; break;
                        case 0x8000FFFF: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is Unexpected error.\n"; break;
                        case 0x80030009: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is Stg_E_Invalidpointer error.\n"; break;
                        case 0x8004D003: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is InvalidState error.\n"; break;
                        case 0x80070002: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is FileNotFound error.\n"; break;
                        case 0x8007000B: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is BadFormat error.\n"; break;
                        case 0x8007000D: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is InvalidData error.\n"; break;
                        case 0x8007000E: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is OutOfMemory error.\n"; break;
                        case 0x80070032: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is NotSupported error.\n"; break;
                        case 0x80070057: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is InvalidParameter error.\n"; break;
                        case 0x8000000B: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is OutOfBounds error.\n"; break;
                        case 0x80080200: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is PackagingErrorInternal error.\n"; break;

                        case 0x8BAD0001: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is FileOpen error.\n"; break;
                        case 0x8BAD0002: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is FileSeek error.\n"; break;
                        case 0x8BAD0003: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is FileRead/Write error.\n"; break;
                        case 0x8BAD0004: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is FileCreateDirectory error.\n"; break;
                        case 0x8BAD0005: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is FileSeekOutOfRange error.\n"; break;
                        case 0x8BAD0011: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is ZipCentralDirectoryHeader error.\n"; break;
                        case 0x8BAD0012: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is ZipLocalFileHeader error.\n"; break;
                        case 0x8BAD0013: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is Zip64EOCDRecord error.\n"; break;
                        case 0x8BAD0014: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is Zip64EOCDLocator error.\n"; break;
                        case 0x8BAD0015: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is ZipEOCDRecord error.\n"; break;
                        case 0x8BAD0016: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is ZipHiddenData error.\n"; break;
                        case 0x8BAD0017: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is ZipBadExtendedData error.\n"; break;

                        case 0x8BAD0021: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is InflateInitialize error.\n"; break;
                        case 0x8BAD0022: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is InflateRead error.\n"; break;
                        case 0x8BAD0023: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is InflateCorruptData error.\n"; break;
                        case 0x8BAD0081: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is DeflateWrite error.\n"; break;
                        case 0x8BAD0082: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is DeflateInitialize error.\n"; break;
                        case 0x8BAD0083: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is DeflateRead error.\n"; break;

                        case 0x8BAD0031: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is MissingAppxSignatureP7X error.\n"; break;
                        case 0x8BAD0032: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is MissingContextTypes error.\n"; break;
                        case 0x8BAD0033: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is MissingAppXBlockMapXML error.\n"; break;
                        case 0x8BAD0034: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is MissingAppXManifestXML error.\n"; break;
                        case 0x8BAD0035: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is DuplicateFootprintFile error.\n"; break;
                        case 0x8BAD0036: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is UnknownFileNameEncoding error.\n"; break;
                        case 0x8BAD0037: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is DuplicateFile error.\n"; break;

                        case 0x8BAD0041: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is SignatureInvalid error.\n"; break;
                        case 0x8BAD0042: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is CertNotTrusted error.\n"; break;
                        case 0x8BAD0043: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is PublisherMismatch error.\n"; break;
                        case 0x8BAD0051: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is BlockMapSemantic error.\n"; break;
                        case 0x8BAD0052: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is BlockMapInvalidData error.\n"; break;
                        case 0x8BAD0061: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is AppXManifestSemanticError error.\n"; break;
                        case 0x8BAD0071: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is PackageIsBundle error.\n"; break;

                        case 0x8BAD1001: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is XmlWarning error.\n"; break;
                        case 0x8BAD1002: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is XmlError error.\n"; break;
                        case 0x8BAD1003: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is XmlFatal error.\n"; break;
                        case 0x8BAD1004: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is XmlInvalidData error.\n"; break;

                        case 0xC00CE169: DebugSaveLog += "Error " + repackProcess.ExitCode.ToString("X") + " is an AppXManifest file schema validation error.\n"; break;
                    }
                    DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);
                    if (worker != null)
                    {
                        worker.ReportProgress(80);
                    }
                    // Signing runs only after the pack tool exits with 0. A failed pack is never
                    // signed.
                    if (repackProcess.ExitCode == 0)
                    {

                        if (packargs.DoSign)
                        {
                            //  Signing is tried a second time if the first attempt fails
                            if (!trySigningPackage(packargs, packageFilename, msg))
                            {
                                msg = msg + "\nIssue signing; could be the internet. Try second time.\n";
                                // A second failure sets bTimestampingError and leaves the file
                                // unsigned. bPackingError stays as it was before signing.
                                if (!trySigningPackage(packargs, packageFilename, msg))
                                {
                                    bTimestampingError = true;
                                    msg = msg + "\nSigning failed second time.\n";
                                }
                            }


                        }
                        else
                        {
                            DebugSaveLog += "Don't forget to sign the package!!!!!\n";
                        }
                    }
                    else
                    {
                        // A nonzero exit from the pack tool sets bPackingError and skips signing,
                        // even when DoSign is set.
                        bPackingError = true;
                        DebugSaveLog += "***** ERROR IN CREATING PACKAGE, Signing skipped.\n";
                    }
                }
                else
                {
                    // An App Attach image is made by msixmgr.exe from the package file that was
                    // opened (SourcePackageFilePath) into packargs.filename. UseCim asks for CIM;
                    // otherwise the image file's extension, .vhd or .vhdx, gives the type.
                    string fileType = "CIM";
                    if (!packargs.UseCim)
                    {
                        // For example, an output named out.vhdx gives file type VHDX, and out.vhd
                        // gives VHD.
                        fileType = Path.GetExtension(packageFilename).TrimStart('.').ToUpper();
                    }
                    Process imageProcess = new Process();
                    imageProcess.StartInfo.FileName = "msixmgr.exe";
                    // Only the source package, the destination and the file type vary. The other
                    // options are fixed for every image.
                    imageProcess.StartInfo.Arguments = "-Unpack -packagePath \"" + SourcePackageFilePath + "\" -destination \"" + packageFilename + "\" -applyacls -create -filetype " + fileType + " -rootDirectory apps";
                    imageProcess.StartInfo.CreateNoWindow = true;
                    imageProcess.StartInfo.UseShellExecute = false;
                    imageProcess.StartInfo.RedirectStandardOutput = true;
                    imageProcess.StartInfo.RedirectStandardError = true;

                    DebugSaveLog += "\n" + imageProcess.StartInfo.FileName + " " + imageProcess.StartInfo.Arguments + "\n";
                    DumpToEventlog(80, imageProcess.StartInfo.FileName + " " + imageProcess.StartInfo.Arguments, (int)TMEventIDs.GeneralInfo);
                    imageProcess.Start();
                    // stderr is read in the background while stdout is read here, so a tool that
                    // fills the stderr pipe while stdout is still open does not block.
                    System.Threading.Tasks.Task<string> errorRead = imageProcess.StandardError.ReadToEndAsync();
                    string standardOutput = imageProcess.StandardOutput.ReadToEnd();
                    string errorOutput = errorRead.Result;
                    imageProcess.WaitForExit();
                    if (standardOutput.Length > 0)
                    {
                        DebugSaveLog += "\n\t" + standardOutput.Replace("\n", "\n\t");
                    }
                    if (errorOutput.Length > 0)
                    {
                        DebugSaveLog += "\n\t" + errorOutput.Replace("\n", "\n\t");
                    }
                    msg = imageProcess.StartInfo.FileName + " returns exit code: 0x" + imageProcess.ExitCode.ToString("X");
                    DebugSaveLog += "\n" + msg + "\n";
                    DumpToEventlog(80, msg, (int)TMEventIDs.GeneralInfo);
                    // A nonzero exit sets bPackingError. Progress then goes straight from 30 to
                    // 100.
                    if (imageProcess.ExitCode != 0)
                    {
                        bPackingError = true;
                        DebugSaveLog += "***** ERROR IN CREATING IMAGE.\n";
                    }
                }
                DumpToEventlog(90, "Save Complete.", (int)TMEventIDs.GeneralInfo);
                if (worker != null)
                {
                    worker.ReportProgress(100);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends here. The save is marked as failed, a
                // modal message box shows the last Win32 error code, and progress is still moved
                // to 100 on this path.
                int errorCode = Marshal.GetLastWin32Error();
                ZalsaTia.ZalsaTia_PROVIDER.EventWritePackGeneralException(packargs.filename, "An unexpected exception occurred " + errorCode.ToString(), ex.Message);
                bPackingError = true;
                ShowSaveError(errorCode);
                DebugSaveLog += "\nUnexpected packaging exception = " + ex.Message + "\n";
                if (worker != null)
                {
                    worker.ReportProgress(100);
                }
            }
        }

        // Kept apart from Pack so that Pack itself loads where WPF is absent (Mono).
        private static void ShowSaveError(int errorCode)
        {
            System.Windows.MessageBox.Show("Error saving file.", "ZalsaTia Error " + errorCode.ToString(),
                MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Adds up the file lengths in d and, through recursion, in every subfolder. For a folder
        /// with files of 10 and 20 bytes and one subfolder holding a 5-byte file, it returns 35.
        /// Errors from GetFiles or GetDirectories, such as denied access, are not caught here.
        /// </summary>
        public ulong DirSize(DirectoryInfo d)
        {
            ulong size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                size += (ulong)fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                size += DirSize(di);
            }
            return size;
        }

        /// <summary>
        /// UnPack2 is the standard unpack command. Currently, the default route is to use 
        /// the .Net internal class to do the unpack.  alternateOpenerUsed will be set to
        /// true if we couldn't unpack using the internal class. Faster, more efficient, and
        /// allows UTF-8 file name, but is less tolerant to badly formed packages.
        /// UnPack2 extracts the package into a temporary folder and loads the ingredients
        /// for package analysis and repackaging.
        /// </summary>
        /// <param name="filename">Path to package</param>
        /// <param name="DebugLevel">Debug Level of output to Eventlog</param>
        public void UnPack2(string filename, int DebugLevel, BackgroundWorker worker = null)
        {
            // The shared static debug level is set first, so every log call during this open, and
            // any later call on any instance, uses it.
            TC_DebugLevel = DebugLevel;
            // State from an earlier open is reset before any work. bIsUnpacked becomes true only
            // at the end, so an early return or a caught exception leaves it false.
            bIsUnpacked = false;
            SourcePackageFilePath = filename;
            StringBuilder AppVFilenameSB = new StringBuilder(filename);
            DebugOpenLog = "";
            longestPath = 0;
            fileCount = 0;
            alternateOpenerUsed = false;

            StringBuilder LogStringBuilder = new StringBuilder(64000);
            try
            {
                // A new random folder name under local application data is used on every call, so
                // repeated opens never share a folder. Earlier folders are not deleted here.
                _TempFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Temp\\" + Path.GetRandomFileName();
                // The analysis report is written to, and shipped from, the root of this folder.
                OutputReportAnalysis.BaseTempPath = _TempFolder;
                string msg = "Temp Folder is " + _TempFolder;
                DebugOpenLog += "\n\t" + msg;
                DumpToEventlog(5, msg, (int)TMEventIDs.GeneralInfo);
                // The ingredient set only records the base path, so it can be created before the
                // folder itself exists.
                ingredients = new Ingredients(_TempFolder);

                DirectoryInfo di = Directory.CreateDirectory(_TempFolder);

                StringBuilder BaseUnpackFolder = new StringBuilder(_TempFolder);
                DebugOpenLog += "\n\t" + di.FullName + " Exists=" + di.Exists.ToString() + " Att=" + di.Attributes.ToString();

                DebugOpenLog += LogStringBuilder.ToString();
                DumpToEventlog(80, "UnPack: " + LogStringBuilder.ToString(), (int)TMEventIDs.GeneralInfo);

                //  The normal .Net class is used to unpack the package first.
                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Extracting: " + AppVFilenameSB.ToString();
                    // UnPack2 reports progress on its own scale rather than in percent: 1000
                    // before ZIP extraction, 2000 when falling back, 4000 and 5000 around the name
                    // fix-up, 5000 to 10000 across the ingredient pass, and then up to 14000 for
                    // the special files.
                    worker.ReportProgress(1000);
                }

                try
                {
                    // Entry names are decoded as UTF-8. Any exception here, such as from a
                    // malformed archive or an entry that cannot be written, switches to the native
                    // reader below.
                    ZipFile.ExtractToDirectory(AppVFilenameSB.ToString(), BaseUnpackFolder.ToString(), Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in pkg extraction", ex.Message);
                    //  In Windows 11 23H2 "Copilot" packages actually use UTF16 File Paths. This code will handle some UTF16 problems
                    try
                    {
                        if (worker != null)
                        {
                            worker.ReportProgress(2000);
                        }
                        // The partly extracted folder is deleted and recreated, so the native
                        // reader starts from an empty directory.
                        Directory.Delete(_TempFolder, true);
                        di = Directory.CreateDirectory(_TempFolder);

                        // This time the reader is given the temporary folder as its unpack target.
                        IntPtr meReader = CreateUnPackageClass(AppVFilenameSB, BaseUnpackFolder, LogStringBuilder);
                        DebugOpenLog += LogStringBuilder.ToString();
                        DumpToEventlog(80, "UnPack: " + LogStringBuilder.ToString(), (int)TMEventIDs.GeneralInfo);

                        fileCount = GetFileCount(meReader);
                        msg = "Total Files in package=0x" + fileCount.ToString("x");
                        DebugOpenLog += "\n\t" + msg;

                        longestPath = GetLongestPath(meReader);
                        msg = "Longest path in package=0x" + longestPath.ToString("x");
                        DebugOpenLog += "\n\t" + msg;

                        // Zero entries means the reader found nothing to extract, so the method
                        // returns with bIsUnpacked still false.
                        if (fileCount > 0)
                        {
                            alternateOpenerUsed = true;
                            for (int ictr = 0; ictr < fileCount; ictr++)
                            {
                                // New buffers are allocated for each entry. The log buffer is
                                // cleared each time, so DebugOpenLog gets only the current entry's
                                // native text.
                                StringBuilder packageFilenameSB = new StringBuilder(2048);
                                packageFilenameSB.Clear();
                                StringBuilder content_typeSB = new StringBuilder(128);
                                content_typeSB.Clear();
                                UInt64 file_size = 0;
                                LogStringBuilder.Clear();
                                long rv = ProcessReadNextIngredientW(meReader, packageFilenameSB, 2048, content_typeSB, 128, ref file_size, LogStringBuilder, 62976) & 0xffff;
                                DebugOpenLog += LogStringBuilder.ToString();
                                if (rv < 0)
                                {
                                    DumpToEventlog(5, "Unpack file extraction issue on " + packageFilenameSB.ToString(), (int)TMEventIDs.GeneralError);
                                    DebugOpenLog += "\n****************************************  " + rv.ToString("x") + "  *************************************************";
                                }
                                // An empty name means the reader reported no file for this entry,
                                // so the status text is left as it was.
                                if (packageFilenameSB.Length > 0)
                                {
                                    LastStrings.LastExtractProcessedFile = "Extracted: " + packageFilenameSB.ToString();

                                    DumpToEventlog(80, LastStrings.LastExtractProcessedFile, (int)TMEventIDs.GeneralInfo);

                                }
                            }

                            //  Now find the footprint files
                            try
                            {
                                // Each footprint lookup has its own try, so one failure does not
                                // skip the rest. A missing manifest, block map or content-types
                                // file raises an error event. A missing signature or
                                // code-integrity catalog is only logged at level 80, because both
                                // are treated as optional.
                                StringBuilder appxmanifestBuilder = new StringBuilder(2048);
                                appxmanifestBuilder.Clear();
                                LogStringBuilder.Clear();
                                if (GetAppXManifestFile(meReader, appxmanifestBuilder, 2048, LogStringBuilder, 64000))
                                {
                                    // MAKE_MSIX doesn't identify them as footprint files, FYI
                                    fileCount++;
                                }
                                else
                                {
                                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteOtherError(filename, "Unable to locate appxmanifest.xml in the package.");
                                }
                            }
                            catch (Exception ex3)
                            {
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in locating appxmanifest", ex3.Message);
                            }

                            StringBuilder blockmapBuilder = new StringBuilder(2048);
                            blockmapBuilder.Clear();
                            // The buffer is replaced by one holding the expected file name before
                            // the call. The integer argument selects the file kind, using the
                            // codes listed on GetFootprintFile.
                            blockmapBuilder = new StringBuilder(s_blockmap);
                            LogStringBuilder.Clear();
                            try
                            {
                                if (GetFootprintFile(meReader, 1, blockmapBuilder, 2048, LogStringBuilder, 64000))
                                {
                                    // MAKE_MSIX doesn't identify them as footprint files, FYI
                                    fileCount++;
                                }
                                else
                                {
                                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteOtherError(filename, "Unable to locate BlockMap.xml in the package.");
                                }
                            }
                            catch (Exception ex3)
                            {
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in locating blockmap", ex3.Message);
                            }

                            StringBuilder appxsignatureBuilder = new StringBuilder(2048);
                            appxsignatureBuilder.Clear();
                            appxsignatureBuilder = new StringBuilder(s_appxsignature);
                            LogStringBuilder.Clear();
                            try
                            {
                                if (GetFootprintFile(meReader, 2, appxsignatureBuilder, 2048, LogStringBuilder, 64000))
                                {
                                    // MAKE_MSIX doesn't identify them as footprint files, FYI
                                    fileCount++;
                                }
                                else
                                {
                                    DumpToEventlog(80, "Not Found: " + s_appxsignature, (int)TMEventIDs.GeneralInfo);
                                }
                            }
                            catch (Exception ex3)
                            {
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in locating appxsignature", ex3.Message);
                            }


                            StringBuilder codeintegrityBuilder = new StringBuilder(2048);
                            codeintegrityBuilder.Clear();
                            codeintegrityBuilder = new StringBuilder(s_codeintegrity);
                            LogStringBuilder.Clear();
                            try
                            {
                                if (GetFootprintFile(meReader, 3, codeintegrityBuilder, 2048, LogStringBuilder, 64000))
                                {
                                    // MAKE_MSIX doesn't identify them as footprint files, FYI
                                    fileCount++;
                                }
                                else
                                {
                                    DumpToEventlog(80, "Not Found: " + s_codeintegrity, (int)TMEventIDs.GeneralInfo);
                                }
                            }
                            catch (Exception ex3)
                            {
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in locating codeintegrity", ex3.Message);
                            }


                            StringBuilder contenttypesBuilder = new StringBuilder(2048);
                            contenttypesBuilder.Clear();
                            contenttypesBuilder = new StringBuilder(s_contenttypes);
                            LogStringBuilder.Clear();
                            try
                            {
                                if (GetFootprintFile(meReader, 4, contenttypesBuilder, 2048, LogStringBuilder, 64000))
                                {
                                    // MAKE_MSIX doesn't identify them as footprint files, FYI
                                    fileCount++;
                                }
                                else
                                {
                                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteOtherError(filename, "Unable to locate [Content Types].xml in the package.");
                                }
                            }
                            catch (Exception ex3)
                            {
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in locating Content_Types", ex3.Message);
                            }
                            // Reported as an informational event, so the fallback's success can be
                            // told apart from a plain ZIP extraction.
                            ZalsaTia.ZalsaTia_PROVIDER.EventWriteOtherInfo(filename, "The alternate pkg extraction method seems to work on this package.");
                            // Finished extracting the remaining files for the alternate opener.
                        }
                        else
                        {
                            //  No files extracted!   
                            return;     // This error is already reported, so no need to report it again.
                        }

                    }
                    catch (Exception ex2)
                    {
                        // Any failure in the fallback ends the open with bIsUnpacked false.
                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in alternate pkg extraction", ex2.Message);
                        return;   
                    }
                }

                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: Fixing Filenames";
                    worker.ReportProgress(4000);
                }
                //  Fix up UTF8 FileNames first and get the file count
                try
                {
                    // From here both extraction paths continue the same way. fileCount becomes the
                    // number of files counted while names were fixed. Zero files, or a failure,
                    // gives 100000, which keeps the progress step below finite and small (0.05 per
                    // file).
                    fileCount = FixUpDirectoryFileNames(BaseUnpackFolder.ToString());
                    if (fileCount < 1) { fileCount = 100000; }   // Force worker.ReportProgress Maximim
                }
                catch (Exception ex)
                {
                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in file fixup processing", ex.Message);
                    fileCount = 100000;   // Force worker.ReportProgress Maximim
                }
                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: " + fileCount.ToString() + " Ingredients";
                    worker.ReportProgress(5000);
                }

                //  Setup progress bar
                _ProgressExtractedTotalFileCount = fileCount;
                _ProgressExtractedCurrentFileCount = 0;
                // For example, 2500 files give a step of 2.0, so the counter runs from 5000 to
                // 10000 with about one report per file. 20000 files give 0.25, which is a report
                // roughly every fourth file.
                _ProgressExtractedPctIncrement = 5000.0 / fileCount;
                _ProgressExtractedProgressCounter = 5000.0;

                //  Load Ingredient List with Unpacked files
                DebugOpenLog += ProcessExtractedDirectoryWithProgress(ingredients, BaseUnpackFolder.ToString(), BaseUnpackFolder.ToString(), worker);
                // fileCount now counts only the main ingredient list. The block map and
                // content-types entries go to NonBlockMapIngredientList and are not included.
                fileCount = ingredients.IngredientList.Count;
                // The longest package name is found only while longestStringPath is unset. Neither
                // Clear nor this method resets it, so on a later open longestPath keeps the value
                // set above: 0, or the native reader's count.
                if (longestStringPath == null)
                {
                    longestPath = 0;
                    foreach (Ingredient ingred in ingredients.IngredientList)
                    {
                        if (ingred.PackageName.Length > longestPath)
                        { longestPath = ingred.PackageName.Length; longestStringPath = ingred.PackageName;  }
                    }
                }

                DebugOpenLog += "\n\tTotal Files in package=0x" + fileCount.ToString("x");
                DebugOpenLog += "\n\tLongest path in package=0x" + longestPath.ToString("x");


                //  Setup progress bar
                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: AppXManifest.xml";
                    worker.ReportProgress(10000);
                }
                // Logs whatever msg last held, at level 20.
                DumpToEventlog(20, msg, (int)TMEventIDs.GeneralInfo);
                //  Get AppXManifest
                StringBuilder appxmanifestSB = new StringBuilder(2048);
                appxmanifestSB.Clear();
                LogStringBuilder.Clear();
                // A package manifest makes this a single package. Without one, the bundle manifest
                // is tried at the root and then under AppxMetaData. If either is found,
                // IsActuallyABundle is set and bundleappxmanifest is loaded instead of
                // appxmanifest.
                Ingredient manifestIngredient = ingredients.FindIngredientByPackageName("AppXManifest.Xml");
                if (manifestIngredient != null)
                {
                    LastStrings.LastAnalyzeProcessedFile = "Processing: " + manifestIngredient.SourceName;
                    DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);

                    appxmanifest = new AppXManifest(manifestIngredient.SourceName, this._TempFolder);
                    DebugOpenLog += "\n\tUNPACKED: " + manifestIngredient.SourceName;
                }
                else
                {
                    DumpToEventlog(80, "Not Found: " + appxmanifestSB.ToString(), (int)TMEventIDs.GeneralInfo);

                    Ingredient bundleManifestIngredient = ingredients.FindIngredientByPackageName("AppXBundleManifest.xml");
                    if (bundleManifestIngredient != null)
                    {
                        IsActuallyABundle = true;
                    }
                    else
                    {
                        bundleManifestIngredient = ingredients.FindIngredientByPackageName("AppxMetaData\\AppXBundleManifest.Xml");
                        if (bundleManifestIngredient != null)
                        {
                            IsActuallyABundle = true;
                        }
                    }
                    if (bundleManifestIngredient != null)
                    {
                        bundleappxmanifest = new BundleAppXManifest(bundleManifestIngredient.SourceName);
                    }
                }

                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: Registry.dat";
                    worker.ReportProgress(11000);
                }
                //  Get Registry.dat; but only if there is one
                Ingredient regDat = ingredients.FindIngredientByPackageName(s_registry);
                // Registry.dat is optional. If reading it fails, the failure is reported and the
                // open continues, with virtualregistry left in whatever state ReadFile reached.
                if (regDat != null)
                {
                    try
                    {
                        LastStrings.LastAnalyzeProcessedFile = "Processing: " + regDat.SourceName;
                        DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);

                        virtualregistry = new VRegClass();
                        virtualregistry.ReadFile(regDat.SourceName);
                    }
                    catch (Exception ex)
                    {
                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in Registry processing", ex.Message);
                    }
                }

                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: AppInstaller";
                    worker.ReportProgress(12000);
                }
                //  If we have .appinstaller file, get that too
                Ingredient appInstaller = ingredients.FindIngredient_ByPackageFileNameExtension(s_appinstaller);
                // If the extension lookup finds an .appinstaller file, that file is loaded. A
                // failure is reported and does not stop the open.
                if (appInstaller != null)
                {
                    try
                    {
                        LastStrings.LastAnalyzeProcessedFile = "Processing: " + appInstaller.SourceName;
                        DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);

                        internalAppInstaller = new InternalAppInstaller();
                        internalAppInstaller.ReadFromIngredient(appInstaller);
                    }
                    catch (Exception ex)
                    {
                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in AppInstaller processing", ex.Message);
                    }
                }

                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: Signature";
                    worker.ReportProgress(12100);
                }
                //  Reset the "AppXSignature.p7x" entry...we already have one, but this is the actual file we need
                Ingredient appxsig = ingredients.FindNonBlockMapIngredientByPackageName(s_appxsignature);
                // The signature, code-integrity and block-map lookups search
                // NonBlockMapIngredientList. When an entry is found, the only effect is a status
                // update and a log line with its source path.
                if (appxsig != null)
                {
                    try
                    {
                        LastStrings.LastAnalyzeProcessedFile = "Processing: " + appxsig.SourceName;
                        DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);
                    }
                    catch (Exception ex)
                    {
                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in appxsignature processing", ex.Message);
                    }
                }
                else
                {
                    DumpToEventlog(80, "Not Found: " + s_appxsignature, (int)TMEventIDs.GeneralInfo);
                }

                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: CodeIntegrity";
                    worker.ReportProgress(12500);
                }
                //  Reset the "CodeIntegrity.cat" entry...we already have one, but this is the actual file we need - it should be better signed
                Ingredient codeintegrity = ingredients.FindNonBlockMapIngredientByPackageName(s_codeintegrity);
                if (codeintegrity != null)
                {
                    try
                    {
                        LastStrings.LastAnalyzeProcessedFile = "Processing: " + codeintegrity.SourceName;
                        DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);
                    }
                    catch (Exception ex)
                    {
                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in codeinterity processing", ex.Message);
                    }
                }
                else
                {
                    DumpToEventlog(80, "Not Found: " + s_codeintegrity, (int)TMEventIDs.GeneralInfo);
                }

                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: BlockMap";
                    worker.ReportProgress(13000);
                }
                //  Reset the "AppxBlockMap.xml" entry...we already have one, but this is the actual file we need
                Ingredient blockmap = ingredients.FindNonBlockMapIngredientByPackageName(s_blockmap);
                if (blockmap != null)
                {
                    try
                    {
                        LastStrings.LastAnalyzeProcessedFile = "Processing: " + blockmap.SourceName;
                        DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);
                    }
                    catch (Exception ex)
                    {
                        ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred in blockmap processing", ex.Message);
                    }
                }
                else
                {
                    DumpToEventlog(80, "Not Found: " + s_blockmap, (int)TMEventIDs.GeneralInfo);
                }

                if (worker != null)
                {
                    LastStrings.LastExtractProcessedFile = "Processing: Json";
                    worker.ReportProgress(13500);
                }
                //  Get Json file and actually read it; careful if there isn't one
                Ingredient jsonUnpacked = ingredients.FindIngredientByPackageNameNoFolder(s_json);
                // A Config.Json that cannot be parsed leaves psfJson null. The PSF version step
                // below is then skipped, and Pack will not rewrite that file.
                if (jsonUnpacked != null)
                {
                    LastStrings.LastAnalyzeProcessedFile = "Processing: " + jsonUnpacked.SourceName;
                    DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);

                    psfJson = new PsfJson.PsfJson();
                    if (!psfJson.ReadFile(jsonUnpacked.SourceName))
                    {
                        LastStrings.LastAnalyzeProcessedFile = "Read: " + jsonUnpacked.SourceName;
                        jsonUnpacked = null;
                        psfJson = null;
                    }
                    else
                    {
                        LastStrings.LastAnalyzeProcessedFile = "Read: " + jsonUnpacked.SourceName;
                    }
                }

                if (psfJson != null)
                {
                    if (worker != null)
                    {
                        LastStrings.LastExtractProcessedFile = "Processing: PsfVersion";
                        worker.ReportProgress(14000);
                    }
                    //  See if we obtain the PSF version.
                    Ingredient psfRuntimeIngredient = ingredients.FindIngredientByPackageNameNoFolder(s_psfRuntimeX64);
                    // The 64-bit PSF runtime is preferred, with the 32-bit one as fallback, and
                    // the version comes from the DLL's product version. PsfVersion is filled only
                    // while it is null, and nothing here clears it, so it keeps the first value
                    // found on this instance.
                    if (psfRuntimeIngredient == null)
                    {
                        psfRuntimeIngredient = ingredients.FindIngredientByPackageNameNoFolder(s_psfRuntimeX86);
                    }
                    if ((psfRuntimeIngredient != null) && (PsfVersion == null))
                    {
                        FileVersionInfo ver = FileVersionInfo.GetVersionInfo(psfRuntimeIngredient.SourceName);
                        if (ver != null)
                        {
                            if (ver.ProductVersion != null)
                            {
                                PsfVersion = ver.ProductVersion;
                            }
                            else
                            {
                                PsfVersion = "no version available";
                            }
                        }
                    }
                }
                if (worker != null)
                {
                    // The final progress value for this method is 14000, which matches the last
                    // step above.
                    LastStrings.LastExtractProcessedFile = "Unpacked " + ingredients.IngredientList.Count.ToString() + "files.";
                    worker.ReportProgress(14000);
                }
                // Set only after all loading steps have run, so callers can use bIsUnpacked to
                // tell that an open finished.
                bIsUnpacked = true;
                DumpToEventlog(80, "Open file complete.", (int)TMEventIDs.GeneralInfo);
            }
            catch (Exception ex)
            {
                // An unexpected error ends the open with bIsUnpacked false, and the exception text
                // goes into DebugOpenLog.
                int errorCode = Marshal.GetLastWin32Error();
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteUnpackGeneralException(filename, "An unexpected exception occurred", ex.Message + " ERROR=" + errorCode.ToString());
                DebugOpenLog += "\nEXCEPTION: " + ex.Message + " ERROR=" + errorCode.ToString();
            }
            return;
        }

        #region UnPack Internal and Progress
        /// <summary>
        /// Decodes %XX escapes in every folder and file name under baseFolder, depth first, and
        /// returns the number of files seen. Each folder is renamed before its children are listed,
        /// so the listing uses the new path and only the last segment of a child path can still
        /// hold escapes. For example, "My%20App" holding "a%2Bb.txt" becomes "My App" holding
        /// "a+b.txt", which counts 1.
        /// </summary>
        private int FixUpDirectoryFileNames(string baseFolder)
        {
            int retVal = 0;
            string replacementFolder = ReplacementUTF8Decode(baseFolder);
            if (replacementFolder != baseFolder)
            {
                // Directory.Move throws when the decoded name already exists. UnPack2 catches that
                // and uses its fallback file count.
                Directory.Move(baseFolder, replacementFolder);
            }

            List<string> folders = new List<string>(Directory.EnumerateDirectories(replacementFolder));
            foreach (string folder in folders)
            {
                retVal += FixUpDirectoryFileNames(folder);
            }

            // The list is taken before any renames, so renaming a file during the loop does not
            // disturb the enumeration.
            List<string> files = new List<string>(Directory.EnumerateFiles(replacementFolder));
            foreach (string file in files)
            {
                string replacementFile = ReplacementUTF8Decode(file);
                if (replacementFile != file)
                {
                    File.Move(file, replacementFile);
                }
                // Every file counts, whether or not its name changed.
                retVal += 1;
            }
            return retVal;
        }

        /// <summary>
        /// Single-byte escapes for space and common ASCII punctuation, decoded straight to their
        /// character, for example 0x2b to "+". The dictionary is built anew on each
        /// ReplacementUTF8Decode call.
        /// </summary>
        private Dictionary<int, string> GenerateReplacements()
        {
            var replacements = new Dictionary<int, string>
            {
                { 0x20, " "},
                { 0x21, "!"},
                { 0x23, "#"},
                { 0x24, "$"},
                { 0x25, "%"},
                { 0x26, "&"},
                { 0x28, "("},
                { 0x29, ")"},
                { 0x2b, "+"},
                { 0x2c, ","},
                { 0x2d, "-"},
                { 0x2e, "."},
            };
            return replacements;
        }

        /// <summary>
        /// Decodes %XX escapes in a path. Known single bytes map through the table. Two consecutive
        /// escapes, or three after a lead byte of 0xE0 or above, are decoded as UTF-8; for three,
        /// only the first char is kept. Any other value uses the default code page. Text that is
        /// not valid hex is copied as is, and any unexpected error returns the input unchanged. For
        /// example, "a%20b" becomes "a b".
        /// </summary>
        private string ReplacementUTF8Decode(string input)
        {
            var replacements = GenerateReplacements();
            string retVal = "";
            try
            {
                for (int idx = 0; idx < input.Length; idx++)
                {
                    if (input[idx] == '%')
                    {
                        // Needs two characters after the '%'. A trailing "%" or "%4" is copied as
                        // it is.
                        if (input.Length > idx + 2)
                        {
                            string s = input.Substring(idx + 1, 2);
                            try
                            {
                                // A pair that is not hex throws, and the catch below copies only
                                // the '%'. The following two characters are copied on the next
                                // passes.
                                int i = System.Convert.ToInt32(s, 16);
                                if (replacements.ContainsKey(i))
                                {
                                    retVal += replacements[i];
                                    // idx grows by 2 here and by 1 in the loop, which moves past
                                    // all three characters of "%2B".
                                    idx += 2;
                                }
                                else
                                {
                                    //  In this case we have a multi-char set
                                    if ((input.Length > idx + 5) && (input[idx + 3] == '%'))
                                    {
                                        // For example, "%C3%A9" has lead byte 0xC3, below 0xE0, so
                                        // the bytes C3 A9 are decoded as UTF-8 into one character.
                                        // idx then grows by 5 plus 1, skipping all six characters.
                                        string s2 = input.Substring(idx + 4, 2);
                                        try
                                        {
                                            int i2 = System.Convert.ToInt32(s2, 16);
                                            // A lead byte below 0xE0 starts a two-byte sequence, so a
                                            // third escape after it is left for the next character.
                                            if ((i >= 0xE0) && (input.Length > idx + 8) && (input[idx + 6] == '%'))
                                            {
                                                // For example, "%E2%82%AC" decodes the bytes E2 82
                                                // AC. idx grows by 8 plus 1, past all nine
                                                // characters.
                                                int i3 = System.Convert.ToInt32(input.Substring(idx + 7, 2), 16);
                                                byte[] bytes = { (byte)i, (byte)i2, (byte)i3 };
                                                string convertedString = System.Text.Encoding.UTF8.GetString(bytes);
                                                retVal += convertedString[0];
                                                idx += 8;
                                            }
                                            else
                                            {
                                                byte[] bytes = { (byte)i, (byte)i2 };
                                                string convertedString = System.Text.Encoding.UTF8.GetString(bytes);
                                                retVal += convertedString;
                                                idx += 5;
                                            }
                                        }
                                        catch
                                        {
                                            // When the second pair is not hex, only the first byte
                                            // is decoded, through the default code page, and the
                                            // second escape is handled on the next passes.
                                            byte[] bytes = { (byte)i };
                                            string convertedString = System.Text.Encoding.Default.GetString(bytes);
                                            retVal += convertedString;
                                            idx += 2;
                                        }
                                    }
                                    else
                                    {
                                        // A single escape whose value is not in the table, such as
                                        // %E9 followed by ordinary text, is decoded as one byte
                                        // through the default code page.
                                        byte[] bytes = { (byte)i };
                                        string convertedString = System.Text.Encoding.Default.GetString(bytes);
                                        retVal += convertedString;
                                        idx += 2;
                                    }
                                }
                            }
                            catch
                            {
                                retVal += input[idx];
                            }
                        }
                        else
                        {
                            retVal += input[idx];
                        }
                    }
                    else
                    {
                        retVal += input[idx];
                    }
                }
            }
            catch
            {
                retVal = input;
            }
            return retVal;
        }
        // This method processes the directory, adding the ingredients
        private string ProcessExtractedDirectoryWithProgress(Ingredients ingredients, string baseFolder, string currentUnpackFolder, BackgroundWorker worker)
        {
            string retVal = "";
            // Process each file of the folders
            List<string> folders = new List<string>(Directory.EnumerateDirectories(currentUnpackFolder, "*", SearchOption.AllDirectories));
            // Subfolders at every depth were listed once up front. Files directly in the top
            // folder are handled here, and files directly in each listed subfolder in the loop
            // below, so every file is visited exactly once.
            List<string> files = new List<string>(Directory.EnumerateFiles(currentUnpackFolder));
            // Progress is reported only when the integer part of the counter changes, which limits
            // the number of calls for large packages.
            int oldProgressCounter = (int)_ProgressExtractedProgressCounter;
            foreach (string file in files)
            {
                // PackageName is the path after baseFolder and its separator. For example, base
                // C:\T\x and file C:\T\x\VFS\a.dll give VFS\a.dll.
                Ingredient ingredient = new Ingredient(file, file.Substring(baseFolder.Length + 1));
                // Only root-level AppxBlockMap.xml and [Content_Types].xml, compared
                // case-sensitively, go to NonBlockMapIngredientList. Everything else goes through
                // AddToList.
                if (ingredient.PackageName.Equals(s_blockmap) || ingredient.PackageName.Equals(s_contenttypes))
                {
                    ingredients.NonBlockMapIngredientList.Add(ingredient);
                }
                else
                {
                    ingredients.AddToList(ingredient);
                }
                if (worker != null)
                {
                    // The counters are fields set by UnPack2, so they carry over from the
                    // top-level files into the subfolder loop.
                    _ProgressExtractedCurrentFileCount += 1;
                    _ProgressExtractedProgressCounter += _ProgressExtractedPctIncrement;
                    if (oldProgressCounter != (int)_ProgressExtractedProgressCounter)
                    {
                        LastStrings.LastExtractProcessedFile = "Processing: " + _ProgressExtractedCurrentFileCount.ToString() + " of " + _ProgressExtractedTotalFileCount.ToString() + " Ingredients";
                        worker.ReportProgress((int)_ProgressExtractedProgressCounter);
                        oldProgressCounter = (int)_ProgressExtractedProgressCounter;
                    }
                }
            }

            foreach (string folder in folders)
            {
                List<string> subfiles = new List<string>(Directory.EnumerateFiles(folder));
                foreach (string file in subfiles)
                {
                    // Subfolder files are handled the same way as top-level files, with the same
                    // relative naming and progress steps.
                    Ingredient ingredient = new Ingredient(file, file.Substring(baseFolder.Length + 1));
                    if (ingredient.PackageName.Equals(s_blockmap) || ingredient.PackageName.Equals(s_contenttypes))
                    {
                        ingredients.NonBlockMapIngredientList.Add(ingredient);
                    }
                    else
                    {
                        ingredients.AddToList(ingredient);
                    }
                    if (worker != null)
                    {
                        _ProgressExtractedCurrentFileCount += 1;
                        _ProgressExtractedProgressCounter += _ProgressExtractedPctIncrement;
                        if (oldProgressCounter != (int)_ProgressExtractedProgressCounter)
                        {
                            LastStrings.LastExtractProcessedFile = "Processing: " + _ProgressExtractedCurrentFileCount.ToString() + " of " + _ProgressExtractedTotalFileCount.ToString() + " Ingredients";
                            worker.ReportProgress((int)_ProgressExtractedProgressCounter);
                            oldProgressCounter = (int)_ProgressExtractedProgressCounter;
                        }
                    }
                }
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Builds the analysis object from what UnPack2 loaded (ingredients, virtual registry,
        /// manifest, app installer and PSF config), together with the Auto* options, the shared
        /// LastStrings, the worker and the start-to-end progress range. The parameters
        /// isProductLicensed and HaveCopiedDllsAlready are passed on instead of the fields of
        /// similar name. Exceptions are reported rather than thrown, and progress ends at end
        /// either way.
        /// </summary>
        public void Analyze_Package(int start, int end, bool isProductLicensed, List<string> FileFilters, List<string> RegistryFilters, string AddSplashFileName,
        bool? AutoOverrideIlv, bool AutoFixVcRuntimes, bool AutoFixRunKeys, bool AutoFixCPAs,
        bool AutoAddCapAllowElevation, bool AutoAddCapInternetClient, bool AutoAddCapInternetClientServer,
        bool AutoFixStartMenuFolders, bool RemoveDesktopShortcuts, bool RemoveUninstallersFromPackage,
        bool AutoFixFileSystemWriteVirtualization, bool AutoFixRegistryWriteVirtualization,
        bool AutoAddCandidateExesForApplicationAlias, bool AutoFixFonts, bool? AutoAddFirewallRules, bool? AutoRemoveFirewallRules,
        bool HaveCopiedDllsAlready, BackgroundWorker worker = null, bool NoFilesHaveChanged = false, string AnalysisReportFileName = null)
        {
            try
            {
                // Start and end times are written at level 5 as Performance entries, so they are
                // logged at any debug level of 5 or more.
                DumpToEventlog(5, "Analyze_Package START in : " + DateTime.Now.ToString(), (int)TMEventIDs.Performance);
                analysis = new global::RepackageMsix.Analysis.IAnalysis(ingredients, virtualregistry, isProductLicensed, appxmanifest, internalAppInstaller, psfJson
                        , FileFilters, RegistryFilters, AddSplashFileName, AutoOverrideIlv, AutoFixVcRuntimes, AutoFixRunKeys, AutoFixCPAs,
                        AutoAddCapAllowElevation, AutoAddCapInternetClient, AutoAddCapInternetClientServer,
                        AutoFixStartMenuFolders, RemoveDesktopShortcuts, RemoveUninstallersFromPackage,
                        AutoFixFileSystemWriteVirtualization, AutoFixRegistryWriteVirtualization,
                        AutoAddCandidateExesForApplicationAlias, AutoFixFonts, AutoAddFirewallRules, AutoRemoveFirewallRules,
                        this.LastStrings, worker, start, end, HaveCopiedDllsAlready, NoFilesHaveChanged, OutputReportAnalysis);
                LastStrings.LastAnalyzeProcessedFile = "Analysis Completed.";
                DumpToEventlog(80, LastStrings.LastAnalyzeProcessedFile, (int)TMEventIDs.GeneralInfo);
                if (worker != null)
                {
                    worker.ReportProgress(end);
                }
                DumpToEventlog(5, "Analyze_Package END in : " + DateTime.Now.ToString(), (int)TMEventIDs.Performance);
            }
            catch (Exception ex)
            {
                // A bundle has no package manifest (appxmanifest is null), so the analysis
                // stops at once and is logged with an empty name.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(appxmanifest?.IManifestPackage?.man_Identity?.Name ?? "", "An unexpected exception occurred in Analysis processing", ex.Message);
            }
            // Reached on both paths. After a success, end has already been reported once, and it
            // is reported again here.
            if (worker != null)
            {
                worker.ReportProgress(end);
            }
        }

        /// <summary>
        /// Removes the ingredient at PackagePath unless it is the executable of one of the
        /// manifest's applications. In that case it returns false and changes nothing. Otherwise it
        /// returns true whether or not the ingredient was found. When ingredients is null, it
        /// returns whatever bRet last held.
        /// </summary>
        public bool EditorAction_RemoveItem(string PackagePath)
        {
            if (appxmanifest != null && appxmanifest.IManifestPackage != null && appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (global::RepackageMsix.IPackage.Foundation.Application app in appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (app.Executable != null)
                    {
                        try
                        {
                            // Executables are compared in their Root\VFS form, ignoring case. A
                            // value that cannot be converted throws, and the exception is
                            // swallowed so that the application is simply skipped.
                            if (TranslateBracketToRootForm(app.Executable).ToUpper().Equals(PackagePath.ToUpper()))
                            {
                                return false;
                            }
                        }
                        catch
                        { }
                    }
                }
            }
            if (ingredients != null)
            {
                Ingredient foundIngred = ingredients.FindIngredientByPackageName(PackagePath);
                if (foundIngred != null)
                {
                    // The ingredient leaves the list through RemoveFromList, with true passed as
                    // its second argument.
                    ingredients.RemoveFromList(foundIngred, true);
                    bRet = true;
                }
                else
                {
                    bRet = true;
                }
            }
            return bRet;
        }
        #endregion

        /// <summary>
        /// Turns a bracketed folder-token path into its Root\VFS form. For example,
        /// "[{ProgramFilesX64}]\App\a.exe" gives Root\VFS\ProgramFilesX64\App\a.exe. The text
        /// between the first two characters and the first '}' is taken as the folder, and the one
        /// character after '}' is dropped. Input with no '}' makes Substring throw.
        /// </summary>
        private string TranslateBracketToRootForm(string targetstring)
        {
            int ss = targetstring.IndexOf('}');
            return @"Root\VFS\" + targetstring.Substring(2, ss - 2) + targetstring.Substring(ss + 2);
        }

        /// <summary>
        /// Registers the event source in its log when it is not registered yet. Failures are
        /// written under the source name Application instead. The state flag is set afterwards in
        /// either case, so later calls do nothing.
        /// </summary>
        public static void InitializeEventLogs()
        {
            try
            {
                if (!EventLogCreationState)
                {
                    mySourceData = new EventSourceCreationData(eSource,eLog);
                    try
                    {
                        if (!EventLog.SourceExists(mySourceData.Source))
                        {
                            EventLog.CreateEventSource(mySourceData);
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLog.WriteEntry("Application", "CREATE EVENTLOG ERROR: " + ex.Message, EventLogEntryType.Error);
                    }
                    EventLogCreationState = true;
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", "OPEN EVENTLOG ERROR: " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Writes msg to the event log when DebugLevel is at most TC_DebugLevel: levels 0 and 1 as
        /// errors, higher levels as information. Levels above 9 get a trailing space. All failures
        /// are swallowed, so logging never throws. For example, with the default of 80, a level-80
        /// message is written and a level-85 message is not.
        /// </summary>
        public static void DumpToEventlog(int DebugLevel, string msg, int EventID)
        {
            if (DebugLevel > 9) { msg += " "; }
            if (DebugLevel <= TC_DebugLevel)
            {
                try
                {
                    if (!EventLogCreationState)
                    {
                        InitializeEventLogs();
                    }
                    if (DebugLevel <= 1)
                    {
                        EventLog.WriteEntry(eSource, msg, EventLogEntryType.Error, EventID);
                    }
                    else
                    {
                        EventLog.WriteEntry(eSource, msg, EventLogEntryType.Information, EventID);
                    }
                }
                catch (Exception)
                {
                }
            }
        }



        /// <summary>Default is written at level 2, as information.</summary>
        public static void DumpToEventlog(logtype type, string msg, int EventID)
        {
            DumpToEventlog(2, msg, EventID);
        }

        /// <summary>EventError is written at level 1, as an error.</summary>
        public static void DumpToEventlog(EventType type, string msg, int EventID)
        {
            DumpToEventlog(1, msg, EventID);
        }

        public static void DumpManifestEventToEventLog_UnknownElement(string Parent, string Element)
        {
        }

        public static void DumpManifestEventToEventLog_UnknownAttribute(string AttName, string AttValue, string Parent)
        {
        }

        public static void DumpManifestEventToEventLog_Exception(Exception ex, string Parent)
        {
        }

        public static void DumpManifestEventToEventLog_BadValue(string Parent, string AttributeOrElement, string Value)
        {
        }

        public static void DumpManifestEventToEventLog_Requirements(string Node, string Cause, string Value)
        {
        }
    }

    /// <summary>
    /// EventError selects the DumpToEventlog overload that writes at level 1 as an error.
    /// </summary>
    public enum EventType { EventError }
    public enum PriorityType { ErrorPriority = 1, WarnPriority = 2 }

    /// <summary>
    /// Two status strings, updated during extraction and analysis. UnPack2 sets them just before
    /// its ReportProgress calls, and Clear resets both to null.
    /// </summary>
    public class LastStrings
    {
        public string LastExtractProcessedFile;
        public string LastAnalyzeProcessedFile;

    }
}
