/*
 * Models a desktop ToastNotificationActivation element whose single attribute,
 * ToastActivatorCLSID, must pass a GUID check; XML comments inside the element are kept too. The
 * constructor parses an XmlNode, CreateNode writes the attribute and comments back under the
 * desktop namespace, and DeepClone copies the CLSID into a fresh instance. Any of the following
 * sets IsBadEntry and logs an event: an invalid or missing CLSID, any other attribute, or any
 * non-comment child.
 */
namespace RepackageMsix.IPackage.Desktop
{
    using global::RepackageMsix.IPackage.GeneralTypes;
    using global::RepackageMsix.Statics;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class ToastNotificationActivation
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _ToastActivatorCLSID;
        public string ToastActivatorCLSID
        {
            get
            {
                return this._ToastActivatorCLSID;
            }

            set
            {
                // Values failing the GUID check are dropped silently and the previous value kept;
                // null is accepted so Clear can reset it.
                if (value == null || value.Validate_GUID_String())
                {
                    this._ToastActivatorCLSID = value;
                }
            }
        }

        /// <summary>
        /// A null node gives an empty instance, which DeepClone starts from.
        /// </summary>
        public ToastNotificationActivation(XmlNode node)
        {
            this.Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();
            this.ToastActivatorCLSID = null;
        }

        /// <summary>
        /// Only the CLSID is carried over; the copy's IsBadEntry and comment list remain as Clear
        /// left them.
        /// </summary>
        public ToastNotificationActivation DeepClone()
        {
            ToastNotificationActivation newOne = new ToastNotificationActivation(null);
            if (this._ToastActivatorCLSID != null)
            {
                newOne.ToastActivatorCLSID = (string)this._ToastActivatorCLSID.Clone();
            }

            return newOne;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                // if it has not been declared, then declare it.
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Key is the prefix and Value the URI of the desktop namespace entry.
            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "ToastNotificationActivation", nameSpace.Value);

            if (this.ToastActivatorCLSID != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("ToastActivatorCLSID");
                attr.Value = this.ToastActivatorCLSID;
                root.Attributes.Append(attr);
            }

            if (this.XmlCommentList != null)
            {
                foreach (var item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    root.AppendChild(comment);
                }
            }

            return root;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    string name = attr.Name.Trim_NS();

                    // ToastActivatorCLSID is the only accepted name; any other attribute marks the
                    // entry bad and is logged as unknown.
                    if (name == "ToastActivatorCLSID")
                    {
                        this.ToastActivatorCLSID = attr.Value;
                        // A rejected GUID leaves the property null, so the raw value no longer
                        // equals it and is logged as bad.
                        if (!attr.Value.Equals(this.ToastActivatorCLSID))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                    }
                    else
                    {
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                    }
                }
                catch (Exception z)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(z, node.Name);
                }
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Comment nodes are recognised by the raw node Name "#comment"; every other
                    // child is rejected.
                    if (child.Name == "#comment")
                    {
                        this.XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
                    }
                    else
                    {
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                    }
                }
                catch (Exception z)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(z, node.Name);
                }
            }

            // Fails when the CLSID was absent or rejected, since both leave it null.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (this.ToastActivatorCLSID == null)
            {
                return false;
            }

            return true;
        }
    }
}
