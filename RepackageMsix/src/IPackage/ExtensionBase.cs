/*
 * Holds the attribute values of one manifest extension element as strings, reading them from an
 * existing XmlNode and writing them onto a newly created one. Every property setter runs a
 * validator and silently keeps the previous value when the validator rejects the input.
 * ReadInXmlNodeData therefore detects bad input by comparing the stored value with the attribute
 * text, and sets IsBadEntry when they differ. XML comments found under the read node are kept in
 * XmlCommentList and written out again by AddToCreatedNode. The usual sequence is a fresh instance
 * or Clear, then ReadInXmlNodeData, then AddToCreatedNode on a node the caller has created; Clone
 * copies the attribute values only.
 */
using System;
using System.Xml;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Desktop11;
using RepackageMsix.IPackage.Desktop7;
using RepackageMsix.IPackage.Desktop8;
using RepackageMsix.IPackage.Desktop9;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap10;
using RepackageMsix.IPackage.Uap11;
using RepackageMsix.Statics;
using static RepackageMsix.IPackage.GeneralTypes.Statics;
using static RepackageMsix.RepackageMsix;
using Uap10Statics = RepackageMsix.IPackage.Uap10.Statics;
using Uap11Statics = RepackageMsix.IPackage.Uap11.Statics;

namespace RepackageMsix.IPackage
{
    /// <summary>
    /// Clear and ReadInXmlNodeData are virtual, so a derived type can reset and read its own extra
    /// attributes, while AddToCreatedNode and Clone cover only the attributes declared here.
    /// </summary>
    public class ExtensionBase
    {
        /// <summary>
        /// ReadInXmlNodeData sets this when a setter rejected an attribute value or reading an
        /// attribute or child threw. Only Clear resets it, so it accumulates across repeated reads.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Holds comment texts from the read node's children, already passed through
        /// StaticClass.FormatComment, and AddToCreatedNode writes them back in list order. The
        /// setter is public, so the list can be replaced with null, which is why AddToCreatedNode
        /// checks for it.
        /// </summary>
        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Each backing field holds the last value its setter accepted; null means the attribute is
        /// absent, and AddToCreatedNode then writes nothing for it.
        /// </summary>
        private string _Executable;
        private string _EntryPoint;
        private string _RuntimeType;
        private string _StartPage;
        private string _ResourceGroup;
        private string _Uap10_TrustLevel;
        private string _Uap10_RuntimeBehavior;
        private string _Uap10_HostId;
        private string _Uap10_Parameters;
        private string _Uap11_Id;
        private string _Uap11_Subsystem;
        private string _Uap11_SupportsMultipleInstances;
        private string _Uap11_ResourceGroup;
        private string _Uap11_CurrentDirectoryPath;
        private string _Uap11_Parameters;
        private string _Desktop7_CompatMode;
        private string _Desktop7_Scope;
        private string _Desktop11_AppLifecycleBehavior;

        /// <summary>
        /// Every property here follows the same rule: null is always stored, a non-null value is
        /// stored only when its validator returns true, and a rejected value leaves the field
        /// unchanged with no exception and no log entry.
        /// </summary>
        public string Executable
        {
            get => _Executable;
            set { if (value == null || Validate_ExecutableAnyCase_String(value)) _Executable = value; }
        }

        public string EntryPoint
        {
            get => _EntryPoint;
            set { if (value == null || Validate_NonEmpty_String(value)) _EntryPoint = value; }
        }

        public string RuntimeType
        {
            get => _RuntimeType;
            set { if (value == null || Validate_FileCharSet_String(value)) _RuntimeType = value; }
        }

        public string StartPage
        {
            get => _StartPage;
            set { if (value == null || Validate_FileName_String(value)) _StartPage = value; }
        }

        public string ResourceGroup
        {
            get => _ResourceGroup;
            set { if (value == null || Validate_AsciiWindowsId_String(value)) _ResourceGroup = value; }
        }

        public string Uap10_TrustLevel
        {
            get => _Uap10_TrustLevel;
            set { if (value == null || Uap10Statics.Validate_TrustLevel_String(value)) _Uap10_TrustLevel = value; }
        }

