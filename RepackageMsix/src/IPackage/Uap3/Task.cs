/*
 * Reads a uap3 Task element into one validated Type value plus any comments, and writes it back
 * through CreateNode. Reading assigns the raw attribute through the Type setter, which ignores
 * values its validator rejects. A mismatch between the raw value and the stored one is how bad
 * input is detected. Each problem sets IsBadEntry and is logged, and a missing Type is reported
 * again by VerifyRequirements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap3
{
    public class Task
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public bool IsBadEntry;

        /// <summary>
        /// The setter leaves this unchanged when validation fails, so it only ever holds null or a
        /// value that passed Validate_BackgroundTasks_Foundation_String.
        /// </summary>
        private string _Type;
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_BackgroundTasks_Foundation_String(value))  // Nullable
                {
                    _Type = value;
                }
            }

        }

        public Task(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // Null always passes the setter, so this reset works even though it goes through
            // validation.
            Type = null;
        }

        public Task DeepClone()
        {
            Task clone = new Task(null);
            // The copy goes through the validating setter; the clone gets no comments and
            // IsBadEntry false.
            if (_Type != null) clone.Type = (string)_Type.Clone();
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap3", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Task", ns.Value);

            // A null Type writes no attribute, and VerifyRequirements treats that case as missing.
            if (Type != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Type");
                a.Value = Type;
                node.Attributes.Append(a);
            }

            if (XmlCommentList != null)
            {
                foreach (var comment in XmlCommentList)
                {
                    var c = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(c);
                }
            }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // The name is compared exactly, without Trim_NS, so a prefixed form such as
                    // x:Type falls into the else branch and is flagged as unknown.
                    if (attribute.Name.Equals("Type"))
                    {
                        Type = attribute.Value;
                        // Example: a raw value that fails validation leaves Type null, and
                        // "value".Equals(null) is false, so the entry is flagged here.
                        // VerifyRequirements then flags it a second time as missing.
                        if (!attribute.Value.Equals(Type))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            continue;
                        }
                    }
                    else
                    {
                        // Every attribute other than Type marks the entry bad.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }


            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    var name = GeneralTypes.Statics.Trim_NS(child.Name);
                    switch (name)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
                            break;

                        default:
                            // Unknown child elements are logged but, unlike unknown attributes,
                            // leave IsBadEntry unchanged.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            /*
             Type is a required attribute
             */
            if (Type == null) return false;
            return true;
        }
    }
}
