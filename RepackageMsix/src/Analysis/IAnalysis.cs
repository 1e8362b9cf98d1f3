/*
 * Builds the "InitialSuggestedFixes" section of an XML analysis report from the issue lists held
 * on the IAnalysis instance. Analyze_OutputReport_Suggestions reads AnalyzedPrePsfList,
 * AnalyzedIssueRecommendedList, AnalyzedReasonsYouNeedThePsf, AnalyzedIssueOptionalList and
 * AnalyzedIssueUnfixedInfoList, so these must be filled before it is called. It writes the
 * subsections in a fixed order: PrePsfSuggestions, PsfSuggestions, RecommendedFixes,
 * OptionalFixes, DetectedUnfixable. Per-issue detail for the last three comes from GenIssueDetail.
 * The finished section is attached to the caller's root only at the end, and an exception instead
 * appends a DocumentationError element.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.Eventing.Reader;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using RepackageMsix.Analysis;
namespace RepackageMsix.Analysis
{
    /// <summary>
    /// The report is written in parts.. the code below is the part which writes all the various suggested fixes..
    /// </summary>
    public partial class IAnalysis

    {
        #region REPORT


        /// <summary>
        /// Every node is created from xdoc so it can be appended into the caller's tree under root.
        /// On success root gains one InitialSuggestedFixes child. On an exception thrown before the
        /// final append, it gains a DocumentationError child instead.
        /// </summary>
        private void Analyze_OutputReport_Suggestions(XmlDocument xdoc, XmlElement root)
        {
            // Subsections are built on the detached el_initialsuggestedfixes and attached to root
            // only at the end, so a failure part way through leaves no partial section in the
            // report.
            try
            {
                #region InitialSuggestedFixes

                XmlElement el_initialsuggestedfixes = xdoc.CreateElement("InitialSuggestedFixes");

                // The comment is appended before any subsection, so it is the first child of
                // InitialSuggestedFixes when the report is serialized.
                XmlComment initialsuggestedfixes_comment = xdoc.CreateComment("Information about the initial analysis by ZalsaTia. " +
                                           "This contains information regarding the analysis of the original input package.");

                el_initialsuggestedfixes.AppendChild(initialsuggestedfixes_comment);

                #endregion

                #region PrePsfSuggestions

                XmlElement el_prepsfsuggestions = xdoc.CreateElement("PrePsfSuggestions");

                // Unlike the lists used further down, this list is not checked for null; a null
                // list throws here and the catch block writes DocumentationError. Issues whose
                // type matches none of the tests below add nothing to this subsection.
                foreach (AnalyzedIssue ai in AnalyzedPrePsfList)
                {
                    if (ai.IssueType == AnalyzedIssueType.IssueType_Fix_MasterPackager)
                    {
                        #region MasterPackager


                        // Marker element only: it carries a single MasterPackager="true" attribute
                        // and no data from the issue.
                        XmlElement xe_MasterPackager = xdoc.CreateElement("MasterPackager");

                        XmlAttribute mp_attr = xdoc.CreateAttribute("MasterPackager");
                        mp_attr.Value = "true";
                        xe_MasterPackager.Attributes.Append(mp_attr);
                        el_prepsfsuggestions.AppendChild(xe_MasterPackager);

                        #endregion
                    }
                    if (ai.IssueType == AnalyzedIssueType.IssueType_RemoveUninstallers)
                    {
                        #region RemoveUninstallers

                        XmlElement xe_RemoveUninstallers = xdoc.CreateElement("RemoveUninstallers");
                        // Only the number of uninstallers is written, not their paths. For
                        // example, three entries in AnalyzedUninstallerList give Count="3".
                        XmlAttribute attr = xdoc.CreateAttribute("Count");
                        attr.Value = ai.AnalyzedUninstallerList.Count.ToString();
                        xe_RemoveUninstallers.Attributes.Append(attr);

                        el_prepsfsuggestions.AppendChild(xe_RemoveUninstallers);

                        #endregion
                    }

                    // Issues flagged as not fixable at present are skipped. Otherwise each folder
                    // entry becomes its own StartMenuFolder element, so two entries produce two
                    // sibling elements directly under PrePsfSuggestions.
                    if (ai.IssueType == AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu && ai.IssueNotFixableAtCurrent == false)
                    {
                        foreach (AnalyzedStartMenuFolder a_shortcuts in ai.AnalyzedStartMenuFolderList)
                        {
                            XmlElement xe_StartMenuFolder = xdoc.CreateElement("StartMenuFolder");

                            XmlAttribute attr = xdoc.CreateAttribute("Shortcut");
                            attr.Value = a_shortcuts.Shortcut;
                            xe_StartMenuFolder.Attributes.Append(attr);

                            XmlAttribute attr2 = xdoc.CreateAttribute("Folder");
                            attr2.Value = a_shortcuts.TopFolder;
                            xe_StartMenuFolder.Attributes.Append(attr2);

                            el_prepsfsuggestions.AppendChild(xe_StartMenuFolder);

                        }
                    }

                    if (ai.IssueType == AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval)
                    {
                        XmlElement xe_CleanupRegistry = xdoc.CreateElement("CleanupRegistry");
                        // As with RemoveUninstallers, only the size of AnalyzedRegistryForRemoval
                        // is reported, not the registry entries themselves.
                        XmlAttribute attr = xdoc.CreateAttribute("Count");

                        attr.Value = ai.AnalyzedRegistryForRemoval.Count.ToString();
                        xe_CleanupRegistry.Attributes.Append(attr);

                        el_prepsfsuggestions.AppendChild(xe_CleanupRegistry);

                    }

                    if (ai.IssueType == AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval)
                    {
                        XmlElement xe_CleanupFiles = xdoc.CreateElement("CleanupFiles");
                        // Only the size of AnalyzedFilesForRemoval is written, not the file names.
                        XmlAttribute attr = xdoc.CreateAttribute("Count");

                        attr.Value = ai.AnalyzedFilesForRemoval.Count.ToString();
                        xe_CleanupFiles.Attributes.Append(attr);

                        el_prepsfsuggestions.AppendChild(xe_CleanupFiles);

                    }
                   
                }


                // Squirrel items are taken from the recommended list but written under
                // PrePsfSuggestions. The same issues are written again under RecommendedFixes
                // further down. As above, issues flagged not fixable at present are skipped.
                foreach (AnalyzedIssue ai in AnalyzedIssueRecommendedList)
                {
                    if (ai.IssueType == AnalyzedIssueType.IssueType_Squirrel && ai.IssueNotFixableAtCurrent == false)
                    {
                        foreach (AnalyzedSquirrel_Data als in ai.Analyzed_Squirrel_Data_IssueList)
                        {

                            XmlElement xe_Squirrel = xdoc.CreateElement("Squirrel");

                            // From holds the path recorded for the Squirrel item, and To holds the
                            // replacement executable path. There is one element per entry in the
                            // issue's data list.
                            XmlAttribute attrFrom = xdoc.CreateAttribute("From");
                            attrFrom.Value = als.PathToSquirrel;
                            xe_Squirrel.Attributes.Append(attrFrom);

                            XmlAttribute attrTo = xdoc.CreateAttribute("To");
                            attrTo.Value = als.Replacement_Exe_Path;
                            xe_Squirrel.Attributes.Append(attrTo);

                            el_prepsfsuggestions.AppendChild(xe_Squirrel);
                        }
                    }

                }

                // PrePsfSuggestions is appended even when no issue matched, leaving an empty
                // element.
                el_initialsuggestedfixes.AppendChild(el_prepsfsuggestions);

                #endregion

                #region PsfSuggestions


                XmlElement el_psfsuggestions = xdoc.CreateElement("PsfSuggestions");
                // A null list and an empty list are handled the same way: both lead to a single
                // Psf element with NotRequired="Yes" instead of Cause children.
                if (AnalyzedReasonsYouNeedThePsf != null && AnalyzedReasonsYouNeedThePsf.Count > 0)
                {
                    #region If need Psf

                    XmlElement psf_element = xdoc.CreateElement("Psf");

                    // One Cause element is written per reason string, in the order GetList returns
                    // them.
                    foreach (string causeReason in AnalyzedReasonsYouNeedThePsf.GetList())
                    {
                        XmlElement cause = xdoc.CreateElement("Cause");
                        XmlAttribute causeAttr = xdoc.CreateAttribute("Reason");
                        causeAttr.Value = causeReason;
                        cause.Attributes.Append(causeAttr);

                        psf_element.AppendChild(cause);

                    }


                    el_psfsuggestions.AppendChild(psf_element);

                    #endregion
                }
                else
                {
                    #region Not need Psf..

                    XmlElement psf_element = xdoc.CreateElement("Psf");

                    XmlAttribute notreq_attr = xdoc.CreateAttribute("NotRequired");
                    notreq_attr.Value = "Yes";
                    psf_element.Attributes.Append(notreq_attr);

                    el_psfsuggestions.AppendChild(psf_element);

                    #endregion
                }

                el_initialsuggestedfixes.AppendChild(el_psfsuggestions);

                #endregion

                #region RecommendedFixes

                XmlElement xe_recommendedfixes = xdoc.CreateElement("RecommendedFixes");
                // RecommendedFixes is always appended, empty when the list is null or empty. This
                // section has no placeholder check, so a placeholder issue here would be written
                // as an ordinary Recommendation.
                if (AnalyzedIssueRecommendedList != null && AnalyzedIssueRecommendedList.Count > 0)
                {
                    foreach (AnalyzedIssue ai in AnalyzedIssueRecommendedList)
                    {
                        XmlElement xe_Recommendation = xdoc.CreateElement("Recommendation");
                        XmlAttribute attr = xdoc.CreateAttribute("Type");
                        attr.Value = ai.IssueTypeAsString;

                        xe_Recommendation.Attributes.Append(attr);

                        // All three detail sections pass false to GenIssueDetail. The returned
                        // element is nested inside the Recommendation that carries the issue's
                        // Type.
                        XmlElement iel = GenIssueDetail(xdoc, ai, false);
                        xe_Recommendation.AppendChild(iel);

                        xe_recommendedfixes.AppendChild(xe_Recommendation);



                    }

                }

                el_initialsuggestedfixes.AppendChild(xe_recommendedfixes);


                #endregion

                #region OptionalFixes

                XmlElement xe_OptionalFixes = xdoc.CreateElement("OptionalFixes");

                if (AnalyzedIssueOptionalList != null && AnalyzedIssueOptionalList.Count > 0)
                {

                    // A list holding only the placeholder issue produces a text message instead of
                    // Item children. If the placeholder is mixed with real issues (Count greater
                    // than 1), it is written as an ordinary Item.
                    if (AnalyzedIssueOptionalList.Count == 1 &&
                            AnalyzedIssueOptionalList[0].IssueType == AnalyzedIssueType.IssueType_PlaceholderForNoIssues)
                        xe_OptionalFixes.InnerText = "No optional fixes.";
                    else
                    {

                        foreach (AnalyzedIssue ai in AnalyzedIssueOptionalList)
                        {
                            // Each optional issue becomes an Item with its Type attribute plus the
                            // detail element built by GenIssueDetail.
                            XmlElement xe_OptionalFix = xdoc.CreateElement("Item");

                            XmlAttribute attr = xdoc.CreateAttribute("Type");
                            attr.Value = ai.IssueTypeAsString;

                            xe_OptionalFix.Attributes.Append(attr);

                            XmlElement iel = GenIssueDetail(xdoc, ai, false);
                            xe_OptionalFix.AppendChild(iel);

                            xe_OptionalFixes.AppendChild(xe_OptionalFix);
                        }
                    }
                }


                el_initialsuggestedfixes.AppendChild(xe_OptionalFixes);

                #endregion

                #region DetectedUnfixable

                // This section follows the same pattern as OptionalFixes: it is always appended,
                // is empty when the list is null or empty, and holds a text message when the only
                // entry is the placeholder.
                XmlElement xe_detectedUnfixable = xdoc.CreateElement("DetectedUnfixable");
                if (AnalyzedIssueUnfixedInfoList != null && AnalyzedIssueUnfixedInfoList.Count > 0)
                {


                    // For example, a list of exactly one placeholder issue gives the text "No
                    // unfixable issues detected.", while a list of two issues of any type gives
                    // two Item elements.
                    if (AnalyzedIssueUnfixedInfoList.Count == 1 &&
                            AnalyzedIssueUnfixedInfoList[0].IssueType == AnalyzedIssueType.IssueType_PlaceholderForNoIssues)
                        xe_detectedUnfixable.InnerText = "No unfixable issues detected.";
                    else
                    {

                        foreach (AnalyzedIssue ai in AnalyzedIssueUnfixedInfoList)
                        {
                            XmlElement xe_UnfixedInfoFix = xdoc.CreateElement("Item");

                            XmlAttribute attr = xdoc.CreateAttribute("Type");
                            attr.Value = ai.IssueTypeAsString;

                            xe_UnfixedInfoFix.Attributes.Append(attr);

                            XmlElement iel = GenIssueDetail(xdoc, ai, false);
                            xe_UnfixedInfoFix.AppendChild(iel);

                            xe_detectedUnfixable.AppendChild(xe_UnfixedInfoFix);
                        }
                    }
                }

                el_initialsuggestedfixes.AppendChild(xe_detectedUnfixable);

                #endregion

                // This append is the last step of the try block, so root receives the section only
                // after every subsection has been built.
                root.AppendChild(el_initialsuggestedfixes);

            }
            catch (Exception exc)
            {
                // Only the exception's Message is kept, and all subsections built so far are
                // discarded. The report still serializes, with this element in place of
                // InitialSuggestedFixes.
                XmlElement documentation_error = xdoc.CreateElement("DocumentationError");
                XmlAttribute dattr = xdoc.CreateAttribute("Message");
                dattr.Value = exc.Message;

                documentation_error.Attributes.Append(dattr);
                root.AppendChild(documentation_error);
            }

        }
        #endregion
    }
}
