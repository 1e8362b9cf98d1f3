/*
 * Models one desktop8 Channel manifest element. The constructor reads an XmlNode into validated
 * string attributes and optional Logging and Publishing children, and CreateNode writes the same
 * data back as an element in the desktop8 namespace. Every attribute setter silently keeps the old
 * value when validation fails, so reading compares the stored value with the source text to find
 * rejected values. A rejected or unknown attribute, a failing child, or a missing Name or Type
 * sets IsBadEntry and logs an event, and Channels drops a Channel whose flag is set. DeepClone
 * builds a separate copy of the data.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class Channel
    {
        /// <summary>
        /// Set to true during reading whenever an attribute, a child or the requirement check
        /// fails; Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Text of the XML comments found directly under the element, stored after
        /// StaticClass.FormatComment; CreateNode writes them back ahead of the child elements.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string> { };

        //Attribute
        private string _Name;
        /// <summary>
        /// The setter accepts null or a value that passes Validate_URI_String. Any other value is
        /// dropped without error and the previous value stays, which ReadInXmlNodeData detects by
        /// comparing afterwards.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { if ((value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_URI_String(value)) _Name = value; }
        }

        private string _Type;
        public string Type
        {
            get { return _Type; }
            // Null is always accepted so Clear can reset the field; a non-null value must pass
            // Validate_ChannelType_String or it is ignored.
            set { if ((value == null) || Statics.Validate_ChannelType_String(value)) _Type = value; }
        }

        private string _Access;
        public string Access
        {
            get { return _Access; }
            // Validated with Validate_PermissionsCom_String; a rejected value leaves the field
            // unchanged.
            set { if ((value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_PermissionsCom_String(value)) _Access = value; }
        }

        private string _Isolation;
        public string Isolation
        {
            get { return _Isolation; }
            set { if ((value == null) || Statics.Validate_Isolation_String(value)) _Isolation = value; }
        }

        private string _Enabled;
        public string Enabled
        {
            get { return _Enabled; }
            set
            {
                // Null is stored directly, with no conversion attempt, so Clear can reset the
                // field.
                if (value == null)
                {
                    _Enabled = value;
                    return;
                }

                // A non-null value is kept only when Convert_To_Boolean returns a non-null result;
                // if it returns null or throws, the exception is swallowed and the old value
                // stays. The original text is stored, not a converted boolean, so CreateNode
                // writes back the same spelling it read.
                try
                {
                    if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Convert_To_Boolean(value) != null)
                        _Enabled = value;
                }
                catch { }
            }

        }

        // Elements
        public Logging logging { get; set; }
        public Publishing publishing { get; set; }
        /// <summary>
        /// Passing null gives an empty Channel with every field null and IsBadEntry false, and
        /// DeepClone uses it as a blank target.
        /// </summary>
        public Channel(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//CONSTRUCTOR

        /// <summary>
        /// Resets state so the object can be refilled. The null assignments go through the setters,
        /// which always accept null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Name = null;
            Type = null;
            Access = null;
            Isolation = null;
            Enabled = null;
            logging = null;
            publishing = null;
        }//Clear
        /// <summary>
        /// Copies each non-null attribute through its setter and deep-clones Logging and
        /// Publishing, so the copy shares no child objects with this instance.
        /// </summary>
        public Channel DeepClone()
        {
            Channel n = new Channel(null);
            if (_Name != null)
                n.Name = (string)_Name.Clone();

            if (_Type != null)
                n.Type = (string)_Type.Clone();

            if (_Isolation != null)
                n.Isolation = (string)_Isolation.Clone();

            if (_Access != null)
                n.Access = (string)_Access.Clone();

            if (_Enabled != null)
                n.Enabled = (string)_Enabled.Clone();

            if (logging != null)
                n.logging = logging.DeepClone();

            if (publishing != null)
                n.publishing = publishing.DeepClone();

            return n;
        }//DeepClone
        /// <summary>
        /// Looks up the desktop8 namespace entry by URI and registers it under the prefix desktop8
        /// when it is missing, so the NameSpaceDefinitions passed in can gain an entry as a side
        /// effect. The entry's Key becomes the element prefix and its Value the namespace URI.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var Desktop8NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Desktop8NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                Desktop8NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Desktop8NS.Key, "Channel", Desktop8NS.Value);

            #region //REQUIRED: Name & Type
            // Attributes are added without a namespace, in the fixed order Name, Type, Isolation,
            // Access, Enabled, and only when non-null. A Channel whose Name or Type is null still
            // produces an element.
            if (Name != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
                attr.Value = Name;
                Node.Attributes.Append(attr);
            }
            if (Type != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Type");
                attr.Value = Type;
                Node.Attributes.Append(attr);
            }
            if (Isolation != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Isolation");
                attr.Value = Isolation;
                Node.Attributes.Append(attr);
            }
            if (Access != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Access");
                attr.Value = Access;
                Node.Attributes.Append(attr);
            }

            if (Enabled != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Enabled");
                attr.Value = Enabled;
                Node.Attributes.Append(attr);
            }
            // Comments are appended before the Logging and Publishing children, so their original
            // position among the children is not kept.
            if (XmlCommentList != null)
                foreach (string c in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(c);
                    Node.AppendChild(comment);
                }
            #endregion

            #region //Elements:
            if (logging != null)
            {
                XmlNode newNODE = logging.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Node.AppendChild(newNODE);
            }
            if (publishing != null)
            {
                XmlNode newNODE = publishing.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Node.AppendChild(newNODE);
            }
            #endregion
            return Node;
        }//CreateNode


        /// <summary>
        /// Runs once from the constructor, after Clear. Each attribute and each child is handled in
        /// its own try block, so one failure flags the entry and logs it but does not stop the
        /// remaining items from being read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // The name goes through Trim_NS before matching, so the case labels compare
                    // against that trimmed form.
                    string attrib_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name);
                    switch (attrib_name)
                    {
                        case "Name":
                            // Assign, then compare. Clear left Name null, so if
                            // Validate_URI_String rejects the text, Name stays null,
                            // attribute.Value.Equals(null) is false, and the entry is flagged and
                            // logged as a bad value.
                            Name = attribute.Value;
                            if (!attribute.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "Type":
                            Type = attribute.Value;
                            if (!attribute.Value.Equals(Type))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "Isolation":
                            Isolation = attribute.Value;
                            if (!attribute.Value.Equals(Isolation))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "Access":
                            Access = attribute.Value;
                            if (!attribute.Value.Equals(Access))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "Enabled":
                            // Same check as the other attributes; here a text that
                            // Convert_To_Boolean rejects or throws on leaves Enabled null, so the
                            // comparison fails and the entry is flagged.
                            Enabled = attribute.Value;
                            if (!attribute.Value.Equals(Enabled))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        default:
                            //UnKnown attribute is a bad entry. Regardless of Manifest Editor behavior, if the AppxManifest has unknown attribute, then reject the entry.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }//switch attribute name

                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }//foreach Attribute
            // Children are matched by trimmed name. Significant whitespace is skipped, and any
            // other unrecognised child is only logged, without setting IsBadEntry.
            foreach (XmlNode cn in node.ChildNodes)
            {
                try
                {
                    string child_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(cn.Name);
                    switch (child_name)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(cn.InnerText));
                            break;
                        case "Logging":
                            // A second Logging element replaces the first. A Logging child that is
                            // flagged bad is still kept here, and only its flag is carried up to
                            // this Channel.
                            logging = new Logging(cn);
                            if (logging.IsBadEntry)
                                IsBadEntry = true;
                            break;
                        case "Publishing":
                            publishing = new Publishing(cn);
                            if (publishing.IsBadEntry)
                                IsBadEntry = true;
                            break;
                        case "#significant-whitespace":
                            break;
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cn.Name);
                            break;
                    }//switch elements

                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }//foreach()

            // Runs after all attributes and children, so it sees the final Name and Type. When one
            // of them was rejected earlier, this event is logged in addition to the bad-value
            // event.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }//ReadInXmlNodeData


        /// <summary>
        /// Name and Type are the only required attributes; Isolation, Access, Enabled and both
        /// children are optional.
        /// </summary>
        private bool VerifyRequirements() //if requirements are not met, return false
        {
            if (Name == null || Type == null)
                return false;
            return true;
        }//VerifyRequirements
    }
}//namespace
