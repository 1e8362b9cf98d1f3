/*
 * Holds the optional uap10, uap11 and desktop7 attributes that can sit on a package manifest
 * extension element, moves them between XML and this object, and records whether reading went
 * wrong. ReadInXmlNodeData fills the properties and the comment list from a parsed node,
 * AddToCreatedNode writes them back as attributes and comments on a node being built, and Clear
 * and Clone reset or copy them. Every property setter runs a validator and keeps the old value
 * when it fails, without raising anything, and the reader detects that by comparing the stored
 * value with the attribute text. The writer also adds each namespace it needs to the NameSpaces
 * list passed in, so that list changes as a side effect of writing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage
{
    public class PackageExtensionBase
    {
        /// <summary>
        /// Set to true when an attribute value is rejected by its setter or when reading an
        /// attribute or child throws. Within this class only Clear sets it back to false, so one
        /// bad attribute keeps the whole entry flagged.
        /// </summary>
        public bool IsBadEntry;

        private string _Uap10_TrustLevel;
        /// <summary>
        /// Setter pattern used by every property below: null is always stored, so assigning null
        /// clears the value. Any other string is stored only if the validator accepts it; otherwise
        /// the assignment is dropped and the earlier value stays. Because no exception is raised,
        /// callers find out about a rejection only by reading the property back.
        /// </summary>
        public string Uap10_TrustLevel
        {
            get => _Uap10_TrustLevel;
            set
            {
                if (value == null ||
                    Uap10.Statics.Validate_TrustLevel_String(value))
                { _Uap10_TrustLevel = value; }
            }
        }

        private string _Uap10_RuntimeBehavior;
        public string Uap10_RuntimeBehavior
        {
            get => _Uap10_RuntimeBehavior;
            set
            {
                if (value == null ||
                    Uap10.Statics.Validate_RuntimeBehavior_String(value))
                { _Uap10_RuntimeBehavior = value; }
            }
        }


        private string _Uap10_HostId;
        public string Uap10_HostId
        {
            get => _Uap10_HostId;
            set
            {
                if (value == null ||
                    Uap10.Statics.Validate_HostRuntimeId_String(value))
                { _Uap10_HostId = value; }
            }
        }


        private string _Uap10_Parameters;
        public string Uap10_Parameters
        {
            get => _Uap10_Parameters;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Validate_NonEmpty_String(value))
                { _Uap10_Parameters = value; }
            }
        }


        private string _Uap11_Id;
        public string Uap11_Id
        {
            get => _Uap11_Id;
            set
            {
                if (value == null ||
                    Uap11.Statics.Validate_ExtensionId_String(value))
                { _Uap11_Id = value; }
            }
        }

        private string _Uap11_Subsystem;
        public string Uap11_Subsystem
        {
            get => _Uap11_Subsystem;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Validate_Subsystem_String(value))
                { _Uap11_Subsystem = value; }
            }
        }

        private string _Uap11_SupportsMultipleInstances;
        /// <summary>
        /// Stores the manifest's original text rather than a bool. The value is kept only when
        /// Convert_To_Boolean returns non-null, and the converted result is discarded, so whatever
        /// spelling the manifest used is written back unchanged.
        /// </summary>
        public string Uap11_SupportsMultipleInstances
        {
            get => _Uap11_SupportsMultipleInstances;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Convert_To_Boolean(value) != null)
                { _Uap11_SupportsMultipleInstances = value; }
            }
        }

        private string _Uap11_ResourceGroup;
        public string Uap11_ResourceGroup
        {
            get => _Uap11_ResourceGroup;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Validate_AsciiWindowsId_String(value))
                { _Uap11_ResourceGroup = value; }
            }
        }


        private string _Uap11_CurrentDirectoryPath;
        public string Uap11_CurrentDirectoryPath
        {
            get => _Uap11_CurrentDirectoryPath;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Validate_FileNameFullPath_String(value))
                { _Uap11_CurrentDirectoryPath = value; }
            }
        }


        private string _Uap11_Parameters;
        public string Uap11_Parameters
        {
            get => _Uap11_Parameters;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Validate_NonEmpty_String(value))
                { _Uap11_Parameters = value; }
            }
        }


        private string _Desktop7_CompatMode;
        public string Desktop7_CompatMode
        {
            get => _Desktop7_CompatMode;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Validate_CompatMode_String(value))
                { _Desktop7_CompatMode = value; }
            }
        }


        private string _Desktop7_Scope;
        public string Desktop7_Scope
        {
            get => _Desktop7_Scope;
            set
            {
                if (value == null ||
                    GeneralTypes.Statics.Validate_Scope_String(value))
                { _Desktop7_Scope = value; }
            }
        }


        /// <summary>
        /// Text of the XML comments found under the element, in document order. AddToCreatedNode
        /// writes each one back as a child comment of the new node.
        /// </summary>
        public List<string> XmlCommentList { get;  set; } = new List<string>();


        /// <summary>
        /// Resets through the public setters; null passes every setter's check, so each property
        /// really becomes null. Derived classes that override this need to call it, or the base
        /// attributes and the flag are left as they were.
        /// </summary>
        public virtual void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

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
        }

        /// <summary>
        /// Copies only the base attributes; IsBadEntry and XmlCommentList are not carried over, so
        /// the copy starts with an empty comment list and the flag false. The copy is an empty
        /// instance of the same class, so the derived DeepClone methods can cast it back.
        /// </summary>
        public PackageExtensionBase Clone()
        {
            // Builds an empty instance of the runtime type. For a derived type, Activator looks
            // for a public constructor with one parameter and passes it null, so each subclass
            // needs such a constructor that tolerates null, or this call throws. A plain instance
            // is created directly only when the object is exactly this class.
            PackageExtensionBase cloned = GetType() == typeof(PackageExtensionBase) ? new PackageExtensionBase() : (PackageExtensionBase)Activator.CreateInstance(GetType(), new object[] { null });

            // Each copy goes through the public setter, so the validator runs again; values stored
            // here already passed it, so they are accepted. string.Clone returns the same
            // instance, so both objects share the immutable text.
            if (_Uap10_TrustLevel != null)
            { cloned.Uap10_TrustLevel = (string)_Uap10_TrustLevel.Clone(); }
            if (_Uap10_RuntimeBehavior != null)
            { cloned.Uap10_RuntimeBehavior = (string)_Uap10_RuntimeBehavior.Clone(); }
            if (_Uap10_HostId != null)
            { cloned.Uap10_HostId = (string)_Uap10_HostId.Clone(); }
            if (_Uap10_Parameters != null)
            { cloned.Uap10_Parameters = (string)_Uap10_Parameters.Clone(); }

            if (_Uap11_Id != null)
            { cloned.Uap11_Id = (string)_Uap11_Id.Clone(); }
            if (_Uap11_Subsystem != null)
            { cloned.Uap11_Subsystem = (string)_Uap11_Subsystem.Clone(); }
            if (_Uap11_SupportsMultipleInstances != null)
            { cloned.Uap11_SupportsMultipleInstances = (string)_Uap11_SupportsMultipleInstances.Clone(); }
            if (_Uap11_ResourceGroup != null)
            { cloned.Uap11_ResourceGroup = (string)_Uap11_ResourceGroup.Clone(); }
            if (_Uap11_CurrentDirectoryPath != null)
            { cloned.Uap11_CurrentDirectoryPath = (string)_Uap11_CurrentDirectoryPath.Clone(); }
            if (_Uap11_Parameters != null)
            { cloned.Uap11_Parameters = (string)_Uap11_Parameters.Clone(); }

            if (_Desktop7_CompatMode != null)
            { cloned.Desktop7_CompatMode = (string)_Desktop7_CompatMode.Clone(); }
            if (_Desktop7_Scope != null)
            { cloned.Desktop7_Scope = (string)_Desktop7_Scope.Clone(); }

            return cloned;
        }


        /// <summary>
        /// Writes every non-null property as an attribute on xmlNode, then appends the saved
        /// comments as its children. Using_Ns is the namespace of the element itself: an attribute
        /// in the same namespace is written unprefixed, while one in another namespace gets the
        /// prefix and URI of its NameSpaces entry. Attributes come out in a fixed order, uap10
        /// first, then uap11, then desktop7, whatever order they were read in.
        /// </summary>
        public void AddToCreatedNode(
                    XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions,
                    NameSpace Using_Ns, XmlNode xmlNode)
        {
            // Each entry is looked up once here and stays null when the list has no entry for that
            // URI. It is filled in below only if an attribute of that namespace is actually
            // written, so namespaces with no set attributes are never added.
            NameSpace Defined_Uap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            NameSpace Defined_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
            NameSpace Defined_Desktop7 = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri);

            if (Uap10_TrustLevel != null)
            {
                if (Defined_Uap10 == null)
                {
                    // Registers the namespace under the prefix uap10 and fetches the new entry.
                    // Later uap10 attributes in this call then find Defined_Uap10 set and skip
                    // this step. If the list already held the URI under another prefix, that
                    // existing entry and its Key are used instead.
                    NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
                    Defined_Uap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                // Example: writing TrustLevel on an element whose Using_Ns is the uap10 entry
                // gives a plain TrustLevel attribute; on an element in any other namespace it
                // gives Key:TrustLevel bound to the uap10 URI. Every attribute below follows the
                // same rule with its own namespace entry.
                if (Using_Ns != Defined_Uap10)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap10.Key, "TrustLevel", Defined_Uap10.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("TrustLevel");
                }
                attrib.Value = Uap10_TrustLevel;
                // Append adds the attribute at the end of the collection and replaces an attribute
                // with the same qualified name that is already on xmlNode.
                xmlNode.Attributes.Append(attrib);
            }

            if (Uap10_RuntimeBehavior != null)
            {
                if (Defined_Uap10 == null)
                {
                    NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
                    Defined_Uap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap10)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap10.Key, "RuntimeBehavior", Defined_Uap10.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("RuntimeBehavior");
                }
                attrib.Value = Uap10_RuntimeBehavior;
                xmlNode.Attributes.Append(attrib);
            }

            if (Uap10_HostId != null)
            {
                if (Defined_Uap10 == null)
                {
                    NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
                    Defined_Uap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap10)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap10.Key, "HostId", Defined_Uap10.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("HostId");
                }
                attrib.Value = Uap10_HostId;
                xmlNode.Attributes.Append(attrib);
            }

            // Uap10_Parameters and Uap11_Parameters can both be set. They then come out as two
            // attributes that share the local name Parameters but differ in namespace, for example
            // uap10:Parameters and uap11:Parameters on an element in neither namespace. If
            // Using_Ns is one of the two, that one is unprefixed and the other keeps its prefix.
            if (Uap10_Parameters != null)
            {
                if (Defined_Uap10 == null)
                {
                    NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
                    Defined_Uap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap10)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap10.Key, "Parameters", Defined_Uap10.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("Parameters");
                }
                attrib.Value = Uap10_Parameters;
                xmlNode.Attributes.Append(attrib);
            }

            // Same steps as the uap10 blocks, keyed on the uap11 URI and Defined_Uap11. The first
            // uap11 attribute written adds the uap11 entry if it is missing, and the rest reuse
            // it.
            if (Uap11_Id != null)
            {
                if (Defined_Uap11 == null)
                {
                    NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                    Defined_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap11)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap11.Key, "Id", Defined_Uap11.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("Id");
                }
                attrib.Value = Uap11_Id;
                xmlNode.Attributes.Append(attrib);
            }
            if (Uap11_Subsystem != null)
            {
                if (Defined_Uap11 == null)
                {
                    NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                    Defined_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap11)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap11.Key, "Subsystem", Defined_Uap11.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("Subsystem");
                }
                attrib.Value = Uap11_Subsystem;
                xmlNode.Attributes.Append(attrib);
            }
            if (Uap11_SupportsMultipleInstances != null)
            {
                if (Defined_Uap11 == null)
                {
                    NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                    Defined_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap11)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap11.Key, "SupportsMultipleInstances", Defined_Uap11.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("SupportsMultipleInstances");
                }
                attrib.Value = Uap11_SupportsMultipleInstances;
                xmlNode.Attributes.Append(attrib);
            }
            if (Uap11_ResourceGroup != null)
            {
                if (Defined_Uap11 == null)
                {
                    NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                    Defined_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap11)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap11.Key, "ResourceGroup", Defined_Uap11.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("ResourceGroup");
                }
                attrib.Value = Uap11_ResourceGroup;
                xmlNode.Attributes.Append(attrib);
            }

            if (Uap11_CurrentDirectoryPath != null)
            {
                if (Defined_Uap11 == null)
                {
                    NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                    Defined_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap11)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap11.Key, "CurrentDirectoryPath", Defined_Uap11.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("CurrentDirectoryPath");
                }
                attrib.Value = Uap11_CurrentDirectoryPath;
                xmlNode.Attributes.Append(attrib);
            }
            if (Uap11_Parameters != null)
            {
                if (Defined_Uap11 == null)
                {
                    NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                    Defined_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Uap11)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Uap11.Key, "Parameters", Defined_Uap11.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("Parameters");
                }
                attrib.Value = Uap11_Parameters;
                xmlNode.Attributes.Append(attrib);
            }

            // Same steps again for desktop7: the entry is added under the prefix desktop7 only if
            // CompatMode or Scope is set and the URI is not already listed.
            if (Desktop7_CompatMode != null)
            {
                if (Defined_Desktop7 == null)
                {
                    NameSpaceDefinitions.AddToList("desktop7", Desktop7.DeclareNameSpace.uri);
                    Defined_Desktop7 = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Desktop7)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Desktop7.Key, "CompatMode", Defined_Desktop7.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("CompatMode");
                }
                attrib.Value = Desktop7_CompatMode;
                xmlNode.Attributes.Append(attrib);
            }
            if (Desktop7_Scope != null)
            {
                if (Defined_Desktop7 == null)
                {
                    NameSpaceDefinitions.AddToList("desktop7", Desktop7.DeclareNameSpace.uri);
                    Defined_Desktop7 = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri);
                }

                XmlAttribute attrib;
                if (Using_Ns != Defined_Desktop7)
                {
                    attrib = WriteManifestDoc.CreateAttribute(Defined_Desktop7.Key, "Scope", Defined_Desktop7.Value);
                }
                else
                {
                    attrib = WriteManifestDoc.CreateAttribute("Scope");
                }
                attrib.Value = Desktop7_Scope;
                xmlNode.Attributes.Append(attrib);
            }

            // Comments are added only after all attributes, as children in list order, so they
            // follow any children xmlNode already has. A null list is skipped rather than
            // throwing.
            if (XmlCommentList != null)
            {
                foreach (string XmlCmmnt in XmlCommentList)
                {
                    XmlComment aa = WriteManifestDoc.CreateComment(XmlCmmnt);
                    xmlNode.AppendChild(aa);
                }
            }
        }


        /// <summary>
        /// Fills the properties from node's attributes and collects its comment children. Each
        /// attribute is handled in its own try, so one failure flags IsBadEntry and is logged, and
        /// reading moves on to the next attribute. Names that match no case are ignored without a
        /// flag. Nothing is cleared first: properties change only for attributes present, and
        /// comments are appended to XmlCommentList, so a second call on the same object adds them
        /// again.
        /// </summary>
        public virtual void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute nodeAttr in node.Attributes)
            {
                try
                {
                    // Matching is on the name as Trim_NS returns it. The Parameters and
                    // ResourceGroup cases also check the full qualified name in nodeAttr.Name to
                    // tell namespaces apart.
                    switch (GeneralTypes.Statics.Trim_NS(nodeAttr.Name))
                    {
                        case "TrustLevel":
                            // Assign, then read back. Because the setter drops an invalid value
                            // and keeps the old one, a mismatch means the value was rejected.
                            // Example: TrustLevel="xyz" on a fresh object, if the validator
                            // rejects it, leaves the property null; "xyz".Equals(null) is false,
                            // so IsBadEntry becomes true and the attribute is reported. Every case
                            // below uses the same check.
                            Uap10_TrustLevel = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Uap10_TrustLevel))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "RuntimeBehavior":
                            Uap10_RuntimeBehavior = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Uap10_RuntimeBehavior))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "HostId":
                            Uap10_HostId = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Uap10_HostId))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "Parameters":
                            // The choice rests on the prefix text, not on the namespace URI.
                            // uap11:Parameters goes to Uap11_Parameters, and any other form goes
                            // to Uap10_Parameters, including an unprefixed Parameters or one under
                            // a different prefix.
                            if (nodeAttr.Name.StartsWith("uap11"))
                            {
                                Uap11_Parameters = nodeAttr.Value;
                                if (!nodeAttr.Value.Equals(Uap11_Parameters))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                                }
                            }
                            else
                            {
                                // If both uap10:Parameters and an unprefixed Parameters are
                                // present, both land here and the later one in document order
                                // wins. The read-back check then compares against that later
                                // value.
                                Uap10_Parameters = nodeAttr.Value;
                                if (!nodeAttr.Value.Equals(Uap10_Parameters))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                                }
                            }
                            break;

                        case "Id":
                            Uap11_Id = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Uap11_Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "Subsystem":
                            Uap11_Subsystem = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Uap11_Subsystem))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "SupportsMultipleInstances":
                            Uap11_SupportsMultipleInstances = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Uap11_SupportsMultipleInstances))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "ResourceGroup":
                            // Only the uap11 attribute has a property here; an unprefixed
                            // ResourceGroup is not turned into the uap11 one.
                            if (nodeAttr.Name.StartsWith("uap11"))
                            {
                                Uap11_ResourceGroup = nodeAttr.Value;
                                if (!nodeAttr.Value.Equals(Uap11_ResourceGroup))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                                }
                            }
                            break;

                        case "CurrentDirectoryPath":
                            Uap11_CurrentDirectoryPath = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Uap11_CurrentDirectoryPath))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "CompatMode":
                            Desktop7_CompatMode = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Desktop7_CompatMode))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        case "Scope":
                            Desktop7_Scope = nodeAttr.Value;
                            if (!nodeAttr.Value.Equals(Desktop7_Scope))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nodeAttr.Name, nodeAttr.Value, node.Name);
                            }
                            break;

                        // Not stored anywhere, so AddToCreatedNode never writes a Category
                        // attribute from this object. It is not flagged either.
                        case "Category":  // Referenced, but unused by this program
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised while handling this attribute marks the entry bad and
                    // is logged with the element name. The loop then carries on with the next
                    // attribute.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            // Only comment children are kept by this loop. Child elements and text nodes match no
            // case and are left alone.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            // The comment text passes through FormatComment before it is stored.
                            // AddToCreatedNode writes back the stored text, so any change
                            // FormatComment makes shows up in the written manifest.
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one child is flagged and logged, and the remaining children are
                    // still read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
        }

    }
}
