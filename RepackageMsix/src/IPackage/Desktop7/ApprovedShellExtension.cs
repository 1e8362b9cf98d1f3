/*
 * Models one ApprovedShellExtension manifest element as two validated strings, Name and Clsid,
 * plus any XML comments found inside it. The constructor clears state and, given a node, parses
 * attributes and then child comments. During parsing it sets IsBadEntry and logs through
 * RepackageMsix whenever a value is rejected, an attribute is unknown, parsing throws, or either
 * string is still null at the end. CreateNode writes the element back into a target document under
 * the desktop7 namespace, first registering that namespace in the shared NameSpaces list if it is
 * missing. DeepClone and the two Has* queries let callers copy the entry and ask whether it points
 * at a given CLSID.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop7
{
    public class ApprovedShellExtension
    {
        /// <summary>
        /// Set during parsing when any attribute, child or requirement check fails; within this
        /// class only Clear resets it to false.
        /// </summary>
        public Boolean IsBadEntry = false;

        private string _Name = null;
        /// <summary>
        /// When the validator rejects a non-null string, the setter silently keeps the old value.
        /// ReadInXmlNodeData relies on this and detects bad input by comparing the stored value
        /// with the raw text afterwards.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) == true)
                {
                    _Name = value;
                }
            }
        }

        private string _Clsid = null;
        /// <summary>
        /// Same pattern as Name, but with a GUID check. A rejected value leaves the field unchanged
        /// and raises no error here.
        /// </summary>
        public string Clsid
        {
            get
            {
                return _Clsid;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value) == true)
                {
                    _Clsid = value;
                }
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string> { };


        public ApprovedShellExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Name = null;
            Clsid = null;
        }

        /// <summary>
        /// Only Name and Clsid are copied, and they go through the setters, so they are validated
        /// again. The copy starts with IsBadEntry false and an empty XmlCommentList.
        /// </summary>
        public ApprovedShellExtension DeepClone()
        {
            var copy = new ApprovedShellExtension(null);
            { if (this._Name != null) { copy.Name = (string)this._Name.Clone(); } }
            { if (this._Clsid != null) { copy.Clsid = (string)this._Clsid.Clone(); } }
            return copy;
        }

        /// <summary>
        /// Compares case-insensitively by lower-casing both sides, so "AbC" matches "abc". It
        /// returns false when Clsid is null, but the argument is lower-cased whenever Clsid is set,
        /// so callers must pass a non-null clsid.
        /// </summary>
        public Boolean HasClsidReference(string clsid)
        {
            if (this.Clsid != null && this.Clsid.ToLower().Equals(clsid.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for every argument.
        /// </summary>
        public Boolean HasClsidDefinition(string clsid)
        {
            return false;
        }


        /// <summary>
        /// Looks up the prefix for the desktop7 URI and adds it under DeclareNameSpace.prefix when
        /// it is absent. This call can therefore add an entry to the caller's NameSpaces list.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            //Allays use the key from the prefix for this URI.  Then use the namespace key and value for all the data.

            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            //Now create the node with the correct namespace
            XmlNode retNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                ns.Key, "ApprovedShellExtension", ns.Value);

            //Attributes
            {
                //Name
                if (this.Name != null)
                {
                    // Attributes are created without a namespace, so they appear unprefixed on the
                    // element.
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
                    attr.Value = this.Name;
                    retNode.Attributes.Append(attr);
                }

                //Clsid
                if (this.Clsid != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("Clsid");
                    attr.Value = this.Clsid;
                    retNode.Attributes.Append(attr);
                }
            }

            //Add comments
            { if (this.XmlCommentList != null) { foreach (string s in this.XmlCommentList) { var xxx = WriteManifestDoc.CreateComment(s); retNode.AppendChild(xxx); } } }

            //Return the new element.
            return retNode;
        }

        /// <summary>
        /// Parses attributes first, then child nodes, then checks requirements. Each attribute and
        /// each child has its own try block, so one failure marks the entry bad but does not stop
        /// the rest from being read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            //Check the attributes of this elements
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        case "Name":
                            {
                                //Check for valid values.
                                this.Name = attr.Value;
                                // If the setter rejected the value, the field is still null, and
                                // Equals against null returns false. That flags the entry and logs
                                // the original text.
                                if (attr.Value.Equals(this.Name) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //Name

                        case "Clsid":
                            {
                                //Check for valid values.
                                this.Clsid = attr.Value;
                                if (attr.Value.Equals(this.Clsid) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //Clsid

                        // Any attribute other than Name or Clsid, after Trim_NS, flags the entry.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break; //default
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            
            //Check the elements of this node
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (child.Name.Trim_NS())
                    {

                        // XmlNode.Name is "#comment" for comment nodes. Their text is kept after
                        // passing through FormatComment, so that CreateNode can write it back.
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break; //XmlComment

                        // Unknown child nodes are logged, but unlike unknown attributes they do
                        // not set IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break; //default
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //Are the required entries present?
            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Both attributes are required. A value that its setter rejected counts as missing here
        /// too, because the field stayed null.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (this.Name == null)
            {
                return false;
            }
            if (this.Clsid == null)
            {
                return false;
            }
            return true;
        }

    } //ApprovedShellExtension



}
