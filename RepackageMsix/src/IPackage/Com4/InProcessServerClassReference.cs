/*
 * Represents a COM in-process server class reference element: an Id, Virtualization and
 * ThreadingModel, with the same validating setters as InProcessServerClass, plus any XML comments.
 * ReadInXmlNodeData loads the attributes and comments. It flags IsBadEntry and logs through the
 * RepackageMsix event helpers on any rejected value, unknown attribute, exception or missing
 * ThreadingModel. CreateNode writes the values back as an element in the namespace found by
 * DeclareNameSpace.uri. This element takes no child elements: any child other than a comment is
 * logged and otherwise ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class InProcessServerClassReference
    {
        /// <summary>
        /// Set during reading on any problem and reset only by Clear. DeepClone copies neither this
        /// flag nor XmlCommentList.
        /// </summary>
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Id;
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Null always passes, so Clear can reset the field. A value that fails the GUID
                // check is dropped silently and the field keeps its old value, which
                // ReadInXmlNodeData detects by comparing afterwards.
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value) == true)
                {
                    _Id = value;
                }
            }
        }

        private string _Virtualization;
        public string Virtualization
        {
            get
            {
                return _Virtualization;
            }
            set
            {
                if (value == null || Statics.Validate_Virtualization_String(value) == true)
                {
                    _Virtualization = value;
                }
            }
        }

        private string _ThreadingModel;
        public string ThreadingModel
        {
            get
            {
                return _ThreadingModel;
            }
            set
            {
                // threadingModel may be APARTMENT or STA * 

                #region Normalize Apartment
                if (value == null || GeneralTypes.Statics.Validate_ThreadingModelCom_String(value) == true)
                {
                    _ThreadingModel = value;
                }
                else if (value.ToUpper().Equals("APARTMENT") == true)
                {
                    // Only a value the validator rejects reaches this branch, and an APARTMENT
                    // spelling in any case becomes "STA". ReadInXmlNodeData then flags it, because
                    // the stored text differs from the raw attribute.
                    _ThreadingModel = "STA";
                }
                #endregion
            }
        }


        //
        // ****** constructor: InProcessServerClassReference *
        //
        public InProcessServerClassReference(XmlNode node)
        {
            // Clear runs first so the compare-after-set checks start from null. A null node leaves
            // an empty instance, which DeepClone relies on.
            this.Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();
            this.Id = null;
            this.Virtualization = null;
            this.ThreadingModel = null;
        }

        /// <summary>
        /// Copies the three values through the setters, which validate them again. IsBadEntry and
        /// the comments are not carried over.
        /// </summary>
        public InProcessServerClassReference DeepClone()
        {
            var sc = new InProcessServerClassReference(null);

            if (this._Id != null)
            {
                sc.Id = (String)this._Id.Clone();
            }
            if (this._Virtualization != null)
            {
                sc.Virtualization = (String)this._Virtualization.Clone();
            }
            if (this._ThreadingModel != null)
            {
                sc.ThreadingModel = (String)this._ThreadingModel.Clone();
            }

            return sc;
        }


        /// <summary>
        /// Builds an element named NodeName that is not appended anywhere, with an unprefixed
        /// attribute for each non-null value followed by the saved comments. If
        /// NameSpaceDefinitions does not yet know the namespace, it is first added under the com4
        /// prefix.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // Find the namespace
            var NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                // We are missing the Namespace, so lets get it published
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, NodeName, NS.Value);

            if (this.Id != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("Id");
                attr.Value = this.Id;
                node.Attributes.Append(attr);
            }
            if (this.Virtualization != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("Virtualization");
                attr.Value = this.Virtualization;
                node.Attributes.Append(attr);
            }
            if (this.ThreadingModel != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("ThreadingModel");
                attr.Value = this.ThreadingModel;
                node.Attributes.Append(attr);
            }

            if (this.XmlCommentList != null)
            {
                foreach (var n in this.XmlCommentList)
                {
                    XmlComment child = WriteManifestDoc.CreateComment(n);
                    node.AppendChild(child);
                }
            }

            return node;
        }

        /// <summary>
        /// Compares Id and clsid ignoring case via ToLower. Id is not required in this class, so a
        /// read entry can have a null Id, and ToLower on a null Id throws NullReferenceException.
        /// Callers need both Id and clsid to be non-null.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower()) == true)
            {
                return true;
            }

            return false;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            // Read in the attributes
            foreach (XmlAttribute a in node.Attributes)
            {
                try
                {
                    // get rid of the namespace portion of the name
                    var nameOnly = GeneralTypes.Statics.Trim_NS(a.Name);

                    switch (nameOnly)
                    {
                        case "Id":
                            this.Id = a.Value;
                            // The comparison after each set is how a rejected value is detected: a
                            // failed GUID check leaves Id null, so Equals returns false and the
                            // attribute is logged as a bad value.
                            if (a.Value.Equals(this.Id) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "Virtualization":
                            this.Virtualization = a.Value;
                            if (a.Value.Equals(this.Virtualization) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "ThreadingModel":
                            this.ThreadingModel = a.Value;
                            if (a.Value.Equals(this.ThreadingModel) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        default:
                            this.IsBadEntry = true;
                            global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(a.Name, a.Value, node.Name);
                            break;
                    }
                }
                catch (Exception Ex)
                {
                    this.IsBadEntry = true;
                    global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Exception(Ex, node.Name);
                }
            }

            // read in the child tags
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    // get rid of the namespace portion of the name
                    var nameOnly = GeneralTypes.Statics.Trim_NS(n.Name);

                    switch (nameOnly)
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(n.InnerText));
                            break;

                        default:
                            // Any child other than a comment, including text or whitespace nodes,
                            // is logged but does not set IsBadEntry.
                            global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;
                    }
                }
                catch (Exception Ex)
                {
                    this.IsBadEntry = true;
                    global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Exception(Ex, node.Name);
                }
            }

            // * Verify Requirements 
            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Only ThreadingModel is required here; Id and Virtualization may be absent without
        /// marking the entry bad.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.ThreadingModel == null)
            {
                return false;
            }
            return true;
        }
    }
}
