/*
 * Tracks the files that make up a package. Each Ingredient ties a source path on local disk to its
 * path inside the package, along with sizes, a short name and cached analysis results. Ingredients
 * holds the main list, a second list that only FindNonBlockMapIngredientByPackageName searches,
 * and a HasBeenModified flag that starts true and is set again by adds, backing-file deletes,
 * short-name changes and sibling queries. Most lookups scan IngredientList in order and return the
 * first case-insensitive match under a different rule (exact, suffix, prefix, wildcard or scale
 * variant), or null. Copy and move build a new package path and a matching folder tree under a
 * source root before they touch the file.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RepackageMsix
{
    /// <summary>
    /// One packaged file: SourceName is where its bytes live on disk, and PackageName is its path
    /// inside the package, with backslash separators.
    /// </summary>
    public class Ingredient
    {
        public string SourceName { get { return _SourceName; } set { _SourceName = value; } }
        /// <summary>
        /// Every assignment turns '/' into '\', so lookups elsewhere compare package names with
        /// backslashes only; for example VFS/Fonts/a.ttf is stored as VFS\Fonts\a.ttf.
        /// </summary>
        public string PackageName { get { return _PackageName; } set { _PackageName = value.Replace("/", "\\"); } }
        public long UncompressedSize { get { return _UncompressedSize; } set { _UncompressedSize = value; } }
        public long CompressedSize { get; set; }

        public string ShortName { get { return _Shortname; } set { _Shortname = value; } }

        private string _Shortname = "";
        private long _UncompressedSize = 0;
        private string _SourceName;
        private string _PackageName;

        public PeInfo.AnalyzedPeInfo peinfo;
        /// <summary>
        /// Starts null, which is distinct from an explicit false.
        /// </summary>
        public bool? isSigned = null;
        /// <summary>
        /// Clone does not copy HaveAnalyzedDll or AnalyzedDll, so a clone starts with both unset.
        /// </summary>
        public bool HaveAnalyzedDll = false;
        public Analysis.AnalyzedDll AnalyzedDll = null;
        public bool HaveLookedForManifest;
        public Analysis.RegistrationFreeCom.Application_Manifest application_Manifest;
        public Analysis.RegistrationFreeCom.Component_Manifest component_Manifest;


        /// <summary>
        /// Reads the source file's length as the initial UncompressedSize; if the length can't be
        /// read (for example, the file does not exist), the error is logged and the size stays 0.
        /// </summary>
        public Ingredient(string source, string package)
        {
            this.SourceName = source;
            this.PackageName = package;
            try
            {
                System.IO.FileInfo fInfo = new System.IO.FileInfo(source);
                if (fInfo != null)
                {
                    _UncompressedSize = fInfo.Length;
                    fInfo = null;
                }
            }
            catch (Exception exc)
            {
                RepackageMsix.DumpToEventlog(1, "Ingredients write exception: " + exc.Message, (int)RepackageMsix.TMEventIDs.GeneralError);
            }
        }
        /// <summary>
        /// Builds a new Ingredient through the constructor, which reads the file size again, then
        /// overwrites that size and copies the short name, PE info, signing state and manifest
        /// fields; CompressedSize, HaveAnalyzedDll and AnalyzedDll keep their defaults.
        /// </summary>
        public Ingredient Clone()
        {
            Ingredient ingredient = new Ingredient(this.SourceName, this.PackageName)
            {
                _UncompressedSize = _UncompressedSize,
                _Shortname = _Shortname,
                peinfo = peinfo,
                isSigned = isSigned,
                HaveLookedForManifest = HaveLookedForManifest,
                application_Manifest = application_Manifest,
                component_Manifest = component_Manifest
            };
            return ingredient;
        }
    }

    public class Ingredients
    {
        public string BaseLocalTempFolder;
        public List<Ingredient> IngredientList = new List<Ingredient>();
        public List<Ingredient> NonBlockMapIngredientList = new List<Ingredient>();
        /// <summary>
        /// Starts true, so a fresh collection counts as changed; no code in this class sets it back
        /// to false.
        /// </summary>
        public bool HasBeenModified = true;

        public Ingredients(string baselocaltempfolder)
        {
            this.BaseLocalTempFolder = baselocaltempfolder;
        }
        /// <summary>
        /// Does not check for an existing entry with the same package name, so duplicates are
        /// possible.
        /// </summary>
        public void AddToList(Ingredient ing)
        {
            IngredientList.Add(ing);
            HasBeenModified = true;
        }
        /// <summary>
        /// Matches by reference, not by name, so a clone or a look-alike ingredient is not removed.
        /// Matches are collected first and removed after the scan, because removing from
        /// IngredientList while enumerating it would throw. Returns true if the instance was in the
        /// list.
        /// </summary>
        public bool RemoveFromList(Ingredient ing2del, bool RemoveBackingFileAlso)
        {
            bool result = false;
            List<Ingredient> l2del = new List<Ingredient>();
            foreach (Ingredient i in IngredientList)
            {
                try
                {
                    if (i == ing2del)
                    {
                        l2del.Add(ing2del);
                        result = true;
                    }
                }
                catch (Exception exc)
                {
                    RepackageMsix.DumpToEventlog(1, "Ingredients RemoveFromList exception: " + exc.Message, (int)RepackageMsix.TMEventIDs.GeneralError);
                    result = false;
                }
            }
            foreach (Ingredient i in l2del)
            {
                IngredientList.Remove(i);
                if (RemoveBackingFileAlso)
                {
                    // With RemoveBackingFileAlso, the file at SourceName is deleted from disk once
                    // the entry has left the list.
                    System.IO.FileInfo f = new System.IO.FileInfo(i.SourceName);
                    if (f != null)
                    {
                        f.Delete();
                        this.HasBeenModified = true;
                    }
                    else
                    {
                        System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(i.SourceName);
                        if (d != null)
                        {
                            d.Delete();
                            this.HasBeenModified = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the backing file into a mirror of newPackageFolder under newSourceFolder and adds
        /// a clone with the new paths; the original entry is untouched. Example: PackageName
        /// A\b.ttf, newPackageFolder VFS\Fonts and newSourceFolder C:\work give the package path
        /// VFS\Fonts\b.ttf and the file C:\work\VFS\Fonts\b.ttf.
        /// </summary>
        public bool CopyIngredientToNewFolder(Ingredient ing2Copy, string newPackageFolder, string newSourceFolder)
        {
            if (ing2Copy != null)
            {
                Ingredient new_ing = ing2Copy.Clone();
                // finalslash is -1 when the name has no folder, so Substring(finalslash + 1) still
                // yields the whole name.
                int finalslash = new_ing.PackageName.LastIndexOf('\\');
                if (finalslash < 0)
                    finalslash = -1;

                string new_pfolder = newPackageFolder;
                // Only a non-empty folder gets a trailing separator, so an empty folder puts the
                // file at the package root as b.ttf rather than \b.ttf.
                if (newPackageFolder!="")
                {
                    if (!newPackageFolder.EndsWith("\\"))
                    {
                        new_pfolder += "\\";
                    }
                }
                new_pfolder += new_ing.PackageName.Substring(finalslash + 1);

                string new_sfolder = newSourceFolder;
                if (!newSourceFolder.EndsWith("\\"))
                {
                    new_sfolder += "\\";
                }
                // Each folder segment is appended and created in turn, building the chain one
                // level at a time; CreateDirectory errors are ignored here.
                string[] newfolders = newPackageFolder.Split('\\');
                foreach (string f in newfolders)
                {
                    new_sfolder += f;
                    try
                    {
                        System.IO.Directory.CreateDirectory(new_sfolder);
                    }
                    catch { }
                    new_sfolder += "\\";
                }
                new_sfolder += new_ing.PackageName.Substring(finalslash + 1);

                System.IO.FileInfo fi = new System.IO.FileInfo(new_sfolder);
                // An existing target file is never overwritten; in that case nothing is copied and
                // the method returns false.
                if (!fi.Exists)
                {
                    System.IO.File.Copy(ing2Copy.SourceName, new_sfolder);
                    new_ing.PackageName = new_pfolder;
                    new_ing.SourceName = new_sfolder;
                    // The clone is added directly rather than through AddToList, so this path does
                    // not set HasBeenModified.
                    this.IngredientList.Add(new_ing);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same path building as CopyIngredientToNewFolder, but it moves the backing file and
        /// updates this ingredient in place. As in the copy, an empty newPackageFolder puts the
        /// file at the package root, with no leading "\\".
        /// </summary>
        public bool MoveIngredientToNewFolder(Ingredient ing2Move, string newPackageFolder, string newSourceFolder)
        {
            if (ing2Move != null)
            {
                int finalslash = ing2Move.PackageName.LastIndexOf('\\');
                if (finalslash < 0)
                    finalslash = -1;

                string new_pfolder = newPackageFolder;
                if (newPackageFolder!="")
                {
                    if (!newPackageFolder.EndsWith("\\"))
                    {
                        new_pfolder += "\\";
                    }
                }
                new_pfolder += ing2Move.PackageName.Substring(finalslash + 1);

                string new_sfolder = newSourceFolder;
                if (!newSourceFolder.EndsWith("\\"))
                {
                    new_sfolder += "\\";
                }
                string[] newfolders = newPackageFolder.Split('\\');
                foreach (string f in newfolders)
                {
                    new_sfolder += f;
                    try
                    {
                        System.IO.Directory.CreateDirectory(new_sfolder);
                    }
                    catch { }
                    new_sfolder += "\\";
                }
                new_sfolder += ing2Move.PackageName.Substring(finalslash + 1);

                System.IO.FileInfo fi = new System.IO.FileInfo(new_sfolder);
                // As with the copy, an existing target blocks the move and returns false, leaving
                // the file and the ingredient's paths unchanged.
                if (!fi.Exists)
                {
                    // The backing file is moved first, and only then are the paths updated in
                    // place, so the same object in IngredientList now points at the new location.
                    System.IO.File.Move(ing2Move.SourceName, new_sfolder);
                    ing2Move.PackageName = new_pfolder;
                    ing2Move.SourceName = new_sfolder;
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive exact match on the on-disk path; returns the first hit in list order,
        /// or null if there is none.
        /// </summary>
        public Ingredient FindIngredientBySourceName(string SourceName)
        {
            foreach (Ingredient i in this.IngredientList)
            {
                if (i.SourceName.Equals(SourceName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return null;
        }
        /// <summary>
        /// Suffix match on SourceName, so a bare file name finds the first ingredient whose path
        /// ends with it; when two folders hold the same file name, list order decides.
        /// </summary>
        public Ingredient FindIngredientEndingInSourceName(string SourceName)
        {
            foreach (Ingredient i in this.IngredientList)
            {
                if (i.SourceName.EndsWith(SourceName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return null;
        }
        /// <summary>
        /// Appending a backslash makes this a true folder test: VFS\Sys matches VFS\Sys\a.dll but
        /// not VFS\System\a.dll. The folder itself need not be an ingredient; any file below it is
        /// enough.
        /// </summary>
        public bool FindIfFolderIsInIngredients(string PackageName)
        {
            foreach (Ingredient i in this.IngredientList)
            {
                if (i.PackageName.StartsWith(PackageName + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Normalizes the requested name, then does a case-insensitive exact compare against every
        /// package name; returns null for null input or no match.
        /// </summary>
        public Ingredient FindIngredientByPackageName(string PackageName)
        {
            if (PackageName != null)
            {
                string PackageName2 = PackageName;
                // Bad names could be VFS/System/Blah.dll and that is not valid
                // VFS/SYSTEM/ must be VFS/SYSTEMX64/
                if (PackageName2.StartsWith("VFS\\SYSTEM\\", StringComparison.OrdinalIgnoreCase))
                {
                    // Example: VFS\SYSTEM\A.DLL is looked up as VFS\SYSTEMX64\A.DLL.
                    PackageName2 = PackageName2.Replace("\\SYSTEM\\", "\\SYSTEMX64\\");
                }
                if (PackageName2.Contains("\""))       // Stupid VS Installer fails to properly emit quotes around Filepaths with spaces
                {
                    // Everything from the first double quote onward is dropped, so VFS\P\app.exe"
                    // /x is looked up as VFS\P\app.exe.
                    PackageName2 = PackageName2.Substring(0, PackageName2.IndexOf("\""));
                }
                foreach (Ingredient i in this.IngredientList)
                {
                    try
                    {
                        if (string.Compare(PackageName2, i.PackageName, true) == 0)        // Case-insensitive
                        {
                            return i;
                        }
                    }
                    catch { }
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the same case-insensitive compare as FindIngredientByPackageName, but the name is
        /// neither swapped to SYSTEMX64 nor trimmed at a quote.
        /// </summary>
        public Ingredient FindIngredientByPackageNameNoSystemSwap(string PackageName)
        {
            if (PackageName != null)
            {
                foreach (Ingredient i in this.IngredientList)
                {
                    try
                    {
                        if (string.Compare(PackageName, i.PackageName, true) == 0)        // Case-insensitive
                        {
                            return i;
                        }
                    }
                    catch { }
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts any suffix, not only an extension: both .xml and config.xml match by EndsWith.
        /// Null input returns null.
        /// </summary>
        public Ingredient FindIngredient_ByPackageFileNameExtension(string? packagefileextension)
        {
            if (packagefileextension != null)
            {
                foreach (Ingredient i in this.IngredientList)
                {
                    if (i.PackageName.EndsWith(packagefileextension, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Matches either the last path segment or the whole package name, so a.dll finds
        /// VFS\X\a.dll or a root-level a.dll; the first match in list order wins.
        /// </summary>
        public Ingredient FindIngredientByPackageNameNoFolder(string PackageName)
        {
            if (PackageName != null)
            {
                foreach (Ingredient i in this.IngredientList)
                {
                    if (i.PackageName.EndsWith("\\" + PackageName.ToUpper(), StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                    if (i.PackageName.Equals(PackageName, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// For each ingredient in turn, tries the exact name and then the scale-100, 125, 150, 200
        /// and 400 variants, each inserted before the final extension; for example, ASSETS\LOGO.PNG
        /// also matches ASSETS\LOGO.SCALE-200.PNG. Because the check runs per ingredient, an
        /// earlier scaled entry is returned before a later exact one. The name must contain a '.',
        /// since every variant is built around its last dot.
        /// </summary>
        public Ingredient FindIngredientByPackageNameWithScale(string PackageName)
        {
            foreach (Ingredient i in this.IngredientList)
            {
                if (i.PackageName.ToUpper().Equals(PackageName.ToUpper()))
                {
                    return i;
                }
                string PackageNameCopy = PackageName.ToUpper();
                string scaleTest = "";
                // Try scale-100
                scaleTest = PackageNameCopy.Substring(0, PackageNameCopy.LastIndexOf('.'));
                scaleTest += ".SCALE-100";
                scaleTest += PackageNameCopy.Substring(PackageNameCopy.LastIndexOf('.'));
                if (i.PackageName.Equals(scaleTest, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                // Try scale-125
                scaleTest = PackageNameCopy.Substring(0, PackageNameCopy.LastIndexOf('.'));
                scaleTest += ".SCALE-125";
                scaleTest += PackageNameCopy.Substring(PackageNameCopy.LastIndexOf('.'));
                if (i.PackageName.Equals(scaleTest, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                // Try scale-150
                scaleTest = PackageNameCopy.Substring(0, PackageNameCopy.LastIndexOf('.'));
                scaleTest += ".SCALE-150";
                scaleTest += PackageNameCopy.Substring(PackageNameCopy.LastIndexOf('.'));
                if (i.PackageName.Equals(scaleTest, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                // Try scale-200
                scaleTest = PackageNameCopy.Substring(0, PackageNameCopy.LastIndexOf('.'));
                scaleTest += ".SCALE-200";
                scaleTest += PackageNameCopy.Substring(PackageNameCopy.LastIndexOf('.'));
                if (i.PackageName.Equals(scaleTest, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
                // Try scale-400
                scaleTest = PackageNameCopy.Substring(0, PackageNameCopy.LastIndexOf('.'));
                scaleTest += ".SCALE-400";
                scaleTest += PackageNameCopy.Substring(PackageNameCopy.LastIndexOf('.'));
                if (i.PackageName.Equals(scaleTest, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns every ingredient whose package name matches the wildcard pattern,
        /// case-insensitively and in list order, or an empty list when none match.
        /// </summary>
        public List<Ingredient> MatchIngredients(string PackagePattern)
        {
            List<Ingredient> i_list = new List<Ingredient>();

            foreach (Ingredient ing in this.IngredientList)
            {
                if (MatchIngredient(ing.PackageName, PackagePattern, false))
                {
                    i_list.Add(ing);
                }
            }
            return i_list;
        }
        /// <summary>
        /// Converts a wildcard pattern to a regex: '?' matches one character, '*' matches any run,
        /// spaces match whitespace. The backslash escaping runs before the '.' escaping.
        /// Regex errors give false. The match is not anchored, so the pattern
        /// can hit anywhere in the name.
        /// </summary>
        private bool MatchIngredient(string name, string inPattern, bool caseSensitive = false)
        {
            try
            {
                if (name != null && inPattern != null)
                {
                    // Example: *.dll becomes .*?\.dll, which matches VFS\a.dll and also a.dll.bak.
                    return new Regex(inPattern.Replace("\\", "\\\\").Replace(".", "\\.").Replace("?", ".").Replace("*", ".*?").Replace(" ", "\\s"),
                        caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase).IsMatch(name);
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Plain prefix test with no separator added, unlike FindIfFolderIsInIngredients, so
        /// VFS\Sys also returns entries under VFS\System. Null input gives an empty list.
        /// </summary>
        public List<Ingredient> FindIngredientsWithPackageFolderName(string PackageFolderName)
        {
            List<Ingredient> results = new List<Ingredient>();
            if (PackageFolderName != null)
            {
                foreach (Ingredient i in this.IngredientList)
                {

                    if (i.PackageName.StartsWith(PackageFolderName, StringComparison.OrdinalIgnoreCase))
                    {
                        results.Add(i);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Goes through the SYSTEM-swapping lookup, so the name is normalized the same way as in
        /// FindIngredientByPackageName; an unknown name changes nothing and leaves HasBeenModified
        /// as it was.
        /// </summary>
        public void SetShortNameByPackageName(string packagename, string shortname)
        {
            Ingredient? ing = FindIngredientByPackageName(packagename);
            if (ing != null)
            {
                ing.ShortName = shortname;
                this.HasBeenModified = true;
            }
        }

        /// <summary>
        /// returns list of just the file/folder names within the same folder
        /// </summary>
        /// <param name="fullpackagename"></param>
        /// <returns></returns>
        public List<string> GetListOfSiblings(string fullpackagename, bool IncludeShortNames)
        {
            // A sibling is an entry whose package path starts with the same folder plus a
            // backslash, has no further backslash and is not the given name itself; for
            // VFS\A\x.dll, VFS\A\y.dll counts but VFS\A\B\z.dll does not. These comparisons are
            // case-sensitive. A name with no backslash throws inside the try, gets logged and
            // yields an empty list.
            List<string> result = new List<string>();
            try
            {
                string package_dir = fullpackagename.Substring(0, fullpackagename.LastIndexOf('\\'));
                string package_name = fullpackagename.Substring(fullpackagename.LastIndexOf('\\') + 1);

                foreach (Ingredient i in this.IngredientList)
                {
                    if (i.PackageName.StartsWith(package_dir + "\\") && i.PackageName.IndexOf('\\', package_dir.Length + 1) < 0 && !i.PackageName.Equals(fullpackagename))
                    {
                        result.Add(i.PackageName.Substring(i.PackageName.LastIndexOf('\\') + 1));
                        if (IncludeShortNames && i.ShortName!=null && i.ShortName.Length>0)
                        {
                            // With IncludeShortNames, each sibling's non-empty short name is added
                            // right after its long name, so the list can hold two strings per
                            // file.
                            result.Add(i.ShortName);
                        }
                        // Each sibling found also sets HasBeenModified.
                        this.HasBeenModified = true;
                    }
                }
            }
            catch (Exception exc)
            {
                RepackageMsix.DumpToEventlog(1, "Ingredients GetListOfSiblings exception: " + exc.Message, (int)RepackageMsix.TMEventIDs.GeneralError);
            }
            return result;
        }
        /// <summary>
        /// returns list of just the file/folder names within the same folder
        /// </summary>
        /// <param name="fullpackagename"></param>
        /// <returns></returns>
        public List<Ingredient> GetListOfSiblingIngredients(string fullpackagename)
        {
            // Uses the same sibling rule as GetListOfSiblings, but case-insensitive, and returns
            // the Ingredient objects rather than their names.
            List<Ingredient> result = new List<Ingredient>();
            try
            {
                string package_dir = fullpackagename.Substring(0, fullpackagename.LastIndexOf('\\'));
                string package_name = fullpackagename.Substring(fullpackagename.LastIndexOf('\\') + 1);

                foreach (Ingredient i in this.IngredientList)
                {
                    if (i.PackageName.StartsWith(package_dir + "\\", StringComparison.OrdinalIgnoreCase) && i.PackageName.IndexOf('\\', package_dir.Length + 1) < 0 && !i.PackageName.Equals(fullpackagename, StringComparison.OrdinalIgnoreCase))
                    {
                        result.Add(i);
                        this.HasBeenModified = true;
                    }
                }
            }
            catch (Exception exc)
            {
                RepackageMsix.DumpToEventlog(1, "Ingredients GetListOfSiblingIngredients exception: " + exc.Message, (int)RepackageMsix.TMEventIDs.GeneralError);
            }
            return result;
        }

        /// <summary>
        /// Searches only NonBlockMapIngredientList, which no other lookup in this class reads;
        /// exact case-insensitive match, or null.
        /// </summary>
        public Ingredient FindNonBlockMapIngredientByPackageName(string PackageName)
        {
            foreach (Ingredient i in this.NonBlockMapIngredientList)
            {
                if (i.PackageName.Equals(PackageName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return null;
        }
    }
}
