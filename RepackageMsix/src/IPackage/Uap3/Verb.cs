/*
 * Models one verb of a file-type association: an Id attribute, element text, optional flags and
 * parameters, and DDE settings. The constructor clears every field and then parses the node. Each
 * value is assigned through a validating setter that silently ignores bad input, and reading the
 * property back shows whether a value was rejected. Problems set IsBadEntry and are logged, and a
 * final requirements check needs both Id and text. CreateNode writes the element in the uap3
 * namespace and registers the uap7 and rescap3 namespaces only when an attribute from them is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Rescap3;
using RepackageMsix.IPackage.Uap7;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap3
{
    using IPackage = global::RepackageMsix.IPackage;
    public class Verb
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public bool IsBadEntry;

        /// <summary>
        /// The element's text content. It passes through the same check-and-cleanup path as Id, so
        /// the stored value can differ from what was assigned.
        /// </summary>
        private string _ValueAsText;
        public string ValueAsText
        {
            get
            {
                return _ValueAsText;
            }
            // Null is stored as is. Any other value must pass
            // Validate_FileTypeAssociationSupportedVerbId_String both before and after
            // CleanupVerbId, and only the cleaned form is kept. If either check fails, the
            // assignment is dropped and the earlier value stays.
            set
            {
                // test for valid first
                if (value == null)   // Nullable
                {
                    _ValueAsText = value;
                    return;
                }
                    var s = value;
                    if (GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(s))
                    {
                        var temp = s.CleanupVerbId();
                        if (GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(temp))
                        {
                            _ValueAsText = temp;
                            return;
                        }                    
                    }
                    return;
            }
        }


        private string _Id;
        public string Id
        {
            get
            {
                return _Id;
            }
            // Follows the same rule as ValueAsText: validate, clean with CleanupVerbId, validate
            // again, and store the cleaned string; a failed check leaves the old Id in place.
            set
            {
                // test for valid first
                if (value == null)   // Nullable
                {
                    _Id = value;
                    return;
                }

                    var s = value;
                    if (GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(s))
                {
                    var temp = s.CleanupVerbId();
                    if (GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(temp))
                    {
                        _Id = temp;
                        return;
                    }
                }
                return;
            }

        }

        /// <summary>
        /// Null means the attribute is omitted on output; otherwise it is written without a
        /// namespace prefix.
        /// </summary>
        public bool? Extended { get; set; }

        /// <summary>
        /// Filled from an attribute whose trimmed name is Default and always written back in the
        /// uap7 namespace.
        /// </summary>
        public bool? Uap7_Default { get; set; }

        private string _Parameters;
        public string Parameters
        {
            get
            {
                return _Parameters;
            }
            // Keeps null or a value that passes Validate_Parameters_String; anything else is
            // ignored.
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_Parameters_String(value))  // Nullable
                {
                    _Parameters = value;
                }
            }

        }

        private string _MultiSelectModel;
        public string MultiSelectModel
        {
            get
            {
                return _MultiSelectModel;
            }
            // Keeps null or a value that passes Validate_MultiSelectModel_String; anything else is
            // ignored.
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_MultiSelectModel_String(value))  // Nullable
                {
                    _MultiSelectModel = value;
                }
            }

        }

        private string _DdeExecCommand;
        public string DdeExecCommand
        {
            get
            {
                return _DdeExecCommand;
            }
            // The four Dde properties share one rule, null or a string accepted by
            // Validate_NonEmpty_String, and all four are written in the rescap3 namespace.
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))  // Nullable
                {
                    _DdeExecCommand = value;
                }
            }

        }

        private string _DdeExecApplication;
        public string DdeExecApplication
        {
            get
            {
                return _DdeExecApplication;
            }
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))  // Nullable
                {
                    _DdeExecApplication = value;
                }
            }

        }

        private string _DdeExecTopic;
        public string DdeExecTopic
        {
            get
            {
                return _DdeExecTopic;
            }
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))  // Nullable
                {
                    _DdeExecTopic = value;
                }
            }

        }

        private string _DdeExecIfExec;
        public string DdeExecIfExec
        {
            get
            {
                return _DdeExecIfExec;
            }
            set
            {
                // test for valid first
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))  // Nullable
                {
                    _DdeExecIfExec = value;
                }
            }

        }

        public Verb(XmlNode node)
        {
            // Clear resets every field before parsing. A null node leaves an instance without Id
            // or text, and no requirements check runs in that case.
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ValueAsText = null;
            Id = null;
            Extended = null;
            Uap7_Default = null;
            Parameters = null;
            MultiSelectModel = null;
            // The Dde values are reset through their backing fields, which has the same effect as
            // the setters because null always passes.
            _DdeExecCommand = null;
            _DdeExecApplication = null;
            _DdeExecTopic = null;
            _DdeExecIfExec = null;
        }

        public Verb DeepClone()
        {
            // Each string is assigned again through its public setter, so stored values go through
            // validation and CleanupVerbId a second time; comments and IsBadEntry are not copied.
            Verb clone = new Verb(null);
            if (_ValueAsText != null) clone.ValueAsText = (string)_ValueAsText.Clone();
            if (_Id != null) clone.Id = (string)_Id.Clone();
            clone.Extended = Extended;
            clone.Uap7_Default = Uap7_Default;
            if (_Parameters != null) clone.Parameters = (string)_Parameters.Clone();
            if (_MultiSelectModel != null) clone.MultiSelectModel = (string)_MultiSelectModel.Clone();
            if (_DdeExecCommand != null) clone.DdeExecCommand = (string)_DdeExecCommand.Clone();
            if (_DdeExecApplication != null) clone.DdeExecApplication = (string)_DdeExecApplication.Clone();
            if (_DdeExecTopic != null) clone.DdeExecTopic = (string)_DdeExecTopic.Clone();
            if (_DdeExecIfExec != null) clone.DdeExecIfExec = (string)_DdeExecIfExec.Clone();

            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap3", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Verb", ns.Value);

            // This must come before the comments are appended, because setting InnerXml replaces
            // all existing child nodes; attributes are not affected by it.
            if (ValueAsText != null) node.InnerXml = ValueAsText;

            if (Id != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Id");
                a.Value = Id;
                node.Attributes.Append(a);
            }

            if (Extended != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Extended");
                // Example: Extended true gives "True" from ToString, lowered to "true", the
                // xs:boolean form.
                a.Value = Extended.ToString().ToLower();
                node.Attributes.Append(a);
            }

            if (Uap7_Default != null)
            {
                // The uap7 namespace is registered only when this attribute is written, so a verb
                // without Default adds no uap7 declaration.
                var ns_u7 = NameSpaceDefinitions.FindByUrl(IPackage.Uap7.DeclareNameSpace.uri);
                if (ns_u7 == null)
                {
                    NameSpaceDefinitions.AddToList("uap7", IPackage.Uap7.DeclareNameSpace.uri);
                    ns_u7 = NameSpaceDefinitions.FindByUrl(IPackage.Uap7.DeclareNameSpace.uri);
                }
                var a = WriteManifestDoc.CreateAttribute(ns_u7.Key, "Default", ns_u7.Value);
                a.Value = Uap7_Default.ToString().ToLower();
                node.Attributes.Append(a);
            }

            if (Parameters != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Parameters");
                // The stored Parameters value is passed through CleanUp4NonEmptyString before it
                // is written, not emitted as stored.
                a.Value = Parameters.CleanUp4NonEmptyString();
                node.Attributes.Append(a);
            }

            if (MultiSelectModel != null)
            {
                var a = WriteManifestDoc.CreateAttribute("MultiSelectModel");
                a.Value = MultiSelectModel;
                node.Attributes.Append(a);
            }


            if (DdeExecCommand != null)
            {
                // Each Dde attribute repeats this lookup. The first one written registers rescap3
                // if needed, and later ones find the existing entry.
                var ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                if (ns_r3 == null)
                {
                    NameSpaceDefinitions.AddToList("rescap3", IPackage.Rescap3.DeclareNameSpace.uri);
                    ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                }
                var a = WriteManifestDoc.CreateAttribute(ns_r3.Key, "DdeExecCommand", ns_r3.Value);
                a.Value = DdeExecCommand;
                node.Attributes.Append(a);
            }

            if (DdeExecApplication != null)
            {
                var ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                if (ns_r3 == null)
                {
                    NameSpaceDefinitions.AddToList("rescap3", IPackage.Rescap3.DeclareNameSpace.uri);
                    ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                }
                var a = WriteManifestDoc.CreateAttribute(ns_r3.Key, "DdeExecApplication", ns_r3.Value);
                a.Value = DdeExecApplication;
                node.Attributes.Append(a);
            }
            if (DdeExecTopic != null)
            {
                var ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                if (ns_r3 == null)
                {
                    NameSpaceDefinitions.AddToList("rescap3", IPackage.Rescap3.DeclareNameSpace.uri);
                    ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                }
                var a = WriteManifestDoc.CreateAttribute(ns_r3.Key, "DdeExecTopic", ns_r3.Value);
                a.Value = DdeExecTopic;
                node.Attributes.Append(a);
            }
            if (DdeExecIfExec != null)
            {
                var ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                if (ns_r3 == null)
                {
                    NameSpaceDefinitions.AddToList("rescap3", IPackage.Rescap3.DeclareNameSpace.uri);
                    ns_r3 = NameSpaceDefinitions.FindByUrl(IPackage.Rescap3.DeclareNameSpace.uri);
                }
                var a = WriteManifestDoc.CreateAttribute(ns_r3.Key, "DdeExecIfExec", ns_r3.Value);
                a.Value = DdeExecIfExec;
                node.Attributes.Append(a);
            }


            // Comments go after the text set through InnerXml, so their original positions
            // relative to the text are not kept.
            if (XmlCommentList != null)
            {
                foreach (var comment in XmlCommentList)
                {
                    var c = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(c);
                }
            }

            return node;
        }

        /// <summary>
        /// Builds a candidate Id from the characters Char.IsLetterOrDigit accepts, dropping spaces
        /// and punctuation, and returns it only when its length is 3 to 64, otherwise null.
        /// Example: "Open with Emule" becomes "OpenwithEmule", 13 characters, and is returned,
        /// while "a b" becomes "ab", 2 characters, and gives null. It neither reads nor changes
        /// this instance.
        /// </summary>
        public string MakeVerbValid(string verb)
        {
            // from existing .appxmanifest
            // <uap:Verb Id="bindxbap" Extended="true">Open with .Net app</uap:Verb>
            // <uap:Verb Id="ed2k" Extended="false">Open with Emule</uap:Verb>
            // <uap:Verb Id="bxl" Extended="true">Browse BIM 360 design</uap:Verb>


            //  test for env w/ separate words and format as one all together no spaces
            string output = "";
            var source = verb;
            for (int i = 0; i < source.Length; i++)
            {
                var item = source[i];
                if (Char.IsLetterOrDigit(item)) output += item;
            }

            if (output.Length >= 3 && output.Length <= 64) return output;

            return null;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {

            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // The switch sees the Trim_NS form of the name, while CreateNode always writes
                    // Default with the uap7 prefix and the Dde attributes with rescap3, whatever
                    // prefix they had on input.
                    string name = GeneralTypes.Statics.Trim_NS(attribute.Name);

                    switch (name)
                    {

                        case "Id":
                            // Example: a raw Id that passes validation but is changed by
                            // CleanupVerbId is stored in cleaned form, yet the comparison with the
                            // raw value fails and the entry is flagged. A rejected Id stays null
                            // and fails both here and in VerifyRequirements.
                            Id = attribute.Value;
                            if (!attribute.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;


                        case "Extended":
                            // Extended and Default are not compared back to the raw text, so
                            // whatever Convert_To_Boolean returns is kept without flagging.
                            Extended = GeneralTypes.Statics.Convert_To_Boolean(attribute.Value);
                            break;

                        case "Default":
                            Uap7_Default = GeneralTypes.Statics.Convert_To_Boolean(attribute.Value);
                            break;

                        case "Parameters":
                            Parameters = attribute.Value;
                            // As with Id, a rejected value leaves the property at its earlier null
                            // and the comparison flags the entry.
                            if (!attribute.Value.Equals(Parameters))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "MultiSelectModel":
                            MultiSelectModel = attribute.Value;
                            if (!attribute.Value.Equals(MultiSelectModel))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "DdeExecCommand":
                            DdeExecCommand = attribute.Value;
                            if (!attribute.Value.Equals(DdeExecCommand))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "DdeExecApplication":
                            DdeExecApplication = attribute.Value;
                            if (!attribute.Value.Equals(DdeExecApplication))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;


                        case "DdeExecTopic":
                            DdeExecTopic = attribute.Value;
                            if (!attribute.Value.Equals(DdeExecTopic))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "DdeExecIfExec":
                            DdeExecIfExec = attribute.Value;
                            if (!attribute.Value.Equals(DdeExecIfExec))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            // Unknown attributes mark the verb bad, and a SupportedVerbs parent
                            // then leaves the verb out of its list.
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


            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    var name = GeneralTypes.Statics.Trim_NS(child.Name);

                    switch (name)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
                            break;

                        case "#text":   ////InnerText retrieves the specified node and all its child elements.
                            {
                                // If the setter rejects the text, ValueAsText keeps its earlier
                                // value, null for the first text node, and the null check flags
                                // the entry. Text that the cleanup changes is accepted here
                                // without flagging, unlike Id.
                                ValueAsText = child.InnerText;
                                if (ValueAsText == null)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
                                    continue;
                                }
                            }
                            break;

                        default:
                            // Children other than comments and text are logged without marking the
                            // verb bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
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
            /*
             Id is a required attribute and a Verb element must have text.
             */
            if (Id == null) return false;
            // Both Id and the element text must be present after validation, so a verb whose Id or
            // text was rejected fails here and is logged as missing requirements.
            if (ValueAsText == null) return false;
            return true;
        }
    }
}
