/*
 * Models a uap12 Host element with a required Name and Uri, an optional Path attribute that
 * belongs to the uap11 namespace, and any XML comments among its children. Each setter runs its
 * own validator and silently keeps the old value on rejection, so the reader compares each stored
 * value with the raw attribute text to detect and log bad input. CreateNode writes the element in
 * the uap12 namespace and the Path attribute with the uap11 prefix, registering either namespace
 * with the shared definitions when it is missing. The Statics class holds the pattern check used
 * for Uri.
 */
namespace RepackageMsix.IPackage.Uap12
{
    using IPackage = global::RepackageMsix.IPackage;
    public class Host
    {
        public bool IsBadEntry;
        private string _Name;
        private string _Uap11_Path;
        private string _Uri;

        /// <summary>
        /// Validated with Validate_DomainNameWithStarSubDomain_String; null always passes.
        /// </summary>
        public string Name
        {
            get => _Name;
            set
            {
                if (value is null || GeneralTypes.Statics.Validate_DomainNameWithStarSubDomain_String(value))
                {
                    _Name = value;
                }
            }
        }

        /// <summary>
        /// Validated by Uap11.Statics.Validate_Path_String, which needs a URI containing a
        /// slash-separated path segment.
        /// </summary>
        public string Uap11_Path
        {
            get => _Uap11_Path;
            set
            {
                if (value is null || Uap11.Statics.Validate_Path_String(value))
                {
                    _Uap11_Path = value;
                }
            }
        }

        /// <summary>
        /// Validated by Validate_DomainNameAndSubdomainWithStar_String below.
        /// </summary>
        public string Uri
        {
            get => _Uri;
            set
            {
                if (value is null || IPackage.Uap12.Statics.Validate_DomainNameAndSubdomainWithStar_String(value))
                {
                    _Uri = value;
                }
            }
        }

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new();

        /// <summary>
        /// A null node only clears, giving the empty instance that DeepClone fills.
        /// </summary>
        public Host(System.Xml.XmlNode node)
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
            Uap11_Path = null;
            Uri = null;
        }

        /// <summary>
        /// Copies the three strings through their setters; comments and IsBadEntry are not copied.
        /// </summary>
        public Host DeepClone()
        {
            var L = new Host(null);

            if (_Name != null) { L.Name = (string)_Name.Clone(); }
            if (_Uap11_Path != null) { L.Uap11_Path = (string)_Uap11_Path.Clone(); }
            if (_Uri != null) { L.Uri = (string)_Uri.Clone(); }

            return L;
        }

        /// <summary>
        /// Resolves two namespaces independently: uap12 for the element and, only when a Path is
        /// set, uap11 for that attribute.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (test is null)
            {
                NameSpaceDefinitions.AddToList("uap12", DeclareNameSpace.uri);
                test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var node = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, test.Key, "Host", test.Value);

            if (Name != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("Name");
                attr.Value = Name;
                node.Attributes.Append(attr);
            }
            if (Uap11_Path != null)
            {
                // The uap11 entry is looked up only here, so a Host without a Path adds no uap11
                // declaration.
                var ns = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                if (ns is null)
                {
                    NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                    ns = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                }
                // Path is the only prefixed attribute, created with the uap11 entry's Key as
                // prefix and Value as namespace URI; Name and Uri are written unprefixed.
                var attr = WriteManifestDoc.CreateAttribute(ns.Key, "Path", ns.Value);
                attr.Value = Uap11_Path;
                node.Attributes.Append(attr);
            }
            if (Uri != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("Uri");
                attr.Value = Uri;
                node.Attributes.Append(attr);
            }
            if (XmlCommentList != null)
            {
                foreach (var comment in XmlCommentList)
                {
                    var _comment = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(_comment);
                }
            }

            return node;
        }

        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "Name":
                            // After Clear, a rejected Name leaves null, and Equals against null is
                            // false, so the entry is flagged and logged.
                            Name = attr.Value;
                            if (!attr.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "Path":
                            Uap11_Path = attr.Value;
                            if (!attr.Value.Equals(Uap11_Path))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "Uri":
                            Uri = attr.Value;
                            if (!attr.Value.Equals(Uri))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (System.Exception err)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }

            // Only comment children are kept; any other child is logged without flagging the
            // entry.
            foreach (System.Xml.XmlNode xmlnode in node.ChildNodes)
            {
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(xmlnode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(xmlnode.InnerText));
                            break;
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmlnode.Name);
                            break;
                    }
                }
                catch (System.Exception err)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }

            // Path is optional, so only a missing Name or Uri fails this check.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Name is null || Uri is null)
                return (false);
            return (true);
        }
    }

    public static class Statics
    {
        #region Uri Support

        private static readonly System.Text.RegularExpressions.Regex IsHostAndSubdomainWithStarRegex =
            new("((\\*\\.)?[0-9a-zA-Z]+(-[0-9a-zA-Z]+)*\\.)+[a-zA-Z]{1,63}(/([0-9a-zA-Z]+))*(\\*|/\\*)?");

        public static bool Validate_DomainNameAndSubdomainWithStar_String(string test)
        {
            if (!IPackage.GeneralTypes.Statics.Validate_URI_String(test)) { return false; }

            if (IsHostAndSubdomainWithStarRegex.IsMatch(test)) { return true; }

            return false;
        }
        #endregion
    }
}
