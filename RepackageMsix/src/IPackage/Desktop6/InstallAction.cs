/*
 * Represents one desktop6 InstallAction element with File, Name and an optional Arguments
 * attribute, plus any XML comments inside it. Each attribute goes through a validating setter.
 * Parsing compares what was stored with the input to detect a refusal, sets IsBadEntry and logs an
 * event for each problem, and finally requires File and Name. CreateNode writes only the
 * attributes that are set, in the desktop6 namespace. InstallActions builds these from its
 * children and drops any that come back flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop6
{
    public class InstallAction
    {
        /// <summary>
        /// Set when an attribute is refused or unknown, a child is not a comment, an exception is
        /// caught, or File or Name is missing after parsing.
        /// </summary>
        public bool IsBadEntry;

        private string _File;
        public string File
        {
            get
            {
                return _File;
            }
            // A value that fails Validate_FileName_String is ignored and the previous value kept;
            // null always passes so Clear can reset it.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                    _File = value;
            }
        }

        private string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            // Name and Arguments both use Validate_NonEmpty_String and ignore refused values in
            // the same silent way.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _Name = value;
            }
        }

        private string _Arguments;
        public string Arguments
        {
            get
            {
                return _Arguments;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _Arguments = value;
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public InstallAction(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets through the setters, and null always passes their check, so all three fields end
        /// up empty.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            File = null;
            Name = null;
            Arguments = null;
        }

        /// <summary>
        /// Copies File, Name and Arguments back through their setters into a fresh instance, so
        /// each copied value is validated again.
        /// </summary>
        public InstallAction DeepClone()
        {
            var clone = new InstallAction(null);
            if (this._File != null)
                clone.File = (string)this._File.Clone();
            if (this._Name != null)
                clone.Name = (string)this._Name.Clone();
            if (this._Arguments != null)
                clone.Arguments = (string)this._Arguments.Clone();
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNs == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var Main = WriteManifestDoc.CreateNode(XmlNodeType.Element, thisNs.Key, "InstallAction", thisNs.Value);
            // Null fields are left out, so an action with no Arguments writes no Arguments
            // attribute.
            if (File != null)
            {
                XmlAttribute attrFile = WriteManifestDoc.CreateAttribute("File");
                attrFile.Value = File;
                Main.Attributes.Append(attrFile);
            }
            if (Name != null)
            {
                XmlAttribute attrName = WriteManifestDoc.CreateAttribute("Name");
                attrName.Value = Name;
                Main.Attributes.Append(attrName);
            }
            if (Arguments != null)
            {
                XmlAttribute attrArguments = WriteManifestDoc.CreateAttribute("Arguments");
                attrArguments.Value = Arguments;
                Main.Attributes.Append(attrArguments);
            }
            if (XmlCommentList != null)
            {
                foreach (var i in XmlCommentList)
                {
                    var node2 = WriteManifestDoc.CreateComment(i);
                    Main.AppendChild(node2);
                }
            }
            return Main;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Attribute names pass through Trim_NS before they are matched against the
                    // three known names.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "File":
                            // Assigning and then comparing detects a refused value. If the
                            // validator rejects the input, File keeps its earlier value (null on a
                            // fresh object), attr.Value.Equals(null) is false, and the entry is
                            // flagged.
                            File = attr.Value;
                            if (!attr.Value.Equals(File))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "Name":
                            Name = attr.Value;
                            if (!attr.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "Arguments":
                            Arguments = attr.Value;
                            if (!attr.Value.Equals(Arguments))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        // Any other attribute name flags the entry and is logged as unknown.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    // Comment nodes are kept in order; any other child flags the entry.
                    if (GeneralTypes.Statics.Trim_NS(n.Name) == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // Runs once after both loops, so an action that lacks File or Name is flagged even
            // when every attribute it does have was accepted.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }
        private bool VerifyRequirements()
        {
            // Arguments is optional. For example, an element with File and Name but no Arguments
            // passes, while one with only File fails.
            if (File == null || Name == null) return false;
            return true;
        }
    }
}
