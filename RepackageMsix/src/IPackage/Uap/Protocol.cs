/*
 * Models one Protocol manifest element: a required Name attribute, optional DesiredView and
 * ReturnResults attributes, optional Logo and DisplayName child elements, and XML comments. Each
 * value lives in a private field behind a setter that calls a validator and keeps the old value
 * when the new one fails. The parser spots such a rejection by comparing the raw text with what
 * the property holds afterwards. Problems are logged and set IsBadEntry rather than throwing.
 * CreateNode writes the values back out, with Logo and DisplayName as uap child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap
{
    public class Protocol
    {
        // Public Vars
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<String>();                     // '#Comment'                   - Optional.

        //	Name                       - Required
        private string _Name = null;


        //	DesiredView                       - Optional
        private string _DesiredView = null;


        //	ReturnResults                       - Optional
        private string _ReturnResults = null;


        //	Logo                  - Optional
        private string _Logo = null;


        //	Protocol DisplayName                       - Optional
        //    The String Is Trimmed Before Validation.     Whitespace Only Becomes null.
        private string _DisplayName = null;


        #region        == Get/Set Validation Methods ==
        //	Name
        public String Name
        {
            get { return _Name; }
            // Null always clears the name; any other value is stored only when the protocol-name
            // validator accepts it. Otherwise the previous value stays, which after Clear is null.
            set
            {
                if ( (value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_Protocol_2010_v2_String(value) ) {
                    _Name = value;
                }
            }
        }




        //	DesiredView
        public string DesiredView
        {
            get { return _DesiredView; }
            // Same keep-on-reject rule as Name, using the DesiredView validator.
            set
            {
                if ( (value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_DesiredView_String(value) ) {
                    _DesiredView = value;
                }
            }
        }


        //	ReturnResults
        public string ReturnResults
        {
            get { return _ReturnResults; }
            set { if ( (value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ProtocolReturnResults_String(value) ) { _ReturnResults = value; } }
        }


        //	Logo                  - Image File Name
        public string Logo
        {
            get { return _Logo; }
            // Logo is checked as an image file name; a rejected value leaves Logo unchanged.
            set { if ( (value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ImageFile_String(value) ) { _Logo = value; } }
        }


        //	Protocol DisplayName
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // For example, "  Mail  " is validated and stored as "Mail"; a non-blank string
                // that fails validation leaves the previous DisplayName in place.
                string temp_value = value;
                if ( temp_value != null ) {
                    temp_value = temp_value.Trim();
                    if ( temp_value.Length == 0 ) {
                        temp_value = null;
                    }
                }
                if ( (temp_value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_DisplayName_String(temp_value) ) { _DisplayName = temp_value; }
            }
        }
        #endregion



        #region == Constructors ==
        /// <summary>
        /// Passing null gives an empty Protocol with every value null; DeepClone relies on this
        /// before copying values in.
        /// </summary>
        public Protocol(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion


        #region == Methods ==
        /// <summary>
        /// Goes through the public setters, which accept null without validation, so every value
        /// ends up null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Name = null;
            DesiredView = null;
            ReturnResults = null;
            Logo = null;
            DisplayName = null;
        }

        /// <summary>
        /// Values are copied through the setters, so each one passes validation again; XML comments
        /// and IsBadEntry are not carried over to the clone.
        /// </summary>
        public Protocol DeepClone()
        {
            Protocol clone = new Protocol(null);

            if (_Name != null) {
                clone.Name = (String)_Name.Clone();
            }

            if (_DesiredView != null) {
                clone.DesiredView = (String)_DesiredView.Clone();
            }


            if (_ReturnResults != null) {
                clone.ReturnResults = (String)_ReturnResults.Clone();
            }


            if (_Logo != null) {
                clone.Logo = (String)_Logo.Clone();
            }


            if (_DisplayName != null) {
                clone.DisplayName = (String)_DisplayName.Clone();
            }



            return clone;
        }


        // Search For CLSID References.
        public bool HasClsidReference(string clsid)
        {
            return false;                   // Found No Child Nodes With CLSID - Return False.
        }

        // Search For CLSID Definitions.
        public bool HasClsidDefinition(string clsid)
        {
            return false;                   // Found No Child Nodes With CLSID - Return False.
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the uap namespace under the prefix uap when the caller's set lacks it,
            // then looks it up again for use below.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Protocol", ns.Value);


            // Attributes are created without a namespace, while Logo and DisplayName further down
            // become uap child elements holding their text.
            if (Name != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Name");
                newAttribute.Value = Name;
                node.Attributes.Append(newAttribute);
            }


            if (DesiredView != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("DesiredView");
                newAttribute.Value = DesiredView;
                node.Attributes.Append(newAttribute);
            }


            if (ReturnResults != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("ReturnResults");
                newAttribute.Value = ReturnResults;
                node.Attributes.Append(newAttribute);
            }


            if (Logo != null)
            {
                XmlNode subNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Logo", ns.Value);
                subNode.InnerText = Logo;
                node.AppendChild(subNode);
            }


            if (DisplayName != null)
            {
                XmlNode subNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "DisplayName", ns.Value);
                subNode.InnerText = DisplayName;
                node.AppendChild(subNode);
            }



            // Comments are appended after the Logo and DisplayName children, whatever their
            // position in the source.
            if (XmlCommentList != null)
            {
                foreach (String i in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(i);
                    node.AppendChild(commentNode);
                }
            }
            return node;
        }



        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    // Attribute names are matched exactly, without Trim_NS, so a prefixed form
                    // such as x:Name reaches the default branch and is reported as unknown.
                    switch (item.Name)
                    {
                        case "Name":
                            Name = item.Value;
                            // Assigning through the setter and then comparing detects a rejection:
                            // if "bad value" fails validation, Name stays null, "bad
                            // value".Equals(null) is false, and the entry is flagged.
                            // VerifyRequirements later logs the same missing Name again.
                            if (!item.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;

                        case "DesiredView":
                            DesiredView = item.Value;
                            if (!item.Value.Equals(DesiredView))			// Invalid 'DesiredView'
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;

                        case "ReturnResults":
                            ReturnResults = item.Value;
                            if (!item.Value.Equals(ReturnResults))			// Invalid 'ReturnResults'
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }



            // Each child is handled inside its own try, so one failing child does not stop the
            // rest from being read.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    string NodeName = subNode.Name.Trim_NS();
                    switch (NodeName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        case "Logo":
                            // InnerText flattens any markup inside Logo to its text before
                            // validation, while the log records the InnerXml.
                            Logo = subNode.InnerText;
                            if (!subNode.InnerText.Equals(Logo))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            break;

                        case "DisplayName":
                            // DisplayName trims, so text with surrounding whitespace no longer
                            // equals InnerText and is flagged bad even when the trimmed text is
                            // stored.
                            DisplayName = subNode.InnerText;
                            if (!subNode.InnerText.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // A missing Name, or one rejected above, leaves Name null after Clear and is caught
            // here.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }



        // Verify All Child Elements and Required Attributes Exist
        private bool VerifyRequirements()
        {
            // Only Name is required; DesiredView, ReturnResults, Logo and DisplayName may all stay
            // null.
            if (Name == null) {
                    return false;
            }
            return true;
        }
        #endregion
    }
}
