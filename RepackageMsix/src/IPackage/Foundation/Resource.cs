/*
 * Resource models a Resource element with a Language attribute, the uap-qualified DXFeatureLevel
 * and Scale attributes, and comment children. Reading matches each attribute on the name returned
 * by Trim_NS. An unrecognised attribute, any child that is not a comment, or an exception marks
 * IsBadEntry and writes an event to the log. The Uap_Scale setter quietly rejects values that fail
 * Validate_Scale_All_String, and the reader detects this by comparing the stored value with the
 * raw attribute. Writing creates an element with no namespace URI, writes Language unqualified,
 * and qualifies the uap attributes, registering the uap namespace in the shared NameSpaces list
 * when it is first needed.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    public class Resource
    {
        /// <summary>
        /// Set during reading on an unknown attribute or child, on a rejected Scale value, or on an
        /// exception.
        /// </summary>
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public string? Uap_DXFeatureLevel { get; set; }
        public string? Language { get; set; }
        /// <summary>
        /// The backing field for Uap_Scale. It changes only through the validating setter.
        /// </summary>
        private string? _Uap_Scale;
        public string? Uap_Scale
        {
            get
            {
                return _Uap_Scale;
            }
            set
            {
                // A non-null value that fails validation is ignored and the previous value stays,
                // so the setter never throws for bad input.
                if ((value == null) || GeneralTypes.Statics.Validate_Scale_All_String(value))
                {
                    _Uap_Scale = value;
                }
            }
        }

        public Resource(XmlNode node)
        {
            Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Reset ALL values to the current default.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Uap_DXFeatureLevel = null;
            Language = null;
            // Null always passes the setter check, so Clear really does reset the scale.
            Uap_Scale = null;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The element is created without a namespace URI, matching Resources.CreateNode.
            XmlNode returnNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, @"Resource", null);
            if (Language != null)
            {
                var newAttribute = WriteManifestDoc.CreateAttribute("Language");
                newAttribute.Value = this.Language;
                returnNode.Attributes.Append(newAttribute);
            }
            if (Uap_DXFeatureLevel != null)
            {
                // Looks up the uap URI and registers it under "uap" if it is missing, so the
                // attribute receives a prefix that is declared in the shared list.
                NameSpace? internalType = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri);
                if (null == internalType)
                {
                    NameSpaceDefinitions.AddToList("uap", Uap.DeclareNameSpace.uri);
                    internalType = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri);
                }
                // Produces a qualified attribute, for example uap:DXFeatureLevel.
                var newAttribute = WriteManifestDoc.CreateAttribute(internalType.Key, "DXFeatureLevel", internalType.Value);
                newAttribute.Value = this.Uap_DXFeatureLevel;
                returnNode.Attributes.Append(newAttribute);
            }
            if (Uap_Scale != null)
            {
                // Repeats the lookup. If the DXFeatureLevel branch already registered the URI,
                // this finds that entry and adds no second one.
                NameSpace? internalType = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri);
                if (null == internalType)
                {
                    NameSpaceDefinitions.AddToList("uap", Uap.DeclareNameSpace.uri);
                    internalType = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri);
                }
                var newAttribute = WriteManifestDoc.CreateAttribute(internalType.Key, "Scale", internalType.Value);
                newAttribute.Value = this.Uap_Scale;
                returnNode.Attributes.Append(newAttribute);
            }

            return returnNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    //attributes on Resource
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case @"DXFeatureLevel":
                            {
                                Uap_DXFeatureLevel = attribute.Value;
                                break;
                            }
                        case @"Language":
                            {
                                Language = attribute.Value;
                                break;
                            }
                        case @"Scale":
                            {
                                Uap_Scale = attribute.Value;
                                // Detects a value the setter rejected. On a fresh Resource, an
                                // invalid value leaves Uap_Scale null, so
                                // attribute.Value.Equals(null) is false and the entry is flagged
                                // and logged as a bad value.
                                if (!attribute.Value.Equals(Uap_Scale))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                                break;
                            }
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode ChildNode in node.ChildNodes)
            {
                try
                {
                    // Only comment children are allowed. Any other child node, including text,
                    // marks the entry bad.
                    if (GeneralTypes.Statics.Trim_NS(ChildNode.Name) == @"#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(ChildNode.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, ChildNode.Name);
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
        private bool VerifyRequirements()
        {
            //0..n
            return true;
        }
    }
}
