/*
 * Gathers what the analysis found about write virtualization in a manifest. This covers whether a
 * schema reference and the unvirtualizedResources capability are present, the desktop6 file-system
 * and registry virtualization settings, and any file and registry exclusion lists. The two
 * validators check the form of the exclusion entries, and each passes without looking at its list
 * when the corresponding exclusion element was not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.Analysis
    {
    public class AnalyzedWriteVirtualization
        {
        public bool SchemaReferenceInManifest { get; set; } = false;
        public bool UnvirtualizedResourcesCapabilityInManifest { get; set; } = false;

        /// <summary>
        /// Stays null until the analysis sets it, which keeps an unset state apart from an explicit
        /// true or false; the registry setting below works the same way.
        /// </summary>
        public bool? Desktop6_FileSystemWriteVirtualization { get; set; } = null;

        public bool? Desktop6_RegistryWriteVirtualization { get; set; } = null;

        public bool FileExclusionElementInManifest {  get; set; } = false;
        public bool RegistryExclusionElementInManifest { get; set; } = false;

        public List<string> FileExclusionList { get; set; } = new List<string>();
        public List<string> RegistryExclusionList { get; set; } = new List<string>();

        #region validation
        /// <summary>
        /// Each path must start with "$(KnownFolder:" in any case and contain a closing parenthesis
        /// after that prefix. Before the first ")", it must name one of the known folder IDs below.
        /// The first entry that fails ends the check with false, and an empty list passes.
        /// </summary>
        private bool ValidateFileExclusionList()
            {
            if (FileExclusionElementInManifest)
                {
                string startExpression = @"$(KnownFolder:";

                foreach (string path in FileExclusionList)
                    {
                    if (!path.StartsWith(startExpression, StringComparison.InvariantCultureIgnoreCase))
                        { return false; }
                    if (!path.Substring(startExpression.Length).Contains(@")"))
                        { return false; }
                    // Example: "$(KnownFolder:LocalAppData)\Cache" leaves "LocalAppData)\Cache"
                    // after the prefix, which splits at ")" into "LocalAppData" and "\Cache", and
                    // the first part matches a case.
                    string knownFolderId = path.Substring(startExpression.Length);
                    string[] parts = knownFolderId.Split(')');
                    if(parts.Length > 1)
                        {
                        knownFolderId = parts[0];
                        }
                    // Unlike the prefix, the folder ID is matched case-sensitively, so
                    // "localappdata" falls to the default and fails.
                    switch (knownFolderId)
                        {
                        case "AccountPictures": break;
                        case "LocalAppDataLow": break;
                        case "SearchTemplates": break;
                        case "AdminTools": break;
                        case "UserPinned": break;
                        case "AppDataDesktop": break;
                        case "OriginalImages": break;
                        case "RoamingAppData": break;
                        case "AppDataDocuments": break;
                        case "AppDataFavorites": break;
                        case "RoamedTileImages": break;
                        case "UserProgramFiles": break;
                        case "AppDataProgramData": break;
                        case "ApplicationShortcuts": break;
                        case "ImplicitAppShortcuts": break;
                        case "CDBurning": break;
                        case "GameTasks": break;
                        case "Libraries": break;
                        case "PrintHood": break;
                        case "Ringtones": break;
                        case "StartMenu": break;
                        case "Templates": break;
                        case "Cookies": break;
                        case "History": break;
                        case "NetHood": break;
                        case "Startup": break;
                        case "InternetCache": break;
                        case "SearchHistory": break;
                        case "LocalAppData": break;
                        case "RoamingTiles": break;
                        case "SidebarParts": break;
                        case "Programs": break;
                        case "QuickLaunch": break;
                        case "Recent": break;
                        case "SendTo": break;
                        case "UserProgramFilesCommon": break;

                        default: 
                            return false;
                        }
                    }
                }
            return true;
            }

        /// <summary>
        /// Each entry must begin with HKEY_CURRENT_USER or HKCU exactly as written,
        /// case-sensitively: "HKCU\Software\X" passes while "HKLM\Software\X" or "hkcu\Software\X"
        /// fails, and the first failing entry returns false.
        /// </summary>
        private bool ValidateRegistryExclusionList()
            {
            if (RegistryExclusionElementInManifest)
                {
                string startExpressionOne = @"HKEY_CURRENT_USER";
                string startExpressionTwo = @"HKCU";
                foreach (string path in RegistryExclusionList)
                    {
                    if (!path.StartsWith(startExpressionOne) && !path.StartsWith(startExpressionTwo))
                        { return false; }
                    }
                }
            return true;
            }
        #endregion

    public AnalyzedWriteVirtualization() { }
        }
    }
