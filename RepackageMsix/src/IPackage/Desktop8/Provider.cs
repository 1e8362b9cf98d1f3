/*
 * Maps a desktop8 Provider manifest element to an object and back. The constructor clears the
 * fields and, given a node, reads its attributes through validating setters, builds a Channels
 * object for each Channels child, then checks that the required attributes are present. Any
 * problem sets IsBadEntry and is written to the event log instead of being thrown. CreateNode
 * rebuilds the element in a target document, registering the desktop8 namespace on first use and
 * asking each Channels entry for its own node. DeepClone copies the attribute strings and
 * deep-clones each Channels entry into a fresh instance made with a null node.
 */
namespace RepackageMsix.IPackage.Desktop8
{
    using IPackage = global::RepackageMsix.IPackage;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class Provider
    {
        /// <summary>
        /// Set to true while parsing whenever an attribute is rejected, unknown or throws, a
        /// Channels child is bad or over the cap, or the requirements fail; only Clear resets it.
        /// </summary>
        public bool IsBadEntry;

        private string _Id;
        public string Id
        {
            get { return _Id; }
            // A value that fails the GUID check is silently dropped and the previous value stays
            // in place; ReadInXmlNodeData detects the drop by comparing the stored value with the
            // attribute text. Null is always accepted so that Clear can reset the field.
            set
            {
                if ((value == null) || IPackage.GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _Id = value;
                }
            }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            // Follows the same silent-drop pattern as Id, using a URI check.
            set
            {
                if ((value == null) || IPackage.GeneralTypes.Statics.Validate_URI_String(value))
                {
                    _Name = value;
                }
            }
        }

        private string _ResourceFile;
        public string ResourceFile
        {
            get { return _ResourceFile; }
            // Follows the same silent-drop pattern, checked as a file name; MessageFile below uses
            // the identical rule.
            set
            {
                if ((value == null) || IPackage.GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _ResourceFile = value;
                }
            }
        }

        private string _MessageFile;
        public string MessageFile
        {
            get { return _MessageFile; }
            set
            {
                if ((value == null) || IPackage.GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _MessageFile = value;
                }
            }
        }


        /// <summary>
        /// Holds comment texts collected from comment children while parsing, after they pass
        /// through FormatComment.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds the parsed Channels children in document order, capped at 1000 entries while
        /// reading.
        /// </summary>
        public List<Channels> ChannelsList  { get; set; } = new List<Channels>();


        // Constructor
        public Provider(XmlNode node)
        {
            // Clear runs first so that a null node yields an empty instance, which DeepClone
            // relies on.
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
            Id = null;
            Name = null;
            ResourceFile = null;
            MessageFile = null;
            ChannelsList.Clear();
        }


        public Provider DeepClone()
        {
            // A null node skips parsing, so the copy starts empty with IsBadEntry false.
            Provider item = new Provider(null);

            if (_Id != null)
            {
                // The value is assigned through the setter, which runs validation again; a stored
                // non-null value already passed the same check.
                item.Id = (string)_Id.Clone();
            }

            if (_Name != null)
            {
                item.Name = (string)_Name.Clone();
            }

            if (_ResourceFile != null)
            {
                item.ResourceFile = (string)_ResourceFile.Clone();
            }

            if (_MessageFile != null)
            {
                item.MessageFile = (string)_MessageFile.Clone();
            }

            // Each Channels entry is copied through its own DeepClone instead of being shared by
            // reference.
            foreach (Channels item2 in ChannelsList)
            {
                item.ChannelsList.Add(item2.DeepClone());
            }
            return item;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the namespace by its URI. When the shared NameSpaces list lacks it, the
            // desktop8 prefix is registered and looked up again, so later elements reuse the same
            // entry.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);


            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // nameSpace.Key supplies the prefix and nameSpace.Value supplies the namespace URI for
            // the element name.
            XmlNode item2 = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "Provider", nameSpace.Value);


            if (Id != null)
            {
                // Attributes are created without a namespace and only for non-null properties, so
                // an optional MessageFile left null is simply omitted.
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("Id");
                typeAtt.Value = Id;
                item2.Attributes.Append(typeAtt);
            }

            if (Name != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("Name");
                typeAtt.Value = Name;
                item2.Attributes.Append(typeAtt);
            }

            if (ResourceFile != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("ResourceFile");
                typeAtt.Value = ResourceFile;
                item2.Attributes.Append(typeAtt);
            }

            if (MessageFile != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("MessageFile");
                typeAtt.Value = MessageFile;
                item2.Attributes.Append(typeAtt);
            }


            foreach (Channels item3 in ChannelsList)
            {
                // Each Channels entry builds its own subtree from the same document and namespace
                // list, and the subtrees are appended in list order.
                XmlNode childXmlNode = item3.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                item2.AppendChild(childXmlNode);
            }

            return item2;
        }


        // This method will accept one node, and read in all of its attributes and children
        //          Attributes will be read here
        //          XmlNodes will be defferred to subclasses     
        private void ReadInXmlNodeData(XmlNode node)
        {
            // read in the XmlAttributes of the passed in node
            foreach (XmlAttribute attr in node.Attributes)
            {
                // The try sits inside the loop, so an exception on one attribute is logged and the
                // remaining attributes are still read.
                try
                {
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(attr.Name);
                    switch (name)
                    {
                        case "Id":
                            // If the setter rejects the value, the field stays null because Clear
                            // ran first, so Equals returns false and the attribute is logged as
                            // bad. Example: Id="abc" fails the GUID check, which leaves Id null
                            // and sets IsBadEntry.
                            Id = attr.Value;
                            if (attr.Value.Equals(Id) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "Name":
                            Name = attr.Value;
                            if (attr.Value.Equals(Name) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "ResourceFile":
                            ResourceFile = attr.Value;
                            if (attr.Value.Equals(ResourceFile) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "MessageFile":
                            MessageFile = attr.Value;
                            if (attr.Value.Equals(MessageFile) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;


                        // Any attribute other than the four known names marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(AttName: attr.Name, AttValue: attr.Value, Parent: node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // read in the XmlNodes of the passed in node
            foreach (XmlNode childItem in node.ChildNodes)
            {
                try
                {
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(childItem.Name);
                    switch (name)
                    {
                        // XmlNode.Name is "#comment" for comment nodes, so comments are kept in
                        // XmlCommentList instead of being treated as elements.
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childItem.InnerText));
                            break;

                        case "Channels":
                            Channels item = new Channels(childItem);
                            // A bad Channels child is dropped and only marks this Provider bad;
                            // its own parsing has already logged the details.
                            if (item.IsBadEntry)
                            {
                                IsBadEntry = true;
                                break;
                            }
                            // Count < 1000 admits entries 1 through 1000; the 1001st and any later
                            // ones are logged as too many and discarded.
                            if (ChannelsList.Count < 1000)
                            {
                                ChannelsList.Add(item);
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childItem.Name, "Too many entries");
                            }
                            break;


                        // Unknown child elements are logged but, unlike unknown attributes, they
                        // do not set IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childItem.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // This check runs after all attributes and children are read, so a required attribute
            // counts as missing whether it was rejected or absent.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }


        // Validate the required filesList are present
        //          Foreach attribute needed, check has value
        //          Foreach ChildNode needed,  check count > 0
        private bool VerifyRequirements()
        {
            // Id, Name and ResourceFile are required; MessageFile and Channels are optional.
            if (
                    (Id == null) ||
                    (Name == null) ||
                    (ResourceFile == null)
              )
            {
                return false;
            }


            if (ChannelsList.Count > 1000) { return false; }


            return true;
        }
    }
}
