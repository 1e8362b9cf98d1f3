/*
 * Models a uap5 ContentType manifest element that holds one required SubType attribute and any XML
 * comments inside it. The constructor clears the object and, when given a node, parses it. Parsing
 * records each problem in IsBadEntry and the event log instead of throwing. CreateNode writes the
 * object back as an element of a target document and registers the uap5 prefix in the shared
 * NameSpaces list on first use.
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
    public class ContentType
    {
        /// <summary>
        /// Parsing sets this true whenever an attribute, child or requirement check fails, and only
        /// Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;
        private string _SubType = null;
        public string SubType
        {
            get
            {
                return (this._SubType);
            }
            set
            {
                // A rejected value is dropped silently and the previous value stays, so a caller
                // can only detect rejection by reading the property back.
                if ((null == value)
                   || GeneralTypes.Statics.Validate_ContentType_String(value)
                   )
                {
                    this._SubType = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public ContentType(XmlNode node)
        {
            this.Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            this.XmlCommentList.Clear();
            // Null always passes the setter, so this always empties SubType.
            this.SubType = null;

        }

        /// <summary>
        /// The clone gets only SubType, which passes through the validating setter again; its
        /// comment list starts empty and its IsBadEntry starts false.
        /// </summary>
        public ContentType DeepClone()
        {
            ContentType cloneObj = new ContentType(null);
            if (null != this._SubType)
            {
                cloneObj.SubType = (string)this._SubType.Clone();
            }
            return (cloneObj);
        }
        /// <summary>
        /// Always false, because this element holds no class id to match.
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
                // The prefix is registered only when the URL is missing, and the lookup then runs
                // again so that ns is the stored entry.
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // ns.Key becomes the element prefix and ns.Value its namespace URI.
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ContentType", ns.Value);
            if (null != this.SubType)
            {
                XmlAttribute XmlAttrib = WriteManifestDoc.CreateAttribute("SubType");
                XmlAttrib.Value = this.SubType;
                newNode.Attributes.Append(XmlAttrib);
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

            // Each attribute has its own try, so a failure is logged and the loop goes on to the
            // next attribute.
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // The name is compared after Trim_NS, while the raw qualified name is the one
                    // that gets logged.
                    string attribName = GeneralTypes.Statics.Trim_NS(attrib.Name);
                    if ("SubType" == attribName)
                    {
                        this.SubType = attrib.Value;
                        // The setter keeps a value only if it validates, so a mismatch means it
                        // was rejected. For example, an invalid SubType leaves the property null
                        // after Clear, the two strings differ, and the entry is flagged as a bad
                        // value.
                        if (!string.Equals(attrib.Value, this.SubType))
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
                    // Only comments are allowed inside this element; any other child node, text
                    // included, marks the entry bad.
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

            // This runs after both loops, so an absent or rejected SubType is reported once as
            // missing requirements.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (null == this.SubType)
            {
                return (false);
            }
            return (true);
        }
    }
}