        public string Uap10_RuntimeBehavior
        {
            get => _Uap10_RuntimeBehavior;
            set { if (value == null || Uap10Statics.Validate_RuntimeBehavior_String(value)) _Uap10_RuntimeBehavior = value; }
        }

        public string Uap10_HostId
        {
            get => _Uap10_HostId;
            set { if (value == null || Uap10Statics.Validate_HostRuntimeId_String(value)) _Uap10_HostId = value; }
        }

        public string Uap10_Parameters
        {
            get => _Uap10_Parameters;
            set { if (value == null || Validate_NonEmpty_String(value)) _Uap10_Parameters = value; }
        }

        public string Uap11_Id
        {
            get => _Uap11_Id;
            set { if (value == null || Uap11Statics.Validate_ExtensionId_String(value)) _Uap11_Id = value; }
        }

        public string Uap11_Subsystem
        {
            get => _Uap11_Subsystem;
            set { if (value == null || Validate_Subsystem_String(value)) _Uap11_Subsystem = value; }
        }

        /// <summary>
        /// Kept as text rather than a bool, so an accepted value is written back exactly as it was
        /// read. A value is accepted only when Convert_To_Boolean gives a non-null result for it;
        /// text for which it returns null is dropped.
        /// </summary>
        public string Uap11_SupportsMultipleInstances
        {
            get => _Uap11_SupportsMultipleInstances;
            set { if (value == null || Convert_To_Boolean(value) != null) _Uap11_SupportsMultipleInstances = value; }
        }

        public string Uap11_ResourceGroup
        {
            get => _Uap11_ResourceGroup;
            set { if (value == null || Validate_AsciiWindowsId_String(value)) _Uap11_ResourceGroup = value; }
        }

        public string Uap11_CurrentDirectoryPath
        {
            get => _Uap11_CurrentDirectoryPath;
            set { if (value == null || Validate_FileNameFullPath_String(value)) _Uap11_CurrentDirectoryPath = value; }
        }

        public string Uap11_Parameters
        {
            get => _Uap11_Parameters;
            set { if (value == null || Validate_NonEmpty_String(value)) _Uap11_Parameters = value; }
        }

        public string Desktop7_CompatMode
        {
            get => _Desktop7_CompatMode;
            set { if (value == null || Validate_CompatMode_String(value)) _Desktop7_CompatMode = value; }
        }

        public string Desktop7_Scope
        {
            get => _Desktop7_Scope;
            set { if (value == null || Validate_Scope_String(value)) _Desktop7_Scope = value; }
        }

        public string Desktop11_AppLifecycleBehavior
        {
            get => _Desktop11_AppLifecycleBehavior;
            set { if (value == null || Validate_AppLifecycleBehavior_String(value)) _Desktop11_AppLifecycleBehavior = value; }
        }

        /// <summary>
        /// Resets the instance for reuse: it clears the flag and the comments and nulls every
        /// attribute. Assigning null through the setters always succeeds, because each setter
        /// accepts null before it validates.
        /// </summary>
        public virtual void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            Executable = null;
            EntryPoint = null;
            RuntimeType = null;
            StartPage = null;
            ResourceGroup = null;
            Uap10_TrustLevel = null;
            Uap10_RuntimeBehavior = null;
            Uap10_HostId = null;
            Uap10_Parameters = null;
            Uap11_Id = null;
            Uap11_Subsystem = null;
            Uap11_SupportsMultipleInstances = null;
            Uap11_ResourceGroup = null;
            Uap11_CurrentDirectoryPath = null;
            Uap11_Parameters = null;
            Desktop7_CompatMode = null;
            Desktop7_Scope = null;
            Desktop11_AppLifecycleBehavior = null;
        }

