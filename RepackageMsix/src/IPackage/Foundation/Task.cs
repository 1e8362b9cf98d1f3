/*
 * Models one Task child of BackgroundTasks, whose only data is its Type attribute, and reads it
 * from XML, clones it and writes it back. Type goes through a validating setter, and
 * ReadInXmlNodeData detects a rejected value by checking whether the assignment took effect. Any
 * other attribute, any non-comment child, a Uap-prefixed Type or a missing Type sets IsBadEntry
 * and logs an event.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation {
    public class Task {

        /// <summary>
        /// Comments found under the element; DeepClone and CreateNode do not use them.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        //The required Type attribute specifies the type of background task.

        public bool IsBadEntry = false;
        private string _Type = null;
        public string Type {
            get => _Type;
            // Null is always accepted, which lets Clear reset the value; a non-null value that
            // fails Validate_BackgroundTasks_Foundation_String is dropped silently and the
            // previous value stays.
            set {
                if (value == null || GeneralTypes.Statics.Validate_BackgroundTasks_Foundation_String(value))
                    _Type = value;
            }
        }//---------- _Type - END

        public Task(XmlNode node) {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }//---------------------------------------- Task(XmlNode) - END

        public void Clear() {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Type = null;
        }//---------------------------------------------------------------------- Clear() - END



        public Task DeepClone() {
            Task CloneValue = new Task(null);
            // Only Type is copied, passing through the validating setter again; the clone has no
            // comments and IsBadEntry false.
            if (Type != null) CloneValue.Type = (string)Type.Clone();

            return CloneValue;
        }//-------------------------------------------------------------- DeepClone() - END



        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions) {

            XmlNode EntriesNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Task", null);

            // A null Type writes a Task element with no Type attribute.
            if (Type != null) {
                XmlAttribute XmlAttributeNode = WriteManifestDoc.CreateAttribute("Type");
                XmlAttributeNode.Value = Type;
                _ = EntriesNode.Attributes.Append(XmlAttributeNode);
            }//if (Type != null)

            return EntriesNode;
        }//--------------------------------------------------- CreateNode(XmlDocument, NameSpaces) - END


        //--- Start of Read From Xml File Routines ---
        private void ReadInXmlNodeData(XmlNode node) {

            foreach (XmlAttribute xa in node.Attributes) {
                try {

                    switch (xa.Name.Trim_NS()) {

                        case "Type":
                            // The raw name decides the branch: a prefix equal to the Uap prefix is
                            // refused, and any other prefix is handled like an unprefixed Type.
                            string[] sAtt = xa.Name.Split(':');
                            if (sAtt.Count() == 2) {
                                if (sAtt[0].Equals(Uap.DeclareNameSpace.prefix))//broken alert
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                    break;
                                }
                                else//Proper
                                {
                                    Type = xa.Value;
                                    // The setter drops invalid values, so if Type does not now
                                    // equal the input the value was rejected. Type then keeps its
                                    // earlier value, normally null, and VerifyRequirements also
                                    // fails, giving a second log entry.
                                    if (!xa.Value.Equals(Type)) {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                    }//if (!xa.Value.Equals(Type))
                                }
                                break;
                            }

                            // Unprefixed Type attribute, using the same set-then-compare check as
                            // the prefixed branch.
                            Type = xa.Value;


                            if (!xa.Value.Equals(Type)) {

                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);

                            }//if (!xa.Value.Equals(Type))
                            break;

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
                    // Only XML comments are allowed as children; every other child node marks the
                    // task bad.
                    switch (xn.Name.Trim_NS()) {

                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(xn.InnerText));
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
            // Type is required, so a Task read without a valid Type attribute fails here.
            if (Type == null) return false;
            return true;
        }//------------------------------------------ VerifyRequirements() - END

    }//class - END
}//namespace - END
