/*
 * Builds an XML analysis report about the package being repackaged, saves it to the base temp
 * folder and registers the saved file as an ingredient so it goes into the package.
 * Analyze_OutputReport creates a fresh document and an AnalysisReport root, then calls the section
 * builders in a fixed order, which becomes the order of child elements under the root. It then
 * attaches the root, saves and registers the file. The builders read analysis state held on this
 * partial class, such as the current manifest, the ingredient list, the virtual registry and the
 * analyzed lists. Each builder shown here catches its own failures, so a broken section does not
 * stop the report from being saved.
 */
namespace RepackageMsix.Analysis
{
    using global::RepackageMsix.Statics;
    using global::RepackageMsix.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;
    using System.Linq;
    using System.Security.Policy;
    using global::RepackageMsix.IPackage.Foundation;
    
    public partial class IAnalysis
    {
        #region Analysis Report
        /// <summary>
        /// Set from the argument of Analyze_OutputReport. Each run that builds a report replaces
        /// its Xml_Document and ReportRootElement, and its InitialDocumentCreated flag is set to
        /// true only after the file has been saved and registered.
        /// </summary>
        public RepackageMsix_OutputReport.OutputReportClass OutputReport;
        public global::RepackageMsix.IPackage.Foundation.Application FtaComManApp;

