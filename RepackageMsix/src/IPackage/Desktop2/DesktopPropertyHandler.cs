/*
 * Models one DesktopPropertyHandler manifest element: a Clsid plus four optional boolean flags.
 * The constructor clears the object and, given a node, parses its attributes and child comments.
 * Every rejected value, unknown attribute, non-comment child, exception or missing Clsid sets
 * IsBadEntry and logs an event while parsing continues. CreateNode writes the element back under
 * the desktop2 namespace, with only the non-null attributes followed by the saved comments.
 * DeepClone copies the attribute values into an instance created from a null node.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop2
{
    public class DesktopPropertyHandler
    {
        /// <summary>
        /// Only ever raised during parsing; Clear is the only place that lowers it again.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Stores a GUID in string form
        /// </summary>
        private string _Clsid;

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string Clsid
        {
            get
            {
                return _Clsid;
            }
            set
            {
                // The setter accepts null or a string that Validate_GUID_String approves. Any
                // other value is ignored without error and the old value is kept, so callers must
                // read the property back to learn whether an assignment took effect.
                if ((value == null) || (GeneralTypes.Statics.Validate_GUID_String(value)))
                {
                    _Clsid = value;
                }
            }
        }

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public bool? ManualSafeSave { get; set; } = null;

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public bool? EnableShareDenyNone { get; set; } = null;

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public bool? EnableShareDenyWrite { get; set; } = null;

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public bool? NoOplock { get; set; } = null;

        /// <summary>
        /// Internal Xml Comments
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<String>();

        public DesktopPropertyHandler(XmlNode node) //constructor
        {
            // Clearing first gives the same empty starting state whether or not a node is
            // supplied. DeepClone relies on the null case.
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Clears the object to its default state.
        /// </summary>
        public void Clear()
        {
            // A cleared instance reports no earlier failures.
            IsBadEntry = false;
            XmlCommentList.Clear();

            // Null passes the setter without validation, so this always empties the Clsid.
            Clsid = null;
            ManualSafeSave = null;
            EnableShareDenyNone = null;
            EnableShareDenyWrite = null;
            NoOplock = null;
        }

        /// <summary>
        /// Returns a deepclone for this object
        /// </summary>
        public DesktopPropertyHandler DeepClone()
        {
            // Passing null skips ReadInXmlNodeData, giving a blank object to populate.
            var newobj = new DesktopPropertyHandler(null);

            // Only attribute values carry over. Comments are not copied, and the clone's
            // IsBadEntry is false.
            if (_Clsid != null){ newobj.Clsid = (string)_Clsid.Clone(); }

            // bool? values copy by assignment, so clone and source never share state.
            newobj.ManualSafeSave = ManualSafeSave;
            newobj.EnableShareDenyNone = EnableShareDenyNone;
            newobj.EnableShareDenyWrite = EnableShareDenyWrite;
            newobj.NoOplock = NoOplock;

            return newobj;
        }

        /// <summary>
        /// Determines if the element has the specified Clsid REFERENCE.  This method returns false for elements that contain a CLSID definition attribute.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            // The argument must be non-null, or ToLower throws. An entry with no Clsid matches
            // nothing. The match ignores case.
            if (Clsid == null) { return false; }
            if (Clsid.ToLower().Equals(clsid.ToLower())) { return true; }
            return false;
        }

        /// <summary>
        /// Determines if the element has the specified Clsid DEFINITION.  This method returns false for elements that contain a CLSID REFERENCE attribute.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            // The clsid argument is ignored, and the result is false for every input.
            return false;
        }

        /// <summary>
        /// Creates a new XmlNode for this object.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the desktop2 URI in the shared namespace collection, registering it as
            // desktop2 on first use, so repeated calls add only one declaration.
            var nsu_desktop2 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsu_desktop2 == null)
            {
                NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
                nsu_desktop2 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The entry's Key and Value are the prefix and namespace URI of the new element, which
            // is returned unattached.
            var aNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsu_desktop2.Key, "DesktopPropertyHandler", nsu_desktop2.Value);

            if (this.Clsid != null)
            {
                // Attributes carry no namespace and are emitted only for non-null members.
                var xmlAtt = WriteManifestDoc.CreateAttribute("Clsid");
                xmlAtt.Value = this.Clsid;
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.ManualSafeSave != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("ManualSafeSave");
                // The lowered text is true or false, matching the XML boolean form instead of
                // .NET's capitalised True or False.
                xmlAtt.Value = this.ManualSafeSave.ToString().ToLower();
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.EnableShareDenyNone != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("EnableShareDenyNone");
                xmlAtt.Value = this.EnableShareDenyNone.ToString().ToLower();
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.EnableShareDenyWrite != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("EnableShareDenyWrite");
                xmlAtt.Value = this.EnableShareDenyWrite.ToString().ToLower();
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.NoOplock != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("NoOplock");
                xmlAtt.Value = this.NoOplock.ToString().ToLower();
                aNode.Attributes.Append(xmlAtt);
            }


            // Comments are appended after the attributes, keeping the order in which they were
            // read.
            if (this.XmlCommentList != null)
            {
                foreach (var comment in this.XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(comment);
                    aNode.AppendChild(commentNode);
                }
            }

            return aNode;
        }

        /// <summary>
        /// This method will populate this node based off an XmlNode
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // One try per attribute isolates failures, so the remaining attributes are still read
            // after an exception.
            foreach (XmlAttribute xAtt in node.Attributes)
            {
                try
                {
                    // The comparison uses the raw attribute name, so any namespace-prefixed
                    // attribute counts as unknown.
                    switch (xAtt.Name)
                    {
                        case "Clsid":
                            {
                                // A value the validator rejects leaves Clsid null. The read-back
                                // then differs and logs a bad value, and VerifyRequirements adds a
                                // missing-requirements event afterwards.
                                Clsid = xAtt.Value;
                                if (!xAtt.Value.Equals(Clsid))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        case "ManualSafeSave":
                            {
                                // An exception thrown while converting is caught below and marks
                                // the entry bad; otherwise the result is stored unchanged.
                                ManualSafeSave = GeneralTypes.Statics.Convert_To_Boolean(xAtt.Value);
                                break;
                            }
                        case "EnableShareDenyNone":
                            {
                                EnableShareDenyNone = GeneralTypes.Statics.Convert_To_Boolean(xAtt.Value);
                                break;
                            }
                        case "EnableShareDenyWrite":
                            {
                                EnableShareDenyWrite = GeneralTypes.Statics.Convert_To_Boolean(xAtt.Value);
                                break;
                            }
                        case "NoOplock":
                            {
                                NoOplock = GeneralTypes.Statics.Convert_To_Boolean(xAtt.Value);
                                break;
                            }
                        // Unknown attributes are discarded after logging, so they do not
                        // round-trip through CreateNode.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xAtt.Name, xAtt.Value, node.Name);
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // Any child other than a comment, including a #text node for plain text content, flags
            // the entry.
            foreach (XmlNode xNode in node.ChildNodes)
            {
                try
                {
                    if (GeneralTypes.Statics.Trim_NS(xNode.Name) == "#comment")
                    {
                        //store comment data for this element
                        XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(xNode.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xNode.Name, xNode.InnerXml);
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // This check runs after every attribute has been applied, so only the final state
            // counts.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }


        /// <summary>
        /// Returns True if the Element meets the requirements for assimilation, False if foreign.
        /// </summary>
        private bool VerifyRequirements()
        {
            // A Clsid is required, and the flags are optional.
            if (this.Clsid == null) { return false; }
            return true;
        }

    }

}
