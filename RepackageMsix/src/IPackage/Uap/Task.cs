/*
 * Reads a uap Task element, whose only supported content is a Type attribute plus comments, and
 * writes it back. The Type attribute is accepted either unprefixed or with a prefix equal to
 * DeclareNameSpace.prefix. The setter keeps its old value when Validate_BackgroundTasks_Uap_String
 * rejects a value, and the reader detects that by comparing the stored Type with the attribute
 * text. A Task without a stored Type fails VerifyRequirements and is flagged.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
    public class Task
    {
        public bool IsBadEntry = false;
        private string _Type;
        public string Type {
            get { return _Type; }
            // Null is always stored. Any other value is stored only when the validator accepts it,
            // otherwise the previous value stays.
            set {
                if ((value == null) || (GeneralTypes.Statics.Validate_BackgroundTasks_Uap_String(value))) _Type = value; }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Task(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Type = null;
        }
        public Task DeepClone()
        {
            Task r = new Task(null);
            // Assigned through the setter, which runs the validator again; the stored value
            // already passed it, so the copy keeps it.
            if (this._Type != null) r.Type = (string)this._Type.Clone();
            return r;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Created with no prefix and no namespace URI, unlike the other uap element classes.
            // Only the Type attribute is written, and only when Type is set.
            XmlNode element = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Task", null);

            if (this.Type != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Type");
                attr.Value = this.Type;
                element.Attributes.Append(attr);
            }
            return element;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute myXmlAttribute in node.Attributes)
            {
                try
                {
                    if (GeneralTypes.Statics.Trim_NS(myXmlAttribute.Name) == "Type")
                    {
                        // For example, "uap:Type" splits into two parts, "uap" and "Type", and
                        // takes the prefixed branch.
                        string[] parts = myXmlAttribute.Name.Split(':');
                        if (parts.Count() == 2)
                        {
                            string targetNS = DeclareNameSpace.prefix;
                            // Compares the prefix text itself, not a namespace URI. "uap:Type" is
                            // stored, while another prefix such as "x:Type" is flagged as a bad
                            // value and nothing is stored.
                            if (parts[0].Equals(targetNS))
                            {
                                this.Type = myXmlAttribute.Value;
                                // A value the setter rejected leaves Type unchanged, null after
                                // Clear, so Equals fails and a bad value is logged.
                                if (!myXmlAttribute.Value.Equals(this.Type))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, myXmlAttribute.Name, myXmlAttribute.Value);
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, myXmlAttribute.Name, myXmlAttribute.Value);
                            }
                        }
                        else  // assume is main declaration
                        {
                            // Any name that does not split into exactly two parts, such as a plain
                            // "Type", is stored here the same way as the prefixed form.
                            this.Type = myXmlAttribute.Value;
                            if (!myXmlAttribute.Value.Equals(this.Type))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, myXmlAttribute.Name, myXmlAttribute.Value);
                            }
                        }
                    }
                    else
                    {
                        // Attributes other than Type are unknown and flagged.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(myXmlAttribute.Name, myXmlAttribute.Value, node.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode myXmlNode in node.ChildNodes)
            {
                try
                {
                    // Comments are the only child content accepted; any element child is flagged
                    // as unknown.
                    switch (GeneralTypes.Statics.Trim_NS(myXmlNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(myXmlNode.InnerText));
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, myXmlNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            if (!this.VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            // Type is null when the attribute was absent, had the wrong prefix, or was rejected by
            // the setter.
            if (this.Type == null) return false;
            return true;
        }
    }
}
