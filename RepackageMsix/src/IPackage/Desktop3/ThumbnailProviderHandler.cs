/*
 * Holds the CLSID of one ThumbnailProviderHandler element and converts it between an XmlNode and
 * this object. The constructor clears the state and, given a node, reads the Clsid attribute
 * through a setter that checks the GUID form. Reading also keeps comment children and logs any
 * other attribute or child, raising IsBadEntry. CreateNode rebuilds the element in the desktop3
 * namespace, registering that namespace in the shared NameSpaces list if it is not already there.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    /*
     *<desktop3:ThumbnailProviderHandler Clsid="2A2D24B2-45D1-41F5-84C6-57C59A99DB92" />
     */
    public class ThumbnailProviderHandler
    {
        /// <summary>
        /// This is set on any problem found while reading and stays set until Clear runs.
        /// </summary>
        public bool                 IsBadEntry;
        private string              _Clsid;

        public string               Clsid
        {
            get { return _Clsid; }
            // A value that is not a valid GUID is ignored and the earlier value is kept. Null
            // always passes, which lets Clear empty the property.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                    _Clsid = value;
            }
        }

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        //  Constructor

        public ThumbnailProviderHandler(XmlNode node)
        {
            // Clear comes first so the setter starts from null. A null node gives an empty object,
            // which DeepClone uses.
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        //  Clear

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            Clsid = null;
        }

        //  Deep Clone

        public ThumbnailProviderHandler DeepClone()
        {
            // Only _Clsid is copied, so the copy has no comments and is not flagged.
            ThumbnailProviderHandler destination = new ThumbnailProviderHandler(null);

            if (_Clsid != null)
                destination.Clsid = (string)_Clsid.Clone();

            return destination;
        }

        //  Has CLSID

        public bool HasClsidReference(string clsid)
        {
            // Both sides are lowercased, so CLSIDs that differ only in letter case match.
            if (Clsid.ToLower().Equals(clsid.ToLower()))
                return true;

            return false;
        }

        /// <summary>
        /// Always false: this element only points at a CLSID and never counts as its definition.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            // No Clsid here;
            return false;
        }

        //  Create Xml Node

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The prefix mapped to the desktop3 URI is reused. If the URI is absent, it is added
            // as "desktop3" and looked up again so nameSpace is set.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode entryNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "ThumbnailProviderHandler", nameSpace.Value);
            // The Clsid attribute is written without a namespace, and only when a value is held.
            if (Clsid != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Clsid");
                attribute.Value = Clsid;
                entryNode.Attributes.Append(attribute);
            }

            if (XmlCommentList != null)
            {
                foreach (var line in XmlCommentList)
                {
                    var comment = WriteManifestDoc.CreateComment(line);
                    entryNode.AppendChild(comment);
                }
            }

            return entryNode;
        }

        //  Read In Xml Node Data

        private void ReadInXmlNodeData(XmlNode node)
        {
            // A separate try per attribute means one exception is logged without stopping the
            // loop.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "Clsid":
                            Clsid = attribute.Value;
                            // A refused value leaves Clsid null, so comparing it with the raw text
                            // fails and the entry is flagged; for example, "xyz" ends up here.
                            if (!attribute.Value.Equals(Clsid))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            // The unknown attribute is logged but not stored, so it is lost on
                            // write.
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

            foreach (XmlNode Childnode in node.ChildNodes)
            {
                try
                {
                    // Comments are kept after FormatComment. Every other child, element or text,
                    // is reported as unknown.
                    if (Childnode.Name == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(Childnode.InnerText));
                        continue;
                    }

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Childnode.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // An absent or rejected Clsid fails this check and is logged as a missing requirement.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (Clsid == null)
                return false;

            return true;
        }

    }
}
