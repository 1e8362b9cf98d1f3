/*
 * Wraps one desktop or menu shortcut file, reads it with a .lnk, .url or .website reader chosen by
 * its extension, and reports its type and whether it needs a PSF replacement. Both constructors
 * clear the state, store the path and the Ingredients collection, and call ProcessReading. The
 * Ingredient constructor then copies the ingredient's PackageName onto the parsed lnk file. The
 * type getters check the lnk reader first, then url, then website, and count a reader only when
 * its TargetPath is non-empty. The ManifestHas flags are set from outside and turned into brushes.
 */
using System;
using System.Windows.Media;

namespace RepackageMsix.Interfaces
{
    public class DesktopMenuItem
    {
        public String DesktopShortcutFilePath { get; set; } = null;

        /// <summary>
        /// Set only by the constructor that takes an Ingredient; the path-only constructor leaves
        /// it null.
        /// </summary>
        public Ingredient Ing { get; set; } = null;

        public LnkFile Lnkfile { get; set; } = null;

        public UrlFile Urlfile { get; set; } = null;

        public WebSiteFile Websitefile { get; set; } = null;

        public Boolean LnkFileTargetIsMissing { get; set; } = false;

        public Boolean LnkFileTargetIsFolder { get; set; } = false;

        public Boolean FoundStartupTaskExtension { get; set; } = false;

        public Boolean ManifestHasMatchingDesktop7Shortcut { get; set; } = false;

        public Boolean ManifestHasMatchingApplication { get; set; } = false;

        public Boolean OverrideNoReplacement { get; set; } = false;

        /// <summary>
        /// DarkGreen when the flag is true, Maroon otherwise.
        /// </summary>
        public SolidColorBrush GetColor_ManifestHasMatchingDesktop7Shortcut
        {
            get
            {
                if (ManifestHasMatchingDesktop7Shortcut) return Brushes.DarkGreen;
                else return Brushes.Maroon;
            }
        }

        public SolidColorBrush GetColor_ManifestHasMatchingApplication
        {
            get
            {
                if (ManifestHasMatchingApplication) return Brushes.DarkGreen;
                else return Brushes.Maroon;
            }
        }

        /// <summary>
        /// Passed to the LnkFile reader when a .lnk file is parsed.
        /// </summary>
        private Ingredients _ingredients = null;

        public DesktopMenuItem(String filepath, Ingredients ingredients)
        {
            Clear();
            DesktopShortcutFilePath = filepath;
            _ingredients = ingredients;
            // A null path throws here, because ProcessReading calls ToLower on it.
            ProcessReading(DesktopShortcutFilePath);
        }
        public DesktopMenuItem(Ingredient ing, Ingredients ingredients)
        {
            Clear();
            Ing = ing;
            DesktopShortcutFilePath = ing.SourceName;
            _ingredients = ingredients;
            ProcessReading(DesktopShortcutFilePath);
            if (Lnkfile != null)
            {
                Lnkfile.OriginalFileLocation = ing.PackageName;
            }
        }

        public void Clear()
        {
            DesktopShortcutFilePath = null;
            Ing = null;
            Lnkfile = null;
            Websitefile = null;
        }

