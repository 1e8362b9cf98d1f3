/*
 * Models a uap11 Capability element with a single validated Name attribute and any XML comments
 * among its children. It is read from a manifest node and written back through CreateNode in the
 * uap11 namespace. The file also declares the uap11 namespace URI and prefix and a set of uap11
 * string validators. A rejected or missing Name, an unknown attribute or an exception during
 * reading sets IsBadEntry and records an event.
 */
namespace RepackageMsix.IPackage.Uap11
{
    using IPackage = global::RepackageMsix.IPackage;
    public class Capability
    {
        public bool IsBadEntry;
        private string _Name;

        /// <summary>
        /// Null is accepted; other values are stored only if Validate_Capability_Uap11_String
        /// passes, so a rejected name leaves the previous value.
        /// </summary>
        public string Name
        {
            get => _Name;
            set
            {
                if (value is null || GeneralTypes.Statics.Validate_Capability_Uap11_String(value))
                {
                    _Name = value;
                }
            }
        }

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new();

        public Capability(System.Xml.XmlNode node)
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
        /// Copies only Name; comments and the flag start fresh.
        /// </summary>
        public Capability DeepClone()
        {
            var M = new Capability(null);

            if (_Name != null) { M.Name = (string)_Name.Clone(); }

            return M;
        }

        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (test is null)
            {
                NameSpaceDefinitions.AddToList("uap11", DeclareNameSpace.uri);
                test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var node = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, test.Key, "Capability", test.Value);

            // Also skips an empty name, unlike the null-only checks in the other CreateNode
            // methods here.
            if (Name != null && (Name.Length > 0))
            {
                var attr = WriteManifestDoc.CreateAttribute("Name");
                attr.Value = Name;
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
                            Name = attr.Value;
                            if (!attr.Value.Equals(Name))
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

            // Non-comment children are logged but do not set IsBadEntry.
            foreach (System.Xml.XmlNode xmlnode in node.ChildNodes)
            {
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(xmlnode.Name))
                    {
                        case "#comment":
                            // Comment text goes through FormatComment before it is kept for
                            // CreateNode.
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

            // A name the validator rejected stays null, so it is reported both as a bad value and
            // as missing.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Name is null)
                return (false);
            return (true);
        }
    }

    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/11";
        /// <summary>
        /// Declared after uri so that the static initializer can upper-case it.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "uap11";
    }

    public static class Statics
    {
        #region Data Format
        /// <summary>
        /// Exact, case-sensitive match against two literals; "XPS" returns false.
        /// </summary>
        public static bool Validate_DataFormat_String(string test)
        {
            if (test.Equals("xps")) { return true; }
            if (test.Equals("pdf")) { return true; }
            return false;
        }
        #endregion

        #region Extension Id
        /// <summary>
        /// Requires a string that Validate_NonEmpty_String accepts and that has at most 255
        /// characters; one of 256 characters is rejected.
        /// </summary>
        public static bool Validate_ExtensionId_String(string test)
        {
            if (!GeneralTypes.Statics.Validate_NonEmpty_String(test)) { return false; }
            if (test.Length > 255) { return false; }
            return true;
        }
        #endregion

        #region Path
        /// <summary>
        /// Matches a slash followed by a segment of characters other than slash and backslash, with
        /// any further segments each introduced by a slash; the pattern is not anchored.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex IsPathRegex =
            new(@"/[^/\\]+(/[^/\\]+)*");

        /// <summary>
        /// Passes only if Validate_URI_String accepts the string and the path pattern occurs
        /// somewhere in it; for example, the regex finds "/b" inside "a/b", while a string with no
        /// slash followed by another character fails it.
        /// </summary>
        public static bool Validate_Path_String(string test)
        {
            if (!GeneralTypes.Statics.Validate_URI_String(test)) { return false; }

            if (IsPathRegex.IsMatch(test)) { return true; }
            return false;
        }
        #endregion
    }
}
