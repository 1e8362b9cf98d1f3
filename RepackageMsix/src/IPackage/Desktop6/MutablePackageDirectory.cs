/*
 * Represents one desktop6 MutablePackageDirectory element whose Target attribute is checked by
 * Validate_FileNameSegment_String, together with the XML comments inside it. Parsing assigns
 * Target through that setter and then requires a Target. It sets IsBadEntry and logs when the
 * value is refused, when another attribute or a non-comment child appears, or when an exception is
 * caught. CreateNode writes the element in the desktop6 namespace and includes Target only when it
 * is set. MutablePackageDirectories builds, checks and clones these objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop6
{
    public class MutablePackageDirectory
    {
        public bool IsBadEntry;


        private string _Target;
        public string Target
        {
            get
            {
                return _Target;
            }
            // A value that fails validation is ignored and the old value kept; null always passes
            // so Clear can empty the field.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileNameSegment_String(value))
                    _Target = value;
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public MutablePackageDirectory(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Target = null;
        }

        public MutablePackageDirectory DeepClone()
        {
            // Target is copied back through the setter, which validates it again.
            var clone = new MutablePackageDirectory(null);
            if (this._Target != null)
                clone.Target = (string)this._Target.Clone();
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
            var Main = WriteManifestDoc.CreateNode(XmlNodeType.Element, thisNs.Key, "MutablePackageDirectory", thisNs.Value);
            // A null Target writes no attribute.
            if (Target != null)
            {
                XmlAttribute attrTarget = WriteManifestDoc.CreateAttribute("Target");
                attrTarget.Value = Target;
                Main.Attributes.Append(attrTarget);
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
                    // Attribute names pass through Trim_NS before they are matched.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "Target":
                            // The stored value is compared with the input. A refused Target leaves
                            // the field null on a fresh object, Equals(null) is false, and the
                            // entry is flagged through the unknown-attribute event.
                            Target = attr.Value;
                            if (!attr.Value.Equals(Target))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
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
                    // Only comment nodes are accepted as children; anything else flags the entry.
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
            // Runs after both loops, so a directory with no Target, or whose Target was refused,
            // is flagged with a Requirements event.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }
        private bool VerifyRequirements()
        {
            if (Target == null) return false;
            return true;
        }
    }
}
