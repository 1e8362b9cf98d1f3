/*
 * Defines the data objects that package analysis fills and the UI binds to, with computed getters
 * over them. AnalyzedProtocol_EntryPoint joins up to three views of one URL protocol: two registry
 * readers built from VRegKey trees, and a manifest reader built from a parsed AppX manifest. It
 * resolves names and target files with registry sources first. AnalyzedPotentialEntryPoints and
 * AnalyzedAppPath gather per-file findings, ReasonsYouNeedThePsf sorts PSF requirement details
 * into categories whose collections it shares with display wrappers, and
 * SupportedNativePathsForVFS tests a relative path against a fixed list of VFS folders. The
 * registration-free COM namespace holds plain records for application and component manifests, and
 * several getters return WPF Visibility values so views can hide empty sections.
 */
using Microsoft.Win32;
using PsfJson;
using RepackageMsix.Analysis.RegistrationFreeCom;
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Desktop6;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap3;
using RepackageMsix.IPackage.Uap10;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Application = RepackageMsix.IPackage.Foundation.Application;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// Gathers, for one file path, every place the analysis found that file used as an entry point:
    /// manifest Application elements, PSF config application and process entries, Start menu and
    /// desktop shortcuts, and file type association registry entries. The Has getters only test
    /// whether the matching list is non-empty or the process is set, so callers fill the lists
    /// first and read the flags afterwards.
    /// </summary>
    public class AnalyzedPotentialEntryPoints
    {
        public List<Application> RelevantManifestApplicationList { get; set; } = [];
        public string Filepath { get; set; }
        public List<PsfJson.JConfig_Application> RelevantJsonApplicationList { get; set; } = [];
        public JConfig_Process RelevantJsonProcess { get; set; }
        public List<StartMenuItem> RelevantLegacyShortcutList { get; set; } = [];
        public List<DesktopMenuItem> RelevantLegacyDesktopShortcutList { get; set; } = [];
        public List<RegistryEntryPoint> RelevantFtaEntryPointList { get; set; } = [];
        public bool ReplaceNotNew { get; set; }
        public bool HasManifestEntry
        {
            get
            {
                if (RelevantManifestApplicationList.Count > 0)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Nullable, so besides true and false it can stay null until something assigns it; nothing
        /// in this class sets it.
        /// </summary>
        public bool? UsesPsf { get; set; }
        public bool HasJsonAppEntry
        {
            get
            {
                if (RelevantJsonApplicationList.Count > 0)
                    return true;
                return false;
            }
        }
        public bool HasJsonProcEntry
        {
            get
            {
                if (RelevantJsonProcess != null)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// True if either the Start menu list or the desktop shortcut list holds at least one item.
        /// </summary>
        public bool HasShortcutEntry
        {
            get
            {
                if (RelevantLegacyShortcutList.Count > 0 || RelevantLegacyDesktopShortcutList.Count > 0)
                    return true;
                return false;
            }
        }
        public bool HasFtaEntry
        {
            get
            {
                if (RelevantFtaEntryPointList.Count() > 0)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Scans every desktop6 extension of every matched manifest application and returns true on
        /// the first whose category equals "windows.service" in any letter case. Extensions with a
        /// null category are passed over, and a missing list or no match gives false.
        /// </summary>
        public bool IsAService
        {
            get
            {
                if (RelevantManifestApplicationList != null)
                {
                    foreach (Application app in RelevantManifestApplicationList)
                    {
                        if (app.Extensions != null)
                        {
                            if (app.Extensions.Desktop6_ExtensionsList != null)
                            {
                                foreach (var ext in app.Extensions.Desktop6_ExtensionsList)
                                {
                                    if (ext.Category != null && ext.Category.ToLower().Equals("windows.service"))
                                        return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only the path is set here; the lists start empty from their initializers, the bool stays
        /// false and UsesPsf stays null.
        /// </summary>
        public AnalyzedPotentialEntryPoints(string filepath)
        {
            Filepath = filepath;
        }
        /// <summary>
        /// Returns the text after the last backslash, so "C:\App\tool.exe" gives "tool.exe". A path
        /// with no backslash, or null, comes back unchanged, and forward slashes are not treated as
        /// separators.
        /// </summary>
        public string GetFileNoPath
        {
            get
            {
                if (Filepath != null && Filepath.Contains('\\'))
                {
                    return Filepath.Substring(Filepath.LastIndexOf('\\') + 1);
                }
                else
                    return Filepath;
            }
        }

    }

    /// <summary>
    /// Combines up to three descriptions of one URL protocol: a registry protocol handler key, a
    /// registry class key marked as a URL, and a manifest protocol extension. Any of the three may
    /// be null, and the getters below pick a value by a fixed order: registry Protocols first, then
    /// ProgId, then manifest.
    /// </summary>
    public class AnalyzedProtocol_EntryPoint
    {
        public RegistryAnalyzedProtocolsProtocol_EntryPoint Registry_ProtocolsProtocol_EntryPoint { get; set; }

        public RegistryAnalyzedProgIdProtocol_EntryPoint Registry_ProgIdProtocol_EntryPoint { get; set; }

        public ManifestAnalyzedProtocol_EntryPoint Manifest_Protocol_EntryPoint { get; set; }


        public bool HasRegistry_ProtocolsProtocol
        {
            get
            {
                if (Registry_ProtocolsProtocol_EntryPoint != null)
                    return true;
                return false;
            }
        }
        public bool HasRegistry_ProgIdProtocol
        {
            get
            {
                if (Registry_ProgIdProtocol_EntryPoint != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True only for a Protocols-branch registry entry with a non-empty CLSID, meaning the
        /// handler is reached through a COM class; a ProgId or manifest entry on its own leaves
        /// this false.
        /// </summary>
        public bool UsesCOMOBjectNotExe
        {
            get
            {
                if (this.Registry_ProtocolsProtocol_EntryPoint != null && this.Registry_ProtocolsProtocol_EntryPoint.Clsid != null && this.Registry_ProtocolsProtocol_EntryPoint.Clsid.Length > 0)
                    return true;
                return false;
            }
        }

        public bool HasManifest_Protocol
        {
            get
            {
                if (Manifest_Protocol_EntryPoint != null)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Empty constructor: callers assign whichever of the three entry point properties they
        /// found.
        /// </summary>
        public  AnalyzedProtocol_EntryPoint()
        {
        }

        /// <summary>
        /// Registry sources win over the manifest. For a manifest entry, the protocol name from
        /// whichever namespace matched is returned, or else the display name.
        /// </summary>
        public string GetProtocolName
        {
            get
            {
                if (Registry_ProtocolsProtocol_EntryPoint != null)
                    return Registry_ProtocolsProtocol_EntryPoint.Name;
                if(Registry_ProgIdProtocol_EntryPoint != null)
                    return Registry_ProgIdProtocol_EntryPoint.Name;
                if (this.Manifest_Protocol_EntryPoint != null)
                {
                    if (Manifest_Protocol_EntryPoint.Name != null)
                        return Manifest_Protocol_EntryPoint.Name;
                    else if (Manifest_Protocol_EntryPoint.Uap_DisplayName != null)
                        return Manifest_Protocol_EntryPoint.Uap_DisplayName;
                }
                return null;
            }
        }

        /// <summary>
        /// Uses the same source order as GetProtocolName: the COM DLL for a Protocols registry
        /// entry, the open command executable for a ProgId entry, the application executable for a
        /// manifest entry. The first non-null source decides even when its field is null. For
        /// example, a Protocols entry whose CLSID had neither InProcServer32 nor InProcHandler
        /// gives null without looking at the ProgId entry.
        /// </summary>
        public string GetEntryPointFile
        {
            get
            {
                if (Registry_ProtocolsProtocol_EntryPoint != null)
                    return this.Registry_ProtocolsProtocol_EntryPoint.ComDll;
                if (Registry_ProgIdProtocol_EntryPoint != null)
                    return this.Registry_ProgIdProtocol_EntryPoint.OpenCommandExe;
                if (Manifest_Protocol_EntryPoint != null)
                    return Manifest_Protocol_EntryPoint.AssociatedEndPointFileName;
                return null;
            }
        }

    }
    /// <summary>
    /// Reads one protocol handler registry key into flat properties. The constructor does all the
    /// work, reading the key's own values and subkeys and then going up the tree to resolve the
    /// CLSID to a DLL.
    /// </summary>
    public class RegistryAnalyzedProtocolsProtocol_EntryPoint
    {
        public string FullKeyPath { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Clsid { get; set; }
        public string ComDll { get; set; }
        public bool UsesOledb { get; set; }
        /// <summary>
        /// For WPF binding: Collapsed hides the bound element and frees its layout space when no
        /// key name was read.
        /// </summary>
        public Visibility HasEntry
        {
            get
            {
                if (Name == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// The key name becomes Name and the default value becomes DisplayName. An empty or missing
        /// default value falls back to the key name, so DisplayName is set whenever the key has a
        /// name.
        /// </summary>
        public RegistryAnalyzedProtocolsProtocol_EntryPoint( VRegKey prot)
        {
            this.FullKeyPath = prot.FullKeyPath;
            this.Name = prot.KeyName;
            this.DisplayName = prot.DefaultValueString;
            if (this.DisplayName == null || this.DisplayName.Length == 0)
                this.DisplayName = Name;

            VRegItem clsidI = prot.FindSubItem("CLSID");
            if (clsidI != null)
            {
                this.Clsid = StaticClass.Reg_DataArrayToString( clsidI.Data );
            }

            // A CLSID under the oledb subkey replaces the one read directly under the protocol
            // key. UsesOledb is set as soon as that subkey exists, even if it holds no CLSID
            // value.
            VRegKey oledbK = prot.FindSubkey("oledb");
            if (oledbK != null)
            {
                UsesOledb = true;
                VRegItem clsidI2 = oledbK.FindSubItem("CLSID");
                if (clsidI2 != null)
                {
                    // if OLEDB is used, overwrite with that one
                    this.Clsid = StaticClass.Reg_DataArrayToString(clsidI2.Data);
                }
            }

            // Determine relevant EXE or DLL
            //  \REGISTRY\MACHINE \Software\Classes\CLSID\{A4A3AC2F-04E6-476D-93E5-EFC629929800}\InProcServer32 
            {
                // Goes three parents up from the protocol key to reach the level that holds the
                // CLSID key, as in the path shown above, and then looks up the subkey named by the
                // CLSID just read.
                VRegKey classes = prot.ParentKey.ParentKey.ParentKey.FindSubkey("CLSID");
                if (classes != null)
                {
                      VRegKey clsid = classes.FindSubkey(this.Clsid);
                    if(clsid != null)
                    {
                        // InProcServer32 is preferred, and InProcHandler is consulted only when
                        // InProcServer32 is absent; if neither exists, ComDll stays null.
                        VRegKey inProcServer32 = clsid.FindSubkey("InProcServer32");
                        if (inProcServer32 != null)
                        {
                            this.ComDll = inProcServer32.DefaultValueString;
                        }
                        else
                        {
                            VRegKey inProcHandler = clsid.FindSubkey("InProcHandler");
                            if (inProcHandler != null)
                            {
                                this.ComDll = inProcHandler.DefaultValueString;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads a class key whose default value marks it as a URL protocol, collecting its display
    /// name, icon, edit flags and open command.
    /// </summary>
    public class RegistryAnalyzedProgIdProtocol_EntryPoint
    {
        public string FullKeyPath { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string DefaultIcon { get; set; }
        public string EditFlags { get; set; }
        public string OpenCommandExe { get; set; }
        public string OpenCommandParameters { get; set; }
        /// <summary>
        /// The getter joins exe and parameters with one space and adds no quotes back, so quotes
        /// the setter stripped from the executable are not restored. Empty parameters leave a
        /// trailing space.
        /// </summary>
        public string OpenCommandLine { get
            {
                return OpenCommandExe + " " + OpenCommandParameters;
            }
            set
            {
                int idxOfEndOfExe;
                // break up the command line - get first part which should be the path and exe
                if(value.StartsWith("\""))
                {
                    // have to find the second part.
                    idxOfEndOfExe = 2 + (value.Substring(1).IndexOf("\""));
                }
                else if (value.StartsWith("'"))
                {
                    // have to find the second part.
                    idxOfEndOfExe = 2 + (value.Substring(1).IndexOf("'"));
                }
                else
                {
                    // no quotes, come get first space
                    idxOfEndOfExe = value.IndexOf(' ');
                }
                // Unquoted: "app.exe /s" splits at the first space, index 7, into "app.exe" and
                // "/s". With no space the whole value is the executable and the parameters are
                // empty. The length check also gives empty parameters when nothing follows the
                // split point.
                if(idxOfEndOfExe != -1)
                {
                    OpenCommandExe = value.Substring(0, idxOfEndOfExe);
                    if(value.Length > idxOfEndOfExe + 1)
                        OpenCommandParameters = value.Substring(idxOfEndOfExe + 1);
                    else
                        OpenCommandParameters = "";
                }
                else
                {
                    OpenCommandExe = value;
                    OpenCommandParameters = "";
                }
                // remove quotes
                OpenCommandExe = StaticClass.RemoveExternalQuotesIfPresent(OpenCommandExe);
            }
        }
        /// <summary>
        /// Collapsed when the constructor found no URL marker, since Name is only set in that case.
        /// </summary>
        public Visibility HasEntry
        {
            get
            {
                if (Name == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Only keys whose default value begins with "URL:" in any letter case are read; for any
        /// other key every property stays null. The display name is whatever follows those four
        /// characters with leading spaces trimmed, so "URL: My Handler" gives "My Handler".
        /// </summary>
        public RegistryAnalyzedProgIdProtocol_EntryPoint(VRegKey fta)
        {
            string url = fta.DefaultValueString;
            if (url != null)
            {
                if (url.ToUpper().StartsWith("URL:"))
                {
                    this.FullKeyPath = fta.FullKeyPath;
                    this.Name = fta.KeyName;
                    this.DisplayName = url.Substring(4);
                    if (this.DisplayName.StartsWith(" "))
                        this.DisplayName = DisplayName.TrimStart(' ');

                    // DefaultIcon
                    VRegKey defIcon = fta.FindSubkey("DefaultIcon");
                    if (defIcon != null)
                    {
                        this.DefaultIcon = defIcon.DefaultValueString;
                    }

                    // Edit Flags is REV_DWORD
                    VRegItem dwEditFlags = fta.FindSubItem("EditFlags");
                    if (dwEditFlags != null)
                    {
                        // The raw value data is converted to a DWORD and stored as its decimal
                        // text.
                        this.EditFlags = StaticClass.Reg_DataArrayToDword(dwEditFlags.Data).ToString();
                    }

                    // shell\open\command
                    VRegKey shell = fta.FindSubkey("Shell");
                    if (shell != null)
                    {
                        VRegKey open = shell.FindSubkey("Open");
                        if (open != null)
                        {
                            VRegKey command = open.FindSubkey("Command");
                            if (command != null && command.DefaultValueString != null)
                            {
                                // Assigning this property runs the split in its setter. A Command
                                // key with no default value is skipped, since the setter calls
                                // StartsWith on it.
                                this.OpenCommandLine = command.DefaultValueString;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Searches a parsed AppX manifest for a protocol extension with the given name and copies its
    /// fields. On a match exactly one of the three namespace-specific name properties is set, and
    /// that tells GetNamespaceUsed which namespace it came from.
    /// </summary>
    public class ManifestAnalyzedProtocol_EntryPoint
    {
        public string Uap_Name { get; set; }
        public string Uap3_Name { get; set; }
        public string Uap10_Name { get; set; }

        /// <summary>
        /// use this one
        /// </summary>
        public string Name
        {
            // Returns whichever namespace name is set. The constructor sets at most one, so the
            // order here matters only when callers assign more than one through the public
            // setters.
            get
            {
                if (Uap_Name != null)
                    return Uap_Name;
                if (Uap3_Name != null)
                    return Uap3_Name;
                if (Uap10_Name != null)
                    return Uap10_Name;
                return null;
            }
        }
        public string Parameters { get; set; }
        public string Uap_DisplayName { get; set; }
        public string Logo { get; set; }
        public string DesiredView { get; set; }
        public string ReturnResults { get; set; }
        /// <summary>
        /// Each of these Visibility getters collapses when its source value is null, so a protocol
        /// that was not found hides all of them.
        /// </summary>
        public Visibility HasEntry
        {
            get
            {
                if (Name == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility HasLogo
        {
            get
            {
                if (Logo == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility HasDesiredView
        {
            get
            {
                if (DesiredView == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public Visibility HasReturnResults
        {
            get
            {
                if (ReturnResults == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Reports the namespace of the matched protocol as "Uap10", "Uap3" or "Uap", and the empty
        /// string when nothing matched.
        /// </summary>
        public string GetNamespaceUsed
        {
            get
            {
                if (Uap10_Name != null)
                    return "Uap10";
                if (Uap3_Name != null)
                    return "Uap3";
                if (Uap_Name != null)
                    return "Uap";
                return "";
            }
        }
        public string AssociatedEndPointFileName { get; set; }
        public string AssociatedEndPointAppID { get; set; }
        /// <summary>
        /// Applications are tried in manifest order, and inside each one the uap list, then the
        /// uap3 list, then the uap10 list. The first protocol whose name equals protocolname
        /// ignoring case wins, and the constructor returns at once, so later duplicates are not
        /// seen. The category must equal "windows.protocol" exactly, including case. With no match,
        /// or no Applications element, every property stays null.
        /// </summary>
        public ManifestAnalyzedProtocol_EntryPoint( AppXManifest currentAppXManifest, string protocolname)
        {
            if(currentAppXManifest.IManifestPackage.man_Applications!=null)
            {
                foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    if (app.Extensions != null)
                    {
                        // find protocol
                        if(app.Extensions.Uap_ExtensionsList != null)
                        {
                            foreach (global::RepackageMsix.IPackage.Uap.ApplicationExtension ext in app.Extensions.Uap_ExtensionsList)
                            {
                                if (ext.Category.Equals("windows.protocol"))
                                {
                                    foreach (global::RepackageMsix.IPackage.Uap.Protocol protocol in ext.Uap_ProtocolList)
                                    {
                                        if (protocol.Name.ToLower().Equals(protocolname.ToLower()))
                                        {
                                            this.AssociatedEndPointAppID = app.Id;
                                            this.AssociatedEndPointFileName = app.Executable;
                                            this.Uap_Name = protocol.Name;
                                            Uap_DisplayName = protocol.DisplayName;
                                            // The uap branch sets Parameters to the empty string,
                                            // while the uap3 and uap10 branches copy the
                                            // protocol's own Parameters value.
                                            Parameters = "";
                                            Logo = protocol.Logo;
                                            DesiredView = protocol.DesiredView;
                                            ReturnResults = protocol.ReturnResults;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        if (app.Extensions.Uap3_ExtensionsList != null)
                        {
                            foreach (global::RepackageMsix.IPackage.Uap3.ApplicationExtension ext in app.Extensions.Uap3_ExtensionsList)
                            {
                                if (ext.Category.Equals("windows.protocol"))
                                {
                                    foreach (global::RepackageMsix.IPackage.Uap3.Protocol protocol in ext.Uap3_ProtocolList)
                                    {
                                        if (protocol.Name.ToLower().Equals(protocolname.ToLower()))
                                        {
                                            this.AssociatedEndPointAppID = app.Id;
                                            this.AssociatedEndPointFileName = app.Executable;
                                            this.Uap3_Name = protocol.Name;
                                            Uap_DisplayName = protocol.Uap_DisplayName;
                                            Parameters = protocol.Parameters;
                                            Logo = protocol.Uap_Logo;
                                            DesiredView = protocol.DesiredView;
                                            ReturnResults = protocol.ReturnResults;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        if (app.Extensions.Uap10_ExtensionsList != null)
                        {
                            foreach (global::RepackageMsix.IPackage.Uap10.ApplicationExtension ext in app.Extensions.Uap10_ExtensionsList)
                            {
                                if (ext.Category.Equals("windows.protocol"))
                                {
                                    foreach (global::RepackageMsix.IPackage.Uap10.Protocol protocol in ext.ProtocolList)
                                    {
                                        if (protocol.Name.ToLower().Equals(protocolname.ToLower()))
                                        {
                                            this.AssociatedEndPointAppID = app.Id;
                                            this.AssociatedEndPointFileName = app.Executable;
                                            this.Uap10_Name = protocol.Name;
                                            Uap_DisplayName = protocol.DisplayName;
                                            Parameters = protocol.Parameters;
                                            Logo = protocol.Logo;
                                            DesiredView = protocol.DesiredView;
                                            ReturnResults = protocol.ReturnResults;
                                            return;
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
    /// One directory from an App Path entry. Later analysis sets its flags: whether the directory
    /// lies inside the package, whether it is a normal or a low priority candidate for LSO, and
    /// whether it is already in LSO.
    /// </summary>
    public class AppPathDirectory
    {
        public string Directory { get; set; }
        public bool IsInPackage { get; set; }
        public bool IsCandidateForLSO { get; set; }
        public bool IsLowPriorityCandidateForLSO { get; set; }
        public bool IsInLSO {  get; set; }
        public AppPathDirectory(string dir)
        {
            Directory = dir;
        }
    }
    /// <summary>
    /// Describes one App Paths registration for an executable: its package-relative path, the
    /// manifest application it belongs to, and the directories listed in its path value.
    /// </summary>
    public class AnalyzedAppPath
    {

        public bool IsNotFixable { get; set; }

        public string WhyNotFixable { get; set; }

        public string WhyInOptionalFixable { get; set; }

        public string VariablizedRelativePackagePath { get; set; }

        public string ExeName { get; set; }

        public Application RelevantManApp { get; set; }

        public List<AppPathDirectory> Directories { get; set; } = [];

        /// <summary>
        /// multidirectories is split on semicolons with no trimming and no removal of empty parts,
        /// so "A;;B;" gives four entries, two of them empty strings. A value with no semicolon
        /// becomes a single entry, and the value must not be null.
        /// </summary>
        public AnalyzedAppPath(string variablizedPackagePath, string exename, string multidirectories, Application manapp)
        {
            VariablizedRelativePackagePath = variablizedPackagePath;
            ExeName = exename;
            RelevantManApp = manapp;
            if (multidirectories.Contains(';'))
            {
                string[] paths = multidirectories.Split(';');
                foreach(string path in paths)
                {
                   Directories.Add( new AppPathDirectory(path));
                }
            }
            else
            {
                Directories.Add(new AppPathDirectory(multidirectories));
            }
        }

        /// <summary>
        /// Counts directories that are in the package and not yet in LSO, once for the candidate
        /// flag and once for the low priority flag. The two flags are tested separately, so a
        /// directory with both adds two. Example: A is a candidate in the package and not in LSO,
        /// and B is a low priority candidate already in LSO, so the count is 1.
        /// </summary>
        public int GetCountOfDirectoriesToFix
        {
            get
            {
                int ret = 0;
                foreach (AppPathDirectory dir in this.Directories)
                {
                    if (dir.IsCandidateForLSO && dir.IsInPackage && !dir.IsInLSO)
                        ret++;
                }
                foreach (AppPathDirectory dir in this.Directories)
                {
                    // just one low priority candidate can make it fixable
                    if (dir.IsLowPriorityCandidateForLSO && dir.IsInPackage && !dir.IsInLSO)
                        ret++;
                }
                return ret;
            }
        }
    }
    /// <summary>
    /// Records one file found missing, whether it is a font, and whether its manifest reference has
    /// been removed.
    /// </summary>
    public class AnalyzedMissingFile
    {
        public string FilePath { get; set; }
        public bool IsMissingFont { get; set; }
        public bool HasBeenRemovedFromManifest { get;set;}

    }
    public class AnalyzedUninstaller
    {
        /// <summary>
        /// Empties each list in place rather than replacing it, so code holding one of these list
        /// references sees that list become empty.
        /// </summary>
        public void Clear()
        {
            this.ManifestApplicationList.Clear();
            this.StartMenuItemList.Clear();
            this.DesktopMenuItemList.Clear();
            this.IngredientReferenceList.Clear();
        }
        public List<Application> ManifestApplicationList { get; set; } = [];
        public List<StartMenuItem> StartMenuItemList { get; set; } = [];
        public List<DesktopMenuItem> DesktopMenuItemList { get; set; } = [];
        public List<Ingredient> IngredientReferenceList { get; set; } = [];
    }
    /// <summary>
    /// One display category: a title, its detail strings and a fixed explanation.
    /// </summary>
    public class PsfReasonItems
    {
        public string Reason { get; set; }
        public ObservableCollection<string> Items { get; set; } = [];
        public string Explanation { get; set; }
        /// <summary>
        /// The items collection is stored by reference, not copied, so later additions to the
        /// caller's collection show through Items; ReasonsYouNeedThePsf depends on this.
        /// </summary>
        public PsfReasonItems(string reason, ObservableCollection<string> items, string explanation)
        {
            Reason = reason;
            Items = items;
            Explanation = explanation;
        }
        /// <summary>
        /// Leaves Items as its own fresh empty collection and Explanation null.
        /// </summary>
        public PsfReasonItems(string reason)
        {
            Reason = reason;
        }
    }
    /// <summary>
    /// Sorts PSF requirement details into seven categories. Each private collection is shared with
    /// the matching public PsfReasonItems made in Clear, so Add shows up in both. Because they are
    /// ObservableCollections, bound views receive change events without a rebuild.
    /// </summary>
    public class ReasonsYouNeedThePsf
    {
        public PsfReasonItems Reasons_ForShortcut { get; set; }
        private ObservableCollection<string> ForShortcuts { get; set; } = [];
        public PsfReasonItems Reasons_ForVisibility { get; set; }
        private ObservableCollection<string> ForVisibility { get; set; } = [];
        public PsfReasonItems Reasons_ForWrite { get; set; }
        private ObservableCollection<string> ForWrite { get; set; } = [];
        public PsfReasonItems Reasons_ForEnvVar { get; set; }
        private ObservableCollection<string> ForEnvVar { get; set; } = [];
        public PsfReasonItems Reasons_Dll { get; set; }
        private ObservableCollection<string> ForDynDll { get; set; } = [];
        public PsfReasonItems Reasons_Com { get; set; }
        private ObservableCollection<string> ForFtaAndCom { get; set; } = [];
        public PsfReasonItems Reasons_Hold { get; set; }
        private ObservableCollection<string> ForPlaceOnHold { get; set; } = [];

        public ObservableCollection<PsfReasonItems> CachedReasonsList { get; set; } = [];

        /// <summary>
        /// Property initializers run before this body, so the collections exist when Clear uses
        /// them.
        /// </summary>
        public ReasonsYouNeedThePsf()
        {
            this.Clear();
        }

        /// <summary>
        /// Empties the seven collections in place and builds fresh wrappers around the same
        /// collections. CachedReasonsList is left empty until UpdateReasonsList is called again.
        /// </summary>
        public void Clear()
        {
            ForShortcuts.Clear();
            ForVisibility.Clear();
            ForWrite.Clear();
            ForEnvVar.Clear();
            ForDynDll.Clear();
            ForFtaAndCom.Clear();
            ForPlaceOnHold.Clear();
            this.CachedReasonsList.Clear();
            this.Reasons_ForShortcut = new PsfReasonItems("Shortcuts", ForShortcuts, "To address issues like missing and/or incorrect shortcuts.");
            this.Reasons_ForVisibility = new PsfReasonItems("File Visibility", ForVisibility, "To address issues with the application's ability to see all files in the package.");
            this.Reasons_ForWrite = new PsfReasonItems("File Writing", ForWrite, "To address potential issues with overriting files in the package via redirection.");
            this.Reasons_ForEnvVar = new PsfReasonItems("Environment Variables", ForEnvVar, "To support missing environment variables.");
            this.Reasons_Dll = new PsfReasonItems("Finding Dlls", ForDynDll, "To address issues with 'dll not found'.");
            this.Reasons_Com = new PsfReasonItems("FTA and COM", ForFtaAndCom, "To address issues with missing FTA Shell Verbs and COM components.");
            this.Reasons_Hold = new PsfReasonItems("On Hold", ForPlaceOnHold, "Holding queue for PSF issues we can't solve until there is an application in the package.");
        }

        /// <summary>
        /// Routes a detail to its category. Duplicates are kept, and an enum value with no case
        /// here is dropped without notice.
        /// </summary>
        public void Add(ReasonYouNeedThePsf reason, string detail)
        {
            switch (reason)
            {
                case ReasonYouNeedThePsf.ForShortcut: ForShortcuts.Add(detail); break;
                case ReasonYouNeedThePsf.Required_Visibility: ForVisibility.Add(detail); break;
                case ReasonYouNeedThePsf.Recommend_Write: ForWrite.Add(detail); break;
                case ReasonYouNeedThePsf.Recommend_EnvVar: ForEnvVar.Add(detail); break;
                case ReasonYouNeedThePsf.Recommend_DynDll: ForDynDll.Add(detail); break;
                case ReasonYouNeedThePsf.ToFixFtaAndCom: ForFtaAndCom.Add(detail); break;
                case ReasonYouNeedThePsf.PlacePsfOnHold: ForPlaceOnHold.Add(detail); break;
            }
        }

        /// <summary>
        /// Flattens all details into a new list: on-hold items first, then shortcuts, FTA and COM,
        /// visibility, write, environment and DLL items. This order differs from the display order
        /// in UpdateReasonsList.
        /// </summary>
        public List<string> GetList()
        {
            List<string> ret = [];
            foreach (string item in ForPlaceOnHold)
                ret.Add(item);
            foreach (string item in ForShortcuts)
                ret.Add(item);
            foreach (string item in ForFtaAndCom)
                ret.Add(item);
            foreach (string item in ForVisibility)
                ret.Add(item);
            foreach (string item in ForWrite)
                ret.Add(item);
            foreach (string item in ForEnvVar)
                ret.Add(item);
            foreach (string item in ForDynDll)
                ret.Add(item);
            return ret;
        }
        /// <summary>
        /// Rebuilds the display list from the current wrappers in a fixed order, from shortcuts
        /// through on-hold. Call it after Clear, which replaces the wrappers and empties this list.
        /// </summary>
        public void UpdateReasonsList()
        {
            this.CachedReasonsList.Clear();
            CachedReasonsList.Add(this.Reasons_ForShortcut);
            CachedReasonsList.Add(this.Reasons_ForVisibility);
            CachedReasonsList.Add(this.Reasons_ForWrite);
            CachedReasonsList.Add(this.Reasons_ForEnvVar);
            CachedReasonsList.Add(this.Reasons_Dll);
            CachedReasonsList.Add(this.Reasons_Com);
            CachedReasonsList.Add(this.Reasons_Hold);
        }
        /// <summary>
        /// Sums six categories but not the on-hold one, so held items alone give zero. Example: two
        /// shortcut items and one on-hold item give 2.
        /// </summary>
        public int Count
        {
            get
            {
                return ForShortcuts.Count + ForVisibility.Count + ForWrite.Count + ForEnvVar.Count + ForDynDll.Count + ForFtaAndCom.Count;
            }
        }
        public bool NeedPlacePsfOnHold()
        {
            if (ForPlaceOnHold.Count > 0)
                return true;
            return false;
        }
        /// <summary>
        /// True when Count is above zero, so on-hold items by themselves do not call for the
        /// launcher.
        /// </summary>
        public bool NeedLauncher()
        {
            if (this.Count > 0)
                return true;
            return false;
        }
        /// <summary>
        /// Both file visibility and file write reasons call for the same fixup.
        /// </summary>
        public bool NeedFrfMfr()
        {
            if (ForVisibility.Count > 0 || ForWrite.Count > 0)
                return true;
            return false;
        }
        public bool NeedEnv()
        {
            if (ForEnvVar.Count > 0)
                return true;
            return false;
        }
        public bool NeedDynDll()
        {
            if (ForDynDll.Count > 0)
                return true;
            return false;
        }
        public bool NeedFtaComApp()
        {
            if (ForFtaAndCom.Count > 0)
                return true;
            return false;
        }
    }
    /// <summary>
    /// Fixed list of 14 package-relative VFS folders, which IsNativeSupported checks a path
    /// against.
    /// </summary>
    public static class SupportedNativePathsForVFS
    {
        /// <summary>
        /// The list is static with a public setter, so a change made anywhere affects every later
        /// check in the process.
        /// </summary>
        public static List<string> SupportedNativePaths { get; set; } = ["VFS\\Common AppData", "VFS\\ProgramFilesX64", "VFS\\ProgramFilesX86", "VFS\\ProgramFilesCommonX64",
            "VFS\\ProgramFilesCommonX86", "VFS\\Windows", "VFS\\SystemX64", "VFS\\SystemX86", "VFS\\AppVSystem32Catroot", "VFS\\AppVSystem32Catroot2",
            "VFS\\AppVSystem32DriversEtc", "VFS\\AppVSystem32Driverstore", "VFS\\AppVSystem32LogFiles", "VFS\\AppVSystem32Spool"];
        /// <summary>
        /// Null gives false. Otherwise the result is true as soon as StaticClass.StartsWithCI
        /// returns true for a listed folder paired with the path, and false if it returns true for
        /// none.
        /// </summary>
        public static bool IsNativeSupported(string relativepath)
        {
            if (relativepath != null)
            {
                foreach (string path in SupportedNativePaths)
                {
                    if (StaticClass.StartsWithCI(path, relativepath))
                        return true;
                }
            }
            return false;
        }
    }
}
namespace RepackageMsix.Analysis.RegistrationFreeCom
{
    /// <summary>
    /// Type, name and version identifying an assembly. Application_Manifest uses it both for its
    /// own identity and for each dependent assembly.
    /// </summary>
    public class AssemblyIdentity
    {
        public string Type {  get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }
    /// <summary>
    /// Type library entry under a manifest file element. The found flag starts false and is set
    /// once the matching entry has been located in the AppX manifest.
    /// </summary>
    public class AssemblyFileTypelib
    {
        public string tlbid { get; set; }
        public string version { get; set; }
        public string helpdir { get; set; }
        public string resourceid { get; set; }
        public string flags { get; set; }
        // status of matching requirement
        public bool found_typelib_in_appxmanifest { get; set; }
    }
    /// <summary>
    /// COM class entry under a manifest file element, linked to a type library through tlbid.
    /// </summary>
    public class AssemblyFileComClass
    {
        public string clsid { get; set; }
        public string description { get; set; }
        public string name { get; set; }
        public string progid { get; set; }
        public string threadingmodel { get; set; }
        public string tlbid { get; set; }
        // status of matching requirement
        public bool found_comclass_in_appxmanifest { get; set; }
    }
    /// <summary>
    /// Interface proxy stub entry declared in a component manifest, with its own found flag for the
    /// AppX manifest match.
    /// </summary>
    public class AssemblyFileComInterfaceProxyStubClass
    {
        public string Iid { get; set; }
        public string Name { get; set; }
        public string Tlbid { get; set; }
        public string NumMethods { get; set; }
        public string ProxyStubClsid32 { get; set; }
        public string BaseInterface { get; set; }
        public string ThreadingModel { get; set; }
        // status of matching requirement
        public bool found_proxystub_in_appxmanifest { get; set; }
    }
    public class AssemblyFileComInterfaceExternalProxyStubClass
    {
        public string Iid { get; set; }
        public string Name { get; set; }
        public string Tlbid { get; set; }
        public string NumMethods { get; set; }
        public string ProxyStubClsid32 { get; set; }
        public string BaseInterface { get; set; }
        public bool found_proxystub_in_appxmanifest { get; set; }
    }
    public class AssemblyFileWindowClass
    {
        public string Versioned { get; set; }
        public string Content { get; set; }
    }
    /// <summary>
    /// One file listed by a component manifest, with the type libraries, COM classes and window
    /// classes declared under it.
    /// </summary>
    public class AssemblyFile
    {
        public string Name { get; set; }
        public string Hash { get; set; }
        public string Hashalg { get; set; }
        public string Size { get; set; }
        public List<AssemblyFileTypelib> typelibList { get; set; } = [];
        public List<AssemblyFileComClass> comclassList { get; set; } = [];
        public List<AssemblyFileWindowClass> windowclassList { get; set; } = [];
    }
    /// <summary>
    /// Application manifest: its file location in the package, its identity and the assemblies it
    /// depends on.
    /// </summary>
    public class Application_Manifest
    {
        public bool Internal { get; set; }
        public string PackageRelativeFilename { get; set; }
        public AssemblyIdentity AssemblyIdentity { get; set; }
        public List<AssemblyIdentity> DependentAssemblies { get; set; } = [];
    }
    /// <summary>
    /// Component manifest: its file location, its identity, its files with their COM declarations,
    /// and the interface proxy stub entries declared at manifest level.
    /// </summary>
    public class Component_Manifest
    {
        public bool Internal { get; set; }
        public string PackageRelativeFilename { get; set; }
        public AssemblyIdentity AssemblyIdentity { get; set; }
        public List<AssemblyFile> AssemblyFileList { get; set; } = [];
        public List<AssemblyFileComInterfaceProxyStubClass> cominterfaceproxystubclassList { get; set; } = [];
        public List<AssemblyFileComInterfaceExternalProxyStubClass> cominterfaceexternalproxystubclassList { get; set; } = [];
    }
}
