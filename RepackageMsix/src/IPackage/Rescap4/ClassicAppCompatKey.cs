/*
 * Models one ClassicAppCompatKey element with four attributes. Name is required and must pass the
 * registry-path validator, ValueType must pass the value-type validator, and ValueName and Value
 * take any text. The constructor clears the object and then reads a node, flagging IsBadEntry and
 * logging each refused value, unknown attribute or unknown child. ClassicAppCompatKeys builds
 * these objects from its children and drops any that come back flagged. CreateNode writes the
 * element under a caller-given name in the namespace registered as rescap4.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Rescap4
{
    /// <summary>
    /// TYPE: XSD COMPLEX TYPE
    /// </summary>
    public class ClassicAppCompatKey
    {
        //XSD ATTIBUTES - ALPHABETIC ORDER
        //  Name, ValueName, ValueType, Value

        public bool IsBadEntry;

        // REQUIRED 1-1
        //  Name
        //string
        private string _Name;
        /// <summary>
        /// A null clears the name; any other value is stored only when Validate_RegistryPath_String
        /// accepts it, and a refused value leaves the previous one in place, which the reader
        /// detects by reading Name back.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value == null || Statics.Validate_RegistryPath_String(value))
                {
                    _Name = value;
                }
            }
        }

        // OPTIONAL MULTIPLE 0 - many 
        //  comment
        //string
        public List<string> XmlCommentList { get; set; } = new List<string>();

        //  ValueName
        //string
        private string _ValueName;
        /// <summary>
        /// No check is made, so any text, including an empty string, is stored.
        /// </summary>
        public string ValueName
        {
            get { return _ValueName; }
            set
            {
                _ValueName = value;
            }
        }


        //  ValueType
        //string
        private string _ValueType;
        /// <summary>
        /// As with Name, a non-null value that Validate_ValueType_String refuses is not stored, and
        /// the field keeps its previous value, which after Clear is null.
        /// </summary>
        public string ValueType
        {
            get { return _ValueType; }
            set
            {
                if (value == null || Statics.Validate_ValueType_String(value))
                {
                    _ValueType = value;
                }
            }
        }


        //  Value
        //string
        private string _Value;
        public string Value
        {
            get { return _Value; }
            set 
            { 
                _Value = value; 
            }
        }

        //CONSTRUCTORS
        public ClassicAppCompatKey(XmlNode node)
        {
            // Clear resets every attribute to null before reading; the read-back checks below
            // depend on this, because a refused value then compares against null.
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
            this.Name = null;
            this.ValueName = null;
            this.ValueType = null;
            this.Value = null;
            return;
        }

        //METHODS -
        public ClassicAppCompatKey DeepClone()
        {
            //memberwise clone does not work correctly
            //this returns a ClassicAppCompatKey
            ClassicAppCompatKey newObject = new ClassicAppCompatKey(null);

            //Name
            if (this._Name != null) { newObject.Name = (string)this._Name.Clone(); }
            //ValueName
            if (this._ValueName != null) { newObject.ValueName = (string)this._ValueName.Clone(); }
            //ValueType
            if (this._ValueType != null) { newObject.ValueType = (string)this._ValueType.Clone(); }
            //Value
            if (this._Value != null) { newObject.Value = (string)this._Value.Clone(); }

            // Each attribute is reassigned through its setter, so Name and ValueType pass their
            // validators again; comments and IsBadEntry are not copied.
            return newObject;
        }

        // \Package\Extensions\Extension
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // The namespace URI is looked up in the shared registry and, if absent, added under
            // the "rescap4" prefix and fetched again, so this element, its siblings and the
            // enclosing ClassicAppCompatKeys share one prefix.
            NameSpace rescap4_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (rescap4_NameSpace == null)
            {
                NameSpaceDefinitions.AddToList("rescap4", DeclareNameSpace.uri);
                rescap4_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Node_Name is used verbatim; ClassicAppCompatKeys passes "ClassicAppCompatKey".
            XmlNode createdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap4_NameSpace.Key, Node_Name, rescap4_NameSpace.Value);

            //must add attributes before elements

            //  Name
            if (this.Name != null)
            {
                // Each attribute is written only when non-null, in the fixed order Name,
                // ValueName, ValueType, Value; unlike Capability, an empty Name is still written
                // as an empty attribute.
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Name");
                attribute.Value = this.Name;
                createdNode.Attributes.Append(attribute);
            }
            //  ValueName
            if (this.ValueName != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("ValueName");
                attribute.Value = this.ValueName;
                createdNode.Attributes.Append(attribute);
            }
            //  ValueType
            if (this.ValueType != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("ValueType");
                attribute.Value = this.ValueType;
                createdNode.Attributes.Append(attribute);
            }
            //  Value
            if (this.Value != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Value");
                attribute.Value = this.Value;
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
        /// Reads attributes, then child nodes, then checks requirements; every item has its own try
        /// block, so an exception is logged, flags the entry and does not stop the remaining items.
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
                        //  Name, ValueName, ValueType, Value

                        case "Name":
                            this.Name = attribute.Value;
                            // A refused Name stays null from Clear, so Equals fails and BadValue
                            // is logged; VerifyRequirements then logs Missing Requirements as
                            // well. Example: Name="X" refused by the validator gives both events,
                            // IsBadEntry true, and the parent drops the key.
                            if (!attribute.Value.Equals(this.Name))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "ValueName":
                            this.ValueName = attribute.Value;
                            // The ValueName and Value setters keep any text, so these two
                            // comparisons match and log nothing.
                            if (!attribute.Value.Equals(this.ValueName))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "ValueType":
                            this.ValueType = attribute.Value;
                            // A refused ValueType yields only a BadValue event and the key still
                            // passes VerifyRequirements, but IsBadEntry is set, so
                            // ClassicAppCompatKeys will not keep it.
                            if (!attribute.Value.Equals(this.ValueType))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "Value":
                            this.Value = attribute.Value;
                            if (!attribute.Value.Equals(this.Value))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        //
                        //NOT DEFINED
                        //
                        default:
                            // Any attribute outside the four known names marks the key bad.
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
                        //
                        //NOT DEFINED
                        //
                        default:
                            // Every child that is not a comment, text nodes included, marks the
                            // key bad.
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

        private bool VerifyRequirements()
        {
            // Only Name is required; the other three attributes may be absent.
            if (this.Name == null) { return false; }

            return true;
        }
    } //end of class
} //end of namespace
