/*
 * Holds one optional ServerName read from a manifest node, plus any comments, and writes it back
 * as a uap3 element whose name the caller supplies. Parsing runs from the constructor. Attributes
 * are matched by their Trim_NS name, children are kept only if they are comments, and failures set
 * IsBadEntry and go to the event log instead of being thrown. Nothing is required, so an element
 * with no attributes parses as valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Rescap3;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap3
{
    public class UserDataProvider
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public bool IsBadEntry;

        /// <summary>
        /// Holds null or a string that passed Validate_NonEmpty_String; a rejected assignment
        /// leaves the previous value in place.
        /// </summary>
        private string _ServerName;
        public string ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))  // Nullable
                {
                    _ServerName = value;
                }
            }

        }

        public UserDataProvider(XmlNode node)
        {
            // Clear runs before parsing, so a reused instance cannot keep a ServerName from
            // earlier input.
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ServerName = null;
        }

        public UserDataProvider DeepClone()
        {
            UserDataProvider clone = new UserDataProvider(null);
            // The clone gets ServerName through the validating setter and starts with no comments
            // and IsBadEntry false.
            if (_ServerName != null) clone.ServerName = (string)_ServerName.Clone();
            return clone;
        }

        public bool HasClsidReference(string clsid)
        {
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        /// <summary>
        /// Node_Name becomes the element's local name, so the same data can be written under
        /// whichever element the caller needs, always in the uap3 namespace.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap3", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The prefix and URI come from the registered uap3 entry, so the element matches
            // whatever prefix the shared NameSpaces collection holds for that URI.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);

            if (ServerName != null)
            {
                var a = WriteManifestDoc.CreateAttribute("ServerName");
                a.Value = ServerName;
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

                    string name = GeneralTypes.Statics.Trim_NS(attribute.Name);

                    switch (name)
                    {

                        case "ServerName":
                            // The value is read back after assignment. If the setter refused it,
                            // ServerName is still null, the comparison fails, and the entry is
                            // flagged with the raw value logged.
                            ServerName = attribute.Value;
                            if (!attribute.Value.Equals(ServerName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            // Unrecognized attributes are logged only and do not mark the entry
                            // bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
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
                            // Children that are not comments are logged and ignored; IsBadEntry is
                            // set only if handling a child throws.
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
             It has no required attributes or child elements.
             */
            return true;
        }
    }
}
