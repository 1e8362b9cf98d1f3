/*
 * Holds one Verb entry of a cloud-files context-menu extension and converts it between an XmlNode
 * and this object. The constructor calls Clear and then, if it was given a node,
 * ReadInXmlNodeData. That method fills Id and Clsid through their validating setters, keeps any
 * XML comments, and logs each problem while setting IsBadEntry. CreateNode writes the values back
 * into an output document, sharing one NameSpaces list with the other writers. HasClsidReference
 * lets callers ask whether this verb points at a given CLSID.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    /*
     *  <uap:Extension Category="windows.cloudFiles.contextMenus">
     *      <desktop3:CloudFilesContextMenus>
     *          <desktop3:Verb Id="ssdf" Clsid="dgdfg" />
     *      </desktop3:CloudFilesContextMenus>
     *  </uap:Extension>
     */
    public class CloudFilesContextMenus_Verb
    {
        /// <summary>
        /// ReadInXmlNodeData sets this on a bad value, an unknown attribute or child, a caught
        /// exception, or a missing requirement. Within this class only Clear resets it.
        /// </summary>
        public bool                 IsBadEntry;
        private string              _Clsid;
        private string              _Id;

        public string               Id
        {
            get { return _Id; }
            // A value that fails the verb-Id check is dropped silently, and the previous value
            // stays. Null is always accepted, which is how Clear empties the property.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(value))
                    _Id = value;
            }
        }

        public string               Clsid
        {
            get { return _Clsid; }
            set
            {
                // The same drop-on-failure rule applies here with a GUID check: "abc" leaves
                // _Clsid unchanged, while null clears it.
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                    _Clsid = value;
            }
        }

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        //  Constructor

        public CloudFilesContextMenus_Verb(XmlNode node)
        {
            // Clear runs first so the setters start from null. A null node gives an empty,
            // unflagged entry, which DeepClone relies on.
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        //  Clear

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            Id = null;
            Clsid = null;
        }

        //  Deep Clone

        public CloudFilesContextMenus_Verb DeepClone()
        {
            // Only Id and Clsid are copied below, so the clone starts with no comments and
            // IsBadEntry false.
            CloudFilesContextMenus_Verb destination = new CloudFilesContextMenus_Verb(null);

            if (_Clsid != null)
                destination.Clsid = (string)_Clsid.Clone();

            if (_Id != null)
                destination.Id = (string)_Id.Clone();

            return destination;
        }

        //  Has CLSID

        public bool HasClsidReference(string clsid)
        {
            // Case-insensitive match, so "ABC" and "abc" count as the same CLSID. A null Clsid
            // matches nothing; the argument must not be null, or ToLower throws.
            if (Clsid != null && Clsid.ToLower().Equals(clsid.ToLower()))
                return true;

            return false;
        }

        /// <summary>
        /// Always false, so a verb is never reported as the place a CLSID is defined.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            // No CLSID here;
            return false;
        }

        //  Create Xml Node

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The element takes whatever prefix the shared list maps to the desktop3 URI. If the
            // URI is absent, it is added under "desktop3" and looked up again.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode entryNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "Verb", nameSpace.Value);

            if (Id != null)
            {
                // Attributes are created without a namespace, so they are written unprefixed, and
                // null properties are left out.
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Id");
                attribute.Value = Id;
                entryNode.Attributes.Append(attribute);
            }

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
            // Each attribute has its own try block, so an exception is logged and the loop goes on
            // to the next attribute.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "Id":
                            Id = attribute.Value;
                            // A rejected value leaves Id null, so this comparison fails and the
                            // bad value is logged.
                            if (!attribute.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "Clsid":
                            Clsid = attribute.Value;
                            // Example: Clsid="not-a-guid" is refused by the setter, Clsid stays
                            // null, "not-a-guid".Equals(null) is false, and the entry is flagged.
                            if (!attribute.Value.Equals(Clsid))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            // Unknown attributes are logged but not stored, so CreateNode never
                            // writes them back.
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
                    if (Childnode.Name == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(Childnode.InnerText));
                        continue;
                    }

                    // Any child other than a comment is reported as unknown, whether it is an
                    // element or text.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Childnode.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // This runs after all attributes are read, so a rejected Id or Clsid is reported a
            // second time here as missing.
            if(!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (Id == null)
                return false;
            if (Clsid == null)
                return false;

            return true;
        }

    }
}
