/*
 * Holds one PropertyList entry, a Property name paired with a Value string, and converts it
 * between an XmlNode and this object. Property accepts only the names allowed by Desktop3 Statics,
 * and Value accepts only strings that pass the non-empty check. Both setters discard input they
 * refuse. Parsing compares each attribute with what the setter kept, stores comment children, logs
 * anything else, and raises IsBadEntry. PropertyLists builds these entries from its children and
 * drops any that come back flagged.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    /*
     *  <desktop3:PropertyLists>
     *      <desktop3:PropertyList Property="fullDetails" Value="prop:System.PKey1;System.FileName;System.Title"/>
     *      <desktop3:PropertyList Property="previewDetails" Value="prop:System.PKey1;prop:System.Title;prop:System.Thumbnail"/>
     *  </desktop3:PropertyLists>
     */
    public class PropertyList
    {
        /// <summary>
        /// The parent PropertyLists reads this after construction to decide whether to keep the
        /// entry.
        /// </summary>
        public bool                 IsBadEntry;
        private string              _Property;
        private string              _Value;

        public string               Property
        {
            get { return _Property; }
            // Only "fullDetails" or "previewDetails" pass, and the match is case-sensitive. For
            // example, "FullDetails" or "summary" is ignored and the old value stays.
            set
            {
                if (value == null || Statics.Validate_Property_String(value))
                    _Property = value;
            }
        }

        public string               Value
        {
            get { return _Value; }
            // A value that fails the non-empty check is ignored. Null is always stored, which is
            // how Clear resets it.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _Value = value;
            }
        }

        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        //  Constructor

        public PropertyList(XmlNode node)
        {
            // Clear runs before parsing so both setters start from null; a null node gives an
            // empty entry.
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        //  Clear

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            Property = null;
            Value = null;
        }

        //  Deep Clone

        public PropertyList DeepClone()
        {
            // Only Property and Value are copied, and they pass through the setters again. The
            // copy has no comments and IsBadEntry false.
            PropertyList destination = new PropertyList(null);

            if (_Property != null)
                destination.Property = (string)_Property.Clone();

            if (_Value != null)
                destination.Value = (string)_Value.Clone();

            return destination;
        }

        //  Has CLSID

        public bool HasClsidReference(string clsid)
        {
            // No Clsid here;
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            // No Clsid here;
            return false;
        }

        //  Create Xml Node

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The desktop3 prefix is taken from the shared list. If it is missing, the URI is
            // added as "desktop3" and looked up once more.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode entryNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "PropertyList", nameSpace.Value);

            // Each attribute is written only when its property is non-null, and without a
            // namespace, so it is unprefixed.
            if (Property != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Property");
                attribute.Value = Property;
                entryNode.Attributes.Append(attribute);
            }

            if (Value != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Value");
                attribute.Value = Value;
                entryNode.Attributes.Append(attribute);
            }

            if (XmlCommentList != null)
            {
                foreach (var line in XmlCommentList)
                {
                    var comment = WriteManifestDoc.CreateComment(line);
                    entryNode.AppendChild(comment);
                }
            }

            return entryNode;
        }

        //  Read In Xml Node Data

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute is wrapped in its own try block, so one exception is logged and the
            // remaining attributes are still read.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name)
                    {
                        case "Property":
                            Property = attribute.Value;
                            // Example: Property="summary" is refused, Property stays null, and
                            // "summary".Equals(null) is false, so the bad value is logged.
                            if (!attribute.Value.Equals(Property))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "Value":
                            Value = attribute.Value;
                            // A value refused by the non-empty check leaves Value null, so this
                            // mismatch flags the entry.
                            if (!attribute.Value.Equals(Value))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            // Unknown attributes mark the entry bad and are not kept for writing.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode Childnode in node.ChildNodes)
            {
                try
                {
                    // Comment children are kept after FormatComment. Every other child is logged
                    // as an unknown element.
                    if (Childnode.Name == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(Childnode.InnerText));
                        continue;
                    }

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Childnode.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // This runs after all attributes are read. Property and Value must both hold accepted
            // values, or the entry is flagged.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (Property == null)
                return false;
            if (Value == null)
                return false;

            return true;
        }

    }
}
