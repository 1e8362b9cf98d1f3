/*
 * Maps a desktop8 UserMutablePackageDirectories element, a wrapper with no attributes and one
 * UserMutablePackageDirectory child, to an object and back. Parsing marks every attribute bad,
 * stores comment children, builds the child object and requires it to be present and valid.
 * Failures set IsBadEntry and are logged. CreateNode writes the wrapper under the desktop8
 * namespace and asks the child to write itself.
 */
namespace RepackageMsix.IPackage.Desktop8
{
    using IPackage = global::RepackageMsix.IPackage;
    using System;
    using System.Collections.Generic;
    using System.Xml;


    public class UserMutablePackageDirectories
    {
        /// <summary>
        /// Set when an attribute, an exception, a bad child or a missing child is found; only Clear
        /// resets it.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Holds the single directory child, which stays null until a valid one is parsed.
        /// </summary>
        public UserMutablePackageDirectory userMutablePackageDirectory { get; set; } = null;

        public List<string> XmlCommentList { get; set; } = new List<string>();


        // Constructor
        public UserMutablePackageDirectories(XmlNode node)
        {
            // Clear runs first so that a null node, as used by DeepClone, yields an empty wrapper.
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
            userMutablePackageDirectory = null;
        }


        public UserMutablePackageDirectories DeepClone()
        {
            UserMutablePackageDirectories item = new UserMutablePackageDirectories(null);

            if (userMutablePackageDirectory != null)
            {
                // The child is cloned through its own DeepClone instead of being shared.
                item.userMutablePackageDirectory = userMutablePackageDirectory.DeepClone();
            }

            return item;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the desktop8 prefix in the shared namespace list the first time it is
            // missing, then reuses that entry.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);


            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }


            XmlNode item2 = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "UserMutablePackageDirectories", nameSpace.Value);

            // A null child is skipped, which produces an empty wrapper element.
            if (userMutablePackageDirectory != null)
            {
                XmlNode childXmlNode = userMutablePackageDirectory.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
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
                try
                {
                    // The wrapper defines no attributes, so every attribute, whatever its name, is
                    // logged as unknown and marks the entry bad.
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(attr.Name);

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(AttName: attr.Name, AttValue: attr.Value, Parent: node.Name);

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
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childItem.InnerText));
                            break;


                        // A bad child is not stored. If no valid child was stored earlier,
                        // userMutablePackageDirectory stays null, so the requirement check also
                        // fails and logs a missing-requirements event. When several valid children
                        // appear, each one overwrites the previous one and the last is kept.
                        case "UserMutablePackageDirectory":
                            UserMutablePackageDirectory item = new UserMutablePackageDirectory(childItem);
                            if (item.IsBadEntry)
                            {
                                IsBadEntry = true;
                                break;
                            }

                            userMutablePackageDirectory = item;
                            break;


                        // Unknown elements are logged but do not set IsBadEntry.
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
            // The wrapper counts as valid only when a directory child has been stored.
            if (userMutablePackageDirectory == null)
            {
                return false;
            }


            return true;
        }
    }


}
