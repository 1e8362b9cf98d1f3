/*
 * Models parts of the 2018 bundle manifest as classes that read themselves from an XmlNode, copy
 * themselves and write themselves back into an XmlDocument. Each constructor calls Clear and then,
 * for a non-null node, ReadInXmlNodeData. That method walks the attributes and child nodes, routes
 * known names to validating setters or nested classes, and logs everything else through the
 * RepackageMsix event-log helpers. It ends with VerifyRequirements. Problems set the public
 * IsBadEntry flag instead of throwing, so a parent such as Dependencies checks each child's flag
 * after construction. CreateNode does the reverse and builds an element holding the values that
 * are set.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;



namespace RepackageMsix.IBundle.Bundle2018
{
    /// <summary>
    /// Recognizes no attribute and no child element: only XML comments are kept, and anything else
    /// marks the entry bad.
    /// </summary>
    public class Bundle
    {
        /// <summary>
        /// Set while reading whenever an attribute or child is rejected, an exception is caught or
        /// VerifyRequirements fails; only Clear resets it to false.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Text of each XML comment child after FormatComment, in document order.
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<String>();



        /// <summary>
        /// A null node gives a cleared, empty object without reading anything; the DeepClone
        /// methods build their copies this way.
        /// </summary>
        public Bundle (XmlNode node)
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

            XmlCommentList.Clear();
        }


        /// <summary>
        /// Returns a freshly cleared Bundle. Comments and IsBadEntry are not carried over, so the
        /// result holds no data from this instance.
        /// </summary>
        public Bundle DeepClone()
        {
            return new Bundle(null);
        }

        /// <summary>
        /// Node_Ns.Key becomes the element prefix and Node_Ns.Value its namespace URI; the element
        /// gets no attributes and no children.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            return WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
        }


        /// <summary>
        /// node must be an element. XmlNode.Attributes is null for other node types, and the
        /// foreach would then throw outside any try block.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Since Bundle accepts no attribute names, every attribute ends up logged as unknown
            // and flags the entry.
            foreach (XmlAttribute attrNode in node.Attributes)
            {
                try
                {
                    attrNode.Name.Trim_NS();

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrNode.Name, attrNode.Value, node.Name);
                }
                catch (Exception ex)
                {
                    // A failure on one attribute is logged and the loop goes on to the next, so
                    // one bad attribute does not stop the rest from being read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // XmlNode.Name is "#comment" for comment nodes. Text, CDATA and, when
                    // whitespace is preserved, whitespace nodes (such as "#text" or "#whitespace")
                    // fall to default and flag the entry.
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            // Runs after every attribute and child has been processed, so the check sees the final
            // state of the object.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Enforces nothing and returns true.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }


    /// <summary>
    /// Namespace constants for the 2018 bundle schema. The fields are public, static and writable.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/2018/bundle";
        /// <summary>
        /// Static field initializers run in textual order, so uri must stay declared above this
        /// line or ToUpper would run on null. URI is computed once and does not follow later
        /// changes to uri.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "b4";
    }



    /// <summary>
    /// Holds up to 128 TargetDeviceFamily entries read from child elements. A child that reads as
    /// bad is still stored here; only this object's flag and a bad-value log record it.
    /// </summary>
    public class Dependencies
    {
        public bool IsBadEntry;


        public List<String> XmlCommentList { get; set; } = new List<String>();



        /// <summary>
        /// Private, so entries arrive only through ReadInXmlNodeData or DeepClone.
        /// </summary>
        List<TargetDeviceFamily> TargetDeviceFamilyList = new List<TargetDeviceFamily>();

        public Dependencies(XmlNode node)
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

            XmlCommentList.Clear();

            TargetDeviceFamilyList.Clear();
        }


        /// <summary>
        /// Copies each TargetDeviceFamily through its own DeepClone, keeping list order. Comments
        /// and IsBadEntry are not copied, so the clone starts with both cleared.
        /// </summary>
        public Dependencies DeepClone()
        {
            Dependencies retVal = new Dependencies(null);

            foreach( TargetDeviceFamily n in this.TargetDeviceFamilyList)
            {
                retVal.TargetDeviceFamilyList.Add(n.DeepClone());
            }

            return retVal;
        }

        /// <summary>
        /// Each entry becomes a child named "TargetDeviceFamily" in the same namespace as this
        /// element, in list order.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode newNode_Dependencies = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            foreach ( TargetDeviceFamily n in this.TargetDeviceFamilyList )
            {
                XmlNode newNode_TargetDeviceFamily = n.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "TargetDeviceFamily", Node_Ns);
                newNode_Dependencies.AppendChild(newNode_TargetDeviceFamily);
            }


            return newNode_Dependencies;
        }


        /// <summary>
        /// Reads child nodes only; attributes on this element are not visited.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;

                        case "TargetDeviceFamily":
                            TargetDeviceFamily n = new TargetDeviceFamily(childNode);
                            // The bad child is logged with its inner XML but still falls through
                            // to be stored.
                            if (n.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }

                            // The count is checked before adding, so at most 128 are kept. The
                            // 128th child is added at Count 127; the 129th sees Count 128 and is
                            // logged as too many instead.
                            if (TargetDeviceFamilyList.Count < 128)
                            {
                                TargetDeviceFamilyList.Add(n);
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childNode.Name);
                            }

                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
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
        /// Returns false only when more than 128 entries are held; an empty element passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (128 < TargetDeviceFamilyList.Count)
            {
                return false;
            }

            return true;
        }
    }



    /// <summary>
    /// One target platform entry. All three attributes are required by VerifyRequirements, and each
    /// passes through a validating setter before it is stored.
    /// </summary>
    public class TargetDeviceFamily
    {
        public bool IsBadEntry;


        public List<String> XmlCommentList { get; set; } = new List<String>();


        #region "Name"


        private string _Name = null;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // A value the validator rejects is ignored and the previous value stays. Null is
                // always accepted and clears the field. ReadInXmlNodeData detects a rejection by
                // comparing the stored value with the input.
                if ((value == null) || (value.Validate_AsciiIdentifier_String()))
                {
                    _Name = value;
                }
            }
        }


        #endregion



        #region "MinVersion"


        private string _MinVersion = null;
        public string MinVersion
        {
            get
            {
                return _MinVersion;
            }
            set
            {
                // MinVersion and MaxVersionTested both use the Validate_VersionQuad_String rule.
                if ((value == null) || (value.Validate_VersionQuad_String()))
                {
                    _MinVersion = value;
                }
            }
        }


        #endregion



        #region "MaxVersionTested"


        private string _MaxVersionTested = null;
        public string MaxVersionTested
        {
            get
            {
                return _MaxVersionTested;
            }
            set
            {
                if ((value == null) || (value.Validate_VersionQuad_String()))
                {
                    _MaxVersionTested = value;
                }
            }
        }


        #endregion



        public TargetDeviceFamily(XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }


        /// <summary>
        /// Writes the backing fields directly and bypasses the setters, so clearing never depends
        /// on validation.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();


            _Name = null;

            _MinVersion = null;

            _MaxVersionTested = null;
        }


        /// <summary>
        /// Values are copied through the setters. They already passed validation when first stored,
        /// so they are accepted again. Comments and the flag are not copied.
        /// </summary>
        public TargetDeviceFamily DeepClone()
        {
            TargetDeviceFamily retVal = new TargetDeviceFamily(null);


            if (_Name != null)
            {
                retVal.Name = (string)_Name.Clone();
            }


            if (_MinVersion != null)
            {
                retVal.MinVersion = (string)_MinVersion.Clone();
            }


            if (_MaxVersionTested != null)
            {
                retVal.MaxVersionTested = (string)_MaxVersionTested.Clone();
            }

            return retVal;
        }

        /// <summary>
        /// Attributes are created without a namespace and only for non-null values, in the order
        /// Name, MinVersion, MaxVersionTested.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode newNode_TargetDeviceFamily = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (Name != null)
            {
                XmlAttribute newAttr_Name = WriteManifestDoc.CreateAttribute("Name");
                newAttr_Name.Value = Name;
                newNode_TargetDeviceFamily.Attributes.Append(newAttr_Name);
            }


            if (MinVersion != null)
            {
                XmlAttribute newAttr_MinVersion = WriteManifestDoc.CreateAttribute("MinVersion");
                newAttr_MinVersion.Value = MinVersion;
                newNode_TargetDeviceFamily.Attributes.Append(newAttr_MinVersion);
            }


            if (MaxVersionTested != null)
            {
                XmlAttribute newAttr_MaxVersionTested = WriteManifestDoc.CreateAttribute("MaxVersionTested");
                newAttr_MaxVersionTested.Value = MaxVersionTested;
                newNode_TargetDeviceFamily.Attributes.Append(newAttr_MaxVersionTested);
            }


            return newNode_TargetDeviceFamily;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrNode in node.Attributes)
            {
                try
                {
                    switch (attrNode.Name.Trim_NS())
                    {
                        case "Name":
                            {
                                // If the validator rejects the text, _Name stays null after Clear,
                                // attrNode.Value.Equals(null) is false, and the entry is flagged.
                                // Nothing is logged here; VerifyRequirements later reports the
                                // value as missing.
                                Name = attrNode.Value;
                                if (!attrNode.Value.Equals(Name))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        case "MinVersion":
                            {
                                MinVersion = attrNode.Value;
                                if (!attrNode.Value.Equals(MinVersion))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        case "MaxVersionTested":
                            {
                                MaxVersionTested = attrNode.Value;
                                if (!attrNode.Value.Equals(MaxVersionTested))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrNode.Name, attrNode.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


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
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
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
        /// All three must be present and accepted, since a rejected value leaves its field null. A
        /// failure logs "Missing Requirements." with the node's inner text.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((Name == null)
              || (MinVersion == null)
              || (MaxVersionTested == null))
            {
                return false;
            }

            return true;
        }
    }



    /// <summary>
    /// The identity triple of Name, Publisher and Version, each validated by its setter and all
    /// three required.
    /// </summary>
    public class Identity
    {
        public bool IsBadEntry;


        public List<String> XmlCommentList { get; set; } = new List<String>();


        #region "Name"


        /// <summary>
        /// The backing fields are public, so code that assigns _Name, _Publisher or _Version
        /// directly skips validation.
        /// </summary>
        public string _Name = null;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if ((value == null) || (value.Validate_PackageName_String()))
                {
                    _Name = value;
                }
            }
        }


        #endregion



        #region "Publisher"


        public string _Publisher = null;
        public string Publisher
        {
            get
            {
                return _Publisher;
            }
            set
            {
                if ((value == null) || (value.Validate_Publisher_2010_v2_String()))
                {
                    _Publisher = value;
                }
            }
        }


        #endregion



        #region "Version"


        public string _Version = null;
        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                if ((value == null) || (value.Validate_VersionQuad_String()))
                {
                    _Version = value;
                }
            }
        }


        #endregion



        public Identity (XmlNode node)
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

            XmlCommentList.Clear();


            _Name = null;

            _Publisher = null;

            _Version = null;
        }


        /// <summary>
        /// Copies through the validating setters; comments and IsBadEntry are not copied.
        /// </summary>
        public Identity DeepClone()
        {
            Identity retVal = new Identity(null);


            if (_Name != null)
            {
                retVal.Name = (string)_Name.Clone();
            }


            if (_Publisher != null)
            {
                retVal.Publisher = (string)_Publisher.Clone();
            }


            if (_Version != null)
            {
                retVal.Version = (string)_Version.Clone();
            }

            return retVal;
        }

        /// <summary>
        /// Only non-null values are written, as attributes without a namespace, in the order Name,
        /// Publisher, Version.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode newNode_Identity = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (Name != null)
            {
                XmlAttribute newAttr_Name = WriteManifestDoc.CreateAttribute("Name");
                newAttr_Name.Value = Name;
                newNode_Identity.Attributes.Append(newAttr_Name);
            }


            if (Publisher != null)
            {
                XmlAttribute newAttr_Publisher = WriteManifestDoc.CreateAttribute("Publisher");
                newAttr_Publisher.Value = Publisher;
                newNode_Identity.Attributes.Append(newAttr_Publisher);
            }


            if (Version != null)
            {
                XmlAttribute newAttr_Version = WriteManifestDoc.CreateAttribute("Version");
                newAttr_Version.Value = Version;
                newNode_Identity.Attributes.Append(newAttr_Version);
            }


            return newNode_Identity;
        }


        /// <summary>
        /// Reads attributes only. Child nodes, including comments, are never visited, so
        /// XmlCommentList stays empty after reading.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrNode in node.Attributes)
            {
                try
                {
                    switch (attrNode.Name.Trim_NS())
                    {
                        case "Name":
                            {
                                Name = attrNode.Value;
                                // A mismatch means the setter rejected the value, as in
                                // TargetDeviceFamily; the missing value is then reported by
                                // VerifyRequirements.
                                if (!attrNode.Value.Equals(Name))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        case "Publisher":
                            {
                                Publisher = attrNode.Value;
                                if (!attrNode.Value.Equals(Publisher))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        case "Version":
                            {
                                Version = attrNode.Value;
                                if (!attrNode.Value.Equals(Version))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrNode.Name, attrNode.Value, node.Name);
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
        /// Fails if any of the three is null, either because the attribute was absent or because
        /// its value was rejected.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((Name == null)
              || (Publisher == null)
              || (Version == null))
            {
                return false;
            }

            return true;
        }
    }
}
