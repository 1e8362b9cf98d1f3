/*
 * Models a uap5 FileType element whose value is its text content, not an attribute. The
 * constructor clears the object and parses the given node. Parsing rejects every attribute, keeps
 * comments, and passes the text through the validating FileTypeValue setter. CreateNode writes the
 * value back as inner text followed by the saved comments. SupportedFileTypes builds, clones and
 * writes lists of these objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

using RepackageMsix.IPackage.Wincap3;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap5
{
    public class FileType
    {
        public bool IsBadEntry = false;
        private string _FileTypeValue = null;
        public string FileTypeValue
        {
            get
            {
                return (this._FileTypeValue);
            }
            set
            {
                // An invalid value is ignored and the old value is kept. The text is not compared
                // afterwards, so a rejected value only shows up as a missing requirement.
                if ((null == value)
                   || GeneralTypes.Statics.Validate_FileType_String(value)
                   )
                {
                    this._FileTypeValue = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public FileType(XmlNode node)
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
            this.FileTypeValue = null;

        }

        /// <summary>
        /// Only the value is copied, through the setter; comments and IsBadEntry are not carried
        /// over.
        /// </summary>
        public FileType DeepClone()
        {
            FileType cloneObj = new FileType(null);
            if (null != this._FileTypeValue)
            {
                cloneObj.FileTypeValue = (string)this._FileTypeValue.Clone();
            }
            return (cloneObj);
        }
        /// <summary>
        /// Both CLSID queries always return false, so SupportedFileTypes gets false from every
        /// entry.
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
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "FileType", ns.Value);
            if (null != this.FileTypeValue)
            {
                // Setting InnerText replaces any children, so it must happen before the comments
                // are appended; the output is the text first, then each comment.
                newNode.InnerText = this.FileTypeValue;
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

            // FileType accepts no attributes, so each attribute is logged as unknown and marks the
            // entry bad.
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string attribName = GeneralTypes.Statics.Trim_NS(attrib.Name);
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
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
                    switch (childNode.Name)
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));


                            continue;
                        // If a comment splits the text, as in ".a<!--x-->b", each text node goes
                        // to the setter in turn, and the last one that validates wins.
                        case "#text":
                            this.FileTypeValue = childNode.InnerText;


                            continue;
                        // Any other node kind, such as a nested element, is flagged as unknown.
                        default:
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

            // FileTypeValue stays null when the text is absent or was rejected by the setter, and
            // both cases are reported here.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (null == this.FileTypeValue)
            {
                return (false);
            }
            return (true);
        }
    }
}
