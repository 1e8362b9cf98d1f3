/*
 * Models a uap5 OutOfProcessServer element: ServerName and RunFullTrust are attributes, while
 * Path, Arguments and Instancing are child elements carrying text, followed by any number of
 * ActivatableClass children. Reading copies each known value through a validating setter. The
 * entry is flagged bad when the stored value differs from the source text, when a name is unknown,
 * when a child class is bad, when a step throws, or when ServerName is missing. CreateNode writes
 * the same shape back under the uap5 namespace, and the CLSID queries are answered by the
 * ActivatableClass children.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Xml;
using RepackageMsix.Statics;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Uap5
{
    // V6 manifest, Schemas\Extensions\uap5\uap5_Extensions.xsd
    public class OutOfProcessServer
    {
        /// <summary>
        /// Set during reading on any rejected or unknown value, failed child, exception, or missing
        /// ServerName.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _ServerName;
        public string ServerName
        {
            get { return _ServerName; }
            // Setters in this class ignore values their validator rejects and keep the earlier
            // value; null always clears.
            set { if (value == null || GeneralTypes.Statics.Validate_AsciiWindowsId_String(value)) _ServerName = value; }
        }
        /// <summary>
        /// Null means the attribute was absent, and CreateNode then omits it.
        /// </summary>
        public bool? RunFullTrust { get; set; }
        private string _Path;
        public string Path
        {
            get { return _Path; }
            set { if (value == null || GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value)) _Path = value; }
        }
        private string _Arguments;
        public string Arguments
        {
            get { return _Arguments; }
            set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) _Arguments = value; }
        }
        private string _Instancing;
        public string Instancing
        {
            get { return _Instancing; }
            // Kept only when Validate_Instancing_String accepts it, and written back as element
            // text rather than as an attribute.
            set { if (value == null || GeneralTypes.Statics.Validate_Instancing_String(value)) _Instancing = value; }
        }
        /// <summary>
        /// Holds the ActivatableClass children that parsed cleanly; these answer both CLSID
        /// queries.
        /// </summary>
        public List<ActivatableClass> ActivatableClassList { get; set; } = new List<ActivatableClass>();
        public OutOfProcessServer(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ServerName = null;
            RunFullTrust = null;
            Path = null;
            Arguments = null;
            Instancing = null;
            ActivatableClassList.Clear();
        }
        /// <summary>
        /// The nullable flag is copied directly, strings go through the setters again, and each
        /// class is copied by its own DeepClone; comments and IsBadEntry start fresh in the copy.
        /// </summary>
        public OutOfProcessServer DeepClone()
        {
            OutOfProcessServer clone = new OutOfProcessServer(null);
            if (_ServerName != null)
                clone.ServerName = (string)_ServerName.Clone();
            clone.RunFullTrust = RunFullTrust;
            if (_Path != null)
                clone.Path = (string)_Path.Clone();
            if (_Arguments != null)
                clone.Arguments = (string)_Arguments.Clone();
            if (_Instancing != null)
                clone.Instancing = (string)_Instancing.Clone();
            foreach (ActivatableClass item in ActivatableClassList)
                clone.ActivatableClassList.Add(item.DeepClone());
            return clone;
        }
        /// <summary>
        /// Returns true at the first class that refers to the CLSID, and false when the list is
        /// empty or none does.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (ActivatableClass item in ActivatableClassList)
                if (item.HasClsidReference(clsid))
                    return true;
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            // A definition counts only when Path is set; without it every CLSID gets false even if
            // a class would match.
            if (Path != null)
                foreach (ActivatableClass item in ActivatableClassList)
                    if (item.HasClsidDefinition(clsid))
                        return true;
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The uap5 namespace is found by URI or added under uap5, and its prefix and URI are
            // reused for the Path, Arguments and Instancing child elements below.
            NameSpace uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (uProtocol_NS == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode xmlOut = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "OutOfProcessServer", uProtocol_NS.Value);
            if (ServerName != null)
            {
                XmlAttribute ServerName_Attribute = WriteManifestDoc.CreateAttribute("ServerName");
                ServerName_Attribute.Value = ServerName;
                xmlOut.Attributes.Append(ServerName_Attribute);
            }
            if (RunFullTrust != null)
            {
                XmlAttribute RunFullTRust_Attribute = WriteManifestDoc.CreateAttribute("RunFullTrust");
                // bool.ToString gives True or False, so lowercasing yields the true or false text
                // written to the attribute.
                RunFullTRust_Attribute.Value = RunFullTrust.ToString().ToLower();
                xmlOut.Attributes.Append(RunFullTRust_Attribute);
            }
            // Path, Arguments and Instancing are written as child elements with text content, in
            // that fixed order, ahead of the classes and comments.
            if (Path != null)
            {
                XmlNode Path_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "Path", uProtocol_NS.Value);
                Path_Node.InnerText = Path;
                xmlOut.AppendChild(Path_Node);
            }
            if (Arguments != null)
            {
                XmlNode Arguments_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "Arguments", uProtocol_NS.Value);
                Arguments_Node.InnerText = Arguments;
                xmlOut.AppendChild(Arguments_Node);
            }
            if (Instancing != null)
            {
                XmlNode Instancing_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "Instancing", uProtocol_NS.Value);
                Instancing_Node.InnerText = Instancing;
                xmlOut.AppendChild(Instancing_Node);
            }
            if (ActivatableClassList != null)
            {
                foreach (ActivatableClass item in ActivatableClassList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlOut.AppendChild(child);
                }
            }
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(comment);
                    xmlOut.AppendChild(commentNode);
                }
            }
            return xmlOut;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Attributes are read before children; each one has its own try, so one failing
            // attribute does not stop the rest.
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "ServerName":
                            // A value the setter rejects leaves ServerName unchanged, so the
                            // equality test flags it; the exact text must pass validation
                            // untouched.
                            ServerName = item.Value;
                            if (!item.Value.Equals(ServerName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;
                        case "RunFullTrust":
                            // The converted result is stored with no round-trip comparison; a
                            // conversion that throws is caught below and flags the entry.
                            RunFullTrust = GeneralTypes.Statics.Convert_To_Boolean(item.Value);
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // Child elements carry values as inner text; a repeated Path, Arguments or Instancing
            // element overwrites the earlier value when it validates.
            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                                break;
                            }
                        case "Path":
                            // The element's InnerText is the candidate path;
                            // Validate_ExecutableAnyCase_String decides whether it is kept.
                            Path = item.InnerText;
                            if (!item.InnerText.Equals(Path))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerText);
                            }
                            break;
                        case "Arguments":
                            Arguments = item.InnerText;
                            if (!item.InnerText.Equals(Arguments))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerText);
                            }
                            break;
                        case "Instancing":
                            Instancing = item.InnerText;
                            if (!item.InnerText.Equals(Instancing))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerText);
                            }
                            break;
                        case "ActivatableClass":
                            // The class parses its own node; a bad class is logged and not added.
                            ActivatableClass Temp = new ActivatableClass(item);
                            if (Temp.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerText);
                            }
                            else
                            {
                                if (!item.InnerText.Equals(Instancing))
                                {
                                    ActivatableClassList.Add(Temp);
                                }
                            }
                            break;
                        // Any other child node, including text, marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // Only ServerName is required; Path, Arguments, Instancing and the class list may all
            // be empty.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (ServerName == null) return false;
            return true;
        }
    }
}
