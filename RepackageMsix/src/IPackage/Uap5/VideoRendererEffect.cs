/*
 * Models a uap5 VideoRendererEffect element. It has two plain attributes (DisplayName and
 * Description), three attributes in the wincap3 namespace, nested VideoRendererExtensionProfiles
 * children and XML comments. Each attribute has a private field behind a setter that stores a
 * value only when it is null or accepted by its validator, and parsing detects a rejection by
 * comparing the stored value with the input. CreateNode resolves both the uap5 and wincap3
 * prefixes in the shared NameSpaces list, then writes attributes, then child elements, then
 * comments. The CLSID queries match wincap3_ActivatableClassId without regard to case, and
 * HasClsidDefinition also requires a DLL path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

using RepackageMsix.IPackage.Wincap3;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap5
{
    public class VideoRendererEffect
    {
        /// <summary>
        /// Parsing sets this on any rejected attribute, unknown node, failed child or exception,
        /// and only Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;
        private string _DisplayName = null;
        public string DisplayName
        {
            get
            {
                return (this._DisplayName);
            }
            set
            {
                // The value is trimmed first, and an empty or all-space string becomes null, so a
                // blank name is never stored.
                if (null != value)
                {
                    value = value.Trim();
                    if (0 == value.Length)
                    {
                        value = null;
                    }
                }
                if ((null == value)
                   || GeneralTypes.Statics.Validate_DisplayName_String(value)
                   )
                {
                    this._DisplayName = value;
                }
            }
        }
        private string _Description = null;
        public string Description
        {
            get
            {
                return (this._Description);
            }
            // Unlike DisplayName, Description is not trimmed before validation.
            set
            {
                if ((null == value)
                   || GeneralTypes.Statics.Validate_Description_String(value)
                   )
                {
                    this._Description = value;
                }
            }
        }
        private string _wincap3_ActivatableClassId = null;
        /// <summary>
        /// Stored only when Validate_ActivatableClassId_String accepts it; both CLSID queries read
        /// this value.
        /// </summary>
        public string wincap3_ActivatableClassId
        {
            get
            {
                return (this._wincap3_ActivatableClassId);
            }
            set
            {
                if ((null == value)
                   || GeneralTypes.Statics.Validate_ActivatableClassId_String(value)
                   )
                {
                    this._wincap3_ActivatableClassId = value;
                }
            }
        }
        private string _wincap3_Path = null;
        /// <summary>
        /// Checked by Validate_DllFile_String; HasClsidDefinition requires this to be non-null.
        /// </summary>
        public string wincap3_Path
        {
            get
            {
                return (this._wincap3_Path);
            }
            set
            {
                if ((null == value)
                   || GeneralTypes.Statics.Validate_DllFile_String(value)
                   )
                {
                    this._wincap3_Path = value;
                }
            }
        }
        private string _wincap3_ProcessorArchitecture = null;
        /// <summary>
        /// Checked by Validate_Architecture_String and written back as a wincap3 attribute.
        /// </summary>
        public string wincap3_ProcessorArchitecture
        {
            get
            {
                return (this._wincap3_ProcessorArchitecture);
            }
            set
            {
                if ((null == value)
                   || GeneralTypes.Statics.Validate_Architecture_String(value)
                   )
                {
                    this._wincap3_ProcessorArchitecture = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds only profile groups that parsed without error; this list has no count limit.
        /// </summary>
        public List<VideoRendererExtensionProfiles> VideoRendererExtensionProfilesList { get; set; } = new List<VideoRendererExtensionProfiles>();
        /// <summary>
        /// Clear runs before parsing. A null node leaves an empty effect, which is how DeepClone
        /// starts its copy.
        /// </summary>
        public VideoRendererEffect(XmlNode node)
        {
            this.Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Null always passes the setters, so every attribute is reset, and the profile list is
        /// emptied as well.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            this.XmlCommentList.Clear();

            this.DisplayName = null;
            this.Description = null;
            this.wincap3_ActivatableClassId = null;
            this.wincap3_Path = null;
            this.wincap3_ProcessorArchitecture = null;

            this.VideoRendererExtensionProfilesList.Clear();
        }

        /// <summary>
        /// Each non-null field is copied through its setter and each profile group is deep-cloned;
        /// comments are not copied.
        /// </summary>
        public VideoRendererEffect DeepClone()
        {
            VideoRendererEffect cloneObj = new VideoRendererEffect(null);
            if (null != this._DisplayName)
            {
                cloneObj.DisplayName = (string)this._DisplayName.Clone();
            }
            if (null != this._Description)
            {
                cloneObj.Description = (string)this._Description.Clone();
            }
            if (null != this._wincap3_ActivatableClassId)
            {
                cloneObj.wincap3_ActivatableClassId = (string)this._wincap3_ActivatableClassId.Clone();
            }
            if (null != this._wincap3_Path)
            {
                cloneObj.wincap3_Path = (string)this._wincap3_Path.Clone();
            }
            if (null != this._wincap3_ProcessorArchitecture)
            {
                cloneObj.wincap3_ProcessorArchitecture = (string)this._wincap3_ProcessorArchitecture.Clone();
            }

            foreach (VideoRendererExtensionProfiles item in this.VideoRendererExtensionProfilesList)
            {
                cloneObj.VideoRendererExtensionProfilesList.Add(item.DeepClone());
            }


            return (cloneObj);
        }
        /// <summary>
        /// The match is case-insensitive because both sides are lowered, so "{ABC}" matches
        /// "{abc}". clsid must not be null when ActivatableClassId is set, since ToLower is called
        /// on it.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {

            if (null != this.wincap3_ActivatableClassId)
            {
                if (this.wincap3_ActivatableClassId.ToLower().Equals(clsid.ToLower()))
                {
                    return (true);
                }
            }

            return (false);
        }
        /// <summary>
        /// A definition needs the same id match plus a non-null wincap3_Path. An effect with the id
        /// but no Path is only a reference, so HasClsidReference returns true and this returns
        /// false.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {

            if (null != this.wincap3_ActivatableClassId)
            {
                if (this.wincap3_ActivatableClassId.ToLower().Equals(clsid.ToLower()))
                {
                    if (null != this.wincap3_Path)
                    {
                        return (true);
                    }
                }
            }

            return (false);
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc,
                                  NameSpaces NameSpaceDefinitions)
        {
            // The uap5 prefix is looked up by URL and registered only if absent, so repeated
            // writes share one entry.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (null == ns)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "VideoRendererEffect", ns.Value);
            // The wincap3 prefix is resolved, and added if missing, even when no wincap3 attribute
            // is set, so writing any effect leaves it registered in NameSpaceDefinitions.
            NameSpace ns3 = NameSpaceDefinitions.FindByUrl(Wincap3.DeclareNameSpace.uri);
            if (null == ns3)
            {
                NameSpaceDefinitions.AddToList("wincap3", Wincap3.DeclareNameSpace.uri);
                ns3 = NameSpaceDefinitions.FindByUrl(Wincap3.DeclareNameSpace.uri);
            }
            if (null != this.DisplayName)
            {
                // DisplayName and Description are written as unqualified attributes, while the
                // three wincap3 attributes below get ns3's prefix and URI.
                XmlAttribute XmlAttrib = WriteManifestDoc.CreateAttribute("DisplayName");
                XmlAttrib.Value = this.DisplayName;
                newNode.Attributes.Append(XmlAttrib);
            }
            if (null != this.Description)
            {
                XmlAttribute XmlAttrib = WriteManifestDoc.CreateAttribute("Description");
                XmlAttrib.Value = this.Description;
                newNode.Attributes.Append(XmlAttrib);
            }
            if (null != this.wincap3_ActivatableClassId)
            {
                // CreateAttribute with a prefix, local name and URI places the attribute in the
                // wincap3 namespace, so it is written with that prefix.
                XmlAttribute XmlAttrib = WriteManifestDoc.CreateAttribute(ns3.Key,"ActivatableClassId", ns3.Value);
                XmlAttrib.Value = this.wincap3_ActivatableClassId;
                newNode.Attributes.Append(XmlAttrib);
            }
            if (null != this.wincap3_Path)
            {
                XmlAttribute XmlAttrib = WriteManifestDoc.CreateAttribute(ns3.Key, "Path", ns3.Value);
                XmlAttrib.Value = this.wincap3_Path;
                newNode.Attributes.Append(XmlAttrib);
            }
            if (null != this.wincap3_ProcessorArchitecture)
            {
                XmlAttribute XmlAttrib = WriteManifestDoc.CreateAttribute(ns3.Key, "ProcessorArchitecture", ns3.Value);
                XmlAttrib.Value = this.wincap3_ProcessorArchitecture;
                newNode.Attributes.Append(XmlAttrib);
            }

            // Profile groups are written as child elements before the comments, so the comments
            // follow them in the output.
            if (null != this.VideoRendererExtensionProfilesList)
            {
                foreach (VideoRendererExtensionProfiles obj in this.VideoRendererExtensionProfilesList)
                {
                    XmlNode childNode = obj.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    newNode.AppendChild(childNode);
                }
            }
            if (null != this.XmlCommentList)
            {
                foreach (string comment in this.XmlCommentList)
                {
                    XmlComment cmt = WriteManifestDoc.CreateComment(comment);
                    newNode.AppendChild(cmt);
                }
            }

            return (newNode);
        }
        private void ReadInXmlNodeData(XmlNode node)
        {

            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // Names are matched after Trim_NS, while the raw name is the one that gets
                    // logged.
                    string attribName = GeneralTypes.Statics.Trim_NS(attrib.Name);
                    if ("DisplayName" == attribName)
                    {
                        this.DisplayName = attrib.Value;
                        // The DisplayName setter trims, so a value with outer spaces is stored but
                        // differs from the input. For example, " Blur " is stored as "Blur", the
                        // strings differ, and the entry is flagged as a bad value. An empty value
                        // becomes null and is flagged the same way.
                        if (!string.Equals(attrib.Value, this.DisplayName))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            continue;
                        }

                        continue;
                    }
                    if ("Description" == attribName)
                    {
                        this.Description = attrib.Value;
                        if (!string.Equals(attrib.Value, this.Description))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            continue;
                        }

                        continue;
                    }
                    if ("ActivatableClassId" == attribName)
                    {
                        this.wincap3_ActivatableClassId = attrib.Value;
                        // The same stored-versus-input check covers each wincap3 attribute. A Path
                        // that the DLL-file validator refuses leaves wincap3_Path null, which also
                        // makes HasClsidDefinition return false.
                        if (!string.Equals(attrib.Value, this.wincap3_ActivatableClassId))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            continue;
                        }

                        continue;
                    }
                    if ("Path" == attribName)
                    {
                        this.wincap3_Path = attrib.Value;
                        if (!string.Equals(attrib.Value, this.wincap3_Path))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            continue;
                        }

                        continue;
                    }
                    // Each matching branch above ends with continue, so the final else is reached
                    // only when no name matched, and only then is the attribute reported as
                    // unknown.
                    if ("ProcessorArchitecture" == attribName)
                    {
                        this.wincap3_ProcessorArchitecture = attrib.Value;
                        if (!string.Equals(attrib.Value, this.wincap3_ProcessorArchitecture))
                        {
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            continue;
                        }

                        continue;
                    }
                    else
                    {
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                    }

                }
                catch (Exception e)
                {
                    // The per-attribute try lets parsing carry on with the next attribute after
                    // logging.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // Each child node has its own try, so an exception in one profile group is logged and
            // parsing moves on.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    string nodeName = GeneralTypes.Statics.Trim_NS(childNode.Name);
                    switch (nodeName)
                    {
                        case "#comment":
                            // Comment text goes through FormatComment before it is stored;
                            // CreateNode later writes the stored text back as it is.
                            this.XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));


                            continue;
                        case "VideoRendererExtensionProfiles":
                            // The child group parses itself. If it reports a problem it is not
                            // kept, this effect is flagged, and the child's inner text is logged.
                            VideoRendererExtensionProfiles V = new VideoRendererExtensionProfiles(childNode);
                            if (V.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText);


                                continue;
                            }

                            // Added with no upper bound, unlike the profile entries inside each
                            // group.
                            this.VideoRendererExtensionProfilesList.Add(V);

                            continue;

                        default:
                            // Any other child, after Trim_NS, is treated as an unknown element.
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Always true: no attribute or child is required, so an empty effect element is accepted.
        /// </summary>
        private bool VerifyRequirements()
        {

            return (true);
        }
    }
}
