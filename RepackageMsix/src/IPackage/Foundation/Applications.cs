/*
 * Parses the Applications element of a package manifest into a list of Application objects, and
 * rebuilds that element when the manifest is written. The constructor clears state and passes a
 * non-null node to ReadInXmlNodeData. That method keeps comments and builds each Application
 * child. It sets IsBadEntry and logs an event for any attribute, unknown child, rejected
 * application or exception. CreateNode later walks ApplicationsList and XmlCommentList to produce
 * the output element, and the Find methods search the same list in order, returning the first
 * match or null.
 */
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Foundation {

    public class Applications {

        /// <summary>
        /// Text of XML comments found directly under the element, formatted by
        /// StaticClass.FormatComment; CreateNode writes them back after all applications.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Accepted applications in document order; the first one is the default (NotDefault
        /// false), and every Find method returns the earliest match in this list.
        /// </summary>
        public List<Application> ApplicationsList = new List<Application>();
        /// <summary>
        /// Set by any failing attribute, child, exception or requirement check and cleared only by
        /// Clear, so a single problem marks the whole element bad.
        /// </summary>
        public bool IsBadEntry = false;

        public Applications(XmlNode node, string unpackfolder) {
            // Clear runs first so the flag and both lists start empty even when node is null,
            // which yields an empty collection.
            Clear();
            if (node != null) ReadInXmlNodeData(node, unpackfolder);
        }//---------------------------------------------- Applications(XmlNode,string) - END

        public void Clear() {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ApplicationsList.Clear();
        }//---------------------------------------------------------------------- Clear() - END


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions) {

            // An empty list yields null instead of an empty Applications element, so callers must
            // check the result before appending it.
            if (ApplicationsList != null && ApplicationsList.Count > 0) {

                XmlNode CreateNodeValue = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Applications", null);

                foreach (Application tSec in ApplicationsList) {
                    XmlNode AppNode = tSec.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    _ = CreateNodeValue.AppendChild(AppNode);
                }//foreach ()

                // Comments are appended after every Application node, so their original position
                // among the applications is not kept.
                if (XmlCommentList != null) {
                    foreach (string comment in XmlCommentList) {
                        XmlComment CommentNode = WriteManifestDoc.CreateComment(comment);
                        _ = CreateNodeValue.AppendChild(CommentNode);
                    }//foreach (string comment in XmlCommentList)
                }//if (XmlCommentList != null)

                return CreateNodeValue;
            }//if (ApplicationsList != null &&  ApplicationsList.Count > 0)

            return null;
        }//--------------------------------------------------- CreateNode(XmlDocument, NameSpaces) - END


        #region Find Applications

        /// <summary>
        /// Matches by suffix of Executable, so "app.exe" finds "VFS\app.exe" but also "myapp.exe";
        /// the first match in list order wins, and applications without an Executable are skipped.
        /// </summary>
        public Application FindApplicationByName(string ExeFileNameWithoutPath) {
            foreach (Application tApp in ApplicationsList) {
                if (tApp.Executable != null && tApp.Executable.EndsWith(ExeFileNameWithoutPath))
                    return tApp;
            }//foreach (Application tApp in ApplicationsList)
            return null;
        }//------------------------------------------- FindApplicationByName(string) - END
        /// <summary>
        /// Needs the whole Executable string to match exactly, case included; applications with no
        /// Executable are skipped.
        /// </summary>
        public Application FindApplicationByPath(string ExeFileNameWithPath) {
            foreach (Application tApp in ApplicationsList) {
                if (tApp.Executable != null && tApp.Executable.Equals(ExeFileNameWithPath))
                    return tApp;
            }//foreach (Application tApp in ApplicationsList)
            return null;
        }//------------------------------------------- FindApplicationByPath(string) - END
        /// <summary>
        /// Exact, case-sensitive comparison; applications with a null Id never match.
        /// </summary>
        public Application FindApplicationById(string Id) {
            foreach (Application tApp in ApplicationsList) {
                if (tApp.Id != null)
                    if (tApp.Id.Equals(Id))
                        return tApp;
            }//foreach (Application tApp in ApplicationsList)
            return null;
        }//------------------------------------------------ FindApplicationById(string) - END
        /// <summary>
        /// Only applications that have an Extensions collection are asked for a font extension; the
        /// first one that reports one is returned.
        /// </summary>
        public Application FindApplicationWithFonts() {
            foreach (Application tApp in ApplicationsList) {
                if (tApp.Extensions != null)
                    if (tApp.FindApplicationFontExtension() != null)
                        return tApp;
            }//foreach (Application tApp in ApplicationsList)
            return null;
        }//-------------------------------------------- FindApplicationWithFonts() - END

        /// <summary>
        /// Each application decides the ProgId match itself through HasProgIdInApplication; the
        /// first that reports a match is returned.
        /// </summary>
        public Application FindApplicationWithProgId(string ProgId) {
            foreach (Application tApp in ApplicationsList) {
                if (tApp.HasProgIdInApplication(ProgId))
                    return tApp;
            }//foreach (Application tApp in ApplicationsList)
            return null;
        }//-------------------------------------- FindApplicationWithProgId(string) - END
        #endregion


        //--- Start of Read From Xml File Routines ---
        private void ReadInXmlNodeData(XmlNode node, string unpackfolder) {

            // The switch has only a default branch, so any attribute at all on the element marks
            // it bad and is logged.
            foreach (XmlAttribute xa in node.Attributes) {
                try {
                    switch (xa.Name) {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                            break;
                    }
                } catch (System.Exception exp) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exp, node.Name);
                }
            }//foreach (XmlAttribute xa in node.Attributes)

            foreach (XmlNode xn in node.ChildNodes) {
                try {
                    switch (xn.Name.Trim_NS()) {

                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(xn.InnerText));
                            break;
                        case "Application":
                            try {
                                Application tApp = new Application(xn, unpackfolder);
                                if (tApp.IsBadEntry) {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.Value);
                                } else {
                                    // The first application accepted, not the first in the XML,
                                    // becomes the default: if the first Application child is
                                    // rejected, the second one gets NotDefault false.
                                    if (ApplicationsList.Count == 0) {
                                        tApp.NotDefault = false;//make this the first app record the default one)
                                    }
                                    else {
                                        tApp.NotDefault = true;
                                    }
                                    ApplicationsList.Add(tApp);
                                }
                            }
                            catch (System.Exception ex) {
                                // An exception while building one application flags the element
                                // and skips only that child; the loop continues with the next
                                // child.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(ex, xn.Name);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                            break;
                    }
                }//try
                catch (System.Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }//catch(exception e)
            }//foreach (XmlNode xn in node.ChildNodes)


            //Check to see if this entry is valid
            if (!VerifyRequirements()) {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }//if (!VerifyRequirements())

        }//--------------------------------------------- ReadInXmlNodeData(XmlNode,string) - END
        //--- End of Read From Xml File Routines ---

        private bool VerifyRequirements() {
            // No rule is checked here, so the requirements step at the end of ReadInXmlNodeData
            // never flags this element.
            return true;
        }//---------------------------------------- VerifyRequirements() - END


    }//Foundation.Applications - END
}//RepackageMsix.IPackage.Foundation - END
