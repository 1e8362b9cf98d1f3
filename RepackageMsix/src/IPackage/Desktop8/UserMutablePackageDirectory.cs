/*
 * Maps a desktop8 UserMutablePackageDirectory element with its single Target attribute to an
 * object and back. The constructor clears the fields and, given a node, assigns Target through a
 * setter that keeps only values passing the file-name-segment check. It also records comment
 * children and then requires Target to be set. Rejected, unknown or failing input sets IsBadEntry
 * and is logged, and CreateNode writes Target and the stored comments under the desktop8
 * namespace.
 */
namespace RepackageMsix.IPackage.Desktop8
{
    using IPackage = global::RepackageMsix.IPackage;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class UserMutablePackageDirectory
    {
        /// <summary>
        /// Set while parsing for a rejected or unknown attribute, an exception or a missing Target.
        /// </summary>
        public bool IsBadEntry;


        private string _Target;
        public string Target
        {
            get { return _Target; }
            // A value that fails Validate_FileNameSegment_String is ignored and _Target keeps its
            // previous value; null always passes so that Clear can reset the field.
            set
            {
                if ((value == null) || IPackage.GeneralTypes.Statics.Validate_FileNameSegment_String(value))
                {
                    _Target = value;
                }
            }
        }


        /// <summary>
        /// Holds comments read from the element, after FormatComment; CreateNode writes them back.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();


        // Constructor
        public UserMutablePackageDirectory(XmlNode node)
        {
            // Clear runs first so that a null node yields an empty instance for DeepClone.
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
            Target = null;
        }


        public UserMutablePackageDirectory DeepClone()
        {
            // The copy is filled through the Target setter, which runs the same segment check the
            // value already passed.
            UserMutablePackageDirectory item = new UserMutablePackageDirectory(null);

            if (_Target != null)
            {
                item.Target = (string)_Target.Clone();
            }

            return item;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the desktop8 prefix in the shared list if it is absent, then reuses it for
            // the element name.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode item2 = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "UserMutablePackageDirectory", nameSpace.Value);


            // Target is omitted when it is null, which produces an element without the attribute.
            if (Target != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("Target");
                typeAtt.Value = Target;
                item2.Attributes.Append(typeAtt);
            }


            // Comments follow the attribute as child comment nodes, in reading order.
            if (XmlCommentList != null)
            {
                foreach (string item4 in XmlCommentList)
                {
                    XmlComment comOverride = WriteManifestDoc.CreateComment(item4);
                    item2.AppendChild(comOverride);
                }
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
                // Each attribute is handled in its own try, so one exception does not stop the
                // rest from being read.
                try
                {
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(attr.Name);
                    switch (name)
                    {
                        case "Target":
                            // Because Clear left Target null, a value the setter rejects leaves it
                            // null, Equals fails, and the attribute is logged as bad.
                            Target = attr.Value;
                            if (attr.Value.Equals(Target) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }

                            break;


                        // Target is the only accepted attribute; any other name marks the entry
                        // bad.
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
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childItem.InnerText));
                            break;


                        // The element takes no child elements; any others are logged without
                        // setting IsBadEntry.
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

            // A rejected Target also reaches this check as null, so it is logged twice: once as a
            // bad value and once as a missing requirement.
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
            // Target is the only requirement for this element.
            if (Target == null)
            {
                return false;
            }

            return true;
        }
    }
}
