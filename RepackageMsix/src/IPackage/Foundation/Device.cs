/*
 * Parses a Device manifest element into its Id, the Function children that parse cleanly, and any
 * comments, then rebuilds it in another document. Construction clears state and reads attributes,
 * then children, then checks the Function count. Problems are logged through the RepackageMsix
 * event methods and collected in IsBadEntry instead of being thrown. DeviceCapability constructs
 * one of these per Device child and keeps only those whose IsBadEntry stays false. CreateNode
 * writes the Id attribute, then each Function's node, then the comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    public class Device
    {
        /// <summary>
        /// Never reset once true. It is set by a rejected Id, an unknown attribute or child, a bad
        /// Function, a caught exception or a failed count check.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// A non-null value that fails Validate_DeviceId_String is ignored and the previous value
        /// stays; during reading that is the null left by Clear.
        /// </summary>
        string _Id; public string Id { get { return _Id; } set { if (value == null || GeneralTypes.Statics.Validate_DeviceId_String(value)) { _Id = value; } } }


        public List<Function> Function_List { get; } = new List<Function>();

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Device(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            _Id = null;

            Function_List.Clear();
            XmlCommentList.Clear();
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // -- Device should not have a prefix as it can hold definitions from other namespaces -- //
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Device", null);

            // -- Write node elements here if Any -- //
            if (Id != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Id");
                attribute.Value = Id;

                // -- add our attribute to our element -- //
                node.Attributes.Append(attribute);
            }

            if (Function_List != null)
            {
                foreach (Function function in Function_List)
                {
                    XmlNode node_function = function.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(node_function);
                }
            }

            // Comments are written last, after all Functions, regardless of where they sat in the
            // source.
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

        void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (XmlAttribute xa in node.Attributes)
            {
                // Per-attribute try block: an exception is logged with the node name and the
                // remaining attributes are still read.
                try
                {
                    switch (xa.Name)
                    {
                        case "Id":
                            {
                                Id = xa.Value;
                                // Checking after assignment detects a value the setter rejected,
                                // since _Id was null beforehand.
                                if (this.Id == null)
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

            foreach (XmlNode Inode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(Inode.Name))
                    {
                        case "#comment":
                            {
                                // Comment text goes through StaticClass.FormatComment before being
                                // stored, and CreateNode writes the stored text back as is.
                                XmlCommentList.Add(StaticClass.FormatComment(Inode.InnerText));

                                break;
                            }
                        case "Function":
                            {
                                // -- Create our element object -- //
                                var element = new Function(Inode);

                                // Example: a Function child with no Type attribute fails its own
                                // check, so it lands here. It is logged with its inner XML and not
                                // added, and this Device is flagged.
                                if (element.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Inode.Name, Inode.InnerXml);
                                    break;
                                }
                                else
                                {
                                    Function_List.Add(element);
                                }

                                break;
                            }
                        default:
                            {
                                // Unrecognised children, including whitespace or text nodes if the
                                // document keeps them, flag the Device.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Inode.Name);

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

            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }


        }

        /// <summary>
        /// The limit is 100 kept Functions: 100 passes and 101 fails. No Id is required.
        /// </summary>
        bool VerifyRequirements()
        {
            // -- Example -- //
            if (Function_List.Count > 100)
            {
                return false;
            }

            return true;
        }
    }
}
