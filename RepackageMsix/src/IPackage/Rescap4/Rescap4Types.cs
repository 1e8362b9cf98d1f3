using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Rescap4
{
    #region Main Structure Classes

    /// <summary>
    /// Mirrors one PrimaryInteropAssemblies manifest element. Every attribute goes through a
    /// validating setter, so a stored value is either null or one that passed its check.
    /// </summary>
    public class PrimaryInteropAssemblies
    {
        #region Global Properties, Methods, ...etc...

        // What does this property mean?  Incorrect value?  Invalid value?  Unexpected Value?  Error creating value?
        //  Defaults and Ommitted values that are optional do NOT set this as a real error.
        //     It means there was a problem loading a value (or even a Node). Perhaps the program needs to be updated.
        //     It could also indicate that a cleanup of the original manifest file should be done.
        public bool IsBadEntry = false;

        #region Data Values

        /// <summary>
        /// Comments read from the element are kept here, but CreateNode never writes them back, so
        /// they are lost on a read and write round trip.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        // Required If Elements, samples are listed at the end of these contained elements
        public List<Redirect> RedirectList { get; set; } = new List<Redirect>();

        #endregion


        #region Private Methods and Classes

        // !!!
        // Private Data
        private string _AssemblyName;
        /// <summary>
        /// These fields stay null until a valid value is assigned. CreateNode leaves out any
        /// attribute whose field is still null.
        /// </summary>
        private string _AssemblyVersion;
        private string _PublicKey;
        private string _MachineType;
        private string _TargetClrVersion;
        private string _FolderPath;

        #endregion

        #endregion


        #region Public Getters & Setters

        /// <summary>
        /// Each setter quietly ignores a value that fails validation and keeps the previous one.
        /// Nothing is thrown, so callers have to read the property back to find out whether the
        /// value was accepted.
        /// </summary>
        public string AssemblyName
        {
            get
            {
                return _AssemblyName;
            }
            set
            {
                // Null is always let through so that Clear can reset the field. Only non-null
                // values are validated.
                if (value == null || value.Validate_NonEmpty_String())
                {
                    _AssemblyName = value;
                }
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return _AssemblyVersion;
            }
            set
            {
                if (value == null || value.Validate_VersionQuad_String())
                {
                    _AssemblyVersion = value;
                }
            }
        }

        public string PublicKey
        {
            get
            {
                return _PublicKey;
            }
            set
            {
                // This setter calls the local Statics class directly rather than an extension
                // method, because the public-key check is defined in this file.
                if (value == null || Statics.Validate_PublicKey_String(value))
                {
                    _PublicKey = value;
                }
            }
        }

        public string MachineType
        {
            get
            {
                return _MachineType;
            }
            set
            {
                if (value == null || value.Validate_Architecture_String())
                {
                    _MachineType = value;
                }
            }
        }

        public string TargetClrVersion
        {
            get
            {
                return _TargetClrVersion;
            }
            set
            {
                // TargetClrVersion only accepts the short two- or three-part version form, while
                // AssemblyVersion only accepts the four-part form.
                if (value == null || value.Validate_VersionDuoOrTrio_String())
                {
                    _TargetClrVersion = value;
                }
            }
        }

        public string FolderPath
        {
            get
            {
                return _FolderPath;
            }
            set
            {
                if (value == null || value.Validate_FileName_String())
                {
                    _FolderPath = value;
                }
            }
        }

        #endregion


        #region Constructors and Clear Method

        /// <summary>
        /// A null node gives an empty instance. DeepClone depends on this to build its copy without
        /// parsing anything.
        /// </summary>
        public PrimaryInteropAssemblies(XmlNode node)
        {
            // Clear runs first so every field has a known value before the attributes are read.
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


            AssemblyName = null;
            AssemblyVersion = null;
            PublicKey = null;
            MachineType = null;
            TargetClrVersion = null;
            FolderPath = null;

            RedirectList.Clear();
        }
        #endregion


        #region Clone Method

        public PrimaryInteropAssemblies DeepClone()
        {
            // The copy starts empty. Each value is then assigned through its setter, so it is
            // validated again.
            PrimaryInteropAssemblies ret = new PrimaryInteropAssemblies(null);

            // Fields are read directly so the source getters are skipped, and null fields are left
            // as they are on the copy. IsBadEntry and XmlCommentList are not copied.
            if (this._AssemblyName != null) ret.AssemblyName = (string)this._AssemblyName.Clone();
            if (this._AssemblyVersion != null) ret.AssemblyVersion = (string)this._AssemblyVersion.Clone();
            if (this._PublicKey != null) ret.PublicKey = (string)this._PublicKey.Clone();
            if (this._MachineType != null) ret.MachineType = (string)this._MachineType.Clone();
            if (this._TargetClrVersion != null) ret.TargetClrVersion = (string)this._TargetClrVersion.Clone();
            if (this._FolderPath != null) ret.FolderPath = (string)this._FolderPath.Clone();

            // Each Redirect is deep-cloned, so the copy and the source share no list entries.
            foreach (Redirect AnIndividualEntry in this.RedirectList)
            {
                ret.RedirectList.Add(AnIndividualEntry.DeepClone());
            }

            return ret;
        }
        #endregion


        #region Manifest Creation Method

        /// <summary>
        /// Builds the element in the rescap4 namespace and registers that namespace the first time
        /// it is needed. Attributes are written in a fixed order, and each Redirect becomes a child
        /// element.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace currentNameSpaceEntry = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // If the namespace is not registered yet, it is added under the rescap4 prefix and
            // then looked up again. This lookup has no null fallback, unlike the one in the
            // rescap3 CreateNode.
            if (currentNameSpaceEntry == null)
            {
                NameSpaceDefinitions.AddToList("rescap4", DeclareNameSpace.uri);
                currentNameSpaceEntry = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Create the Node itself
            XmlNode ret = WriteManifestDoc.CreateNode(XmlNodeType.Element, currentNameSpaceEntry.Key, "PrimaryInteropAssemblies", currentNameSpaceEntry.Value);

            // Set the Node's Attributes
            #region Create Node Attributes
            if (this.AssemblyName != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("AssemblyName");
                attr.Value = this.AssemblyName;

                ret.Attributes.Append(attr);
            }

            if (this.AssemblyVersion != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("AssemblyVersion");
                attr.Value = this.AssemblyVersion;

                ret.Attributes.Append(attr);
            }

            if (this.PublicKey != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("PublicKey");
                attr.Value = this.PublicKey;

                ret.Attributes.Append(attr);
            }

            if (this.MachineType != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("MachineType");
                attr.Value = this.MachineType;

                ret.Attributes.Append(attr);
            }

            if (this.TargetClrVersion != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("TargetClrVersion");
                attr.Value = this.TargetClrVersion;

                ret.Attributes.Append(attr);
            }

            if (this.FolderPath != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("FolderPath");
                attr.Value = this.FolderPath;

                ret.Attributes.Append(attr);
            }

            #endregion

            // Add its childnodes
            #region Child Nodes

            foreach (Redirect AnIndividualEntry in this.RedirectList)
            {
                XmlNode subnode = AnIndividualEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Redirect");
                ret.AppendChild(subnode);
            }

            #endregion

            return ret;
        }

        #endregion


        #region Get Xml Node Attributes, Children Nodes (recursive)

        // !!!
        // Reminder.. when you write these (the XmlDocument Nodes)..  Attributes are sub-nodes

        private void ReadInXmlNodeData(XmlNode node)
        {
            // First get the Attributes
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Attribute names are compared after Trim_NS, so a prefixed attribute name
                    // matches the same case as an unprefixed one.
                    switch (attr.Name.Trim_NS())
                    {
                        case "AssemblyName":
                            // Set it so the Property mutator vets it.
                            this.AssemblyName = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(AssemblyName))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "AssemblyVersion":
                            // Set it so the Property mutator vets it.
                            this.AssemblyVersion = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(AssemblyVersion))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "PublicKey":
                            // Set it so the Property mutator vets it.
                            this.PublicKey = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(PublicKey))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "MachineType":
                            // Set it so the Property mutator vets it.
                            this.MachineType = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(MachineType))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "TargetClrVersion":
                            // Set it so the Property mutator vets it.
                            this.TargetClrVersion = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(TargetClrVersion))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "FolderPath":
                            // Set it so the Property mutator vets it.
                            this.FolderPath = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(FolderPath))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        // Any attribute name not handled here marks the entry bad, and the
                        // attribute is dropped from the output.
                        default:
                            // Shouldn't Happen?
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Shouldn't Happen!
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Then get the Top Node's Children
            #region Child Nodes

            foreach (XmlNode subnode in node.ChildNodes)
            {
                try
                {
                    // XmlNode.Name is "#comment" for comment nodes, so they are routed here
                    // alongside the elements.
                    switch (subnode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(subnode.InnerText.FormatComment());
                            break;

                        case "Redirect":
                            Redirect tempRequiresSpecificFramework = new Redirect(subnode);
                            // A bad Redirect is left out of the list and only marks the parent
                            // bad. Its own logging has already happened inside the Redirect
                            // constructor.
                            if (tempRequiresSpecificFramework.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                            }
                            else
                            {
                                // !!! MS Documentation: Number Of Times Element Can Appear: 10,000
                                if (RedirectList.Count < 10000)
                                {
                                    RedirectList.Add(tempRequiresSpecificFramework);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subnode.Name, "Too many entries");
                                }
                            }
                            break;

                        // Unknown child elements are only logged. Unlike unknown attributes, they
                        // do not set IsBadEntry.
                        default:
                            // Shouldn't happen?
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subnode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Shouldn't Happen!
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            #endregion

            // Verify Requirements
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// The element passes only if all six attributes hold accepted values. A missing or
        /// rejected value for any of them fails the check, even for attributes whose comments call
        /// them optional.
        /// </summary>
        private bool VerifyRequirements()
        {
            // Requirements..
            if ((this.AssemblyName == null) || // "In Memory Path", Required If, rest of element is Optional
                (this.AssemblyVersion == null) || // "4 Part Version", Optional
                (this.PublicKey == null) || // "Public Key in Hexidecimal...", Optional
                (this.MachineType == null) || // "Machine Type"", Optional
                (this.TargetClrVersion == null) || // "CLR Target Version", Optional
                (this.FolderPath == null)) // "Folder Path", Optional
            {
                return false;
            }

            // Child nodes with max occurences
            if ((this.RedirectList.Count > 10000))    // "Redirect Entry",                    Required If,    max Occurences 10,000
            {
                return false;
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Mirrors one Redirect child element. It uses the same validate-on-set pattern as
    /// PrimaryInteropAssemblies, with Version in place of AssemblyName.
    /// </summary>
    public class Redirect
    {
        #region Global Properties, Methods, ...etc...

        // What does this property mean?  Incorrect value?  Invalid value?  Unexpected Value?  Error creating value?
        //  Defaults and Ommitted values that are optional do NOT set this as a real error.
        //     It means there was a problem loading a value (or even a Node). Perhaps the program needs to be updated.
        //     It could also indicate that a cleanup of the original manifest file should be done.
        public bool IsBadEntry = false;

        #region Data Values

        public List<string> XmlCommentList { get; set; } = new List<string>();

        #endregion


        #region Private Methods and Classes

        // !!!
        // Private Data
        private string _Version;
        private string _AssemblyVersion;
        private string _PublicKey;
        private string _MachineType;
        private string _TargetClrVersion;
        private string _FolderPath;

        #endregion

        #endregion


        #region Public Getters & Setters

        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                // Version uses the two- or three-part version check, the same one used for
                // TargetClrVersion.
                if (value == null || value.Validate_VersionDuoOrTrio_String())
                {
                    _Version = value;
                }
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return _AssemblyVersion;
            }
            set
            {
                if (value == null || value.Validate_VersionQuad_String())
                {
                    _AssemblyVersion = value;
                }
            }
        }

        public string PublicKey
        {
            get
            {
                return _PublicKey;
            }
            set
            {
                if (value == null || Statics.Validate_PublicKey_String(value))
                {
                    _PublicKey = value;
                }
            }
        }

        public string MachineType
        {
            get
            {
                return _MachineType;
            }
            set
            {
                if (value == null || value.Validate_Architecture_String())
                {
                    _MachineType = value;
                }
            }
        }

        public string TargetClrVersion
        {
            get
            {
                return _TargetClrVersion;
            }
            set
            {
                if (value == null || value.Validate_VersionDuoOrTrio_String())
                {
                    _TargetClrVersion = value;
                }
            }
        }

        public string FolderPath
        {
            get
            {
                return _FolderPath;
            }
            set
            {
                if (value == null || value.Validate_FileName_String())
                {
                    _FolderPath = value;
                }
            }
        }

        #endregion


        #region Constructors and Clear Method

        public Redirect(XmlNode node)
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


            Version = null;
            AssemblyVersion = null;
            PublicKey = null;
            MachineType = null;
            TargetClrVersion = null;
            FolderPath = null;
        }
        #endregion


        #region Clone Method

        public Redirect DeepClone()
        {
            // The copy starts empty and each non-null field is reassigned through its validating
            // setter. IsBadEntry and XmlCommentList are not copied.
            Redirect ret = new Redirect(null);

            if (this._Version != null) ret.Version = (string)this._Version.Clone();
            if (this._AssemblyVersion != null) ret.AssemblyVersion = (string)this._AssemblyVersion.Clone();
            if (this._PublicKey != null) ret.PublicKey = (string)this._PublicKey.Clone();
            if (this._MachineType != null) ret.MachineType = (string)this._MachineType.Clone();
            if (this._TargetClrVersion != null) ret.TargetClrVersion = (string)this._TargetClrVersion.Clone();
            if (this._FolderPath != null) ret.FolderPath = (string)this._FolderPath.Clone();

            return ret;
        }
        #endregion


        #region Manifest Creation Method

        /// <summary>
        /// The element name is passed in by the caller, and the parent always passes "Redirect".
        /// The stored comments are written as child comment nodes after the attributes.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            NameSpace currentNameSpaceEntry = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (currentNameSpaceEntry == null)
            {
                NameSpaceDefinitions.AddToList("rescap4", DeclareNameSpace.uri);
                currentNameSpaceEntry = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Create the Node itself
            XmlNode ret = WriteManifestDoc.CreateNode(XmlNodeType.Element, currentNameSpaceEntry.Key, Node_Name, currentNameSpaceEntry.Value);

            // Set the Node's Attributes
            #region Create Node Attributes

            if (this.Version != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Version");
                attr.Value = this.Version;

                ret.Attributes.Append(attr);
            }

            if (this.AssemblyVersion != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("AssemblyVersion");
                attr.Value = this.AssemblyVersion;

                ret.Attributes.Append(attr);
            }

            if (this.PublicKey != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("PublicKey");
                attr.Value = this.PublicKey;

                ret.Attributes.Append(attr);
            }

            if (this.MachineType != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("MachineType");
                attr.Value = this.MachineType;

                ret.Attributes.Append(attr);
            }

            if (this.TargetClrVersion != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("TargetClrVersion");
                attr.Value = this.TargetClrVersion;

                ret.Attributes.Append(attr);
            }

            if (this.FolderPath != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("FolderPath");
                attr.Value = this.FolderPath;

                ret.Attributes.Append(attr);
            }

            #endregion

            // XmlCommentList is initialised when the object is built, but the property is
            // settable, so it could be set to null later. This guard covers that case.
            if (this.XmlCommentList != null)
            {
                foreach (string AnIndividualComment in this.XmlCommentList)
                {
                    XmlComment NewNode = WriteManifestDoc.CreateComment(AnIndividualComment);
                    ret.AppendChild(NewNode);
                }
            }

            return ret;
        }

        #endregion


        #region Get Xml Node Attributes, Children Nodes (recursive)

        private void ReadInXmlNodeData(XmlNode node)
        {
            // First get the Attributes
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        case "Version":
                            // Set it so the Property mutator vets it.
                            this.Version = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(Version))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "AssemblyVersion":
                            // Set it so the Property mutator vets it.
                            this.AssemblyVersion = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(AssemblyVersion))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "PublicKey":
                            // Set it so the Property mutator vets it.
                            this.PublicKey = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(PublicKey))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "MachineType":
                            // Set it so the Property mutator vets it.
                            this.MachineType = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(MachineType))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "TargetClrVersion":
                            // Set it so the Property mutator vets it.
                            this.TargetClrVersion = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(TargetClrVersion))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "FolderPath":
                            // Set it so the Property mutator vets it.
                            this.FolderPath = attr.Value;

                            // If the Output doesn't match the Input, the Input is most likely bad.. let's dump out the requirements.
                            if (!attr.Value.Equals(FolderPath))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        default:
                            // Shouldn't Happen?
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Shouldn't Happen!
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Then get the Top Node's Children
            #region Child Nodes

            foreach (XmlNode subnode in node.ChildNodes)
            {
                try
                {
                    // A comment is the only child this element allows. Any other child marks it
                    // bad.
                    if (subnode.Name.Trim_NS().Equals("#comment"))
                    {
                        this.XmlCommentList.Add(subnode.InnerText.FormatComment());
                    }
                    else
                    {
                        // Shouldn't happen?
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subnode.Name);
                    }
                }
                catch (Exception ex)
                {
                    // Shouldn't Happen!
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            #endregion

            // Verify Requirements
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// All six attributes must be present and valid. A missing Version, or any other missing
        /// value, makes the entry bad.
        /// </summary>
        private bool VerifyRequirements()
        {
            // Requirements..
            if ((this.Version == null) || // "Redirect Entry .NET Version", Required If
                (this.AssemblyVersion == null) || // "Redirect Entry Assembly Version", Optional
                (this.PublicKey == null) || // "Public Key in Hexidecimal...", Optional
                (this.MachineType == null) || // "Machine Type"", Optional
                (this.TargetClrVersion == null) || // "CLR Target Version", Optional
                (this.FolderPath == null)) // "Folder Path", Optional
            {
                return false;
            }

            return true;
        }
        #endregion
    }


    #endregion


    #region NameSpace Static

    public static class DeclareNameSpace
    {
        /// <summary>
        /// URI is computed once from uri when the class is first used. Changing uri at run time
        /// does not update URI.
        /// </summary>
        public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/4";
        public static string URI = uri.ToUpper();
        public static string prefix = "rescap4";
    }

    #endregion


    #region Statics

    public static class Statics
    {
        // Validate a "good" public key value string (hexadecimal characters).
        // Given Example, not a REAL key pair...
        // PublicKey="9cb8c7a7faaaa602"
        public static bool Validate_PublicKey_String(string test)
        {
            string PublicKeyWithV1 = "[0-9a-fA-F]";

            if (test == null)
            {
                return false;
            }

            if (!test.Validate_NonEmpty_String())
            {
                return false;
            }

            Regex ValidateValueString = new Regex(PublicKeyWithV1);
            if (ValidateValueString.IsMatch(test))
            {
                return true;
            }

            return false;
        }

        // The type of entry registry key must be in this format...
        //       HKEY_CURRENT_USER\
        //       HKEY_LOCAL_MACHINE\SOFTWARE\
        //
        public static bool Validate_RegistryPath_String(string test)
        {
            // The array name is reused from the public-key check, but here it holds the registry
            // path patterns.
            string[] PublicKeyWithV1 = { @"[hH][kK][eE][yY]_[cC][uU][rR][rR][eE][nN][tT]_[uU][sS][eE][rR]\\.+"     // "HKEY_CURRENT_USER\"
                                         ,@"[hH][kK][eE][yY]_[lL][oO][cC][aA][lL]_[mM][aA][cC][hH][iI][nN][eE]\\[sS][oO][fF][tT][wW][aA][rR][eE]\\.+"       // "HKEY_LOCAL_MACHINE\SOFTWARE\"
                                         ,@"[hH][kK][eE][yY]_[uU][sS][eE][rR][sS]\\[sS][oO][fF][tT][wW][aA][rR][eE]\\.+"         // "HKEY_USERS\SOFTWARE\"
                                         ,@"[hH][kK][eE][yY]_[cC][uU][rR][rR][eE][nN][tT]_[cC][oO][nN][fF][iI][gG]\\[sS][oO][fF][tT][wW][aA][rR][eE]\\.+"  // "HKEY_CURRENT_CONFIG\SOFTWARE\"
                                         ,@"[hH][kK][cC][uU]\\.+"     // "HKCU\"
                                         ,@"[hH][kK][lL][mM]\\[sS][oO][fF][tT][wW][aA][rR][eE]\\.+"       // "HKLM\SOFTWARE\"
                                         ,@"[hH][kK][uU]\\[sS][oO][fF][tT][wW][aA][rR][eE]\\.+"         // "HKU\SOFTWARE\"
                                         ,@"[hH][kK][cC][cC]\\[sS][oO][fF][tT][wW][aA][rR][eE]\\.+"  // "HKCC\SOFTWARE\"
                                       };

            if (test == null)
            {
                return false;
            }

            if (!test.Validate_NonEmpty_String())
            {
                return false;
            }

            foreach (string AnIndividualEntry in PublicKeyWithV1)
            {
                // A new Regex is built for every pattern on every call. The first pattern that
                // matches returns true.
                Regex ValidateValueString = new Regex(AnIndividualEntry);
                if (ValidateValueString.IsMatch(test))
                {
                    return true;
                }
            }

            return false;
        }

        // Check that the value type is within this list..
        //     REG_SZ", "REG_BINARY", "REG_DWORD", "REG_QWORD", "REG_MULTI_SZ", "REG_EXPAND_SZ"
        public static bool Validate_ValueType_String(string test)
        {
            if (test.Equals("REG_SZ")) { return true; }
            if (test.Equals("REG_BINARY")) { return true; }
            if (test.Equals("REG_DWORD")) { return true; }
            if (test.Equals("REG_QWORD")) { return true; }
            if (test.Equals("REG_MULTI_SZ")) { return true; }
            if (test.Equals("REG_EXPAND_SZ")) { return true; }

            return false;
        }

    }

    #endregion
}
