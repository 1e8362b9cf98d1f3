/*
 * Adds manifest registrations for COM type libraries that analysis found, then tidies the
 * manifest. ProcessTypelibNeedingManifestRegistration walks an issue's type library list. For each
 * fixable entry whose file exists in the package, it makes sure there is a PackageExtensions
 * element, a windows.comInterface extension and a first ComInterface, then adds a TypeLib with one
 * version and records each step under one fix-report node. After each addition it removes XML
 * comments that name that GUID, and after the loop it lower-cases every comInterface TypeLib Id
 * and hands the namespace step a flag saying whether anything was added. CopyToNewNameForTypelib
 * separately copies a temp-folder file to a free "Copy_N_" name and registers the copy as a new
 * ingredient.
 */
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Com4;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UC_AnalyzedIssues.xaml
    /// </summary>
    public partial class UC_AnalyzedIssues : UserControl
    {

        /// <summary>
        /// Returns true when at least one TypeLib was added. An issue already marked fixed, or one
        /// with an empty list, skips the loop but still runs the lower-casing and namespace steps
        /// at the end.
        /// </summary>
        private bool ProcessTypelibNeedingManifestRegistration(AnalyzedIssue boundItem)
        {
            // AddedText is the return value, and AddedSchemaVersionReference is passed to the
            // namespace call. Both become true only inside the file-present branch, so they end up
            // true together.
            bool AddedText = false;
            bool AddedSchemaVersionReference = false;
            if (!boundItem.IssueFixed && boundItem.AnalyzedTypeLibList.Count > 0)
            {
                // One report node is made per call once the guard passes, even if no entry is
                // later added under it.
                var fixNode = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("ComTypelibAntiDisregaurdation", $"The following COM Typlib entries were added");
                foreach (AnalyzedComTypelib analyzedComTypelib in boundItem.AnalyzedTypeLibList)
                {
                    if (analyzedComTypelib.GetIsFixable)
                    {
                        // The presence check uses Win32Path when it is set and looks at Win64Path
                        // only when Win32Path is null. An entry with both paths null is never
                        // added.
                        bool fileIsPresentInMsix = false;
                        // the actual destination file must be found
                        if (analyzedComTypelib.Win32Path != null)
                        {
                            string destination = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(analyzedComTypelib.Win32Path);
                            // The converted path is matched against package-side ingredient names,
                            // so a file that was never packaged leaves the entry unregistered.
                            var a = Current_RepackageMsix.ingredients.FindIngredientByPackageName(destination);
                            if (a != null) // if the destination file is present
                            {
                                fileIsPresentInMsix = true;
                            }
                        }
                        else if (analyzedComTypelib.Win64Path != null)
                        {
                            string destination = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(analyzedComTypelib.Win64Path);
                            var a = Current_RepackageMsix.ingredients.FindIngredientByPackageName(destination);
                            if (a != null)
                            {
                                fileIsPresentInMsix = true;
                            }
                        }

                        if (fileIsPresentInMsix)
                        {
                            // If the PackageExtensions is not present 
                            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                            {
                                // Each new manifest object in this method is built with a null
                                // argument in the same way.
                                Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);   // make it
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixNode, "AppXManifest", "Added Package Extensions element to the AppXManifest.");
                            }

                            RepackageMsix.IPackage.Com.PackageExtension packageExtension = null;
                            // The first extension whose Category equals windows.comInterface
                            // (ordinal, case-sensitive) is reused, so every TypeLib from this call
                            // goes into that same extension.
                            foreach (RepackageMsix.IPackage.Com.PackageExtension item in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                            {
                                if (item.Category.Equals("windows.comInterface"))
                                {
                                    packageExtension = item;
                                    break;      // found required extension
                                }
                            }

                            if (packageExtension == null)  // If not found , then add it in memory
                            {
                                AddedSchemaVersionReference = true;
                                packageExtension = new RepackageMsix.IPackage.Com.PackageExtension(null)
                                {
                                    Category = "windows.comInterface"
                                };
                                Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com.Add(packageExtension);
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixNode, "AppXManifest", "Added Com Extension for comInterface to the AppXManifest.");
                                AddedSchemaVersionReference = true;
                            }

                            // Only ComInterfaces[0] receives TypeLibs, so one is created when the
                            // list is empty.
                            if (packageExtension.ComInterfaces.Count == 0)
                            {
                                AddedSchemaVersionReference = true; 
                                packageExtension.ComInterfaces.Add(new RepackageMsix.IPackage.Com.ComInterface(null));
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixNode, "AppXManifest", "Added Com.ComInterface to the AppXManifest.");
                            }

                            AddedSchemaVersionReference = true;
                            // The Id comes from Guid_RemoveBracketsLowerCase, which keeps it in
                            // the same lower-case, bracketless form that the comment removal and
                            // the final lower-casing pass use.
                            RepackageMsix.IPackage.Com.TypeLib typeLib = new RepackageMsix.IPackage.Com.TypeLib(null)
                            {
                                Id = StaticClass.Guid_RemoveBracketsLowerCase(analyzedComTypelib.TypelibGuid),
                            };

                            RepackageMsix.IPackage.Com.ComTypeLibVersion version = new RepackageMsix.IPackage.Com.ComTypeLibVersion(null)
                            {
                                VersionNumber = analyzedComTypelib.Version,
                            };
                            // Flags are copied only when the string is longer than one character.
                            // A null, empty or one-character value leaves LibraryFlag unset.
                            if (analyzedComTypelib.Flags != null && analyzedComTypelib.Flags.Length > 1)
                            {
                                version.LibraryFlag = analyzedComTypelib.Flags;
                            }
                            // Unlike the presence check, both paths are written here when both are
                            // set, so a library with 32- and 64-bit files gets both entries.
                            if (analyzedComTypelib.Win32Path != null)
                            {
                                version.Win32Path = new RepackageMsix.IPackage.Com.TypelibPath(null)
                                {
                                    Path = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(analyzedComTypelib.Win32Path),
                                };
                            }
                            if (analyzedComTypelib.Win64Path != null)
                            {
                                version.Win64Path = new RepackageMsix.IPackage.Com.TypelibPath(null)
                                {
                                    Path = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(analyzedComTypelib.Win64Path),
                                };
                            }
                            // Each new TypeLib carries exactly one version entry.
                            typeLib.ComVersionList.Add(version);

                            // The TypeLib is inserted through SortedAddToTypeLibList on the first
                            // ComInterface rather than appended directly.
                            packageExtension.ComInterfaces[0].SortedAddToTypeLibList(typeLib);
                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(fixNode, "AppXManifest", $"Added Com.TypeLib {typeLib.Id} to the AppXManifest.");

                            FindRemoveTypeLibCommentFromExtension(Current_RepackageMsix.appxmanifest, typeLib.Id);
                            // RemoveCommentWithThisTypeLibGuid expects the GUID without braces, so
                            // they are stripped here. For example, "{AB12}" becomes "AB12".
                            RemoveCommentWithThisTypeLibGuid(analyzedComTypelib.TypelibGuid.Replace("{", "").Replace("}", ""));
                            analyzedComTypelib.IsPresentInManifest = true;
                            AddedText = true;
                            // The guard at the top is checked only once, so setting IssueFixed
                            // here does not stop the remaining entries in this loop from being
                            // added.
                            boundItem.IssueFixed = true;
                        }
                        
                    }

                }
            }
            // This runs on every call, including when nothing was added, so Ids already in the
            // manifest are normalised too.
            MakeAllGuidsLowerCase_Typelibs();
            Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, AddedSchemaVersionReference, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            return AddedText;
        }


        /// <summary>
        /// Removes at most one comment, the first match, searching in this order: PackageExtensions
        /// comments, Com extension comments, Com4 extension comments, then application comments.
        /// Only the first list lower-cases each comment before comparing. The others match only
        /// comments that already contain the GUID in lower case. Returning right after each Remove
        /// means enumeration never resumes on the changed collection.
        /// </summary>
        private void RemoveCommentWithThisTypeLibGuid(string TypelibGuid) // must be a guid with no brackets
        {
            // This holds the lower-cased GUID, so "AB12" becomes "ab12".
            string upperCase = TypelibGuid.ToLower();
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions != null)
            {
                foreach (var item in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.XmlCommentList)
                {
                    if (item.ToLower().Contains(upperCase))
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.XmlCommentList.Remove(item);
                        return;
                    }
                }

                foreach (var extension in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                {
                    foreach (var item in extension.XmlCommentList)
                    {
                        if (item.Contains(upperCase))
                        {
                            extension.XmlCommentList.Remove(item);
                            return;
                        }
                    }
                }

                foreach (var extension in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                {
                    foreach (var item in extension.XmlCommentList)
                    {
                        if (item.Contains(upperCase))
                        {
                            extension.XmlCommentList.Remove(item);
                            return;
                        }
                    }
                }
            }
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                foreach (var app in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    foreach (var item in app.XmlCommentList)
                    {
                        if (item.Contains(upperCase))
                        {
                            app.XmlCommentList.Remove(item);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lower-cases TypeLib Ids in the windows.comInterface extensions of both the Com and Com4
        /// lists, so Ids read from an existing manifest match the lower-case form added above. Null
        /// Ids are left as they are.
        /// </summary>
        private void MakeAllGuidsLowerCase_Typelibs()
        {
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions != null)
            {
                foreach (var extension in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                {
                    if (extension.Category.Equals("windows.comInterface"))
                    {
                        foreach (var com in extension.ComInterfaces)
                        {
                            foreach (var typeLib in com.TypeLibList)
                            {
                                if (typeLib.Id != null)
                                {
                                    typeLib.Id = typeLib.Id.ToLower();
                                }
                            }
                        }
                    }
                }
                foreach (var extension in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                {
                    if (extension.Category.Equals("windows.comInterface"))
                    {
                        foreach (var com in extension.ComInterfaceList)
                        {
                            foreach (var typeLib in com.TypeLibList)
                            {
                                if (typeLib.Id != null)
                                {
                                    typeLib.Id = typeLib.Id.ToLower();
                                }
                            }
                        }
                    }
                }

            }
        }



        /// <summary>
        /// Returns the package-relative path of the new copy, or null when no free name is found.
        /// Quotes are stripped from Path after the registry-to-VFS replacement.
        /// </summary>
        private string CopyToNewNameForTypelib(string Path, RepackageMsix.RepackageMsix currentRepackageMsix)
        {
            int i = 1;
            string VFS_Path = StaticClass.ReplaceRegistryPathWithVFS(Path).Replace("\"", "");
            // The directory part keeps its trailing backslash. With no backslash at all,
            // LastIndexOf returns -1, so the directory becomes empty and the whole path is the
            // file name.
            string VFS_DirFromPath = VFS_Path.Substring(0, VFS_Path.LastIndexOf('\\') + 1);
            string FullTempPath = currentRepackageMsix.GetTempFolder() + "\\" + VFS_Path;
            string FullDirPath = FullTempPath.Substring(0, FullTempPath.LastIndexOf('\\') + 1);
            // For example, VFS_Path "dir\\a.tlb" gives FullDirPath "<temp>\\dir\\", FileName
            // "a.tlb" and a first candidate of "Copy_1_a.tlb".
            string FileName = FullTempPath.Substring(FullTempPath.LastIndexOf('\\') + 1);
            // Tries suffixes 1 through 99 in order and takes the first one not already used by an
            // ingredient.
            while (i < 100)
            {
                string NewPath = FullDirPath + "Copy_" + i.ToString() + "_" + FileName;
                string NewETPath = VFS_DirFromPath + "Copy_" + i.ToString() + "_" + FileName;
                // A name counts as free only when no ingredient has it as a source path. File.Copy
                // does not overwrite, so it throws if a file already sits at NewPath on disk.
                var SourceIng = currentRepackageMsix.ingredients.FindIngredientBySourceName(NewPath);
                if (SourceIng == null)
                {
                    File.Copy(FullTempPath, NewPath);
                    // The ingredient pairs the copied temp file with its package-relative path,
                    // which is also the value returned.
                    var ing = new Ingredient(NewPath, NewETPath);
                    currentRepackageMsix.ingredients.AddToList(ing);

                    return NewETPath;
                }
                i++;
            }




            // This is reached only when all 99 numbered names are already taken by ingredients.
            return null;
        }






    }
}
