/*
 * Parses and rebuilds a desktop2 FirewallRules element: an Executable attribute plus Rule
 * children, each modelled by FirewallRules_Rule with validated string fields. The parent's reader
 * builds one FirewallRules_Rule per Rule child, and that constructor parses the child and sets its
 * own IsBadEntry. The parent keeps only clean rules, at most 1000. In both classes, setters drop
 * values the validators reject, the readers detect this by reading the property back, and every
 * problem sets IsBadEntry and logs an event without stopping. CreateNode writes the Executable,
 * then each kept rule's node, then the stored comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop2
{
    public class FirewallRules
    {
        /// <summary>
        /// Turns true on any problem in this element or in a Rule child that fails. Only Clear
        /// resets it.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Stores an executable in string form
        /// </summary>
        private string _Executable;

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string Executable
        {
            get
            {
                return _Executable;
            }
            set
            {
                // Null is always accepted so Clear can empty the field. Other strings are stored
                // only if Validate_ExecutableAnyCase_String accepts them. A rejection leaves the
                // old value in place without any error.
                if ((value == null) || (GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value)))
                {
                    _Executable = value;
                }
            }
        }

        /// <summary>
        /// Internal Xml Comments
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<String>();

        /// <summary>
        /// Manifest Element Descendent List
        /// </summary>
        public List<FirewallRules_Rule> FirewallRules_RuleList { get; set; } = new List<FirewallRules_Rule>();

        /// <summary>
        /// A null node gives an empty object, which DeepClone uses. A real node is parsed right
        /// after Clear.
        /// </summary>
        public FirewallRules(XmlNode node) //constructor
        {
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
            // Clear also empties the rule list, so a cleared object writes no Rule children.
            IsBadEntry = false;
            XmlCommentList.Clear();

            Executable = null;
            FirewallRules_RuleList.Clear();
        }

        /// <summary>
        /// Returns a deepclone for this object
        /// </summary>
        public FirewallRules DeepClone()
        {
            // The new instance is built from a null node, so its list starts empty before the
            // copied rules are added.
            var newobj = new FirewallRules(null);

            // Only the Executable and the rules are copied. The clone's comment list stays empty
            // and its IsBadEntry is false.
            if (_Executable != null){ newobj.Executable = (string)_Executable.Clone(); }
            // Each rule is cloned through its own DeepClone, so the two lists share no rule
            // objects and editing one does not affect the other.
            foreach (var item in FirewallRules_RuleList){ newobj.FirewallRules_RuleList.Add(item.DeepClone()); }

            return newobj;
        }

        /// <summary>
        /// Creates a new XmlNode for this object.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Gets the desktop2 namespace entry from the shared collection, adding it with prefix
            // desktop2 if absent. Each child rule repeats this lookup and finds the entry already
            // present.
            var nsu_desktop2 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsu_desktop2 == null)
            {
                NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
                nsu_desktop2 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The entry's Key and Value supply the prefix and namespace URI. The element is
            // returned unattached for the caller to place.
            var aNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsu_desktop2.Key, "FirewallRules", nsu_desktop2.Value);

            if (this.Executable != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("Executable");
                xmlAtt.Value = this.Executable;
                aNode.Attributes.Append(xmlAtt);
            }

            // Rule nodes are appended in list order, and the same document and namespace
            // collection are passed down so all children share them.
            if (this.FirewallRules_RuleList != null)
            {
                foreach (var item in this.FirewallRules_RuleList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    aNode.AppendChild(childNode);
                }
            }

            // Comments are appended after every Rule. Comments that sat between rules in the
            // source therefore come back grouped at the end.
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
            // Each attribute is processed in its own try block, so one exception does not skip the
            // rest.
            foreach (XmlAttribute xAtt in node.Attributes)
            {
                try
                {
                    // Unlike the rule-level switch, this branch compares the name after Trim_NS.
                    if (GeneralTypes.Statics.Trim_NS(xAtt.Name) == "Executable")
                    {
                        // If the validator rejects the value, Executable keeps its null from
                        // Clear. The comparison below then logs a bad value, and
                        // VerifyRequirements later logs a second, missing-requirements event.
                        Executable = xAtt.Value;
                        if (!xAtt.Value.Equals(Executable))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                        }
                    }
                    else
                    {
                        // Any attribute other than Executable is logged and dropped, so it is not
                        // written back.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xAtt.Name, xAtt.Value, node.Name);
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // Child nodes are dispatched by their name after Trim_NS. Only comments and Rule
            // elements are accepted.
            foreach (XmlNode xNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xNode.Name))
                    {
                        case "#comment":
                            {
                                //store comment data for this element
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(xNode.InnerText));
                                break;
                            }
                        case "Rule":
                            {
                                // The rule's constructor parses the child completely and logs its
                                // own problems, so a bad rule produces the rule's events plus the
                                // BadValue event below.
                                var rv = new FirewallRules_Rule(xNode);
                                // A bad rule is logged and discarded. A clean rule is added only
                                // while the list holds fewer than 1000, so the 1001st clean rule
                                // is refused with a Too many entries event and the list never
                                // exceeds 1000 through parsing.
                                if (rv.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xNode.Name, xNode.InnerText);
                                }
                                else
                                { if (FirewallRules_RuleList.Count < 1000) { FirewallRules_RuleList.Add(rv); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xNode.Name, "Too many entries"); } }
                                break;
                            }
                        // Any other child, including a #text node for text content, is reported as
                        // an unknown element and skipped.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xNode.Name);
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

            // Runs once after all attributes and children are read, so it judges the final
            // Executable and rule count.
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
            // A missing Executable or more than 1000 rules fails the check. An element with no
            // Rule children at all still passes.
            if ((this.Executable == null) || (this.FirewallRules_RuleList.Count > 1000)) { return false; }
            return true;
        }

    }

    /// <summary>
    /// Holds one Rule child of FirewallRules as seven optional strings, each guarded by its own
    /// validator. Parsing, validation by read-back, cloning and writing follow the same steps as
    /// the parent class, with Direction and IPProtocol required.
    /// </summary>
    public class FirewallRules_Rule
    {
        /// <summary>
        /// Becomes true on any attribute, child or requirement problem. The parent checks it right
        /// after construction to decide whether to keep the rule.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Stores a string in string form
        /// </summary>
        private string _Direction;

        /// <summary>
        /// Stores a string in string form
        /// </summary>
        private string _IPProtocol;

        /// <summary>
        /// Stores a string in string form
        /// </summary>
        private string _Profile;

        /// <summary>
        /// Stores a port in string form
        /// </summary>
        private string _LocalPortMin;

        /// <summary>
        /// Stores a port in string form
        /// </summary>
        private string _LocalPortMax;

        /// <summary>
        /// Stores a port in string form
        /// </summary>
        private string _RemotePortMin;

        /// <summary>
        /// Stores a port in string form
        /// </summary>
        private string _RemotePortMax;

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                // Accepts null or a string approved by Validate_FirewallRuleDirection_String.
                // Other values are dropped without notice, leaving the earlier value.
                if ((value == null) || (Statics.Validate_FirewallRuleDirection_String(value)))
                {
                    _Direction = value;
                }
            }
        }

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string IPProtocol
        {
            get
            {
                return _IPProtocol;
            }
            set
            {
                // Same guard pattern as Direction, using the IP protocol validator.
                if ((value == null) || (Statics.Validate_FirewallRuleIPProtocol_String(value)))
                {
                    _IPProtocol = value;
                }
            }
        }

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string Profile
        {
            get
            {
                return _Profile;
            }
            set
            {
                if ((value == null) || (Statics.Validate_FirewallRuleProfile_String(value)))
                {
                    _Profile = value;
                }
            }
        }

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string LocalPortMin
        {
            get
            {
                return _LocalPortMin;
            }
            set
            {
                // All four port properties share Validate_FirewallRulePort_String, and each value
                // is checked alone, without reference to the others.
                if ((value == null) || (Statics.Validate_FirewallRulePort_String(value)))
                {
                    _LocalPortMin = value;
                }
            }
        }

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string LocalPortMax
        {
            get
            {
                return _LocalPortMax;
            }
            set
            {
                if ((value == null) || (Statics.Validate_FirewallRulePort_String(value)))
                {
                    _LocalPortMax = value;
                }
            }
        }

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string RemotePortMin
        {
            get
            {
                return _RemotePortMin;
            }
            set
            {
                if ((value == null) || (Statics.Validate_FirewallRulePort_String(value)))
                {
                    _RemotePortMin = value;
                }
            }
        }

        /// <summary>
        /// Manifest Element Attribute
        /// </summary>
        public string RemotePortMax
        {
            get
            {
                return _RemotePortMax;
            }
            set
            {
                if ((value == null) || (Statics.Validate_FirewallRulePort_String(value)))
                {
                    _RemotePortMax = value;
                }
            }
        }

        /// <summary>
        /// Internal Xml Comments
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<String>();

        /// <summary>
        /// A null node yields an all-null rule, as DeepClone needs. A real node is parsed after
        /// Clear.
        /// </summary>
        public FirewallRules_Rule(XmlNode node) //constructor
        {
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
            // Every string field is set to null through its setter, which always accepts null.
            IsBadEntry = false;
            XmlCommentList.Clear();

            Direction = null;
            IPProtocol = null;
            Profile = null;
            LocalPortMin = null;
            LocalPortMax = null;
            RemotePortMin = null;
            RemotePortMax = null;
        }

        /// <summary>
        /// Returns a deepclone for this object
        /// </summary>
        public FirewallRules_Rule DeepClone()
        {
            // A null node skips parsing, so the copy starts empty and only the non-null fields are
            // filled below.
            var newobj = new FirewallRules_Rule(null);

            // Only the seven attribute strings are copied. The clone's comments are empty and its
            // IsBadEntry is false.
            if (_Direction != null){ newobj.Direction = (string)_Direction.Clone(); }
            if (_IPProtocol != null){ newobj.IPProtocol = (string)_IPProtocol.Clone(); }
            if (_Profile != null){ newobj.Profile = (string)_Profile.Clone(); }
            if (_LocalPortMin != null){ newobj.LocalPortMin = (string)_LocalPortMin.Clone(); }
            if (_LocalPortMax != null){ newobj.LocalPortMax = (string)_LocalPortMax.Clone(); }
            if (_RemotePortMin != null){ newobj.RemotePortMin = (string)_RemotePortMin.Clone(); }
            if (_RemotePortMax != null){ newobj.RemotePortMax = (string)_RemotePortMax.Clone(); }

            return newobj;
        }

        /// <summary>
        /// Creates a new XmlNode for this object.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The rule registers or reuses the same desktop2 namespace entry as its parent, so
            // both elements share one prefix.
            var nsu_desktop2 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsu_desktop2 == null)
            {
                NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
                nsu_desktop2 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The element is named Rule under the desktop2 prefix and returned for the parent to
            // append.
            var aNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsu_desktop2.Key, "Rule", nsu_desktop2.Value);

            if (this.Direction != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("Direction");
                xmlAtt.Value = this.Direction;
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.IPProtocol != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("IPProtocol");
                // Calling ToString on a string returns the same text, so the stored value is
                // written unchanged.
                xmlAtt.Value = this.IPProtocol.ToString();
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.Profile != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("Profile");
                xmlAtt.Value = this.Profile;
                aNode.Attributes.Append(xmlAtt);
            }

            // Each port bound is written only when set, so a rule with no ports has only the
            // attributes that were given.
            if (this.LocalPortMin != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("LocalPortMin");
                xmlAtt.Value = this.LocalPortMin;
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.LocalPortMax != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("LocalPortMax");
                xmlAtt.Value = this.LocalPortMax;
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.RemotePortMin != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("RemotePortMin");
                xmlAtt.Value = this.RemotePortMin;
                aNode.Attributes.Append(xmlAtt);
            }

            if (this.RemotePortMax != null)
            {
                var xmlAtt = WriteManifestDoc.CreateAttribute("RemotePortMax");
                xmlAtt.Value = this.RemotePortMax;
                aNode.Attributes.Append(xmlAtt);
            }


            // Comments are appended after the attributes, in the order they were read.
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
            // One try block per attribute means an exception is logged and the remaining
            // attributes are still applied.
            foreach (XmlAttribute xAtt in node.Attributes)
            {
                try
                {
                    // Names are compared after Trim_NS, so a prefixed attribute may still match
                    // one of the cases below.
                    switch (GeneralTypes.Statics.Trim_NS(xAtt.Name))
                    {
                        case "Direction":
                            {
                                // Example: a Direction the validator rejects is not stored. The
                                // read-back differs and logs a bad value, and because Direction
                                // stays null, VerifyRequirements also fails.
                                Direction = xAtt.Value;
                                if (!xAtt.Value.Equals(Direction))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        case "IPProtocol":
                            {
                                IPProtocol = xAtt.Value;
                                if (!xAtt.Value.Equals(IPProtocol))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        case "Profile":
                            {
                                Profile = xAtt.Value;
                                if (!xAtt.Value.Equals(Profile))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        case "LocalPortMin":
                            {
                                // The same assign-then-compare check applies to each port bound. A
                                // rejected port leaves that field null, but no requirement covers
                                // ports, so only the bad-value event marks the rule.
                                LocalPortMin = xAtt.Value;
                                if (!xAtt.Value.Equals(LocalPortMin))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        case "LocalPortMax":
                            {
                                LocalPortMax = xAtt.Value;
                                if (!xAtt.Value.Equals(LocalPortMax))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        case "RemotePortMin":
                            {
                                RemotePortMin = xAtt.Value;
                                if (!xAtt.Value.Equals(RemotePortMin))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        case "RemotePortMax":
                            {
                                RemotePortMax = xAtt.Value;
                                if (!xAtt.Value.Equals(RemotePortMax))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xAtt.Name, xAtt.Value);
                                }
                                break;
                            }
                        // Unknown attributes mark the rule bad. The parent then drops the whole
                        // rule, not just the attribute.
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
            // A Rule may contain only comments. Any other child marks the rule bad and causes the
            // parent to discard it.
            foreach (XmlNode xNode in node.ChildNodes)
            {
                try
                {
                    // This compares the raw node name, without Trim_NS, against #comment.
                    if (xNode.Name == "#comment")
                    {
                        //store comment data for this element
                        XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(xNode.InnerText));
                    }
                    else
                    {
                        // Non-comment children, including text content, are logged as unknown
                        // elements.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xNode.Name);
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Checked after all attributes are applied, so a rejected Direction or IPProtocol is
            // reported here as well as in its bad-value event.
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
            // Direction and IPProtocol are required. Profile and all four port bounds may be
            // absent.
            if ((this.Direction == null) || (this.IPProtocol == null)) { return false; }
            return true;
        }

    }

}
