using RepackageMsix.IPackage.Desktop5;
using System;
using System.Linq;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.Interfaces
{
    /// <summary>
    /// One shell-extension handler from the registry (context menu, icon, preview and others) and
    /// whether it can be carried into the package.
    /// </summary>
    public class RegistryFTAShellExEntryPoint
    {
        public string filepathtodll { get; set; } //filepathtoexe should be replaced by this if it exists 
        public string filepathtoexe { get; set; }
        /// <summary>
        /// The dll path takes precedence over the exe path; null when neither is set.
        /// </summary>
        public string filepath
        {
            get
            {
                if (filepathtodll != null)
                    return filepathtodll;
                else if (filepathtoexe != null)
                    return filepathtoexe;
                return null;
            }
        }

        public bool fileIsMissingFromPackage { get; set; } = false;

        public string DotExt { get; set; }
        public string FromPid { get; set; }
        public string ExtensionTypeOrGuid { get; set; }
        public string Clsid { get; set; }
        public string AppID { get; set; }
        public string DisplayName { get; set; } //allow user picker to override original
        public string ThreadingModel { get; set; }

        public bool HasMatchingManifestEntry { get; set; }

        public bool CameFromWowRegistration { get; set; }

        /// <summary>
        /// The file check runs only when both a path and the ingredients are given; otherwise
        /// fileIsMissingFromPackage stays false.
        /// </summary>
        public RegistryFTAShellExEntryPoint(bool fromWowRegistration, string file_path = null, Ingredients ingredients = null)
        {
            CameFromWowRegistration = fromWowRegistration;

            if (file_path != null && ingredients != null)
            {
                //Will need to look for short path or the find the file using the full path
                //if the file does not immediatly load the .exe or .dll would be short path or full path or env replaceable with relative path

                String temp = ReplaceRegistryPathWithVFS(file_path);
                if (ingredients.FindIngredientByPackageName(temp) != null)
                {
                    fileIsMissingFromPackage = false;
                }
                else
                {
                    // A path containing '~' may be an 8.3 short name; when its long form is in the
                    // package, that long form replaces filepathtodll.
                    if (temp.Contains('~'))
                    {
                        String replacementPath = ReplaceShortnameIfCanFindLongName2(temp, ingredients);
                        if (ingredients.FindIngredientByPackageName(replacementPath) != null)
                        {
                            filepathtodll = replacementPath;
                            fileIsMissingFromPackage = false;
                        }
                        else
                        {
                            fileIsMissingFromPackage = true;
                        }
                    }
                    else
                    {
                        fileIsMissingFromPackage = true;
                    }
                }
            }
        }

        public bool IsPossibleToSupport
        {
            get
            {
                if (fileIsMissingFromPackage)
                    return false;

                if (ExtensionTypeOrGuid != null)
                {
                    switch (ExtensionTypeOrGuid.ToUpper())
                    {
                        case "CONTEXTMENUHANDLERS":

                            // A context menu handler can be added only when DotExt passes the file
                            // type or star-with-directory check.
                            if (IPackage.Desktop5.Statics.Validate_FileTypeOrStarWithDirectory_String(DotExt))
                                return true;//for this type only, we can do it as a shell command
                            else
                                return false;

                        case "PROPERTYHANDLER":
                            return true;//for this type only, we can do it as a file type or one of the special types can be done

                        case "{E357FCCD-A995-4576-B01F-234630154E96}":
                            return true;//for this type only, we can do it as a file type or one of the special types can be done

                        case "{8895B1C6-B41F-4C1C-A562-0D564250836F}":
                            return true;//for this type only, we can do it as a file type or one of the special types can be done

                        case "DROPHANDLER":
                            return false;

                        case "DRAGDROPHANDLERS"://drag and drop handler
                            // Drag-and-drop needs a real file type, so folder, drive and directory
                            // registrations are refused, as is a missing DotExt.
                            if (DotExt == null || DotExt.ToLower().Equals("folder") || DotExt.ToLower().Equals("drive") || DotExt.ToLower().Equals("directory"))
                                return false;
                            else
                                return true;//the file needs to exist, we cannot do it as a shell command

                        case "ICONHANDLER":
                            return true;//for an icon handler, we can do it as a file type or one of the special types can be done

                        case "COPYHOOKHANDLER":
                            return false;
                    }

                }
                return false;
            }
        }
        /// <summary>
        /// A fix is offered only for a supportable handler that the manifest does not yet have.
        /// </summary>
        public bool IsFixPossible
        {
            get
            {
                if (!HasMatchingManifestEntry && IsPossibleToSupport)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// The tests run in order, so a missing file is reported even when a manifest match exists.
        /// </summary>
        public string Supportability
        {
            get
            {
                if (fileIsMissingFromPackage)
                    return "File is missing from package.";

                if (HasMatchingManifestEntry)
                    return "Already Supported.";

                if (IsPossibleToSupport)
                    return "May be fixed.";

                return "No fixes available.";
            }
        }

        /// <summary>
        /// A star entry counts as a file type. A null DotExt is not a file type in any of the
        /// dot, star and special checks.
        /// </summary>
        public bool isFTA//compare to IsSpecialFTA and IsProgId
        {
            get
            {
                if (isDotNormalFTA)
                    return true;

                if (isStarFTA(DotExt))
                    return true;

                if (isSpecialFTA)
                    return true;

                return false;
            }
        }
        public bool isDotNormalFTA //does it start with a dot
        {
            get
            {
                if (DotExt != null)
                {
                    if (DotExt.StartsWith("."))
                        return true;
                }
                return false;
            }
        }
        public bool isStarFTA(string ftaorprogid)
        {
            if (ftaorprogid != null && ftaorprogid.Equals("*"))
                return true;
            else
                return false;
        }
        public bool isSpecialFTA //we only allow a few, like .reg. Others are too dangerous
        {
            get
            {
                if (DotExt != null)
                {
                    if (Statics.StaticClass.IsSpecialFTA(DotExt))//.reg
                        return true;
                }
                return false;
            }
        }
        public bool isProgId
        {
            get
            {
                if (!isFTA)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Readable name for the handler kind. GUIDs compare in upper case; an unmatched GUID is
        /// returned as is, and an unmatched name gets " (Unknown)" added.
        /// </summary>
        public string GetExtensionTypeString
        {
            get
            {
                if (ExtensionTypeOrGuid == null)
                    return null;
                else if (ExtensionTypeOrGuid.StartsWith("{"))
                {
                    if (ExtensionTypeOrGuid.ToUpper().Equals("{000214F9-0000-0000-C000-000000000046}"))//ANSI
                        return "Shell Link (ANSI)";
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{000214EE-0000-0000-C000-000000000046}"))//Unicode
                        return "Shell Link (Unicode)";
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{00021500-0000-0000-C000-000000000046}"))
                        return "InfoTip Handler";
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{31508CC7-9BC7-59B5-9D0F-7B1C7F144182}"))
                        return "Context Menu";
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{8895B1C6-B41F-4C1C-A562-0D564250836F}"))
                        return "Preview Handler";
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{90AA3A4E-1CBA-4233-B8BB-535773D48449}"))
                        return "Pin to Taskbar";//only works in desktop, not in a PSF.exe
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{A2A9545D-A0C2-42B4-9708-A0B2BADD77C8}"))//start menu pinned order
                        return "Pin to Start Menu";//only works in desktop, not in a PSF.exe
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{BB2E617C-0920-11D1-9A0B-00C04FC2D6C1}"))//BIND_TO_STORAGE_CLSID
                        return "Image Handler";
                    else if (ExtensionTypeOrGuid.ToUpper().Equals("{E357FCCD-A995-4576-B01F-234630154E96}"))
                        return "Thumbnail Handler";
                    else
                        return ExtensionTypeOrGuid;
                }

                else if (ExtensionTypeOrGuid.ToUpper().Equals("COLUMNHANDLERS"))
                    return "Column Provider";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("CONTEXTMENUHANDLERS"))
                    return "Context Menu";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("COPYHOOKHANDLERS"))
                    return "Copyhook Handler";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("DATAHANDLER"))
                    return "Data Handler";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("DRAGDROPHANDLERS"))
                    return "Drag-and-drop Handler";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("DROPHANDLER"))
                    return "Drop Handler";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("ICONHANDLER"))//Gets or sets the class identifier (CLSID) for the icon handler.
                    return "Icon Handler";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("PROPERTYHANDLER"))
                    return "Metadata (Property) Handler";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("PROPERTYSHEETHANDLERS"))
                    return "Property Sheet";
                else if (ExtensionTypeOrGuid.ToUpper().Equals("STORAGEHANDLER"))
                    return "Structured Storage";
                else
                    return ExtensionTypeOrGuid + " (Unknown)";
            }
        }
        public string GetSourceReference
        {
            get
            {
                if (isFTA)
                    return "FileType=\"" + DotExt + "\"";
                else if (FromPid != null)
                {
                    return "ProgId=\"" + FromPid + "\"";
                }
                else
                    return "";
            }
        }



    }
}