        /// <summary>
        /// Entry point for the report. IsProductLicensed is passed unchanged to the tooling
        /// section. Nothing happens when AnalysisReportFileName is null, so a null name turns the
        /// whole report off.
        /// </summary>
        public void Analyze_OutputReport(RepackageMsix_OutputReport.OutputReportClass analysisReportClass, bool IsProductLicensed)
        {
            this.OutputReport = analysisReportClass;

            if (this.OutputReport.AnalysisReportFileName != null)
            {
                // The path is BaseTempPath, a backslash and the file name. For example, a base of
                // C:\Work and a name of Report.xml give C:\Work\Report.xml. The same concatenation
                // is repeated for the save and for the ingredient, so the three expressions must
                // stay identical or the check, the write and the registration will point at
                // different files.
                FileInfo analysisReportFileName = new FileInfo(this.OutputReport.BaseTempPath + @"\" + OutputReport.AnalysisReportFileName);

                // An existing file means the report was already produced, so it is never
                // overwritten. A repeated call after a successful save returns without touching
                // the document, the ingredient list or the flag.
                if (analysisReportFileName.Exists == false)
                {
                    // The outer catch swallows failures from creating, saving or registering the
                    // report. After such a failure no ingredient is added and
                    // InitialDocumentCreated keeps whatever value it had before the call.
                    try
                    {
                        OutputReport.Xml_Document = new XmlDocument();
                        OutputReport.ReportRootElement = OutputReport.Xml_Document.CreateElement("AnalysisReport");

                        // This inner try covers reading the package identity and running the four
                        // section builders. An exception here skips every builder after the one
                        // that threw. The document is still attached and saved, with a
                        // DocumentationError element recording the message.
                        try
                        {

                            XmlAttribute xmlnsAttr = OutputReport.Xml_Document.CreateAttribute("Package");

                            // The Package attribute comes from the current manifest identity. If
                            // _Current_AppXManifest or any member on this chain is null, a
                            // NullReferenceException is thrown and the inner catch records it. The
                            // root then gets neither the Package attribute nor any section.
                            xmlnsAttr.Value = this._Current_AppXManifest.IManifestPackage.man_Identity.Name;

                            OutputReport.ReportRootElement.Attributes.Append(xmlnsAttr);

                            // The call order fixes the order of child elements under
                            // AnalysisReport: Tooling first, then InputPackage, then whatever the
                            // last two builders append. Reordering these calls reorders the saved
                            // XML.
                            Analyze_OutputReport_Tooling(OutputReport.Xml_Document, OutputReport.ReportRootElement, IsProductLicensed);
                            Analyze_OutputReport_InputPackage(OutputReport.Xml_Document, OutputReport.ReportRootElement);
                            Analyze_OutputReport_Suggestions(OutputReport.Xml_Document, OutputReport.ReportRootElement);
                            Analyze_OutputReport_InputPackage_Initial(OutputReport.Xml_Document, OutputReport.ReportRootElement);
                        }
                        catch (Exception e1)
                        {
                            // Records the failure as a DocumentationError child that carries only
                            // the exception message, so the saved report still shows why later
                            // sections are missing.
                            XmlElement exceptionRootElement = OutputReport.Xml_Document.CreateElement("DocumentationError");
                            XmlAttribute xmlnsAttr = OutputReport.Xml_Document.CreateAttribute("Message");
                            xmlnsAttr.Value = e1.Message;
                            exceptionRootElement.Attributes.Append(xmlnsAttr);

                            OutputReport.ReportRootElement.AppendChild(exceptionRootElement);
                        }

                        // The root is attached to the document only after all sections are built.
                        // XmlDocument allows nodes it created to be assembled while detached and
                        // inserted later, so the builders never need the root to be in the tree.
                        OutputReport.Xml_Document.AppendChild(OutputReport.ReportRootElement);
                        // Save writes the whole tree to the same path that was checked for
                        // existence above. If the write fails, for example because the folder
                        // cannot be written, the outer catch takes over and the steps below are
                        // skipped.
                        OutputReport.Xml_Document.Save(this.OutputReport.BaseTempPath + @"\" + this.OutputReport.AnalysisReportFileName);

                        // register the file as an Ingredient so that it will be added to the package filesystem
                        Ingredient ing = new Ingredient(this.OutputReport.BaseTempPath + @"\" + OutputReport.AnalysisReportFileName, OutputReport.AnalysisReportFileName);
                        // The report is registered only after the input package section has
                        // already read IngredientList.Count. The NumberOfFiles value written into
                        // the report therefore does not include the report file itself.
                        this._Ingredients.AddToList(ing);

                        // Set only after the save and the registration have both succeeded. Any
                        // earlier failure inside this try leaves the flag unchanged.
                        this.OutputReport.InitialDocumentCreated = true;
                    }
                    catch
                    {
                        // Analysis Report could not be Saved
                    }

                }
            }
        }

        

        /// <summary>
        /// Adds a Tooling element holding an explanatory XML comment and a Tool child with the tool
        /// name and version. The section is appended to root only as its last step, so any
        /// exception inside drops the whole section silently, with no DocumentationError entry.
        /// </summary>
        private void Analyze_OutputReport_Tooling(XmlDocument xdoc, XmlElement root, bool IsLicensed)
        {
            try
            {

                XmlElement packageInfoRootElement = xdoc.CreateElement("Tooling");
                XmlComment packageInfoRootComment = xdoc.CreateComment("Information about the tooling used to create and analyze this package.");
                packageInfoRootElement.AppendChild(packageInfoRootComment);

                // For Tooling -- where it is from and version
                XmlElement toolRootElement = xdoc.CreateElement("Tool");
                XmlAttribute toolRootAttr;
                toolRootAttr = xdoc.CreateAttribute("Name");
                toolRootAttr.Value = "ZalsaTia";
                toolRootElement.Attributes.Append(toolRootAttr);

                // The version is the ProductVersion from the file version resource of the running
                // assembly, read from disk through the assembly's Location path.
                FileVersionInfo fileVer = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                toolRootAttr = xdoc.CreateAttribute("Version");
                toolRootAttr.Value = fileVer.ProductVersion;
                toolRootElement.Attributes.Append(toolRootAttr);

                toolRootAttr = xdoc.CreateAttribute("License");
                toolRootAttr.Value = IsLicensed.ToString();

                packageInfoRootElement.AppendChild(toolRootElement);

                root.AppendChild(packageInfoRootElement);
            }
            catch
            {
                // give up
            }
        }

        /// <summary>
        /// Adds the InputPackage element. It records where the package came from and what kind of
        /// package it is, gives counts, and lists entry points, shell extensions, protocols,
        /// environment variables, services, embedded packages, event manifests and firewall rules
        /// taken from this class's analyzed lists. Everything is built on a detached element that
        /// is attached to root only at the end, so an exception anywhere replaces the whole section
        /// with a single DocumentationError.
        /// </summary>
        private void Analyze_OutputReport_InputPackage(XmlDocument xdoc, XmlElement root)
        { 
            // populates the InputPackage Node
            //   This is the InputPackage node, & is a New node in root 
            //    AnalysisReport
            try
            {

                XmlElement packageInfoRootElement = xdoc.CreateElement("InputPackage");
                XmlComment packageInfoRootComment = xdoc.CreateComment("Information about the package as input to ZalsaTia. This contains information regarding the determined intent of the original installer, as captured by the original repackging tool.");
                packageInfoRootElement.AppendChild(packageInfoRootComment);

                // Source detection attributes are independent flags, so several can be present at
                // once. For example, a package with AppVPackageSourceDetected true and a packaging
                // tool comment in its manifest gets both AppV and MicrosoftMSIXPackagingTool.
                XmlElement packageSourceRootElement = xdoc.CreateElement("PackageSourceDetermination");

                // AppVPackageSourceDetected and IsAdvancedInstallerPackageOriginally are read from
                // this class's state. They must already be set when this method runs for these
                // attributes to reflect the package.
                if (AppVPackageSourceDetected)
                {
                    XmlAttribute packageAppVRootAttr = xdoc.CreateAttribute("AppV");
                    packageAppVRootAttr.Value = "true";

                    packageSourceRootElement.Attributes.Append(packageAppVRootAttr);
                }

                if (IsAdvancedInstallerPackageOriginally)
                {
                    XmlAttribute packageAdvancedInstallerRootAttr = xdoc.CreateAttribute("AdvancedInstaller");
                    packageAdvancedInstallerRootAttr.Value = "true";

                    packageSourceRootElement.Attributes.Append(packageAdvancedInstallerRootAttr);
                }

                // Manifest comments are scanned only when a parsed manifest document exists. The
                // nested catch means a failure during the scan keeps any source flags already
                // added and lets the rest of the section continue.
                if (_Current_AppXManifest != null && _Current_AppXManifest.ManifestDocument != null)
                {
                    try
                    {

                        string msixPackagingToolComment = @"Package created by MSIX Packaging Tool";
                        string zalsaTiaComment = @"Created by ZalsaTia version ";

                        // The XPath expression //comment() selects every comment node anywhere in
                        // the manifest, in document order.
                        XmlNodeList commentList1 = _Current_AppXManifest.ManifestDocument.SelectNodes("//comment()");

                        
                        // The same attribute name can be appended once per matching comment.
                        // XmlAttributeCollection.Append replaces an existing attribute of the same
                        // name, so the element still carries a single MicrosoftMSIXPackagingTool
                        // or ZalsaTia attribute.
                        foreach (XmlComment comment in commentList1)
                        {

                            // The match is an ordinal, case-sensitive substring test on the
                            // comment text. The packaging tool phrase is tested first, so a single
                            // comment containing both phrases sets only
                            // MicrosoftMSIXPackagingTool, while separate comments can set both
                            // attributes.
                            if (comment.Value.Contains(msixPackagingToolComment))
                            {
                                XmlAttribute packageMSIXPackagingToolAttr = xdoc.CreateAttribute("MicrosoftMSIXPackagingTool");
                                packageMSIXPackagingToolAttr.Value = "true";

                                packageSourceRootElement.Attributes.Append(packageMSIXPackagingToolAttr);
                            }
                            else if(comment.Value.Contains(zalsaTiaComment))
                            {
                                XmlAttribute packageZalsaTiaAttr = xdoc.CreateAttribute("ZalsaTia");
                                packageZalsaTiaAttr.Value = "true";

                                packageSourceRootElement.Attributes.Append(packageZalsaTiaAttr);
                            }
                        }
                    }
                    catch
                    {
                        // OK just not present
                    }
                }

                // SourceNotDetected is added only when none of the checks above added an
                // attribute, so it never appears together with another source flag.
                if (!packageSourceRootElement.HasAttributes)
                {
                    XmlAttribute packageSourceNotDetectedRootAttr = xdoc.CreateAttribute("SourceNotDetected");
                    packageSourceNotDetectedRootAttr.Value = "true";

                    packageSourceRootElement.Attributes.Append(packageSourceNotDetectedRootAttr);
                }

                // Children of InputPackage are appended in this sequence:
                // PackageSourceDetermination, PackageType, PackageStatisticss, EntryPoints, and
                // then the optional sections in the order they appear below.
                packageInfoRootElement.AppendChild(packageSourceRootElement);

                XmlElement packageTypeRootElement = xdoc.CreateElement("PackageType");


                // Requires _Current_AppXManifest, its IManifestPackage and man_Properties to be
                // non-null. Otherwise the exception reaches this method's catch and the whole
                // InputPackage section is replaced by a DocumentationError.
                if (_Current_AppXManifest.IManifestPackage.man_Properties.Framework == true)
                {
                    XmlAttribute packageFrameworkRootAttr = xdoc.CreateAttribute("IsFrameworkPackage");
                    packageFrameworkRootAttr.Value = "true";

                    packageTypeRootElement.Attributes.Append(packageFrameworkRootAttr);
                }

                // The framework and modification flags are tested separately, so a package with
                // both set gets both IsFrameworkPackage and IsModificationPackage on PackageType.
                if (_Current_AppXManifest.IManifestPackage.man_Properties.ResCap6_ModificationPackage == true)
                {
                    XmlAttribute packageModiticationRootAttr = xdoc.CreateAttribute("IsModificationPackage");
                    packageModiticationRootAttr.Value = "true";

                    packageTypeRootElement.Attributes.Append(packageModiticationRootAttr);
                }

                // IsNormalPackage is the fallback, written only when neither flag above added an
                // attribute.
                if (!packageTypeRootElement.HasAttributes)
                {
                    XmlAttribute packageNormalRootAttr = xdoc.CreateAttribute("IsNormalPackage");
                    packageNormalRootAttr.Value = "true";

                    packageTypeRootElement.Attributes.Append(packageNormalRootAttr);
                }

                packageInfoRootElement.AppendChild(packageTypeRootElement);

                XmlElement packageStatisticsRootElement = xdoc.CreateElement("PackageStatisticss");

                XmlAttribute packageStatisticsRootFilesAttr = xdoc.CreateAttribute("NumberOfFiles");
                {
                    // NumberOfFiles is the number of registered ingredients at this moment, not
                    // the result of a directory scan. The report file is registered later and is
                    // not counted.
                    packageStatisticsRootFilesAttr.Value = _Ingredients.IngredientList.Count.ToString();
                    packageStatisticsRootElement.Attributes.Append(packageStatisticsRootFilesAttr);

                    XmlAttribute packageStatisticsRootRegistriesAttr = xdoc.CreateAttribute("NumberOfRegKeysAndValues");

                    if (_VRegistry != null)
                    {
                        // Adds five counters of the virtual registry. For example, 4 merge keys, 1
                        // override key, 0 deletion keys, 12 values and 2 deletion values give 19.
                        packageStatisticsRootRegistriesAttr.Value = (_VRegistry.GetCountOfMergeKeys + _VRegistry._Count_OfOverrideKeys + _VRegistry._Count_OfDeletionKeys + 
                            _VRegistry._Count_OfValues + _VRegistry._Count_OfDeletionValues).ToString();
                    }
                    else
                    {
                        // Without a virtual registry this attribute holds a sentence instead of a
                        // number. Readers of the report must not assume NumberOfRegKeysAndValues
                        // always parses as an integer.
                        packageStatisticsRootRegistriesAttr.Value = "No Virtual Registry present.";
                    }

                    packageStatisticsRootElement.Attributes.Append(packageStatisticsRootRegistriesAttr);

                    XmlAttribute packageStatisticsRootPSFInitiallyAttr = xdoc.CreateAttribute("HasPsfInitially");

                    // HasPsfInitially shows only whether a config JSON object is loaded. It says
                    // nothing about what that object contains.
                    if (_ConfigJson != null)
                    {
                        packageStatisticsRootPSFInitiallyAttr.Value = "true";
                    }
                    else
                    {
                        packageStatisticsRootPSFInitiallyAttr.Value = "false";
                    }

                    packageStatisticsRootElement.Attributes.Append(packageStatisticsRootPSFInitiallyAttr);

                    packageInfoRootElement.AppendChild(packageStatisticsRootElement);

                    // PotentialEntryPoints
                    XmlElement packageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("EntryPoints");
                    {

                        XmlAttribute packageStatisticsRootPotentualEntryPointsAttr = xdoc.CreateAttribute("NumberEntryPoints");
                        {

                            // AnalyzedPotentialEntryPointsList is dereferenced here without a null
                            // test, so it must exist. NumberEntryPoints counts only this list; the
                            // control panel applets added below are extra EntryPoint children
                            // outside the number. For example, 2 entry points and 1 applet give
                            // NumberEntryPoints 2 but three EntryPoint elements.
                            packageStatisticsRootPotentualEntryPointsAttr.Value = AnalyzedPotentialEntryPointsList.Count.ToString();

                            packageStatisticsRootPotentualEntryPoints.Attributes.Append(packageStatisticsRootPotentualEntryPointsAttr);

                            // Shortcuts
                            //      Legacy StartMenu
                            //      Legacy Startup
                            foreach (AnalyzedPotentialEntryPoints entryPoint in AnalyzedPotentialEntryPointsList)
                            {
                                XmlElement epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("EntryPoint");

                                XmlAttribute epXmlElementPackageStatisticsRootPotentualEntryPointsAttr = xdoc.CreateAttribute("Name");
                                {
                                    // Name is the entry point's file name without its folder.
                                    epXmlElementPackageStatisticsRootPotentualEntryPointsAttr.Value = entryPoint.GetFileNoPath;

                                    epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(epXmlElementPackageStatisticsRootPotentualEntryPointsAttr);
                                }

                                // A Shortcuts element is built only when HasShortcutEntry is true.
                                // Start menu shortcuts are added first and desktop shortcuts after
                                // them, all in the same Shortcuts element, each kind in its list
                                // order.
                                if (entryPoint.HasShortcutEntry)
                                {
                                    XmlElement sc_epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("Shortcuts");
                                    foreach (StartMenuItem shortcut in entryPoint.RelevantLegacyShortcutList)
                                    {
                                        XmlElement scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("StartMenuShortcut");
                                        XmlAttribute scscItemGroupAttr = xdoc.CreateAttribute("Name");
                                        scscItemGroupAttr.Value = shortcut.GetMenuItemNameNoLnk;
                                        scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(scscItemGroupAttr);

                                        XmlAttribute scscItemGroupAttrType = xdoc.CreateAttribute("Type");
                                        scscItemGroupAttrType.Value = shortcut.GetStartMenuItemType.ToString();
                                        scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(scscItemGroupAttrType);

                                        // The path is lower-cased before the test, so a startup\
                                        // segment in any letter case matches. Such shortcuts get
                                        // StartupFolder and never a Folder attribute, even when
                                        // OriginalStartMenuOtherFolder is set. Other shortcuts get
                                        // Folder only when that folder object exists.
                                        if (shortcut.ShortcutFilePath.ToLower().Contains(@"startup\"))
                                        {
                                            XmlAttribute scscStartupFolderGroupAttr = xdoc.CreateAttribute("StartupFolder");
                                            scscStartupFolderGroupAttr.Value = "true";
                                            scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(scscStartupFolderGroupAttr);
                                        }
                                        else
                                        {
                                            if(shortcut.OriginalStartMenuOtherFolder != null)
                                            {
                                                XmlAttribute scscFolderGroupAttr = xdoc.CreateAttribute("Folder");
                                                scscFolderGroupAttr.Value = shortcut.OriginalStartMenuOtherFolder.FullFolder;
                                                scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(scscFolderGroupAttr);
                                            }
                                        }

                                        XmlAttribute scscItemGroupAttr_Target = xdoc.CreateAttribute("Target");
                                        scscItemGroupAttr_Target.Value = shortcut.GetEffectiveTarget;
                                        scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(scscItemGroupAttr_Target);

                                        // Arguments are written only when a parsed link file
                                        // exists and its argument string is non-empty. A shortcut
                                        // without arguments shows just Name, Type, any folder
                                        // attribute and Target.
                                        if (shortcut.Lnkfile != null)
                                        {
                                            if (shortcut.Lnkfile.TargetArguments != null && shortcut.Lnkfile.TargetArguments.Length > 0)
                                            {
                                                XmlAttribute argumentsGroupAttr_Target = xdoc.CreateAttribute("Arguments");
                                                argumentsGroupAttr_Target.Value = shortcut.Lnkfile.TargetArguments;
                                                scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(argumentsGroupAttr_Target);

                                            }


                                        }
                                        


                                        sc_epXmlElementPackageStatisticsRootPotentualEntryPoints.AppendChild(scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints);
                                    }

                                    // Desktop shortcuts use the same Name, Type, StartupFolder,
                                    // Target and Arguments rules as start menu shortcuts, except
                                    // that no Folder attribute is ever written for them.
                                    foreach (DesktopMenuItem shortcut in entryPoint.RelevantLegacyDesktopShortcutList)
                                    {
                                        XmlElement dscsc_epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("DesktopShortcut");
                                        XmlAttribute descscItemGroupAttr = xdoc.CreateAttribute("Name");
                                        descscItemGroupAttr.Value = shortcut.GetMenuItemNameNoLnk;
                                        dscsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(descscItemGroupAttr);

                                        XmlAttribute descscItemGroupAttrType = xdoc.CreateAttribute("Type");
                                        descscItemGroupAttrType.Value = shortcut.GetStartMenuItemType.ToString();
                                        dscsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(descscItemGroupAttrType);

                                        if (shortcut.DesktopShortcutFilePath.ToLower().Contains(@"startup\"))
                                        {
                                            XmlAttribute descscStartupFolderGroupAttr = xdoc.CreateAttribute("StartupFolder");
                                            descscStartupFolderGroupAttr.Value = "true";
                                            dscsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(descscStartupFolderGroupAttr);
                                        }

                                        XmlAttribute descscItemGroupAttr_Target = xdoc.CreateAttribute("Target");
                                        descscItemGroupAttr_Target.Value = shortcut.GetEffectiveTarget;
                                        dscsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(descscItemGroupAttr_Target);

                                        if(shortcut.Lnkfile != null)
                                        {
                                            if (shortcut.Lnkfile.TargetArguments != null && shortcut.Lnkfile.TargetArguments.Length > 0)
                                            {
                                                XmlAttribute deskargumentsGroupAttr_Target = xdoc.CreateAttribute("Arguments");
                                                deskargumentsGroupAttr_Target.Value = shortcut.Lnkfile.TargetArguments;
                                                dscsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(deskargumentsGroupAttr_Target);
                                            }
                                        }

                                        sc_epXmlElementPackageStatisticsRootPotentualEntryPoints.AppendChild(dscsc_epXmlElementPackageStatisticsRootPotentualEntryPoints);

                                    }

                                    epXmlElementPackageStatisticsRootPotentualEntryPoints.AppendChild(sc_epXmlElementPackageStatisticsRootPotentualEntryPoints);
                                }

                                // Each entry in RelevantFtaEntryPointList gives one FTA element,
                                // whose children are a ShellVerb, a ShellEx, both or neither,
                                // depending on the two presence flags.
                                if (entryPoint.HasFtaEntry)
                                {
                                    XmlElement ftaXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("FTAs");
                                    foreach (RegistryEntryPoint fta in entryPoint.RelevantFtaEntryPointList)
                                    {
                                        XmlElement scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("FTA");

                                        // Ext is one attribute object shared by both branches
                                        // below. When shell and ShellEx data are both present, its
                                        // value ends up as the ShellEx DotExt. When neither is
                                        // present, the FTA element has no Ext attribute and no
                                        // children.
                                        XmlAttribute ftaItemGroupAttr = xdoc.CreateAttribute("Ext");

                                        if(fta.IsShellPresent)
                                        {
                                            ftaItemGroupAttr.Value = fta.shellEntryPoint.DotExt;
                                            scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaItemGroupAttr);

                                            XmlElement ftaShellXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("ShellVerb");
                                            XmlAttribute ftaShellItemGroupVerbAttr = xdoc.CreateAttribute("Verb");
                                            ftaShellItemGroupVerbAttr.Value = fta.shellEntryPoint.ShellVerb;
                                            ftaShellXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaShellItemGroupVerbAttr);

                                            XmlAttribute ftaShellItemGroupAttr1 = xdoc.CreateAttribute("Cmd");
                                            // Cmd holds the shell entry's command text, the file
                                            // path together with its arguments, copied unchanged.
                                            ftaShellItemGroupAttr1.Value = fta.shellEntryPoint.filepathandarguments;
                                            ftaShellXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaShellItemGroupAttr1);


                                            scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.AppendChild(ftaShellXmlElementPackageStatisticsRootPotentualEntryPoints);
                                        }

                                        if(fta.IsShellExPresent)
                                        {

                                            ftaItemGroupAttr.Value = fta.shellExEntryPoint.DotExt;
                                            scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaItemGroupAttr);

                                            XmlElement ftaSellexXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("ShellEx");

                                            XmlAttribute ftaShellexItemGroupTypeAttr = xdoc.CreateAttribute("Type");
                                            ftaShellexItemGroupTypeAttr.Value = fta.shellExEntryPoint.ExtensionTypeOrGuid;
                                            ftaSellexXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaShellexItemGroupTypeAttr);

                                            XmlAttribute ftaShellexItemGroupClsidAttr = xdoc.CreateAttribute("Clsid");
                                            ftaShellexItemGroupClsidAttr.Value = fta.shellExEntryPoint.Clsid;
                                            ftaSellexXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaShellexItemGroupClsidAttr);

                                            XmlAttribute ftaShellexItemGroupFilepathAttr = xdoc.CreateAttribute("file");
                                            ftaShellexItemGroupFilepathAttr.Value = fta.shellExEntryPoint.filepath;
                                            ftaSellexXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaShellexItemGroupFilepathAttr);

                                            if(fta.shellExEntryPoint.FromPid != null)
                                            {
                                                XmlAttribute ftaShellexItemGroupFromProgIdAttr = xdoc.CreateAttribute("FromProgID");
                                                ftaShellexItemGroupFromProgIdAttr.Value = fta.shellExEntryPoint.FromPid;
                                                ftaSellexXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(ftaShellexItemGroupFromProgIdAttr);
                                            }

                                            scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints.AppendChild(ftaSellexXmlElementPackageStatisticsRootPotentualEntryPoints);
                                        }

                                        ftaXmlElementPackageStatisticsRootPotentualEntryPoints.AppendChild(scsc_epXmlElementPackageStatisticsRootPotentualEntryPoints);
                                    }

                                    epXmlElementPackageStatisticsRootPotentualEntryPoints.AppendChild(ftaXmlElementPackageStatisticsRootPotentualEntryPoints);
                                }

                                packageStatisticsRootPotentualEntryPoints.AppendChild(epXmlElementPackageStatisticsRootPotentualEntryPoints);
                            }

                            // Control panel applets from the InManifest, Fixable and UnFixable
                            // lists are written in that order. Each becomes an EntryPoint element
                            // carrying only a ControlPanelApplet attribute with its namespace
                            // GUID. Analyzed_AllControlPanelApplets and all three lists must be
                            // non-null, or the whole section fails.
                            foreach (AnalyzedControlPanelApplet entryPoint in Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListInManifest)
                            {


                                XmlElement epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("EntryPoint");

                                XmlAttribute epXmlElementPackageStatisticsRootPotentualEntryPointsAttr = xdoc.CreateAttribute("ControlPanelApplet");
                                {
                                    epXmlElementPackageStatisticsRootPotentualEntryPointsAttr.Value = entryPoint.NamespaceGuid;

                                    epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(epXmlElementPackageStatisticsRootPotentualEntryPointsAttr);
                                }

                                packageStatisticsRootPotentualEntryPoints.AppendChild(epXmlElementPackageStatisticsRootPotentualEntryPoints);

                            }

                            foreach (AnalyzedControlPanelApplet entryPoint in Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListFixable)
                            {
                                XmlElement epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("EntryPoint");

                                XmlAttribute epXmlElementPackageStatisticsRootPotentualEntryPointsAttr = xdoc.CreateAttribute("ControlPanelApplet");
                                {
                                    epXmlElementPackageStatisticsRootPotentualEntryPointsAttr.Value = entryPoint.NamespaceGuid;

                                    epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(epXmlElementPackageStatisticsRootPotentualEntryPointsAttr);
                                }

                                packageStatisticsRootPotentualEntryPoints.AppendChild(epXmlElementPackageStatisticsRootPotentualEntryPoints);

                            }

                            foreach (AnalyzedControlPanelApplet entryPoint in Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListUnFixable)
                            {
                                XmlElement epXmlElementPackageStatisticsRootPotentualEntryPoints = xdoc.CreateElement("EntryPoint");

                                XmlAttribute epXmlElementPackageStatisticsRootPotentualEntryPointsAttr = xdoc.CreateAttribute("ControlPanelApplet");
                                {
                                    epXmlElementPackageStatisticsRootPotentualEntryPointsAttr.Value = entryPoint.NamespaceGuid;

                                    epXmlElementPackageStatisticsRootPotentualEntryPoints.Attributes.Append(epXmlElementPackageStatisticsRootPotentualEntryPointsAttr);
                                }

                                packageStatisticsRootPotentualEntryPoints.AppendChild(epXmlElementPackageStatisticsRootPotentualEntryPoints);

                            }

                        
                            // EntryPoints is attached even when it has no children, in which case
                            // NumberEntryPoints is 0.
                            packageInfoRootElement.AppendChild(packageStatisticsRootPotentualEntryPoints);
                        }

                        //  Shell

                        if (AnalyzedPotentialShellExtensionsList != null)
                        {
                            // This and each optional section below are left out entirely when
                            // their list is null or empty. A missing element in the report
                            // therefore means the list was null or had no items.
                            if (AnalyzedPotentialShellExtensionsList.Count > 0)
                            {
                                XmlElement SellextRootElement = xdoc.CreateElement("ShellExtensions");

                                foreach (AnalyzedFtaShellExEntryPoint ftaShellEX in AnalyzedPotentialShellExtensionsList)
                                {
                                    // One ShellExtension element is written for each registry
                                    // ShellEx entry, so the grouping in
                                    // AnalyzedPotentialShellExtensionsList is flattened into one
                                    // list.
                                    foreach (RegistryFTAShellExEntryPoint shellEX in ftaShellEX.RegistryFTAShellExEntryPointList)
                                    {
                                        XmlElement shellEXXmlElement = xdoc.CreateElement("ShellExtension");
                                        XmlAttribute shellEXXmlElementAttrE = xdoc.CreateAttribute("Type");

                                        shellEXXmlElementAttrE.Value = shellEX.GetExtensionTypeString;
                                        shellEXXmlElement.Attributes.Append(shellEXXmlElementAttrE);

                                        XmlAttribute shellEXXmlElementAttrD = xdoc.CreateAttribute("FileType");
                                        shellEXXmlElementAttrD.Value = shellEX.DotExt;
                                        shellEXXmlElement.Attributes.Append(shellEXXmlElementAttrD);

                                        XmlAttribute shellEXXmlElementAttrF = xdoc.CreateAttribute("File");
                                        shellEXXmlElementAttrF.Value = shellEX.filepath;
                                        shellEXXmlElement.Attributes.Append(shellEXXmlElementAttrF);

                                        

                                        if (shellEX.FromPid != null)
                                        {
                                            XmlAttribute shellEXXmlElementAttrFromPID = xdoc.CreateAttribute("FromProgID");
                                            shellEXXmlElementAttrFromPID.Value = shellEX.FromPid;
                                            shellEXXmlElement.Attributes.Append(shellEXXmlElementAttrFromPID);
                                        }

                                        // Does the shell extension core file exist in the package?
                                        string file = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(shellEX.filepath);
                                        // The registry-form path is converted with
                                        // StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath
                                        // and then looked up among the ingredients by package
                                        // name. A null result means no ingredient has that package
                                        // name, and the file is marked as missing.
                                        Ingredient ing = _Ingredients.FindIngredientByPackageName(file);
                                        if(ing == null)
                                        {
                                            XmlAttribute shellEXMissingAttrG = xdoc.CreateAttribute("FileMissingInPackage");
                                            shellEXMissingAttrG.Value = "true";
                                            shellEXXmlElement.Attributes.Append(shellEXMissingAttrG);

                                            // Appending a second attribute named File replaces the
                                            // first, because XmlAttributeCollection.Append removes
                                            // an existing attribute of the same name. The element
                                            // of a missing file therefore shows the converted path
                                            // instead of the registry path.
                                            XmlAttribute shellEXMissingAttrH = xdoc.CreateAttribute("File");
                                            shellEXMissingAttrH.Value = file;
                                            shellEXXmlElement.Attributes.Append(shellEXMissingAttrH);
                                        }

                                        SellextRootElement.AppendChild(shellEXXmlElement);
                                    }
                                }

                                packageInfoRootElement.AppendChild(SellextRootElement);
                            }
                        }

                        // PotentialProtocols   -- 12-15-2023

                        if (AnalyzedPotentialProtocolsList != null)
                        {
                            if (AnalyzedPotentialProtocolsList.Count > 0)
                            {
                                // PotentialProtocols
                                XmlElement HandlersRootElement = xdoc.CreateElement("Protocols");
                                {
                                    foreach (AnalyzedProtocol_EntryPoint pH in AnalyzedPotentialProtocolsList)
                                    {
                                        XmlElement pHXmlElement = xdoc.CreateElement("Protocol");

                                        XmlAttribute pHXmlElementAttr3 = xdoc.CreateAttribute("Name");
                                        pHXmlElementAttr3.Value = pH.GetProtocolName;
                                        pHXmlElement.Attributes.Append(pHXmlElementAttr3);

                                        XmlAttribute pHXmlElementAttr5 = xdoc.CreateAttribute("File");
                                        pHXmlElementAttr5.Value = pH.GetEntryPointFile;
                                        pHXmlElement.Attributes.Append(pHXmlElementAttr5);


                                        // Parameters come from the open command of the ProgID
                                        // protocol entry when that entry exists. Otherwise only
                                        // Name and File are written.
                                        if (pH.Registry_ProgIdProtocol_EntryPoint != null)
                                        {
                                            XmlAttribute pHXmlElementAttr6 = xdoc.CreateAttribute("Parameters");
                                            pHXmlElementAttr6.Value = pH.Registry_ProgIdProtocol_EntryPoint.OpenCommandParameters;
                                            pHXmlElement.Attributes.Append(pHXmlElementAttr6);
                                        }
                                        
                                        HandlersRootElement.AppendChild(pHXmlElement);
                                    }

                                    packageInfoRootElement.AppendChild(HandlersRootElement);
                                }
                            }

                        }

                        // PotentialEnvironmentVariables 12-6-2023

                        if (AnalyzedEnvironmentVariableList != null)
                        {

                            if (AnalyzedEnvironmentVariableList.Count > 0)
                            {
                                XmlElement EvExtensionsRootElement = xdoc.CreateElement("EnvironmentVariables");

                                // Each analyzed variable becomes one EnvironmentVariable element,
                                // with its name and value copied in list order.
                                foreach (AnalyzedEnvironmentVariable ev in AnalyzedEnvironmentVariableList)
                                {
                                    XmlElement evXmlElement = xdoc.CreateElement("EnvironmentVariable");

                                    XmlAttribute evPotentialEVsXmlElementAttrF = xdoc.CreateAttribute("Name");
                                    evPotentialEVsXmlElementAttrF.Value = ev.VariableName;
                                    evXmlElement.Attributes.Append(evPotentialEVsXmlElementAttrF);

                                    XmlAttribute evPotentialEVsXmlElementAttrG = xdoc.CreateAttribute("Value");
                                    evPotentialEVsXmlElementAttrG.Value = ev.VariableValue;
                                    evXmlElement.Attributes.Append(evPotentialEVsXmlElementAttrG);

                                    EvExtensionsRootElement.AppendChild(evXmlElement);
                                }

                                packageInfoRootElement.AppendChild(EvExtensionsRootElement);
                            }

                        }

                        // Services  -- Analysis            ref.   Analyzed_SystemServicesFolder as List<AnalyzedService>

                        if(AnalyzedServiceList != null)
                        {
                            if(AnalyzedServiceList.Count > 0)
                            {
                                XmlElement ServicesRootElement = xdoc.CreateElement("Services");

                                foreach (AnalyzedService service in AnalyzedServiceList)
                                {
                                    XmlElement serviceXmlElement = xdoc.CreateElement("Service");

                                    XmlAttribute servicePotentialEVsXmlElementAttrF = xdoc.CreateAttribute("File");
                                    servicePotentialEVsXmlElementAttrF.Value = service.executable;
                                    serviceXmlElement.Attributes.Append(servicePotentialEVsXmlElementAttrF);

                                    XmlAttribute servicePotentialEVsXmlElementAttrG = xdoc.CreateAttribute("Arguments");
                                    servicePotentialEVsXmlElementAttrG.Value = service.arguments;
                                    serviceXmlElement.Attributes.Append(servicePotentialEVsXmlElementAttrG);

                                    XmlAttribute serviceStartupAttrI = xdoc.CreateAttribute("Type");
                                    // The startup value is written as upper-case hexadecimal
                                    // without a prefix. For example, 2 is written as 2 and 26 as
                                    // 1A.
                                    serviceStartupAttrI.Value = service.StartupTypeAsInt.ToString("X");
                                    serviceXmlElement.Attributes.Append(serviceStartupAttrI);

                                    XmlAttribute serviceStartupAttrJ = xdoc.CreateAttribute("Start");
                                    serviceStartupAttrJ.Value = service.StartupTypeAsInt.ToString("X");
                                    serviceXmlElement.Attributes.Append(serviceStartupAttrJ);

                                    ServicesRootElement.AppendChild(serviceXmlElement);
                                }

                                packageInfoRootElement.AppendChild(ServicesRootElement);
                            }
                        }




                        // Other Packages Contained in package
                        if (AnalyzedAppXMsixFilesInPackageLists != null)
                        {

                            // Both inner lists are dereferenced, so
                            // AnalyzedAppXMsixFilesInPackageLists must hold non-null lists. The
                            // section is written when either list has at least one item.
                            if (AnalyzedAppXMsixFilesInPackageLists.AnalyzedAppXFileInPackageList.Count > 0 ||
                                AnalyzedAppXMsixFilesInPackageLists.AnalyzedMsixFileInPackageList.Count > 0)
                            {
                                XmlElement iPacksRootElement = xdoc.CreateElement("EmbeddedPackages");

                                // AppX packages are listed before MSIX ones, and both use the same
                                // Package element. Only the order shows which list an entry came
                                // from.
                                foreach (AnalyzedAppXMsixFileInPackage apf in AnalyzedAppXMsixFilesInPackageLists.AnalyzedAppXFileInPackageList)
                                {
                                    XmlElement apfXmlElement = xdoc.CreateElement("Package");

                                    XmlAttribute apfPotentialEVsXmlElementAttrF = xdoc.CreateAttribute("PackagePath");
                                    apfPotentialEVsXmlElementAttrF.Value = apf.PackagePath;
                                    apfXmlElement.Attributes.Append(apfPotentialEVsXmlElementAttrF);

                                    iPacksRootElement.AppendChild(apfXmlElement);
                                }

                                foreach (AnalyzedAppXMsixFileInPackage msixf in AnalyzedAppXMsixFilesInPackageLists.AnalyzedMsixFileInPackageList)
                                {
                                    XmlElement msixfXmlElement = xdoc.CreateElement("Package");

                                    XmlAttribute msixfPotentialEVsXmlElementAttrF = xdoc.CreateAttribute("PackagePath");
                                    msixfPotentialEVsXmlElementAttrF.Value = msixf.PackagePath;
                                    msixfXmlElement.Attributes.Append(msixfPotentialEVsXmlElementAttrF);

                                    iPacksRootElement.AppendChild(msixfXmlElement);
                                }

                                packageInfoRootElement.AppendChild(iPacksRootElement);
                            }
                        }

                        // Event Handlers

                        if (AnalyzedEventHandlerManFileList != null)
                        {
                            if (AnalyzedEventHandlerManFileList.Count > 0)
                            {
                                XmlElement EventsRootElement = xdoc.CreateElement("Events");

                                // Each event manifest adds one Event element holding the
                                // manifest's file name in the package.
                                foreach (AnalyzedEventHandlerManFile service in AnalyzedEventHandlerManFileList)
                                {
                                    XmlElement manXmlElement = xdoc.CreateElement("Event");

                                    // File.Man is a legal XML attribute name, because a period is
                                    // allowed after the first character.
                                    XmlAttribute manPEsXmlElementAttrF = xdoc.CreateAttribute("File.Man");
                                    manPEsXmlElementAttrF.Value = service.ManFileNamePackage;
                                    manXmlElement.Attributes.Append(manPEsXmlElementAttrF);

                                    EventsRootElement.AppendChild(manXmlElement);
                                }

                                packageInfoRootElement.AppendChild(EventsRootElement);

                            }
                        }


                        // Firewall-Registry
                        if(AnalyzedFirewallRegistryRuleList != null)
                        {
                            if (AnalyzedFirewallRegistryRuleList.Count > 0)
                            {
                                // Firewall-Registry is a legal element name, because a hyphen is
                                // allowed after the first character. One FirewallRule element is
                                // written per analyzed rule, in list order.
                                XmlElement FirewallRegistryRootElement = xdoc.CreateElement("Firewall-Registry");

                                foreach (AnalyzedFirewallRegistryRule firewallRegistryRule in AnalyzedFirewallRegistryRuleList)
                                {
                                    XmlElement firewallRegistryRuleXmlElement = xdoc.CreateElement("FirewallRule");

                                    XmlAttribute firewallRegistryRuleXmlElementName = xdoc.CreateAttribute("Name");
                                    firewallRegistryRuleXmlElementName.Value = firewallRegistryRule.vName;
                                    firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleXmlElementName);

                                    // For CXML output option
                                    if (firewallRegistryRule.Action != null)
                                    {
                                        XmlAttribute firewallRegistryRuleActionXmlElement = xdoc.CreateAttribute("Action");
                                        firewallRegistryRuleActionXmlElement.Value = firewallRegistryRule.Action;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleActionXmlElement);
                                    }
                                    if (firewallRegistryRule.Protocol != null)
                                    {
                                        XmlAttribute firewallRegistryRuleProtocolXmlElement = xdoc.CreateAttribute("Protocol");
                                        firewallRegistryRuleProtocolXmlElement.Value = firewallRegistryRule.Protocol;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleProtocolXmlElement);
                                    }

                                    // Dir is written for every rule, unlike Action and Protocol,
                                    // which appear only when non-null.
                                    XmlAttribute firewallRegistryRuleDirXmlElement = xdoc.CreateAttribute("Dir");
                                    firewallRegistryRuleDirXmlElement.Value = firewallRegistryRule.Dir;
                                    firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleDirXmlElement);

                                    if (firewallRegistryRule.ICMP4 != null)
                                    {
                                        // ICMP4 and ICMP6 appear as the flag Yes only when the
                                        // rule's string is non-empty. The string itself is not
                                        // copied into the attribute.
                                        if (firewallRegistryRule.ICMP4.Length > 0)
                                        {
                                            XmlAttribute firewallRegistryRuleICMP4XmlElement = xdoc.CreateAttribute("ICMP4");
                                            firewallRegistryRuleICMP4XmlElement.Value = "Yes";
                                            firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleICMP4XmlElement);
                                        }
                                    }

                                    foreach (string LPort in firewallRegistryRule.LPortList)
                                    {
                                        XmlAttribute firewallRegistryRuleLPortXmlElement = xdoc.CreateAttribute("LPort");
                                        firewallRegistryRuleLPortXmlElement.Value = LPort;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleLPortXmlElement);
                                    }
                                    foreach (string LPort in firewallRegistryRule.LPort2_10List)
                                    {
                                        XmlAttribute firewallRegistryRuleLPortXmlElement = xdoc.CreateAttribute("LPort");
                                        firewallRegistryRuleLPortXmlElement.Value = LPort;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleLPortXmlElement);
                                    }