        /// <summary>
        /// Copies each non-null attribute value into a new instance through its setter, so every
        /// value passes its validator again. IsBadEntry and XmlCommentList are not copied: the copy
        /// starts with false and an empty list.
        /// </summary>
        public ExtensionBase Clone()
        {
            // The copy is always a plain ExtensionBase, even when Clone is called on a derived
            // instance, so members declared by a derived type are not carried over.
            var copy = new ExtensionBase();

            // Fields are read directly, and the null checks skip absent attributes, which stay
            // null in the copy anyway.
            if (_Executable != null) copy.Executable = (string)_Executable.Clone();
            if (_EntryPoint != null) copy.EntryPoint = (string)_EntryPoint.Clone();
            if (_RuntimeType != null) copy.RuntimeType = (string)_RuntimeType.Clone();
            if (_StartPage != null) copy.StartPage = (string)_StartPage.Clone();
            if (_ResourceGroup != null) copy.ResourceGroup = (string)_ResourceGroup.Clone();
            if (_Uap10_TrustLevel != null) copy.Uap10_TrustLevel = (string)_Uap10_TrustLevel.Clone();
            if (_Uap10_RuntimeBehavior != null) copy.Uap10_RuntimeBehavior = (string)_Uap10_RuntimeBehavior.Clone();
            if (_Uap10_HostId != null) copy.Uap10_HostId = (string)_Uap10_HostId.Clone();
            if (_Uap10_Parameters != null) copy.Uap10_Parameters = (string)_Uap10_Parameters.Clone();
            if (_Uap11_Id != null) copy.Uap11_Id = (string)_Uap11_Id.Clone();
            if (_Uap11_Subsystem != null) copy.Uap11_Subsystem = (string)_Uap11_Subsystem.Clone();
            if (_Uap11_SupportsMultipleInstances != null) copy.Uap11_SupportsMultipleInstances = (string)_Uap11_SupportsMultipleInstances.Clone();
            if (_Uap11_ResourceGroup != null) copy.Uap11_ResourceGroup = (string)_Uap11_ResourceGroup.Clone();
            if (_Uap11_CurrentDirectoryPath != null) copy.Uap11_CurrentDirectoryPath = (string)_Uap11_CurrentDirectoryPath.Clone();
            if (_Uap11_Parameters != null) copy.Uap11_Parameters = (string)_Uap11_Parameters.Clone();
            if (_Desktop7_CompatMode != null) copy.Desktop7_CompatMode = (string)_Desktop7_CompatMode.Clone();
            if (_Desktop7_Scope != null) copy.Desktop7_Scope = (string)_Desktop7_Scope.Clone();
            if (_Desktop11_AppLifecycleBehavior != null) copy.Desktop11_AppLifecycleBehavior = (string)_Desktop11_AppLifecycleBehavior.Clone();

            return copy;
        }

