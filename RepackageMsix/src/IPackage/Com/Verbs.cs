using System.Collections.Generic;
 
using System.Linq;
using System.Xml;
using System;

namespace RepackageMsix.IPackage.Com
{
    using IPackage = global::RepackageMsix.IPackage;

    //-------------------------------------
    public class Verbs
    {
        /// <summary>
        /// Set when any attribute, child, verb or count check fails; Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;

        //-------------------------------------
        public List<string> XmlCommentList { get; set; } = new List<string> ();

        public List<ComVerb> VerbList { get; set; } = new List<ComVerb> ();

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public Verbs (XmlNode node)
        {
            Clear ();

            // -----
            if (node != null) {
                ReadInXmlNodeData (node);
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public void Clear ()
        {
            IsBadEntry = false;

            XmlCommentList.Clear ();
            VerbList.Clear ();
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public Verbs DeepClone ()
        {
            // Each verb is deep-copied so the clone shares no ComVerb objects with this one;
            // comments are not copied.
            Verbs newOne = new Verbs (null);

            // Deep copy this list:
            foreach (ComVerb isVerb in this.VerbList) {
                newOne.VerbList.Add (isVerb.DeepClone ());
            }

            return newOne;
        }

        //*****************************************************
        // XmlDocument.CreateNode () creates a new XmlNode node of the given type.
        // Node types ascribed this way do not have to be defined.
        // Xmlnode Elements will write out the tag as ns:tag with this method,
        // use output its XML to the raw text to set the namespace on the output.
        public XmlNode CreateNode (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Namespaces have to be added to the NameSpaceDefinitions
            // otherwise the attribute name spaces ARE set but all the parent
            // xmlns:parent_nsname is NOT SET and is not correct.
            NameSpace Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);

            if (Node_ns == null) {
                NameSpaceDefinitions.AddToList ("com", IPackage.Com.DeclareNameSpace.uri);
                Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);
            }

            XmlNode theNode = WriteManifestDoc.CreateNode (XmlNodeType.Element, Node_ns.Key, "Verbs", Node_ns.Value);

            if (VerbList != null) {
                foreach (ComVerb isVerb in VerbList) {
                    XmlNode TheResult = isVerb.CreateNode (WriteManifestDoc, NameSpaceDefinitions);

                    // This appends the new node to the 'parent' one.
                    theNode.AppendChild (TheResult);
                }
            }

            //--------
            if (XmlCommentList != null) {
                foreach (string aComment in XmlCommentList) {
                    XmlComment newComment = WriteManifestDoc.CreateComment (aComment);

                    theNode.AppendChild (newComment);
                }
            }

            return theNode;
        }

        //*****************************************************
        // This method returns nothing, it just may update IsBadEntry
        private void ReadInXmlNodeData (XmlNode node)
        {
            //-------------------------------------
            // Attributes ////////////////////////////////////
            // This element has no attributes,
            // any that are present make it a bad entry.
            foreach (XmlAttribute attrib in node.Attributes) {
                try {
                    // The trimmed name is not used; every attribute marks the entry bad whatever
                    // its name.
                    GeneralTypes.Statics.Trim_NS (attrib.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute (attrib.Name, attrib.Value, node.Name);
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            //-------------------------------------
            // ChildNodes ////////////////////////////////////
            foreach (XmlNode Child_node in node.ChildNodes) {
                try {
                    switch (GeneralTypes.Statics.Trim_NS (Child_node.Name)) {
                    //-----
                    case "#comment":
                        // Track the comments in the saved list:
                        XmlCommentList.Add (global::RepackageMsix.Statics.StaticClass.FormatComment (Child_node.InnerText));
                        break;

                    //-----
                    case "Verb":
                        // Track each item
                        ComVerb newVerb = new ComVerb (Child_node);

                        // A bad verb is logged and dropped, but it still marks the whole Verbs
                        // entry bad.
                        if (newVerb.IsBadEntry) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, Child_node.Name, Child_node.InnerXml);
                        } else {
                            // The list is capped at 1000 verbs; each extra one is logged and marks
                            // the entry bad instead of being added.
                            if (VerbList.Count < 1000) {
                                VerbList.Add (newVerb);
                            } else {
                                IsBadEntry = true;

                                RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Too many entries.", Child_node.Name);
                            }
                        }
                        break;

                    //-----
                    default:
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement (node.Name, Child_node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            //***************************************
            //---

            if (!VerifyRequirements ()) {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements ()
        {
            // Max counts
            if (VerbList.Count > 1000) {
                return false;
            }

            return true;
        }
    }

}
