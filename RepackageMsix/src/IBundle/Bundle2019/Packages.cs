/*
 * Models the Packages and Resources parts of the 2019 bundle manifest, following the same read,
 * clone and write cycle as the 2018 classes. Packages reads Package child elements into a private
 * list, capped at 10000, and requires at least one. Resources reads an optional Default boolean
 * and up to 200 Resource children. Unlike the other containers, Resources drops any child that
 * reads as bad. Each Resource validates its Language, Scale and DxFeatureLevel attributes through
 * setters, and the parent learns of a rejection only through the child's IsBadEntry flag.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using PsfJson;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IBundle.Bundle2019
{
    /// <summary>
    /// Container for 1 to 10000 Package entries. A Package that reads as bad is logged but still
    /// stored.
    /// </summary>
    public class Packages
    {
        public bool IsBadEntry;

        public List<String> XmlCommentList { get; set; } = new List<String>();





        /// <summary>
        /// Private, so entries arrive only through ReadInXmlNodeData or DeepClone.
        /// </summary>
        List<Package> PackageList = new List<Package>();


        public Packages(XmlNode node)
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

            PackageList.Clear();
        }


        /// <summary>
        /// Each Package is copied through its own DeepClone, keeping list order; comments and
        /// IsBadEntry are not copied.
        /// </summary>
        public Packages DeepClone()
        {
            Packages retVal = new Packages(null);

            foreach( Package n in this.PackageList)
            {
                retVal.PackageList.Add(n.DeepClone());
            }

            return retVal;
        }

        /// <summary>
        /// Every Package is written as a child named "Package" in the same namespace as this
        /// element.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode newNode_Packages = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);


            foreach ( Package n in this.PackageList)
            {
                XmlNode newNode_Package = n.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
                newNode_Packages.AppendChild(newNode_Package);
            }


            return newNode_Packages;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            // No attributes


            foreach (XmlNode childNode in node.ChildNodes)
            {
                // A failure on one child is logged and reading continues with the next child.
                try
                {
                    // Whitespace or text nodes, named "#whitespace" or "#text" by XmlNode, reach
                    // default and flag the entry.
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;

                        case "Package":
                            Package n = new Package(childNode);
                            if (n.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }

                            // The count is checked before adding, so the 10000th Package is added
                            // at Count 9999 and the 10001st is logged as too many.
                            if (PackageList.Count < 10000)
                            {
                                PackageList.Add(n);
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
        /// An empty Packages element fails here and is logged as "Missing Requirements."
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((PackageList.Count < 1)
              || (10000 < PackageList.Count))
            {
                return false;
            }

            return true;
        }
    }



    /// <summary>
    /// One resource entry. Its three attributes are all optional, since VerifyRequirements enforces
    /// nothing.
    /// </summary>
    public class Resource
    {
        public bool IsBadEntry;


        public List<String> XmlCommentList { get; set; } = new List<String>();


        #region "Language"



        private string _Language = null;
        public string Language
        {
            get
            {
                return _Language;
            }
            set
            {
                // A rejected value is ignored and the old value kept; null always clears. Language
                // and DXFeatureLevel only need to pass Validate_NonEmpty_String.
                if ((value == null) || (value.Validate_NonEmpty_String()))
                {
                    _Language = value;
                }
            }
        }


        #endregion



        #region "Scale"



        private string _Scale = null;
        public string Scale
        {
            get
            {
                return _Scale;
            }
            set
            {
                // Scale has its own validator, Validate_Scale_All_String, unlike the other two
                // attributes.
                if ((value == null) || (value.Validate_Scale_All_String()))
                {
                    _Scale = value;
                }
            }
        }


        #endregion



        #region "DxFeatureLevel"



        private string _DxFeatureLevel = null;
        public string DXFeatureLevel
        {
            get
            {
                return _DxFeatureLevel;
            }
            set
            {
                if ((value == null) || (value.Validate_NonEmpty_String()))
                {
                    _DxFeatureLevel = value;
                }
            }
        }


        #endregion



        public Resource (XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }



        /// <summary>
        /// Resets the backing fields directly, bypassing the setters.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();


            _Language = null;

            _Scale = null;

            _DxFeatureLevel = null;
        }


        /// <summary>
        /// Copies through the setters; comments and IsBadEntry are not copied.
        /// </summary>
        public Resource DeepClone()
        {
            Resource retVal = new Resource(null);


            if (_Language != null)
            {
                retVal.Language = (string)_Language.Clone();
            }


            if (_Scale != null)
            {
                retVal.Scale = (string)_Scale.Clone();
            }


            if (_DxFeatureLevel != null)
            {
                retVal.DXFeatureLevel = (string)_DxFeatureLevel.Clone();
            }

            return retVal;
        }

        /// <summary>
        /// Only non-null values are written, as attributes without a namespace, in the order
        /// Language, Scale, DxFeatureLevel.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode newNode_Resource = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (Language != null)
            {
                XmlAttribute newAttr_Language = WriteManifestDoc.CreateAttribute("Language");
                newAttr_Language.Value = Language;
                newNode_Resource.Attributes.Append(newAttr_Language);
            }


            if (Scale != null)
            {
                XmlAttribute newAttr_Scale = WriteManifestDoc.CreateAttribute("Scale");
                newAttr_Scale.Value = Scale;
                newNode_Resource.Attributes.Append(newAttr_Scale);
            }


            if (DXFeatureLevel != null)
            {
                // The property is spelled DXFeatureLevel, but the attribute is written and read as
                // "DxFeatureLevel".
                XmlAttribute newAttr_DXFeatureLevel = WriteManifestDoc.CreateAttribute("DxFeatureLevel");
                newAttr_DXFeatureLevel.Value = DXFeatureLevel;
                newNode_Resource.Attributes.Append(newAttr_DXFeatureLevel);
            }


            return newNode_Resource;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrNode in node.Attributes)
            {
                try
                {
                    switch (attrNode.Name.Trim_NS())
                    {
                        case "Language":
                            {
                                Language = attrNode.Value;
                                // A mismatch means the setter rejected the value. This flags the
                                // entry, and the parent Resources then drops the whole Resource.
                                if (!attrNode.Value.Equals(Language))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        case "Scale":
                            {
                                Scale = attrNode.Value;
                                if (!attrNode.Value.Equals(Scale))
                                {
                                    IsBadEntry = true;
                                }
                            }
                            break;

                        case "DxFeatureLevel":
                            {
                                DXFeatureLevel = attrNode.Value;
                                if (!attrNode.Value.Equals(DXFeatureLevel))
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
        /// Enforces nothing and returns true.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }



    /// <summary>
    /// Container for up to 200 Resource entries plus an optional Default flag.
    /// </summary>
    public class Resources
    {
        public bool IsBadEntry;


        public List<String> XmlCommentList { get; set; } = new List<String>();



        #region "Default"


        /// <summary>
        /// Null means the attribute was absent or could not be parsed; CreateNode then omits it.
        /// </summary>
        public bool? Default { get; set; } = null;


        #endregion



        /// <summary>
        /// Public and settable, unlike the list in Packages, so callers can replace or change
        /// entries without any count check.
        /// </summary>
        public List<Resource> ResourceList { get; set; } = new List<Resource>();


        public Resources(XmlNode node)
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

            Default = null;

            ResourceList.Clear();
        }


        public Resources DeepClone()
        {
            Resources retVal = new Resources(null);


            // bool? is a value type, so plain assignment copies it.
            retVal.Default = this.Default;



            foreach (Resource n in this.ResourceList)
            {
                retVal.ResourceList.Add(n.DeepClone());
            }

            return retVal;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode newNode_Resources = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (Default != null)
            {
                XmlAttribute newAttr_Default = WriteManifestDoc.CreateAttribute("Default");
                // XmlConvert writes the value as "true" or "false".
                newAttr_Default.Value = XmlConvert.ToString(Default.Value);
                newNode_Resources.Attributes.Append(newAttr_Default);
            }

            foreach (Resource n in this.ResourceList)
            {
                XmlNode newNode_Resource = n.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resource", Node_Ns);
                newNode_Resources.AppendChild(newNode_Resource);
            }


            return newNode_Resources;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrNode in node.Attributes)
            {
                try
                {
                    switch (attrNode.Name.Trim_NS())
                    {
                        case "Default":
                            {
                                try
                                {
                                    // Convert.ToBoolean accepts "true" or "false" in any case,
                                    // with surrounding whitespace. Values such as "1", "0" or
                                    // "yes" throw FormatException.
                                    bool val = Convert.ToBoolean(attrNode.Value);
                                    Default = val;
                                }
                                catch
                                {
                                    // An unparseable value leaves Default null without flagging
                                    // the entry or logging anything.
                                    Default = null;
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

                        case "Resource":
                            Resource n = new Resource(childNode);
                            if (n.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                // This break leaves the switch before the list is touched, so a
                                // bad Resource is logged and discarded rather than stored.
                                break;
                            }

                            // Counted before adding: the 200th valid Resource is added at Count
                            // 199, and the 201st is logged as too many. Dropped bad entries do not
                            // count toward the limit.
                            if (ResourceList.Count < 200)
                            {
                                ResourceList.Add(n);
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
        /// Enforces nothing, so an empty Resources element passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }


}
