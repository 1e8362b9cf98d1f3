/*
 * Models a ServiceServer manifest element. It has a required ServiceName, optional Arguments,
 * DisplayName and launch permission, plus nested Class definitions and ClassReference entries. The
 * constructor clears state and, given a node, parses attributes and children through validating
 * setters and child constructors. A rejected value, unknown attribute, bad child, exception or
 * failed requirement marks IsBadEntry and logs an event. CreateNode writes the data back as a com4
 * element, DeepClone copies it through the same setters and child clones, and HasClsidReference
 * searches both child lists for a CLSID.
 */
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com4
{
    public class ServiceServer
    {
        /// <summary>
        /// Set on any parse problem in this element or in a nested child; only Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _ServiceName;
        public string ServiceName
        {
            get
            {
                return _ServiceName;
            }
            // Null clears the name. A string passing the non-empty check is stored; anything else
            // keeps the previous value, so the parser's raw-text comparison catches it.
            set
            {
                if (value == null)
                {
                    _ServiceName = null;
                }
                else if (GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _ServiceName = value;
                }
            }
        }

        private string _Arguments;
        public string Arguments
        {
            get
            {
                return _Arguments;
            }
            // Validated with the same check as ServiceName, with the same keep-the-old-value
            // behaviour on rejection.
            set
            {
                if (value == null)
                {
                    _Arguments = null;
                }
                else if (GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Arguments = value;
                }
            }
        }

        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            // The value is trimmed first and an all-blank value becomes null. The trimmed text is
            // stored only if it passes the display-name check.
            set
            {
                string test = value;
                if (test != null)
                {
                    test = test.Trim();
                    if (test.Length == 0)
                    {
                        test = null;
                    }
                }

                if (test == null)
                {
                    _DisplayName = null;
                }
                else if (GeneralTypes.Statics.Validate_DisplayName_String(test))
                {
                    _DisplayName = test;
                }
            }
        }

        private string _LaunchAndActivationPermission;
        public string LaunchAndActivationPermission
        {
            get
            {
                return _LaunchAndActivationPermission;
            }
            // Stored only when the COM permission check accepts the string; otherwise the previous
            // value stays.
            set
            {
                if (value == null)
                {
                    _LaunchAndActivationPermission = null;
                }
                else if (GeneralTypes.Statics.Validate_PermissionsCom_String(value))
                {
                    _LaunchAndActivationPermission = value;
                }
            }
        }

        /// <summary>
        /// Class definitions parsed from Class children; a Class is added only while this list and
        /// ClassReferenceList together hold fewer than 10000 entries.
        /// </summary>
        public List<Class> ClassList { get; set; } = new List<Class>();
        public List<OutProcessClassReference> ClassReferenceList { get; set; } = new List<OutProcessClassReference>();

        /// <summary>
        /// Clearing before parsing means an instance built without a node, as DeepClone does,
        /// starts empty and not bad.
        /// </summary>
        public ServiceServer(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
            return;
        }

        /// <summary>
        /// The child lists are replaced with new instances, so lists obtained earlier by callers
        /// keep their items.
        /// </summary>
        public void Clear()
        {
            this.IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.ServiceName = null;
            this.Arguments = null;
            this.DisplayName = null;
            this.LaunchAndActivationPermission = null;
            this.ClassList = new List<Class>();
            this.ClassReferenceList = new List<OutProcessClassReference>();
        }

        /// <summary>
        /// Each non-null backing field is passed through the public setter again, and every child
        /// is deep-cloned, so the copy can be changed without affecting this object.
        /// </summary>
        public ServiceServer DeepClone()
        {
            ServiceServer clone = new ServiceServer(null);

            if (this._ServiceName != null) { clone.ServiceName = (string)this._ServiceName.Clone(); }
            if (this._Arguments != null) { clone.Arguments = (string)this._Arguments.Clone(); }
            if (this._DisplayName != null) { clone.DisplayName = (string)this._DisplayName.Clone(); }
            if (this._LaunchAndActivationPermission != null) { clone.LaunchAndActivationPermission = (string)this._LaunchAndActivationPermission.Clone(); }

            foreach (var item in this.ClassList)
            {
                clone.ClassList.Add(item.DeepClone());
            }

            foreach (var item in this.ClassReferenceList)
            {
                clone.ClassReferenceList.Add(item.DeepClone());
            }

            return clone;
        }

        /// <summary>
        /// Returns a detached element. Attributes appear only for non-null properties, followed by
        /// all Class children, then ClassReference children, then comments, so the original comment
        /// positions are not kept.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Check/Create the namespace
            NameSpace nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // The com4 prefix is registered on first use and then found again, so every later call
            // reuses the same entry.
            if (nsNamespace == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                nsNamespace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xnWrite = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsNamespace.Key, "ServiceServer", nsNamespace.Value);

            if (this.ServiceName != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("ServiceName");
                xaWrite.Value = this.ServiceName;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.Arguments != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("Arguments");
                xaWrite.Value = this.Arguments;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.DisplayName != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("DisplayName");
                xaWrite.Value = this.DisplayName;
                xnWrite.Attributes.Append(xaWrite);
            }

            if (this.LaunchAndActivationPermission != null)
            {
                XmlAttribute xaWrite = WriteManifestDoc.CreateAttribute("LaunchAndActivationPermission");
                xaWrite.Value = this.LaunchAndActivationPermission;
                xnWrite.Attributes.Append(xaWrite);
            }

            foreach (var item in ClassList)
            {
                // Class picks its own element name, while the reference type is told to write
                // ClassReference.
                XmlNode xn = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xnWrite.AppendChild(xn);
            }
            foreach (var item in ClassReferenceList)
            {
                XmlNode xn = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassReference");
                xnWrite.AppendChild(xn);
            }

            if (this.XmlCommentList != null)
            {
                foreach (var item in this.XmlCommentList)
                {
                    XmlComment xcWrite = WriteManifestDoc.CreateComment(item);
                    xnWrite.AppendChild(xcWrite);
                }
            }

            return xnWrite;
        }

        /// <summary>
        /// Returns true at the first Class or ClassReference that reports the CLSID, checking
        /// definitions before references. With no children the result is false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (Class cl in ClassList)
            {
                if (cl.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            foreach (OutProcessClassReference cls in ClassReferenceList)
            {
                if (cls.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Attributes are parsed first, then children, then requirements. Each item sits in its own
        /// try block, so one exception marks the entry bad and is logged while parsing continues.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            #region Parse Attributes

            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xa.Name))
                    {
                        case "ServiceName":
                            {
                                this.ServiceName = xa.Value;
                                // The setters drop invalid input without error. If ServiceName is
                                // rejected, its field stays null after Clear,
                                // xa.Value.Equals(null) is false, and the entry is flagged with
                                // the raw value logged.
                                if (!xa.Value.Equals(this.ServiceName))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "Arguments":
                            {
                                this.Arguments = xa.Value;
                                if (!xa.Value.Equals(this.Arguments))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "DisplayName":
                            {
                                this.DisplayName = xa.Value;
                                // A padded value such as " Host " is stored as "Host" but no
                                // longer equals the raw text, so it is also reported as a bad
                                // value.
                                if (!xa.Value.Equals(this.DisplayName))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        case "LaunchAndActivationPermission":
                            {
                                this.LaunchAndActivationPermission = xa.Value;
                                if (!xa.Value.Equals(this.LaunchAndActivationPermission))
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value);
                                }
                                break;
                            }
                        // Any attribute outside the four known names marks the whole entry bad.
                        default:
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                                break;
                            }
                    }
                }
                catch (System.Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            #endregion

            #region Parse Children Data
            foreach (XmlNode xn in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xn.Name))
                    {
                        case "#comment":
                            {
                                // Comments are kept for CreateNode, which writes them after all
                                // class children.
                                XmlCommentList.Add(StaticClass.FormatComment(xn.InnerText));
                                break;
                            }
                        case "Class":
                            {
                                // Class parses itself in its constructor. A bad one is dropped,
                                // its inner XML is logged, and this server is marked bad.
                                Class cl = new Class(xn);
                                if (cl.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                }
                                else if (ClassList.Count + ClassReferenceList.Count < 10000)
                                {
                                    // With 9999 entries across both lists the Class is added; at
                                    // 10000 it is dropped with a "Too many entries" event.
                                    ClassList.Add(cl);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, "Too many entries");
                                }
                                break;
                            }
                        case "ClassReference":
                            {
                                // A reference that parses cleanly is added to ClassReferenceList.
                                OutProcessClassReference cr = new OutProcessClassReference(xn);
                                if (cr.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                }
                                else
                                {
                                    ClassReferenceList.Add(cr);
                                }
                                break;
                            }
                        // Unknown child elements are logged but do not mark the entry bad.
                        default:
                            {
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                                break;
                            }
                    }
                }
                catch (System.Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            #endregion

            // Were the requirements met?
            if (!VerifyRequirements())
            {
                // This check runs after all attributes and children, so a missing ServiceName is
                // logged once, with the node text as context.
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

            return;
        }

        #region "Private Functions"
        /// <summary>
        /// ServiceName is the only required attribute. The size test uses the same combined count
        /// of both lists as parsing, with a limit of 10000.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (ServiceName == null) { return false; }
            if (ClassList.Count + ClassReferenceList.Count > 10000) { return false; }

            return true;
        }
        #endregion
    }
}