        /// <summary>
        /// Appends one attribute to xmlNode for each non-null value, each created through
        /// WriteManifestDoc, followed by one comment node per XmlCommentList entry. Using_Ns is the
        /// namespace the element itself is written in, and it decides whether uap10 and uap11
        /// attributes need a prefix. Attributes are appended in the fixed order below, which is the
        /// order they take in the output.
        /// </summary>
        public void AddToCreatedNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, NameSpace Using_Ns, XmlNode xmlNode)
        {
            // Namespaces are looked up by URI in the caller's definitions. Each entry found
            // supplies the prefix as Key and the URI as Value, and the qualified CreateAttribute
            // calls below use them that way.
            NameSpaces _ = NameSpaceDefinitions;
            var ns_Com = _.FindByUrl(global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
            var ns_Uap10 = _.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
            var ns_Uap11 = _.FindByUrl(global::RepackageMsix.IPackage.Uap11.DeclareNameSpace.uri);
            var ns_Desktop7 = _.FindByUrl(global::RepackageMsix.IPackage.Desktop7.DeclareNameSpace.uri);
            var ns_Desktop8 = _.FindByUrl(global::RepackageMsix.IPackage.Desktop8.DeclareNameSpace.uri);
            var ns_Desktop9 = _.FindByUrl(global::RepackageMsix.IPackage.Desktop9.DeclareNameSpace.uri);
            var ns_Desktop11 = _.FindByUrl(global::RepackageMsix.IPackage.Desktop11.DeclareNameSpace.uri);

            // The first five attributes are always written without a prefix or namespace, whatever
            // Using_Ns is.
            if (Executable != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("Executable");
                attr.Value = Executable;
                xmlNode.Attributes.Append(attr);
            }

            if (EntryPoint != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("EntryPoint");
                attr.Value = EntryPoint;
                xmlNode.Attributes.Append(attr);
            }

            if (RuntimeType != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("RuntimeType");
                attr.Value = RuntimeType;
                xmlNode.Attributes.Append(attr);
            }

            if (StartPage != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("StartPage");
                attr.Value = StartPage;
                xmlNode.Attributes.Append(attr);
            }

            if (ResourceGroup != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("ResourceGroup");
                attr.Value = ResourceGroup;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap10_TrustLevel != null)
            {
                // Uap10 attributes carry the uap10 prefix and namespace only when the element
                // itself is not written in uap10. When it is, they are written unqualified, because they
                // are then native to the element's own namespace.
                var attr = Using_Ns != ns_Uap10 ? WriteManifestDoc.CreateAttribute(ns_Uap10.Key, "TrustLevel", ns_Uap10.Value) : WriteManifestDoc.CreateAttribute("TrustLevel");
                attr.Value = Uap10_TrustLevel;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap10_RuntimeBehavior != null)
            {
                var attr = Using_Ns != ns_Uap10 ? WriteManifestDoc.CreateAttribute(ns_Uap10.Key, "RuntimeBehavior", ns_Uap10.Value) : WriteManifestDoc.CreateAttribute("RuntimeBehavior");
                attr.Value = Uap10_RuntimeBehavior;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap10_HostId != null)
            {
                var attr = Using_Ns != ns_Uap10 ? WriteManifestDoc.CreateAttribute(ns_Uap10.Key, "HostId", ns_Uap10.Value) : WriteManifestDoc.CreateAttribute("HostId");
                attr.Value = Uap10_HostId;
                xmlNode.Attributes.Append(attr);
            }

            // Uap10_Parameters and Uap11_Parameters share the local name Parameters but differ by
            // namespace, so when both are set each still gets its own attribute whichever
            // namespace Using_Ns is.
            if (Uap10_Parameters != null)
            {
                var attr = Using_Ns != ns_Uap10 ? WriteManifestDoc.CreateAttribute(ns_Uap10.Key, "Parameters", ns_Uap10.Value) : WriteManifestDoc.CreateAttribute("Parameters");
                attr.Value = Uap10_Parameters;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap11_Id != null)
            {
                // The same rule applies to uap11: the attribute is qualified only when Using_Ns is
                // not the uap11 namespace.
                var attr = Using_Ns != ns_Uap11 ? WriteManifestDoc.CreateAttribute(ns_Uap11.Key, "Id", ns_Uap11.Value) : WriteManifestDoc.CreateAttribute("Id");
                attr.Value = Uap11_Id;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap11_Subsystem != null)
            {
                var attr = Using_Ns != ns_Uap11 ? WriteManifestDoc.CreateAttribute(ns_Uap11.Key, "Subsystem", ns_Uap11.Value) : WriteManifestDoc.CreateAttribute("Subsystem");
                attr.Value = Uap11_Subsystem;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap11_SupportsMultipleInstances != null)
            {
                var attr = Using_Ns != ns_Uap11 ? WriteManifestDoc.CreateAttribute(ns_Uap11.Key, "SupportsMultipleInstances", ns_Uap11.Value) : WriteManifestDoc.CreateAttribute("SupportsMultipleInstances");
                attr.Value = Uap11_SupportsMultipleInstances;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap11_ResourceGroup != null)
            {
                var attr = Using_Ns != ns_Uap11 ? WriteManifestDoc.CreateAttribute(ns_Uap11.Key, "ResourceGroup", ns_Uap11.Value) : WriteManifestDoc.CreateAttribute("ResourceGroup");
                attr.Value = Uap11_ResourceGroup;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap11_CurrentDirectoryPath != null)
            {
                var attr = Using_Ns != ns_Uap11 ? WriteManifestDoc.CreateAttribute(ns_Uap11.Key, "CurrentDirectoryPath", ns_Uap11.Value) : WriteManifestDoc.CreateAttribute("CurrentDirectoryPath");
                attr.Value = Uap11_CurrentDirectoryPath;
                xmlNode.Attributes.Append(attr);
            }

            if (Uap11_Parameters != null)
            {
                var attr = Using_Ns != ns_Uap11 ? WriteManifestDoc.CreateAttribute(ns_Uap11.Key, "Parameters", ns_Uap11.Value) : WriteManifestDoc.CreateAttribute("Parameters");
                attr.Value = Uap11_Parameters;
                xmlNode.Attributes.Append(attr);
            }

            // Desktop7 and Desktop11 attributes are always written with their prefix and
            // namespace, even when Using_Ns is that same namespace, unlike the uap10 and uap11
            // attributes above.
            if (Desktop7_CompatMode != null)
            {
                var attr = WriteManifestDoc.CreateAttribute(ns_Desktop7.Key, "CompatMode", ns_Desktop7.Value);
                attr.Value = Desktop7_CompatMode;
                xmlNode.Attributes.Append(attr);
            }

            if (Desktop7_Scope != null)
            {
                var attr = WriteManifestDoc.CreateAttribute(ns_Desktop7.Key, "Scope", ns_Desktop7.Value);
                attr.Value = Desktop7_Scope;
                xmlNode.Attributes.Append(attr);
            }

            if (Desktop11_AppLifecycleBehavior != null)
            {
                var attr = WriteManifestDoc.CreateAttribute(ns_Desktop11.Key, "AppLifecycleBehavior", ns_Desktop11.Value);
                attr.Value = Desktop11_AppLifecycleBehavior;
                xmlNode.Attributes.Append(attr);
            }

            // Comments are added only after all attributes have been set, as child nodes appended
            // after any children xmlNode already has.
            if (XmlCommentList != null)
            {
                foreach (var comment in XmlCommentList)
                {
                    var cmt = WriteManifestDoc.CreateComment(comment);
                    xmlNode.AppendChild(cmt);
                }
            }
        }

        /// <summary>
        /// Fills the properties from node's attributes and collects its comment children. Each
        /// attribute is matched by passing its qualified name through Trim_NS and comparing the
        /// result with bare names. Values go through the setters, and a value that did not stick is
        /// flagged in IsBadEntry. Existing values are not cleared first, so Clear is needed before
        /// an instance is reused for another node.
        /// </summary>
        public virtual void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                // The try sits inside the loop, so an exception from one attribute sets IsBadEntry
                // and is logged with the node name, and reading then continues with the next
                // attribute.
                try
                {
                    switch (Trim_NS(attr.Name))
                    {
                        case "Executable":
                            Executable = attr.Value;
                            // The setter keeps the old value when it rejects the new one, so
                            // inequality here means rejection. For example, with Executable still
                            // null, a rejected value leaves null and Equals returns false. These
                            // first four attributes only set the flag; the cases below also log
                            // the attribute.
                            if (!attr.Value.Equals(Executable)) IsBadEntry = true;
                            break;
                        case "EntryPoint":
                            EntryPoint = attr.Value;
                            if (!attr.Value.Equals(EntryPoint)) IsBadEntry = true;
                            break;
                        case "RuntimeType":
                            RuntimeType = attr.Value;
                            if (!attr.Value.Equals(RuntimeType)) IsBadEntry = true;
                            break;
                        case "StartPage":
                            StartPage = attr.Value;
                            if (!attr.Value.Equals(StartPage)) IsBadEntry = true;
                            break;
                        case "ResourceGroup":
                            // The literal prefix text, not the namespace URI, picks the field:
                            // uap11:ResourceGroup fills Uap11_ResourceGroup, while an unprefixed
                            // ResourceGroup or one with any other prefix fills ResourceGroup.
                            if (attr.Name.StartsWith("uap11"))
                            {
                                Uap11_ResourceGroup = attr.Value;
                                if (!attr.Value.Equals(Uap11_ResourceGroup))
                                {
                                    IsBadEntry = true;
                                    // The log entry carries the attribute's qualified name, its
                                    // value and the element name, so the rejected text can be
                                    // traced back to its element.
                                    DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                                }
                            }
                            else
                            {
                                ResourceGroup = attr.Value;
                                if (!attr.Value.Equals(ResourceGroup))
                                {
                                    IsBadEntry = true;
                                    DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                                }
                            }
                            break;
                        // From here on the field is chosen by local name alone and any prefix is
                        // accepted; for example, TrustLevel and uap10:TrustLevel both fill
                        // Uap10_TrustLevel.
                        case "TrustLevel":
                            Uap10_TrustLevel = attr.Value;
                            if (!attr.Value.Equals(Uap10_TrustLevel))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "RuntimeBehavior":
                            Uap10_RuntimeBehavior = attr.Value;
                            if (!attr.Value.Equals(Uap10_RuntimeBehavior))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "HostId":
                            Uap10_HostId = attr.Value;
                            if (!attr.Value.Equals(Uap10_HostId))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "Parameters":
                            // Only a qualified name starting with uap11 fills Uap11_Parameters; an
                            // unprefixed Parameters and every other prefix fill Uap10_Parameters.
                            if (attr.Name.StartsWith("uap11"))
                            {
                                Uap11_Parameters = attr.Value;
                                if (!attr.Value.Equals(Uap11_Parameters))
                                {
                                    IsBadEntry = true;
                                    DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                                }
                            }
                            else
                            {
                                Uap10_Parameters = attr.Value;
                                if (!attr.Value.Equals(Uap10_Parameters))
                                {
                                    IsBadEntry = true;
                                    DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                                }
                            }
                            break;
                        // Any attribute whose local name is Id lands in Uap11_Id, whatever its
                        // prefix.
                        case "Id":
                            Uap11_Id = attr.Value;
                            if (!attr.Value.Equals(Uap11_Id))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "Subsystem":
                            Uap11_Subsystem = attr.Value;
                            if (!attr.Value.Equals(Uap11_Subsystem))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "SupportsMultipleInstances":
                            Uap11_SupportsMultipleInstances = attr.Value;
                            if (!attr.Value.Equals(Uap11_SupportsMultipleInstances))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "CurrentDirectoryPath":
                            Uap11_CurrentDirectoryPath = attr.Value;
                            if (!attr.Value.Equals(Uap11_CurrentDirectoryPath))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "CompatMode":
                            Desktop7_CompatMode = attr.Value;
                            if (!attr.Value.Equals(Desktop7_CompatMode))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "Scope":
                            Desktop7_Scope = attr.Value;
                            if (!attr.Value.Equals(Desktop7_Scope))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        case "AppLifecycleBehavior":
                            Desktop11_AppLifecycleBehavior = attr.Value;
                            if (!attr.Value.Equals(Desktop11_AppLifecycleBehavior))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            }
                            break;
                        // Category is matched and ignored, with no flag and no log. Names that
                        // match no case fall out of the switch the same way, so unlisted
                        // attributes are neither stored nor reported.
                        case "Category":
                            break;
                    }
                }
                catch (Exception ee)
                {
                    // Any exception from a setter, its validator or the logging call lands here
                    // and marks the whole entry bad.
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }

            // Child elements are not read here; only comment nodes are kept, in document order.
            foreach (XmlNode node2 in node.ChildNodes)
            {
                try
                {
                    switch (Trim_NS(node2.Name))
                    {
                        // XmlNode.Name of a comment node is #comment, which is the name this case
                        // matches.
                        case "#comment":
                            // For a comment node InnerText is the comment text. The formatted
                            // result is what AddToCreatedNode later writes back.
                            XmlCommentList.Add(StaticClass.FormatComment(node2.InnerText));
                            break;
                    }
                }
                catch (Exception ee)
                {
                    // Logged with the parent node's name; because the try is per child, a failure
                    // on one child still lets the remaining children be read.
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }
        }
    }
}
