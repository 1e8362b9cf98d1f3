/*
 * Runs a set of analysis passes over the package's ingredients (its files) and the current AppX
 * manifest, and records findings as AnalyzedIssue objects through the OrderedAddTo… list methods.
 * The passes cover executables' bitness and uiAccess, winmd activatable classes checked against
 * the manifest and the virtual registry, unsupported binaries and drivers, registration-free COM
 * manifests checked against the manifest's COM declarations, an embedded app installer file,
 * mutable package directories, installed location virtualization, write virtualization, and
 * Squirrel updater redirection. All passes read the shared _Ingredients, _Current_AppXManifest and
 * _VRegistry state and refill result fields such as AnalyzedExeList or
 * AnalyzedWriteVirtualizationState. Most passes catch exceptions and log them through
 * ZalsaTia_PROVIDER, so one bad file does not stop the rest. Analyze_Squirrel reads
 * AnalyzedPotentialEntryPointsList, so that list must already be filled when it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using ZalsaTia;
using RepackageMsix.Analysis.RegistrationFreeCom;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Virtualization;
using RepackageMsix.PeInfo;
using RepackageMsix.Analysis;
using RepackageMsix;
using PsfJson;
using Com_ExeServer = RepackageMsix.IPackage.Com.ComServer;
using Com_ProxyStub = RepackageMsix.IPackage.Com.SurrogateServer;

namespace RepackageMsix.Analysis
{
	public partial class IAnalysis
	{
			/// <summary>
			/// Rebuilds AnalyzedExeList from every ingredient ending in .exe, attaches any external
			/// manifest, and derives MixedBitnessDetected from each exe's PE bitness. If any exe's
			/// manifest requests uiAccess, it also adds one recommended issue that lists all such
			/// exes.
			/// </summary>
			public void Analyzed_Exes()
        {
            // Both results are reset first, so a repeated call replaces the earlier findings
            // instead of adding to them.
            AnalyzedExeList.Clear();
            MixedBitnessDetected = false;

            bool found_x86 = false;
			bool found_x64 = false;
            // Gathers every exe whose manifest sets uiAccess, so that one issue can name them all
            // after the loop.
            List<Ingredient> UiAccessIngredients = new List<Ingredient>();

            foreach (Ingredient ingredient in _Ingredients.IngredientList)
            {
                try
                {
                    // Lowercasing makes the extension test case-insensitive, so "APP.EXE" is
                    // included.
                    if (ingredient.PackageName.ToLower().EndsWith(".exe"))
                    {

                        AnalyzedExe analyzedExe = new AnalyzedExe(ingredient);
                        
                        // An external manifest is found by adding ".manifest" to the full package
                        // name, so "bin\\app.exe" looks for an ingredient named
                        // "bin\\app.exe.manifest".
                        Ingredient ing = _Ingredients.FindIngredientByPackageName(ingredient.PackageName + ".manifest");
                        if (ing != null)
                        {
                            analyzedExe.AddExternalManifest(ing);
                        } 

                        AnalyzedExeList.Add(analyzedExe);

                        // An exe with no PE info still goes into AnalyzedExeList but plays no part
                        // in the bitness result.
                        if (analyzedExe.peinfo != null)
                        {
                            // AnyCPU and Unknown set both flags, so one AnyCPU exe alone is enough
                            // to report mixed bitness. Maybe16Bit sets neither flag. For example,
                            // an x86 exe plus an x64 exe gives mixed bitness, and two x86 exes do
                            // not.
                            switch (analyzedExe.peinfo.bitwin.exebittype)
                            {
                                case ExeBitType.Maybe16Bit: break;
                                case ExeBitType.x86: found_x86 = true;  break;
                                case ExeBitType.x64: found_x64 = true;  break;
                                case ExeBitType.AnyCPU: found_x86 = true; found_x64 = true; break;
                                case ExeBitType.Unknown:
                                default: found_x86 = true; found_x64 = true; break;

                            }
                        }

                        // The uiAccess value is compared case-insensitively with "true". A null
                        // value means the exe is not collected.
                        if (analyzedExe.GetManifestUIAccess != null && analyzedExe.GetManifestUIAccess.ToLower().Equals("true"))
                        {
                            UiAccessIngredients.Add(ingredient);
                        }

                    }


                }
                catch (Exception e)
                {
                    // A failure is logged under the package identity name, and the loop goes on to
                    // the next ingredient.
                    ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing exe appmanifests", e.Message);
                }
            }

            // Mixed bitness needs both flags. The flag was cleared at the start, so it stays false
            // otherwise.
            if (found_x86 && found_x64) MixedBitnessDetected = true;

            if (UiAccessIngredients.Count > 0)
            {
                AnalyzedIssue issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_UiAccessDetected, UiAccessIngredients);
                // The issue is still added when the manifest already declares the uiAccess
                // capability, but it is marked as fixed.
                if (_Current_AppXManifest.IManifestPackage.man_Capabilities != null && _Current_AppXManifest.IManifestPackage.man_Capabilities.FindCapability_uiAccess())
                {
                    issue.IssueFixed = true;
                }
                OrderedAddToRecommendedList(issue);
            }
        }

        /// <summary>
        /// Builds AnalyzedWinmdList by pairing each .winmd ingredient with its implementation
        /// binary. For each activatable class it then records whether the AppX manifest declares it
        /// and whether the virtual registry registers it.
        /// </summary>
        private void Analyze_Winmd(Ingredients ingredients, AppXManifest appXManifest)
        {
            foreach (Ingredient ingredient in ingredients.IngredientList)
            {
                try
                {
                    if (ingredient.PackageName.ToLower().EndsWith(".winmd"))
                    {
                        
                        // The implementation is looked up in _Ingredients by swapping the
                        // extension: a .dll is tried first, then an .exe. For example,
                        // "lib\\Foo.winmd" tries "lib\\Foo.dll" and then "lib\\Foo.exe".
                        Ingredient winmdEntry = _Ingredients.FindIngredientByPackageName(ingredient.PackageName.Replace(".winmd", ".dll"));
                        if (winmdEntry == null) winmdEntry = _Ingredients.FindIngredientByPackageName(ingredient.PackageName.Replace(".winmd", ".exe"));
                        // A winmd that has no matching implementation is skipped and never reaches
                        // AnalyzedWinmdList.
                        if (winmdEntry != null)
                        {
                            AnalyzedWinmd analyzedWinmd = new AnalyzedWinmd(ingredient, winmdEntry.PackageName);
                            if (analyzedWinmd != null)
                            {

                                // The threading model is set to "both" for every paired winmd.
                                analyzedWinmd.ThreadingModel = "both";
                                if (appXManifest != null)
                                {
                                    if (appXManifest.IManifestPackage.man_PackageExtensions != null)
                                    {
                                        // When the manifest has no package extensions, every class
                                        // keeps its default IsInManifest value.
                                        foreach (Activatable_Class activatable_Class in analyzedWinmd.activatable_Class_List)
                                        {
                                            if (appXManifest.IManifestPackage.man_PackageExtensions.FindIfActivatableClassInManifest(activatable_Class.FullName))
                                            {
                                                activatable_Class.IsInManifest = true;
                                            }
                                        }
                                    }
                                }

                                foreach (Activatable_Class activatable_Class in analyzedWinmd.activatable_Class_List)
                                {
                                    // Without a virtual registry, every class is marked as not
                                    // registered.
                                    if (_VRegistry == null)
                                    {
                                        activatable_Class.IsInRegistry = false;
                                    }
                                    else
                                    {
                                        // Four CLSID roots are searched in a fixed order: machine,
                                        // machine WOW6432Node, the AppV current-user placeholder,
                                        // and its WOW6432Node. The first root that holds the class
                                        // ends the search through the continue statements.
                                        VRegKey CLSID_MACHINE = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\CLSID");
                                        VRegKey CLSID_WOW6432Node_MACHINE = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\WOW6432Node\\CLSID");
                                        VRegKey CLSID_AppVCurrentUserSID = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\CLSID");
                                        VRegKey CLSID_WOW6432Node_AppVCurrentUserSID = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\WOW6432Node\\CLSID");


                                        // The flag is cleared before the search, so only a match
                                        // found in this pass can leave it true.
                                        activatable_Class.IsInRegistry = false;
                                        if (CLSID_MACHINE != null)
                                        {
                                            FindIfActivatableClassIsInRegistry(CLSID_MACHINE, activatable_Class);
                                            if (activatable_Class.IsInRegistry == true) continue;
                                        }
                                        if (CLSID_WOW6432Node_MACHINE != null)
                                        {
                                            FindIfActivatableClassIsInRegistry(CLSID_WOW6432Node_MACHINE, activatable_Class);
                                            if (activatable_Class.IsInRegistry == true) continue;
                                        }
                                        if (CLSID_AppVCurrentUserSID != null)
                                        {
                                            FindIfActivatableClassIsInRegistry(CLSID_AppVCurrentUserSID, activatable_Class);
                                            if (activatable_Class.IsInRegistry == true) continue;
                                        }
                                        if (CLSID_WOW6432Node_AppVCurrentUserSID != null)
                                        {
                                            FindIfActivatableClassIsInRegistry(CLSID_WOW6432Node_AppVCurrentUserSID, activatable_Class);
                                            if (activatable_Class.IsInRegistry == true) continue;
                                        }


                                    }
                                }


                                // The winmd is added whether or not any of its classes was found
                                // in the manifest or the registry.
                                AnalyzedWinmdList.Add(analyzedWinmd);
                            }
                        }
                    }



                }
                catch (Exception e)
                {
                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Winmd", e.Message);
                }
            }


        }

        /// <summary>
        /// Searches the GUID-named subkeys of a CLSID root for a server subkey whose "Class" value
        /// equals the class name. On a match it sets IsInRegistry, the local-server flag and a
        /// normalized threading model on ac. It returns null for a null root, true on the first
        /// match and false otherwise; the callers in this file read ac.IsInRegistry rather than the
        /// return value.
        /// </summary>
        private bool? FindIfActivatableClassIsInRegistry(VRegKey baseClsid, Activatable_Class ac)
        {
            if (baseClsid != null)
            {
                foreach (VRegKey vrOutkey in baseClsid.SubKeys)
                {
                    // Only subkeys whose names pass IsAGuid are searched, so other names under
                    // CLSID are ignored.
                    if (IsAGuid(vrOutkey.KeyName))
                    {
                        foreach (VRegKey vrInkey in vrOutkey.SubKeys)
                        {
                            string n = vrInkey.KeyName.ToLower();
                            // The server subkey name is lowercased, so "InprocServer32" and
                            // "INPROCSERVER32" both match.
                            if (n == "inprocserver" || n == "inprocserver32" || n == "inprochandler32" || n == "localserver32")
                            {
                                // A server subkey with no "Class" value cannot match, and the
                                // search moves on to the next subkey.
                                VRegItem vrItem_Class = vrInkey.FindSubItem("Class");
                                if (vrItem_Class != null)
                                {
                                    string s = Statics.StaticClass.Reg_DataArrayToString(vrItem_Class.Data);
                                    if (s != null)
                                    {
                                        // The class name comparison is case-sensitive, so "Ns.Foo"
                                        // does not match "ns.foo".
                                        if ((s != null) && s.Equals(ac.ClassName))
                                        {
                                            ac.IsInRegistry = true;

                                            if (vrInkey.KeyName.ToLower().Equals("localserver32")) ac.registryIsLocalServer = true;

                                            VRegItem vrItem_ThreadingModel = vrInkey.FindSubItem("ThreadingModel");
                                            if (vrItem_ThreadingModel != null)
                                            {
                                                if (Statics.StaticClass.Reg_DataArrayToString(vrItem_ThreadingModel.Data) != null)
                                                {
                                                    // The uppercased threading text is reduced to three
                                                    // values: BOTH and NEUTRAL become "Both", STA and
                                                    // APARTMENT become "STA", MTA becomes "MTA", and any
                                                    // other text becomes "Both".
                                                    switch (vrItem_ThreadingModel.ToString().ToUpper())
                                                    {
                                                        case "BOTH":
                                                        case "NEUTRAL":
                                                            ac.registryThreadingModel = "Both";
                                                            break;
                                                        case "STA":
                                                        case "APARTMENT":
                                                            ac.registryThreadingModel = "STA";
                                                            break;
                                                        case "MTA":
                                                        case "MainSTA":
                                                            ac.registryThreadingModel = "MTA";
                                                            break;
                                                        default:
                                                            ac.registryThreadingModel = "Both";
                                                            break;
                                                    }
                                                }
                                            }

                                            // The search stops at the first matching server
                                            // subkey, so any later CLSID that names the same class
                                            // is not examined.
                                            return true;
                                        }
                                    }

                                }

                            }
                        }
                    }
                }
                return false;
            }
            return null;
        }


        /// <summary>
        /// Rebuilds AnalyzedUnsupportedExecutableList with binaries that need manual checking: .exe
        /// and .dll files whose PE bitness is 16-bit or unknown or whose machine type is on the ARM
        /// values tested here, plus every .sys file. If the list is not empty, one unfixable issue
        /// is raised for the whole list.
        /// </summary>
        public void Analyzed_16BitExecutables()
        {
            AnalyzedUnsupportedExecutableList.Clear();
            foreach (Ingredient ingredient in _Ingredients.IngredientList)
            {
                try
                {
                    // An .exe or .dll with no PE info is skipped entirely.
                    if (ingredient.PackageName.ToLower().EndsWith(".exe") || ingredient.PackageName.ToLower().EndsWith(".dll"))
                    {
                        if (ingredient.peinfo != null)
                        {
                            // The branches are tested in order: bit type first, then machine type.
                            // An exe whose bit type is Unknown is therefore labelled "Unknown"
                            // even if its machine type is on the ARM values.
                            if (ingredient.peinfo.bitwin.exebittype == ExeBitType.Maybe16Bit)
                            {
                                AnalyzedUnsupportedExecutable analyzedUnsupportedExecutable = new AnalyzedUnsupportedExecutable();
                                AnalyzedPeInfo analyzedPeInfo = new AnalyzedPeInfo(ingredient.SourceName);
                                analyzedUnsupportedExecutable.Ingredient = ingredient;
                                analyzedUnsupportedExecutable.Type = "16-bit";

                                AnalyzedUnsupportedExecutableList.Add(analyzedUnsupportedExecutable);
                            }
                            else if (ingredient.peinfo.bitwin.exebittype == ExeBitType.Unknown)
                            {
                                AnalyzedPeInfo analyzedPeInfo = new AnalyzedPeInfo(ingredient.SourceName);

                                AnalyzedUnsupportedExecutable analyzedUnsupportedExecutable = new AnalyzedUnsupportedExecutable();
                                analyzedUnsupportedExecutable.Ingredient = ingredient;
                                analyzedUnsupportedExecutable.Type = "Unknown";

                                AnalyzedUnsupportedExecutableList.Add(analyzedUnsupportedExecutable);
                            }
                            else if (ingredient.peinfo.machineType == 43620)
                            {
                                // This machine type value is the one the code labels "ARM 64-bit".
                                AnalyzedUnsupportedExecutable analyzedUnsupportedExecutable = new AnalyzedUnsupportedExecutable();
                                analyzedUnsupportedExecutable.Ingredient = ingredient;
                                analyzedUnsupportedExecutable.Type = "ARM 64-bit";

                                AnalyzedUnsupportedExecutableList.Add(analyzedUnsupportedExecutable);


                            }
                            else if (ingredient.peinfo.machineType == 448 || ingredient.peinfo.machineType == 452)
                            {
                                // Either of these two machine type values is labelled "ARM
                                // 32-bit".
                                AnalyzedUnsupportedExecutable analyzedUnsupportedExecutable = new AnalyzedUnsupportedExecutable();
                                analyzedUnsupportedExecutable.Ingredient = ingredient;
                                analyzedUnsupportedExecutable.Type = "ARM 32-bit";

                                AnalyzedUnsupportedExecutableList.Add(analyzedUnsupportedExecutable);
                            }

                            else
                            {
                                AnalyzedUnsupportedExecutable analyzedUnsupportedExecutable = new AnalyzedUnsupportedExecutable();
                                analyzedUnsupportedExecutable.Ingredient = ingredient;
                                analyzedUnsupportedExecutable.Type = "unknown";
                            }

                        }


                    }
                    else if (ingredient.PackageName.ToLower().EndsWith(".sys"))
                    {
                        // A .sys file is labelled "Driver" by its extension alone, without reading
                        // its PE info.
                        AnalyzedUnsupportedExecutable analyzedUnsupportedExecutable = new AnalyzedUnsupportedExecutable();
                        analyzedUnsupportedExecutable.Ingredient = ingredient;
                        analyzedUnsupportedExecutable.Type = "Driver";
                        AnalyzedUnsupportedExecutableList.Add(analyzedUnsupportedExecutable);


                    }

                }
                catch (Exception e)
                {
                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing 16-bit files", e.Message);
                }
            }

            // One issue covers every collected binary. It is marked as not fixable and goes to the
            // unfixable list together with its manual-investigation reason.
            if (AnalyzedUnsupportedExecutableList.Count > 0)
            {
                AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueTypeUnsupportedExecutable, AnalyzedUnsupportedExecutableList);
                analyzedIssue.IssueNotFixableAtCurrent = true;
                analyzedIssue.WhyIssueNotFixable = "Requires manual investigation to suitability of this app on x64 operating systems.";
                this.OrderedAddToUnfixableList(analyzedIssue);

            }

        }

        
        /// <summary>
        /// Collects the application and component manifests from loose .manifest files and from
        /// manifests embedded in binaries. It then checks each COM class, typelib and proxy stub
        /// those manifests declare against the AppX manifest. It returns true when at least one
        /// entry is still not found there.
        /// </summary>
        private bool Analyze_RegistrationFreeCom()//When true, an unresolved reference to a RegistrationFreeCom
        {
            bool result = false;

            // Both manifest lists are cleared, so each call rebuilds them from the ingredients.
            this.AnalyzedRegistrationFreeComs.ApplicationManifests.Clear();
            this.AnalyzedRegistrationFreeComs.ComponentManifests.Clear();

            foreach (Ingredient ingredient in _Ingredients.IngredientList)
            {
                try
                {


                    if (ingredient.PackageName.ToLower().EndsWith(".manifest"))
                    {
                        // A loose .manifest file is parsed as an external manifest, whatever
                        // binary it sits beside.
                        this.AnalyzedRegistrationFreeComs.ReadExternalManifest(ingredient);
                    }
                    else if (ingredient.PackageName.ToLower().EndsWith("exe") || ingredient.PackageName.ToLower().EndsWith(".dll") || ingredient.PackageName.ToLower().EndsWith(".tlb"))
                    {
                        // HaveLookedForManifest is set before the read is tried, so a binary is
                        // read once per ingredient, even if the read fails. Later calls take the
                        // else branch and reuse the manifests the ingredient already holds.
                        if (!ingredient.HaveLookedForManifest)
                        {
                            try// reflection
                            {
                                ingredient.HaveLookedForManifest = true;

                                // Binaries that cannot be loaded this way throw here and go to the
                                // mt.exe fallback in the catch block.
                                Assembly assembly = Assembly.ReflectionOnlyLoad(ingredient.SourceName);
                                string[] names = assembly.GetManifestResourceNames();

                                int found = 0;
                                // The loop reads the first resource whose name ends in
                                // ".manifest", or the second resource whatever its name, and then
                                // stops. For example, the names ["a.resources", "b.png"] lead to
                                // "b.png" being read. At most one resource is read.
                                foreach (string name in names)
                                {
                                    if (found == 1 || name.EndsWith(".manifest"))
                                    {
                                        Stream stream = assembly.GetManifestResourceStream(name);
                                        this.AnalyzedRegistrationFreeComs.AddReadInternalManifest(stream, ingredient);
                                        break;
                                    }
                                    found++;
                                }
                            }
                            catch (Exception e)
                            {
                                // The fallback logs the reflection error, then uses mt.exe to
                                // extract resource #1 of the binary into a temporary file.
                                ZalsaTia.ZalsaTia_PROVIDER.EventWriteOtherInfo(ingredient.PackageName, "Analyzing file for RegistrationFreeCom via reflection" + e.Message);

                                // GetTempFileName creates an empty file, and mt.exe writes its
                                // output there.
                                string tempTargetFilename = System.IO.Path.GetTempFileName();


                                System.Diagnostics.Process p = new System.Diagnostics.Process();
                                p.StartInfo.UseShellExecute = false;
                                p.StartInfo.FileName = "mt.exe";
                                // The resulting arguments look like
                                // -inputresource:"C:\\src\\app.exe";#1 -out:"<temp file>". mt.exe
                                // is started by bare name, so it must be locatable from this
                                // process's environment.
                                p.StartInfo.Arguments = "-inputresource:\"" + ingredient.SourceName + "\";#1 -out:\"" + tempTargetFilename + "\" ";
                                p.StartInfo.CreateNoWindow = true;
                                p.Start();
                                // WaitForExit has no timeout, so a stalled mt.exe blocks the whole
                                // analysis.
                                p.WaitForExit();
                                // A nonzero exit code means no manifest was extracted, and nothing
                                // is added for this binary.
                                if (p.ExitCode == 0)
                                {
                                    Stream stream = new FileStream(tempTargetFilename, FileMode.Open);
                                    if (stream != null)
                                    {
                                        this.AnalyzedRegistrationFreeComs.AddReadInternalManifest(stream, ingredient);
                                        stream.Close();
                                    }
                                }
                                try
                                {
                                    // Errors from deleting the temporary file are ignored, so
                                    // cleanup cannot turn a successful read into a logged failure.
                                    File.Delete(tempTargetFilename);
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            // For a binary already read, its held application and component
                            // manifests are added again. Duplicates are skipped by comparing the
                            // ingredient's PackageName with each listed manifest's
                            // PackageRelativeFilename.
                            if (ingredient.application_Manifest != null)
                            {
                                bool found = false;
                                foreach (var v in this.AnalyzedRegistrationFreeComs.ApplicationManifests)
                                {
                                    if (ingredient.PackageName == v.PackageRelativeFilename)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    this.AnalyzedRegistrationFreeComs.ApplicationManifests.Add(ingredient.application_Manifest);
                                }
                            }
                            if (ingredient.component_Manifest != null)
                            {
                                bool found = false;
                                foreach (var v in this.AnalyzedRegistrationFreeComs.ComponentManifests)
                                {
                                    if (ingredient.PackageName == v.PackageRelativeFilename)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    this.AnalyzedRegistrationFreeComs.ComponentManifests.Add(ingredient.component_Manifest);
                                }
                            }
                        }
                    }





                }
                catch (Exception e)
                {
                    // A failure for one ingredient is logged as info, and collection goes on with
                    // the next ingredient.
                    ZalsaTia.ZalsaTia_PROVIDER.EventWriteOtherInfo(ingredient.PackageName, "Analyzing file for RegistrationFreeCom" + e.Message);
                }
            }


            if (this.AnalyzedRegistrationFreeComs.ComponentManifests.Count > 0)
            {

                foreach (Component_Manifest component_Manifest in this.AnalyzedRegistrationFreeComs.ComponentManifests)
                {

                    foreach (AssemblyFile assemblyFile in component_Manifest.AssemblyFileList)
                    {

                        foreach (AssemblyFileComClass assemblyFileComClass in assemblyFile.comclassList)
                        {
                            // A COM class without a clsid counts as found. A class with a clsid is
                            // found only when the AppX manifest has an exe server that defines
                            // that clsid. The flag is only ever set to true here, never cleared.
                            if (assemblyFileComClass.clsid != null)
                            {
                                Com_ExeServer com_ExeServer = IPackage.IPackage.FindComExeServerByClsidDefinition(_Current_AppXManifest.IManifestPackage, assemblyFileComClass.clsid);
                                if (com_ExeServer != null)
                                {
                                    assemblyFileComClass.found_comclass_in_appxmanifest = true;
                                }
                            }
                            else
                            {
                                assemblyFileComClass.found_comclass_in_appxmanifest = true;
                            }

                            if (!assemblyFileComClass.found_comclass_in_appxmanifest)
                            {
                                result = true;
                            }
                        }

                        foreach (AssemblyFileTypelib assemblyFileTypelib in assemblyFile.typelibList)
                        {
                            // A typelib without a tlbid counts as found. A typelib with a tlbid is
                            // not looked up here, so it counts as found only if its flag was
                            // already true; otherwise it makes the result true.
                            if (assemblyFileTypelib.tlbid == null)
                            {
                                assemblyFileTypelib.found_typelib_in_appxmanifest = true;
                            }

                            if (!assemblyFileTypelib.found_typelib_in_appxmanifest)
                            {
                                result = true;
                            }
                        }
                    }

                    foreach (AssemblyFileComInterfaceProxyStubClass assemblyFileComInterfaceProxyStubClass in component_Manifest.cominterfaceproxystubclassList)
                    {
                        // A proxy stub's Iid is looked up among the manifest's surrogate servers
                        // by clsid definition. A stub with no Iid counts as found.
                        if (assemblyFileComInterfaceProxyStubClass.Iid != null)
                        {
                            Com_ProxyStub com_ProxyStub = IPackage.IPackage.FindComSurrogateByClsidDefinition(_Current_AppXManifest.IManifestPackage, assemblyFileComInterfaceProxyStubClass.Iid);
                            if (com_ProxyStub != null)
                            {
                                assemblyFileComInterfaceProxyStubClass.found_proxystub_in_appxmanifest = true;
                            }
                        }
                        else
                        {
                            assemblyFileComInterfaceProxyStubClass.found_proxystub_in_appxmanifest = true;
                        }

                        if (!assemblyFileComInterfaceProxyStubClass.found_proxystub_in_appxmanifest)
                        {
                            result = true;
                        }
                    }

                    foreach (AssemblyFileComInterfaceExternalProxyStubClass assemblyFileComInterfaceExternalProxyStubClass in component_Manifest.cominterfaceexternalproxystubclassList)
                    {
                        // External proxy stubs follow the same rule as the proxy stubs above: a
                        // missing Iid counts as found, and otherwise a surrogate server must
                        // define it.
                        if (assemblyFileComInterfaceExternalProxyStubClass.Iid != null)
                        {
                            Com_ProxyStub com_ProxyStub = IPackage.IPackage.FindComSurrogateByClsidDefinition(_Current_AppXManifest.IManifestPackage, assemblyFileComInterfaceExternalProxyStubClass.Iid);
                            if (com_ProxyStub != null)
                            {
                                assemblyFileComInterfaceExternalProxyStubClass.found_proxystub_in_appxmanifest = true;
                            }
                        }
                        else
                        {
                            assemblyFileComInterfaceExternalProxyStubClass.found_proxystub_in_appxmanifest = true;
                        }

                        if (!assemblyFileComInterfaceExternalProxyStubClass.found_proxystub_in_appxmanifest)
                        {
                            result = true;
                        }

                    }

                }
            }

            // True means at least one COM class, typelib or proxy stub in a component manifest is
            // still unresolved in the AppX manifest.
            return result;
        }

        /// <summary>
        /// Decides whether the package carries an app installer that sets an update source or
        /// update settings. It may raise an optional issue when the manifest references an app
        /// installer, and an unfixable issue when update behaviour is detected. Both issues can be
        /// raised in the same call.
        /// </summary>
        private void Analyze_InternalAppInstaller(AppXManifest currentAppXManifest, InternalAppInstaller internalAppInstaller)
        {
            try
            {
                // Without manifest properties, nothing is analyzed and no issue is raised.
                if (currentAppXManifest.IManifestPackage.man_Properties != null)
                {
                    bool AnalyzedAsBad  = false;
                    bool IsPresentInManifest = false;

                    // The analyzed object is built from the manifest properties and the full
                    // ingredient list, and it reports both whether the manifest references an
                    // installer and whether the file is present.
                    AnalyzedInternalAppInstaller analyzedInternalAppInstaller = new AnalyzedInternalAppInstaller(currentAppXManifest.IManifestPackage.man_Properties, _Ingredients.IngredientList);
                    if (analyzedInternalAppInstaller != null)
                    {
                        if (analyzedInternalAppInstaller.IsPresentInManifest) IsPresentInManifest = true;
                        if (analyzedInternalAppInstaller.FileIsPresent)
                        {
                            // A present installer file that has a non-empty UpdateURI or
                            // AppInstallerUri is treated as having an updater.
                            if ((analyzedInternalAppInstaller.UpdateURI != null && analyzedInternalAppInstaller.UpdateURI.Length > 0) ||
                                (analyzedInternalAppInstaller.AppInstallerUri != null && analyzedInternalAppInstaller.AppInstallerUri.Length > 0))
                            {
                                AnalyzedAsBad = true;
                            }
                        }
                    }

                    // The separately parsed installer is consulted only when the URI check did not
                    // already flag it. Its settings are then copied onto the analyzed object for
                    // display.
                    if (internalAppInstaller != null)
                    {
                        if (AnalyzedAsBad == false)
                        {
                            if (analyzedInternalAppInstaller.IsPresentInManifest) internalAppInstaller.IsReferencedInManifest = true;

                            if (AnalyzedAsBad == false)
                            {
                                // Here the result comes from whether the parsed installer has
                                // update settings, so an installer without them leaves
                                // AnalyzedAsBad false.
                                AnalyzedAsBad = internalAppInstaller.iAppInstaller.GetHasUpdateSettings;
                                analyzedInternalAppInstaller.RelativePath = internalAppInstaller.Ingredient.PackageName;
                                if (internalAppInstaller.iAppInstaller.UpdateSettingsElement != null)
                                {
                                    analyzedInternalAppInstaller.AppInstallerUri = internalAppInstaller.iAppInstaller.Uri;
                                    // AutomaticBackgroundTask is true only when that element
                                    // exists. ForceUpdateFromAnyVersion is set to "true" only when
                                    // its element exists and is otherwise left as it was.
                                    // UpdateHours is copied only when an OnLaunch element exists.
                                    analyzedInternalAppInstaller.AutomaticBackgroundTask = internalAppInstaller.iAppInstaller.UpdateSettingsElement.s4_AutomaticBackgroundTaskElement == null ? false : true;
                                    if (internalAppInstaller.iAppInstaller.UpdateSettingsElement.s4_ForceUpdateFromAnyVersionElement != null) analyzedInternalAppInstaller.ForceUpdateFromAnyVersion = "true";
                                    if (internalAppInstaller.iAppInstaller.UpdateSettingsElement.OnLaunchElement != null) analyzedInternalAppInstaller.UpdateHours = internalAppInstaller.iAppInstaller.UpdateSettingsElement.OnLaunchElement.s4_HoursBetweenUpdateChecks;
    
                                }
                            }
                        }
                    }

                    // A manifest reference alone yields an optional, fixable issue.
                    if (IsPresentInManifest)
                    {
                        AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_HasInternalAppInstallerSetting, analyzedInternalAppInstaller);
                        analyzedIssue.IssueNotFixableAtCurrent = false;
                        OrderedAddToOptionalList(analyzedIssue);
                    }

                    if (AnalyzedAsBad)
                    {
                        AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_HasInternalAppInstallerFile, analyzedInternalAppInstaller);
                        analyzedIssue.IssueNotFixableAtCurrent = true;
                        // The reason text depends on whether the optional issue above was also
                        // raised, because that issue is the one that offers removing the updater.
                        if (IsPresentInManifest)
                        {
                            analyzedIssue.WhyIssueNotFixable = "Use fixup in the Optional list to remove any updater.";
                        }
                        else
                        {
                            analyzedIssue.WhyIssueNotFixable = "No action required; this issue is informational.";
                        }
                        OrderedAddToUnfixableList(analyzedIssue);
                    }

                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing AppInstaller", e.Message);
            }
        }

        /// <summary>
        /// Raises an optional issue suggesting a package write redirection shim when no ingredient
        /// lies under the VFS AppData, Local AppData or Common AppData folders and no file
        /// redirection fixup is present. The issue is marked fixed when the manifest already
        /// declares the shim capability.
        /// </summary>
        private void Analyze_NeedFor_ModifiableApp_MutablePackageDirectories(AppXManifest currentAppXManifest)
        {
            try
            {
                bool found = false;
                foreach (Ingredient ingredient in _Ingredients.IngredientList)
                {
                    // The prefix tests are case-sensitive, and the first match ends the scan. A
                    // fixup name match sets found but lets the scan go on, which does not change
                    // the result.
                    if (ingredient.PackageName.StartsWith("VFS\\AppData") || ingredient.PackageName.StartsWith("VFS\\Local AppData") || ingredient.PackageName.StartsWith("VFS\\Common AppData"))
                    {
                        found = true;
                        break;
                    }
                    if (ingredient.PackageName.Contains("FileRedirectionFixup")) found = true;
                    if (ingredient.PackageName.Contains("MFRFixup")) found = true;
                }
                if (!found)
                {
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_packageWriteRedirectionCompatibilityShim);
                    analyzedIssue.IssueNotFixableAtCurrent = false;
                    if (currentAppXManifest.IManifestPackage.man_Capabilities != null)
                    {
                        if (currentAppXManifest.IManifestPackage.man_Capabilities.FindCapability_packageWriteRedirectionCompatibilityShim())
                        {
                            analyzedIssue.IssueFixed = true;
                        }
                    }
                    OrderedAddToOptionalList(analyzedIssue);

                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing ModifiableApp & MultablePackageDirectories", e.Message);
            }
        }

        /// <summary>
        /// Adds an installed location virtualization issue unless the manifest already declares
        /// that extension, in which case it returns without adding any issue. When is_ilv_Candidate
        /// ends false the issue goes to the recommended list; when it ends true it goes to the
        /// optional list.
        /// </summary>
        private void Analyze_NeedFor_ILV(AppXManifest currentAppXManifest, bool? AutoOverrideIlv)
        {
            try
            {
                bool is_ilv_Candidate = true;
                bool found = false;

                if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null)
                {
                    if (currentAppXManifest.IManifestPackage.man_PackageExtensions.FindPackageExtension_InstalledLocationVirtualization())
                    {
                        found = true;
                        return;
                    }
                }
                // An override value of true skips the file scan and sends the issue to the
                // recommended list. A null or false override falls through to the scan.
                if (AutoOverrideIlv.GetValueOrDefault())
                {
                    is_ilv_Candidate = false;
                }
                else
                {
                    foreach (Ingredient ingredient in _Ingredients.IngredientList)
                    {
                        // Any ingredient whose lowercased name contains ".exe.config" clears the
                        // candidate flag. For example, "App.exe.config" would send the issue to
                        // the recommended list.
                        if (ingredient.PackageName.ToLower().Contains(".exe.config"))
                        {
                            is_ilv_Candidate = false;
                        }
                    }
                    if (!is_ilv_Candidate)
                    {
                        // A FileRedirectionFixup or MFRFixup ingredient sets the flag back to
                        // true, which moves the issue back to the optional list.
                        foreach (Ingredient ingredient in _Ingredients.IngredientList)
                        {
                            if (ingredient.PackageName.Contains("FileRedirectionFixup")) is_ilv_Candidate = true;
                            if (ingredient.PackageName.Contains("MFRFixup")) is_ilv_Candidate = true;
                        }
                    }
                }
                if (!is_ilv_Candidate)
                {
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_InstalledLocationVirtualization);
                    analyzedIssue.IssueNotFixableAtCurrent = false;
                    OrderedAddToRecommendedList(analyzedIssue);
                    if (found) analyzedIssue.IssueFixed = true;
                }
                else
                {
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_InstalledLocationVirtualization);
                    analyzedIssue.IssueNotFixableAtCurrent = false;
                    OrderedAddToOptionalList(analyzedIssue);
                    if (found) analyzedIssue.IssueFixed = true;
                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing InstalledLocationVirtualization", e.Message);
            }
        }

        /// <summary>
        /// Builds a new AnalyzedWriteVirtualizationState from the manifest's capabilities,
        /// namespace declarations and properties. For each of the file and registry exclusion
        /// elements that the manifest lacks, it adds an issue. The two auto-fix flags choose
        /// whether each issue goes to the recommended or the optional list.
        /// </summary>
        private void Analyze_NeedFor_WriteVirtualizations(AppXManifest currentAppXManifest, bool AutoFixFileSystemWriteVirtualization, bool AutoFixRegistryWriteVirtualization)
        {
            try
            {
                // A new state object is created on every call, so exclusions from an earlier
                // manifest do not carry over.
                AnalyzedWriteVirtualizationState = new AnalyzedWriteVirtualization();

                if (currentAppXManifest.IManifestPackage.man_Capabilities != null)
                    AnalyzedWriteVirtualizationState.UnvirtualizedResourcesCapabilityInManifest = currentAppXManifest.IManifestPackage.man_Capabilities.FindCapability_packageUnvirtualizedResources();

                // SchemaReferenceInManifest is set when the manifest declares a namespace with the
                // short reference "virtualization".
                if (currentAppXManifest.IManifestPackage.NameSpaceDefinitions.FindShortRef("virtualization") != null) AnalyzedWriteVirtualizationState.SchemaReferenceInManifest = true;

                if (currentAppXManifest.IManifestPackage.man_Properties != null)
                {
                    // The Desktop6 flag is true only when the property is exactly "disabled",
                    // compared case-sensitively. A missing property or any other value gives
                    // false.
                    if (currentAppXManifest.IManifestPackage.man_Properties.Desktop6_FileSystemWriteVirtualization != null)
                    {
                        if (currentAppXManifest.IManifestPackage.man_Properties.Desktop6_FileSystemWriteVirtualization.Equals("disabled"))
                        {
                            AnalyzedWriteVirtualizationState.Desktop6_FileSystemWriteVirtualization = true;
                        }
                        else
                        {
                            AnalyzedWriteVirtualizationState.Desktop6_FileSystemWriteVirtualization = false;
                        }
                    }
                    else
                    {
                        AnalyzedWriteVirtualizationState.Desktop6_FileSystemWriteVirtualization = false;
                    }
                    if (currentAppXManifest.IManifestPackage.man_Properties.Desktop6_RegistryWriteVirtualization != null)
                    {
                        if (currentAppXManifest.IManifestPackage.man_Properties.Desktop6_RegistryWriteVirtualization.Equals("disabled"))
                        {
                            AnalyzedWriteVirtualizationState.Desktop6_RegistryWriteVirtualization = true;
                        }
                        else
                        {
                            AnalyzedWriteVirtualizationState.Desktop6_RegistryWriteVirtualization = false;
                        }
                    }
                    else
                    {
                        AnalyzedWriteVirtualizationState.Desktop6_RegistryWriteVirtualization = false;
                    }

                    // The presence of the element alone sets FileExclusionElementInManifest, even
                    // when it lists no directories. Each excluded directory's text is then
                    // appended in manifest order.
                    if (currentAppXManifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization != null)
                    {
                        AnalyzedWriteVirtualizationState.FileExclusionElementInManifest = true;
                        if (currentAppXManifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories != null)
                        {
                            if (currentAppXManifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories.ExcludedDirectoryList != null)
                            {
                                foreach (ExcludedDirectory excludedDirectory in currentAppXManifest.IManifestPackage.man_Properties.Virtualization_FileSystemWriteVirtualization.ExcludedDirectories.ExcludedDirectoryList)
                                {
                                    AnalyzedWriteVirtualizationState.FileExclusionList.Add(excludedDirectory.ValueAsText);
                                }

                            }
                        }

                    }
                    if (currentAppXManifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization != null)
                    {
                        // The registry side mirrors the file side: the presence of the element
                        // sets the flag, and each excluded key's text is appended.
                        AnalyzedWriteVirtualizationState.RegistryExclusionElementInManifest = true;
                        if (currentAppXManifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys != null)
                        {
                            if (currentAppXManifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys.ExcludedKeyList != null)
                            {
                                foreach (ExcludedKey excludedKey in currentAppXManifest.IManifestPackage.man_Properties.Virtualization_RegistryWriteVirtualization.ExcludedKeys.ExcludedKeyList)
                                {
                                    AnalyzedWriteVirtualizationState.RegistryExclusionList.Add(excludedKey.ValueAsText);
                                }

                            }
                        }
                    }
                }



                // The issue is raised only when the exclusion element is missing. Both issues
                // share the same state object, so they show the same findings.
                if (!AnalyzedWriteVirtualizationState.FileExclusionElementInManifest)
                {
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddFileSystemWriteVirtualization, AnalyzedWriteVirtualizationState);
                    analyzedIssue.IssueNotFixableAtCurrent = false;
                    if (AutoFixFileSystemWriteVirtualization)
                    {
                        OrderedAddToRecommendedList(analyzedIssue);
                    }
                    else
                    {
                        OrderedAddToOptionalList(analyzedIssue);
                    }
                }

                if (!AnalyzedWriteVirtualizationState.RegistryExclusionElementInManifest)
                {
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddRegistryWriteVirtualization, AnalyzedWriteVirtualizationState); ;
                    analyzedIssue.IssueNotFixableAtCurrent = false;
                    if (AutoFixRegistryWriteVirtualization)
                    {
                        OrderedAddToRecommendedList(analyzedIssue);
                    }
                    else
                    {
                        OrderedAddToOptionalList(analyzedIssue);
                    }
                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing WriteVirtualization", e.Message);
            }
        }

        /// <summary>
        /// When a squirrel.exe ingredient exists, it pairs each potential entry point with another
        /// ingredient of the same file name, chosen through SquirrelLatestVersion. It then records
        /// the pairs where the entry exe and the replacement differ and the PSF JSON either has no
        /// configuration or does not already target the replacement. One Squirrel issue is always
        /// added once Squirrel is found; it is marked fixed when nothing was recorded.
        /// </summary>
        private void Analyze_Squirrel(PsfJson.PsfJson currentJson)
        {
            try 
            {
                List<AnalyzedSquirrel_Data> squirrelData = new List<AnalyzedSquirrel_Data>();
                string squirrelfullpath = null;
                foreach (Ingredient ingredient in _Ingredients.IngredientList)
                {
                    // The first ingredient whose lowercased name contains "squirrel.exe" is used.
                    // For example, "app\\Update\\Squirrel.exe" matches. Without a match, no
                    // Squirrel issue is raised.
                    if (ingredient.PackageName.ToLower().Contains(@"squirrel.exe"))
                    {
                       squirrelfullpath = ingredient.PackageName;
                        break;
                    }
                }

                if (squirrelfullpath != null)
                {
    

                    foreach (AnalyzedPotentialEntryPoints aep in AnalyzedPotentialEntryPointsList)
                    {
                        AnalyzedSquirrel_Data data = new AnalyzedSquirrel_Data();
                        data.PathToSquirrel = squirrelfullpath;
                        data.Entry_Exe_Path = aep.Filepath;

                        string entryfilename = aep.Filepath;
                        // The substring keeps the leading backslash. "app-1.0\\Foo.exe" becomes
                        // "\\Foo.exe", which matches "app-2.0\\Foo.exe" but not "app\\BarFoo.exe".
                        // A path without a backslash is used whole.
                        if (aep.Filepath.Contains('\\')) entryfilename = aep.Filepath.Substring(aep.Filepath.LastIndexOf('\\'));
                        foreach (Ingredient ingredient in _Ingredients.IngredientList)
                        {
                            // The EndsWith test is case-sensitive, so a file name that differs
                            // only in case is not treated as the same file.
                            if (ingredient.PackageName.EndsWith(entryfilename))
                            {
                                data.aep = aep;
                                // The entry point's own file, matched case-insensitively, is
                                // passed to SquirrelLatestVersion together with the current
                                // replacement. The first other match becomes the replacement
                                // directly, and later matches are passed to SquirrelLatestVersion
                                // as well.
                                if (ingredient.PackageName.Equals(aep.Filepath, StringComparison.OrdinalIgnoreCase))
                                {
                                    data.Replacement_Exe_Path = SquirrelLatestVersion(ingredient.PackageName, data.Replacement_Exe_Path);
                                }
                                else if (data.Replacement_Exe_Path == null)
                                {
                                    data.Replacement_Exe_Path = ingredient.PackageName;
                                }
                                else
                                {
                                    data.Replacement_Exe_Path = SquirrelLatestVersion(ingredient.PackageName, data.Replacement_Exe_Path);

                                }
                            }
                        }

                        // A pair is kept only when the chosen replacement differs from the entry
                        // path, compared case-insensitively.
                        if ((data.Replacement_Exe_Path != null) && !data.Entry_Exe_Path.Equals(data.Replacement_Exe_Path, StringComparison.OrdinalIgnoreCase))
                        {
                           // Without a PSF JSON every pair is kept. With one, a pair is kept as
                           // still needing a fix when an application targets the entry exe, kept
                           // as fixed when an application targets the replacement, and dropped
                           // when neither is targeted.
                           if (currentJson == null)
                            {
                                squirrelData.Add(data);
                            }
                            else
                            {
                                JConfig_Application json_Application = currentJson.FindApplicationByTargetProcessName(data.Entry_Exe_Path);
                                if (json_Application != null) 
                                {
                                    data.Json_Application = json_Application.id;
                                    squirrelData.Add(data);
                                }
                                else
                                {
                                    json_Application = currentJson.FindApplicationByTargetProcessName(data.Replacement_Exe_Path);
                                    if (json_Application != null)
                                    {
                                        data.Fixed = true;
                                        squirrelData.Add(data);
                                    }
                                }
                            }
                        }

                    }


                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_Squirrel, squirrelData);
                    // An empty list means every entry point already uses its replacement or has
                    // none, so the issue is added as already fixed.
                    if (squirrelData.Count == 0) analyzedIssue.IssueFixed = true;
                    OrderedAddToRecommendedList(analyzedIssue);
                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Squirrel", e.Message);
            }
        }

    }
}
