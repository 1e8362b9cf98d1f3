/*
 * Models a desktop StartupTask element with TaskId, Enabled, DisplayName and a rescap5
 * ImmediateRegistration flag, plus XML comments. The constructor parses an XmlNode through
 * validating setters, CreateNode writes the values back as attributes, and DeepClone copies them
 * into a fresh instance. Writing declares the desktop and rescap5 namespaces in the shared
 * NameSpaces registry when they are missing. A rejected value, unknown attribute, non-comment
 * child or missing TaskId sets IsBadEntry and logs an event.
 */
namespace RepackageMsix.IPackage.Desktop
{
    using global::RepackageMsix.IPackage.GeneralTypes;
    using global::RepackageMsix.IPackage.Rescap5;
    using global::RepackageMsix.Statics;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class StartupTask
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Backing field, read directly by DeepClone.
        /// </summary>
        private string _TaskId;
        public string TaskId
        {
            get
            {
                return this._TaskId;
            }

            set
            {
                // A value failing the non-empty check is ignored and the old value kept; null
                // always passes so Clear can reset it.
                if (value == null || value.Validate_NonEmpty_String())
                {
                    this._TaskId = value;
                }
            }
        }

        /// <summary>
        /// Null means the attribute was absent, and it is then not written.
        /// </summary>
        public bool? Enabled { get; set; }

        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return this._DisplayName;
            }

            set
            {
                // Trims the value and turns an all-space string into null before validation. For
                // example, "  " clears the name and " Setup " is stored as "Setup". A value
                // failing the display-name check is dropped and the previous one stays.
                string temp = value;
                if (temp != null)
                {
                    temp = temp.Trim();
                    if (temp.Length == 0)
                    {
                        temp = null;
                    }
                }

                if (temp == null || temp.Validate_DisplayName_String())
                {
                    this._DisplayName = temp;
                }
            }
        }

        /// <summary>
        /// Null leaves the rescap5 ImmediateRegistration attribute out of the written node.
        /// </summary>
        public bool? rescap5_ImmediateRegistration { get; set; }

        public StartupTask(XmlNode node)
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
            this.TaskId = null;
            this.Enabled = null;
            this.DisplayName = null;
            this.rescap5_ImmediateRegistration = null;
        }

        /// <summary>
        /// Copies the four values through the setters into a cleared instance. The copy's
        /// IsBadEntry and comment list stay in their cleared state.
        /// </summary>
        public StartupTask DeepClone()
        {
            StartupTask newOne = new StartupTask(null);
            if (this._TaskId != null)
            {
                newOne.TaskId = (string)this._TaskId.Clone();
            }
            if (this._DisplayName != null)
            {
                newOne.DisplayName = (string)this._DisplayName.Clone();
            }
            newOne.Enabled = this.Enabled;
            newOne.rescap5_ImmediateRegistration = this.rescap5_ImmediateRegistration;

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

            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "StartupTask", nameSpace.Value);

            // The rescap5 namespace is looked up, and registered under the literal prefix
            // "rescap5" if missing, on every call, before it is known whether
            // ImmediateRegistration will be written.
            NameSpace nameSpace_rescap5 = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap5.DeclareNameSpace.uri);
            if (nameSpace_rescap5 == null)
            {
                // if it has not been declared, then declare it.
                NameSpaceDefinitions.AddToList("rescap5", global::RepackageMsix.IPackage.Rescap5.DeclareNameSpace.uri);
                nameSpace_rescap5 = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap5.DeclareNameSpace.uri);
            }

            if (this.TaskId != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("TaskId");
                attr.Value = this.TaskId;
                root.Attributes.Append(attr);
            }

            if (this.Enabled != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Enabled");
                // ToString on the bool? gives "True" or "False"; lower-casing yields "true" or
                // "false".
                attr.Value = this.Enabled.ToString().ToLower();
                root.Attributes.Append(attr);
            }

            if (this.DisplayName != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("DisplayName");
                attr.Value = this.DisplayName;
                root.Attributes.Append(attr);
            }

            if (this.rescap5_ImmediateRegistration != null)
            {
                // Unlike the other attributes, this one is created in the rescap5 namespace with
                // that entry's prefix.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute(nameSpace_rescap5.Key, "ImmediateRegistration", nameSpace_rescap5.Value);
                attr.Value = this.rescap5_ImmediateRegistration.ToString().ToLower();
                root.Attributes.Append(attr);
            }

            // Comments follow the attributes as child nodes of the element.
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
                    switch (attr.Name.Trim_NS())
                    {
                        case "TaskId":
                            this.TaskId = attr.Value;
                            // Detects a value the setter rejected: TaskId stays null after Clear,
                            // so the comparison fails and the raw value is logged as bad.
                            if (!attr.Value.Equals(this.TaskId))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }

                            break;
                        case "Enabled":
                            // Enabled takes whatever Convert_To_Boolean returns; this case sets no
                            // bad-entry flag.
                            this.Enabled = attr.Value.Convert_To_Boolean();
                            break;
                        case "DisplayName":
                            this.DisplayName = attr.Value;
                            // Also fails when the setter trimmed the value: " Setup " is stored as
                            // "Setup", which differs from the raw text, so padded or all-space
                            // names mark the entry bad.
                            if (!attr.Value.Equals(this.DisplayName))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }

                            break;
                        case "ImmediateRegistration":
                            this.rescap5_ImmediateRegistration = attr.Value.Convert_To_Boolean();
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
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
                    // Only comment nodes are accepted as children; any other child node marks the
                    // entry bad.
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

            // TaskId is the only required value, so a missing or rejected TaskId fails here.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (this.TaskId == null)
            {
                return false;
            }

            return true;
        }
    }
}
