/*
 * Reads a PublisherCacheFolders manifest element with its Folder children into objects, and writes
 * them back out as XML. Each constructor resets state, then walks the node's attributes and child
 * nodes. Problems are logged through the RepackageMsix event-log helpers and set IsBadEntry rather
 * than throwing. XML comments are kept as text and re-emitted by CreateNode after the child
 * elements. The container keeps at most 100 Folder entries, and each Folder needs a Name that
 * passes a file-name-segment check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Foundation
{
    public class PublisherCacheFolders
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Folder> FolderList { get; set; } = new List<Folder>();
        /// <summary>
        /// Set to true by any logged problem, whether on this node or from a rejected Folder child;
        /// only Clear sets it back to false.
        /// </summary>
        public bool IsBadEntry;
        public PublisherCacheFolders(XmlNode node)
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
            // The comment list gets a new instance while FolderList is emptied in place, so
            // outside code holding the old FolderList reference sees it emptied, but a held
            // comment list keeps its old contents.
            XmlCommentList = new List<string>();
            FolderList.Clear();
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The element is created with no namespace URI; NameSpaceDefinitions is only handed on
            // to each Folder.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "PublisherCacheFolders", null);
            if (FolderList != null)
            {
                foreach (Folder item in FolderList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc,NameSpaceDefinitions);
                    node.AppendChild(child);
                }
            }
            // Comments are appended after all Folder elements, so comments that sat between
            // folders in the source move to the end on output.
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment child = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(child);

                }
            }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            //has attributes?
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // This element takes no attributes, so every attribute found is logged as
                    // unknown and marks the entry bad.
                    string AttrName = attr.Name.Trim_NS();
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } //foreach attribute

            //has elements?

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {

                    // Child names are compared after Trim_NS, so a namespace-prefixed Folder
                    // element still reaches the Folder case.
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;
                        case "Folder":
                            {
                                Folder folder = new Folder(childNode);
                                // A Folder that failed its own checks is logged and dropped, so
                                // FolderList holds only Folders whose IsBadEntry was false.
                                if (folder.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                    break;
                                }
                                // With 100 folders already stored, the 101st valid Folder and any
                                // after it are logged and left out.
                                if (FolderList.Count >= 100)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries.");
                                    break;
                                }
                                FolderList.Add(folder);
                            }
                            break;
                        default:
                            // Unknown child elements are only logged and, unlike unknown
                            // attributes, do not set IsBadEntry.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }//switch childnode Name

                }
                catch (Exception ex)
                {
                    // The catch sits inside the loop, so an exception on one child is logged and
                    // the remaining children are still read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }



            } //foreach childnode
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {

            // Applies the same 100-entry limit as the read loop, checked once after all children
            // are read.
            if (FolderList.Count > 100)
            {
                return false;
            }

            return true;

        }
    }


    public class Folder
    {
        public bool IsBadEntry;
        private string _Name;
        /// <summary>
        /// The setter ignores values that fail validation and keeps the previous Name; null is
        /// always accepted.
        /// </summary>
        public string Name { get { return _Name; } set { if (value == null || value.Validate_FileNameSegment_String()) _Name = value; } }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Folder(XmlNode node)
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
            XmlCommentList = new List<string>();
            // Going through the setter works here because null is always accepted.
            Name = null;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Name is written only when set, so a Folder without a valid Name writes an element
            // with no attributes.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Folder", null);
            if (Name != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
                attr.Value = Name;
                node.Attributes.Append(attr);
            }
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment child = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(child);

                }
            }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            //has attributes?
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        case "Name":
                            // Assigning through the setter and then comparing detects rejection:
                            // if the value fails validation, Name stays null, Equals returns
                            // false, and the attribute is reported as a bad value.
                            Name = attr.Value;
                            if (!attr.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        default:
                            // Name is the only attribute accepted on Folder; any other attribute
                            // marks the entry bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } //foreach attribute

            //has elements?

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;
                        default:
                            // Only comments are expected inside Folder, so any other child node is
                            // logged but does not mark the entry bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }

            } //foreach childnode
            // Runs after every attribute has been read, so a Folder with no Name attribute, or
            // with an invalid one, is flagged here and then dropped by the container.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }

        private bool VerifyRequirements()
        {

            // A null Name covers both a missing attribute and one the setter rejected.
            if (Name == null)
            {
                return false;
            }


            return true;

        }
    }

 }