        /// <summary>
        /// Returns the part after the last backslash, so "C:\Menu\App.lnk" gives "App.lnk". It
        /// returns null when there is no backslash, when the only one is at index 0, or when the
        /// path ends with one. Forward slashes don't count as separators.
        /// </summary>
        public String GetMenuItemName
        {
            get
            {
                if (DesktopShortcutFilePath.Length > 0)
                {
                    Int32 lastindex = DesktopShortcutFilePath.LastIndexOf('\\');
                    if (lastindex > 0)
                    {
                        if (lastindex < (DesktopShortcutFilePath.Length - 1))
                        {
                            return DesktopShortcutFilePath.Substring(lastindex + 1);
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Drops the extension without regard to case, so "App.LNK" gives "App" and "Site.website"
        /// gives "Site"; other names are returned unchanged.
        /// </summary>
        public String GetMenuItemNameNoLnk
        {
            get 
            {
                String name = GetMenuItemName;
                if (name != null)
                {
                    if (name.ToLower().EndsWith(".lnk") || name.ToLower().EndsWith(".url"))
                    {
                        return name.Substring(0, name.Length - 4);
                    }
                    if (name.ToLower().EndsWith(".website"))
                    {
                        return name.Substring(0, name.Length - 8);
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// An advertised lnk is reported as LnkWithAdv even if its target was a url or website
        /// file. A file whose reader failed has no reader left and is reported as Other.
        /// </summary>
        public StartMenuItemType GetStartMenuItemType
        {
            get
            {
                if (Lnkfile != null)
                {
                    if (Lnkfile.TargetPath != null)
                    {
                        if (Lnkfile.TargetPath.Length > 0)
                        {
                            if (Lnkfile.IsAdvertized)
                            {
                                return StartMenuItemType.LnkWithAdv;
                            }
                            else
                            {
                                if (Lnkfile.TargetOfLnkWasUrlFile)
                                {
                                    return StartMenuItemType.LnkToUrl;
                                }
                                else
                                {
                                    if (Lnkfile.TargetOfLnkWasWebsiteFile)
                                    {
                                        return StartMenuItemType.LnkToWebsite;
                                    }
                                    else
                                    {
                                        return StartMenuItemType.Lnk;
                                    }
                                }
                            }
                        }
                    }
                }
                if (Urlfile != null)
                {
                    if (Urlfile.TargetPath != null)
                    {
                        if (Urlfile.TargetPath.Length > 0)
                        {
                            return StartMenuItemType.Url;
                        }
                    }
                }
                if (Websitefile != null)
                {
                    if (Websitefile.TargetPath != null)
                    {
                        if (Websitefile.TargetPath.Length > 0)
                        {
                            return StartMenuItemType.Website;
                        }
                    }
                }
                return StartMenuItemType.Other;
            }
        }

        /// <summary>
        /// Unlike the type checks, this returns the reader's TargetPath even when it is null or
        /// empty. It falls back to the file name only when no reader exists.
        /// </summary>
        public String GetEffectiveTarget
        {
            get
            {
                if (Lnkfile != null) return Lnkfile.TargetPath;
                if (Urlfile != null) return Urlfile.TargetPath;
                if (Websitefile != null) return Websitefile.TargetPath;
                return GetMenuItemName;
            }
        }

        public Boolean IsLnkTypeItem
        {
            get
            {
                if (Lnkfile != null)
                {
                    if (Lnkfile.TargetPath != null)
                    {
                        if (Lnkfile.TargetPath.Length > 0) return true;
                    }
                }
                return false;
            }
        }

        public Boolean IsUrlTypeItem
        {
            get 
            {
                if (Urlfile != null)
                {
                    if (Urlfile.TargetPath != null)
                    {
                        if (Urlfile.TargetPath.Length > 0) return true;
                    }
                }
                return false;
            }
        }

        public Boolean IsWebsiteTypeItem
        {
            get 
            {
                if (Websitefile != null)
                {
                    if (Websitefile.TargetPath != null)
                    {
                        if (Websitefile.TargetPath.Length > 0) return true;
                    }
                }
                return false;
            }
        }

        public Boolean IsOtherTypeItem
        {
            get
            {
                if (!IsLnkTypeItem && !IsUrlTypeItem && !IsWebsiteTypeItem) return true;
                return false;
            }
        }

        /// <summary>
        /// The checks run in order, and the first match decides. The exe check is reached only for
        /// a lnk item, so Lnkfile and its TargetPath are non-null there. For example, a target
        /// ending in ".bat" returns true. A target "C:\App\app.exe" with working directory "C:\App"
        /// and no arguments returns false.
        /// </summary>
        public Boolean WouldRequirePsfReplacement
        {
            get 
            {
                if (OverrideNoReplacement) return false;

                if (IsUrlTypeItem) return true;
                if (IsWebsiteTypeItem) return true;
                if (IsOtherTypeItem) return true;

                // The second form accepts a quoted path that ends in .exe".
                if (!Lnkfile.TargetPath.ToLower().EndsWith(".exe") && !Lnkfile.TargetPath.ToLower().EndsWith(".exe\"")) return true;
                if (LnkFileTargetIsFolder) return true;
                if (Lnkfile.TargetArguments != null)
                {
                    if (Lnkfile.TargetArguments.Length > 0) return true;
                }
                if (Lnkfile.WorkingDirectory != null)
                {
                    if (Lnkfile.WorkingDirectory.Length > 0)
                    {
                        // A working directory that is a case-insensitive substring of the target
                        // path, such as its own folder, does not force a replacement.
                        if (!Lnkfile.TargetPath.ToLower().Contains(Lnkfile.WorkingDirectory.ToLower())) return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Lists the reasons as text, always ending in " : ", so a .url item gives "Is a .URL : ".
        /// It ignores OverrideNoReplacement, the folder flag and the target arguments, so a reason
        /// can be empty even when WouldRequirePsfReplacement is true.
        /// </summary>
        public String GetPsfReplacementReason
        {
            get
            {
                String retval = "";
                if (IsUrlTypeItem) retval += "Is a .URL";
                if (IsWebsiteTypeItem) retval += "Is a .website";
                if (IsOtherTypeItem)
                {
                    if (retval.Length > 0) retval += ", ";
                    retval += "Is other type";
                }
                if (Lnkfile != null)
                {
                    if (!Lnkfile.TargetPath.ToLower().EndsWith(".exe") && !Lnkfile.TargetPath.ToLower().EndsWith(".exe\""))
                    {
                        if (retval.Length > 0) retval += ", ";
                        retval += "Target is not exe";
                    }
                    if (Lnkfile.WorkingDirectory != null)
                    {
                        if (Lnkfile.WorkingDirectory.Length > 0)
                        {
                            if (!Lnkfile.TargetPath.ToLower().Contains(Lnkfile.WorkingDirectory.ToLower()))
                            {
                                if (retval.Length > 0) retval += ", ";
                                retval += "WorkingDirectory different than target";
                            }
                        }
                    }
                }
                else
                {
                    if (retval.Length == 0) retval += "Lnkfile is not present";
                }
                retval += " : ";
                return retval;
            }
        }


        /// <summary>
        /// The extension is matched without regard to case, and at most one reader is set. A failed
        /// read sets that reader back to null, and any other extension leaves all three readers
        /// null, so the item counts as Other.
        /// </summary>
        private void ProcessReading(String filepath)
        {
            if (filepath.ToLower().EndsWith(".lnk"))
            {
                Lnkfile = new LnkFile(_ingredients);
                if (!Lnkfile.ReadLnkFile(filepath))
                {
                    Lnkfile = null;
                    return;
                }
            }
            else if (filepath.ToLower().EndsWith(".url"))
            {
                Urlfile = new UrlFile();
                if (!Urlfile.ReadUrlFile(filepath))
                {
                    Urlfile = null;
                    return;
                }
            }
            else if (filepath.ToLower().EndsWith(".website"))
            {
                Websitefile = new WebSiteFile();
                if (!Websitefile.ReadWebSiteFile(filepath))
                {
                    Websitefile = null;
                    return;
                }
            }
        }

    }
}
