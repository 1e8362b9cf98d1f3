/*
 * Reads, checks, copies and rewrites four app package manifest elements: the com4 Verb and its
 * container Verbs, and the com3 SurrogateServer and ServiceServer. Every class follows the same
 * path: its constructor calls Clear, and when given a node, ReadInXmlNodeData pushes each
 * attribute through a validating property setter and sorts each child node through a switch,
 * collecting comments and nested entries. A refused value, an unknown attribute, a caught
 * exception or a failed VerifyRequirements check sets the public IsBadEntry flag, and each
 * container drops children whose flag is set and marks itself bad instead. CreateNode goes the
 * other way, looking up by URI the namespace it needs in the shared NameSpaces list and adding it
 * when absent, then emitting attributes, child elements and finally comments. DeepClone rebuilds
 * an object through the same setters, so every copied value is checked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    using global::RepackageMsix.IPackage.GeneralTypes;

    /// <summary>
    /// Holds one com4 Verb element. All four attributes are required: VerifyRequirements fails if
    /// any is null, so a node missing one, or carrying one the setter refuses, ends up with
    /// IsBadEntry set and is left out by Verbs.
    /// </summary>
    public class Verb
    {
        /// <summary>
        /// Backing fields keep the last value a setter accepted. A refused value leaves the field
        /// as it was, which after Clear means null; ReadInXmlNodeData relies on that to spot
        /// rejected input by comparing the stored value with the raw attribute text.
        /// </summary>
        private string _Id;
        private string _DisplayName;
        private string _AppendMenuFlag;
        private string _OleVerbFlag;

        /// <summary>
        /// optional XML comment list
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string> { };

        /// <summary>
        /// Set by ReadInXmlNodeData for any problem found while reading and reset only by Clear;
        /// Verbs reads it to decide whether this entry is kept.
        /// </summary>
        public bool IsBadEntry;

        #region XML_Element_Details

        /// <summary>
        /// Required XML attribute for element
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set
            {
                // Null is accepted without validation so Clear can reset the field. A non-null
                // value that Statics.Validate_VerbIndexCom_String refuses is dropped without an
                // exception and the old value stays.
                if ((value == null) || Statics.Validate_VerbIndexCom_String(value))
                {
                    _Id = value;
                }
            }
        }

        /// <summary>
        /// Required XML attribute for element
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // DisplayName is trimmed before validation, and a blank result becomes null. For
                // example "  Open  " is stored as "Open" if the validator accepts it, and "   " is
                // stored as null; since ReadInXmlNodeData compares the raw attribute with the
                // stored value, both cases mark the entry bad even though no validator refused
                // them.
                string tmpValue = value;
                if (tmpValue != null)
                {
                    tmpValue = tmpValue.Trim();
                    if (tmpValue.Length == 0)
                        tmpValue = null;
                }

                if ((tmpValue == null) || Statics.Validate_DisplayName_String(tmpValue))
                {
                    _DisplayName = tmpValue;
                }
            }
        }

        /// <summary>
        /// Required XML attribute for element
        /// </summary>
        public string AppendMenuFlag
        {
            get { return _AppendMenuFlag; }
            set
            {
                if ((value == null) || Statics.Validate_AppendMenuCom_String(value))
                {
                    _AppendMenuFlag = value;
                }
            }
        }

        /// <summary>
        /// Required XML attribute for element
        /// </summary>
        public string OleVerbFlag
        {
            get { return _OleVerbFlag; }
            set
            {
                if ((value == null) || Statics.Validate_OleVerbCom_String(value))
                {
                    _OleVerbFlag = value;
                }
            }
        }
        #endregion XML_Element_Details

        /// <summary>
        /// With a null node the result is an empty Verb, which is how DeepClone starts; with a
        /// node, reading happens inside the constructor, so callers check IsBadEntry right after
        /// construction.
        /// </summary>
        public Verb(XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets the flag, the comments and all four attributes. The attributes go through their
        /// setters, which always accept null, so every field ends up null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            this.Id = null;
            this.DisplayName = null;
            this.AppendMenuFlag = null;
            this.OleVerbFlag = null;
        }

        /// <summary>
        /// Builds the copy from an empty Verb and assigns each non-null attribute through its
        /// setter, so values are checked again; a DisplayName that was already trimmed is unchanged
        /// by the second trim.
        /// </summary>
        public Verb DeepClone()
        {
            Verb output = new Verb(null);

            if (_Id != null)
            {
                // String.Clone returns the same instance rather than a new string; sharing it is
                // harmless because strings are immutable.
                output.Id = (string)_Id.Clone();
            }
            if (_DisplayName != null)
            {
                output.DisplayName = (string)_DisplayName.Clone();
            }
            if (_AppendMenuFlag != null)
            {
                output.AppendMenuFlag = (string)_AppendMenuFlag.Clone();
            }
            if (_OleVerbFlag != null)
            {
                output.OleVerbFlag = (string)_OleVerbFlag.Clone();
            }

            return output;
        }

        /// <summary>
        /// Builds a detached com4 Verb element in WriteManifestDoc that the caller must append.
        /// Only non-null attributes are written, so an object that failed VerifyRequirements still
        /// produces an element, just with attributes missing.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the com4 namespace by URI; if it is absent it is added under the prefix
            // "com4" and searched again, so NS comes from the shared list either way and later
            // elements reuse that entry.
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // XmlDocument.CreateNode takes the prefix, local name and namespace URI in that order,
            // so NS.Key supplies the prefix and NS.Value the URI.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "Verb", NS.Value);

            if (Id != null)
            {
                // Attributes are created without a namespace, so they are written unqualified on
                // the com4 element.
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Id");
                attrib.Value = Id;
                node.Attributes.Append(attrib);
            }

            if (DisplayName != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("DisplayName");
                attrib.Value = DisplayName;
                node.Attributes.Append(attrib);
            }

            if (AppendMenuFlag != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("AppendMenuFlag");
                attrib.Value = AppendMenuFlag;
                node.Attributes.Append(attrib);
            }

            if (OleVerbFlag != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("OleVerbFlag");
                attrib.Value = OleVerbFlag;
                node.Attributes.Append(attrib);
            }

            // Comments are appended as children after all attributes; ReadInXmlNodeData collects
            // them wherever they sat, so after a round trip they appear together inside the
            // element.
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlNode subElement = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(subElement);
                }
            }

            return node;
        }

        /// <summary>
        /// Fills this object from a parsed node in three passes: attributes, child nodes, then the
        /// required-attribute check. Each attribute and each child is handled inside its own try,
        /// so one failure is logged and flagged but the rest are still read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // Attribute names are matched after passing through Statics.Trim_NS; a name
                    // that matches none of the four cases falls to default and marks the entry
                    // bad.
                    switch (Statics.Trim_NS(attribute.Name))
                    {
                        case "Id":
                            this.Id = attribute.Value;
                            // Detects a refused value by comparing what was stored with the raw
                            // text. If the validator refuses "abc", Id stays null and
                            // "abc".Equals(null) is false, so the entry is flagged and the value
                            // logged.
                            if (attribute.Value.Equals(this.Id) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "DisplayName":
                            // For DisplayName this check also trips on values the setter only
                            // trimmed, since " Open" is stored as "Open".
                            this.DisplayName = attribute.Value;
                            if (attribute.Value.Equals(this.DisplayName) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "AppendMenuFlag":
                            this.AppendMenuFlag = attribute.Value;
                            if (attribute.Value.Equals(this.AppendMenuFlag) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "OleVerbFlag":
                            this.OleVerbFlag = attribute.Value;
                            if (attribute.Value.Equals(this.OleVerbFlag) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // An exception here is logged with the node name and flags the entry, then the
                    // loop continues with the next attribute.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    // Only comments are kept from the children; their text passes through
                    // StaticClass.FormatComment before being stored for CreateNode to write back.
                    if (Statics.Trim_NS(subNode.Name) == "#comment")
                    {
                        XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(subNode.InnerText));
                    }
                    else
                    {
                        // Any other child node is logged as unknown but does not set IsBadEntry,
                        // so a Verb whose only problem is such a child is still kept by Verbs, and
                        // the child is not written back by CreateNode.
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after all attributes are read, so it sees the final stored values; a missing
            // attribute and a refused one both leave a null field and fail here, so a refused
            // value is logged by both checks.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// True only when all four attributes hold a value; IsBadEntry is not consulted, so an
        /// unknown attribute alone does not fail this test.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Id == null ||
                this.DisplayName == null ||
                this.AppendMenuFlag == null ||
                this.OleVerbFlag == null)
            {
                return (false);
            }

            return (true);
        }
    }

    /// <summary>
    /// Container for com4 Verb entries. It accepts no attributes, keeps comment children, and keeps
    /// only Verb children that read without problems, up to 1000 of them; an empty Verbs element
    /// passes.
    /// </summary>
    public class Verbs
    {
        /// <summary>
        /// optional XML comment list
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string> { };
        /// <summary>
        /// VerbList has a public setter, so callers may replace it; CreateNode writes whatever list
        /// it holds at the time.
        /// </summary>
        public List<Verb> VerbList { get; set; } = new List<Verb> { };

        public bool IsBadEntry;

        /// <summary>
        /// A null node gives an empty container, as DeepClone uses; otherwise the node is read
        /// during construction.
        /// </summary>
        public Verbs(XmlNode node)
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
            // Clear assigns a new list rather than emptying the old one, so a reference a caller
            // took earlier from VerbList keeps its entries.
            VerbList = new List<Verb>();
        }

        /// <summary>
        /// Copies each Verb with Verb.DeepClone, so the copy shares no Verb objects with this one
        /// and editing a cloned Verb leaves the original unchanged.
        /// </summary>
        public Verbs DeepClone()
        {
            Verbs output = new Verbs(null);

            foreach (Verb localVerb in this.VerbList)
            {
                output.VerbList.Add(localVerb.DeepClone());
            }

            return output;
        }

        /// <summary>
        /// Writes a com4 Verbs element whose children are the Verb elements in list order followed
        /// by the stored comments; each Verb resolves the same com4 namespace entry from
        /// NameSpaceDefinitions.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "Verbs", NS.Value);

            foreach (Verb localVerb in VerbList)
            {
                // Verb.CreateNode returns a detached node, so it is appended here to become part
                // of the tree.
                XmlNode subElement = localVerb.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(subElement);
            }

            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlNode subElement = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(subElement);
                }
            }

            return node;
        }

        /// <summary>
        /// Reads the node in the same attributes-then-children order as Verb, each item in its own
        /// try so one failure does not stop the rest.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Verbs has no attributes
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    Statics.Trim_NS(attribute.Name);
                    // Every attribute found flags the container and is logged as unknown.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (Statics.Trim_NS(subNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        case "Verb":
                            {
                                // The child is parsed by constructing a Verb from it; the Verb
                                // logs its own problems and reports them through IsBadEntry.
                                Verb newVerbElement = new Verb(subNode);
                                // A bad Verb is not added; the container is flagged instead and
                                // the child's inner XML is logged, so one faulty Verb marks the
                                // whole Verbs entry bad.
                                if (newVerbElement.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                                }
                                else
                                {
                                    // Caps the list at 1000. With 1000 Verbs already stored the
                                    // count test fails, so the 1001st and every later good Verb is
                                    // refused and logged as too many entries.
                                    if (VerbList.Count < 1000)
                                    {
                                        VerbList.Add(newVerbElement);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, "Too many entries");
                                    }
                                }
                            }
                            break;
                        default:
                            // Unknown child elements are logged but do not flag the container.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Accepts any list of at most 1000 entries, including an empty one.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.VerbList.Count > 1000)
            {
                return (false);
            }

            return (true);
        }
    }
}

namespace RepackageMsix.IPackage.Com3
{
    using global::RepackageMsix.IPackage.GeneralTypes;

    /// <summary>
    /// Holds a com3 SurrogateServer element: five optional attributes plus Class children parsed as
    /// Com.SurrogateClass. None of the attributes is required; VerifyRequirements only bounds the
    /// number of classes.
    /// </summary>
    public class SurrogateServer
    {
        private string _CustomSurrogateExecutable;
        private string _DisplayName;
        private string _LaunchAndActivationPermission;
        private string _AppId;
        private string _SystemSurrogate;

        /// <summary>
        /// optional XML comment list
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string> { };

        /// <summary>
        /// Classes holds the element's accepted Class children in document order; a child is added
        /// only if it read without problems.
        /// </summary>
        public List<global::RepackageMsix.IPackage.Com.SurrogateClass> Classes { get; set; } = new List<global::RepackageMsix.IPackage.Com.SurrogateClass> { };

        public bool IsBadEntry;

        #region XML_Element_Details

        /// <summary>
        /// optional XML attribute for element
        /// </summary>
        public string CustomSurrogateExecutable
        {
            get { return _CustomSurrogateExecutable; }
            set
            {
                // Each setter in this class accepts null for reset and stores a non-null value
                // only if its Statics validator accepts it; otherwise the old value is kept.
                if ((value == null) || Statics.Validate_ExecutableAnyCase_String(value))
                {
                    _CustomSurrogateExecutable = value;
                }
            }
        }

        /// <summary>
        /// optional XML attribute for element
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // Same trimming and blank-to-null rule as Verb.DisplayName, so surrounding spaces
                // in the manifest value mark the entry bad when read.
                string tmpValue = value;
                if (tmpValue != null)
                {
                    tmpValue = tmpValue.Trim();
                    if (tmpValue.Length == 0)
                        tmpValue = null;
                }

                if ((tmpValue == null) || Statics.Validate_DisplayName_String(tmpValue))
                {
                    _DisplayName = tmpValue;
                }
            }
        }

        /// <summary>
        /// optional XML attribute for element
        /// </summary>
        public string LaunchAndActivationPermission
        {
            get { return _LaunchAndActivationPermission; }
            set
            {
                if ((value == null) || Statics.Validate_PermissionsCom_String(value))
                {
                    _LaunchAndActivationPermission = value;
                }
            }
        }

        /// <summary>
        /// optional XML attribute for element
        /// </summary>
        public string AppId
        {
            get { return _AppId; }
            set
            {
                if ((value == null) || Statics.Validate_GUID_String(value))
                {
                    _AppId = value;
                }
            }
        }

        /// <summary>
        /// optional XML attribute for element
        /// </summary>
        public string SystemSurrogate
        {
            get { return _SystemSurrogate; }
            set
            {
                if ((value == null) || Statics.Validate_SystemSurrogateCom_String(value))
                {
                    _SystemSurrogate = value;
                }
            }
        }
        #endregion XML_Element_Details

        public SurrogateServer(XmlNode node)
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
            this.CustomSurrogateExecutable = null;
            this.DisplayName = null;
            this.LaunchAndActivationPermission = null;
            this.AppId = null;
            this.SystemSurrogate = null;
            // Classes is emptied in place, whereas Verbs.Clear replaces its list with a new one.
            this.Classes.Clear();
        }

        /// <summary>
        /// Copies the five attributes through their setters and each class through
        /// SurrogateClass.DeepClone, so the clone holds fresh SurrogateClass objects.
        /// </summary>
        public SurrogateServer DeepClone()
        {
            SurrogateServer output = new SurrogateServer(null);

            if (_CustomSurrogateExecutable != null)
            {
                output.CustomSurrogateExecutable = (string)_CustomSurrogateExecutable.Clone();
            }
            if (_DisplayName != null)
            {
                output.DisplayName = (string)_DisplayName.Clone();
            }
            if (_LaunchAndActivationPermission != null)
            {
                output.LaunchAndActivationPermission = (string)_LaunchAndActivationPermission.Clone();
            }
            if (_AppId != null)
            {
                output.AppId = (string)_AppId.Clone();
            }
            if (_SystemSurrogate != null)
            {
                output.SystemSurrogate = (string)_SystemSurrogate.Clone();
            }

            foreach (global::RepackageMsix.IPackage.Com.SurrogateClass localSurrogateClass in this.Classes)
            {
                output.Classes.Add(localSurrogateClass.DeepClone());
            }

            return output;
        }

        /// <summary>
        /// The argument is not examined, so the answer is false for any input, including null.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            // SurrogateServer elements have no CLSID references

            return false;
        }

        /// <summary>
        /// Searches the classes for one whose BaseClass Id matches the given CLSID and which also
        /// has a Path; a class with a matching Id but no Path does not count as a definition, and
        /// an empty list gives false.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (global::RepackageMsix.IPackage.Com.SurrogateClass localSurrogateClass in this.Classes)
            {
                if (localSurrogateClass.BaseClass != null)
                {
                    // The match ignores letter case by lowering both sides, so "{ABC}" and "{abc}"
                    // match. clsid must not be null, since ToLower is called on it for each class
                    // that has a BaseClass.
                    if (localSurrogateClass.BaseClass.Id.ToLower().Equals(clsid.ToLower()) && (localSurrogateClass.Path != null))
                    {
                        // Found a definition for the CLSID, so the call that invoked this function is satisfied
                        return (true);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The argument is not examined and false is returned for any path.
        /// </summary>
        public bool HasFilePathDefinition(string filePath)
        {
            // SurrogateServer elements have no path references
            return (false);
        }

        /// <summary>
        /// The SurrogateServer element itself takes the namespace passed in as Node_Ns, chosen by
        /// the caller; only its Class children use the com namespace resolved below.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, NameSpace Node_Ns)
        {
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "SurrogateServer", Node_Ns.Value);

            // Registers the com namespace under prefix "com" if the list lacks it, because
            // SurrogateClass.CreateNode is handed NS to qualify each Class child.
            NameSpace NS = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("com", global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
            }

            if (CustomSurrogateExecutable != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("CustomSurrogateExecutable");
                attrib.Value = CustomSurrogateExecutable;
                node.Attributes.Append(attrib);
            }

            if (DisplayName != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("DisplayName");
                attrib.Value = DisplayName;
                node.Attributes.Append(attrib);
            }

            if (LaunchAndActivationPermission != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("LaunchAndActivationPermission");
                attrib.Value = LaunchAndActivationPermission;
                node.Attributes.Append(attrib);
            }

            if (AppId != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("AppId");
                attrib.Value = AppId;
                node.Attributes.Append(attrib);
            }

            if (SystemSurrogate != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("SystemSurrogate");
                attrib.Value = SystemSurrogate;
                node.Attributes.Append(attrib);
            }

            if (Classes != null)
            {
                foreach (global::RepackageMsix.IPackage.Com.SurrogateClass localSurrogateClass in Classes)
                {
                    // Each class is written as a Class element in the com namespace, in list
                    // order, before any comments.
                    XmlNode subElement = localSurrogateClass.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class", NS);
                    node.AppendChild(subElement);
                }
            }

            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlNode subElement = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(subElement);
                }
            }

            return node;
        }

        /// <summary>
        /// Reads attributes, then children, then checks requirements, catching exceptions per
        /// attribute and per child so a single failure does not stop the read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // attributes are read in first, so we can try to understand namespace issues
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (Statics.Trim_NS(attribute.Name))
                    {
                        case "CustomSurrogateExecutable":
                            this.CustomSurrogateExecutable = attribute.Value;
                            // A refused value flags the entry but, unlike in Verb, logs no event
                            // here; it shows only through IsBadEntry.
                            if (attribute.Value.Equals(this.CustomSurrogateExecutable) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "DisplayName":
                            this.DisplayName = attribute.Value;
                            if (attribute.Value.Equals(this.DisplayName) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "LaunchAndActivationPermission":
                            this.LaunchAndActivationPermission = attribute.Value;
                            if (attribute.Value.Equals(this.LaunchAndActivationPermission) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "AppId":
                            this.AppId = attribute.Value;
                            if (attribute.Value.Equals(this.AppId) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "SystemSurrogate":
                            this.SystemSurrogate = attribute.Value;
                            if (attribute.Value.Equals(this.SystemSurrogate) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (Statics.Trim_NS(subNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        case "Class":
                            {
                                // Each Class child is parsed as a Com.SurrogateClass; a bad one is
                                // dropped, flags this server and has its inner XML logged.
                                global::RepackageMsix.IPackage.Com.SurrogateClass newClassElement = new global::RepackageMsix.IPackage.Com.SurrogateClass(subNode);
                                if (newClassElement.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                                }
                                else
                                {
                                    // Caps Classes at 10000: the 10001st good class and every one
                                    // after it are refused and logged as too many entries.
                                    if (Classes.Count < 10000)
                                    {
                                        Classes.Add(newClassElement);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name);
                                    }
                                }
                            }
                            break;
                        default:
                            // Here, unlike in Verb and Verbs, an unknown child element also flags
                            // the entry.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Passes any count up to 10000, including zero, so a SurrogateServer with no classes is
        /// accepted.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Classes.Count > 10000)
            {
                return (false);
            }

            return (true);
        }
    }

    /// <summary>
    /// Namespace identity for com3 elements; ServiceServer.CreateNode uses uri to find the
    /// namespace and prefix when it has to register it.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/com/windows10/3";
        /// <summary>
        /// URI is computed from uri once, when the class is first initialised, so it does not
        /// follow later assignments to the public uri field.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "com3";
    }

    /// <summary>
    /// Holds a com3 ServiceServer element: a required ServiceName, three optional attributes and
    /// one to 10000 Class children stored as Com.ExeServer entries.
    /// </summary>
    public class ServiceServer
    {
        public List<string> XmlCommentList { get; set; } = new List<string> { };
        /// <summary>
        /// ClassList must end up with at least one entry for the element to pass reading; an entry
        /// is added only when its own read succeeded.
        /// </summary>
        public List<Com.ExeServer> ClassList { get; set; } = new List<Com.ExeServer> { };

        public bool IsBadEntry;

        #region XML_Element_Details
        private string _ServiceName;
        private string _Arguments;
        private string _DisplayName;
        private string _LaunchAndActivationPermission;

        /// <summary>
        /// Required XML attribute for element 
        /// </summary>
        public string ServiceName
        {
            get { return _ServiceName; }
            set
            {
                // ServiceName and Arguments both pass through Statics.Validate_NonEmpty_String;
                // null is still accepted so Clear can reset them, and a null ServiceName fails
                // VerifyRequirements.
                if ((value == null) || Statics.Validate_NonEmpty_String(value))
                {
                    _ServiceName = value;
                }
            }
        }

        /// <summary>
        /// optional XML attribute for element 
        /// </summary>
        public string Arguments
        {
            get { return _Arguments; }
            set
            {
                if ((value == null) || Statics.Validate_NonEmpty_String(value))
                {
                    _Arguments = value;
                }
            }
        }

        /// <summary>
        /// optional XML attribute for element 
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                string tmpValue = value;
                if (tmpValue != null)
                {
                    tmpValue = tmpValue.Trim();
                    if (tmpValue.Length == 0)
                        tmpValue = null;
                }

                if ((tmpValue == null) || Statics.Validate_DisplayName_String(tmpValue))
                {
                    _DisplayName = tmpValue;
                }
            }
        }

        /// <summary>
        /// optional XML attribute for element 
        /// </summary>
        public string LaunchAndActivationPermission
        {
            get { return _LaunchAndActivationPermission; }
            set
            {
                if ((value == null) || Statics.Validate_PermissionsCom_String(value))
                {
                    _LaunchAndActivationPermission = value;
                }
            }
        }
        #endregion XML_Element_Details

        public ServiceServer(XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Clears the flag, comments and attributes, and empties ClassList in place.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            ServiceName = null;
            Arguments = null;
            DisplayName = null;
            LaunchAndActivationPermission = null;
            ClassList.Clear();
        }

        /// <summary>
        /// Copies the four attributes through their setters and each ExeServer through its own
        /// DeepClone, so the clone holds fresh ExeServer objects.
        /// </summary>
        public ServiceServer DeepClone()
        {
            ServiceServer output = new ServiceServer(null);

            if (_ServiceName != null)
            {
                output.ServiceName = (string)_ServiceName.Clone();
            }
            if (_Arguments != null)
            {
                output.Arguments = (string)_Arguments.Clone();
            }
            if (_DisplayName != null)
            {
                output.DisplayName = (string)_DisplayName.Clone();
            }
            if (_LaunchAndActivationPermission != null)
            {
                output.LaunchAndActivationPermission = (string)_LaunchAndActivationPermission.Clone();
            }

            foreach (Com.ExeServer localExeServer in this.ClassList)
            {
                output.ClassList.Add(localExeServer.DeepClone());
            }

            return output;
        }

        /// <summary>
        /// The argument is not examined, so any value, null included, yields false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            // ServiceServer elements have no CLSID references

            return false;
        }

        /// <summary>
        /// Asks each ExeServer in turn and stops at the first one that reports a definition; with
        /// an empty list the answer is false.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (Com.ExeServer localExeServer in this.ClassList)
            {
                if (localExeServer.HasClsidDefinition(clsid))
                {
                    // Found a definition for the CLSID set, so the call that invoked this function is satisfied
                    return (true);
                }
            }

            return false;
        }

        /// <summary>
        /// Same first-match search as HasClsidDefinition, asking each ExeServer whether it defines
        /// the given file path.
        /// </summary>
        public bool HasFilePathDefinition(string filePath)
        {
            foreach (Com.ExeServer localExeServer in this.ClassList)
            {
                if (localExeServer.HasFilePathDefinition(filePath))
                {
                    // Found a file path reference match,
                    // so the call that invoked this function is satisfied.
                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// Writes a com3 ServiceServer element, registering the com3 namespace under
        /// DeclareNameSpace.prefix if it is missing; attributes come first, then Class children,
        /// then comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "ServiceServer", NS.Value);

            if (ServiceName != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("ServiceName");
                attrib.Value = ServiceName;
                node.Attributes.Append(attrib);
            }

            if (Arguments != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Arguments");
                attrib.Value = Arguments;
                node.Attributes.Append(attrib);
            }

            if (DisplayName != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("DisplayName");
                attrib.Value = DisplayName;
                node.Attributes.Append(attrib);
            }

            if (LaunchAndActivationPermission != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("LaunchAndActivationPermission");
                attrib.Value = LaunchAndActivationPermission;
                node.Attributes.Append(attrib);
            }

            if (ClassList != null)
            {
                foreach (Com.ExeServer localExeServer in ClassList)
                {
                    // Each ExeServer is written as a Class element in the com3 namespace, the same
                    // NS as this element, by passing "Class" and NS to ExeServer.CreateNode.
                    XmlNode subElement = localExeServer.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class", NS);
                    node.AppendChild(subElement);
                }
            }

            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlNode subElement = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(subElement);
                }
            }

            return node;
        }

        /// <summary>
        /// Same three-stage read as SurrogateServer, with an extra check that at least one Class
        /// child was accepted before the general requirements check.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // attributes are read in first, so we can try to understand namespace issues
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (Statics.Trim_NS(attribute.Name))
                    {
                        case "ServiceName":
                            this.ServiceName = attribute.Value;
                            // As in SurrogateServer, a refused value flags the entry without
                            // logging; for DisplayName even a value that only needed trimming
                            // counts.
                            if (attribute.Value.Equals(this.ServiceName) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "Arguments":
                            this.Arguments = attribute.Value;
                            if (attribute.Value.Equals(this.Arguments) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "DisplayName":
                            this.DisplayName = attribute.Value;
                            if (attribute.Value.Equals(this.DisplayName) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "LaunchAndActivationPermission":
                            this.LaunchAndActivationPermission = attribute.Value;
                            if (attribute.Value.Equals(this.LaunchAndActivationPermission) == false)
                            {
                                IsBadEntry = true;
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (Statics.Trim_NS(subNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        case "Class":
                            {
                                // Every Class child is read as a Com.ExeServer entry, including
                                // the com3 ones CreateNode writes.
                                Com.ExeServer newClassElement = new Com.ExeServer(subNode);
                                if (newClassElement.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                                }
                                else
                                {
                                    // Caps ClassList at 10000; the 10001st accepted ExeServer and
                                    // every later one are refused and logged as too many entries.
                                    if (ClassList.Count < 10000)
                                    {
                                        ClassList.Add(newClassElement);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name);
                                    }
                                }
                            }
                            break;
                        default:
                            // Unknown child elements flag the server as bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Counts only Class children that were accepted, so a ServiceServer whose only Class
            // was bad fails here. VerifyRequirements repeats this test, so an element with no
            // accepted class logs both this event and the Missing Requirements event.
            if (ClassList.Count() < 1)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "No 'Class' sub-element exists. At least one is required.", node.InnerXml);
            }

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Fails when ServiceName is null or ClassList holds fewer than 1 or more than 10000
        /// entries; the optional attributes are not checked.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.ServiceName == null ||
                this.ClassList.Count < 1 ||
                this.ClassList.Count > 10000)
            {
                return (false);
            }

            return (true);
        }
    }
}
