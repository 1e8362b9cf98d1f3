/*
 * Models the desktop9 ExtensionHandler manifest element as two validated strings, Type and Clsid,
 * which can be read from an XmlNode, copied, checked against a class id and written back. The
 * constructor calls Clear and then, given a node, ReadInXmlNodeData. That method fills the
 * properties through their validating setters, keeps comments, logs problems and sets IsBadEntry.
 * CreateNode goes the other way: on first use it registers the desktop9 namespace in the
 * NameSpaces list passed in, then emits an element with whichever of the two attributes are
 * non-null. DeclareNameSpace supplies the uri and prefix that both directions use.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;



namespace RepackageMsix.IPackage.Desktop9
{
    public static class DeclareNameSpace
    {
        /// <summary>
        /// Matched by exact string in NameSpaceDefinitions.FindByUrl when the element is written.
        /// </summary>
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9";
        /// <summary>
        /// Static fields initialize in declaration order, so uri is already set when ToUpper runs
        /// on it.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop9";
    }

    public class ExtensionHandler
    {
        /// <summary>
        /// Set while parsing by a rejected value, an unknown attribute, an exception or a missing
        /// requirement; only Clear sets it back to false.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Type;
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                // Null always passes so Clear can reset the field. A non-null value that fails
                // Validate_ExtensionHandlerType_String is dropped silently and the old value
                // stays, which ReadInXmlNodeData detects by reading the property back.
                if ((value == null) || (Statics.Validate_ExtensionHandlerType_String(value)))
                {
                    _Type = value;
                }
            }
        }
        private string _Clsid;
        public string Clsid
        {
            get
            {
                return _Clsid;
            }
            set
            {
                // Same rule as Type, using Validate_ExtensionHandlerClsid_String.
                if ((value == null) || (Statics.Validate_ExtensionHandlerClsid_String(value)))
                {
                    _Clsid = value;
                }
            }
        }



        public ExtensionHandler(XmlNode node)
        {
            // Clear runs first, so every instance starts with nulls, an empty comment list and
            // IsBadEntry false. This includes the empty one DeepClone builds from a null node.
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
            Type = null;
            Clsid = null;

            return;
        }
        public ExtensionHandler DeepClone()
        {
            // A null node skips parsing, so no log events are raised; the copied values then pass
            // through the setters and are validated again.
            ExtensionHandler MyClone = new ExtensionHandler(null);
            if (_Type != null)
            {
                MyClone.Type = (string)_Type.Clone();
            }
            if (_Clsid != null)
            {
                MyClone.Clsid = (string)_Clsid.Clone();
            }
            return MyClone;
        }

        /// <summary>
        /// Compares case-insensitively by lowering both sides, so a stored "ABC" matches a query of
        /// "abc" and returns true.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (Clsid.ToLower().Equals(clsid.ToLower()))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Always false, whatever clsid is passed.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the desktop9 entry by uri; when it is absent, registers it under the
            // desktop9 prefix and looks it up again, so later writers find the same entry.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element takes the prefix and uri of the found entry (ns.Key and ns.Value); the
            // attributes below are created without a namespace.
            XmlNode CreatedNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ExtensionHandler", ns.Value);
            if (Type != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Type");
                attribute.Value = Type;
                CreatedNode.Attributes.Append(attribute);
            }
            if (Clsid != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Clsid");
                attribute.Value = Clsid;
                CreatedNode.Attributes.Append(attribute);
            }
            return CreatedNode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute has its own try block, so an exception on one is logged and marks the
            // entry bad while the remaining attributes are still read.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Type":
                            {
                                // If the setter rejects the value, Type stays null from Clear, and
                                // null is unequal to the attribute text. So a Type value refused
                                // by the validator is logged as a bad value instead of being
                                // stored.
                                Type = attribute.Value;
                                if (!attribute.Value.Equals(Type))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;

                        case "Clsid":
                            {
                                Clsid = attribute.Value;
                                if (!attribute.Value.Equals(Clsid))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;

                        // Any attribute other than Type and Clsid is logged as unknown and marks
                        // the entry bad.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            }
                            break;
                    }
                }

                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            }
                            break;
                        // Significant whitespace between children is ignored.
                        case "#significant-whitespace":
                            {

                            }
                            break;
                        // Unknown child elements are logged but, unlike unknown attributes, do not
                        // set IsBadEntry.
                        default:
                            {
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            }
                            break;
                    }
                }
                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            // Runs after all attributes are read, so an element missing Type or Clsid, or one
            // whose value was rejected, is reported here as well.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        /// <summary>
        /// Both attributes are required; a rejected value counts as missing because the setter left
        /// it null.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((Type == null) || (Clsid == null))
            {
                return false;
            }
            return true;
        }

    }

}
