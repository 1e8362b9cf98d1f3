/*
 * Models a DesktopAppMigration manifest element that holds an AcquisitionUri and a list of
 * DesktopApp entries, each made of an AumId, ShortcutPath and Executable. Reading runs top down:
 * DesktopAppMigration parses its attributes through validating setters and builds a DesktopApp for
 * each DesktopApp child. It keeps only children that parsed without IsBadEntry and stops accepting
 * them after 1000. Rejected values, unknown attributes, exceptions and failed requirement checks
 * set IsBadEntry and are logged through RepackageMsix. Writing reverses this: the migration
 * element writes its attribute, asks each DesktopApp to write itself and then appends kept
 * comments, all under the desktop7 namespace, which each CreateNode registers in the shared
 * NameSpaces list when it is missing.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop7
{
    public class DesktopApp
    {
        /// <summary>
        /// Flagged by any rejected or unknown attribute, any exception, or a failed requirement
        /// check; unknown children alone do not flag it.
        /// </summary>
        public Boolean IsBadEntry = false;

        private string _AumId = null;
        /// <summary>
        /// Non-null values that fail the non-empty check are ignored and the field stays unchanged.
        /// Parsing detects this by comparing the field with the raw text after assignment.
        /// </summary>
        public string AumId
        {
            get
            {
                return _AumId;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) == true)
                {
                    _AumId = value;
                }
            }
        }

        private string _ShortcutPath = null;
        public string ShortcutPath
        {
            get
            {
                return _ShortcutPath;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) == true)
                {
                    _ShortcutPath = value;
                }
            }
        }

        private string _Executable = null;
        /// <summary>
        /// Validated with Validate_ExecutableAnyCase_FullPath_String instead of the plain non-empty
        /// check.
        /// </summary>
        public string Executable
        {
            get
            {
                return _Executable;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_ExecutableAnyCase_FullPath_String(value) == true)
                {
                    _Executable = value;
                }
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string> { };


        /// <summary>
        /// Null gives an empty entry, which DeepClone uses.
        /// </summary>
        public DesktopApp(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            AumId = null;
            ShortcutPath = null;
            Executable = null;

        }

        /// <summary>
        /// Copies the three strings through their setters. Comments and IsBadEntry are not copied.
        /// </summary>
        public DesktopApp DeepClone()
        {
            var copy = new DesktopApp(null);
            { if (this._AumId != null) { copy.AumId = (string)this._AumId.Clone(); } }
            { if (this._ShortcutPath != null) { copy.ShortcutPath = (string)this._ShortcutPath.Clone(); } }
            { if (this._Executable != null) { copy.Executable = (string)this._Executable.Clone(); } }
            return copy;
        }

        /// <summary>
        /// Registers the desktop7 namespace in the shared list if it is missing. Then it writes
        /// only the non-null attributes, unprefixed, followed by any kept comments.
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
                ns.Key, "DesktopApp", ns.Value);

            //Attributes
            {
                //AumId
                if (this.AumId != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("AumId");
                    attr.Value = this.AumId;
                    retNode.Attributes.Append(attr);
                }

                //ShortcutPath
                if (this.ShortcutPath != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("ShortcutPath");
                    attr.Value = this.ShortcutPath;
                    retNode.Attributes.Append(attr);
                }

                //Executable
                if (this.Executable != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("Executable");
                    attr.Value = this.Executable;
                    retNode.Attributes.Append(attr);
                }
            }

            //Add comments
            { if (this.XmlCommentList != null) { foreach (string s in this.XmlCommentList) { var xxx = WriteManifestDoc.CreateComment(s); retNode.AppendChild(xxx); } } }

            //Return the new element.
            return retNode;
        }

        /// <summary>
        /// Reads attributes, then children, then requirements. Each attribute and each child is
        /// guarded separately, so one failure does not stop the rest.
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
                        case "AumId":
                            {
                                //Check for valid values.
                                this.AumId = attr.Value;
                                // A rejected value leaves the field null, so Equals fails, the
                                // entry is flagged and the raw text is logged.
                                if (attr.Value.Equals(this.AumId) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //AumId

                        case "ShortcutPath":
                            {
                                //Check for valid values.
                                this.ShortcutPath = attr.Value;
                                if (attr.Value.Equals(this.ShortcutPath) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //ShortcutPath

                        case "Executable":
                            {
                                //Check for valid values.
                                this.Executable = attr.Value;
                                if (attr.Value.Equals(this.Executable) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //Executable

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
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break; //XmlComment

                        // Non-comment children are logged only; they do not mark the entry bad.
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
        /// Always returns true, so a DesktopApp with no attributes at all still parses as good.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            return true;
        }

    } //DesktopApp

    /// <summary>
    /// Container for the migration element. Its list holds only DesktopApp entries that parsed
    /// cleanly, capped at 1000 during parsing.
    /// </summary>
    public class DesktopAppMigration
    {
        public Boolean IsBadEntry = false;

        private string _AcquisitionUri = null;
        /// <summary>
        /// Checked with the URI validator; a rejected value leaves the field unchanged.
        /// </summary>
        public string AcquisitionUri
        {
            get
            {
                return _AcquisitionUri;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_URI_String(value) == true)
                {
                    _AcquisitionUri = value;
                }
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string> { };
        /// <summary>
        /// Clear replaces this with a new list instead of emptying it, so a list reference obtained
        /// before Clear keeps its old items.
        /// </summary>
        public List<DesktopApp> DesktopAppList { get; set; } = new List<DesktopApp> { };


        public DesktopAppMigration(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            AcquisitionUri = null;
            this.DesktopAppList = new List<DesktopApp>();
        }

        /// <summary>
        /// Each DesktopApp is cloned in list order, so the copy shares no entry objects with the
        /// original.
        /// </summary>
        public DesktopAppMigration DeepClone()
        {
            var copy = new DesktopAppMigration(null);
            { if (this._AcquisitionUri != null) { copy.AcquisitionUri = (string)this._AcquisitionUri.Clone(); } }
            foreach (DesktopApp itm in this.DesktopAppList) { copy.DesktopAppList.Add(itm.DeepClone()); }
            return copy;
        }

        /// <summary>
        /// Both queries return false for any argument; the DesktopApp entries are not consulted.
        /// </summary>
        public Boolean HasClsidReference(string clsid)
        {
            return false;
        }

        public Boolean HasClsidDefinition(string clsid)
        {
            return false;
        }


        /// <summary>
        /// NodeName defaults to "DesktopAppMigration", but a caller may write the same content
        /// under another element name.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName = "DesktopAppMigration")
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
                ns.Key, NodeName, ns.Value);

            //Attributes
            {
                //AcquisitionUri
                if (this.AcquisitionUri != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("AcquisitionUri");
                    attr.Value = this.AcquisitionUri;
                    retNode.Attributes.Append(attr);
                }
            }

            //Child Elements
            {
                //DesktopApp...
                foreach (DesktopApp child in this.DesktopAppList)
                {
                    // Children are written in list order before the comments. Comments kept from
                    // the input therefore end up after all DesktopApp elements in the output,
                    // whatever their original position.
                    XmlNode xmlNode = child.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retNode.AppendChild(xmlNode);
                }
            }

            //Add comments
            { if (this.XmlCommentList != null) { foreach (string s in this.XmlCommentList) { var xxx = WriteManifestDoc.CreateComment(s); retNode.AppendChild(xxx); } } }

            //Return the new element.
            return retNode;
        }

        /// <summary>
        /// Reads the AcquisitionUri attribute, then the child DesktopApp elements and comments,
        /// then checks the list size.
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

                        case "AcquisitionUri":
                            {
                                //Check for valid values.
                                this.AcquisitionUri = attr.Value;
                                if (attr.Value.Equals(this.AcquisitionUri) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //AcquisitionUri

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
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break; //XmlComment

                        // A bad DesktopApp child is dropped and flags this element.
                        case "DesktopApp":
                            {
                                var newChild = new DesktopApp(child);
                                if (newChild.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                }
                                else
                                {
                                    // The cap is 1000 entries. Once 1000 are kept, the 1001st
                                    // clean child is refused, the element is flagged and "Too many
                                    // entries" is logged.
                                    if (this.DesktopAppList.Count < 1000)
                                    {
                                        this.DesktopAppList.Add(newChild);
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, "Too many entries");
                                    }
                                }
                            }
                            break; //DesktopApp

                        // Unknown children are logged without flagging the element.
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
        /// Fails only when the list holds more than 1000 entries. A missing AcquisitionUri and an
        /// empty list are both allowed.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (this.DesktopAppList.Count > 1000)
            {
                return false;
            }
            return true;
        }

    }
}
