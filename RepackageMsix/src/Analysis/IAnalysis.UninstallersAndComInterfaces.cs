/*
 * Part of the package analysis class: it inspects an MSIX package's manifest, virtual registry,
 * file list and PSF configuration and turns its findings into AnalyzedIssue entries. Those entries
 * go onto the recommended, pre-PSF or unfixable lists through the Ordered* helpers. The shortcut
 * checks sort Start Menu items and flag Desktop7 shortcuts whose display name repeats their
 * application's name. The uninstaller check gathers manifest applications, links and files whose
 * paths look like uninstallers, and a PSF pass ties each potential entry point to its config
 * application and process. The COM passes gather typelib and interface definitions from the
 * virtual registry, mark which are already in the manifest and judge whether the rest can be
 * registered, reading typelib results back through the AnalyzedTypelibList field.
 */
using PsfJson;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Com4;
using RepackageMsix.IPackage.Desktop7;
using RepackageMsix.IPackage.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalsaTia;
using System.IO;
using RepackageMsix.Statics;
using RepackageMsix.Interfaces;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using Microsoft.Win32;

namespace RepackageMsix.Analysis
{
   public partial class IAnalysis
   {
      /// <summary>
      /// Returns false only when a desktop .lnk has no matching ingredient, and then nothing is
      /// added. Every other item goes onto one of the two lists and the method returns true.
      /// </summary>
      private bool AddToShortcutListAsAppropriate(StartMenuItem smi, AnalyzedPotentialEntryPoints apep)
      {
         if (smi.IsLnkTypeItem)
         {
            // The prefix test is case-sensitive and has no trailing separator, so
            // VFS\DesktopExtras\a.lnk also counts as a desktop shortcut. Desktop links are
            // rewrapped as DesktopMenuItem objects built from the ingredient whose package name
            // equals the link's original location.
            if (smi.Lnkfile.OriginalFileLocation.StartsWith("VFS\\Desktop") || smi.Lnkfile.OriginalFileLocation.StartsWith("VFS\\CommonDesktop"))
            {
               Ingredient ingPkg = _Ingredients.FindIngredientByPackageName(smi.Lnkfile.OriginalFileLocation);
               if (ingPkg != null)
               {
                  DesktopMenuItem newDmi = new DesktopMenuItem(ingPkg, _Ingredients);
                  apep.RelevantLegacyDesktopShortcutList.Add(newDmi);
               }
               else
                  return false;
            }
            else
            {
               // Links outside the desktop folders are kept unchanged on the legacy list, and so
               // are non-lnk items in the else branch below.
               apep.RelevantLegacyShortcutList.Add(smi);
            }
         }
         else
         {
            apep.RelevantLegacyShortcutList.Add(smi);
         }
         return true;
      }

