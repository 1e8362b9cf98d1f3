/*
 * Holds one Function element of a device entry: a Type attribute checked by
 * Validate_DeviceFunction_Foundation_String, plus comment strings for output. Reading accepts only
 * the Type attribute, does not look at child nodes, and then requires Type to be set. The
 * constructor therefore leaves IsBadEntry true for a missing, rejected or unknown attribute.
 * Device and AdditionalDeviceChoice build one per Function child and drop it when flagged.
 * CreateNode emits the Type attribute and any comments in XmlCommentList.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    public class Function
    {
        public bool IsBadEntry;

        /// <summary>
        /// The setter ignores a non-null value that fails validation, so Type keeps its prior
        /// value; after Clear that is null.
        /// </summary>
        string _Type; public string Type { get { return _Type; } set { if (value == null || GeneralTypes.Statics.Validate_DeviceFunction_Foundation_String(value)) { _Type = value; } } }


        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Function(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            _Type = null;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // -- Function should not have a prefix as it can hold definitions from other namespaces -- //
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Function", null);

            // -- Write node elements here if Any -- //
            if (Type != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Type");
                attribute.Value = Type;

                // -- add our attribute to our element -- //
                node.Attributes.Append(attribute);
            }

            // -- finally, add comments -- //
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment xml_comment = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(xml_comment);
                }
            }

            return node;
        }

        /// <summary>
        /// Child nodes, including comments, are not read, so XmlCommentList is empty after
        /// construction.
        /// </summary>
        void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    switch (xa.Name)
                    {
                        case "Type":
                            {
                                Type = xa.Value;
                                if (this.Type == null)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }

                                break;
                            }
                        default:
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);

                                break;
                            }
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            // Because VerifyRequirements needs a Type, an element with no Type attribute is
            // flagged here even though no step of the attribute loop failed.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }


        }

        /// <summary>
        /// Example: a Function element with no attributes leaves Type null and fails, and so does
        /// one whose Type the setter rejected.
        /// </summary>
        bool VerifyRequirements()
        {
            // -- Example -- //
            if (Type == null)
            {
                return false;
            }

            return true;
        }
    }
}
