/*
 * Models a CustomInstall element with a Folder attribute, InstallActions, RepairActions and
 * UninstallActions children, and any XML comments. The constructor parses an XmlNode, keeping each
 * action child only when its own parse reports no bad entry. CreateNode writes the Folder
 * attribute, the present action children and the comments back. DeepClone copies the folder and
 * action objects into a fresh instance. All three action children are required, so a missing or
 * rejected one marks the whole element bad, and every error is logged through the RepackageMsix
 * event helpers.
 */
namespace RepackageMsix.IPackage.Desktop6
{
    using global::RepackageMsix.IPackage.GeneralTypes;
    using global::RepackageMsix.Statics;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class CustomInstall
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Folder;
        public string Folder
        {
            get
            {
                return this._Folder;
            }

            set
            {
                // Values failing the file-name check are dropped silently; null passes so Clear
                // can reset it.
                if (value == null || value.Validate_FileName_String())
                {
                    this._Folder = value;
                }
            }
        }

        /// <summary>
        /// The three action properties stay null until a valid child of that name is read;
        /// VerifyRequirements demands all three.
        /// </summary>
        public InstallActions InstallActions { get; set; }

        public RepairActions RepairActions { get; set; }

        public UninstallActions UninstallActions { get; set; }

        public CustomInstall(XmlNode node)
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
            this.Folder = null;

            // Clearing these to null makes VerifyRequirements fail until all three children are
            // read again.
            this.InstallActions = null;
            this.RepairActions = null;
            this.UninstallActions = null;
        }

        /// <summary>
        /// Each action object is copied through its own DeepClone only when present, so null
        /// properties stay null in the copy; the copy's IsBadEntry and comment list keep their
        /// cleared state.
        /// </summary>
        public CustomInstall DeepClone()
        {
            CustomInstall newOne = new CustomInstall(null);
            if (this._Folder != null)
            {
                newOne.Folder = (string)this._Folder.Clone();
            }

            if (this.InstallActions != null)
            {
                newOne.InstallActions = this.InstallActions.DeepClone();
            }
            if (this.RepairActions != null)
            {
                newOne.RepairActions = this.RepairActions.DeepClone();
            }
            if (this.UninstallActions != null)
            {
                newOne.UninstallActions = this.UninstallActions.DeepClone();
            }

            return newOne;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The unqualified DeclareNameSpace is resolved from the scope of the Desktop6
            // namespace and supplies both the lookup URI and the prefix registered when missing.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                // if it has not been declared, then declare it.
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "CustomInstall", nameSpace.Value);

            if (this.Folder != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Folder");
                attr.Value = this.Folder;
                root.Attributes.Append(attr);
            }

            // Action children are written in the fixed order Install, Repair, Uninstall, followed
            // by the comments, whatever the source order.
            if (this.InstallActions != null)
            {
                XmlNode child = this.InstallActions.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                root.AppendChild(child);
            }
            if (this.RepairActions != null)
            {
                XmlNode child = this.RepairActions.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                root.AppendChild(child);
            }
            if (this.UninstallActions != null)
            {
                XmlNode child = this.UninstallActions.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                root.AppendChild(child);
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
                    switch (attr.Name.Trim_NS())
                    {
                        case "Folder":
                            this.Folder = attr.Value;
                            // A rejected folder name leaves the property null, so the comparison
                            // fails; this case is logged through the unknown-attribute event.
                            if (!attr.Value.Equals(this.Folder))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }

                            break;
                        default:
                            // Folder is the only attribute accepted.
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
                    switch (child.Name.Trim_NS())
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
                            break;
                        // Each action child is parsed into its own object. A bad one is logged
                        // with its inner XML and not stored, so the matching property stays null
                        // and the requirement check fails later as well. A repeated valid child
                        // replaces the one read earlier.
                        case "InstallActions":
                            InstallActions installactions = new InstallActions(child);
                            if (installactions.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                this.InstallActions = installactions;
                            }

                            break;
                        case "RepairActions":
                            RepairActions repairactions = new RepairActions(child);
                            if (repairactions.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                this.RepairActions = repairactions;
                            }

                            break;
                        case "UninstallActions":
                            UninstallActions uninstallactions = new UninstallActions(child);
                            if (uninstallactions.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                this.UninstallActions = uninstallactions;
                            }

                            break;
                        // Any other element name, text nodes included, is rejected as unknown.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception z)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(z, node.Name);
                }
            }

            // Runs after all children are read, so the order of the three action elements in the
            // source does not matter.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // Folder is not required here; only the three action children are.
            if (this.InstallActions == null || this.RepairActions == null || this.UninstallActions == null)
            {
                return false;
            }

            return true;
        }
    }
}
