/*
 * Reads an AdditionalDeviceChoice manifest element into an Id, a list of Function objects and the
 * comment strings found inside it, and writes it back out. The constructor clears state and then
 * parses the node in a fixed order: attributes first, then children, then a count check. Every
 * problem is logged and recorded in IsBadEntry rather than thrown. Each child Function parses
 * itself and is kept only if it comes back clean. CreateNode rebuilds the element in a target
 * document, emitting Id, then the kept Functions, then the comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    public class AdditionalDeviceChoice
    {
        /// <summary>
        /// Starts false and is only ever set to true while reading. Callers such as
        /// DeviceCapability check it after construction to decide whether to keep this object.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// The setter keeps the old value when a non-null string fails Validate_DeviceId_String.
        /// After reading, a null Id therefore means the attribute was absent or rejected.
        /// </summary>
        string _Id; public string Id { get { return _Id; } set { if (value == null || GeneralTypes.Statics.Validate_DeviceId_String(value)) { _Id = value; } } }


        public List<Function> Function_List { get; } = new List<Function>();

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public AdditionalDeviceChoice(XmlNode node)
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
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "AdditionalDeviceChoice", null);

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

            // Comments are appended after all Function children, so their original position among
            // the children is not kept.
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
                // Each attribute is handled in its own try block, so a failure is logged and the
                // loop goes on to the next attribute.
                try
                {
                    switch (xa.Name)
                    {
                        case "Id":
                            {
                                // Because Clear left _Id null, a rejected value leaves Id null
                                // here, and that null is what marks the entry bad.
                                Id = xa.Value;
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
                    // Matching uses the name as returned by Trim_NS rather than the raw
                    // Inode.Name.
                    switch (GeneralTypes.Statics.Trim_NS(Inode.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(Inode.InnerText));

                                break;
                            }
                        case "Function":
                            {
                                // -- Create our element object -- //
                                var element = new Function(Inode);

                                // A rejected Function is logged with its inner XML and dropped:
                                // the break skips the Add, and this element is flagged too.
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
                        // Any other child, including text or unknown elements, flags the entry but
                        // does not stop the loop.
                        default:
                            {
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

            // Runs after all children are read, so the count reflects only the Functions that
            // parsed cleanly.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }


        }

        /// <summary>
        /// Fails only when more than 10000 Functions were kept; e.g. 10000 passes and 10001 fails.
        /// The Id is not required here.
        /// </summary>
        bool VerifyRequirements()
        {
            // -- Example -- //
            if (Function_List.Count > 10000)
            {
                return false;
            }

            return true;
        }
    }
}
