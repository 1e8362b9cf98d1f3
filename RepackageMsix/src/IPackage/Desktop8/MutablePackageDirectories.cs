/*
 * Wraps at most one MutablePackageDirectory child for the desktop8 MutablePackageDirectories
 * element. Reading builds the child from the XML node, stores it only if it reports no problems,
 * and then requires that a child was stored. Any failure sets IsBadEntry for the parent
 * PackageExtension to check. CreateNode registers or reuses the desktop8 namespace prefix and
 * writes the element with the child's own node beneath it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class MutablePackageDirectories
    {
        /// <summary>
        /// Set by any attribute, a bad child, a caught exception or a missing child. Nothing here
        /// clears it except Clear.
        /// </summary>
        public bool IsBadEntry;
        public MutablePackageDirectory mutablePackageDirectory { get; set; }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public MutablePackageDirectories(XmlNode node)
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
            mutablePackageDirectory = null;
        }

        /// <summary>
        /// The child is copied through its own DeepClone, but XmlCommentList is not copied.
        /// </summary>
        public MutablePackageDirectories DeepClone()
        {
            MutablePackageDirectories returnValue = new MutablePackageDirectories(null);
            if (mutablePackageDirectory != null)
            {
                returnValue.mutablePackageDirectory = mutablePackageDirectory.DeepClone();
            }
            return returnValue;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (item == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode returnValue = WriteManifestDoc.CreateNode(XmlNodeType.Element, item.Key, "MutablePackageDirectories", item.Value);
            // The child is the only content written for this element.
            if (mutablePackageDirectory != null)
            {
                XmlNode newNode = mutablePackageDirectory.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                returnValue.AppendChild(newNode);
            }
            return returnValue;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // The element takes no attributes, so each one is logged as unknown and marks the
            // entry bad.
            foreach (XmlAttribute eachAttribute in node.Attributes)
            {
                try
                {

                    String sName = GeneralTypes.Statics.Trim_NS(eachAttribute.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(eachAttribute.Name, eachAttribute.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode eachChild in node.ChildNodes)
            {
                try
                {

                    String sName = GeneralTypes.Statics.Trim_NS(eachChild.Name);
                    switch (sName)
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(eachChild.InnerText));
                                break;
                            }
                        // Each valid MutablePackageDirectory replaces the previous one, so with
                        // two valid children the last is kept. A bad child is dropped without
                        // removing an earlier valid one.
                        case "MutablePackageDirectory":
                            {
                                MutablePackageDirectory newValue = new MutablePackageDirectory(eachChild);
                                if (newValue.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    break;
                                }

                                mutablePackageDirectory = newValue;

                                break;
                            }

                        // Unknown children are only logged and do not set IsBadEntry.
                        default:
                            {
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, eachChild.Name);
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Requires a stored child. If every MutablePackageDirectory child was bad, the entry is
        /// flagged both for the bad child and for missing requirements.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (mutablePackageDirectory == null)
            {
                return false;
            }
            return true;
        }

    }
}
