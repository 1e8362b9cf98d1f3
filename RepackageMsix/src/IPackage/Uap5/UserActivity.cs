/*
 * Models a uap5 UserActivity element that carries one required ActivitySourceHost attribute,
 * validated as a domain name, plus any XML comments. Parsing sets the attribute through the
 * validating setter, then compares the stored value with the input to catch a rejection. Unknown
 * attributes, non-comment children, exceptions and a missing host all set IsBadEntry and are
 * logged. CreateNode writes the element back under the uap5 prefix, which it registers in the
 * shared namespace list.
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
    public class UserActivity
    {
        public bool IsBadEntry = false;
        private string _ActivitySourceHost = null;
        public string ActivitySourceHost
        {
            get
            {
                return (this._ActivitySourceHost);
            }
            set
            {
                // Null clears the host. Any other value is stored only if
                // Validate_DomainName_String accepts it; otherwise the previous value stays.
                if ((null == value)
                   || GeneralTypes.Statics.Validate_DomainName_String(value)
                   )
                {
                    this._ActivitySourceHost = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public UserActivity(XmlNode node)
        {
            this.Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets only the flag and the comments; ActivitySourceHost keeps its value, which is null
        /// right after construction.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            this.XmlCommentList.Clear();

        }

        /// <summary>
        /// Copies the host through the validating setter; comments and IsBadEntry start fresh in
        /// the clone.
        /// </summary>
        public UserActivity DeepClone()
        {
            UserActivity cloneObj = new UserActivity(null);
            if (null != this._ActivitySourceHost)
            {
                cloneObj.ActivitySourceHost = (string)this._ActivitySourceHost.Clone();
            }
            return (cloneObj);
        }
        /// <summary>
        /// No class id is held here, so both CLSID queries always return false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {

            return (false);
        }
        public bool HasClsidDefinition(string clsid)
        {

            return (false);
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc,
                                  NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (null == ns)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "UserActivity", ns.Value);
            // The attribute is created without a prefix or namespace URI, so it is written
            // unqualified.
            if (null != this.ActivitySourceHost)
            {
                XmlAttribute XmlAttrib = WriteManifestDoc.CreateAttribute("ActivitySourceHost");
                XmlAttrib.Value = this.ActivitySourceHost;
                newNode.Attributes.Append(XmlAttrib);
            }
            // Comments are appended as children after the attribute, in the order they were read.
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
                    string attribName = GeneralTypes.Statics.Trim_NS(attrib.Name);
                    // The name is matched after Trim_NS, while the raw name is the one that gets
                    // logged.
                    if ("ActivitySourceHost" == attribName)
                    {
                        this.ActivitySourceHost = attrib.Value;
                        // A mismatch means the setter rejected the value. For example, a host the
                        // validator refuses leaves the property null, the strings differ, and the
                        // entry is flagged and logged as a bad value.
                        if (!string.Equals(attrib.Value, this.ActivitySourceHost))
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
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // Only comments are accepted as children; text or elements mark the entry bad.
                    if (childNode.Name == "#comment")
                    {
                        this.XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));
                        continue;
                    }
                    else
                    {
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                    }

                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Reports missing requirements when the host was absent or rejected, since either case
            // leaves it null.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (null == this.ActivitySourceHost)
            {
                return (false);
            }
            return (true);
        }
    }
}
