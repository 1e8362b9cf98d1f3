/*
 * Repairs analyzed COM issues in a package being repackaged by adding entries to its AppX manifest
 * and its list of ingredients. Each Process method takes one analyzed issue, skips it once it is
 * marked fixed, and writes every change it makes under an XML element of the analysis report. The
 * two CLSID issue handlers walk the issue's CLSID list and pass each entry to a managed or an
 * unmanaged per-CLSID method. The managed external-server method builds a Com4 windows.comServer
 * entry with its class, categories, type library and ProgIds. The remediation handler and the
 * external-server method then ask the manifest's namespace definitions for the namespaces their
 * additions used.
 */
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;
using System.IO;
using System.Xml;
using Com = RepackageMsix.IPackage.Com;
using Com4 = RepackageMsix.IPackage.Com4;
using IPackage = RepackageMsix.IPackage;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UC_AnalyzedIssues.xaml
    /// </summary>
    public partial class UC_AnalyzedIssues : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Sets a TypelibRef on the given manifest interface, taken from the forwarded interface's
        /// registry key. It needs that key, a TypeLib subkey under it, and a non-null default value
        /// on that subkey. If any of these is missing, nothing changes and the method returns
        /// false. It returns true only after the reference is set and a detail line is added under
        /// el_fix.
        /// </summary>
        private bool AddForwardedInterfaceRef(AnalyzedComInterface analCI, Com.Interface UseComIf, XmlElement el_fix)
        {
            bool rs = false;
            // The normalized interface GUID is used only in the report text below.
            string ComIfGuid = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(analCI.InterfaceGuid);
            if (analCI.ForwardIfVRegKey != null)
            {
                VRegKey typelibKey = analCI.ForwardIfVRegKey.FindSubkey("TypeLib");
                if (typelibKey != null)
                {
                    string TypelibGuid = typelibKey.DefaultValueString;
                    if (TypelibGuid != null)
                    {
                        //Get the version
                        string ver = analCI.Version;
                        // The analyzed interface's own version comes first. The TypeLib key's
                        // Version item is read only when that version is null. If neither exists,
                        // ver stays null and the reference gets a null VersionNumber.
                        if (ver == null)
                        {
                            VRegItem versVri = typelibKey.FindSubItem("Version");
                            if (versVri != null)
                            {
                                // The registry item holds raw data, so it is turned into a string
                                // before it is used as the version number.
                                ver = StaticClass.Reg_DataArrayToString(versVri.Data);
                            }
                        }

                        string tl = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(TypelibGuid);
                        Com.TypelibRef tlRef = new Com.TypelibRef(null)
                        {
                            Id = tl,
                            VersionNumber = ver
                        };
                        // This replaces any TypelibRef the interface already had.
                        UseComIf.TypelibRef = tlRef;
                        rs = true;
                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com.TypeLibRef " + tl + " to Interface " + ComIfGuid);
                    }
                }
            }
            return rs;
        }



        /// <summary>
        /// Turns a registry-style file path into a VFS-relative package path. If no ingredient has
        /// exactly that package name, FindIngredientByPackageNameNoFolder is tried, and when it
        /// finds one, that ingredient's PackageName is returned instead. Otherwise the converted
        /// path is returned even when no ingredient matches it.
        /// </summary>
        private string UpdateClsIdFilePath(string inputPath)
        {
            string tpath = RepackageMsix.Statics.StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(inputPath);
            if (this.Current_RepackageMsix.ingredients.FindIngredientByPackageName(tpath) == null)
            {
                Ingredient ing = this.Current_RepackageMsix.ingredients.FindIngredientByPackageNameNoFolder(tpath);
                if (ing != null)
                {
                    tpath = ing.PackageName;
                }

            }
            return tpath;
        }

        /// <summary>
        /// Adds msvbvm60.dll from this machine's 32-bit system folder to the package at
        /// VFS\SystemX86, unless an ingredient with that package name already exists. The method
        /// always returns true. The issue is marked fixed only when the source DLL exists on this
        /// machine, so a missing DLL leaves the issue open for a later call.
        /// </summary>
        private bool ProcessVB6DllNeededForCOMRegistrations(AnalyzedIssue boundItem)
        {

            bool retval = true;

            if (!boundItem.IssueFixed)
            {
                // Environment.SpecialFolder.SystemX86 is the 32-bit system folder: SysWOW64 on
                // 64-bit Windows and System32 on 32-bit Windows.
                FileInfo fi = new FileInfo(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "msvbvm60.dll"));
                if (fi.Exists)
                {
                    Ingredient ing = this.Current_RepackageMsix.ingredients.FindIngredientByPackageName(@"VFS\SystemX86\msvbvm60.dll");
                    if (ing == null)
                    {
                        // The copy goes under the temp folder at the same relative path as its
                        // package name, so the staged file and the ingredient name match.
                        string destfile = this.Current_RepackageMsix.GetTempFolder() + @"\VFS\SystemX86\msvbvm60.dll";
                        // Overwrite is on, so a copy left over from an earlier run does not make
                        // CopyTo throw.
                        fi.CopyTo(destfile, true);
                        ing = new Ingredient(destfile, @"VFS\SystemX86\msvbvm60.dll");
                        // The size is read from the source file, which has the same length as the
                        // copy just made.
                        ing.UncompressedSize = (uint)fi.Length;
                        this.Current_RepackageMsix.ingredients.AddToList(ing);

                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("VB6DllNeededForCOMRegistrations", "Added msvbvm60.dll to the package ingredients.");
                    }
                    // The issue counts as fixed both when the DLL was just added and when it was
                    // already an ingredient.
                    boundItem.IssueFixed = true;
                }

            }

            return retval;
        }

        /// <summary>
        /// Handles issues of type ComClsidNeedingManifestRegistration. Each CLSID in the fixable
        /// list goes to one of three methods: managed with an external server, managed in-process,
        /// or unmanaged. A failing CLSID sets the result to false and records a reason on the
        /// issue, but the loop goes on, and a later failure overwrites WhyIssueNotFixable. The
        /// issue is marked fixed once the list has been walked, even if some entries failed.
        /// </summary>
        private bool ProcessComClsidNeedingManifestRegistration(AnalyzedIssue boundItem)
        {

            bool retval = true;

            if (!boundItem.IssueFixed)
            {

                // Any other issue type falls through, returns true and changes nothing.
                if (boundItem.IssueType == AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration)
                {
                    // Caps how many CLSIDs one call handles. The check at the end of the loop
                    // breaks after the 9999th entry.
                    int iIssuesListMaxCount = 9999;
                    // With an empty list, no report element is created and the issue stays
                    // unfixed. The GUID pass below still runs.
                    if (boundItem.AnalyzedFixable_Com_Registrations_IssueList.Count > 0)
                    {
                        // A single report element groups all CLSIDs of this issue, and the
                        // per-CLSID methods add their details under it.
                        XmlElement el_multifix = this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("ComClsidAntiDisregardation", "The following COM CLSID entries were added");


                        foreach (AnalyzedClsid clsidIssue in boundItem.AnalyzedFixable_Com_Registrations_IssueList)
                        {
                            try
                            {
                                // The order of the checks matters. A managed CLSID is tested for
                                // an external server first. Only non-managed CLSIDs reach the
                                // unmanaged method.
                                if (clsidIssue.IsManaged)
                                {
                                    if (clsidIssue.isExternalServer)
                                    {
                                        if (!this.ProcessManagedComClsidNeedingExternalManifestRegistration(clsidIssue, el_multifix))
                                        {
                                            retval = false;
                                            boundItem.IssueNotFixableAtCurrent = true;
                                            boundItem.WhyIssueNotFixable = "Managed COM clsid with ExternalServer could not be processed.";
                                        }
                                    }
                                    else if (!this.ProcessManagedComClsidNeedingManifestRegistration(clsidIssue, el_multifix))
                                    {
                                        retval = false;
                                        boundItem.IssueNotFixableAtCurrent = true;
                                        boundItem.WhyIssueNotFixable = "Managed COM clsid could not be processed.";
                                    }
                                }
                                else if (!this.ProcessUnmanagedComClsidNeedingManifestRegistration(clsidIssue, el_multifix))
                                {
                                    retval = false;
                                    boundItem.IssueNotFixableAtCurrent = true;
                                    boundItem.WhyIssueNotFixable = "COM clsid could not be processed.";
                                }
                            }
                            catch (Exception ex)
                            {
                                // Only the exception message is logged. An exception does not set
                                // retval to false and does not mark the issue as not fixable.
                                ZalsaTia_PROVIDER.EventWriteOtherError("Error fixing Missing COM Registration  .", ex.Message);
                            }

                            // The counter is decremented before the comparison. It starts at 9999,
                            // reaches 9998 after the first entry, and reaches 0 after the 9999th,
                            // which ends the loop.
                            if (--iIssuesListMaxCount <= 0)
                            {
                                break;
                            }
                        }
                        boundItem.IssueFixed = true;
                    }
                    // Runs after every CLSID is processed, so any type libraries they added are
                    // included in this pass.
                    this.MakeAllGuidsLowerCase_Typelibs();
                }
            }

            return retval;

        }



        /// <summary>
        /// Handles ComClsidTypeLibNeedingAntiDisregardation issues. For each CLSID whose file is a
        /// package ingredient and whose type library is not yet defined, it adds a TypeLib to the
        /// first ComInterface of a windows.comInterface package extension. It creates
        /// PackageExtensions, the extension and that ComInterface first if they are missing. After
        /// that, every CLSID is processed as managed or unmanaged, whether or not a TypeLib was
        /// added.
        /// </summary>
        private bool ProcessComClsidNeedingManifestRegistrationRemediation(AnalyzedIssue boundItem)
        {

            bool retval = true;
            // Set when a Com type library entry is added, and passed to AddNamespaceIf_Com at the
            // end of the method.
            bool needsNameSpaceP81 = false;

            if (!boundItem.IssueFixed)
            {

                // Other issue types skip the loop but still reach the GUID pass and the namespace
                // call, with the flag false.
                if (boundItem.IssueType == AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation)
                {

                    // The report element is created before the loop, so it exists even when the
                    // list is empty.
                    XmlElement el_multifix = this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("ComClsidAndTypeLibAntiDisregardation", "The following COM CLSID and TypeLib entries were added");
                    foreach (AnalyzedClsid clsidIssue in boundItem.AnalyzedFixable_Com_And_ProgId_AntiDisRegardation_IssueList)
                    {
                        try
                        {
                            bool bFileExists = false;
                            // Ingredients are keyed by package name, so the registry file path is
                            // converted to VFS-relative form before the lookup.
                            if (this.Current_RepackageMsix.ingredients.FindIngredientByPackageName(RepackageMsix.Statics.StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(RepackageMsix.Statics.StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(clsidIssue.GetFilePath))) != null)
                            {
                                bFileExists = true;
                            }
                            if (bFileExists)
                            {
                                //Is there a typelib key?
                                if (!this.Current_RepackageMsix.appxmanifest.IManifestPackage.IsTypelibDefined(clsidIssue.typelib))
                                {
                                    // The manifest may have no package-level extensions yet, so
                                    // the container is created before an extension is searched
                                    // for.
                                    if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                                    {
                                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix, "AppXManifest", "Added Package Extensions element to the AppXManifest.");
                                    }

                                    Com.PackageExtension packageExtension = null;
                                    // Only the first windows.comInterface extension is used. The
                                    // search stops there.
                                    foreach (Com.PackageExtension pe in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                                    {
                                        if (pe.Category.Equals("windows.comInterface"))
                                        {
                                            packageExtension = pe;
                                            break;
                                        }
                                    }
                                    if (packageExtension == null)
                                    {
                                        needsNameSpaceP81 = true;
                                        packageExtension = new Com.PackageExtension(null);
                                        packageExtension.Category = "windows.comInterface";
                                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com.Add(packageExtension);
                                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix, "AppXManifest", "Added Com Extension for comInterface to the AppXManifest.");
                                        needsNameSpaceP81 = true;
                                    }
                                    // The TypeLib is always added to ComInterfaces[0], so one is
                                    // created when the list is empty.
                                    if (packageExtension.ComInterfaces.Count == 0)
                                    {
                                        needsNameSpaceP81 = true;
                                        packageExtension.ComInterfaces.Add(new Com.ComInterface(null));
                                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix, "AppXManifest", "Added Com.ComInterface to the AppXManifest.");
                                    }


                                    needsNameSpaceP81 = true;
                                    Com.TypeLib tl = new Com.TypeLib(null);
                                    tl.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                                    Com.ComTypeLibVersion comtlv = new Com.ComTypeLibVersion(null);
                                    // The version is always "1.0" here. No registry version is
                                    // read in this path.
                                    comtlv.VersionNumber = "1.0";
                                    comtlv.Win32Path = new Com.TypelibPath(null);
                                    // The Win32 and Win64 paths are both set to the CLSID's own
                                    // file.
                                    comtlv.Win32Path.Path = RepackageMsix.Statics.StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(clsidIssue.GetFilePath);
                                    comtlv.Win64Path = new Com.TypelibPath(null);
                                    comtlv.Win64Path.Path = RepackageMsix.Statics.StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(clsidIssue.GetFilePath);
                                    tl.ComVersionList.Add(comtlv);
                                    packageExtension.ComInterfaces[0].SortedAddToTypeLibList(tl);
                                    this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix, "AppXManifest", "Added Com.TypeLib " + tl.Id + " to the AppXManifest.");
                                    // Two cleanups follow, each given the GUID in a different
                                    // form. The extension cleanup gets the normalized id. The
                                    // other cleanup gets the GUID with only its braces removed and
                                    // its case kept.
                                    this.FindRemoveTypeLibCommentFromExtension(this.Current_RepackageMsix.appxmanifest, tl.Id);
                                    RemoveCommentWithThisTypeLibGuid(clsidIssue.typelib.Replace("{", "").Replace("}", ""));
                                }
                            }
                            // Unlike the handler above, this path has no external-server branch.
                            // Every managed CLSID goes to the in-process method.
                            if (clsidIssue.IsManaged)
                            {
                                if (!this.ProcessManagedComClsidNeedingManifestRegistration(clsidIssue, el_multifix))
                                {
                                    retval = false;
                                    boundItem.IssueNotFixableAtCurrent = true;
                                    boundItem.WhyIssueNotFixable = "Managed COM clsid could not be processed.";
                                }
                            }
                            else if (!this.ProcessUnmanagedComClsidNeedingManifestRegistration(clsidIssue, el_multifix))
                            {
                                retval = false;
                                boundItem.IssueNotFixableAtCurrent = true;
                                boundItem.WhyIssueNotFixable = "COM clsid could not be processed.";
                            }
                        }
                        catch (Exception ex)
                        {
                            ZalsaTia_PROVIDER.EventWriteOtherError("Error fixing Missing COM Registration  .", ex.Message);
                        }
                        // The issue is marked fixed after each CLSID, including ones that returned
                        // false or threw.
                        boundItem.IssueFixed = true;

                    }
                }
                // Runs for any issue that was not already fixed, whatever its type.
                this.MakeAllGuidsLowerCase_Typelibs();
            }
            // Runs even when the issue was already fixed; in that case the flag is false.
            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(this.Current_RepackageMsix, needsNameSpaceP81, this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            return retval;
        }




        /// <summary>
        /// Adds a windows.comServer ManagedInProcessServer for a managed in-process CLSID, together
        /// with its TypeLib and ProgIds, to the PSF/FTA/COM application, or to a dummy application
        /// if there is none. Only a pure in-process server, one that does not also have an exe, is
        /// handled, and returns true once its entries are added. Every other server kind returns
        /// false.
        /// </summary>
        private bool ProcessManagedComClsidNeedingExternalManifestRegistration(AnalyzedClsid clsidIssue, XmlElement el_multifix)
        {

            bool retval = false;
            // Set only when a new windows.comInterface package extension is created for the type
            // library.
            bool needsNameSpaceA13 = false;
            // Controls the AddNamespaceIf_Com4 call at the end. Almost every step of the
            // in-process branch sets it.
            bool inprocServer32Required = false;
            bool inprocServer32ModifiedRequired = false;
            bool clsidModifiedRequired = false;
            bool needsNameSpaceD7 = false;

            // el_fix stays null unless the report has an El_Fixes element. The detail calls below
            // pass it either way. Only the minimum OS note at the end checks it for null.
            XmlElement el_fix = null;


            // codebase is the CLSID's file path after SwapSystemX64ForSystem. It is used in report
            // text and as the Win32 type library path when no TypeLib registry key exists.
            string codebase = SwapSystemX64ForSystem(clsidIssue.GetFilePath);




            // The new server goes on the PSF/FTA/COM application if one is found, and on a dummy
            // application otherwise. Extensions is created when missing so the Com4 list below can
            // take additions.
            IPackage.Foundation.Application app = RepackageMsix.Statics.StaticClass.FindPsfFtaComManifestApplication(this.Current_RepackageMsix.appxmanifest.IManifestPackage);
            if (app == null)
            {
                app = this.FindOrMakeDummyApp();
            }
            if (app.Extensions == null)
            {
                app.Extensions = new ApplicationExtensions(null);
            }


            bool hasRegistryData = false;

            // Both the CLSID key and at least one implemented category are needed. This flag
            // controls only the copying of categories.
            if (clsidIssue.clsid_key != null && clsidIssue.implementedCategories != null && clsidIssue.implementedCategories.Count > 0)
            {
                hasRegistryData = true;
            }







            // Only a pure in-process server is handled. A CLSID that also has an exe, and every
            // other server kind, goes to a later branch that returns false.
            if (clsidIssue.isInProcess32 && !clsidIssue.isInProcess32WithExe)
            {

                // Each CLSID handled here gets its own report element under el_multifix.
                if (this.Current_RepackageMsix.analysis.OutputReport != null && this.Current_RepackageMsix.analysis.OutputReport.El_Fixes != null)
                {
                    el_fix = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateElement("ComClsidAntiDisregardation");
                    XmlAttribute att = this.Current_RepackageMsix.analysis.OutputReport.El_Fixes.OwnerDocument.CreateAttribute("Info");
                    att.Value = "The following COM Managed CLSID entry was added with ExternalServer";
                    el_fix.Attributes.Append(att);
                    el_multifix.AppendChild(el_fix);
                }
                //Need to add an Application Extension for ManagedServer

                inprocServer32Required = true;

                string ClsId = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.clsid_guid);




                //Does application extension exist already?
                Com4.ApplicationExtension appext = null;
                // Looks up an existing ComServer for the CLSID. If no managed server exists, this
                // is replaced by a new ComServer below. Either way, c4s is what the ProgId steps
                // use.
                Com4.ComServer c4s = this.Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4ServerWithClsid(ClsId);

                //Does the ComServer App Extension Element already exist for the ClsdId?
                Com4.ManagedInProcessServer c4mis = this.Current_RepackageMsix.appxmanifest.IManifestPackage.FindCom4ManagedInprocessServerWithClsid(ClsId);
                //Does the TypeLib element exist for the ClsdId?
                bool isTypeLibFound = false;
                // With no type library GUID, isTypeLibFound stays false, and the later check also
                // needs a non-null typelib.
                if (clsidIssue.typelib != null)
                {
                    isTypeLibFound = this.Current_RepackageMsix.appxmanifest.IManifestPackage.IsTypelibDefined(clsidIssue.typelib);
                }

                // When a managed server for this CLSID already exists, no extension or type
                // library is added. Only the codebase and ProgId checks below run.
                if (c4mis == null)
                {
                    //Create a new Managed server
                    inprocServer32Required = true;

                    // Each new CLSID gets its own windows.comServer application extension holding
                    // one ComServer.
                    appext = new Com4.ApplicationExtension(null);
                    appext.Category = "windows.comServer";
                    c4s = new Com4.ComServer(null);
                    this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com4 extension for windows.ComServer.");

                    c4mis = new Com4.ManagedInProcessServer(null);
                    c4mis.Assembly = clsidIssue.managedAssembly;
                    c4mis.RuntimeVersion = clsidIssue.managedRuntimeVersion;

                    Com4.ManagedInProcessServerClass misClass = new Com4.ManagedInProcessServerClass(null);
                    misClass.Id = ClsId;
                    misClass.ThreadingModel = clsidIssue.threadingModel;


                    if (clsidIssue.typelibKey != null)
                    {
                        Com4.TypeLib tl = new Com4.TypeLib(null);
                        tl.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                    }
                    else if (clsidIssue.typelib != null)
                    {
                        Com4.TypeLib tl = new Com4.TypeLib(null);
                        tl.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                    }


                    if (hasRegistryData)
                    {
                        // Category GUIDs are normalized, and the categories collection is created
                        // on the first category.
                        foreach (AnalyzedImplementedCategory aic in clsidIssue.implementedCategories)
                        {
                            string catid = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(aic.Category);
                            Com4.ImplementedCategory catadd = new Com4.ImplementedCategory(null);
                            catadd.Id = catid;
                            if (misClass.implementedCategories == null)
                            {
                                misClass.implementedCategories = new Com4.ImplementedCategories(null);
                            }
                            misClass.implementedCategories.ImplementedCategoryList.Add(catadd);
                        }
                    }




                    misClass.DisplayName = clsidIssue.display_name;
                    misClass.ImplementationClass = clsidIssue.managedClass;
                    // The new objects are linked from the inside out, class to server to ComServer
                    // to extension, and only then attached to the application.
                    c4mis.ClassList.Add(misClass);
                    c4s.ManagedInProcessServerList.Add(c4mis);
                    this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com4.ManagedInprocServer for ClsId " + ClsId);
                    appext.ComServerList.Add(c4s);
                    app.Extensions.Com4_ApplicationExtensionList.Add(appext);
                    inprocServer32Required = true;
                    clsidIssue.ManifestApplicationExtDefined = true;

                    // A package-level type library is added only when the CLSID names one and the
                    // manifest does not already define it.
                    if (!isTypeLibFound && clsidIssue.typelib != null)
                    {
                        if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                        {
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                            this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Package-level extensions element to AppXManifest");
                        }


                        //Find the comInterface element in the ExtensionList_Com
                        Com.PackageExtension packageExtension = null;
                        // As in the remediation handler, the first windows.comInterface extension
                        // is reused, and its first ComInterface receives the TypeLib.
                        foreach (Com.PackageExtension pe in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                        {
                            if (pe.Category.Equals("windows.comInterface"))
                            {
                                packageExtension = pe;
                                break;
                            }
                        }
                        if (packageExtension == null)
                        {
                            packageExtension = new Com.PackageExtension(null);
                            packageExtension.Category = "windows.comInterface";
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com.Add(packageExtension);
                            needsNameSpaceA13 = true;
                            this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com windows.ComServer extension for typelib to " + codebase);
                        }

                        Com.ComInterface comInterface = null;
                        if (packageExtension.ComInterfaces.Count == 0)
                        {
                            comInterface = new Com.ComInterface(null);
                            packageExtension.ComInterfaces.Add(comInterface);
                            this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com.ComInterface for typelib to " + codebase);
                        }
                        else
                        {
                            comInterface = packageExtension.ComInterfaces[0];
                        }
                        Com.TypeLib tl = new Com.TypeLib(null);
                        tl.Id = RepackageMsix.Statics.StaticClass.Guid_RemoveBracketsLowerCase(clsidIssue.typelib);
                        if (clsidIssue.typelibKey != null)
                        {

                            // Each subkey of the TypeLib key is one version, named by its version
                            // number. Its children named flags or helpdir, in any case, give the
                            // flags and help folder. Any other child, such as a locale key "0",
                            // has its own Win32 and Win64 children read for paths. Those two names
                            // must match case exactly. For example, "1.0" with children "FLAGS"
                            // and "0\Win32" yields version 1.0 with a flag and a Win32 path. A
                            // child spelled "win32" would be skipped.
                            foreach (VRegKey vKey in clsidIssue.typelibKey.SubKeys)
                            {
                                Com.ComTypeLibVersion ctlv = new Com.ComTypeLibVersion(null);
                                ctlv.VersionNumber = vKey.KeyName;
                                foreach (VRegKey ver in vKey.SubKeys)
                                {
                                    if (ver.KeyName.ToLower().Equals("flags"))
                                    {
                                        ctlv.LibraryFlag = ver.DefaultValueString;
                                    }
                                    else if (ver.KeyName.ToLower().Equals("helpdir"))
                                    {
                                        ctlv.HelpDirectory = SwapSystemX64ForSystem(ver.DefaultValueString);
                                    }
                                    else
                                    {
                                        foreach (VRegKey flagsWin32 in ver.SubKeys)
                                        {
                                            if (flagsWin32.KeyName.Equals("Win32"))
                                            {
                                                Com.TypelibPath tlp = new Com.TypelibPath(null);
                                                tlp.Path = SwapSystemX64ForSystem(flagsWin32.DefaultValueString);
                                                ctlv.Win32Path = tlp;
                                            }
                                            else if (flagsWin32.KeyName.Equals("Win64"))
                                            {
                                                Com.TypelibPath tlp = new Com.TypelibPath(null);
                                                tlp.Path = SwapSystemX64ForSystem(flagsWin32.DefaultValueString);
                                                ctlv.Win64Path = tlp;
                                            }

                                        }

                                    }

                                }
                                // The display name comes from the version key's default value.
                                // LocaleId is left null, so the locale key's name is not recorded.
                                ctlv.DisplayName = vKey.DefaultValueString;
                                ctlv.LocaleId = null;
                                tl.ComVersionList.Add(ctlv);
                            }
                        }



                        else if (clsidIssue.typelib != null) //else add what can be found
                        {

                            // When there is no registry key, one version is built. Its number is
                            // "0.0" if the CLSID's version is null or empty, and only its Win32
                            // path is set, to codebase.
                            Com.ComTypeLibVersion ctlv = new Com.ComTypeLibVersion(null);
                            if (clsidIssue.version == null || clsidIssue.version.Length == 0)
                            {
                                ctlv.VersionNumber = "0.0";
                            }
                            else
                            {
                                ctlv.VersionNumber = clsidIssue.version;
                            }
                            Com.TypelibPath tlp = new Com.TypelibPath(null);
                            tlp.Path = codebase;
                            ctlv.Win32Path = tlp;

                            ctlv.DisplayName = clsidIssue.display_name;
                            ctlv.LocaleId = null;
                            tl.ComVersionList.Add(ctlv);
                        }

                        comInterface.SortedAddToTypeLibList(tl);



                        // This detail goes under el_multifix, not under this CLSID's own el_fix.
                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_multifix, "AppXManifest", "Added typelib for " + codebase);
                        this.FindRemoveTypeLibCommentFromExtension(this.Current_RepackageMsix.appxmanifest, tl.Id);
                    }

                }






                //Managed codebase needed?
                bool isCodebaseCorrect = false;
                // The comparison with managedCodebase is case-sensitive. For a server created
                // above, Assembly was set from managedAssembly, so the codebase counts as correct
                // only when the two values are equal. A mismatch only sets the Com4 flag and
                // changes no entry.
                if (c4mis != null && c4mis.Assembly != null && c4mis.Assembly.Equals(clsidIssue.managedCodebase))
                {
                    isCodebaseCorrect = true;
                }
                if (!isCodebaseCorrect)
                {
                    inprocServer32Required = true;
                }

                //ProgId
                if (clsidIssue.progId != null && !RepackageMsix.Statics.StaticClass.FindAnyComProgIdWithProgId(this.Current_RepackageMsix.appxmanifest, clsidIssue.progId))
                {
                    if (IsSupportable_ProgId(clsidIssue.progId))
                    {

                        inprocServer32Required = true;


                        // c4s is non-null when a ComServer was found or created above. Otherwise
                        // the ProgId goes to the application through AddCom4ProgId.
                        if (c4s != null)
                        {
                            if (clsidIssue.versionIndependentProgId != null)
                            {
                                // When the version-independent ProgId differs from the versioned
                                // one, both are added, and the version-independent one gets
                                // CurrentVersion pointing at the versioned one.
                                if (!clsidIssue.progId.Equals(clsidIssue.versionIndependentProgId))
                                {
                                    if (IsSupportable_ProgId(clsidIssue.versionIndependentProgId))
                                    { 

                                        // A ProgId goes directly on the server only while the
                                        // server has none. For example, with "App.Thing.1" and
                                        // "App.Thing", the server gets App.Thing first. That
                                        // raises the count to 1, so App.Thing.1 then goes through
                                        // AddCom4ProgId.
                                        if (c4s.ProgIdList.Count < 1)
                                        {
                                            Com4.ProgId progId = new Com4.ProgId(null);
                                            progId.Id = clsidIssue.versionIndependentProgId;
                                            progId.CurrentVersion = clsidIssue.progId;
                                            // The CLSID is lowercased here with its braces kept,
                                            // unlike the normalized ClsId used for the class.
                                            progId.Clsid = clsidIssue.clsid_guid.ToLower();
                                            c4s.ProgIdList.Add(progId);
                                            // A ProgId id longer than 39 characters, for example
                                            // one of 40 characters, sets the Desktop7 flag, which
                                            // leads to the namespace and minimum OS changes at the
                                            // end.
                                            if (progId.Id.Length > 39)
                                            {
                                                needsNameSpaceD7 = true;
                                            }
                                            this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com4 progid for version idependent " + progId.Id);
                                        }
                                        else if (this.AddCom4ProgId(app, clsidIssue.versionIndependentProgId, clsidIssue.clsid_guid, clsidIssue.progId))
                                        {
                                            needsNameSpaceD7 = true;
                                        }
                                    }
                                    if (IsSupportable_ProgId(clsidIssue.progId))
                                    {

                                        if (c4s.ProgIdList.Count < 1)
                                        {
                                            Com4.ProgId progId = new Com4.ProgId(null);
                                            progId.Id = clsidIssue.progId;
                                            // In this path the versioned ProgId's CurrentVersion
                                            // is set to itself. The single-ProgId paths below
                                            // leave CurrentVersion unset.
                                            progId.CurrentVersion = clsidIssue.progId;
                                            progId.Clsid = clsidIssue.clsid_guid.ToLower();
                                            c4s.ProgIdList.Add(progId);
                                            if (progId.Id.Length > 39)
                                            {
                                                needsNameSpaceD7 = true;
                                            }
                                            this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com4 progid for " + progId.Id);
                                        }
                                        else if (this.AddCom4ProgId(app, clsidIssue.progId, clsidIssue.clsid_guid, clsidIssue.progId))
                                        {
                                            needsNameSpaceD7 = true;
                                        }
                                    }


                                }
                                else
                                {
                                    if (IsSupportable_ProgId(clsidIssue.progId))
                                    {

                                        if (c4s.ProgIdList.Count < 1)
                                        {
                                            Com4.ProgId progId = new Com4.ProgId(null);
                                            progId.Id = clsidIssue.progId;
                                            progId.Clsid = clsidIssue.clsid_guid.ToLower();
                                            c4s.ProgIdList.Add(progId);
                                            if (progId.Id.Length > 39)
                                            {
                                                needsNameSpaceD7 = true;
                                            }
                                            this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com4 progid for " + progId.Id);

                                        }
                                        else if (this.AddCom4ProgId(app, clsidIssue.progId, clsidIssue.clsid_guid, clsidIssue.progId))
                                        {
                                            needsNameSpaceD7 = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (IsSupportable_ProgId(clsidIssue.progId))
                                {
                                    if (c4s.ProgIdList.Count < 1)
                                    {
                                        Com4.ProgId progId = new Com4.ProgId(null);
                                        progId.Id = clsidIssue.progId;
                                        progId.Clsid = clsidIssue.clsid_guid.ToLower();
                                        c4s.ProgIdList.Add(progId);
                                        if (progId.Id.Length > 39)
                                        {
                                            needsNameSpaceD7 = true;
                                        }
                                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Added Com4 progid for " + progId.Id);
                                    }
                                    else if (this.AddCom4ProgId(app, clsidIssue.progId, clsidIssue.clsid_guid, clsidIssue.progId))
                                    {
                                        needsNameSpaceD7 = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached when a managed server already existed but no ComServer was
                            // found for the CLSID. No current version is passed.
                            if (this.AddCom4ProgId(app, clsidIssue.progId, clsidIssue.clsid_guid, null))
                            {
                                needsNameSpaceD7 = true;
                            }
                            inprocServer32Required = true;
                        }
                        // Comments are matched by the start of the ProgId element's text, so both
                        // ProgIds' comments are cleared whichever path added them.
                        this.RemoveCommentWithThisProgIdName("<ProgId ID=\"" + clsidIssue.progId);
                        if (clsidIssue.versionIndependentProgId != null)
                        {
                            this.RemoveCommentWithThisProgIdName("<ProgId ID=\"" + clsidIssue.versionIndependentProgId);
                        }
                    }

                }
                // The pure in-process case returns true even when no ProgId was added or the
                // codebase did not match.
                retval = true;
            }
            else if (clsidIssue.isInProcess32 && clsidIssue.isInProcess32WithExe)
            {
                retval = false;
            }
            else if (clsidIssue.isInProcHandler)
            {
                retval = false;
            }
            else if (clsidIssue.isLocalServer || clsidIssue.isInProcess32WithExe)
            {
                retval = false;

            }

            else
            {
                retval = false;
            }

            // The namespace calls run on every path, including the ones that return false. Each
            // call is passed its own flag, plus the setting that may forbid changing the package's
            // minimum version. The Com5 flag is never set to true in this method; the Desktop7
            // flag is set by the ProgId paths above.
            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(this.Current_RepackageMsix, needsNameSpaceA13, this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            // The Com4 flag is set throughout the in-process branch, so that namespace is
            // requested whenever that branch ran.
            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com4(this.Current_RepackageMsix, inprocServer32Required, this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com5(this.Current_RepackageMsix, inprocServer32ModifiedRequired, this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            this.Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop7(this.Current_RepackageMsix, needsNameSpaceD7, this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);

            // Raises the package's minimum OS to 10.0.22000.0 when it is lower. This call does not
            // check CfgDoNotChangePackageMinVersion.
            if (needsNameSpaceD7)
            {
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.SetMinVersionOSAtLeast("10.0.22000.0"))
                {
                    if (el_fix != null)
                    {
                        // The note is written only when this CLSID has its own report element.
                        this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(el_fix, "AppXManifest", "Updated package min OS due to length of ProgId.");
                    }

                }
            }

            return retval;

        }






    }
}
