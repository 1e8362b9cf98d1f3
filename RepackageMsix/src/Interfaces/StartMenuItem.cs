/*
 * Represents one Start Menu shortcut file and decides how it can be carried into the package. Each
 * constructor clears all state, records the path and the ingredient list, then ProcessReading
 * picks a LnkFile, UrlFile or WebSiteFile reader from the extension. A reader is kept only when
 * its read succeeds, so at most one of the three is set. The type, target and name properties work
 * from that reader and the path, while WouldRequirePsfReplacement and GetPsfReplacementReason
 * judge whether the shortcut can map directly to an application. The boolean status flags are set
 * by other code and only read here, two of them through colour properties for the view.
 */
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Desktop7;
using System;
using System.Linq;
using System.Windows.Media;
using static RepackageMsix.Interfaces.StartMenuItemType;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.Interfaces
{
    public class StartMenuItem
    {
        /// <summary>
        /// Ingredient list handed to the LnkFile reader; it must be set before ProcessReading runs,
        /// as both constructors do.
        /// </summary>
        Ingredients _ingredients;

        public string ShortcutFilePath { get; set; }

        public Ingredient Ing { get; set; }

        public LnkFile Lnkfile { get; set; }
        public UrlFile Urlfile { get; set; }
        public WebSiteFile Websitefile { get; set; }

        public bool OriginalInStartupFolder { get; set; } = false;
        public bool OriginalInOtherSubfolders { get; set; } = false;
        public AnalyzedStartMenuFolder OriginalStartMenuOtherFolder { get; set; }
        public bool LnkFileTargetIsMissing { get; set; } = false;
        public bool LnkFileTargetIsFolder { get; set; } = false;
        public bool FoundStartupTaskExtension { get; set; } = false;
        public bool ManifestHasMatchingDesktop7Shortcut { get; set; } = false;
        public bool ManifestHasMatchingApplication { get; set; } = false;
        public bool OverrideNoReplacement { get; set; } = false;
        /// <summary>
        /// Dark green when the manifest already has a matching Desktop7 shortcut, maroon otherwise;
        /// the application colour below follows the same rule.
        /// </summary>
        public SolidColorBrush GetColor_ManifestHasMatchingDesktop7Shortcut
        {
            get
            {
                if (ManifestHasMatchingDesktop7Shortcut)
                    return Brushes.DarkGreen;
                else
                    return Brushes.Maroon;
            }
        }
        public SolidColorBrush GetColor_ManifestHasMatchingApplication
        {
            get
            {
                if (ManifestHasMatchingApplication)
                    return Brushes.DarkGreen;
                else
                    return Brushes.Maroon;
            }
        }


        public StartMenuItem(string filepath, Ingredients ingredients)
        {
            Clear();
            ShortcutFilePath = filepath;
            _ingredients = ingredients;
            ProcessReading(ShortcutFilePath);
        }
        /// <summary>
        /// Reads the shortcut from the ingredient's source file, then records the ingredient's
        /// package name on the parsed LnkFile; .url and .website readers get no such location.
        /// </summary>
        public StartMenuItem(Ingredient ing, Ingredients ingredients)
        {
            Clear();
            Ing = ing;
            ShortcutFilePath = ing.SourceName;
            _ingredients = ingredients;
            ProcessReading(ShortcutFilePath);

            if (Lnkfile != null)
            {
                Lnkfile.OriginalFileLocation = ing.PackageName;
            }
        }
        /// <summary>
        /// Resets the path, the ingredient and all three readers, so ProcessReading starts from
        /// null readers.
        /// </summary>
        public void Clear()
        {
            ShortcutFilePath = null;
            Ing = null;
            Lnkfile = null;
            Urlfile = null;
            Websitefile = null;
        }

        /// <summary>
        /// Returns the text after the last backslash, so C:\Menu\App\Tool.lnk gives Tool.lnk. A
        /// path with no backslash, one whose only backslash is its first character, or one ending
        /// in a backslash gives null.
        /// </summary>
        public string GetMenuItemName
        {
            get
            {
                if (ShortcutFilePath.Length > 0)
                {
                    int indexBackSlash = ShortcutFilePath.LastIndexOf('\\');
                    if (indexBackSlash > 0 && indexBackSlash < ShortcutFilePath.Length - 1)
                    {
                        return ShortcutFilePath.Substring(indexBackSlash + 1);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Drops a .lnk or .url suffix (4 characters) or a .website suffix (8 characters) in any
        /// letter case, so Tool.LNK gives Tool. Other names, and null, pass through.
        /// </summary>
        public string GetMenuItemNameNoLnk
        {
            get
            {
                string name = GetMenuItemName;
                if (name != null)
                {
                    if (name.ToLower().EndsWith(".lnk") || name.ToLower().EndsWith(".url"))
                        return name.Substring(0, name.Length - 4);
                    else if (name.ToLower().EndsWith(".website"))
                        return name.Substring(0, name.Length - 8);
                }
                return name;
            }
        }
        /// <summary>
        /// A reader counts only when its TargetPath is non-empty, and the .lnk test comes first.
        /// Within it, an advertised shortcut is reported before one pointing at a .url or .website
        /// file; anything unmatched is Other.
        /// </summary>
        public StartMenuItemType GetStartMenuItemType
        {
            get
            {
                if (Lnkfile != null && Lnkfile.TargetPath != null && Lnkfile.TargetPath.Length > 0)
                {
                    if (Lnkfile.IsAdvertized)
                        return LnkWithAdv;
                    else if (Lnkfile.TargetOfLnkWasUrlFile)
                        return LnkToUrl;
                    else if (Lnkfile.TargetOfLnkWasWebsiteFile)
                        return LnkToWebsite;
                    else
                        return Lnk;
                }
                else if (Urlfile != null && Urlfile.TargetPath != null && Urlfile.TargetPath.Length > 0)
                {
                    return Url;
                }
                else if (Websitefile != null && Websitefile.TargetPath != null && Websitefile.TargetPath.Length > 0)
                {
                    return Website;
                }
                return Other;
            }
        }
        /// <summary>
        /// Unlike the type checks, this returns a reader's TargetPath even when it is null or
        /// empty, and falls back to the file name only when no reader was kept.
        /// </summary>
        public string GetEffectiveTarget
        {
            get
            {
                if (Lnkfile != null)
                    return Lnkfile.TargetPath;
                if (Urlfile != null)
                    return Urlfile.TargetPath;
                if (Websitefile != null)
                    return Websitefile.TargetPath;
                return GetMenuItemName;
            }
        }

        public bool IsLnkTypeItem
        {
            get
            {
                if (Lnkfile != null && Lnkfile.TargetPath != null && Lnkfile.TargetPath.Length > 0)
                    return true;
                else
                    return false;
            }
        }

        public bool IsUrlTypeItem
        {
            get
            {
                if (Urlfile != null && Urlfile.TargetPath != null && Urlfile.TargetPath.Length > 0)
                    return true;
                else
                    return false;
            }
        }

        public bool IsWebsiteTypeItem
        {
            get
            {
                if (Websitefile != null && Websitefile.TargetPath != null && Websitefile.TargetPath.Length > 0)
                    return true;
                else
                    return false;
            }
        }


        public bool IsOtherTypeItem
        {
            get
            {
                if (!IsLnkTypeItem && !IsUrlTypeItem && !IsWebsiteTypeItem)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// OverrideNoReplacement skips every test. Reaching the .exe test means the item is a .lnk
        /// with a non-empty target, because every other case has already returned true. A target
        /// ending in .exe or .exe" with no arguments, and a working directory contained in the
        /// target path (compared case-insensitively), needs no replacement. For example,
        /// C:\App\a.exe with working directory C:\App gives false, while C:\App\run.bat gives true.
        /// </summary>
        public bool WouldRequirePsfReplacement
        {
            get
            {
                if (OverrideNoReplacement)
                    return false;

                if (IsUrlTypeItem)
                    return true;
                if (IsWebsiteTypeItem)
                    return true;
                if (IsOtherTypeItem)
                    return true;
                if (!Lnkfile.TargetPath.ToLower().EndsWith(".exe") && !Lnkfile.TargetPath.ToLower().EndsWith(".exe\""))
                    return true;
                if (LnkFileTargetIsFolder)
                    return true;
                if (Lnkfile.TargetArguments != null && Lnkfile.TargetArguments.Length > 0)
                    return true;
                if (Lnkfile.WorkingDirectory != null && Lnkfile.WorkingDirectory.Length > 0 && !Lnkfile.TargetPath.ToLower().Contains(Lnkfile.WorkingDirectory.ToLower()))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Joins the reasons with commas and always ends with " : ". When a LnkFile is present and
        /// no listed reason applies, the result is just " : ". The Url and Website reasons need no
        /// separator because at most one reader is kept.
        /// </summary>
        public string GetPsfReplacementReason
        {
            get
            {
                String ret = "";
                if (IsUrlTypeItem)
                    ret += "Is a .URL";
                if (IsWebsiteTypeItem)
                    ret += "Is a .website";
                if (IsOtherTypeItem)
                    ret += ((ret.Length > 0) ? ", " : "") + "Is other type";

                if (Lnkfile != null)
                {
                    if (!Lnkfile.TargetPath.ToLower().EndsWith(".exe") && !Lnkfile.TargetPath.ToLower().EndsWith(".exe\""))
                        ret += ((ret.Length > 0) ? ", " : "") + "Target is not exe";
                    if (Lnkfile.WorkingDirectory != null && Lnkfile.WorkingDirectory.Length > 0 && !Lnkfile.TargetPath.ToLower().Contains(Lnkfile.WorkingDirectory.ToLower()))
                        ret += ((ret.Length > 0) ? ", " : "") + "WorkingDirectory different than target";
                }
                else if (ret.Length == 0)
                    ret += "Lnkfile is not present";
                ret += " : ";
                return ret;
            }
        }


        /// <summary>
        /// Chooses the reader from the lower-cased extension. A failed read sets that reader back
        /// to null, and an unrecognised extension leaves all three null, making the item Other.
        /// </summary>
        private void ProcessReading(string filepath)
        {
            if (filepath.ToLower().EndsWith(".lnk"))
            {
                Lnkfile = new LnkFile(_ingredients);
                if (!Lnkfile.ReadLnkFile(filepath)) //was false, or not lnk
                    Lnkfile = null;
            }
            else if (filepath.ToLower().EndsWith(".url"))
            {
                Urlfile = new UrlFile();
                if (!Urlfile.ReadUrlFile(filepath))//was false
                    Urlfile = null;

            }
            else if (filepath.ToLower().EndsWith(".website"))
            {
                Websitefile = new WebSiteFile();
                if (!Websitefile.ReadWebSiteFile(filepath))//was false
                    Websitefile = null;
            }
        }
    }
}
