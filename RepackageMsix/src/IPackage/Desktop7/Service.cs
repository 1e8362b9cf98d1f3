/*
 * Reads one desktop7 Service manifest element from an XmlNode, checks it, and can write it back
 * out as a new XmlNode. The constructor calls Clear and then, for a non-null node,
 * ReadInXmlNodeData. That method stores each attribute through a validating property setter,
 * builds Dependencies and TriggerEvents children through their own constructors, and ends with
 * VerifyRequirements. A rejected value, unknown attribute or element, bad child, exception or
 * missing required attribute sets IsBadEntry and logs an event rather than throwing. CreateNode
 * registers the desktop7 and desktop6 namespaces when they are missing and recurses into each
 * child's CreateNode.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Desktop6;

namespace RepackageMsix.IPackage.Desktop7
{
    public class Service
    {
        /// <summary>
        /// Set by ReadInXmlNodeData when any problem is found and reset only by Clear, so after
        /// construction it summarises every attribute and child of the source element.
        /// </summary>
        public bool IsBadEntry = false; //Don't write bad entries out

        private string? _Desktop6_Name;
        private string? _StartupType;
        private string? _Desktop6_StartAccount;
        private string? _Arguments;

        /// <summary>
        /// Each setter stores a value only when it is null or passes its validator. A refused value
        /// is dropped without error and the field keeps what it held, and ReadInXmlNodeData relies
        /// on this to detect bad input.
        /// </summary>
        public string? Desktop6_Name {
            get => _Desktop6_Name;
            set {
                if ((value == null) || Desktop6.Statics.Validate_ServiceName_String(value)) {
                    _Desktop6_Name = value;
                }
            }
        }
        public string? StartupType {
            get => _StartupType;
            set {
                if ((value == null) || Statics.Validate_StartupType_String(value)) {
                    _StartupType = value;
                }
            }
        }
        public string? Desktop6_StartAccount {
            get => _Desktop6_StartAccount;
            set {
                if ((value == null) || Desktop6.Statics.Validate_StartAccount_String(value)) {
                    _Desktop6_StartAccount = value;
                }
            }
        }
        /// <summary>
        /// Arguments is optional, but when present it must pass the non-empty check;
        /// VerifyRequirements does not ask for it.
        /// </summary>
        public string? Arguments {
            get => _Arguments;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value)) {
                    _Arguments = value;
                }
            }
        }
        /// <summary>
        /// Filled from #comment children while reading, after each one is passed through
        /// FormatComment.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Desktop6.Dependencies> Desktop6_DependenciesList { get; set; } = new List<Desktop6.Dependencies>();
        public List<Desktop6.TriggerEvents> Desktop6_TriggerEventsList { get; set; } = new List<Desktop6.TriggerEvents>();

        /// <summary>
        /// Passing null gives an empty Service with every field null and IsBadEntry false;
        /// DeepClone builds its copy this way.
        /// </summary>
        public Service(XmlNode? node)
        { // Clear
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// Null passes every setter, so all four attributes end up null. The lists are cleared in
        /// place, so any reference to them held elsewhere sees them empty too.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Desktop6_Name =
                (string?)null;
            StartupType =
                (string?)null;
            Desktop6_StartAccount =
                (string?)null;
            Arguments =
                (string?)null;
            Desktop6_DependenciesList.Clear();
            Desktop6_TriggerEventsList.Clear();
        }

        /// <summary>
        /// Values are copied through the setters, so each one is validated again. string.Clone
        /// returns the same instance, so the strings are shared. Children are copied with their own
        /// DeepClone, while the copy starts with IsBadEntry false and an empty comment list.
        /// </summary>
        public Service DeepClone()
        {
            Service t = new Service(null);
            if (_Desktop6_Name != null)
            {
                t.Desktop6_Name = (string)_Desktop6_Name.Clone();
            }
            if (_StartupType != null)
            {
                t.StartupType = (string)_StartupType.Clone();
            }
            if (_Desktop6_StartAccount != null)
            {
                t.Desktop6_StartAccount = (string)_Desktop6_StartAccount.Clone();
            }
            if (_Arguments != null)
            {
                t.Arguments = (string)_Arguments.Clone();
            }
            foreach (Desktop6.Dependencies thisTemp in this.Desktop6_DependenciesList)
            {
                t.Desktop6_DependenciesList.Add(thisTemp.DeepClone());
            }
            foreach (Desktop6.TriggerEvents thisTemp in this.Desktop6_TriggerEventsList)
            {
                t.Desktop6_TriggerEventsList.Add(thisTemp.DeepClone());
            }
            return t;
        }
        /// <summary>
        /// Both CLSID queries return false for any argument.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        /// <summary>
        /// Looks up the desktop7 prefix by URI and adds a "desktop7" entry when none exists, so the
        /// element and later callers use the same prefix and URI.
        /// </summary>
        public XmlNode? CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Add namespace
            NameSpace curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            if (curNS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", Desktop7.DeclareNameSpace.uri);
                curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            }
            //
            //Each "node" is a XmlElement
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, curNS.Key, "Service", curNS.Value);
            
            //Each XmlElement may have attributes and/or text "child node"(s).
            NameSpace curD6 = NameSpaceDefinitions.FindByUrl(Desktop6.DeclareNameSpace.uri)!;
            // The desktop6 namespace is looked up or added even when neither Name nor StartAccount
            // is set, so writing a Service always leaves a desktop6 entry registered.
            if (curD6 == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", Desktop6.DeclareNameSpace.uri);
                curD6 = NameSpaceDefinitions.FindByUrl(Desktop6.DeclareNameSpace.uri)!;
            }
            if (Desktop6_Name != null)
            {
                // Name and StartAccount are written in the desktop6 namespace; StartupType and
                // Arguments are written with no namespace.
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute(curD6.Key, "Name", curD6.Value);
                typeAttribute.Value = Desktop6_Name;
                node.Attributes!.Append(typeAttribute);
            }
            if (StartupType != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("StartupType");
                typeAttribute.Value = StartupType;
                node.Attributes!.Append(typeAttribute);
            }
            if (Desktop6_StartAccount != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute(curD6.Key, "StartAccount", curD6.Value);
                typeAttribute.Value = Desktop6_StartAccount;
                node.Attributes!.Append(typeAttribute);
            }
            if (Arguments != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("Arguments");
                typeAttribute.Value = Arguments;
                node.Attributes!.Append(typeAttribute);
            }
            // Children are appended in list order, all Dependencies before all TriggerEvents,
            // whatever their order in the source element.
            if (Desktop6_DependenciesList != null)
            {
                foreach (var obj in Desktop6_DependenciesList)
                {
                    XmlNode? newNode = obj.CreateNode(WriteManifestDoc, NameSpaceDefinitions); // Each child node will be created via recursion
                    node.AppendChild(newNode);
                }
            }
            if (Desktop6_TriggerEventsList != null)
            {
                foreach (var obj in Desktop6_TriggerEventsList)
                {
                    XmlNode? newNode = obj.CreateNode(WriteManifestDoc, NameSpaceDefinitions); // Each child node will be created via recursion
                    node.AppendChild(newNode);
                }
            }
            return node;
        }

        /// <summary>
        /// Grab the values from the XmlNode
        /// </summary>
        /// <param name="node"></param>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute has its own try block, so an exception on one marks the entry bad and
            // logs it while the loop goes on to the next attribute.
            foreach (XmlAttribute attribute in node.Attributes!)
            {
                try
                {
                    // Cases are compared against the attribute name as returned by Trim_NS, not
                    // against the raw name.
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "Name":
                            // Assigning and then comparing detects a refused value. If
                            // Validate_ServiceName_String refuses the text, Desktop6_Name stays
                            // null, value.Equals(null) is false, and the entry is flagged and
                            // logged; VerifyRequirements then also reports Name as missing.
                            Desktop6_Name = attribute.Value;
                            if (!(attribute.Value.Equals(Desktop6_Name)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "StartupType":
                            StartupType = attribute.Value;
                            if (!(attribute.Value.Equals(StartupType)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }   
                            break;
                        case "StartAccount":
                            Desktop6_StartAccount = attribute.Value;
                            if (!(attribute.Value.Equals(Desktop6_StartAccount)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "Arguments":
                            Arguments = attribute.Value;
                            if (!(attribute.Value.Equals(Arguments)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        // Any attribute other than the four known ones marks the whole Service
                        // bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            // Child nodes include comments, and each child is read inside its own try block, as
            // the attributes are.
            foreach (XmlNode childNode in node.ChildNodes!)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    { 
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;
                        case "Dependencies":
                            // A child that reports IsBadEntry is not kept and marks this Service
                            // bad too; the child's inner XML is logged.
                            var newDependencies = new Desktop6.Dependencies(childNode);
                            if (!newDependencies.IsBadEntry)
                            {
                                Desktop6_DependenciesList.Add(newDependencies);
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                                break;
                        case "TriggerEvents":
                            var newTriggerEvents = new Desktop6.TriggerEvents(childNode);
                            if (!newTriggerEvents.IsBadEntry)
                            {
                                Desktop6_TriggerEventsList.Add(newTriggerEvents);
                                break;
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                            break;
                        // Any other child element marks the Service bad, unlike the other Desktop7
                        // types here, where unknown children are only logged.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            // Runs after all attributes and children have been read, so a required attribute that
            // was missing or refused is reported again together with the node's InnerText.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText );
            }
        }

        /// <summary>
        /// Make sure required attributes/elements/elements' children are here
        /// </summary>
        /// <returns></returns>
        private bool VerifyRequirements()
        {
            // Name, StartupType and StartAccount are required; Arguments and both child lists may
            // be absent or empty.
            if (Desktop6_Name == null)
            {
                return false;
            }
            if (StartupType == null)
            {
                return false;
            }
            if (Desktop6_StartAccount == null)
            {
                return false;
            }
            return true;
        }
    }
}