                                    foreach (string RPort in firewallRegistryRule.RPortList)
                                    {
                                        XmlAttribute firewallRegistryRuleLRPortXmlElement = xdoc.CreateAttribute("RPort");
                                        firewallRegistryRuleLRPortXmlElement.Value = RPort;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleLRPortXmlElement);
                                    }

                                    foreach (string RPort in firewallRegistryRule.RPort2_10List)
                                    {
                                        XmlAttribute firewallRegistryRuleLRPortXmlElement = xdoc.CreateAttribute("RPort");
                                        firewallRegistryRuleLRPortXmlElement.Value = RPort;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleLRPortXmlElement);
                                    }

                                    if (firewallRegistryRule.ICMP6 != null)
                                    {
                                        if (firewallRegistryRule.ICMP6.Length > 0)
                                        {
                                            XmlAttribute firewallRegistryRuleICMP6XmlElement = xdoc.CreateAttribute("ICMP6");
                                            firewallRegistryRuleICMP6XmlElement.Value = "Yes";
                                            firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleICMP6XmlElement);
                                        }
                                    }

                                    foreach (string LA6 in firewallRegistryRule.LA6List)
                                    {
                                        XmlAttribute firewallRegistryRuleLA6XmlElement = xdoc.CreateAttribute("LA6");
                                        firewallRegistryRuleLA6XmlElement.Value = LA6;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleLA6XmlElement);
                                    }
                                    foreach (string RA6 in firewallRegistryRule.RA6List)
                                    {
                                        XmlAttribute firewallRegistryRuleRA6XmlElement = xdoc.CreateAttribute("RA6");
                                        firewallRegistryRuleRA6XmlElement.Value = RA6;
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleRA6XmlElement);
                                    }
                                    
                                    // Profile attributes appear only for profiles set to true. A
                                    // rule with no profile set carries no profile attribute at
                                    // all.
                                    if(firewallRegistryRule.ProfileDomain == true)
                                    {
                                        XmlAttribute firewallRegistryRuleProfDomainXmlElement = xdoc.CreateAttribute("ProfileDomain");
                                        firewallRegistryRuleProfDomainXmlElement.Value = "Yes";
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleProfDomainXmlElement);
                                    }
                                    if (firewallRegistryRule.ProfilePrivate == true)
                                    {
                                        XmlAttribute firewallRegistryRuleProfPrivateXmlElement = xdoc.CreateAttribute("ProfilePrivate");
                                        firewallRegistryRuleProfPrivateXmlElement.Value = "Yes";
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleProfPrivateXmlElement);
                                    }
                                    if (firewallRegistryRule.ProfilePublic == true)
                                    {
                                        XmlAttribute firewallRegistryRuleProfPublicXmlElement = xdoc.CreateAttribute("ProfilePublic");
                                        firewallRegistryRuleProfPublicXmlElement.Value = "Yes";
                                        firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleProfPublicXmlElement);
                                    }

                                    // App and Service are written only when their strings are
                                    // non-null and non-empty, so an empty string and a missing
                                    // value look the same in the report.
                                    if (firewallRegistryRule.App != null)
                                    {
                                        if (firewallRegistryRule.App.Length > 0)
                                        {
                                            XmlAttribute firewallRegistryRuleAppXmlElement = xdoc.CreateAttribute("App");
                                            firewallRegistryRuleAppXmlElement.Value = firewallRegistryRule.App;
                                            firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleAppXmlElement);
                                        }
                                    }

                                    if (firewallRegistryRule.Svc != null)
                                    {
                                        if (firewallRegistryRule.Svc.Length > 0)
                                        {
                                            XmlAttribute firewallRegistryRuleAppXmlElement = xdoc.CreateAttribute("Service");
                                            firewallRegistryRuleAppXmlElement.Value = firewallRegistryRule.Svc;
                                            firewallRegistryRuleXmlElement.Attributes.Append(firewallRegistryRuleAppXmlElement);
                                        }
                                    }

                                    // FullRegistrationText holds the rule's raw Value as element
                                    // text. InnerText stores it as a text node, so characters such
                                    // as < and & are escaped on save and never parsed as markup.
                                    XmlElement firewallRegistryRuleXmlElementText = xdoc.CreateElement("FullRegistrationText");
                                    firewallRegistryRuleXmlElementText.InnerText = firewallRegistryRule.Value;
                                    firewallRegistryRuleXmlElement.AppendChild(firewallRegistryRuleXmlElementText);

                                    FirewallRegistryRootElement.AppendChild(firewallRegistryRuleXmlElement);
                                }

                                packageInfoRootElement.AppendChild(FirewallRegistryRootElement);
                            }
                        }



                        // Attaching InputPackage is the last step inside the try. Root therefore
                        // receives either the complete section or, through the catch, a
                        // DocumentationError in its place, never a partial section.
                        root.AppendChild(packageInfoRootElement);
                    }
                }
            }
            catch(Exception e)
            {
                // Same DocumentationError shape as in Analyze_OutputReport: one element carrying
                // the exception message, appended to root in the position the section would have
                // taken.
                XmlElement exceptionRootElement = xdoc.CreateElement("DocumentationError");
                XmlAttribute xmlnsAttr = xdoc.CreateAttribute("Message");
                xmlnsAttr.Value = e.Message;
                exceptionRootElement.Attributes.Append(xmlnsAttr);

                root.AppendChild(exceptionRootElement);
            }

            
        }
        #endregion
    }
}