      /// <summary>
      /// Collects every Desktop7 shortcut judged a duplicate of its application's own entry. If
      /// there are any, they are filed together as one ShortcutDuplication issue on the recommended
      /// list. An application is examined only when it has at least one Desktop7 extension and its
      /// AppListEntry is absent or not "none".
      /// </summary>
      private void Analyze_DuplicateShortcuts(AppXManifest currentAppXManifest, bool RemoveDesktopShortcuts)
      {
         List<AnalyzedDesktop7Shortcut> aShortcuts = new List<AnalyzedDesktop7Shortcut>();
         // A manifest with no Applications element produces no issue.
         if (currentAppXManifest.IManifestPackage.man_Applications != null)
         {
            foreach (global::RepackageMsix.IPackage.Foundation.Application ax in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
            {
               if (ax.Extensions != null && ax.Extensions.Desktop7_ExtensionsList!=null && ax.Extensions.Desktop7_ExtensionsList.Count>0)
               {
                  // The plain Uap visual elements are checked first; the Uap3 variant is used only
                  // when the plain Uap choice is null.
                  if (ax.Uap_VisualElementsChoice != null)
                  {
                     if (ax.Uap_VisualElementsChoice.AppListEntry == null || !ax.Uap_VisualElementsChoice.AppListEntry.Equals("none", StringComparison.OrdinalIgnoreCase))
                     {
                        string appdispname = ax.Uap_VisualElementsChoice.DisplayName;
                        // The fallback name is the executable without its folder and without its
                        // last extension, e.g. tool.v2.exe becomes tool.v2. This matches how a
                        // shortcut's fallback name is derived below.
                        if (appdispname == null || appdispname.Length == 0)
                        {
                           appdispname = ax.ExecutableNoFolder;
                           if (appdispname.Contains('.')) appdispname = appdispname.Substring(0, appdispname.LastIndexOf('.'));
                        }
                        foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension ex in ax.Extensions.Desktop7_ExtensionsList)
                        {
                           // Only windows.shortcut extensions are considered in this branch, and
                           // the category comparison is case-sensitive.
                           if (ex.Category.Equals("windows.shortcut") && ex.ShortcutList != null)
                           {
                              foreach (global::RepackageMsix.IPackage.Desktop7.Shortcut sc in ex.ShortcutList)
                              {
                                 if (sc.Arguments != null) break;  //Arguments are very unlikely to be wrong, even if they are duplicated.
                                                                   //These are likely users creating a launch icon (like on desktop) for the same exe but with different parameters passed to it.
                                 string shortdispname = sc.Desktop10_DisplayName;
                                 // With no display name, the shortcut file's leaf name minus its
                                 // last extension is used, e.g. [{Common Programs}]\Vendor\App.lnk
                                 // gives App.
                                 if (shortdispname == null || shortdispname.Length == 0)
                                 {
                                    shortdispname = sc.File;
                                    if (shortdispname.Contains('\\')) shortdispname = shortdispname.Substring(shortdispname.LastIndexOf('\\') + 1);
                                    if (shortdispname.Contains('.')) shortdispname = shortdispname.Substring(0, shortdispname.LastIndexOf('.'));  //Not bothering with shortcuts that use wildcards as I really doubt they are used.
                                 }
                                 // The single | binds tighter than &&, so the test reads: name
                                 // equal AND (not a desktop shortcut OR RemoveDesktopShortcuts).
                                 // Desktop shortcuts are therefore flagged only when the caller
                                 // asks for them to be removed. The name comparison is ordinal and
                                 // case-sensitive.
                                 if (shortdispname != null && shortdispname.Equals(appdispname) && (!sc.File.Contains("[{Desktop}]\\"))|RemoveDesktopShortcuts)
                                 {
                                    // Each flagged shortcut is wrapped with IsDuplicate already
                                    // set, so the issue payload holds only duplicates.
                                    AnalyzedDesktop7Shortcut ash = new AnalyzedDesktop7Shortcut(sc);
                                    ash.IsDuplicate = true;
                                    aShortcuts.Add(ash);
                                 }
                              }
                           }
                        }
                     }
                  }
                  else if(ax.Uap3_VisualElementsChoice != null)
                  {
                     // Same visibility rule as the Uap branch, read through the Uap choice nested
                     // inside the Uap3 element.
                     if (ax.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry == null || !ax.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry.Equals("none", StringComparison.OrdinalIgnoreCase))
                     {
                        string appdispname = ax.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName;
                        if (appdispname == null || appdispname.Length == 0)
                        {
                           appdispname = ax.ExecutableNoFolder;
                           if (appdispname.Contains('.')) appdispname = appdispname.Substring(0, appdispname.LastIndexOf('.'));
                        }
                        // Unlike the Uap branch, every Desktop7 extension that has a shortcut list
                        // is examined, whatever its category.
                        foreach (global::RepackageMsix.IPackage.Desktop7.ApplicationExtension ex in ax.Extensions.Desktop7_ExtensionsList)
                        {
                           //Not considering Category = windows.launchstring here, because that is much more complicated and where shortcut would be launching string or something
                           if (ex.ShortcutList != null)
                           {
                              foreach (global::RepackageMsix.IPackage.Desktop7.Shortcut sc in ex.ShortcutList)
                              {
                                 if (sc.Arguments != null) break;  //Arguments are very unlikely to be wrong, even if they are duplicated.
                                                                   //These are likely users creating a launch icon (like on desktop) for the same exe but with different parameters passed to it.
                                 if (sc.Desktop10_DisplayName != null && sc.Desktop10_DisplayName.Equals(appdispname) && (!sc.File.Contains("[{Desktop}]"))|RemoveDesktopShortcuts)
                                 {
                                    AnalyzedDesktop7Shortcut ash = new AnalyzedDesktop7Shortcut(sc);
                                    ash.IsDuplicate = true;
                                    aShortcuts.Add(ash);
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }         
         // An empty result raises no issue.
         if (aShortcuts.Count > 0)
         {
            AnalyzedIssue ai = new AnalyzedIssue(AnalyzedIssueType.IssueType_ShortcutDuplication, aShortcuts);
            OrderedAddToRecommendedList(ai);
         }
      }

      /// <summary>
      /// Makes a case-insensitive exact match of a package-relative path against a fixed set of
      /// Windows executables under VFS. Anything else returns false, including the same files in
      /// other folders or with a leading separator. For example, VFS\SystemX64\cmd.exe matches,
      /// while VFS\SystemX86\notepad.exe does not, because only cmd.exe is listed for systemx86.
      /// </summary>
      private bool IsStandardOsComponentExe(string relPath)
      {
         if (relPath.Equals(@"vfs\systemx64\windowspowershell\v1.0\powershell.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\systemx64\cmd.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\systemx86\cmd.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\systemx64\notepad.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\windows\explorer.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\windows\hh.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\windows\notepad.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\windows\regedit.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\windows\winhlp32.exe", StringComparison.OrdinalIgnoreCase)) return true;
         if (relPath.Equals(@"vfs\windows\write.exe", StringComparison.OrdinalIgnoreCase)) return true;
         return false;
      }

      /// <summary>
      /// Rebuilds AnalyzedUninstallerList on each call and gathers every uninstaller-like manifest
      /// application, Start Menu link and package file into one AnalyzedUninstaller. A path
      /// qualifies when it contains one of the uninstaller terms and does not contain the exception
      /// fragment.
      /// </summary>
      private void AnalyzeUninstallers(AppXManifest currentAppXManifest, Ingredients ingredients)
      {
         // Clearing first means a repeated analysis replaces earlier results instead of stacking
         // onto them.
         AnalyzedUninstallerList.Clear();

         // One shared record collects all three kinds of hit, so after this method the list holds
         // at most one entry.
         AnalyzedUninstaller Found = new AnalyzedUninstaller();
         bool appFound = false;
         bool shortcutFound = false;
         bool ingredientFound = false;

         if (currentAppXManifest.IManifestPackage.man_Applications != null)
         {
            foreach (global::RepackageMsix.IPackage.Foundation.Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
            {
               // Applications with no Executable are skipped. Matching is a substring test on the
               // whole path, so a folder name containing a term is enough.
               if (app.Executable != null && !IsFilePathInUninstallerExceptionList(app.Executable) && IsFilePathInUninstallerExclusionList(app.Executable))
               {
                  appFound = true;
                  Found.ManifestApplicationList.Add(app);
               }
            }
         }
         foreach (StartMenuItem sm in _Interface.StartMenuItemList)
         {
            // Only .lnk items are tested, and it is the link's target path that is checked, not
            // the link's own location.
            if (sm.IsLnkTypeItem && !IsFilePathInUninstallerExceptionList(sm.Lnkfile.TargetPath) && IsFilePathInUninstallerExclusionList(sm.Lnkfile.TargetPath))
            {
               shortcutFound = true;
               Found.StartMenuItemList.Add(sm);
            }
         }
         foreach (Ingredient ing in ingredients.IngredientList)
         {
            if (!IsFilePathInUninstallerExceptionList(ing.PackageName))
            {
               // Only files ending in .exe, .lnk, .msg or .dat are candidates, and the extension
               // test is case-insensitive through ToLower. Both branches apply the same term test.
               if (ing.PackageName.ToLower().EndsWith(".exe") || ing.PackageName.ToLower().EndsWith(".lnk"))
               {
                  if (IsFilePathInUninstallerExclusionList(ing.PackageName))
                  {
                     ingredientFound = true;
                     Found.IngredientReferenceList.Add(ing);
                  }
               }
               else if (ing.PackageName.ToLower().EndsWith(".msg") || ing.PackageName.ToLower().EndsWith(".dat"))
               {
                  if (IsFilePathInUninstallerExclusionList(ing.PackageName))
                  {
                     ingredientFound = true;
                     Found.IngredientReferenceList.Add(ing);
                  }
               }
            }
         }
         // The three flags record only whether some list in the shared record received an entry.
         if (appFound || shortcutFound || ingredientFound)
         {
            AnalyzedUninstallerList.Add(Found);
         }
         // The issue is marked fixable and placed on the pre-PSF list, with the whole uninstaller
         // list as its payload.
         if (AnalyzedUninstallerList.Count>0)
         { 
            AnalyzedIssue ai = new AnalyzedIssue(AnalyzedIssueType.IssueType_RemoveUninstallers, AnalyzedUninstallerList);
            ai.IssueNotFixableAtCurrent = false;
            OrderedAddToPrePsfList(ai);
         }
      }

      /// <summary>
      /// Returns true when the path contains the exception fragment in any letter case; a null path
      /// returns false. Without this, paths under the InstallShield common folder would match the
      /// install term and be treated as uninstallers.
      /// </summary>
      private bool IsFilePathInUninstallerExceptionList(string path)
      {
         if (path != null)
         {
            string[] exceptions = new string[]
            {
               "ProgramFilesCommonX86\\InstallShield"
            };
            foreach (string s in exceptions)
            {
               if (path.ToLower().Contains(s.ToLower()))
                  return true;
            }
         }
         return false;
      }

      private bool IsFilePathInUninstallerExclusionList(string path)
      {
         if (path != null)
         {
            string[] terms = new string[]
            {
               "uninstall","install","remove","unins","unwise","unwise32","unwise64","uninstall64","uninstall32",
               "uninstallx64","uninstallx32","uninstall.exe","uninstall64.exe","uninstall32.exe","uninstallx64.exe",
               "uninstallx32.exe","remove.exe","remove64.exe","remove32.exe","removex64.exe","removex32.exe","unins.exe",
               "unins64.exe","unins32.exe","uninsx64.exe","uninsx32.exe"
            };
            string lower = path.ToLower();
            foreach (string s in terms)
            {
               if (lower.Contains(s.ToLower()))
                  return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Links each potential entry point to its PSF application by target process name and copies
      /// that application's executable path into the entry point. It then records the first process
      /// entry whose executable pattern matches the application's executable name. When a separate
      /// config JSON is loaded, the application is looked up through its Psfjson, while processes
      /// still come from _Current_PsfJson. With only _Current_PsfJson, both come from it; with
      /// neither, nothing is linked.
      /// </summary>
      private void Analyze_PsfJsonToEntrypoints()
      {
         try
         {
            foreach (AnalyzedPotentialEntryPoints ape in AnalyzedPotentialEntryPointsList)
            {
               // Each entry point has its own try, so a failure such as a bad regex or a short
               // executable name is logged and the loop moves on to the next entry point.
               try
               {
                  string pureName = ape.GetFileNoPath;
                  if (_Current_PsfJson != null && _ConfigJson != null)
                  {
                     JConfig_Application ajpFound = _ConfigJson.Psfjson.FindApplicationByTargetProcessName(pureName);
                     if (ajpFound != null)
                     {
                        // Filepath is overwritten with the PSF application's executable path as
                        // soon as a match is found.
                        ape.Filepath = ajpFound.executable;
                        ape.RelevantJsonApplicationList.Add(ajpFound);
                     }

                     if (ajpFound != null)
                     {
                        // Walks the whole RelevantJsonApplicationList, including entries added
                        // before, so when several applications match, the process found for the
                        // last one is kept.
                        foreach (JConfig_Application ajp in ape.RelevantJsonApplicationList)
                        {
                           // Drops the last four characters, which removes a dot plus a
                           // three-letter extension, e.g. App.exe gives App. A name shorter than
                           // four characters throws and is caught below.
                           string pureNameForProcess = ajp.executableNoFolder.Substring(0, ajp.executableNoFolder.Length - 4);
                           foreach (JConfig_Process ajproc in _Current_PsfJson.jconfig.processes)
                           {
                              // Each process executable is treated as an ECMAScript regex. Matches
                              // finds hits anywhere in the name unless the pattern is anchored, so
                              // ^App$ matches App and .* matches every name.
                              System.Text.RegularExpressions.Regex o = new System.Text.RegularExpressions.Regex(ajproc.executable, System.Text.RegularExpressions.RegexOptions.ECMAScript);
                              System.Text.RegularExpressions.MatchCollection matches = o.Matches(pureNameForProcess);
                              if (matches != null && matches.Count > 0)
                              {
                                 ape.RelevantJsonProcess = ajproc;
                                 // Stops at the first matching process in config order, so a
                                 // specific process entry placed after a catch-all pattern is
                                 // never chosen.
                                 break;
                              }
                           }
                        }
                     }
                  }
                  else if (_Current_PsfJson != null)
                  {
                     JConfig_Application ajpFound = _Current_PsfJson.FindApplicationByTargetProcessName(pureName);
                     if (ajpFound != null)
                     {
                        ape.Filepath = ajpFound.executable;
                        ape.RelevantJsonApplicationList.Add(ajpFound);
                     }

                     if (ajpFound != null)
                     {
                        foreach (JConfig_Application ajp in ape.RelevantJsonApplicationList)
                        {
                           string pureNameForProcess = ajp.executableNoFolder.Substring(0, ajp.executableNoFolder.Length - 4);
                           foreach (JConfig_Process ajproc in _Current_PsfJson.jconfig.processes)
                           {
                              System.Text.RegularExpressions.Regex o = new System.Text.RegularExpressions.Regex(ajproc.executable, System.Text.RegularExpressions.RegexOptions.ECMAScript);
                              System.Text.RegularExpressions.MatchCollection matches = o.Matches(pureNameForProcess);
                              if (matches != null && matches.Count > 0)
                              {
                                 ape.RelevantJsonProcess = ajproc;
                                 break;
                              }
                           }
                        }
                     }
                  }
               }
               catch (Exception ex)
               {
                  // The failure is written both to the event log and to the analysis trace, tagged
                  // with the package identity name.
                  RepackageMsix.DumpToEventlog(90, ex.Message, (int)RepackageMsix.TMEventIDs.GeneralError);
                  ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing PsfJson generated an exception", ex.Message);
               }
            }
         }
         catch (Exception ex)
         {
            // The outer catch reports failures outside the per-entry handling, such as one raised
            // while enumerating the entry point list.
            ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing PsfJsonToEntrypoints generated an exception", ex.Message);
         }
      }

      /// <summary>
      /// Gathers typelib definitions from the machine and current-user Classes keys of the virtual
      /// registry. It marks each one already registered in the manifest, checking Com before Com4,
      /// and raises issues for the ones still missing. The returned list is the same object
      /// attached to the issues. After an exception, whatever was gathered so far is still
      /// returned.
      /// </summary>
      private List<AnalyzedComTypelib> Analyze_Typelibs(Ingredients ingredients, AppXManifest currentAppXManifest)
      {
         List<AnalyzedComTypelib> analTypeLibs = new List<AnalyzedComTypelib>();

         // Created before the list is filled, but it holds the list by reference, so it sees every
         // typelib added later. It is filed only when a fixable typelib is found.
         AnalyzedIssue ai = new AnalyzedIssue(AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable, analTypeLibs);
         bool foundFixable = false;
         bool foundUnFixable = false;

         try
         {
            if (_VRegistry != null)
            {
               // Results from both hives are appended one after the other, and nothing here
               // removes a typelib found under both.
               VRegKey vRegClasses = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes");
               if (vRegClasses != null)
               {
                  foreach (AnalyzedComTypelib tl in FindAllTypeLibDefinitions(vRegClasses, ingredients))
                     analTypeLibs.Add(tl);
               }
               VRegKey vRegCurUser = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes");
               if (vRegCurUser != null)
               {
                  foreach (AnalyzedComTypelib tl in FindAllTypeLibDefinitions(vRegCurUser, ingredients))
                     analTypeLibs.Add(tl);
               }
            }

            bool foundVb6Dll = false;
            foreach (AnalyzedComTypelib tl in analTypeLibs)
            {
               // A single VB6 runtime typelib is enough to raise the VB6 DLL issue further down.
               if (tl.isVB6Runtime) foundVb6Dll = true;
               
               // A hit in either the Com or Com4 registrations marks the typelib present and keeps
               // the matching manifest object for later use.
               IPackage.Com.TypeLib foundTypLib = IPackage.IPackage.FindComTypelibByTypelib(currentAppXManifest.IManifestPackage, tl.TypelibGuid);
               if (foundTypLib != null)
               {
                  tl.IsPresentInManifest = true;
                  tl.ManifestTypeLib = foundTypLib;
               }
               else
               {
                  IPackage.Com4.TypeLib foundTypeLib4 = IPackage.IPackage.FindCom4TypelibByTypelib(currentAppXManifest.IManifestPackage, tl.TypelibGuid);
                  if (foundTypeLib4 != null)
                  {
                     tl.IsPresentInManifest = true;
                     tl.ManifestTypeLib4 = foundTypeLib4;
                  }
               }
            }
            foreach (AnalyzedComTypelib tl in analTypeLibs)
            {
               if (!tl.IsPresentInManifest)
               {
                  // Among typelibs missing from the manifest, one whose file is in the package for
                  // neither 32 nor 64 bit, and which is not the VB6 runtime, triggers the
                  // unfixable issue. One not flagged IsNotFixable triggers the fixable issue. Both
                  // issues can come from the same list.
                  if(!tl.IsWin32FileInPackage && !tl.IsWin64FileInPackage && !tl.isVB6Runtime) foundUnFixable = true;
                  if (!tl.IsNotFixable) foundFixable = true;
               }
            }
            // FindExistingIssue keeps the VB6 issue from being added a second time when this
            // analysis runs again.
            if (foundVb6Dll && FindExistingIssue(AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations) == null)
            {
               AnalyzedIssue ai2 = new AnalyzedIssue(AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations);
               ai2.IssueNotFixableAtCurrent = false;
               OrderedAddToRecommendedList(ai2);
            }
            if (foundFixable) OrderedAddToRecommendedList(ai);

            if (foundUnFixable)
            {
               // The unfixable issue carries the full list, including present and fixable
               // typelibs, with one fixed reason text.
               AnalyzedIssue aiX = new AnalyzedIssue(AnalyzedIssueType.IssueType_ComTypelibLackingManifestRegistrationUnFixable, analTypeLibs);
               aiX.IssueNotFixableAtCurrent = true;
               aiX.WhyIssueNotFixable = "Typelib file not found in package.";
               OrderedAddToUnfixableList(aiX);
            }
         }
         catch (Exception ex)
         {
            ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Typelibs generated an exception", ex.Message);
         }
         return analTypeLibs;
      }

      /// <summary>
      /// Finds COM interface definitions in four virtual registry locations: machine and current
      /// user, each in native and WOW6432Node form. It marks those already in the manifest, then
      /// judges fixability from the referenced typelib and proxy stub. Each stage has its own empty
      /// catch, so a failure leaves earlier results in place and the next stage still runs on
      /// whatever list exists.
      /// </summary>
      private List<AnalyzedComInterface> Analyze_ComInterfaces(Ingredients ingredients, AppXManifest currentAppXManifest)
      {
         List<AnalyzedComInterface> analInterfaces = new List<AnalyzedComInterface>();
         bool foundFixable = false;
         bool foundUnFixable = false;

         try
         {
            if (_VRegistry != null)
            {
               VRegKey vRegTypeLib = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\Interface");
               if (vRegTypeLib != null)
               {
                  foreach (AnalyzedComInterface ifc in FindAllComInterfaceDefinitions(vRegTypeLib))
                     analInterfaces.Add(ifc);
               }
               VRegKey vRegTypeLibWow32 = _VRegistry.FindKey(@"REGISTRY\MACHINE\SOFTWARE\Classes\WOW6432Node\Interface");
               if (vRegTypeLibWow32 != null)
               {
                  foreach (AnalyzedComInterface ifc in FindAllComInterfaceDefinitions(vRegTypeLibWow32))
                     analInterfaces.Add(ifc);
               }
               VRegKey vRegTypeLibCurUsr = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\Interface");
               if (vRegTypeLibCurUsr != null)
               {
                  foreach (AnalyzedComInterface ifc in FindAllComInterfaceDefinitions(vRegTypeLibCurUsr))
                     analInterfaces.Add(ifc);
               }
               VRegKey vRegTypeLibCurWow32 = _VRegistry.FindKey(@"REGISTRY\USER\[{AppVCurrentUserSID}]\SOFTWARE\Classes\WOW6432Node\Interface");
               if (vRegTypeLibCurWow32 != null)
               {
                  foreach (AnalyzedComInterface ifc in FindAllComInterfaceDefinitions(vRegTypeLibCurWow32))
                     analInterfaces.Add(ifc);
               }
            }
         }
         catch
         {
         }
         try
         {
            foreach (AnalyzedComInterface aif in analInterfaces)
            {
               // Registry GUIDs carry braces, but the manifest lookup compares against the bare
               // lower-case form, so the IID is normalized first.
               string compat_Iid = StaticClass.Guid_RemoveBracketsLowerCase(aif.InterfaceGuid);
               IPackage.Com.Interface found = IPackage.IPackage.FindComInterfaceByIid(currentAppXManifest.IManifestPackage, compat_Iid);
               if (found != null)
               {
                  aif.IsPresentInManifest = true;
                  aif.ManifestInterface = found;
               }
               else
               {
                  IPackage.Com4.Interface found4 = IPackage.IPackage.FindCom4InterfaceByIid(currentAppXManifest.IManifestPackage, compat_Iid);
                  if (found4 != null)
                  {
                     aif.IsPresentInManifest = true;
                     aif.ManifestInterface4 = found4;
                  }
               }
            }
         }
         catch
         { }

         try
         {
            foreach (AnalyzedComInterface aif in analInterfaces)
            {
               //Every interface should have its Typelib defined...and if it Lacks then is not fixable.
               if (aif.TypelibGuid != null)
               {
                  // A typelib GUID with no key in the virtual registry makes the interface
                  // unfixable. Interfaces with no TypelibGuid skip this stage entirely.
                  VRegKey vtl = FindVregKeyTypelib(aif.TypelibGuid);
                  if (vtl == null)
                  {
                     aif.IsNotFixable = true;
                     aif.WhyNotFixable = "The referenced Typelib is not in the AppXManifest and is not in the registry.";
                  }
                  else
                  {
                     // Reads the AnalyzedTypelibList field, not a local list, so this check finds
                     // typelibs only once that field holds results. The GUID comparison is
                     // case-insensitive through ToLower.
                     foreach (AnalyzedComTypelib tl in AnalyzedTypelibList)
                     {
                        if ((tl.TypelibGuid.ToLower().Equals(aif.TypelibGuid.ToLower())) && tl.IsNotFixable)
                        {
                           aif.IsNotFixable = true;
                           aif.WhyNotFixable = "The referenced Typelib is in the registry, but file is not present in the package.";
                        }
                     }
                  }
               }
            }
         }
         catch
         { }

         try
         {
            foreach (AnalyzedComInterface aif in analInterfaces)
            {
               // Interfaces flagged IsProxy4Universal skip every proxy-stub check.
               if (!aif.IsProxy4Universal)
               {
                  VRegKey psdef = null;
                  bool psDefined = false;
                  if (aif.ProxyStubClsid != null)
                  {
                     VRegKey regCl = AnalysisStatics.GetKeyIfClsidDefinedInRegistry(_VRegistry, aif.ProxyStubClsid);
                     if (regCl != null)
                     {
                        psdef = regCl;
                        psDefined = true;
                     }
                  }
                  // When both CLSIDs resolve, psdef ends up as the ProxyStubClsid32 key because
                  // that one is checked second.
                  if (aif.ProxyStubClsid32 != null)
                  {
                     VRegKey regCl = AnalysisStatics.GetKeyIfClsidDefinedInRegistry(_VRegistry, aif.ProxyStubClsid32);
                     if (regCl != null)
                     {
                        psdef = regCl;
                        psDefined = true;
                     }
                  }
                  bool pdif = false;
                  // pdif records whether either proxy-stub CLSID is already registered in the
                  // manifest, at application or package level and in Com or Com4 form. If it is,
                  // no registry check follows.
                  if (aif.ProxyStubClsid != null)
                  {
                     if (AnalysisStatics.IsClsidDefinedInManifestApplicationCom(currentAppXManifest, aif.ProxyStubClsid) ||
                         AnalysisStatics.IsClsidDefinedInManifestApplicationCom4(currentAppXManifest, aif.ProxyStubClsid) ||
                         AnalysisStatics.IsClsidDefinedInManifestPackageCom(currentAppXManifest, aif.ProxyStubClsid) ||
                         AnalysisStatics.IsClsidDefinedInManifestPackageCom4(currentAppXManifest, aif.ProxyStubClsid))
                     {
                        pdif = true;
                     }
                  }
                  if (aif.ProxyStubClsid32 != null)
                  {
                     if (AnalysisStatics.IsClsidDefinedInManifestApplicationCom(currentAppXManifest, aif.ProxyStubClsid32) ||
                          AnalysisStatics.IsClsidDefinedInManifestApplicationCom4(currentAppXManifest, aif.ProxyStubClsid32) ||
                          AnalysisStatics.IsClsidDefinedInManifestPackageCom(currentAppXManifest, aif.ProxyStubClsid32) ||
                          AnalysisStatics.IsClsidDefinedInManifestPackageCom4(currentAppXManifest, aif.ProxyStubClsid32))
                     {
                        pdif = true;
                     }
                  }
                  if (!pdif)
                  {
                     // When neither the manifest nor the registry has the proxy stub, the reason
                     // is appended to any earlier typelib reason instead of replacing it.
                     if (!psDefined)
                     {
                        if (aif.IsNotFixable == true)
                        {
                           aif.WhyNotFixable += " Plus the referenced ProxyStub is not in the AppXManifest and is not in the registry.";
                        }
                        else
                        {
                           aif.IsNotFixable = true;
                           aif.WhyNotFixable = "The referenced ProxyStub is not in the AppXManifest and is not in the registry.";
                        }
                     }
                     else
                     {//If the registry entry isn't found in package the defined proxystub is not fixable either.
                        // Scans the proxy stub's registry subkeys for a server entry whose file is
                        // in the package, and the first hit ends the scan.
                        bool wasFound = false;
                        string vref = null;
                        foreach (VRegKey sk in psdef.SubKeys)
                        {
                           switch (sk.KeyName.ToLower())
                           {
                              case "inprocserver":
                              case "inprocserver32":
                              case "inprochandler32":
                                 // The default value may hold a path plus arguments. Only the path
                                 // is converted from registry form to a VFS-relative path, then
                                 // passed through UpdateClsIdFilePath before the ingredient
                                 // lookup.
                                 SplitFilePathAndArguments s1 = new SplitFilePathAndArguments(sk.DefaultValueString);
                                 vref = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(s1.FilePath);
                                 if (vref != null)
                                 {
                                    vref = UpdateClsIdFilePath(vref);
                                 }
                                 if (vref != null && vref.Length > 0)
                                 {
                                    Ingredient ingCh = _Ingredients.FindIngredientByPackageName(vref);
                                    if (ingCh != null)
                                    {
                                       wasFound = true;
                                    }
                                 }
                                 break;
                              case "inprochandler":
                                 SplitFilePathAndArguments s2 = new SplitFilePathAndArguments(sk.DefaultValueString);
                                 vref = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(s2.FilePath);
                                 vref = UpdateClsIdFilePath(vref);
                                 if (vref != null && vref.Length > 0)
                                 {
                                    Ingredient ingCh = _Ingredients.FindIngredientByPackageName(vref);
                                    if (ingCh != null)
                                    {
                                       wasFound = true;
                                    }
                                 }
                                 break;
                              case "localserver32":
                                 SplitFilePathAndArguments s3 = new SplitFilePathAndArguments(sk.DefaultValueString);
                                 vref = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(s3.FilePath);
                                 vref = UpdateClsIdFilePath(vref);
                                 if (vref != null && vref.Length > 0)
                                 {
                                    Ingredient ingCh = _Ingredients.FindIngredientByPackageName(vref);
                                    if (ingCh != null)
                                    {
                                       wasFound = true;
                                    }
                                 }
                                 break;
                              // These subkeys name no server file and are passed over; subkeys not
                              // listed at all are ignored the same way.
                              case "serviceserver":
                              case "progid":
                              case "versionindependentprogid":
                              case "typelib":
                              case "treatas":
                              case "shellex":
                              case "elevation":
                              case "implemented categories":
                              case "defaulticon":
                              case "shell":
                              case "ole db enumerator":
                              case "ole db dm provider":
                              case "ole db md provider":
                              case "miscstatus":
                                 break;
                           }
                           if (wasFound) break;
                        }
                        // When no server file is found in the package, this reason replaces any
                        // earlier one rather than being appended.
                        if (!wasFound)
                        {
                           aif.IsNotFixable = true;
                           aif.WhyNotFixable = "The referenced ProxyStub is defined in the registry, but the referenced file is not in the package.";
                        }
                     }
                  }
               }
            }
         }
         catch
         { }

         // The flags are reset and recomputed from each interface's own GetIsNotFixable and
         // GetIsFixable values, so both issues can be raised from the same list.
         foundFixable = false;
         foundUnFixable = false;
         foreach (AnalyzedComInterface aif in analInterfaces)
         {
            if (aif.GetIsNotFixable) foundUnFixable = true;
            if (aif.GetIsFixable) foundFixable = true;
         }
         //Now determine and log issues
         if (foundFixable)
         {
            AnalyzedIssue ai2 = new AnalyzedIssue(AnalyzedIssueType.IssueType_ComInterfaceNeedingManifestRegistrationFixable, analInterfaces);
            OrderedAddToRecommendedList(ai2);
         }
         if (foundUnFixable)
         {
            // Both issues carry the whole interface list, and the unfixable one uses a fixed
            // reason text whatever the individual WhyNotFixable values say.
            AnalyzedIssue aixs = new AnalyzedIssue(AnalyzedIssueType.IssueType_ComInterfaceLackingManifestRegistrationUnFixable, analInterfaces);
            aixs.IssueNotFixableAtCurrent = true;
            aixs.WhyIssueNotFixable = "Progid or Typelib not defined for the interface (bad entry from registry).";
            OrderedAddToUnfixableList(aixs);
         }
         return analInterfaces;
      }

      /// <summary>
      /// This routine makes an investigation of given analyzed COM interface to determine if is it is
      /// repackageable.
      /// </summary>
      private bool? TestIfAnalyzedCIIsPossible(AnalyzedComInterface analCI)
      {
         // Gives a three-way result: false when the interface cannot be fixed, null when it is
         // already in the manifest and needs nothing, and true otherwise. An earlier IsNotFixable
         // wins even over presence in the manifest.
         if (analCI.IsNotFixable)
         {
            return false;
         }

         if (analCI.IsPresentInManifest)
            return null;

         if (analCI.TypelibGuid != null)
         {
            // A matching typelib that is neither in the manifest nor fixable makes the interface
            // unfixable too, and this is recorded on the interface as a side effect.
            foreach (AnalyzedComTypelib tl in AnalyzedTypelibList)
            {
               if (tl.TypelibGuid.Equals(analCI.TypelibGuid, StringComparison.OrdinalIgnoreCase) &&
                  !tl.IsPresentInManifest && tl.IsNotFixable)
               {
                  analCI.IsNotFixable = true;
                  analCI.WhyNotFixable = "The Typelib is not in the AppXManifest and is not fixable.";
                  return false;
               }
            }
         }

         // The ProgId check runs only when there is no 32-bit proxy stub CLSID and the manifest
         // has package extensions. With no package extensions, the method falls through to true.
         if (analCI.ProxyStubClsid32 == null)
         {  //If there is no ProxyStub defined in registry, then is the ProgId defined in manifest or registry?
            // GetRegKeyDefault supplies the name searched as a ProgId. The interface fails only
            // when neither the manifest's COM ProgId definitions nor the virtual registry contain
            // it.
            string progid = analCI.GetRegKeyDefault;
            if (_Current_AppXManifest.IManifestPackage.man_PackageExtensions != null)
            {
               if (!_Current_AppXManifest.IManifestPackage.man_PackageExtensions.FindPackageExtension_ComProgIdDefinition(progid)
                  && FindVregKeyProgId(progid) == null)
               {
                  analCI.IsNotFixable = true;
                  analCI.WhyNotFixable = "The ProgId is not in the AppXManifest and is not in the registry.";
                  return false;
               }
            }
         }

         return true;
      }
   }
}
