/*
 * Holds one uap2 Url entry whose value may come either from a Value attribute or from the
 * element's text. It remembers which form the value came from so that CreateNode writes it back
 * the same way. Values go through a setter that validates with
 * Validate_WebAccountProviderUrl_String and silently keeps the old value on rejection, which the
 * reader detects by comparing the stored value with the source afterwards. The CLSID queries exist
 * so that a parent list can ask each Url, and they always answer false.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap10;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap2
{

    // https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-uap2url
    public class Url
    {
        public bool IsBadEntry = false;
        /// <summary>
        /// Null means no value was read, true means the value is written as a Value attribute, and
        /// false means it is written as element text. While the flag is null, CreateNode writes an
        /// empty element even if Value is set.
        /// </summary>
        private  bool? _ValueAsParameter = null;
        private string _Value;
        public string Value
        {
            get
            {
                return _Value;
            }
            // Null is always stored. Other values are stored only when the validator accepts them;
            // otherwise the previous value stays.
            set
            {
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_WebAccountProviderUrl_String(value))
                {
                    _Value = value;
                }
            }
        }

        /// <summary>
        /// This is a #comment that was found in the xml. This will be written to a file
        /// </summary>
        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        public Url(XmlNode node)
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
            
            _ValueAsParameter = null;
            Value = null;
        }

        /// <summary>
        /// The clone receives the stored value and its form flag directly, without passing through
        /// the setter. Comments and IsBadEntry are not copied.
        /// </summary>
        public Url DeepClone()
        {
            Url c = new Url(null);
           
            if (_Value != null)
            {
                c._Value = (string)_Value.Clone();
            }

            c._Value = _Value;
            c._ValueAsParameter = _ValueAsParameter;
            return c;
        }
        /// <summary>
        /// Both CLSID queries always return false, so a Url never counts as a CLSID reference or
        /// definition when ManagedUrls searches its list.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            // There is no way that the ClsidString would be returned here.
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            // This is not the right place to discoved the CLSID.
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap2", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Url", ns.Value);

            NameSpace nameSpace10 = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
            if (nameSpace10 == null)
            {
                NameSpaceDefinitions.AddToList("uap10", global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
                nameSpace10 = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
            }

            // A value read from a Value attribute set the flag to true and is written back as an
            // attribute. A value read from element text set it to false and is written back as
            // inner text.
            if (_ValueAsParameter == true && Value!= null)
            {
                XmlAttribute newXA_Value = WriteManifestDoc.CreateAttribute("Value");
                newXA_Value.Value = Value;
                xmlNode.Attributes.Append(newXA_Value);
            }
            else if (_ValueAsParameter == false && Value != null)
            {
                xmlNode.InnerText = Value;
            }

            return xmlNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {

                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "Value":
                            Value = attribute.Value;
                            // On rejection, the break skips setting the flag and Value stays null,
                            // so the element-text fallback below then runs as well.
                            if (attribute.Value.Equals(Value) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            _ValueAsParameter = true;
                            break;

                        // Any attribute other than Value is logged and flags the entry, but
                        // reading continues.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                    continue;
                }
            }



            // Element text is used only when no valid Value attribute was read. InnerText gives the
            // unescaped text of the element.
            if (Value == null)
            {
                Value = node.InnerText;
                // Uses the same store-then-compare check as the attribute. If the text is
                // rejected, the entry is flagged and Value stays null, yet the form is still set
                // to text, so CreateNode writes nothing inside the element.
                if (node.InnerText.Equals(Value) == false)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node.Name, node.InnerText);
                    
                }
                _ValueAsParameter = false;
            }

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;

                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }



        /// <summary>
        /// Always true, so an element without any accepted value is not flagged by this check.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
