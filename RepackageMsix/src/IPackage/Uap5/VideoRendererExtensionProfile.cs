/*
 * Models a uap5 VideoRendererExtensionProfile element whose only data is a Profile string. Reading
 * accepts a Profile attribute and keeps XML comments, flags any other attribute or child, and then
 * requires Profile to be present. CreateNode writes the element in the uap5 namespace with an
 * unprefixed Profile attribute followed by the kept comments, making sure the uap5 and wincap3
 * namespaces are registered in the shared definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;

namespace RepackageMsix.IPackage.Uap5
{
    /// <summary>
    /// One &lt;VideoRendererExtensionProfile&gt; entry under the uap5 namespace. IsBadEntry is set while reading whenever
    /// an attribute, child or required value is rejected, so callers can decide whether to keep
    /// this entry.
    /// </summary>
    public class VideoRendererExtensionProfile
    {
        public bool IsBadEntry = false;

        /// <summary>
        /// Stores null or a non-empty string; a rejected assignment leaves the previous value in
        /// place without throwing.
        /// </summary>
        private string _Profile;
        public string Profile
        {
            get { return _Profile; }
            set { 
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) // check it is non-empty string
                {
                    _Profile = value;
                } 
            }
        }

        public List<String> XmlCommentList { get; set; } = new List<String>();


        public VideoRendererExtensionProfile(System.Xml.XmlNode node)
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
            Profile = null;
        }

        /// <summary>
        /// Builds an empty instance and copies only Profile, through the setter, which accepts it
        /// again because it was accepted when stored.
        /// </summary>
        public VideoRendererExtensionProfile DeepClone()
        {
            VideoRendererExtensionProfile clone = new VideoRendererExtensionProfile(null);
            if (_Profile != null) clone.Profile = (string)_Profile.Clone();
            return clone;
        }

        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers uap5 under the prefix "uap5" if its URI is absent, then reads the entry
            // back for the element's prefix and namespace.
            var topNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (topNS == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                topNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            var node = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, topNS.Key, "VideoRendererExtensionProfile", topNS.Value );

            // The wincap3 namespace is registered in the shared definitions on every call, whether
            // or not Profile is set.
            if (NameSpaceDefinitions.FindByUrl(Wincap3.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("wincap3", Wincap3.DeclareNameSpace.uri);
                NameSpaceDefinitions.FindByUrl(Wincap3.DeclareNameSpace.uri);
            }

            if (Profile != null)
            {
                var newAtt = WriteManifestDoc.CreateAttribute("Profile");
                newAtt.Value = Profile;
                node.Attributes.Append(newAtt);
            }

            if (XmlCommentList != null)
            {
                foreach (var comment in XmlCommentList)
                {
                    var newComment = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(newComment);
                }
            }

            return node;
        }

        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {   // start through all attribute nodes
            foreach (System.Xml.XmlAttribute att in node.Attributes)
            {   // check each attribute to give a value to the desired properties
                try
                {
                    // Attribute names go through Trim_NS before matching, while child names below
                    // are matched exactly as written.
                    switch (GeneralTypes.Statics.Trim_NS(att.Name))
                    {
                        case "Profile":
                            // Example: Profile="" is refused by the setter, so Profile stays null,
                            // the comparison fails and a bad value is logged; VerifyRequirements
                            // then fails too, so one empty attribute produces two events.
                            Profile = att.Value;
                            if (!att.Value.Equals(Profile))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, att.Name, att.Value);
                            }
                            break;
                        // Any attribute other than Profile flags the entry and is logged as
                        // unknown.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // start through all element nodes
            foreach (System.Xml.XmlNode xmlNode in node.ChildNodes)
            {   // check each node for its value and compare to the desired properties
                try
                {
                    // Only comment nodes are accepted; any element or text child is flagged as
                    // unknown.
                    switch (xmlNode.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(xmlNode.InnerText));
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmlNode.Name);
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Profile is the only required value; a missing or rejected attribute leaves it null and
        /// fails this check.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Profile == null) return false;

            return true;
        }

    }
}
