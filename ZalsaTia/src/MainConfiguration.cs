/*
 * Keeps the tool's user settings in one object and moves them between memory, the current user's
 * registry and XML filter files. ReadToolConfigurationFromRegistry fills the properties from the
 * ZalsaTia key. When a value read fails, each property falls back to its current value or to a
 * fixed text, and built-in file and registry filter lists are added when none were loaded.
 * WriteToolConfigurationToRegistry writes everything back under the same value names, passing the
 * two signing secrets through SimpleStringEncryption with the shared code field and rewriting each
 * filter subkey as numbered values. ExportFilters serializes the filter subkeys as they stand in
 * the registry, and ImportFilters loads such a file back into both the registry subkeys and the
 * in-memory lists.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Xml;

namespace ZalsaTia
{
    /// <summary>
    /// Holds the tool's user settings, loaded from and saved to HKCU\Software\LorroTia\ZalsaTia,
    /// plus the file and registry filter lists that can be exported to and imported from XML.
    /// </summary>
    public class MainConfiguration
    {
        /// <summary>
        /// The reader assigns this only when an AutoUpdateVersionOnSave value exists in the
        /// registry, so a missing value leaves this initializer of true in place.
        /// </summary>
        public bool AutoUpdateVersionOnSave { get; set; } = true;
        public bool ClearTempOnExit { get; set; } = true;
        /// <summary>
        /// Starts at NotInitialized (-1). ReadToolConfigurationFromRegistry replaces it only with a
        /// stored value of 0 or more, so it stays -1 until a non-negative level has been saved.
        /// </summary>
        public int DebugLevel { get; set; } = (int)DebugLevels.NotInitialized;
        /// <summary>
        /// The branding strings are stored as REG_SZ values named after the properties. When
        /// reading one throws, its catch puts back a fixed text, and for the company name that text
        /// differs from this empty initializer.
        /// </summary>
        public string BrandPackageCompanyName { get; set; } = "";
        public string BrandPackageDisclaimerLabel { get; set; } = "Disclaimer";
        public string BrandPackageDisclaimerUrl { get; set; } = "https://termly.io/resources/articles/disclaimer-examples/";
        public string BrandBackgroundColor { get; set; } = "#FFFEFEFE";
        public string BrandAccentColor { get; set; } = "#FF000000";
        public bool NeedToApplyChanges = false;
        /// <summary>
        /// The Cfg flags are nullable. WriteToolConfigurationToRegistry skips any that are null,
        /// which leaves the previously stored value untouched. A read that succeeds always assigns
        /// a non-null bool, because Convert.ToBoolean returns a plain bool.
        /// </summary>
        public bool? CfgDoNotUseILV { get; set; } = false;
        public bool? CfgAlwaysUseDesktop7Shortcuts { get; set; } = false;
        public bool? CfgRemoveUninstallersFromPackage { get; set; } = true;
        public bool? CfgUseVcFix { get; set; } = true;
        public bool? CfgUseControlPanelAppletsFix { get; set; } = true;
        public bool? CfgAllowPackageToHaveShortcutsToDesktop { get; set; } = false;
        public bool? CfgUseLnkFoldersInStartMenu { get; set; } = true;
        public bool? CfgFixAllFontsAsRecommended { get; set; } = true;
        public bool? CfgFixOrRemoveFirewallRules { get; set; } = true;
        public bool? CfgCreateAnalysisReport { get; set; } = true;
        public bool? CfgDoNotChangePackageMinVersion { get; set; } = false;
        public bool KeepPackageVersionFieldLastAsZero { get; set; }
        public bool UpdatePackagePublisherBeforeSave { get; set; } = true;
        /// <summary>
        /// Holds a CompressionTypes number as a plain int. It is saved as a DWORD and read back
        /// with Convert.ToInt32 without a range check, so any stored integer is kept as it is.
        /// </summary>
        public int DefaultCompression { get; set; }
        public bool BrandPackageOnSave { get; set; }
        public bool SignPackageOnSave { get; set; }
        public bool SignShowWindow { get; set; }
        /// <summary>
        /// Persisted under the value name CertificateFileName, and SignToolTimestamp under
        /// Timestamp, rather than under the property names. The read and write methods must use the
        /// same names for these to round-trip.
        /// </summary>
        public string SignToolCertificateFileName { get; set; } = "";
        /// <summary>
        /// Held as plain text in memory. The registry copy passes through SimpleStringEncryption
        /// with the code field: Encrypt when saving and Decrypt when loading.
        /// </summary>
        public string SignToolCertificatePassword { get; set; } = "";
        public string SignToolTimestamp { get; set; } = "";
        /// <summary>
        /// Gets the same treatment as SignToolCertificatePassword: plain text in memory, and passed
        /// through Encrypt and Decrypt with the code field at the registry boundary.
        /// </summary>
        public string KeyLockerKeyPair { get; set; } = "";
        public string KeyLockerCertificateSubjectName { get; set; } = "";
        /// <summary>
        /// The three token settings map to registry values prefixed CertificateToken rather than
        /// SignToolToken.
        /// </summary>
        public string SignToolTokenSubject { get; set; } = "";
        public string SignToolTokenThumbprint { get; set; } = "";
        public string SignToolTokenTimestamp { get; set; } = "";
        public string CustomSigningString { get; set; } = "";
        public string CustomSigningSubjectName { get; set; } = "";
        /// <summary>
        /// Holds one of the SigningMethods numbers. A stored integer outside that enum is loaded
        /// unchanged, while a failed read resets this to SignTool (0).
        /// </summary>
        public int SigningMethod { get; set; }

        /// <summary>
        /// These numbers are what SigningMethod writes to the registry as a DWORD. Renumbering a
        /// member therefore changes how settings saved earlier are interpreted.
        /// </summary>
        public enum SigningMethods : int { SignTool = 0, KeyLocker = 1, Token = 2, Last = 3, CustomString = 99 };
        public bool AutoConvertToVHD { get; set; }
        public bool AutoConvertToVHDX { get; set; }
        public bool AutoConvertToCim { get; set; }

        /// <summary>
        /// ReadToolConfigurationFromRegistry appends to these lists without clearing them first,
        /// whereas ImportFilters clears and refills them. The built-in defaults are added only when
        /// a list is still empty after reading.
        /// </summary>
        public List<string> FileFilters { get; set; } = new List<string>();
        public List<string> RegistryFilters { get; set; } = new List<string>();

        public string AutoConvertSaveFilepath { get; set; }

        public string AddSplashFileName { get; set; } = "";

        /// <summary>
        /// NotInitialized (-1) is the only negative member, and it is never loaded from the
        /// registry because the reader ignores negative stored levels.
        /// </summary>
        public enum DebugLevels : int { NotInitialized = -1, None = 0, Limited = 1, Standard = 10, Everything = 100 };
        /// <summary>
        /// Saved under its own name and read with its current value as the GetValue default, so it
        /// stays false until true has been written.
        /// </summary>
        public bool HaveSeenAnalysisHelp;
        /// <summary>
        /// Values for DefaultCompression. Standard is 0, which is also the int default, so a
        /// compression that was never set means Standard.
        /// </summary>
        public enum CompressionTypes : int { Standard = 0, TrustTim = 1 };
        /// <summary>
        /// Passed as the key to both SimpleStringEncryption.Encrypt when saving and Decrypt when
        /// loading, for the certificate password and the KeyLocker key pair. Both directions must
        /// therefore see the same value.
        /// </summary>
        string code = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Reads each setting from HKCU\Software\LorroTia\ZalsaTia into its property. Returns true
        /// when the CfgDoNotChangePackageMinVersion read completes without an exception, or when an
        /// AutoUpdateVersionOnSave value exists. If either key is missing, no setting changes, and
        /// the method only seeds the filter lists with their defaults when they are empty.
        /// </summary>
        public bool ReadToolConfigurationFromRegistry()
        {
            bool needToApply = false;

            // Software is opened read-only. Each key opened below it is disposed in reverse order
            // once reading finishes.
            Microsoft.Win32.RegistryKey Software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software");
            Microsoft.Win32.RegistryKey lorrotia = Software.OpenSubKey("LorroTia", false);
            if (lorrotia != null)
            {
                Microsoft.Win32.RegistryKey ZalsaTia = lorrotia.OpenSubKey("ZalsaTia", false);
                if (ZalsaTia != null)
                {
                    // Each value has its own try so that one bad value cannot stop the rest.
                    // Passing the current property as the GetValue default keeps it when the value
                    // is missing. For example, with no DefaultCompression value the call returns
                    // the current 0, and a stored string such as "abc" makes Convert.ToInt32
                    // throw, which the empty catch swallows, keeping 0.
                    try { ClearTempOnExit = Convert.ToBoolean(ZalsaTia.GetValue("ClearTempOnExit", ClearTempOnExit)); }
                    catch { }
                    try { DefaultCompression = Convert.ToInt32(ZalsaTia.GetValue("DefaultCompression", DefaultCompression)); }
                    catch { }
                    // Example: a stored 10 sets Standard. A missing value returns the current -1
                    // and a stored -5 is rejected, so in both cases DebugLevel keeps its earlier
                    // value.
                    try { int a = Convert.ToInt32(ZalsaTia.GetValue("DebugLevel", DebugLevel)); if (a >= 0) DebugLevel = a; }
                    catch { }

                    // Unlike most settings, a failed conversion clears the splash file name
                    // instead of keeping its previous value.
                    try { AddSplashFileName = Convert.ToString(ZalsaTia.GetValue("AddSplashFileName", AddSplashFileName)); }
                    catch { AddSplashFileName = ""; }


                    try { CfgRemoveUninstallersFromPackage = Convert.ToBoolean(ZalsaTia.GetValue("CfgRemoveUninstallersFromPackage", CfgRemoveUninstallersFromPackage)); }
                    catch { }
                    try { CfgUseLnkFoldersInStartMenu = Convert.ToBoolean(ZalsaTia.GetValue("CfgUseLnkFoldersInStartMenu", CfgUseLnkFoldersInStartMenu)); }
                    catch { }
                    try { CfgAllowPackageToHaveShortcutsToDesktop = Convert.ToBoolean(ZalsaTia.GetValue("CfgAllowPackageToHaveShortcutsToDesktop", CfgAllowPackageToHaveShortcutsToDesktop)); }
                    catch { }
                    try { CfgAlwaysUseDesktop7Shortcuts = Convert.ToBoolean(ZalsaTia.GetValue("CfgAlwaysUseDesktop7Shortcuts", CfgAlwaysUseDesktop7Shortcuts)); }
                    catch { }
                    // No default is passed here. A missing CfgUseCpaFix value returns null, and
                    // Convert.ToBoolean(null) gives false, so the flag becomes false rather than
                    // keeping its initializer of true.
                    try { CfgUseControlPanelAppletsFix = Convert.ToBoolean(ZalsaTia.GetValue("CfgUseCpaFix")); }
                    catch { }
                    try { CfgUseVcFix = Convert.ToBoolean(ZalsaTia.GetValue("CfgUseVcFix", CfgUseVcFix)); }
                    catch { }

                    // Because the value has no default, a missing value converts to false without
                    // throwing. needToApply is therefore set whenever the key could be read, not
                    // only when the value exists.
                    try { CfgDoNotChangePackageMinVersion = Convert.ToBoolean(ZalsaTia.GetValue("CfgDoNotChangePackageMinVersion")); needToApply = true; }
                    catch { }
                    // Reads like CfgDoNotChangePackageMinVersion, without a default: a missing
                    // value sets the flag to false, which is also its initializer.
                    try { CfgDoNotUseILV = Convert.ToBoolean(ZalsaTia.GetValue("CfgDoNotUseILV")); }
                    catch { }
                    // The registry name lacks the Cfg prefix, and WriteToolConfigurationToRegistry
                    // writes the same name. The null check keeps the initializer of true when the
                    // value is absent.
                    try { var a = ZalsaTia.GetValue("FixAllFontsAsRecommended"); if (a != null) { CfgFixAllFontsAsRecommended = Convert.ToBoolean(a); } }
                    catch { }
                    try { var a = ZalsaTia.GetValue("CfgFixOrRemoveFirewallRules"); if (a != null) { CfgFixOrRemoveFirewallRules = Convert.ToBoolean(a); } }
                    catch { }
                    try { BrandPackageOnSave = Convert.ToBoolean(ZalsaTia.GetValue("BrandPackageOnSave", BrandPackageOnSave)); }
                    catch { }
                    // Each catch in this group restores a fixed text. For the company name that
                    // text is a prompt string rather than the empty initializer.
                    try { BrandPackageCompanyName = Convert.ToString(ZalsaTia.GetValue("BrandPackageCompanyName", BrandPackageCompanyName)); }
                    catch { BrandPackageCompanyName = "Your company name here"; }
                    try { BrandBackgroundColor = Convert.ToString(ZalsaTia.GetValue("BrandBackgroundColor", BrandBackgroundColor)); }
                    catch { BrandBackgroundColor = "#FFFEFEFE"; }
                    try { BrandAccentColor = Convert.ToString(ZalsaTia.GetValue("BrandAccentColor", BrandAccentColor)); }
                    catch { BrandAccentColor = "#FF000000"; }
                    try { BrandPackageDisclaimerLabel = Convert.ToString(ZalsaTia.GetValue("BrandPackageDisclaimerLabel", BrandPackageDisclaimerLabel)); }
                    catch { BrandPackageDisclaimerLabel = "Disclaimer"; }
                    try { BrandPackageDisclaimerUrl = Convert.ToString(ZalsaTia.GetValue("BrandPackageDisclaimerUrl", BrandPackageDisclaimerUrl)); }
                    catch { BrandPackageDisclaimerUrl = "https://termly.io/resources/articles/disclaimer-examples/"; }
                    // Only a present value overrides the default and raises needToApply. Without
                    // it the property stays true and the return value is not affected.
                    try { var a = ZalsaTia.GetValue("AutoUpdateVersionOnSave"); if (a != null) { AutoUpdateVersionOnSave = Convert.ToBoolean(a); needToApply = true; } }
                    catch { }
                    try { UpdatePackagePublisherBeforeSave = Convert.ToBoolean(ZalsaTia.GetValue("UpdatePackagePublisherBeforeSave", UpdatePackagePublisherBeforeSave)); }
                    catch { }
                    try { KeepPackageVersionFieldLastAsZero = Convert.ToBoolean(ZalsaTia.GetValue("KeepPackageVersionFieldLastAsZero", KeepPackageVersionFieldLastAsZero)); }
                    catch { }
                    try { CfgCreateAnalysisReport = Convert.ToBoolean(ZalsaTia.GetValue("CfgCreateAnalysisReport", CfgCreateAnalysisReport)); }
                    catch { }
                    try { SignPackageOnSave = Convert.ToBoolean(ZalsaTia.GetValue("SignPackageOnSave", SignPackageOnSave)); }
                    catch { }
                    // Stored as a DWORD by the writer. Any exception resets the method to
                    // SignTool, so a malformed value never leaves the earlier in-memory choice in
                    // place.
                    try { SigningMethod = Convert.ToInt32(ZalsaTia.GetValue("SigningMethod", SigningMethod)); }
                    catch { SigningMethod = (int)SigningMethods.SignTool; }
                    try { SignShowWindow = Convert.ToBoolean(ZalsaTia.GetValue("SignShowWindow", SignShowWindow)); }
                    catch { SignShowWindow = false; }

                    try { SignToolCertificateFileName = Convert.ToString(ZalsaTia.GetValue("CertificateFileName", SignToolCertificateFileName)); }
                    catch { SignToolCertificateFileName = ""; }
                    // The read has no default. Any exception, whether from the registry read or
                    // from Decrypt, leaves the password empty rather than holding the stored
                    // encrypted text.
                    try
                    {
                        var pw = Convert.ToString(ZalsaTia.GetValue("CertificatePassword"));
                        if (pw != null)
                            SignToolCertificatePassword = SimpleStringEncryption.Decrypt(pw, code);
                    }
                    catch { SignToolCertificatePassword = ""; }
                    try { SignToolTimestamp = Convert.ToString(ZalsaTia.GetValue("Timestamp", SignToolTimestamp)); }
                    catch { SignToolTimestamp = ""; }

                    try { KeyLockerCertificateSubjectName = Convert.ToString(ZalsaTia.GetValue("KeyLockerCertificateSubjectName", KeyLockerCertificateSubjectName)); }
                    catch { KeyLockerCertificateSubjectName = ""; }
                    // Same decrypt-or-empty handling as the certificate password, applied to the
                    // KeyLocker key pair with the same code key.
                    try
                    {
                        var pw = Convert.ToString(ZalsaTia.GetValue("KeyLockerKeyPair"));
                        if (pw != null)
                            KeyLockerKeyPair = SimpleStringEncryption.Decrypt(pw, code);
                    }
                    catch { KeyLockerKeyPair = ""; }


                    // Each token setting keeps its current value when the registry value is
                    // missing, and falls back to empty when the conversion throws.
                    try { SignToolTokenThumbprint = Convert.ToString(ZalsaTia.GetValue("CertificateTokenThumbprint", SignToolTokenThumbprint)); }
                    catch { SignToolTokenThumbprint = ""; }
                    try { SignToolTokenSubject = Convert.ToString(ZalsaTia.GetValue("CertificateTokenSubject", SignToolTokenSubject)); }
                    catch { SignToolTokenSubject = ""; }
                    try { SignToolTokenTimestamp = Convert.ToString(ZalsaTia.GetValue("CertificateTokenTimestamp", SignToolTokenTimestamp)); }
                    catch { SignToolTokenTimestamp = ""; }

                    try { CustomSigningString = Convert.ToString(ZalsaTia.GetValue("CustomSigningString", CustomSigningString)); }
                    catch { CustomSigningString = ""; }
                    try { CustomSigningSubjectName = Convert.ToString(ZalsaTia.GetValue("CustomSigningSubjectName", CustomSigningSubjectName)); }
                    catch { CustomSigningSubjectName = ""; }


                    // Each value in the FileFilters subkey holds one filter path. The value names
                    // are only the counters written by WriteToolConfigurationToRegistry and are
                    // used just for enumeration. A value that is not a string makes the cast
                    // throw, which ends the loop and keeps the paths read before it.
                    try
                    {
                        Microsoft.Win32.RegistryKey FileFilter = ZalsaTia.OpenSubKey("FileFilters", false);
                        if (FileFilter != null)
                        {
                            foreach (string value in FileFilter.GetValueNames())
                            {
                                string path = (string)FileFilter.GetValue(value);
                                FileFilters.Add(path);
                            }
                            FileFilter.Dispose();
                        }
                    }
                    catch { }

                    try
                    {
                        // Mirrors the FileFilters loop for the RegistryFilters subkey, with the
                        // same partial-result behavior when a cast fails.
                        Microsoft.Win32.RegistryKey RegistryFilter = ZalsaTia.OpenSubKey("RegistryFilters", false);
                        if (RegistryFilter != null)
                        {
                            foreach (string value in RegistryFilter.GetValueNames())
                            {
                                string path = (string)RegistryFilter.GetValue(value);
                                RegistryFilters.Add(path);
                            }
                            RegistryFilter.Dispose();
                        }
                    }
                    catch { }


                    try { HaveSeenAnalysisHelp = Convert.ToBoolean(ZalsaTia.GetValue("HaveSeenAnalysisHelp", HaveSeenAnalysisHelp)); }
                    catch { }


                    // The nested keys are disposed innermost first. Software is disposed even when
                    // LorroTia is absent.
                    ZalsaTia.Dispose();
                }
                lorrotia.Dispose();
            }
            Software.Dispose();



            // Defaults apply only when no file filter was loaded. This includes a FileFilters
            // subkey that exists but holds no values, so an empty saved list comes back as this
            // built-in set.
            if (FileFilters.Count == 0)
            {
                FileFilters.Add("VFS\\AppData\\Microsoft\\Windows\\Themes");
                FileFilters.Add("VFS\\AppVSystem32LogFiles");
                FileFilters.Add("VFS\\Common AppData\\Microsoft\\DiagnosticLogCSP");
                FileFilters.Add("VFS\\Common AppData\\Microsoft\\EdgeUpdate");
                FileFilters.Add("VFS\\Common AppData\\Microsoft\\PowerEfficencyDiagnostics");
                FileFilters.Add("VFS\\Common AppData\\Microsoft\\Windows\\Power Efficiency Diagnostics");
                FileFilters.Add("VFS\\Common AppData\\Microsoft\\Windows\\WER");
                FileFilters.Add("VFS\\Common AppData\\Microsoft\\Windows Security Health");
                FileFilters.Add("VFS\\Common AppData\\USOShared");
                FileFilters.Add("VFS\\Common AppData\\USOPrivate");
                FileFilters.Add("VFS\\Common Documents\\SequencedPackage");
                FileFilters.Add("VFS\\Local AppData\\Microsoft\\CLR_v4.0\\UsageLogs");
                FileFilters.Add("VFS\\Local AppData\\Microsoft\\CLR_v4.0_32\\UsageLogs");
                FileFilters.Add("VFS\\Local AppData\\Microsoft_Corporation");
                FileFilters.Add("VFS\\Local AppData\\PeerDistRepub");
                FileFilters.Add("VFS\\Local AppData\\SquirrelTemp");
                FileFilters.Add("VFS\\LocalAppDataLow\\Microsoft");
                FileFilters.Add("VFS\\System\\config");
                FileFilters.Add("VFS\\System\\spp\\store");
                FileFilters.Add("VFS\\Systemx64\\config");
                FileFilters.Add("VFS\\Systemx64\\perfc009.dat");
                FileFilters.Add("VFS\\Systemx64\\perfh009.dat");
                FileFilters.Add("VFS\\Systemx64\\PerfStringBackup.ini");
                FileFilters.Add("VFS\\Systemx64\\config");
                FileFilters.Add("VFS\\Systemx64\\systemprofile\\AppData\\Local\\Microsoft\\CLR_v4.0\\UsageLogs");
                FileFilters.Add("VFS\\Systemx64\\wbem\\Performance\\WmiApRpl.h");
                FileFilters.Add("VFS\\Systemx64\\wbem\\Performance\\WmiApRpl.ini");
                FileFilters.Add("VFS\\SystemX86\\spp\\store");
                FileFilters.Add("VFS\\Systemx86\\systemprofile\\AppData\\Local\\Microsoft\\CLR_v4.0\\UsageLogs");
                FileFilters.Add("VFS\\UserProfiles");
                FileFilters.Add("VFS\\Windows\\assembly\\tmp");
                FileFilters.Add("VFS\\Windows\\INF\\WmiApRpl\\WmiApRpl.h");
                FileFilters.Add("VFS\\Windows\\INF\\WmiApRpl\\WmiApRpl.ini");
                FileFilters.Add("VFS\\Windows\\Microsoft.NET\\Framework\\v2.0.50727\\ngen.log");
                FileFilters.Add("VFS\\Windows\\Microsoft.NET\\Framework\\v4.0.30319\\ngen.log");
                FileFilters.Add("VFS\\Windows\\Microsoft.NET\\Framework64\\v2.0.50727\\ngen.log");
                FileFilters.Add("VFS\\Windows\\Microsoft.NET\\Framework64\\v4.0.30319\\ngen.log");
                FileFilters.Add("VFS\\Windows\\Logs");
                FileFilters.Add("VFS\\Windows\\Panther");
                FileFilters.Add("VFS\\Windows\\Security");
                FileFilters.Add("VFS\\Windows\\ServiceProfiles\\NetworkService\\AppData\\Local\\Microsoft\\Windows\\DeliveryOptimization");
                FileFilters.Add("VFS\\Windows\\ServiceProfiles\\NetworkService\\AppData\\Local\\Temp");
                FileFilters.Add("VFS\\Windows\\servicing");
                FileFilters.Add("VFS\\ProgramFilesX64\\WindowsApps");
                FileFilters.Add("VFS\\UserProgramFilesCommon\\MSIXPackagingToolGeneratedFile.txt");
                FileFilters.Add("*\\Desktop.ini");
            }

            // Seeded under the same rule as the file filters. Entries containing
            // [{AppVCurrentUserSID}] are stored as literal text, and nothing in this class
            // substitutes the token.
            if (RegistryFilters.Count == 0)
            {
                RegistryFilters.Add("REGISTRY\\MACHINE\\Components");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Cryptography");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Microsoft Antimalware");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Microsoft Antimalware Setup");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Security Center");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\WBEM");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\AUTHENTICATION");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Census");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\COMPONENT BASED SERVICING");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\GlobalAssocChangedCounter");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\OneSettings");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Setup");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Wosc");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows Defender");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Notifications");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Perflib");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\SoftwareProtectionPlatform");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\SystemRestore");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\WindowsUpdate");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Policies\\Microsoft\\Microsoft Antimalware");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Policies\\Microsoft\\Windows Defender");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Cryptography");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\DownloadManager");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\EdgeUpdate");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Tracing");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Control\\CloudDomainJoin");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Cryptography");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Control\\MUI");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Control\\WMI");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\bam");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\BITS");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\TrustedInstaller");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\VSS");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\WdBoot");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\WdFilter");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\WdNisDrv");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\WdNisSvc");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\WinDefend");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Services\\WmiApRpl");
                RegistryFilters.Add("REGISTRY\\MACHINE\\SYSTEM\\WaaS");
                RegistryFilters.Add("REGISTRY\\USER\\.Default\\Software\\CLASSES\\LOCAL SETTINGS\\MUICACHE");
                RegistryFilters.Add("REGISTRY\\USER\\.Default\\Software\\Microsoft\\IdentityCRL");
                RegistryFilters.Add("REGISTRY\\USER\\.Default\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Accent");
                RegistryFilters.Add("REGISTRY\\USER\\.Default\\Software\\Microsoft\\Windows\\CurrentVersion\\Themes");
                RegistryFilters.Add("REGISTRY\\USER\\.Default\\Software\\Microsoft\\Windows\\DWM");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\CTF");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\IdentityCRL");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\OneDrive");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\RestartManager");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Speech_OneCore");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\CloudStore");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\ContentDeliveryManager");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FeatureUsage");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\.ps1\\OpenWithList\\MRUList");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\.ps1\\OpenWithProgids");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\RecentDocs");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\SessionInfo");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\SlowContextMenuEntries");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\UserAssist");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\5.0\\Cache");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Search");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Security And Maintenance");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\Shell Extensions\\Cached");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\SessionInfo");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\UFH");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\Shell\\Bags");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\Shell\\BagMRU");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\\PUUActive");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes\\Local Settings\\MuiCache");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes\\Local Settings\\Software\\Microsoft\\Windows\\Shell\\BagMRU");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes\\Local Settings\\Software\\Microsoft\\Windows\\Shell\\Bags");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes\\Local Settings\\Software\\Microsoft\\Windows\\CurrentVersion\\AppContainer");
                RegistryFilters.Add("REGISTRY\\USER\\[{AppVCurrentUserSID}]_Classes\\Local Settings\\Software\\Microsoft\\Windows\\CurrentVersion\\AppModel");
                RegistryFilters.Add("REGISTRY\\USER\\S-1-5-20\\Software\\Microsoft\\Speech_OneCore");
                RegistryFilters.Add("REGISTRY\\USER\\S-1-5-20\\Software\\Microsoft\\Windows\\CurrentVersion\\DeliveryOptimization");
                
            }


            // Callers get true only in the two cases set above. Every other setting loads without
            // affecting the result.
            return needToApply;
        }

        /// <summary>
        /// Saves every setting to HKCU\Software\LorroTia\ZalsaTia, creating the keys when they are
        /// missing, and replaces both stored filter lists with the in-memory ones.
        /// </summary>
        public void WriteToolConfigurationToRegistry()
        {
            // If a writable open of Software fails, a read-only handle is used so the LorroTia key
            // can still be opened.
            Microsoft.Win32.RegistryKey Software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            if (Software == null) Software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", false);
            Microsoft.Win32.RegistryKey lorrotia = Software.OpenSubKey("LorroTia", true);
            if (lorrotia == null) lorrotia = Software.OpenSubKey("LorroTia", false);
            // Reached only when neither open returned a key. CreateSubKey with writable true hands
            // back the new LorroTia key opened for writing.
            if (lorrotia == null) lorrotia = Software.CreateSubKey("LorroTia", true);
            Microsoft.Win32.RegistryKey ZalsaTia = lorrotia.OpenSubKey("ZalsaTia", true);
            if (ZalsaTia == null) ZalsaTia = lorrotia.OpenSubKey("ZalsaTia", false);
            if (ZalsaTia == null) ZalsaTia = lorrotia.CreateSubKey("ZalsaTia", true);

            // RegistryKey.SetValue stores an int as a DWORD and any other object as its ToString
            // text. ClearTempOnExit is therefore saved as the string "True" or "False", which
            // Convert.ToBoolean parses back on read.
            ZalsaTia.SetValue("ClearTempOnExit", ClearTempOnExit);
            ZalsaTia.SetValue("DefaultCompression", DefaultCompression);
            ZalsaTia.SetValue("DebugLevel", DebugLevel);

            ZalsaTia.SetValue("AddSplashFileName", AddSplashFileName);

            // A null flag is not written at all, so the registry keeps whatever was saved before.
            // A non-null bool? boxes as a bool and is stored as "True" or "False".
            if (CfgRemoveUninstallersFromPackage != null) ZalsaTia.SetValue("CfgRemoveUninstallersFromPackage", CfgRemoveUninstallersFromPackage);
            if (CfgUseLnkFoldersInStartMenu != null) ZalsaTia.SetValue("CfgUseLnkFoldersInStartMenu", CfgUseLnkFoldersInStartMenu);
            if (CfgAllowPackageToHaveShortcutsToDesktop != null) ZalsaTia.SetValue("CfgAllowPackageToHaveShortcutsToDesktop", CfgAllowPackageToHaveShortcutsToDesktop);
            if (CfgAlwaysUseDesktop7Shortcuts != null) ZalsaTia.SetValue("CfgAlwaysUseDesktop7Shortcuts", CfgAlwaysUseDesktop7Shortcuts);
            // CfgUseControlPanelAppletsFix is saved as CfgUseCpaFix and
            // CfgFixAllFontsAsRecommended as FixAllFontsAsRecommended, matching the names the
            // reader looks up.
            if (CfgUseControlPanelAppletsFix != null) ZalsaTia.SetValue("CfgUseCpaFix", CfgUseControlPanelAppletsFix);
            if (CfgUseVcFix != null) ZalsaTia.SetValue("CfgUseVcFix", CfgUseVcFix);
            if (CfgDoNotChangePackageMinVersion != null) ZalsaTia.SetValue("CfgDoNotChangePackageMinVersion", CfgDoNotChangePackageMinVersion);
            if (CfgFixAllFontsAsRecommended != null) ZalsaTia.SetValue("FixAllFontsAsRecommended", CfgFixAllFontsAsRecommended);
            if (CfgFixOrRemoveFirewallRules != null) ZalsaTia.SetValue("CfgFixOrRemoveFirewallRules", CfgFixOrRemoveFirewallRules);
            if (CfgDoNotUseILV != null) ZalsaTia.SetValue("CfgDoNotUseILV", CfgDoNotUseILV);
            ZalsaTia.SetValue("BrandPackageOnSave", BrandPackageOnSave);
            ZalsaTia.SetValue("BrandPackageCompanyName", BrandPackageCompanyName);
            ZalsaTia.SetValue("BrandBackgroundColor", BrandBackgroundColor);
            ZalsaTia.SetValue("BrandAccentColor", BrandAccentColor);
            ZalsaTia.SetValue("BrandPackageDisclaimerLabel", BrandPackageDisclaimerLabel);
            ZalsaTia.SetValue("BrandPackageDisclaimerUrl", BrandPackageDisclaimerUrl);
            ZalsaTia.SetValue("AutoUpdateVersionOnSave", AutoUpdateVersionOnSave);
            ZalsaTia.SetValue("UpdatePackagePublisherBeforeSave", UpdatePackagePublisherBeforeSave);
            ZalsaTia.SetValue("KeepPackageVersionFieldLastAsZero", KeepPackageVersionFieldLastAsZero);
            if (CfgCreateAnalysisReport != null) ZalsaTia.SetValue("CfgCreateAnalysisReport", CfgCreateAnalysisReport);
            ZalsaTia.SetValue("SignPackageOnSave", SignPackageOnSave);
            // Written as an int, so it lands as a DWORD that Convert.ToInt32 reads directly.
            ZalsaTia.SetValue("SigningMethod", SigningMethod);
            ZalsaTia.SetValue("SignShowWindow", SignShowWindow);

            ZalsaTia.SetValue("CertificateFileName", SignToolCertificateFileName);
            // The plain-text password is encrypted with the code field before storing, and the
            // reader decrypts it with the same field.
            ZalsaTia.SetValue("CertificatePassword", SimpleStringEncryption.Encrypt(SignToolCertificatePassword, code));
            ZalsaTia.SetValue("Timestamp", SignToolTimestamp);

            ZalsaTia.SetValue("KeyLockerCertificateSubjectName", KeyLockerCertificateSubjectName);
            ZalsaTia.SetValue("KeyLockerKeyPair", SimpleStringEncryption.Encrypt(KeyLockerKeyPair, code));

            ZalsaTia.SetValue("CertificateTokenThumbprint", SignToolTokenThumbprint);
            ZalsaTia.SetValue("CertificateTokenSubject", SignToolTokenSubject);
            ZalsaTia.SetValue("CertificateTokenTimestamp", SignToolTokenTimestamp);

            ZalsaTia.SetValue("CustomSigningString", CustomSigningString);
            ZalsaTia.SetValue("CustomSigningSubjectName", CustomSigningSubjectName);



            // Opened writable, or created when missing, because its values are about to be
            // replaced.
            Microsoft.Win32.RegistryKey FileFilter = ZalsaTia.OpenSubKey("FileFilters", true);
            if (FileFilter == null) FileFilter = ZalsaTia.CreateSubKey("FileFilters", true);
            // All old values are deleted before writing. Otherwise a shorter list would leave
            // stale entries behind: with five stored paths and three in memory, values "4" and "5"
            // would survive and reappear on the next read.
            foreach (string a in FileFilter.GetValueNames()) { FileFilter.DeleteValue(a); }
            // Value names are decimal counters starting at "1", one per list entry in list order.
            // Duplicate paths in the list are each written under their own number.
            int c = 1;
            foreach (string a in FileFilters)
            {
                FileFilter.SetValue(c.ToString(), a);
                c++;
            }
            FileFilter.Dispose();

            // Rewrites the RegistryFilters subkey the same way: clear every value, then number the
            // list entries from "1".
            Microsoft.Win32.RegistryKey RegistryFilter = ZalsaTia.OpenSubKey("RegistryFilters", true);
            if (RegistryFilter == null) RegistryFilter = ZalsaTia.CreateSubKey("RegistryFilters", true);
            foreach (string a in RegistryFilter.GetValueNames()) { RegistryFilter.DeleteValue(a); }
            int d = 1;
            foreach (string a in RegistryFilters)
            {
                RegistryFilter.SetValue(d.ToString(), a);
                d++;
            }
            RegistryFilter.Dispose();

            // Written after the filter subkeys, under its own value name on the ZalsaTia key.
            ZalsaTia.SetValue("HaveSeenAnalysisHelp", HaveSeenAnalysisHelp);

            ZalsaTia.Dispose();

        }

        /// <summary>
        /// Asks for a target file and writes the FileFilters and RegistryFilters subkeys from the
        /// registry as XML. It does not read the in-memory lists, so list changes must be saved
        /// with WriteToolConfigurationToRegistry before export to appear in the file.
        /// </summary>
        public void ExportFilters()
        {

            // Only a true result from ShowDialog continues. A cancelled or closed dialog returns
            // false, and the method does nothing.
            Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();


            // Configure save file dialog box
            saveFileDlg.Filter = "XML|*.xml|TXT|*.txt|All Files|*.*";
            saveFileDlg.Title = "Select the new name/location for the exported filters file.";
            saveFileDlg.FileName = "ZalsaTia_Filters.xml";

            // Show save file dialog box
            Nullable<bool> result = saveFileDlg.ShowDialog();

            // Test result and process file if result is true
            if (result == true)
            {
                // An existing file is deleted first. A delete that throws, for example on a locked
                // file, shows a message and ends the export before any XML is built.
                if(System.IO.File.Exists(saveFileDlg.FileName))
                {
                    try
                    {
                        System.IO.File.Delete(saveFileDlg.FileName);
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show("Unable to overwrite file, file is in use.", "ZalsaTia: Save Error", MessageBoxButton.OK);
                        return;
                    }
                }

                // Any exception while building or saving the document reaches the outer catch and
                // shows the export failure message.
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // ImportFilters expects this declaration to come first, with the
                    // ZalsaTia_Filters root right after it.
                    XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                    xmlDoc.AppendChild(xmldecl);

                    // The root element appended right after the declaration. ImportFilters reads
                    // the document's second top-level node and checks for this name.
                    XmlNode configuration = xmlDoc.CreateNode(XmlNodeType.Element, "ZalsaTia_Filters", null);
                    xmlDoc.AppendChild(configuration);


                    // With no LorroTia or ZalsaTia key, nothing is saved and no file is created.
                    Microsoft.Win32.RegistryKey Software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software");
                    Microsoft.Win32.RegistryKey lorrotia = Software.OpenSubKey("LorroTia", false);
                    if (lorrotia != null)
                    {
                        Microsoft.Win32.RegistryKey ZalsaTia = lorrotia.OpenSubKey("ZalsaTia", false);
                        if (ZalsaTia != null)
                        {
                            try
                            {
                                // This local RegistryKey has the same name as the FileFilters
                                // property and hides it inside this block. FileFilters here is the
                                // registry subkey, not the in-memory list.
                                Microsoft.Win32.RegistryKey FileFilters = ZalsaTia.OpenSubKey("FileFilters", false);
                                if (FileFilters != null)
                                {
                                    XmlNode fileFilters = xmlDoc.CreateNode(XmlNodeType.Element, "FileFilters", null);
                                    configuration.AppendChild(fileFilters);

                                    // Each stored path becomes one empty Filter element carrying
                                    // it in a Path attribute, giving for example ZalsaTia_Filters
                                    // > FileFilters > Filter Path="VFS\Windows\Logs". The numeric
                                    // value names are not exported.
                                    foreach (string value in FileFilters.GetValueNames())
                                    {
                                        string key = (string)FileFilters.GetValue(value);
                                        XmlNode filter = xmlDoc.CreateNode(XmlNodeType.Element, "Filter", null);
                                        XmlAttribute filterPath = xmlDoc.CreateAttribute("Path");
                                        filterPath.Value = key;
                                        filter.Attributes.Append(filterPath);
                                        fileFilters.AppendChild(filter);
                                    }
                                    FileFilters.Dispose();
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // RegistryFilters here is likewise a local subkey that hides the
                                // property of the same name. A failure inside either loop keeps
                                // whatever Filter elements were already appended to that section.
                                Microsoft.Win32.RegistryKey RegistryFilters = ZalsaTia.OpenSubKey("RegistryFilters", false);
                                if (RegistryFilters != null)
                                {
                                    XmlNode registryFilters = xmlDoc.CreateNode(XmlNodeType.Element, "RegistryFilters", null);
                                    configuration.AppendChild(registryFilters);

                                    foreach (string value in RegistryFilters.GetValueNames())
                                    {
                                        string key = (string)RegistryFilters.GetValue(value);
                                        XmlNode filter = xmlDoc.CreateNode(XmlNodeType.Element, "Filter", null);
                                        XmlAttribute filterPath = xmlDoc.CreateAttribute("Path");
                                        filterPath.Value = key;
                                        filter.Attributes.Append(filterPath);
                                        registryFilters.AppendChild(filter);
                                    }
                                    RegistryFilters.Dispose();
                                }
                            }
                            catch
                            {
                            }



                            ZalsaTia.Dispose();
                            lorrotia.Dispose();
                            Software.Dispose();


                            // Saving happens only inside the ZalsaTia branch, after all three keys
                            // have been disposed.
                            xmlDoc.Save(saveFileDlg.FileName);
                        }
                    }
                }
                catch
                {
                    // Catches failures from building the document, the registry reads outside the
                    // inner tries, and the save itself.
                    System.Windows.MessageBox.Show("ZalsaTia Export Failure", "Unable to export.", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        /// <summary>
        /// Asks for an XML file in the ExportFilters layout and replaces both the registry filter
        /// subkeys and the in-memory lists from it. Each section is handled independently, and the
        /// written values use the same numbered names that ReadToolConfigurationFromRegistry
        /// enumerates.
        /// </summary>
        public void ImportFilters()
        {

            Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.Title = "Select the filters file to import.";
            openFileDlg.Filter = "XML|*.xml|TXT|*.txt|All Files|*.*";
            openFileDlg.Multiselect = false;

            Nullable<bool> result = openFileDlg.ShowDialog();
            if (result == true)
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, XmlDocument does not fetch external DTDs or entities
                    // referenced by the loaded file.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(openFileDlg.FileName);

                    // The document is expected to hold an XML declaration followed by the root
                    // element. In a file without a declaration, FirstChild is already the root and
                    // NextSibling is null, so reading Name throws and the outer catch shows the
                    // import failure message.
                    XmlNode configuration = xmlDoc.FirstChild;
                    configuration = configuration.NextSibling;
                    // Any other root name, including a comment placed before the root, ends the
                    // import with the invalid-contents message and changes nothing.
                    if (configuration.Name == "ZalsaTia_Filters")
                    {
                        try
                        {
                            Microsoft.Win32.RegistryKey Software = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software");
                            Microsoft.Win32.RegistryKey lorrotia = Software.OpenSubKey("LorroTia", false);
                            // The in-memory lists are cleared only when the LorroTia key exists. A
                            // section missing from the file then leaves its list empty while its
                            // registry values stay in place.
                            if (lorrotia != null)
                            {
                                FileFilters.Clear();
                                RegistryFilters.Clear();
                                // Opened writable because the filter subkeys are rewritten. If
                                // ZalsaTia is missing, the lists cleared above stay empty and the
                                // registry is untouched.
                                Microsoft.Win32.RegistryKey ZalsaTia = lorrotia.OpenSubKey("ZalsaTia", true);
                                if (ZalsaTia != null)
                                {

                                    // Sections may come in any order, and child elements with
                                    // other names are skipped. A second FileFilters section
                                    // deletes the registry values written by the first, while the
                                    // in-memory list keeps the paths from both.
                                    foreach (XmlNode child in configuration.ChildNodes)
                                    {
                                        if (child.Name == "FileFilters")
                                        {
                                            // An empty section is skipped like a missing one, so
                                            // its registry values stay in place while its
                                            // in-memory list remains cleared.
                                            if (child.HasChildNodes)
                                            {
                                                // The existing values are cleared before
                                                // renumbering, as in
                                                // WriteToolConfigurationToRegistry. If the subkey
                                                // does not exist, this call fails and the inner
                                                // catch ends the import silently.
                                                Microsoft.Win32.RegistryKey FileFilter = ZalsaTia.OpenSubKey("FileFilters", true);
                                                foreach (string a in FileFilter.GetValueNames()) { FileFilter.DeleteValue(a); }
                                                // i is the next value name and advances only when a
                                                // value is written, so written names stay contiguous
                                                // from "1".
                                                int i = 1;
                                                foreach (XmlNode filter in child.ChildNodes)
                                                {
                                                    if (filter.Name == "Filter")
                                                    {
                                                        try
                                                        {
                                                            // A Filter element without a Path attribute makes
                                                            // GetNamedItem return null and the Value access
                                                            // throw. The catch skips that element without
                                                            // advancing i.
                                                            string pathFilter = filter.Attributes.GetNamedItem("Path").Value;
                                                            if (FileFilter.GetValue(pathFilter) == null)
                                                            {
                                                                FileFilter.SetValue(i.ToString(), pathFilter);
                                                                i++;
                                                            }
                                                            // Every readable path is added to the in-memory
                                                            // list, including one that the preceding check kept
                                                            // out of the registry.
                                                            FileFilters.Add(pathFilter);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                        else if (child.Name == "RegistryFilters")
                                        {
                                            if (child.HasChildNodes)
                                            {
                                                // Applies the same clear, number and add steps to
                                                // the RegistryFilters subkey and the RegistryFilters
                                                // list.
                                                Microsoft.Win32.RegistryKey RegistryFilter = ZalsaTia.OpenSubKey("RegistryFilters", true);
                                                foreach (string a in RegistryFilter.GetValueNames()) { RegistryFilter.DeleteValue(a); }
                                                int i = 1;
                                                foreach (XmlNode filter in child.ChildNodes)
                                                {
                                                    if (filter.Name == "Filter")
                                                    {
                                                        try
                                                        {
                                                            string pathFilter = filter.Attributes.GetNamedItem("Path").Value;
                                                            if (RegistryFilter.GetValue(pathFilter) == null)
                                                            {
                                                                RegistryFilter.SetValue(i.ToString(), pathFilter);
                                                                i++;
                                                            }
                                                            RegistryFilters.Add(pathFilter);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Reached only when the section loops finish. An exception
                                    // inside them jumps to the catch below without disposing these
                                    // keys.
                                    ZalsaTia.Dispose();
                                }
                                lorrotia.Dispose();
                            }
                            Software.Dispose();
                        }
                        catch { }
                    }
                    else
                    {
                        // Shown when the second top-level node is not ZalsaTia_Filters. Neither
                        // the lists nor the registry have been changed at this point.
                        System.Windows.MessageBox.Show("ZalsaTia Import Failure", "Invalid import contents.", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch
                {
                    // Covers an unreadable or malformed file and a document whose second top-level
                    // node is missing.
                    System.Windows.MessageBox.Show("ZalsaTia Import Failure", "Unable to import.", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }


        }


    }


}
