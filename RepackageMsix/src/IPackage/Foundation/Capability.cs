/*
 * Holds one unprefixed Capability element: an optional validated Name plus any comments nested
 * inside it. The constructor clears the object and, when given a node, reads the Name attribute
 * through the validating Name setter and collects comment children. Any other attribute or child
 * sets IsBadEntry and is logged. CreateNode writes the element back out, and DeepClone builds a
 * separate copy.
 */
namespace RepackageMsix.IPackage.Foundation
{
    using IPackage = global::RepackageMsix.IPackage;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    public class Capability
    {
        public bool IsBadEntry = false;

        private string _Name;
        /// <summary>
        /// Null is always stored, which is how Clear resets the name. A non-null value is stored
        /// only when Validate_Capability_Foundation_String accepts it. A rejected value is ignored
        /// and the previous name stays, so right after Clear a rejected name leaves Name null.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                if (value == null)
                {
                    _Name = value;
                }
                else
                {
                    if (IPackage.GeneralTypes.Statics.Validate_Capability_Foundation_String(value) == true)
                    {
                        _Name = value;
                    }
                }
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Capability(XmlNode node)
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

            Name = null;
        }

        /// <summary>
        /// The copy goes through the Name setter, so its name is validated again. The comment
        /// strings are added as the same immutable string instances.
        /// </summary>
        public Capability DeepClone()
        {
            Capability ret = new Capability(null);

            if (this._Name != null)
            { ret.Name = (string)this._Name.Clone(); }

            foreach (var item in this.XmlCommentList)
            { ret.XmlCommentList.Add(item); }

            return ret;
        }

        /// <summary>
        /// The Name attribute is omitted when Name is null or empty, so a cleared Capability writes
        /// as a bare Capability element. Comments follow as child nodes.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Capability
            System.Xml.XmlNode NewNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Capability", null);

            if ((Name != null) && (Name.Length > 0))
            {
                System.Xml.XmlAttribute NameAttribute = WriteManifestDoc.CreateAttribute("Name");
                NameAttribute.Value = Name;
                NewNode.Attributes.Append(NameAttribute);
            }

            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    NewNode.AppendChild(comment);
                }
            }

            return NewNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string item = IPackage.GeneralTypes.Statics.Trim_NS(attrib.Name);
                    switch (item)
                    {
                        case "Name":
                            // The setter may reject the value, so the value is read back and
                            // compared. For example, if foo is rejected, Name stays null and the
                            // comparison fails, so a bad value is logged. VerifyRequirements later
                            // fails on the same null name and logs a second event.
                            Name = attrib.Value;
                            if (attrib.Value.Equals(this.Name) == false)
                            {
                                // This is an error condition.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        default:
                            // This is an error condition.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // Unlike in the parent element, child names are compared without Trim_NS. Only
                    // comment nodes are accepted here; any element child is logged as unknown.
                    switch (childNode.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        default:
                            // This is an error condition.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (VerifyRequirements() == false)
            {
                // This is an error condition.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Name is the only requirement. A node with no Name attribute, or with a rejected one,
        /// fails here.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Name == null)
            {
                return false;
            }

            return true;
        }
    }
}
