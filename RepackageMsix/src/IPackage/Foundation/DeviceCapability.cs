/*
 * Models a DeviceCapability manifest element: a Name plus the Device and AdditionalDeviceChoice
 * children that parse cleanly, along with preserved comments. The constructor clears the object
 * and reads the node in one pass over attributes and one pass over children. Each child object is
 * built from its XML node and kept only when its own IsBadEntry is false. Any rejected attribute,
 * rejected or unknown child, or exception is logged and sets IsBadEntry without aborting the read.
 * CreateNode reverses the process, writing Name, then all Devices, then all
 * AdditionalDeviceChoices, then the comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    public class DeviceCapability
    {
        /// <summary>
        /// Within this class it is only set to true, inside ReadInXmlNodeData, and callers read it
        /// after construction.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Names that are non-null and fail Validate_DeviceCapability_String are dropped by the
        /// setter, leaving the previous value in place.
        /// </summary>
        string _Name; public string Name { get { return _Name; } set { if (value == null || GeneralTypes.Statics.Validate_DeviceCapability_String(value)) { _Name = value; } } }

        public List<Device> Device_List { get; } = new List<Device>();
        public List<AdditionalDeviceChoice> AdditionalDeviceChoice_List { get; } = new List<AdditionalDeviceChoice>();
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public DeviceCapability(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets Name and the two child lists. It is called at the start of construction, before
        /// the node is read.
        /// </summary>
        public void Clear()
        {
            _Name = null;

            Device_List.Clear();
            AdditionalDeviceChoice_List.Clear();
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // -- DeviceCapability should not have a prefix as it can hold definitions from other namespaces -- //
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "DeviceCapability", null);

            // -- Write node elements here if Any -- //
            if (Name != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Name");
                attribute.Value = Name;

                // -- add our attribute to our element -- //
                node.Attributes.Append(attribute);
            }

            // Output order is by kind, not source order: every Device comes before every
            // AdditionalDeviceChoice, and comments come after both.
            if (Device_List != null)
            {
                foreach (Device element in Device_List)
                {
                    XmlNode node_element = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(node_element);
                }
            }


            if (AdditionalDeviceChoice_List != null)
            {
                foreach (AdditionalDeviceChoice element in AdditionalDeviceChoice_List)
                {
                    XmlNode node_element = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(node_element);
                }
            }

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
            // Only the Name attribute is recognised; any other attribute name is logged and flags
            // the capability.
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    switch (xa.Name)
                    {
                        case "Name":
                            {
                                // If the setter rejects the value, Name stays at the null set by
                                // Clear, which the next check turns into a bad-value log.
                                Name = xa.Value;
                                if (this.Name == null)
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
                    // Child names are compared after Trim_NS, so Device and AdditionalDeviceChoice
                    // are matched on that result rather than the raw name.
                    switch (GeneralTypes.Statics.Trim_NS(Inode.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(Inode.InnerText));

                                break;
                            }
                        case "Device":
                            {
                                // -- Create our element object -- //
                                var element = new Device(Inode);

                                // A Device with a bad Id, an unknown child or more than 100
                                // Functions arrives here flagged. It is logged with its inner XML
                                // and dropped, and the capability is flagged as well.
                                if (element.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Inode.Name, Inode.InnerXml);
                                    break;
                                }
                                else
                                {
                                    Device_List.Add(element);
                                }

                                break;
                            }

                        // Handled the same way as Device: a flagged AdditionalDeviceChoice is
                        // discarded and marks this capability bad.
                        case "AdditionalDeviceChoice":
                            {
                                // -- Create our element object -- //
                                var element = new AdditionalDeviceChoice(Inode);

                                if (element.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Inode.Name, Inode.InnerXml);
                                    break;
                                }
                                else
                                {
                                    AdditionalDeviceChoice_List.Add(element);
                                }

                                break;
                            }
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
                    // An exception from building or reading a child is logged here, and the loop
                    // moves on to the next child.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            // The check runs after both child lists are filled, so it counts only children that
            // were kept.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }


        }

        /// <summary>
        /// Fails when more than 1000 Devices or more than 10000 AdditionalDeviceChoices were kept;
        /// e.g. 1001 Devices with no choices fails. Name is not required.
        /// </summary>
        bool VerifyRequirements()
        {
            // -- Example -- //
            if (Device_List.Count > 1000 || AdditionalDeviceChoice_List.Count > 10000)
            {
                return false;
            }

            return true;
        }
    }
}
