using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com
{
    using IPackage = global::RepackageMsix.IPackage;
    //*****************************************************
    public class TreatAsClass
    {
        /// <summary>
        /// Set while reading when any attribute, child or requirement check fails, and also when
        /// the base class failed to parse; Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;

        //-------------------------------------
        public List<string> XmlCommentList { get; set; } = new List<string> ();

        //-------------------------------------
        private string _TreatAs;
        public string TreatAs {
            get {
                return _TreatAs;
            }

            // A value that fails the GUID check is dropped and the previous value kept, so the
            // reader compares afterwards to detect the rejection.
            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_GUID_String (value)) {
                    _TreatAs = value;
                }
            }
        }

        //-------------------------------------
        private string _AutoConvertTo;
        public string AutoConvertTo {
            get {
                return _AutoConvertTo;
            }

            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_GUID_String (value)) {
                    _AutoConvertTo = value;
                }
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TreatAsClass (XmlNode node)
        {
            // Clear runs first so a null node still leaves every field in a known reset state.
            Clear ();

            // -----
            if (node != null) {
                ReadInXmlNodeData (node);
            }

            //-----
            BaseClass = new ComClass (node);

            // The base class is built even when node is null, and then node.Name is read here, so
            // a bad base class with a null node would throw.
            if (BaseClass.IsBadEntry) {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, "Base Class", "Failed to parse.");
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
            TreatAs = null;
            AutoConvertTo = null;
            BaseClass = null;
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TreatAsClass DeepClone ()
        {
            // The two GUID strings, the comments and a copy of BaseClass are carried into the
            // clone; the BaseClass copy replaces the empty one built from the null node.
            TreatAsClass newOne = new TreatAsClass (null);

            if (this._TreatAs != null) {
                newOne.TreatAs = (string)this._TreatAs.Clone ();
            }

            if (this._AutoConvertTo != null) {
                newOne.AutoConvertTo = (string)this._AutoConvertTo.Clone ();
            }

            foreach (string aComment in XmlCommentList) {
                newOne.XmlCommentList.Add (aComment);
            }

            if (this.BaseClass != null) {
                newOne.BaseClass = this.BaseClass.DeepClone ();
            }

            return newOne;
        }

        //*****************************************************
        // XmlDocument.CreateNode () creates a new XmlNode node of the given type.
        // Node types ascribed this way do not have to be defined.
        // XmlnodeType=Elements will write out the tag as ns:tag with this method,
        // use output its XML to the raw text to set the namespace on the output.
        public XmlNode CreateNode (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, NameSpace Node_Ns)
        {
            // The element takes the caller's namespace. The base class writes it with its Id and
            // DisplayName, which the reader takes from this same element's attributes.
            XmlNode theNode;
            if (BaseClass != null) {
                theNode = BaseClass.CreateNode (WriteManifestDoc, NameSpaceDefinitions, "TreatAsClass", Node_Ns);
            } else {
                theNode = WriteManifestDoc.CreateNode (XmlNodeType.Element, Node_Ns.Key, "TreatAsClass", Node_Ns.Value);
            }

            if (TreatAs != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("TreatAs");
                NewNameValueXmlAttributeObj.Value = TreatAs;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            if (AutoConvertTo != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("AutoConvertTo");
                NewNameValueXmlAttributeObj.Value = AutoConvertTo;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            //--------
            if (XmlCommentList != null) {
                // Comments are written after the attributes, as the element's only children.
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
            // Attributes ////////////////////////////////////
            // Check all the present values on the node.
            // Type of desired node's expected attribute names and values.

            foreach (XmlAttribute attrib in node.Attributes) {
                try {
                    switch (GeneralTypes.Statics.Trim_NS (attrib.Name)) {
                    //-----
                    case "TreatAs":
                        // If the setter rejects the value, TreatAs stays as it was and the
                        // comparison below fails, marking the entry bad.
                        TreatAs = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (TreatAs))) {
                            IsBadEntry = true;
                        }
                        break;

                    //-----
                    case "AutoConvertTo":
                        AutoConvertTo = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (AutoConvertTo))) {
                            IsBadEntry = true;
                        }
                        break;

                    //-----
                    case "Id":
                    // Id and DisplayName are accepted silently here because the base class reads
                    // them from the same node.
                    case "DisplayName":
                        // Not part of this one:: not here.
                        break;

                    //-----
                    default:
                        // Any other attribute makes the entry bad but reading continues, so all
                        // problems on the node get logged.
                        IsBadEntry = true;

                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute (attrib.Name, attrib.Value, node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            // ChildNodes ////////////////////////////////////
            foreach (XmlNode Child_node in node.ChildNodes) {
                try {
                    switch (Child_node.Name) {
                    //-----
                    case "#comment":
                        // Track the comments in the saved list:
                        XmlCommentList.Add (global::RepackageMsix.Statics.StaticClass.FormatComment (Child_node.InnerText));
                        break;

                    //-----
                    default:
                        // TreatAsClass allows only comments as children; any element child marks
                        // it bad.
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
            // TreatAs is required; AutoConvertTo is optional.
            if (TreatAs == null) {
                return false;
            }

            return true;
        }

        //*****************************************************
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public ComClass BaseClass { get; set; }
    }

    //*****************************************************
}
