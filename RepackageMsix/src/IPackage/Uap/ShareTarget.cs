/*
 * Models one ShareTarget manifest element. It holds an optional Description attribute, an optional
 * uap10-prefixed DisplayName attribute, SupportedFileTypes children kept as
 * CharmsSupportedFileTypes objects, DataFormat text children and XML comments. Validating setters
 * keep the old value when a new one is rejected, and the parser compares raw text with the stored
 * value to spot that. Problems are logged and set IsBadEntry instead of throwing. CreateNode
 * writes everything back in the uap namespace and registers uap10 only when a DisplayName is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap10;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap
{
    using IPackage = global::RepackageMsix.IPackage;
    public class ShareTarget
    {
        // Public Vars
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<String>();                     // '#Comment'                   - Optional.

        //	Description               - Optional
        private string _Description = null;


        // XmlSchema uap10:DisplayName
        private string _uap10_DisplayName = null;




        // See Typedef Class: CharmsSupportedFileTypes
        public List<CharmsSupportedFileTypes> CharmsSupportedFileTypesList { get; set; } = new List<CharmsSupportedFileTypes>();


        //  DataFormat      
        public List<String> DataFormatList { get; set; } = new List<String>();                           // Optional.  Up To 10000 Entries.


        #region        == Get/Set Validation Methods ==
        //	Description
        public string Description
        {
            get { return _Description; }
            set
            {
                // A value that fails the share-target description check is ignored, and the
                // previous Description stays.
                if ( (value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ShareTargetDescription_String(value) ) {
                    _Description = value;
                }
            }
        }

        //	uap10:DisplayName           - The String Is Trimmed Before Validation.     Whitespace Only Becomes null.
        public String uap10_DisplayName
        {
            get { return _uap10_DisplayName; }
            set
            {
                // For example, "  Share  " is validated and stored as "Share"; a non-blank string
                // that fails validation leaves the old value.
                string temp_value = value;
                if ( temp_value != null ) {
                    temp_value = temp_value.Trim();
                    if ( temp_value.Length == 0 ) {
                        temp_value = null;
                    }
                }
                if ( (temp_value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_DisplayName_String(temp_value) ) { _uap10_DisplayName = temp_value; }
            }
        }
        #endregion



        #region == Constructors ==
        /// <summary>
        /// A null node gives an empty ShareTarget, which DeepClone then fills.
        /// </summary>
        public ShareTarget(XmlNode node)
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
        /// Both attribute values go back to null through their setters, and the lists are emptied
        /// in place.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Description = null;
            uap10_DisplayName = null;
            CharmsSupportedFileTypesList.Clear();
            DataFormatList.Clear();
        }

        /// <summary>
        /// Each CharmsSupportedFileTypes is copied through its own DeepClone and each DataFormat
        /// string is copied; the two attributes pass back through their setters. Comments and
        /// IsBadEntry are not carried over.
        /// </summary>
        public ShareTarget DeepClone()
        {
            ShareTarget clone = new ShareTarget(null);

            if (_Description != null) {
                clone.Description = (String)_Description.Clone();
            }


            if (_uap10_DisplayName != null) {
                clone.uap10_DisplayName = (String)_uap10_DisplayName.Clone();
            }


            foreach (CharmsSupportedFileTypes i in CharmsSupportedFileTypesList) {
                clone.CharmsSupportedFileTypesList.Add(i.DeepClone());
            }


            foreach (string i in DataFormatList) {
                clone.DataFormatList.Add((String)i.Clone());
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
            // Registers the uap namespace under the prefix uap when missing, then looks it up
            // again.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ShareTarget", ns.Value);


            if (Description != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Description");
                newAttribute.Value = Description;
                node.Attributes.Append(newAttribute);
            }


            // The uap10 namespace is looked up, and registered if needed, only inside this branch,
            // so a ShareTarget without DisplayName adds no uap10 declaration. Unlike Description,
            // this attribute is created inside that namespace.
            if (uap10_DisplayName != null)
            {
                // Make Sure That The XmlDoc Has The NameSpace.
                NameSpace n = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
                if (n == null)
                {
                    NameSpaceDefinitions.AddToList("uap10", global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
                    n = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
                }

                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute(n.Key, "DisplayName", n.Value);
                newAttribute.Value = uap10_DisplayName;
                node.Attributes.Append(newAttribute);
            }




            if (CharmsSupportedFileTypesList != null)
            {
                foreach (CharmsSupportedFileTypes item in CharmsSupportedFileTypesList)
                {
                    XmlNode subNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "SupportedFileTypes");      // This Element Is Written As <SupportedFileTypes>.
                    node.AppendChild(subNode);
                }
            }



            // DataFormat values become uap child elements in stored order, after all
            // SupportedFileTypes children and before the comments.
            if (DataFormatList != null)
            {
                foreach (string item in DataFormatList)
                {
                    XmlNode subNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "DataFormat", ns.Value);
                    subNode.InnerText = item;
                    node.AppendChild(subNode);
                }
            }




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
                    // The switch tests the name after Trim_NS, while the DisplayName branch below
                    // checks the untrimmed item.Name for the uap10 prefix.
                    string AttributeName = item.Name.Trim_NS();
                    switch (AttributeName)
                    {
                        case "Description":
                            Description = item.Value;
                            if (!item.Value.Equals(Description))			// Invalid 'Description'
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;

                        case "DisplayName":
                            // An attribute reaching this case without the uap10 prefix, such as a
                            // plain DisplayName, is logged as a bad value and not stored.
                            string intended_namespace = IPackage.Uap10.DeclareNameSpace.prefix + ":";       // Intended Prefix.
                            if (item.Name.StartsWith(intended_namespace))
                            {
                                uap10_DisplayName = item.Value;
                                // Because the setter trims, " Share" stores "Share" but fails this
                                // equality test and is flagged.
                                if (!item.Value.Equals(uap10_DisplayName))			// Invalid 'DisplayName'
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                                }
                            }
                            else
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



            // Each child is parsed inside its own try, so an exception is logged and flagged
            // without ending the loop.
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

                        case "SupportedFileTypes":
                            // A SupportedFileTypes child that reports itself bad is logged and
                            // dropped; good ones are added without a count limit.
                            CharmsSupportedFileTypes newCharms = new CharmsSupportedFileTypes(subNode);
                            if (newCharms.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            else
                            {
                                CharmsSupportedFileTypesList.Add(newCharms);
                            }
                            break;

                        case "DataFormat":
                            string temp_DataFormat = subNode.InnerText;
                            // Validation comes before the count check, so an invalid DataFormat is
                            // reported as a bad value even when the list is full. The limit admits
                            // 10000 entries: at Count 9999 the value is added, and at Count 10000
                            // it is logged as too many.
                            if (IPackage.GeneralTypes.Statics.Validate_DataFormat_String(temp_DataFormat) == true)
                            {
                                if (DataFormatList.Count() < 10000)
                                {
                                    DataFormatList.Add(temp_DataFormat);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name);
                                }
                            }
                            else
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

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }







        // Verify All Child Elements and Required Attributes Exist
        private bool VerifyRequirements()
        {
            // Every part of ShareTarget is optional, so there is nothing to check and the result
            // is true.
            return true;
        }
        #endregion
    }
}
