/*
 * Reads and writes a uap10 HostRuntime element whose only data is a required Id attribute plus any
 * XML comments found among its children. Reading goes through the validating Id setter and flags
 * the entry, with an event log record, when the Id is rejected or missing or an unknown attribute
 * appears. CreateNode rebuilds the element in the uap10 namespace, registering that namespace with
 * the shared definitions on first use, and replays the stored comments as child nodes.
 */
namespace RepackageMsix.IPackage.Uap10
{
    using IPackage = global::RepackageMsix.IPackage;
    public class HostRuntime
    {
        public bool IsBadEntry;

        #region Id (Attr Only) [Mandatory]
        private string _Id;
        /// <summary>
        /// Accepts null; a non-null Id is kept only if Statics.Validate_HostRuntimeId_String
        /// accepts it, otherwise the old value stays.
        /// </summary>
        public string Id
        {
            get => _Id;
            set
            {
                if (value is null || Statics.Validate_HostRuntimeId_String(value))
                {
                    _Id = value;
                }
            }
        }
        #endregion

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new();

        public HostRuntime(System.Xml.XmlNode node)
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
        }

        /// <summary>
        /// Copies only the Id; comments and IsBadEntry are not carried over.
        /// </summary>
        public HostRuntime DeepClone()
        {
            var L = new HostRuntime(null);

            if (_Id != null) { L.Id = (string)_Id.Clone(); }

            return L;
        }

        /// <summary>
        /// Looks the uap10 namespace up by URI and, if it is absent, adds it under the uap10 prefix
        /// and looks again, so test holds the prefix in Key and the namespace URI in Value.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (test is null)
            {
                NameSpaceDefinitions.AddToList("uap10", DeclareNameSpace.uri);
                test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var node = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, test.Key, "HostRuntime", test.Value);

            if (Id != null)
            {
                // Id is written without a prefix.
                var attr = WriteManifestDoc.CreateAttribute("Id");
                attr.Value = Id;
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
                // Each attribute is read in its own try, so an exception on one still lets the
                // rest be read.
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "Id":
                            Id = attr.Value;
                            if (!attr.Value.Equals(Id))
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

            // Child elements other than comments are logged but, unlike unknown attributes, do not
            // flag the entry.
            foreach (System.Xml.XmlNode xmlnode in node.ChildNodes)
            {
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(xmlnode.Name))
                    {
                        case "#comment":
                            // Comments pass through FormatComment before being kept for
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

            // A rejected Id leaves the property null, so it fails here as well as in the attribute
            // check.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Id is null)
                return (false);
            return (true);
        }
    }
}
