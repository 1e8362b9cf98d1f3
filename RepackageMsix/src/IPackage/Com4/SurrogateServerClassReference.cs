/*
 * Models a com4 class reference element, one of the child kinds of SurrogateServer, holding a GUID
 * Id, an optional EnableOleDefaultHandler flag, a Path and a ThreadingModel. The constructor
 * parses an XmlNode through validating setters and sets IsBadEntry for rejected or unknown
 * attributes; both Path and ThreadingModel are required. CreateNode writes the element back under
 * a name the caller chooses, and the Clsid queries compare Id without regard to case.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class SurrogateServerClassReference
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _Id;
        public string Id { get => _Id; set { if (value == null || GeneralTypes.Statics.Validate_GUID_String(value)) { _Id = value; } } }
        /// <summary>
        /// Null means the attribute was absent, and CreateNode then does not write it. Otherwise it
        /// holds the parsed boolean.
        /// </summary>
        public bool? EnableOleDefaultHandler { get; set; } = null;
        public string _Path;
        public string Path { get => _Path; set { if (value == null || GeneralTypes.Statics.Validate_FileName_String(value)) { _Path = value; } } }
        public string _ThreadingModel;
        /// <summary>
        /// If the threading-model validator rejects a value that is "Apartment" in any letter case,
        /// it is still kept as STA; any other rejected value leaves the field unchanged. A mapped
        /// value no longer equals the raw attribute, so reading "apartment" stores STA but also
        /// sets IsBadEntry.
        /// </summary>
        public string ThreadingModel { get => _ThreadingModel; set { if (value == null || GeneralTypes.Statics.Validate_ThreadingModelCom_String(value)) { _ThreadingModel = value; } else if (value.ToUpper().Equals("APARTMENT")) { _ThreadingModel = "STA"; } } }

        public SurrogateServerClassReference(XmlNode node)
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
            Path = null;
            ThreadingModel = null;
        }

        /// <summary>
        /// Copies each non-null value through its setter onto an empty instance; comments and
        /// IsBadEntry are not copied. EnableOleDefaultHandler is a nullable bool, so plain
        /// assignment copies it.
        /// </summary>
        public SurrogateServerClassReference DeepClone()
        {
            SurrogateServerClassReference surrogateServerClassReference = new SurrogateServerClassReference(null);

            if (_Id != null)
            {
                surrogateServerClassReference.Id = (string)_Id.Clone();
            }
            if (EnableOleDefaultHandler != null)
            {
                surrogateServerClassReference.EnableOleDefaultHandler = EnableOleDefaultHandler;
            }
            if (_Path != null)
            {
                surrogateServerClassReference.Path = (string)_Path.Clone();
            }
            if (_ThreadingModel != null)
            {
                surrogateServerClassReference.ThreadingModel = (string)_ThreadingModel.Clone();
            }

            return surrogateServerClassReference;
        }

        /// <summary>
        /// Compares the lower-cased Id and clsid, so GUIDs that differ only in the case of their
        /// hex letters still match. Id must be set before calling.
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
        /// A reference defines the clsid only when its Id matches and it also carries a Path.
        /// SurrogateServer asks this only when a custom or system surrogate is set.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower()) == true && Path != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// NodeName lets the caller choose the element name; SurrogateServer passes ClassReference.
        /// </summary>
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
                // Written in lower case, as the schema boolean "true" or "false".
                attr_EnableOleDefaultHandler.Value = EnableOleDefaultHandler.Value ? "true" : "false";
                node.Attributes.Append(attr_EnableOleDefaultHandler);
            }
            if (Path != null)
            {
                XmlAttribute attr_Path = WriteManifestDoc.CreateAttribute("Path");
                attr_Path.Value = Path;
                node.Attributes.Append(attr_Path);
            }
            if (ThreadingModel != null)
            {
                XmlAttribute attr_ThreadingModel = WriteManifestDoc.CreateAttribute("ThreadingModel");
                attr_ThreadingModel.Value = ThreadingModel;
                node.Attributes.Append(attr_ThreadingModel);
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
            // Each attribute is read in its own try, so one failure flags the entry without
            // skipping the rest.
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
                            // Convert_To_Boolean may throw on text it cannot read. The inner catch
                            // logs that as a bad value instead of letting it reach the generic
                            // exception log.
                            try
                            {
                                EnableOleDefaultHandler = attribute.Value.Convert_To_Boolean();
                            }
                            catch
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "Path":
                            Path = attribute.Value;
                            if (attribute.Value.Equals(Path) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "ThreadingModel":
                            ThreadingModel = attribute.Value;
                            if (attribute.Value.Equals(ThreadingModel) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        // Any attribute not listed here marks the entry bad.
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

                        // Unknown child elements are only logged and do not flag the entry.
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
        /// Both Path and ThreadingModel are required, so an element with only an Id is parsed but
        /// flagged bad, and SurrogateServer then drops it.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Path == null || ThreadingModel == null)
            {
                return false;
            }
            return true;
        }
    }
}
