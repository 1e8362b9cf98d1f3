/*
 * Models a com4 in-process server class reference, a child kind of SurrogateServer that carries
 * only a GUID Id and an optional EnableOleDefaultHandler. Parsing, output and cloning follow the
 * same pattern as the other Com4 entries. The setters silently ignore bad input, a comparison
 * after each assignment flags rejected attributes, and comments are written after the attributes.
 * It never counts as a clsid definition and has no required attributes.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class SurrogateServerInProcessServerClassReference
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _Id;
        public string Id { get => _Id; set { if (value == null || GeneralTypes.Statics.Validate_GUID_String(value)) { _Id = value; } } }
        private string _EnableOleDefaultHandler;
        /// <summary>
        /// Kept as the original text rather than as a bool. A value is stored only if
        /// Convert_To_Boolean returns non-null without throwing, so it is written back in exactly
        /// the spelling that was accepted. Text it cannot parse is dropped silently, and the
        /// previous value stays.
        /// </summary>
        public string EnableOleDefaultHandler
        {
            get => _EnableOleDefaultHandler;

            set
            {
                if (value != null)
                {
                    try
                    {
                        if (value.Convert_To_Boolean() != null)
                        {
                            _EnableOleDefaultHandler = value;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    _EnableOleDefaultHandler = null;
                }
            }
        }

        public SurrogateServerInProcessServerClassReference(XmlNode node)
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
            Id = null;
            EnableOleDefaultHandler = null;
        }

        /// <summary>
        /// Builds an empty instance and copies the set values through their setters; comments and
        /// IsBadEntry are not carried over.
        /// </summary>
        public SurrogateServerInProcessServerClassReference DeepClone()
        {
            SurrogateServerInProcessServerClassReference surrogateServerInProcessServerClassReference = new SurrogateServerInProcessServerClassReference(null);

            if (_Id != null)
            {
                surrogateServerInProcessServerClassReference.Id = (string)_Id.Clone();
            }
            if (EnableOleDefaultHandler != null)
            {
                surrogateServerInProcessServerClassReference.EnableOleDefaultHandler = (string)_EnableOleDefaultHandler.Clone();
            }

            return surrogateServerInProcessServerClassReference;
        }

        /// <summary>
        /// Compares the lower-cased Id and clsid, so hex letter case does not matter. Id must be
        /// set before calling.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower()) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always false, so SurrogateServer.HasClsidDefinition never finds a match through an
        /// in-process reference.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace ns_Com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns_Com4 == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns_Com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node;

            node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns_Com4.Key, NodeName, ns_Com4.Value);

            if (Id != null)
            {
                XmlAttribute attr_Id = WriteManifestDoc.CreateAttribute("Id");
                attr_Id.Value = Id;
                node.Attributes.Append(attr_Id);
            }
            if (EnableOleDefaultHandler != null)
            {
                XmlAttribute attr_EnableOleDefaultHandler = WriteManifestDoc.CreateAttribute("EnableOleDefaultHandler");
                attr_EnableOleDefaultHandler.Value = EnableOleDefaultHandler;
                node.Attributes.Append(attr_EnableOleDefaultHandler);
            }

            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment NodeSub = WriteManifestDoc.CreateComment(item);
                    node.AppendChild(NodeSub);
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
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Id":
                            Id = attribute.Value;
                            if (attribute.Value.Equals(Id) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "EnableOleDefaultHandler":
                            // A value the setter rejects leaves the property unchanged, so the
                            // comparison fails and the entry is flagged with the raw text logged.
                            EnableOleDefaultHandler = attribute.Value;
                            if (attribute.Value.Equals(EnableOleDefaultHandler) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        // Unknown child elements are logged but do not set IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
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
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// No attribute is required, so this check never flags the entry; even an element with no
        /// Id passes here.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
