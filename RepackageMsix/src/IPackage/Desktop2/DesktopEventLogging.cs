/*
 * Models a desktop2 DesktopEventLogging element: a required AppName plus lists of
 * EventMessageFiles and TypesSupported children, each parsed by its own class from the child node.
 * Parsing runs over attributes, then children, then VerifyRequirements. It sets IsBadEntry and
 * logs on any rejected value, unknown name, bad child, exceeded count or exception. CreateNode
 * rebuilds the element under the shared desktop2 prefix, asks each child object to build its own
 * node, and appends the stored comments last. DeepClone copies AppName and the DeepClone result of
 * every child.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GeneralTypes = RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop2
{
    public class DesktopEventLogging
    {
        /// <summary>
        /// True once any part of parsing fails. PackageExtension checks it to leave this entry out
        /// of its list.
        /// </summary>
        public bool IsBadEntry;

        private string _AppName;
        public string AppName
        {
            get
            {
                return _AppName;
            }
            // A value that fails Validate_NonEmpty_String is ignored and the previous AppName
            // stays; null always clears.
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _AppName = value;
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Filled during parsing only with children whose own IsBadEntry is false, up to 1000
        /// entries.
        /// </summary>
        public List<EventMessageFiles> EventMessageFilesList { get; set; } = new List<EventMessageFiles>();

        /// <summary>
        /// Filled during parsing only with valid children, at most 5. VerifyRequirements also
        /// rejects equal entries.
        /// </summary>
        public List<TypesSupported> TypesSupportedList { get; set; } = new List<TypesSupported>();

        public DesktopEventLogging(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            AppName = null;
            EventMessageFilesList.Clear();
            TypesSupportedList.Clear();
        }

        /// <summary>
        /// Starts from an empty instance and appends the DeepClone result of each child into the
        /// clone's own lists.
        /// </summary>
        public DesktopEventLogging DeepClone()
        {
            DesktopEventLogging clone = new DesktopEventLogging(null);

            if (_AppName != null)
                clone.AppName = (string)_AppName.Clone();
            foreach (EventMessageFiles parm in EventMessageFilesList)
                clone.EventMessageFilesList.Add(parm.DeepClone());
            foreach (TypesSupported parm in TypesSupportedList)
                clone.TypesSupportedList.Add(parm.DeepClone());
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the desktop2 prefix if NameSpaces lacks it and looks it up again, so ns is
            // never null below. Children get the same definitions object and so the same prefix.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "DesktopEventLogging", ns.Value);

            if (AppName != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("AppName");
                attr.Value = AppName;
                result.Attributes.Append(attr);
            }

            // Children are written in list order, event message files before supported types,
            // whatever their order in the source element.
            if (EventMessageFilesList != null)
                foreach (EventMessageFiles parm in EventMessageFilesList)
                {
                    XmlNode node = parm.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    result.AppendChild(node);
                }


            if (TypesSupportedList != null)
                foreach (TypesSupported parm in TypesSupportedList)
                {
                    XmlNode node = parm.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    result.AppendChild(node);
                }

            // Do comment stuff last

            if (XmlCommentList != null)
                foreach (string comment in XmlCommentList)
                {
                    // Comments come after all child elements, so their original position among the
                    // children is lost.
                    XmlComment xCmt = WriteManifestDoc.CreateComment(comment);
                    result.AppendChild(xCmt);
                }

            return result;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // An exception on one attribute is logged and flags the entry, but the loop moves on
            // to the next attribute.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "AppName":
                            AppName = attr.Value;
                            // The setter drops invalid input silently, so inequality between the
                            // raw and the stored text shows a rejection.
                            if (!attr.Value.Equals(AppName))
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
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childnode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
                            break;

                        case "EventMessageFiles":
                            // The child parses itself in its constructor. A bad child is logged
                            // with its inner text and not added.
                            EventMessageFiles parmEMF = new EventMessageFiles(childnode);
                            if (parmEMF.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerText);
                            }
                            else
                            {
                                // Count < 1000 lets entries 1 to 1000 in. The 1001st and later
                                // valid entries are logged as too many and dropped.
                                if (EventMessageFilesList.Count < 1000)
                                    EventMessageFilesList.Add(parmEMF);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, "Too many entries");
                                }
                            }
                            break;

                        case "TypesSupported":
                            TypesSupported parmTS = new TypesSupported(childnode);
                            if (parmTS.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerText);
                            }
                            else
                            {
                                // Same scheme with a limit of 5: the sixth valid TypesSupported
                                // and any after it are rejected.
                                if (TypesSupportedList.Count < 5)
                                    TypesSupportedList.Add(parmTS);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, "Too many entries");
                                }
                            }
                            break;

                        // Any other child element is unknown and marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    }
                }
                catch (Exception ex)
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
        /// Checks that AppName is set, that neither list is over its limit, and that no two
        /// TypesSupported entries are equal.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (AppName == null)
                return false;
            if (EventMessageFilesList.Count > 1000)
                return false;
            if (TypesSupportedList.Count > 5)
                return false;

            // Each item is compared with every item, itself included, so test is at least 1 and
            // rises above 1 only when another entry is equal by TypesSupported.Equals. Example:
            // with [A, B, A2] and A.Equals(A2), A gets test 2 and the method returns false. With
            // at most 5 items this is at most 25 comparisons.
            foreach (TypesSupported parm in TypesSupportedList)
            {
                int test = 0;
                foreach (TypesSupported parm2 in TypesSupportedList)
                {
                    if (parm.Equals(parm2))
                        test++;
                }
                if (test > 1)
                    return false;
            }

            return true;
        }
    }
}
