/*
 * Parses a BackgroundTasks manifest element into two lists, plain Task entries and Uap.Task
 * entries, chosen by the namespace prefix on each Task child, and rebuilds the element on output.
 * Reading keeps comments, logs and drops rejected tasks, and finally marks the element bad when it
 * holds more than 17 tasks. DeepClone and CreateNode both walk the two lists, Foundation tasks
 * first.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Statics;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation {

    public class BackgroundTasks {

        /// <summary>
        /// Filled while reading; DeepClone and CreateNode do not use it.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Tasks whose element name has no prefix, or a prefix other than
        /// Uap.DeclareNameSpace.prefix.
        /// </summary>
        public List<Task> Foundation_TaskList { get; set; } = new List<Task>();
        /// <summary>
        /// Tasks whose element name carries the Uap prefix.
        /// </summary>
        public List<Uap.Task> Uap_TaskList { get; set; } = new List<Uap.Task>();


        public bool IsBadEntry = false;


        public BackgroundTasks(XmlNode node) {

            Clear();
            if (node != null) ReadInXmlNodeData(node);

        }//---------------------------------------- BackgroundTasks(node) - END

        public void Clear() {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Foundation_TaskList.Clear();
            Uap_TaskList.Clear();
        }//---------------------------------------------------------------------- Clear() - END


        public BackgroundTasks DeepClone() {
            // Built with a null node, so the clone starts empty with IsBadEntry false and no
            // comments; only the tasks are copied, each through its own DeepClone.
            BackgroundTasks CloneValue = new BackgroundTasks(null);

            foreach (Task tmp in Foundation_TaskList)
                CloneValue.Foundation_TaskList.Add(tmp.DeepClone());

            foreach (Uap.Task tmp in Uap_TaskList) {
                CloneValue.Uap_TaskList.Add(tmp.DeepClone());
            }//foreach (Uap.Task tmp in Uap_TaskList)
            return CloneValue;
        }//-------------------------------------------------------------- DeepClone() - END



        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions) {

            // The element is always created, even with no tasks, unlike Applications.CreateNode,
            // which returns null when empty.
            XmlNode ConnectionsNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, "BackgroundTasks", null);

            if (Foundation_TaskList != null) {
                foreach (Task tSec in Foundation_TaskList) {
                    XmlNode MyNode = tSec.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    _ = ConnectionsNode.AppendChild(MyNode);
                }//foreach (Task tSec in Foundation_TaskList)
            }//if (Foundation_TaskList != null)

            // Uap tasks are appended after all Foundation tasks, so a mixed input order is
            // regrouped on output.
            if (Uap_TaskList != null) {
                foreach (Uap.Task tSec in Uap_TaskList) {
                    XmlNode MyNode = tSec.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    _ = ConnectionsNode.AppendChild(MyNode);
                }//foreach (Uap.Task tSec in Uap_TaskList)
            }//if (Uap_TaskList != null)

            return ConnectionsNode;
        }//--------------------------------------------------- CreateNode(XmlDocument, NameSpaces) - END


        //--- Start of Read From Xml File Routines ---
        private void ReadInXmlNodeData(XmlNode node) {

            foreach (XmlAttribute xa in node.Attributes) {
                try {
                    // Attributes are ignored without marking the element bad; only an exception
                    // here sets IsBadEntry.
                    switch (xa.Name) {
                        default:
                            break;
                    }
                } catch (System.Exception exp) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exp, node.Name);
                }
            }//foreach (XmlAttribute xa in node.Attributes)


            foreach (XmlNode xn in node.ChildNodes) {
                try {
                    string[] tstring;
                    Uap.Task uapNewConn;

                    switch (xn.Name.Trim_NS()) {

                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(xn.InnerText));
                            break;
                        case "Task":
                            // Trim_NS matched the local name; the raw name is split to see which
                            // prefix was used. With a Uap prefix p, "p:Task" gives ["p","Task"]
                            // and goes to Uap_TaskList, while "Task" gives one part and falls
                            // through to the Foundation Task below.
                            tstring = xn.Name.Split(':');
                            if (tstring.Count() == 2) {
                                if (tstring[0].Equals(Uap.DeclareNameSpace.prefix)) {
                                    uapNewConn = new Uap.Task(xn);
                                    if (uapNewConn.IsBadEntry) {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerText);
                                        // This break leaves the switch, so a rejected Uap task is
                                        // dropped rather than retried as a Foundation Task.
                                        break;
                                    }
                                    Uap_TaskList.Add(uapNewConn);
                                    break;
                                }//
                            }

                            // Reached for unprefixed names and for any prefix other than the Uap
                            // one.
                            Task NewConn = new Task(xn);
                            if (NewConn.IsBadEntry) {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.Value);
                                break;
                            }
                            Foundation_TaskList.Add(NewConn);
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

        }//--------------------------------------------- ReadInXmlNodeData(XmlNode) - END
        //--- End of Read From Xml File Routines ---

        private bool VerifyRequirements() {
            // Counts both lists together: 10 Foundation plus 8 Uap tasks gives 18 and fails, while
            // 17 passes. The tasks stay in the lists even when this check fails.
            if ((Foundation_TaskList.Count + Uap_TaskList.Count) > 17)
                return false;
            return true;
        }//------------------------------------------ VerifyRequirements() - END


    }//class - END
}//namespace - END
