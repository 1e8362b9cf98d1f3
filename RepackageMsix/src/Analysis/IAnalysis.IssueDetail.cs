/*
 * Turns one analyzed packaging issue into an XML IssueDetail element for a report, choosing what
 * to write from the issue's type. Most branches set a Count attribute from one of the issue's
 * lists and a Detail attribute holding a fixed sentence. When the caller asks for detail, they
 * also add MoreDetail, Documentation or item children naming files, GUIDs, extensions or reasons.
 * Some branches add children whatever the detail flag says, and some read lists and values held on
 * the enclosing partial class rather than on the issue, so the analysis must fill those fields
 * before this runs. System.Linq supplies the Count() extension used on many of the issue lists.
 */
using System.Linq;
using System.Xml;
using RepackageMsix.Interfaces;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Builds and returns an IssueDetail element owned by xdoc but not inserted anywhere, so
        /// the caller must append it itself. A node belongs to the document that created it, so the
        /// result can only be appended into xdoc; another document would first need ImportNode.
        /// UseDetail defaults to false, which keeps most branches to their Count and Detail
        /// attributes. Passing true lets those branches add child elements listing individual
        /// items. Issue types with an empty branch, and any type not listed, return an element with
        /// no attributes and no children.
        /// </summary>
        private XmlElement GenIssueDetail(XmlDocument xdoc, AnalyzedIssue issue, bool UseDetail = false)
        {
            XmlElement th_IssueDetail = xdoc.CreateElement("IssueDetail");

            // Count and Detail are created up front for every issue type, but an attribute appears
            // in the output only once a branch appends it to the element. A branch that assigns a
            // value without appending leaves the element without that attribute. Several branches
            // use only one of the two, and a few use neither.
            XmlAttribute th_Count = xdoc.CreateAttribute("Count");
            XmlAttribute th_Detail = xdoc.CreateAttribute("Detail");

            // Each call runs exactly one branch. Every branch ends in break, and a type with no
            // case of its own falls to default, which adds nothing.
            switch (issue.IssueType)
            {
                case AnalyzedIssueType.IssueType_MSIXAPPX_FileDetectedInPackage:
                    // The count is the sum of both embedded-package lists. For example, 2 AppX
                    // files and 1 MSIX file give Count="3". Here the value is a bare number,
                    // unlike the shell-verb branches below, which put text after the number.
                    th_Count.Value = (issue.AnalyzedAppXMsixFilesInPackageLists.AnalyzedAppXFileInPackageList.Count + issue.AnalyzedAppXMsixFilesInPackageLists.AnalyzedMsixFileInPackageList.Count).ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "AppX or Msix embedded packages detected inside package.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // With detail, every embedded package becomes a Package element carrying its
                    // FilePath. AppX entries come first and MSIX entries after, all under one
                    // shared MoreDetail that is attached once both loops finish.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedAppXMsixFileInPackage appx in issue.AnalyzedAppXMsixFilesInPackageLists.AnalyzedAppXFileInPackageList)
                        {
                            XmlElement th_Package = xdoc.CreateElement("Package");
                            XmlAttribute th_FilePath = xdoc.CreateAttribute("FilePath");
                            th_FilePath.Value = appx.PackagePath;
                            th_Package.Attributes.Append(th_FilePath);
                            th_more.AppendChild(th_Package);
                        }
                        foreach (AnalyzedAppXMsixFileInPackage msix in issue.AnalyzedAppXMsixFilesInPackageLists.AnalyzedMsixFileInPackageList)
                        {
                            XmlElement th_Package = xdoc.CreateElement("Package");
                            XmlAttribute th_FilePath = xdoc.CreateAttribute("FilePath");
                            th_FilePath.Value = msix.PackagePath;
                            th_Package.Attributes.Append(th_FilePath);
                            th_more.AppendChild(th_Package);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportFixable:
                    // Count covers every shell-verb issue, fixable or not, followed by text. For
                    // example, 4 entries give Count="4 total detected.", so a reader of the report
                    // has to strip the suffix to get a number.
                    th_Count.Value = issue.FTAAnalyzedShellCommandIssueList.Count.ToString() + " total detected.";
                    th_IssueDetail.Attributes.Append(th_Count);
                    // supportedCount counts every entry whose AfsciType is anything other than
                    // UnsupportableCurrently. With 4 entries of which 1 is unsupportable, the
                    // Supported attribute becomes "3 fixable verbs.". An empty list gives "0
                    // fixable verbs.".
                    int supportedCount = 0;
                    foreach (AnalyzedFtaShellCommandIssue afsci in issue.FTAAnalyzedShellCommandIssueList)
                    {
                        if (afsci.AfsciType != AFSCI_Type.UnsupportableCurrently)
                        {
                            supportedCount++;
                        }
                    }
                    XmlAttribute xth_sup = xdoc.CreateAttribute("Supported");
                    xth_sup.Value = supportedCount.ToString() + " fixable verbs.";
                    th_IssueDetail.Attributes.Append(xth_sup);

                    // The detail uses the same filter as the count, so the number of Shell
                    // children always equals the Supported number. Each child carries only the
                    // source reference of its registry entry point, written as Name.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellCommandIssue afsci in issue.FTAAnalyzedShellCommandIssueList)
                        {
                            if (afsci.AfsciType != AFSCI_Type.UnsupportableCurrently)
                            {
                                XmlElement th_item = xdoc.CreateElement("Shell");

                                XmlAttribute th_name = xdoc.CreateAttribute("Name");
                                th_name.Value = afsci.Rfse.GetSourceReference;
                                th_item.Attributes.Append(th_name);

                                th_more.AppendChild(th_item);
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportUnFixable:
                    // Reports the same list as the fixable branch above but counts the opposite
                    // set: only entries flagged UnsupportableCurrently. For the same 4 entries
                    // with 1 unsupportable, Count is still "4 total detected." while Unsupported
                    // is "1 unsupported verbs.".
                    th_Count.Value = issue.FTAAnalyzedShellCommandIssueList.Count.ToString() + " total detected.";
                    th_IssueDetail.Attributes.Append(th_Count);
                    int unsupportedCount = 0;
                    foreach (AnalyzedFtaShellCommandIssue afsci in issue.FTAAnalyzedShellCommandIssueList)
                    {
                        if (afsci.AfsciType == AFSCI_Type.UnsupportableCurrently)
                        {
                            unsupportedCount++;
                        }
                    }
                    XmlAttribute xth_uns = xdoc.CreateAttribute("Unsupported");
                    xth_uns.Value = unsupportedCount.ToString() + " unsupported verbs.";
                    th_IssueDetail.Attributes.Append(xth_uns);

                    // Each unsupportable verb becomes a Shell element holding the extension, the
                    // verb, the entry point's file path (under the attribute name Name) and the
                    // reason stored on the issue entry. Supported verbs are skipped, so the child
                    // count matches Unsupported.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellCommandIssue afsci in issue.FTAAnalyzedShellCommandIssueList)
                        {
                            if (afsci.AfsciType == AFSCI_Type.UnsupportableCurrently)
                            {
                                XmlElement th_item = xdoc.CreateElement("Shell");

                                XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                th_fta.Value = afsci.Rfse.shellEntryPoint.DotExt;
                                th_item.Attributes.Append(th_fta);

                                XmlAttribute th_verb = xdoc.CreateAttribute("Verb");
                                th_verb.Value = afsci.Rfse.shellEntryPoint.ShellVerb;
                                th_item.Attributes.Append(th_verb);

                                XmlAttribute th_filepath = xdoc.CreateAttribute("Name");
                                th_filepath.Value = afsci.Rfse.shellEntryPoint.GetFilepath;
                                th_item.Attributes.Append(th_filepath);

                                XmlAttribute th_why = xdoc.CreateAttribute("Reason");
                                th_why.Value = afsci.WhyUnsupportable;
                                th_item.Attributes.Append(th_why);

                                th_more.AppendChild(th_item);
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueType_IncorrectVFSMappings:
                    // Count is the number of mapping entries, not the number of bad values inside
                    // them. One mapping holding three bad values still gives Count="1".
                    th_Count.Value = issue.AnalyzedVFSMappingsList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "VFS Mappings need adjustment.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedVFSMapping avm in issue.AnalyzedVFSMappingsList)
                        {
                            XmlElement th_item = xdoc.CreateElement("Mapping");

                            XmlAttribute th_bad = xdoc.CreateAttribute("BadPath");
                            th_bad.Value = avm.BadPath;
                            th_item.Attributes.Append(th_bad);

                            XmlAttribute th_list = xdoc.CreateAttribute("Values");
                            // The bad entries are joined with a semicolon after each one, so ["A",
                            // "B"] gives Values="A;B;". A mapping with no bad entries gets an
                            // empty Values attribute rather than none.
                            string th_temp = "";
                            foreach (string a in avm.BadEntries)
                            {
                                th_temp += a + ";";

                            }
                            th_list.Value = th_temp;
                            th_item.Attributes.Append(th_list);

                            th_more.AppendChild(th_item);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable:
                    // Fixable context-menu handlers get only a count of analyzed entries and a
                    // sentence. No per-handler detail is written, even when UseDetail is true.
                    th_Count.Value = issue.ShexAnalyzed_ContentMenu_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Context Menus require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_ContentMenu_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Context Menus unable to fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // The detail walks every registry entry point of every analyzed context-menu
                    // entry. It lists only those without a matching manifest entry, as Handler
                    // elements carrying extension, CLSID and file.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_ContextMenu_EntryPoint ae in issue.ShexAnalyzed_ContentMenu_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("GUID");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                            th_IssueDetail.AppendChild(th_more);
                        }
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable:
                    // Like the other fixable shell-extension branches, property handlers are
                    // summarized by count and sentence only.
                    th_Count.Value = issue.ShexAnalyzed_PropertyHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Property Handlers require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_PropertyHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Property Handlers not fixable due to missing Manifest Support.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Lists every registry entry point that lacks a matching manifest entry,
                    // across all analyzed property-handler entries, under a single MoreDetail that
                    // is attached once both loops are done. Count still reflects analyzed entries,
                    // so it can differ from the number of Handler children.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_PropertyHandler_EntryPoint ae in issue.ShexAnalyzed_PropertyHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("GUID");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportFixable:
                    // Metadata handlers that can be added to the manifest are summarized by count
                    // and sentence only.
                    th_Count.Value = issue.Analyzed_PropertyMetadataHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Property Metadata Handlers require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.Analyzed_PropertyMetadataHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Property Metadata Handlers not fixable due to missing Manifest Support.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Unlike the shell-extension branches, the metadata check sits one level up.
                    // Each analyzed entry itself carries HasMatchingManifestEntry, file type, COM
                    // GUID and entry-point file, so there is no inner loop over registry points.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (Analyzed_PropertyMetadataHandler_EntryPoint ae in issue.Analyzed_PropertyMetadataHandler_IssueList)
                        {
                            if (!ae.HasMatchingManifestEntry)
                            {
                                XmlElement th_item = xdoc.CreateElement("Handler");

                                XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                th_fta.Value = ae.FileType;
                                th_item.Attributes.Append(th_fta);

                                XmlAttribute th_guid = xdoc.CreateAttribute("GUID");
                                th_guid.Value = ae.ComGuid;
                                th_item.Attributes.Append(th_guid);

                                XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                th_filepath.Value = ae.entrypointfile;
                                th_item.Attributes.Append(th_filepath);

                                th_more.AppendChild(th_item);
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable:
                    // Fixable thumbnail handlers get the usual count-and-sentence summary with no
                    // children.
                    th_Count.Value = issue.ShexAnalyzed_ThumbnailHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Thumbnail Handlers require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_ThumbnailHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Thumbnail Handlers not fixable due to missing Manifest Support.";
                    th_IssueDetail.Attributes.Append(th_Detail);


                    // The detail here needs both a missing manifest entry and IsPossibleToSupport,
                    // which is narrower than the context-menu and property-handler branches. XML
                    // attribute names are case-sensitive: this branch writes Guid, where those
                    // branches write GUID, so a reader of the report must look for both spellings.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint ae in issue.ShexAnalyzed_ThumbnailHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if ( (!rfse.HasMatchingManifestEntry) && (rfse.IsPossibleToSupport) )
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable:
                    // Fixable preview handlers are summarized without children.
                    th_Count.Value = issue.ShexAnalyzed_PreviewHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Preview Handlers require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_PreviewHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Preview Handlers not fixable due to missing Manifest Support.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Preview handlers use the same two-part filter as thumbnails: no matching
                    // manifest entry and possible to support. Each qualifying registry point
                    // becomes one Handler under a single MoreDetail.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_PreviewHandler_EntryPoint ae in issue.ShexAnalyzed_PreviewHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if ((!rfse.HasMatchingManifestEntry) && (rfse.IsPossibleToSupport))
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_DropHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Drop handlers have only this one issue type, so IssueNotFixableAtCurrent
                    // picks the wording instead of there being separate fixable and unfixable
                    // cases. When the flag is false, the sentence says a manifest entry is
                    // required.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Drop Handlers not fixable due to missing Manifest Support.";
                    } else
                    {
                        th_Detail.Value = "ShExt Drop Handlers require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Per-handler detail is written only when detail is requested and the issue is
                    // currently not fixable. A fixable drop-handler issue never lists its
                    // handlers, whatever UseDetail says.
                    if ((UseDetail)&&(issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_DropHandler_EntryPoint ae in issue.ShexAnalyzed_DropHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                // The drop-handler detail filter matches the thumbnail and preview
                                // branches: the point must lack a manifest entry and must be
                                // possible to support.
                                if ((!rfse.HasMatchingManifestEntry) && (rfse.IsPossibleToSupport))
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_InfoHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // InfoTip handlers follow the single-type pattern: the flag picks the sentence
                    // and also gates the detail below.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt InfoTip Handlers not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt InfoTip Handlers require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_InfoHandler_EntryPoint ae in issue.ShexAnalyzed_InfoHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                // Only InfoTip registry points that lack a manifest entry and are
                                // marked possible to support are listed.
                                if ((!rfse.HasMatchingManifestEntry) && (rfse.IsPossibleToSupport))
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_DataHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Data handlers follow the same single-type pattern as drop and InfoTip
                    // handlers.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Data Handlers not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt Data Handlers require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_DataHandler_EntryPoint ae in issue.ShexAnalyzed_DataHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                // Data handlers are filtered only on the missing manifest entry,
                                // without the IsPossibleToSupport check used by the drop and
                                // InfoTip branches.
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable:
                    // Count is taken per registry entry point, not per analyzed entry. For two
                    // entries holding 3 and 1 registry points, 2 of which can be fixed, Count is
                    // "2". No detail children are written for the fixable case.
                    int fixableCount = 0;
                    foreach (AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint ae in issue.ShexAnalyzed_DragAndDropHandler_IssueList)
                    {
                        foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                        {
                            if (rfse.IsFixPossible)
                            {
                                fixableCount++;
                            }
                        }
                    }
                    th_Count.Value = fixableCount.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Drag-and-Drop Handlers require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportUnFixable:
                    // Counts the registry points whose IsFixPossible is false, the complement of
                    // the fixable branch. In the example above this gives "2" out of 4, so the two
                    // counts together cover every point. This branch does not consult
                    // HasMatchingManifestEntry.
                    int unFixableCount = 0;
                    foreach (var a in issue.ShexAnalyzed_DragAndDropHandler_IssueList)
                    {
                        foreach (RegistryFTAShellExEntryPoint rfse in a.RegistryFTAShellExEntryPointList)
                        {
                            if (!rfse.IsFixPossible)
                            {
                                unFixableCount++;
                            }
                        }
                    }
                    th_Count.Value = unFixableCount.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Drag-and-Drop Handlers not fixable due to missing Manifest support.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // The detail lists exactly the points that were counted, so the number of
                    // Handler children equals Count.
                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint ae in issue.ShexAnalyzed_DragAndDropHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.IsFixPossible)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }
                    
                    break;
                case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable:
                    th_Count.Value = issue.ShexAnalyzed_IconHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "ShExt Icon Handlers require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_IconHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Icon handlers lacking a manifest entry are listed without any
                    // IsPossibleToSupport check. The detail is gated only on UseDetail, not on
                    // IssueNotFixableAtCurrent.
                    th_Detail.Value = "ShExt Icon Handlers not fixable due to a manifest bug.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_IconHandler_EntryPoint ae in issue.ShexAnalyzed_IconHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_file = xdoc.CreateAttribute("File");
                                    th_file.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_file);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_CopyhookHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Copy-hook handlers have one issue type, so the flag picks between the two
                    // sentences.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt CopyHook Handlers not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt CopyHook Handlers require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Detail requires both UseDetail and the not-fixable flag, and lists every
                    // registry point missing from the manifest under one MoreDetail.
                    if ((UseDetail)&&(issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_CopyhookHandler_EntryPoint ae in issue.ShexAnalyzed_CopyhookHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_ColumnHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Column providers follow the same flag-driven pattern as copy hooks: the flag
                    // chooses the sentence and also gates the handler list.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Column Provider not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt Column Provider require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_ColumnHandler_EntryPoint ae in issue.ShexAnalyzed_ColumnHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_PropertySheetHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Property-sheet handlers use the same single-type, flag-driven layout.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Property Sheet Handlers not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt Property Sheet Handlers require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Each property-sheet registry point missing from the manifest becomes a
                    // Handler carrying FTA, Guid and File, written only for a not-fixable issue
                    // with detail requested.
                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint ae in issue.ShexAnalyzed_PropertySheetHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }
                    
                    break;
                case AnalyzedIssueType.IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport:
                    th_Count.Value = issue.ShexAnalyzed_PinToTaskbarHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // The pin-to-taskbar issue type has no fixable or unfixable suffix in its
                    // name. IssueNotFixableAtCurrent alone picks the sentence and gates the
                    // detail.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Pin To Taskbar not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt Pin To Taskbar require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_PinToTaskbarHandler_EntryPoint ae in issue.ShexAnalyzed_PinToTaskbarHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport:
                    th_Count.Value = issue.ShexAnalyzed_PinToStartMenuHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Pin-to-start-menu uses exactly the same shape as pin-to-taskbar, reading its
                    // own list on the issue.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Pin To Start Menu not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt Pin To Start Menu require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_PinToStartMenuHandler_EntryPoint ae in issue.ShexAnalyzed_PinToStartMenuHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }
                    

                    break;
                case AnalyzedIssueType.IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable:
                    th_Count.Value = issue.ShexAnalyzed_ImageHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Image handlers follow the flag-driven pattern: the sentence and the detail
                    // both depend on IssueNotFixableAtCurrent.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Image Handler not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt Image Handler require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_ImageHandler_EntryPoint ae in issue.ShexAnalyzed_ImageHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }
                    
                    break;
                case AnalyzedIssueType.IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport:
                    th_Count.Value = issue.ShexAnalyzed_StructuredStorageHandler_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Structured-storage handlers follow the same pattern, and only points without
                    // a manifest entry are listed.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "ShExt Structured Storage not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "ShExt Structured Storage require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint ae in issue.ShexAnalyzed_StructuredStorageHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint rfse in ae.RegistryFTAShellExEntryPointList)
                            {
                                if (!rfse.HasMatchingManifestEntry)
                                {
                                    XmlElement th_item = xdoc.CreateElement("Handler");

                                    XmlAttribute th_fta = xdoc.CreateAttribute("FTA");
                                    th_fta.Value = rfse.DotExt;
                                    th_item.Attributes.Append(th_fta);

                                    XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                    th_guid.Value = rfse.Clsid;
                                    th_item.Attributes.Append(th_guid);

                                    XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                                    th_filepath.Value = rfse.filepath;
                                    th_item.Attributes.Append(th_filepath);

                                    th_more.AppendChild(th_item);
                                }
                            }
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }
                    
                    break;
                case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportFixable:
                    // Applets are reported by namespace GUID only. The fixable and unfixable
                    // branches read two separate lists on the issue and otherwise write identical
                    // Namespace elements carrying ClsIdGuid.
                    th_Count.Value = issue.AnalyzedControlPanelApplet_IssueListFixable.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Control Panel Applets require Manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedControlPanelApplet acpa in issue.AnalyzedControlPanelApplet_IssueListFixable)
                        {
                            XmlElement th_space = xdoc.CreateElement("Namespace");
                            XmlAttribute th_guid = xdoc.CreateAttribute("ClsIdGuid");
                            th_guid.Value = acpa.NamespaceGuid;
                            th_space.Attributes.Append(th_guid);
                            th_more.AppendChild(th_space);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportUnFixable:
                    // The unfixable applet list gets the same layout as the fixable one; only the
                    // sentence adds "(unsupported)".
                    th_Count.Value = issue.AnalyzedControlPanelApplet_IssueListUnFixable.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Control Panel Applets require Manifest fix (unsupported).";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedControlPanelApplet acpa in issue.AnalyzedControlPanelApplet_IssueListUnFixable)
                        {
                            XmlElement th_space = xdoc.CreateElement("Namespace");
                            XmlAttribute th_guid = xdoc.CreateAttribute("ClsIdGuid");
                            th_guid.Value = acpa.NamespaceGuid;
                            th_space.Attributes.Append(th_guid);
                            th_more.AppendChild(th_space);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueType_Protocol_NeedingManifestSupport:
                    th_Count.Value = issue.Analyzed_Protocol_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // Protocol handlers have one issue type, and the flag picks the sentence.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Protocol Handlers not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "Protocol Handlers require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // One Handler per analyzed protocol, carrying protocol name and entry-point
                    // file, written only for a not-fixable issue when detail is requested.
                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (AnalyzedProtocol_EntryPoint ape in issue.Analyzed_Protocol_IssueList)
                        {
                            XmlElement th_item = xdoc.CreateElement("Handler");

                            XmlAttribute th_protocol = xdoc.CreateAttribute("Protocol");
                            th_protocol.Value = ape.GetProtocolName;
                            th_item.Attributes.Append(th_protocol);

                            XmlAttribute th_filepath = xdoc.CreateAttribute("File");
                            th_filepath.Value = ape.GetEntryPointFile;
                            th_item.Attributes.Append(th_filepath);

                            // The Guid attribute is added only when the protocol also has a
                            // Protocols registry entry point. Otherwise the Handler carries just
                            // Protocol and File.
                            if (ape.HasRegistry_ProtocolsProtocol)
                            {
                                XmlAttribute th_guid = xdoc.CreateAttribute("Guid");
                                th_guid.Value = ape.Registry_ProtocolsProtocol_EntryPoint.Clsid;
                                th_item.Attributes.Append(th_guid);
                            }

                            th_more.AppendChild(th_item);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable:
                    th_Count.Value = issue.Analyzed_AppPaths_Dll_IssueListUnFixable.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // The reason stored on the issue is appended after "but ". If
                    // WhyIssueNotFixable is null, C# string concatenation treats it as empty, and
                    // the sentence ends with "but ".
                    th_Detail.Value = "AppPaths needing LoaderSearchOrder manifest fix, but " + issue.WhyIssueNotFixable;
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasUnFixable:
                    th_Count.Value = issue.Analyzed_AppPaths_Exe_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "AppPaths would need ExecutionAlias manifest fix, but target is not in package as specified.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Writes one MoreDetail per app path whether or not detail was requested. Each
                    // one carries the exe name as Name and a Reason attribute, and is appended
                    // directly to IssueDetail.
                    foreach (AnalyzedAppPath aap in issue.Analyzed_AppPaths_Exe_IssueList)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        XmlAttribute th_Name = xdoc.CreateAttribute("Name");
                        th_Name.Value = aap.ExeName;
                        th_more.Attributes.Append(th_Name);
                        XmlAttribute th_Reason = xdoc.CreateAttribute("Reason");
                        th_Reason.Value = aap.WhyNotFixable;
                        // The stored reason is kept unless some ingredient's package name ends
                        // with the exe name; in that case it is replaced by the fixed sentence
                        // about an unexpected location. The loop stops at the first match. For
                        // ExeName "tool.exe", an ingredient named
                        // "VFS\\ProgramFilesX64\\App\\tool.exe" triggers the replacement. The @
                        // before aap is only an identifier escape and does not change the
                        // comparison. _Ingredients is class state and must already be filled.
                        foreach (Ingredient ing in _Ingredients.IngredientList)
                        {
                            if (ing.PackageName.EndsWith(@aap.ExeName))
                            {
                                th_Reason.Value = "Executable is in package, but not in the expected location.";
                                break;
                            }
                        }
                        th_more.Attributes.Append(th_Reason);
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable:
                    // Counts every typelib whose IsNotFixable is false, whatever its
                    // IsPresentInManifest value. For 5 typelibs of which 2 are flagged not
                    // fixable, Count is "3". This branch writes no children.
                    int comTypelibFixableCount = 0;
                    foreach (AnalyzedComTypelib act in issue.AnalyzedTypeLibList)
                    {
                        if (!act.IsNotFixable)
                        {
                            comTypelibFixableCount++;
                        }
                    }
                    th_Count.Value = comTypelibFixableCount.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM TypeLibs missing but fixable.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_ComTypelibLackingManifestRegistrationUnFixable:
                    // An unfixable typelib must be both absent from the manifest and flagged not
                    // fixable. A not-fixable typelib that is already in the manifest is counted
                    // here in neither case.
                    int comTypelibNotPresentCount = 0;
                    foreach (AnalyzedComTypelib act in issue.AnalyzedTypeLibList)
                    {
                        if (!act.IsPresentInManifest)
                        {
                            if (act.IsNotFixable)
                            {
                                comTypelibNotPresentCount++;
                            }
                        }
                    }
                    th_Count.Value = comTypelibNotPresentCount.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM TypeLibs missing but not fixable at present.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Each qualifying typelib gets its own MoreDetail wrapping a TypeLib element
                    // with GUID and reason, so the output holds one MoreDetail per typelib rather
                    // than one shared wrapper. th_more is only declared outside the loop; a fresh
                    // element is created on each hit.
                    if (UseDetail)
                    {
                        XmlElement th_more;
                        foreach (AnalyzedComTypelib act in issue.AnalyzedTypeLibList)
                        {
                            if (!act.IsPresentInManifest)
                            {
                                if (act.IsNotFixable)
                                {
                                    th_more = xdoc.CreateElement("MoreDetail");


                                    XmlElement th_item = xdoc.CreateElement("TypeLib");
                                    XmlAttribute th_attrit = xdoc.CreateAttribute("Guid");
                                    th_attrit.Value = act.TypelibGuid;
                                    th_item.Attributes.Append(th_attrit);
                                    XmlAttribute th_attrwhy = xdoc.CreateAttribute("Reason");
                                    th_attrwhy.Value = act.WhyNotFixable;
                                    th_item.Attributes.Append(th_attrwhy);
                                    th_more.AppendChild(th_item);

                                    th_IssueDetail.AppendChild(th_more);
                                }
                            }
                        }
                    }

                    break;
                case AnalyzedIssueType.IssueType_ComInterfaceNeedingManifestRegistrationFixable:
                    // Unlike the typelib fixable count, an interface is counted only if it is both
                    // missing from the manifest and fixable. For example, 4 interfaces of which 1
                    // is already present and 1 is not fixable give Count="2".
                    int comInterfaceFixableCount = 0;
                    foreach (AnalyzedComInterface aci in issue.AnalyzedComInterfaceList)
                    {
                        if ((!aci.IsPresentInManifest) && (!aci.IsNotFixable))
                        {
                            comInterfaceFixableCount++;
                        }
                    }
                    th_Count.Value = comInterfaceFixableCount.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM Interfaces need to be added to AppXManifest.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_ComInterfaceLackingManifestRegistrationUnFixable:
                    // The unfixable interface count uses the mirror test: missing from the
                    // manifest and flagged not fixable.
                    int comInterfaceNotPresentCount = 0;
                    foreach (AnalyzedComInterface aci in issue.AnalyzedComInterfaceList)
                    {
                        if (!aci.IsPresentInManifest)
                        {
                            if (aci.IsNotFixable)
                            {
                                comInterfaceNotPresentCount++;
                            }
                        }
                    }
                    th_Count.Value = comInterfaceNotPresentCount.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM Interfaces missing but not fixable at present.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Each unfixable, missing interface gets its own MoreDetail holding an
                    // Interface element with interface GUID, owning typelib GUID and reason, in
                    // the order of the issue's list.
                    if (UseDetail)
                    {
                        XmlElement th_more;
                        foreach (AnalyzedComInterface aci in issue.AnalyzedComInterfaceList)
                        {
                            if (!aci.IsPresentInManifest)
                            {
                                if (aci.IsNotFixable)
                                {
                                    th_more = xdoc.CreateElement("MoreDetail");


                                    XmlElement th_item = xdoc.CreateElement("Interface");
                                    XmlAttribute th_attrit = xdoc.CreateAttribute("Guid");
                                    th_attrit.Value = aci.InterfaceGuid;
                                    th_item.Attributes.Append(th_attrit);
                                    XmlAttribute th_attrt = xdoc.CreateAttribute("Typelib");
                                    th_attrt.Value = aci.TypelibGuid;
                                    th_item.Attributes.Append(th_attrt);
                                    XmlAttribute th_attrwhy = xdoc.CreateAttribute("Reason");
                                    th_attrwhy.Value = aci.WhyNotFixable;
                                    th_item.Attributes.Append(th_attrwhy);
                                    th_more.AppendChild(th_item);

                                    th_IssueDetail.AppendChild(th_more);
                                }
                            }
                        }
                    }

                    break;
                case AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation:
                    // Count comes from the anti-disregardation list on the issue.
                    th_Count.Value = issue.AnalyzedFixable_Com_And_ProgId_AntiDisRegardation_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM CLSIDs and missing Interface need to be added to AppXManifest.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        // With detail, each CLSID from the fixable registrations list becomes its
                        // own MoreDetail with a Clsid element. ProgId is added only when the
                        // CLSID's ProgId is neither null nor empty.
                        foreach (AnalyzedClsid ac in issue.AnalyzedFixable_Com_Registrations_IssueList)
                        {
                            XmlElement th_more = xdoc.CreateElement("MoreDetail");

                            XmlElement th_item = xdoc.CreateElement("Clsid");
                            XmlAttribute th_attrit = xdoc.CreateAttribute("Guid");
                            th_attrit.Value = ac.clsid_guid;
                            th_item.Attributes.Append(th_attrit);
                            if ((ac.progId != null) && (ac.progId.Length > 0))
                            {
                                XmlAttribute th_attrp = xdoc.CreateAttribute("ProgId");
                                th_attrp.Value = ac.progId;
                                th_item.Attributes.Append(th_attrp);
                            }
                            th_more.AppendChild(th_item);

                            th_IssueDetail.AppendChild(th_more);
                        }
                    }

                    break;
                case AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration:
                    // The OutOfProcess branch and the InprocServer branch below both count the
                    // fixable registrations list and add no children; only their sentences differ.
                    th_Count.Value = issue.AnalyzedFixable_Com_Registrations_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM CLSIDs EXE need OutOfProcess registration.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer:
                    th_Count.Value = issue.AnalyzedFixable_Com_Registrations_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM CLSIDs need AntiDisRegardation.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_ComClsidLackingManifestRegistration:
                    // Count is every non-fixable CLSID registration, including any that the detail
                    // below leaves out.
                    th_Count.Value = issue.AnalyzedNonfixable_Com_Registrations_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "COM CLSIDs missing but not fixable at present.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more;
                        foreach (AnalyzedClsid ac in issue.AnalyzedNonfixable_Com_Registrations_IssueList)
                        {
                            // Only CLSIDs that carry a non-empty reason are written. Those with a
                            // null or empty WhyNotFixable are counted above but produce no
                            // MoreDetail.
                            if ((ac.WhyNotFixable != null) && (ac.WhyNotFixable.Length > 0))
                            {
                                th_more = xdoc.CreateElement("MoreDetail");

                                XmlElement th_item = xdoc.CreateElement("CLSID");
                                XmlAttribute th_attrit = xdoc.CreateAttribute("Guid");
                                th_attrit.Value = ac.clsid_guid;
                                th_item.Attributes.Append(th_attrit);
                                XmlAttribute th_watts = xdoc.CreateAttribute("Reason");
                                th_watts.Value = ac.WhyNotFixable;
                                th_item.Attributes.Append(th_watts);

                                th_more.AppendChild(th_item);

                                // For control-panel applets, an Applet element is added beside the
                                // CLSID element inside the same MoreDetail. It gets one attribute
                                // for each applet property that is not null, so an applet with
                                // every property null yields an empty Applet element.
                                if (ac.isControlPanelApplet)
                                {
                                    XmlElement th_item1 = xdoc.CreateElement("Applet");
                                    if (ac.ControlPanelApplicationName != null)
                                    {
                                        XmlAttribute th_attrn = xdoc.CreateAttribute("AppletName");
                                        th_attrn.Value = ac.ControlPanelApplicationName;
                                        th_item1.Attributes.Append(th_attrn);
                                    }
                                    if (ac.ControlPanelDisplayName != null)
                                    {
                                        XmlAttribute th_attrn = xdoc.CreateAttribute("DisplayName");
                                        th_attrn.Value = ac.ControlPanelDisplayName;
                                        th_item1.Attributes.Append(th_attrn);
                                    }
                                    if (ac.ControlPanelCategory != null)
                                    {
                                        XmlAttribute th_attrn = xdoc.CreateAttribute("Category");
                                        th_attrn.Value = ac.ControlPanelCategory;
                                        th_item1.Attributes.Append(th_attrn);
                                    }
                                    if (ac.ControlPanelTasksFileUrl != null)
                                    {
                                        XmlAttribute th_attrn = xdoc.CreateAttribute("TaskFileUrl");
                                        th_attrn.Value = ac.ControlPanelTasksFileUrl;
                                        th_item1.Attributes.Append(th_attrn);
                                    }
                                    if (ac.ControlPanelInfoTip != null)
                                    {
                                        XmlAttribute th_attrn = xdoc.CreateAttribute("InfoTip");
                                        th_attrn.Value = ac.ControlPanelInfoTip;
                                        th_item1.Attributes.Append(th_attrn);
                                    }
                                    if (ac.ControlPanelIcon != null)
                                    {
                                        XmlAttribute th_attrn = xdoc.CreateAttribute("Icon");
                                        th_attrn.Value = ac.ControlPanelIcon;
                                        th_item1.Attributes.Append(th_attrn);
                                    }
                                    if (ac.ControlPanelLocalizedString != null)
                                    {
                                        XmlAttribute th_attrn = xdoc.CreateAttribute("LocalizedString");
                                        th_attrn.Value = ac.ControlPanelLocalizedString;
                                        th_item1.Attributes.Append(th_attrn);
                                    }

                                    th_more.AppendChild(th_item1);
                                }

                                th_IssueDetail.AppendChild(th_more);
                            }
                        }
                    }

                        break;
                case AnalyzedIssueType.IssueType_ComProgIdNeedingManifestRegistrationFixable:
                    // One MoreDetail per ProgId is written whether or not detail was requested,
                    // and this branch sets neither Count nor Detail. Related_Clsid appears only
                    // when the ProgId's CLSID is not null.
                    foreach (AnalyzedComProgId acpi in issue.AnalyzedNonfixable_Com_ProgIdRegistrations_IssueList)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");

                        XmlElement th_item = xdoc.CreateElement("ProgId");
                        XmlAttribute th_attrn = xdoc.CreateAttribute("Name");
                        th_attrn.Value = acpi.ProgId;
                        th_item.Attributes.Append(th_attrn);
                        if (acpi.CLSID != null)
                        {
                            XmlAttribute th_attrg = xdoc.CreateAttribute("Related_Clsid");
                            th_attrg.Value = acpi.CLSID;
                            th_item.Attributes.Append(th_attrg);
                        }
                        th_more.AppendChild(th_item);

                        th_IssueDetail.AppendChild(th_more);
                    }
                    break;
                case AnalyzedIssueType.IssueType_ComProgIdLackingManifestRegistrationUnFixable:

                    {
                        // The unfixable ProgId branch also writes one MoreDetail per entry
                        // regardless of UseDetail, with the same Name and Related_Clsid rules as
                        // the branch above.
                        foreach (AnalyzedComProgId acpi in issue.AnalyzedNonfixable_Com_ProgIdRegistrations_IssueList)
                        {
                            XmlElement th_more = xdoc.CreateElement("MoreDetail");

                            XmlElement th_item = xdoc.CreateElement("ProgId");
                            XmlAttribute th_attrn = xdoc.CreateAttribute("Name");
                            th_attrn.Value = acpi.ProgId;
                            th_item.Attributes.Append(th_attrn);
                            if (acpi.CLSID != null)
                            {
                                XmlAttribute th_attrg = xdoc.CreateAttribute("Related_Clsid");
                                th_attrg.Value = acpi.CLSID;
                                th_item.Attributes.Append(th_attrg);
                            }
                            th_more.AppendChild(th_item);

                            if (acpi.WhyNotFixable != null)
                            {
                                XmlElement th_item1 = xdoc.CreateElement("Reason");
                                XmlAttribute th_attrn1 = xdoc.CreateAttribute("WhyNot");
                                th_attrn1.Value = acpi.WhyNotFixable;
                                th_item.Attributes.Append(th_attrn1);

                                th_more.AppendChild(th_item1);
                            }

                            th_IssueDetail.AppendChild(th_more);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueType_DotNetDesktopRuntimeRequiermentDetected:
                    // The .NET desktop runtime sentence depends on IssueNotFixableAtCurrent, and
                    // no Count is written.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "DotNetDesktopRuntime detected.  It will not be added as a package dependency due to unresolved Microsoft issues.";
                    } else
                    {
                        th_Detail.Value = "DotNetDesktopRuntime detected.  It may be added as a package dependency. Able to fix.";
                    }

                    // Every detected dependency is listed regardless of UseDetail, as a MoreDetail
                    // holding one Dependency element. Name is taken from GetNamedVersion and
                    // Version from GetBitness.
                    foreach (AnalyzedDotNetDependency add in issue.AnalyzedDotNetDepedenciesDetectedList)
                    {
                        XmlElement th_item = xdoc.CreateElement("MoreDetail");
                        XmlElement th_itemg = xdoc.CreateElement("Dependency");
                        XmlAttribute th_attrg = xdoc.CreateAttribute("Name");
                        th_attrg.Value = add.GetNamedVersion;
                        th_itemg.Attributes.Append(th_attrg);

                        XmlAttribute th_attrg1 = xdoc.CreateAttribute("Version");
                        th_attrg1.Value = add.GetBitness;
                        th_itemg.Attributes.Append(th_attrg1);

                        th_item.AppendChild(th_itemg);
                        th_IssueDetail.AppendChild(th_item);
                    }

                    // Detail is appended after the children are built. The DOM keeps attributes
                    // and child nodes apart, so this order does not change where either appears.
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypePkgDef:
                    th_Count.Value = issue.AnalyzedPkgDefList.Count().ToString() + " files of type .PkgDef detected. It is unknown if these require manifest support and this is just a warning.";
                    break;
                case AnalyzedIssueType.IssueTypeAppVScriptDetected:
                    th_Count.Value = issue.AnalyzedAppVScriptList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "App-V script detected - manual intervention required.";
                    th_IssueDetail.Attributes.Append(th_Detail);
                    // App-V scripts are listed only when detail is requested and the issue is
                    // marked not fixable. Each script gets its own MoreDetail with its event type
                    // as text and its path.
                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        foreach (var a in issue.AnalyzedAppVScriptList)
                        {
                            XmlElement th_more = xdoc.CreateElement("MoreDetail");
                            XmlElement th_item = xdoc.CreateElement("Script");
                            XmlAttribute th_attag = xdoc.CreateAttribute("Type");
                            th_attag.Value = a.EventType.ToString();
                            th_item.Attributes.Append(th_attag);
                            XmlAttribute th_attrp = xdoc.CreateAttribute("Path");
                            th_attrp.Value = a.Path;
                            th_item.Attributes.Append(th_attrp);
                            th_more.AppendChild(th_item);
                            th_IssueDetail.AppendChild(th_more);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueType_ShortCut_LinkToMissingTarget:
                    th_Count.Value = issue.AnalyzedShortcutsToMissingTargetList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Shortcuts that link to missing targets.";
                    th_IssueDetail.Attributes.Append(th_Detail);
                    // Missing-target shortcuts are listed under the same two conditions as App-V
                    // scripts, one MoreDetail per shortcut.
                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        foreach (global::RepackageMsix.Interfaces.StartMenuItem smi in issue.AnalyzedShortcutsToMissingTargetList)
                        {
                            XmlElement th_more = xdoc.CreateElement("MoreDetail");
                            XmlElement th_item = xdoc.CreateElement("Shortcut");
                            // A shortcut gets LnkFile or UrlFile according to its kind. An item
                            // that is neither still gets a Shortcut element carrying only its
                            // effective target.
                            if (smi.IsLnkTypeItem)
                            {
                                XmlAttribute th_lnk = xdoc.CreateAttribute("LnkFile");
                                th_lnk.Value = smi.ShortcutFilePath;
                                th_item.Attributes.Append(th_lnk);
                            }
                            else if (smi.IsUrlTypeItem)
                            {
                                XmlAttribute th_url = xdoc.CreateAttribute("UrlFile");
                                th_url.Value = smi.ShortcutFilePath;
                                th_item.Attributes.Append(th_url);
                            }
                            XmlAttribute th_targets = xdoc.CreateAttribute("Target");
                            th_targets.Value = smi.GetEffectiveTarget;
                            th_item.Attributes.Append(th_targets);
                            th_more.AppendChild(th_item);
                            th_IssueDetail.AppendChild(th_more);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueType_ShortCut_LinkToURL:
                    // th_Count starts at "0" and is parsed and incremented as text for each
                    // qualifying LNK item. With three LNK items of which two qualify, Count ends
                    // at "2". The list used here is held on the class, so it must be filled before
                    // the call.
                    th_Count.Value = "0";
                    if (AnalyzedShortcutsToMissingTargetList.Count() > 0)
                    {
                        foreach (global::RepackageMsix.Interfaces.StartMenuItem a in AnalyzedShortcutsToMissingTargetList)
                        {
                            // Non-LNK items are skipped before Lnkfile is read, so .url shortcuts
                            // never reach the three Lnkfile checks.
                            if (a.IsLnkTypeItem)
                            {
                                if (a.Lnkfile.IsLinkToUrl || (a.Lnkfile.TargetOfLnkWasUrlFile) || (a.Lnkfile.TargetOfLnkWasWebsiteFile))
                                {
                                    th_Count.Value = (int.Parse(th_Count.Value) + 1).ToString();
                                }
                            }
                        }
                    }
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "LNK shortcuts to URLs need PSF.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (global::RepackageMsix.Interfaces.StartMenuItem a in AnalyzedShortcutsToMissingTargetList)
                        {
                            if (a.IsLnkTypeItem)
                            {
                                // The detail uses the same three-way test as the count. Each
                                // Shortcut stores the menu item name under LnkFile and the LNK's
                                // target path under Target.
                                if (a.Lnkfile.IsLinkToUrl || (a.Lnkfile.TargetOfLnkWasUrlFile) || (a.Lnkfile.TargetOfLnkWasWebsiteFile))
                                {
                                    XmlElement th_item = xdoc.CreateElement("Shortcut");
                                    XmlAttribute th_attrp = xdoc.CreateAttribute("LnkFile");
                                    th_attrp.Value = a.GetMenuItemName;
                                    th_item.Attributes.Append(th_attrp);
                                    XmlAttribute th_targets = xdoc.CreateAttribute("Target");
                                    th_targets.Value = a.Lnkfile.TargetPath;
                                    th_item.Attributes.Append(th_targets);
                                    th_more.AppendChild(th_item);
                                }
                            }
                            th_IssueDetail.AppendChild(th_more);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueTypeRunRegistryEntryNotFixed:
                    th_Count.Value = issue.AnalyzedRunRegistryEntryList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Unfixed Run keys detected.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Run entries are appended straight under IssueDetail as Entry elements, after
                    // one Documentation element, with no MoreDetail wrapper. Each entry's own IsLM
                    // and IsRunOnce flags pick its Hive and Type text.
                    if (UseDetail)
                    {
                        XmlElement th_Doc = xdoc.CreateElement("Documentation");
                        th_Doc.InnerText = "A number of Run registry entries are in the package.  This may be an indication of something to run at logon.  But it might also be background garbage captured.";
                        th_IssueDetail.AppendChild(th_Doc);

                        foreach (AnalyzedRunRegistryEntry a in AnalyzedRunRegistryEntryList)
                        {
                            XmlElement th_mr = xdoc.CreateElement("Entry");
                            XmlAttribute th_hive = xdoc.CreateAttribute("Hive");
                            if (a.IsLM)
                            {
                                th_hive.Value = "LMCU";
                            }
                            else
                            {
                                th_hive.Value = "HKCU";
                            }
                            th_mr.Attributes.Append(th_hive);
                            XmlAttribute th_type = xdoc.CreateAttribute("Type");
                            if (a.IsRunOnce)
                            {
                                th_type.Value = "RunOnce";
                            }
                            else
                            {
                                th_type.Value = "Run";
                            }
                            th_mr.Attributes.Append(th_type);
                            XmlAttribute th_name = xdoc.CreateAttribute("Name");
                            th_name.Value = a.ItemName;
                            th_mr.Attributes.Append(th_name);
                            XmlAttribute th_cmd = xdoc.CreateAttribute("Command");
                            th_cmd.Value = a.ItemName;
                            th_mr.Attributes.Append(th_cmd);

                            th_IssueDetail.AppendChild(th_mr);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueTypeRunOnceRegistryEntryNotSupportable:
                    th_Count.Value = issue.AnalyzedRunOnceRegistryEntryList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Unfixable RunOnce keys detected.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // RunOnce entries get the same layout as the Run branch: a Documentation
                    // paragraph followed by flat Entry elements whose Hive and Type come from each
                    // entry's flags.
                    if (UseDetail)
                    {
                        XmlElement th_Doc = xdoc.CreateElement("Documentation");
                        th_Doc.InnerText = "A number of RunOnce registry entries are in the package.  This may be an indication of missing installation portions of the install.  But it might also be background garbage captured.";
                        th_IssueDetail.AppendChild(th_Doc);

                        foreach (AnalyzedRunOnceRegistryEntry a in AnalyzedRunOnceRegistryEntryList)
                        {
                            XmlElement th_mr = xdoc.CreateElement("Entry");
                            XmlAttribute th_hive = xdoc.CreateAttribute("Hive");
                            if (a.IsLM)
                            {
                                th_hive.Value = "LMCU";
                            }
                            else
                            {
                                th_hive.Value = "HKCU";
                            }
                            th_mr.Attributes.Append(th_hive);
                            XmlAttribute th_type = xdoc.CreateAttribute("Type");
                            if (a.IsRunOnce)
                            {
                                th_type.Value = "RunOnce";
                            }
                            else
                            {
                                th_type.Value = "Run";
                            }
                            th_mr.Attributes.Append(th_type);
                            XmlAttribute th_name = xdoc.CreateAttribute("Name");
                            th_name.Value = a.ItemName;
                            th_mr.Attributes.Append(th_name);
                            XmlAttribute th_cmd = xdoc.CreateAttribute("Command");
                            th_cmd.Value = a.ItemName;
                            th_mr.Attributes.Append(th_cmd);

                            th_IssueDetail.AppendChild(th_mr);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueTypeUnsupportedExecutable:
                    th_Count.Value = issue.AnalyzedUnsupportedExecutableList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Executable files that are invalid.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // With detail, a Documentation paragraph comes first, then one MoreDetail per
                    // unsupported executable holding an Executable element with its cause and
                    // package path.
                    if (UseDetail)
                    {
                        XmlElement th_Doc = xdoc.CreateElement("Documentation");
                        th_Doc.InnerText = "Some executables are not supported in 64-bit Windows.  If 16-bit this is a clue that the app should be wrapped in an emulator like DosBox, but sometimes it is just an obsolete dll, or dll for ARM processors, that the installer still drops down but the app never uses it.";
                        th_IssueDetail.AppendChild(th_Doc);

                        foreach (AnalyzedUnsupportedExecutable a in AnalyzedUnsupportedExecutableList)
                        {
                            XmlElement th_md = xdoc.CreateElement("MoreDetail");
                            XmlElement th_mr = xdoc.CreateElement("Executable");
                            XmlAttribute th_cause = xdoc.CreateAttribute("Cause");
                            th_cause.Value = a.Type;
                            th_mr.Attributes.Append(th_cause);
                            XmlAttribute th_path = xdoc.CreateAttribute("File");
                            th_path.Value = a.GetPackagePath;
                            th_mr.Attributes.Append(th_path);
                            th_md.AppendChild(th_mr);

                            th_IssueDetail.AppendChild(th_md);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueType_BadOopsInPackage:
                    th_Count.Value = issue.AnalyzedBadOppsInPackageList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Files that could not be extracted from the original package.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Files that failed extraction are listed after a Documentation paragraph.
                    // Each becomes a MoreDetail whose File attribute sits directly on it, with no
                    // inner element.
                    if (UseDetail)
                    {
                        XmlElement th_Doc = xdoc.CreateElement("Documentation");
                        th_Doc.InnerText = "While we use the official supported API from Microsoft to extract files from the package, there are a few packages where this fails for certain files.  The end result is that these files will be missing from your package.";
                        th_IssueDetail.AppendChild(th_Doc);

                        foreach (Ingredient a in AnalyzedBadOppsInPackageList)
                        {
                            XmlElement th_mr = xdoc.CreateElement("MoreDetail");
                            XmlAttribute th_attr = xdoc.CreateAttribute("File");
                            th_attr.Value = a.PackageName;
                            th_mr.Attributes.Append(th_attr);

                            th_IssueDetail.AppendChild(th_mr);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueType_SingleStartMenuHasFolder:
                    // A single Start Menu item in a folder gets only a sentence; there is no count
                    // because there is exactly one item.
                    th_Detail.Value = "The package contains a single Start Menu item in a folder. The folder may be removed.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                // The newer-VC-runtime notice has no count or detail attributes. It always writes
                // one Documentation element holding three Info paragraphs, whether or not detail
                // was requested. The braces only scope the local names to this case.
                case AnalyzedIssueType.IssueTypeVCRuntimeNewer:
                    {
                        XmlElement th_more1 = xdoc.CreateElement("Documentation");
                        XmlElement th_item1 = xdoc.CreateElement("Info");
                        th_item1.InnerText = "The vendor added a newer version of VCRuntime files in private folders that are newer than the VCRuntimes placed in the SystemX## folders for the PSF.";
                        th_more1.AppendChild(th_item1);

                        XmlElement th_item2 = xdoc.CreateElement("Info");
                        th_item2.InnerText = "This may lead to a runtime issue or crash.";
                        th_more1.AppendChild(th_item2);

                        XmlElement th_item3 = xdoc.CreateElement("Info");
                        th_item3.InnerText = "The best solution is to use the optional fixup to remove VCRuntimes from the package, and then deploy the latest version to client systems externally.";
                        th_more1.AppendChild(th_item3);

                        th_IssueDetail.AppendChild(th_more1);
                    }

                    break;
                case AnalyzedIssueType.IssueType_IncorrectFTADefault:
                    // Count is the number of FTA shell entries whose default verb was set
                    // incorrectly; no children are written.
                    th_Count.Value = issue.FTA_AnalyzedRegistryFTAShellInCorrectlySetDefaultList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "FTA Shell Integration with Verbs incorrectly set as default.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_UnnecessarySchemas_ForRemoval:
                    th_Detail.Value = "Unnecessary and/or unavailable schemas referenced in the AppXManifest should be removed.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable:
                    // The loader-search-order count reads a list held on the class rather than on
                    // the issue, so that list must be filled first.
                    th_Count.Value = AnalyzedPathToLoaderSearchOrderListFixable.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Path to LoaderSearchOrder manifest fixes required.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable:
                    th_Count.Value = issue.Analyzed_AppPaths_Dll_IssueListFixable.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "AppPaths requires LoaderSearchOrder manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    // Always writes, regardless of UseDetail, one MoreDetail per app path with
                    // Count and Reason. A path with 2 directories to handle gets Count="2
                    // directories".
                    foreach (AnalyzedAppPath aap in issue.Analyzed_AppPaths_Dll_IssueListFixable)
                    {
                        XmlElement th_md = xdoc.CreateElement("MoreDetail");
                        XmlAttribute th_fcount = xdoc.CreateAttribute("Count");
                        th_fcount.Value = aap.GetCountOfDirectoriesToFix.ToString() + " directories";
                        th_md.Attributes.Append(th_fcount);
                        XmlAttribute th_reason = xdoc.CreateAttribute("Reason");
                        th_reason.Value = aap.WhyNotFixable;
                        th_md.Attributes.Append(th_reason);
                        th_IssueDetail.AppendChild(th_md);

                        foreach (AppPathDirectory apd in aap.Directories)
                        {
                            // A directory is listed only when it is a loader-search-order
                            // candidate and is not already in it. These Folder entries are
                            // siblings of the app path's MoreDetail, not its children, so the
                            // output reads as one flat sequence in which each path's summary comes
                            // just before its folders.
                            if ((apd.IsCandidateForLSO) && (!apd.IsInLSO))
                            {
                                XmlElement th_fit = xdoc.CreateElement("MoreDetail");
                                XmlAttribute th_fattr = xdoc.CreateAttribute("Folder");
                                th_fattr.Value = apd.Directory;
                                th_fit.Attributes.Append(th_fattr);

                                th_IssueDetail.AppendChild(th_fit);
                            }
                        }
                    }

                    break;
                case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable:
                    th_Count.Value = issue.Analyzed_AppPaths_Exe_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "AppPaths  may need ExecutionAlias manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder:
                    th_Count.Value = issue.AnalyzedCandidateForLoaderSearchOrderList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // The flag picks the sentence, and each path appends Detail exactly once.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Unfixable LoaderSearchOrder directories with dlls.";
                        th_IssueDetail.Attributes.Append(th_Detail);
                    }
                    else
                    {
                        th_Detail.Value = "LoaderSearchOrder manifest fixes for directories with dlls.";
                        th_IssueDetail.Attributes.Append(th_Detail);
                    }

                    if (UseDetail)
                    {
                        XmlElement th_Doc = xdoc.CreateElement("Documentation");
                        th_Doc.InnerText = "A number of directories have dlls in them making them candidates for the LoaderSearchOrder package extension in the AppXManifest. This list is limited by Microsoft to no more than 5 entries being supported. Additional entries will not be added.";
                        th_IssueDetail.AppendChild(th_Doc);

                        // Entries already in the current manifest count toward the limit of 5
                        // stated in the Documentation text. With 3 already listed and 4
                        // candidates, the running totals are 4, 5, 6 and 7, so the first two
                        // candidates are marked True and the last two carry the limit message.
                        int AlreadyListed = CountLoaderSearchOrder(_Current_AppXManifest);
                        int AdditionalToList = 0;

                        // Candidates come from a list held on the class, in its order, so earlier
                        // candidates take the remaining slots first.
                        foreach (string a in AnalyzedLoaderSearchOrderCandidateList)
                        {
                            XmlElement th_fit = xdoc.CreateElement("Candidate");
                            XmlAttribute th_attr = xdoc.CreateAttribute("Path");
                            th_attr.Value = a;
                            th_fit.Attributes.Append(th_attr);

                            AdditionalToList++;
                            XmlAttribute th_fixable = xdoc.CreateAttribute("Fixable");
                            if (AdditionalToList + AlreadyListed > 5)
                            {
                                th_fixable.Value = "False; Limit of 5 entries allowed.";
                            }
                            else
                            {
                                th_fixable.Value = "True";
                            }
                            th_fit.Attributes.Append(th_fixable);

                            th_IssueDetail.AppendChild(th_fit);
                        }
                    }
                    break;
                case AnalyzedIssueType.IssueType_AddSplashScreen:
                    // Splash screens get only a sentence chosen by the not-fixable flag; no count
                    // and no children.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Requested SplashScreens not fixable due to missing Manifest Support.";
                    }
                    else
                    {
                        th_Detail.Value = "Requested SplashScreens require Manifest fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment:
                    // Services with file-path arguments are reported by sentence only.
                    th_Detail.Value = "One or more windows service has a file-based argument incorrectly captured require manifest fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);
                    break;
                case AnalyzedIssueType.IssueType_RegistrationFreeCom_NeedingManifestSupport:
                    th_Detail.Value = "Registration-free COM detected. No action to take currently.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_HasInternalAppInstallerSetting:
                    th_Detail.Value = "Internal AppInstaller Update setting present and you might want to disable it.";
                    th_IssueDetail.Attributes.Append(th_Detail);
                    break;
                case AnalyzedIssueType.IssueType_HasInternalAppInstallerFile:
                    th_Detail.Value = "Internal AppInstaller file present.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_HasJava:
                    th_Detail.Value = "Java Runtime detected, may want to block newer versions (requires Psf/RegLegacyFixup).";
                    th_IssueDetail.Attributes.Append(th_Detail);
                    // VersionInPackage holds the text form of the Java version found in the
                    // package, added beside the sentence.
                    XmlAttribute th_JavaVersion = xdoc.CreateAttribute("VersionInPackage");
                    th_JavaVersion.Value = issue.AnalyzedJavaVersion.ToString();
                    th_IssueDetail.Attributes.Append(th_JavaVersion);

                    break;
                case AnalyzedIssueType.IssueType_AddFirewallRulesToManifest:
                    th_Detail.Value = "Firewall rules need Desktop2 manifest to fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_RemoveFirewallRulesFromManifest:
                    th_Detail.Value = "Firewall rules need to be removed.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_EventProvider_NeedingManifestSupport:
                    // No Count is written. Each event manifest file is listed as a MoreDetail with
                    // its package file name, regardless of UseDetail.
                    th_Detail.Value = "ETW Manifest cannot be fixed because it would need Desktop8 manifest fix and an unavilable shim.";
                    foreach (var a in issue.Analyzed_EventHandlerManFile_IssueList)
                    {
                        XmlElement th_item = xdoc.CreateElement("MoreDetail");
                        XmlAttribute th_attrn = xdoc.CreateAttribute("FileName");
                        th_attrn.Value = a.ManFileNamePackage;
                        th_item.Attributes.Append(th_attrn);

                        // Provider is added only when both the provider object and its name are
                        // non-null, so a manifest without a named provider yields a MoreDetail
                        // holding just FileName.
                        if ((a.Provider != null) && (a.Provider.Name != null))
                        {
                            XmlAttribute th_attrg = xdoc.CreateAttribute("Provider");
                            th_attrg.Value = a.Provider.Name;
                            th_item.Attributes.Append(th_attrg);
                        }
                        th_IssueDetail.AppendChild(th_item);
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_IsCandidateFor_InstalledLocationVirtualization:
                    th_Detail.Value = "Add 'InstalledLocationVirtualization' to the AppXManifest.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_IsCandidateFor_DisableElectronSandbox:
                    // The flag picks between the two Electron sandbox sentences; nothing else is
                    // written.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Disable the ELECTRON and Chromium Sandboxes.  It will not be added unless Psf/EnvVarFixup is added first.";
                    } else
                    {
                        th_Detail.Value = "Disable the ELECTRON and Chromium Sandboxes.  Adds environment variable to disable.";
                    }

                    th_IssueDetail.Attributes.Append(th_Detail);
                    break;
                case AnalyzedIssueType.IssueType_IsCandidateFor_packageWriteRedirectionCompatibilityShim:
                    // This candidate branch, and the two copy-DLL branches after it, carry no
                    // counts or children. The flag only swaps in the wording for when the option
                    // is unavailable.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Adding this to the manifest allows package files to be updated without use of FRF/MFR. It is not available for this package.";
                    }
                    else
                    {
                        th_Detail.Value = "Adding this to the manifest allows package files to be updated without use of FRF/MFR. This does not apply to VFS\\AppData or VFS\\LocalAppData or VFS\\Common AppData.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);
                    break;
                case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToSystemFolders:
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Copying package dlls to the System32/SysWow64 folders is an alternative solution to dll not found issues. It is not available for this package.";
                    }
                    else
                    {
                        th_Detail.Value = "Copying package dlls to the System32/SysWow64 folders is an alternative solution to dll not found issues. Do this instead of, or in addition to, PSF DynamicLibraryFixup or LoaderSearchOrder.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);
                    break;
                case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToPkgRoot:
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Copying package dlls to the package root folder is an alternative solution to dll not found issues. Only applicable when all dlls are same bitness, it is not available for this package.";
                    }
                    else
                    {
                        th_Detail.Value = "Copying package dlls to the package root folder is an alternative solution to dll not found issues. Only applicable when all dlls are same bitness. Do this instead of, or in addition to, PSF DynamicLibraryFixup or LoaderSearchOrder.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);
                    break;
                case AnalyzedIssueType.IssueType_IsCandidateFor_AllowElevation_Capability:
                    // The capability candidates here and in the next two branches each write one
                    // fixed sentence.
                    th_Detail.Value = "Add 'Allow Elevation' capability to AppXManifest.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_AddCapability_InternetClient:
                    th_Detail.Value = "Add 'Internet Client' capability to AppXManifest.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_AddCapability_InternetClientServer:
                    th_Detail.Value = "Add 'Internet ClientServer' capability to AppXManifest.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueTypeVCRuntime:
                    int vcRuntimeCount = 0;
                    // Only replaceable runtime files are counted. For example, 6 runtime files of
                    // which 4 are replaceable give Count="4".
                    foreach (AnalyzedVC_RuntimeFile avrf in issue.AnalyzedVCRuntimeFileList)
                    {
                        if (avrf.IsReplaceable)
                        {
                            vcRuntimeCount++;
                        }
                    }
                    th_Count.Value = vcRuntimeCount.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "VC++ Runtime replaceable redistributables.";
                    th_IssueDetail.Attributes.Append(th_Detail);
                    break;
                case AnalyzedIssueType.IssueType_DotNetDepedenciesDetected:
                    // Count comes from the issue's dependency list.
                    th_Count.Value = issue.AnalyzedDotNetDepedenciesDetectedList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "We detected indications of dependencies on .Net.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_item2 = xdoc.CreateElement("Documentation");
                        XmlElement th_item = xdoc.CreateElement("Info");
                        th_item.InnerText = "The package has a number of DotNet dependencies.  These are not currently supported in the AppXManifest.  The package will need the runtimes to be externally installed.";
                        th_item2.AppendChild(th_item);
                        // The detail Entry elements come from the dependency list held on the
                        // class. The Documentation element wraps both the Info text and every
                        // Entry, so this branch adds no MoreDetail.
                        foreach (AnalyzedDotNetDependency adnd in Analyzed_DotNetDependenciesList)
                        {
                            XmlElement th_item3 = xdoc.CreateElement("Entry");
                            XmlAttribute th_attrg = xdoc.CreateAttribute("Version");
                            th_attrg.Value = adnd.GetNamedVersion;
                            th_item3.Attributes.Append(th_attrg);

                            th_item2.AppendChild(th_item3);
                        }
                        th_IssueDetail.AppendChild(th_item2);
                    }

                    break;
                case AnalyzedIssueType.IssueType_UiAccessDetected:
                    th_Count.Value = issue.AnalyzedFileWithUiAccessList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    // The flag picks the UiAccess sentence, and, together with UseDetail, gates
                    // the file list below.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "exe files have in/ex-ternal manifest with UiAccess=true. Unable to fix.";
                    }
                    else
                    {
                        th_Detail.Value = "exe files have in/ex-ternal manifest with UiAccess=true. Able to fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if ((UseDetail) && (issue.IssueNotFixableAtCurrent))
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        // Each file with UiAccess becomes a Handler element carrying the
                        // ingredient's package name, all under one MoreDetail.
                        foreach (AnalyzedFileWithUiAccess afwua in issue.AnalyzedFileWithUiAccessList)
                        {
                            XmlElement th_item = xdoc.CreateElement("Handler");
                            XmlAttribute th_file = xdoc.CreateAttribute("File");
                            th_file.Value = afwua.ingredient.PackageName;
                            th_item.Attributes.Append(th_file);

                            th_more.AppendChild(th_item);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;
                case AnalyzedIssueType.IssueType_WebView2RequiementDetected:
                    // WebView2 gets only a sentence chosen by the not-fixable flag.
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "WebView2 detected.  It will not be added as a package dependency due to unresolved Microsoft issues.";
                    }
                    else
                    {
                        th_Detail.Value = "WebView2 detected.  It may be added as a package dependency. Able to fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_MissingStartupExtension:
                    th_Detail.Value = "An original lnk file in the Startup folder without Startup extension in the AppXManifest should be fixed.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu:
                    // appear to be informational only - use default warning
                    break;
                case AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias:
                    // Appear to be informational only - use default warning
                    break;
                case AnalyzedIssueType.IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest:
                    break;
                case AnalyzedIssueType.IssueType_MissingFile:
                    // Count is the number of files that the manifest references but the package
                    // lacks.
                    th_Count.Value = issue.Analyzed_MissingFiles.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Files referenced in the AppXManifest are missing and require fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_BadLnk_Desktop7Shortcut:
                    // Desktop7 shortcut issues and App-V empty folders below are summarized by
                    // count and sentence only.
                    th_Count.Value = issue.Analyzed_Desktop7Shortcut_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Desktop7:shortcuts need fixing.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_MissingAppVEmptyFolders:
                    th_Count.Value = issue.AnalyzedAppVEmptyFolders_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Empty Folders from App-V Conversion need fixing.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                // This branch and the ones after it up to the font case leave the element bare: no
                // attributes and no children.
                case AnalyzedIssueType.IssueType_DisableMultipleInstancesOnApps:
                    // Has no visual description at this time.
                    break;
                case AnalyzedIssueType.IssueType_TerminateChildren:
                    break;
                case AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval:
                    break;
                case AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval:
                    break;
                case AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations:
                    break;
                case AnalyzedIssueType.IssueType_MultipleStartMenuShortcutsNeedFolderOrganization:
                    break;
                // Both stacked case labels share the same empty body.
                case AnalyzedIssueType.IssueType_Fix_MasterPackager:
                case AnalyzedIssueType.IssueType_Fix_AdvancedInstaller:
                    break;
                case AnalyzedIssueType.IssueTypeFontsNeedingManifestSupport:
                    // Count is the number of font ingredients. With detail, each one is listed as
                    // an Ingredient element named by its package name under one MoreDetail.
                    th_Count.Value = issue.IngredientList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "Missing Fonts require fix.";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        foreach (Ingredient af in issue.IngredientList)
                        {
                            XmlElement th_item = xdoc.CreateElement("Ingredient");
                            XmlAttribute th_attrs = xdoc.CreateAttribute("Name");
                            th_attrs.Value = af.PackageName;
                            th_item.Attributes.Append(th_attrs);
                            th_more.AppendChild(th_item);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }
                    break;

                case AnalyzedIssueType.IssueTypeFTA_Type_NotSupported:
                    // The list's Count property is used here instead of the LINQ Count() call;
                    // both give the same number.
                    th_Count.Value = issue.AnalyzedFTA_Type_NotSupportedList.Count.ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    th_Detail.Value = "FTA Type not supported (reserved for system use).";
                    th_IssueDetail.Attributes.Append(th_Detail);

                    if (UseDetail)
                    {
                        XmlElement th_more = xdoc.CreateElement("MoreDetail");
                        // Each reserved extension becomes a FileType element with an Extension
                        // attribute, in list order.
                        foreach (string a in issue.AnalyzedFTA_Type_NotSupportedList)
                        {
                            XmlElement th_ext = xdoc.CreateElement("FileType");
                            XmlAttribute th_attrs = xdoc.CreateAttribute("Extension");
                            th_attrs.Value = a;
                            th_ext.Attributes.Append(th_attrs);
                            th_more.AppendChild(th_ext);
                        }
                        th_IssueDetail.AppendChild(th_more);
                    }

                    break;

                case AnalyzedIssueType.IssueType_Squirrel:
                    // Count is the number of Squirrel updater entries. The flag says whether the
                    // environment-variable fixup is still required first.
                    th_Count.Value = issue.Analyzed_Squirrel_Data_IssueList.Count().ToString();
                    th_IssueDetail.Attributes.Append(th_Count);
                    if (issue.IssueNotFixableAtCurrent)
                    {
                        th_Detail.Value = "Squirrel style updaters detected, but Psf EnvVarFixup required to fix.";
                    }
                    else
                    {
                        th_Detail.Value = "Squirrel style updaters detected require fix.";
                    }
                    th_IssueDetail.Attributes.Append(th_Detail);

                    break;
                case AnalyzedIssueType.IssueType_RemoveUninstallers:
                    break;
                case AnalyzedIssueType.IssueType_Fix_ShortNamesInCom:
                    break;
                // Unknown and placeholder types, like any type without a case, fall through to an
                // element with no attributes and no children.
                case AnalyzedIssueType.IssueTypeUnknown:
                    break;
                case AnalyzedIssueType.IssueType_PlaceholderForNoIssues:
                    break;
                default:
                    break;
            }

            // The element returns without being attached; the caller decides where it goes in
            // xdoc.
            return th_IssueDetail;
        }
    }
}
