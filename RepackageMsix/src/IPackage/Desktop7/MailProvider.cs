/*
 * Models a MailProvider manifest element carrying four attributes: a display name, a description
 * and two DLL file names. Each attribute is validated in its property setter. An invalid value is
 * silently dropped, and the reader flags it by checking whether the property now equals the raw
 * attribute. All four are required, so a missing or rejected attribute fails VerifyRequirements
 * after reading. CreateNode writes each set attribute under the desktop7 namespace, then the
 * stored comments. The two CLSID queries answer false for any input.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using static RepackageMsix.RepackageMsix;

namespace RepackageMsix.IPackage.Desktop7
{
    public class MailProvider 
    {
        public bool IsBadEntry = false;

        private string _Name;
        /// <summary>
        /// Trims the value first and turns an all-whitespace value into null. It then stores null
        /// directly, or stores a non-null value only when Validate_DisplayName_String accepts it; a
        /// rejected value leaves the previous name.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != null)
                {
                    string read = value.Trim();
                    if (read.Length == 0) read = null;
                    value = read;
                }
                if (value == null)
                {
                    _Name = value;
                    return;
                }
                if (value.Validate_DisplayName_String())
                {
                    _Name = value;
                    return;
                }
            }
        }

        private string _Description;
        /// <summary>
        /// Checked with Validate_Description_String. A non-null value that fails is ignored and the
        /// old value stays.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                if (value == null)
                {
                    _Description = value;
                    return;
                }
                if (value.Validate_Description_String())
                {
                    _Description = value;
                    return;
                }
            }
        }

        private string _SimpleMapiLibrary;
        /// <summary>
        /// Holds a DLL file name checked by Validate_DllFile_String. Rejected input leaves the old
        /// value.
        /// </summary>
        public string SimpleMapiLibrary
        {
            get { return _SimpleMapiLibrary; }
            set
            {
                if (value == null)
                {
                    _SimpleMapiLibrary = value;
                    return;
                }
                if (value.Validate_DllFile_String())
                {
                    _SimpleMapiLibrary = value;
                    return;
                }
            }
        }

        private string _ExtendedMapiLibrary;
        /// <summary>
        /// Uses the same DLL file check as SimpleMapiLibrary.
        /// </summary>
        public string ExtendedMapiLibrary
        {
            get { return _ExtendedMapiLibrary; }
            set
            {
                if (value == null)
                {
                    _ExtendedMapiLibrary = value;
                    return;
                }
                if (value.Validate_DllFile_String())
                {
                    _ExtendedMapiLibrary = value;
                    return;
                }
            }
        }


        public List<string> XmlCommentList { get; set; } = new List<string>() ;
     
        public MailProvider(XmlNode node)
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
            // Null skips the trim and is stored directly, so after Clear all four fields are null.
            Name = null;
            Description = null;
            SimpleMapiLibrary = null;
            ExtendedMapiLibrary = null;
        }

        public MailProvider DeepClone()
        {
            // The copy receives the four strings through the setters. Comments and IsBadEntry are
            // not copied.
            MailProvider var = new MailProvider(null);

            if (_Name != null)
            {
                var.Name = (string)_Name.Clone();
            }
            if (_Description != null)
            {
                var.Description = (string)_Description.Clone();
            }
            if (_SimpleMapiLibrary != null)
            {
                var.SimpleMapiLibrary = (string)_SimpleMapiLibrary.Clone();
            }
            if (_ExtendedMapiLibrary != null)
            {
                var.ExtendedMapiLibrary = (string)_ExtendedMapiLibrary.Clone();
            }

            return var;
        }

        /// <summary>
        /// Returns false for any CLSID, since no field of this class holds one.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }

        /// <summary>
        /// Also returns false for any input.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds or registers the desktop7 prefix so the element is created in that namespace.
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode elem = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "MailProvider", NS.Value);

            //Add Attributes to Node

            if (Name != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Name");
                a.Value = Name;
                elem.Attributes.Append(a);
            }
            if (Description != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Description");
                a.Value = Description;
                elem.Attributes.Append(a);
            }
            if (SimpleMapiLibrary != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("SimpleMapiLibrary");
                a.Value = SimpleMapiLibrary;
                elem.Attributes.Append(a);
            }
            if (ExtendedMapiLibrary != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("ExtendedMapiLibrary");
                a.Value = ExtendedMapiLibrary;
                elem.Attributes.Append(a);
            }

            //Add Comments to Node
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment c = WriteManifestDoc.CreateComment(item);
                    elem.AppendChild(c);
                }
            }


            return elem;
        }

      
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attr = attribute.Name.Trim_NS();
                    switch (attr)
                    {
                        case "Name":
                            Name = attribute.Value;
                            // Because the setter trims, padded input counts as rejected. For
                            // example, " Mail " is stored as "Mail", which differs from the raw
                            // attribute, so the entry is flagged even though the name was kept.
                            if (!attribute.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);

                            }
                            break;
                        case "Description":
                            Description = attribute.Value;
                            if (!attribute.Value.Equals(Description))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);

                            }
                            break;
                        case "SimpleMapiLibrary":
                            SimpleMapiLibrary = attribute.Value;
                            if (!attribute.Value.Equals(SimpleMapiLibrary))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);

                            }
                            break;
                        case "ExtendedMapiLibrary":
                            ExtendedMapiLibrary = attribute.Value;
                            if (!attribute.Value.Equals(ExtendedMapiLibrary))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);

                            }
                            break;
                        // Any attribute outside the four known names flags the entry.
                        default:
                            IsBadEntry = true;
                            DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            // Only comments are expected as children. Other children are reported without flagging
            // the entry.
            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (childnode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
                            break;
                        default:
                            DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// Clear has set every field to null, and a well-formed element cannot repeat an attribute.
        /// So a missing attribute or one whose value was rejected leaves its property null and
        /// fails this check.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Name == null || Description == null || SimpleMapiLibrary == null || ExtendedMapiLibrary == null)
            {
                return false;
            }
            return true;

        }
    }
}
