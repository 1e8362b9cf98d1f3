/*
 * Models a settings-extension app link element with two optional string attributes,
 * AppActivationMode and DisplayName, plus preserved comments. The constructor clears the object
 * and then reads a node, flagging IsBadEntry and logging unknown attributes or child elements.
 * CreateNode writes the element back under a caller-chosen name in the rescap namespace, and
 * SettingsExtensionAppLinkCollection uses it for its "Link" children. Neither property checks its
 * value, so any attribute text is kept as it is.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Rescap
{
    /// <summary>
    /// TYPE: XSD COMPLEX TYPE
    /// </summary>
    public class SettingsExtensionAppLink
    {
        //XSD ATTIBUTES - ALPHABETIC ORDER
        //  AppActivationMode, DisplayName

        public bool IsBadEntry;

        // OPTIONAL 0 - 1
        //  AppActivationMode
        //string  
        private string _AppActivationMode = null;
        public string AppActivationMode
        {
            get { return _AppActivationMode; }
            set { _AppActivationMode = value; }
        }

        // OPTIONAL 0 - 1
        //  DisplayName
        //ST_Display_Name  
        private string _DisplayName = null;
        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        // OPTIONAL MULTIPLE 0 - many 
        //  comment
        //string
        public List<string> XmlCommentList { get; set; } = new List<string>();

        //CONSTRUCTORS
        public SettingsExtensionAppLink(XmlNode node)
        {
            // Clear runs before reading so both attributes start null and IsBadEntry false; an
            // attribute missing from the node therefore stays null.
            Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this.AppActivationMode = null;
            this.DisplayName = null;
            return;
        }

        //METHODS -
        public SettingsExtensionAppLink DeepClone()
        {
            //memberwise clone does not work correctly
            //this returns a SettingsExtensionAppLink
            SettingsExtensionAppLink newObject = new SettingsExtensionAppLink(null);

            //AppActivationMode
            if (this._AppActivationMode != null) { newObject.AppActivationMode = (string)this._AppActivationMode.Clone(); }

            //DisplayName
            if (this._DisplayName != null) { newObject.DisplayName = (string)this._DisplayName.Clone(); }

            // Copies both attributes into a fresh object; comments and IsBadEntry are not carried
            // over, so the clone writes no comments.
            return newObject;
        }

        // \Package\Extensions\Extension
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Resolves the rescap prefix through the shared registry, registering "rescap" for the
            // URI on first use so that sibling elements written later find the same entry.
            NameSpace rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (rescap_NameSpace == null)
            {
                NameSpaceDefinitions.AddToList("rescap", DeclareNameSpace.uri);
                rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Node_Name is used verbatim as the local name, so the caller decides which element
            // this becomes; prefix and namespace come from the registry entry.
            XmlNode createdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap_NameSpace.Key, Node_Name, rescap_NameSpace.Value);

            //must add attributes before elements

            //AppActivationMode?
            if (this.AppActivationMode != null)
            {
                // Attributes are written only when non-null, in the order AppActivationMode then
                // DisplayName; an empty string still produces an empty attribute.
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("AppActivationMode");
                attribute.Value = this.AppActivationMode;
                createdNode.Attributes.Append(attribute);
            }

            // TYPE: XSD ST_DISPLAY_NAME
            // OPTIONAL
            if (this.DisplayName != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("DisplayName");
                attribute.Value = this.DisplayName;
                createdNode.Attributes.Append(attribute);
            }

            //now elements

            //
            // COMMENTS
            //
            if (this.XmlCommentList != null)
            {
                foreach (var value in this.XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(value);
                    createdNode.AppendChild(xmlComment);
                }
            }

            //all DONE
            return createdNode;
        }

        /// <summary>
        /// Reads attributes, then child nodes, then runs the requirements check; each item sits in
        /// its own try block, so an exception on one is logged, flags the entry and lets the loop
        /// go on.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            //
            //process ATTRIBUTES
            //
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        //XSD ATTIBUTES - ALPHABETIC ORDER
                        //  AppActivationMode, DisplayName

                        case "AppActivationMode":
                            this.AppActivationMode = attribute.Value;
                            // With this plain setter the stored value is the attribute text
                            // itself, so the comparison matches and no BadValue event comes from
                            // here; the same read-back check is what catches refused values in the
                            // validated classes.
                            if (!attribute.Value.Equals(this.AppActivationMode))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "DisplayName":
                            this.DisplayName = attribute.Value;
                            if (!attribute.Value.Equals(this.DisplayName))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        //
                        //NOT DEFINED
                        //
                        default:
                            // Attributes other than the two known ones mark the entry bad, while
                            // values already read stay in place.
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //
            // process SUB NODES - ELEMENTS
            //
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        // Any child other than a comment, including a text node, counts as an
                        // unknown element here and sets IsBadEntry.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //now do test for all REQUIREMENTS
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Both attributes are optional and nothing else is checked, so this always returns true
        /// and the Missing Requirements event never fires for this class.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    } //end of class
} //end of namespace
