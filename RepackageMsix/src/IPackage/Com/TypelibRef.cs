/*
 * Parses, checks, clones and writes three COM type library manifest elements: TypeLib with its
 * Version children, a type library path element, and a type library reference. Each class works
 * the same way. The constructor calls Clear, then ReadInXmlNodeData walks the attributes and child
 * nodes and stores values through validating setters. It raises IsBadEntry on any rejected,
 * unknown or throwing item, and VerifyRequirements then checks the one required value. CreateNode
 * goes the other way: it registers the COM namespace under the prefix "com" if the shared
 * NameSpaces list lacks it, then writes only the non-null values, followed by the saved comments.
 * DeepClone builds an empty instance and fills it through the same setters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;

namespace RepackageMsix.IPackage.Com
{
    using IPackage = global::RepackageMsix.IPackage;

    //*****************************************************
    public class TypeLib
    {
        /// <summary>
        /// Raised by parsing when a value is rejected, an attribute or child is unknown, a Version
        /// child fails, a step throws or Id is missing; only Clear resets it.
        /// </summary>
        public bool IsBadEntry;

        //-------------------------------------
        public List<string> XmlCommentList { get; set; } = new List<string> ();

        /// <summary>
        /// Holds only the Version children that parsed cleanly, in document order; rejected ones
        /// are logged and left out.
        /// </summary>
        public List<ComTypeLibVersion> ComVersionList { get; set; } = new List<ComTypeLibVersion> ();

        //-------------------------------------
        private string _Id;
        /// <summary>
        /// A value failing Validate_GUID_String is dropped without error and the field keeps what
        /// it held before; the read loop detects this by comparing the attribute text with the
        /// property afterward.
        /// </summary>
        public string Id {
            get {
                return _Id;
            }

            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_GUID_String (value)) {
                    _Id = value;
                }
            }
        }

        //-------------------------------------
        private string _ProxyStubClsid;
        /// <summary>
        /// Same silent-reject rule as Id: an invalid string leaves the previous value in place.
        /// </summary>
        public string ProxyStubClsid {
            get {
                return _ProxyStubClsid;
            }

            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_GUID_String (value)) {
                    _ProxyStubClsid = value;
                }
            }
        }

        //-------------------------------------
        private string _SynchronousInterface;
        /// <summary>
        /// Same silent-reject GUID rule as Id.
        /// </summary>
        public string SynchronousInterface {
            get {
                return _SynchronousInterface;
            }

            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_GUID_String (value)) {
                    _SynchronousInterface = value;
                }
            }
        }

        //-------------------------------------
        private string _AsynchronousInterface;
        /// <summary>
        /// Same silent-reject GUID rule as Id.
        /// </summary>
        public string AsynchronousInterface {
            get {
                return _AsynchronousInterface;
            }

            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_GUID_String (value)) {
                    _AsynchronousInterface = value;
                }
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TypeLib (XmlNode node)
        {
            // Clear runs before parsing so every value starts null and IsBadEntry false; with a
            // null node the instance stays that way, which is how DeepClone gets a blank target.
            Clear ();

            // -----
            if (node != null) {
                ReadInXmlNodeData (node);
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public void Clear ()
        {
            IsBadEntry = false;

            XmlCommentList.Clear ();
            // Assigning null through the setters always takes effect, because null skips
            // validation.
            Id = null;
            ProxyStubClsid = null;
            SynchronousInterface = null;
            AsynchronousInterface = null;
            // The lists are emptied in place rather than replaced, so anyone holding a reference
            // to them sees the reset.
            ComVersionList.Clear ();
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TypeLib DeepClone ()
        {
            // The clone keeps the four GUID strings and the versions; comments are not copied.
            TypeLib newOne = new TypeLib (null);

            // Values go back through the public setters and are validated again; a value stored in
            // the field already passed that check once. IsBadEntry is not carried over, so the
            // clone starts unflagged.
            if (this._Id != null) {
                newOne.Id = (string)this._Id.Clone ();
            }

            if (this._ProxyStubClsid != null) {
                newOne.ProxyStubClsid = (string)this._ProxyStubClsid.Clone ();
            }

            if (this._SynchronousInterface != null) {
                newOne.SynchronousInterface = (string)this._SynchronousInterface.Clone ();
            }

            if (this._AsynchronousInterface != null) {
                newOne.AsynchronousInterface = (string)this._AsynchronousInterface.Clone ();
            }

            // Each version goes through its own DeepClone rather than being added to the new list
            // by reference.
            foreach (ComTypeLibVersion v in ComVersionList) {
                newOne.ComVersionList.Add (v.DeepClone ());
            }

            return newOne;
        }

        //*****************************************************
        // XmlDocument.CreateNode () creates a new XmlNode node of the given type.
        // Node types ascribed this way do not have to be defined.
        // Xmlnode Elements will write out the tag as ns:tag with this method,
        // use output its XML to the raw text to set the namespace on the output.
        public XmlNode CreateNode (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Namespaces have to be added to the NameSpaceDefinitions
            // otherwise the attribute name spaces ARE set but all the parent
            // xmlns:parent_nsname is NOT SET and is not correct.
            NameSpace Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);

            // The prefix "com" is registered only when no entry has the COM URI yet; the second
            // FindByUrl then fetches the entry just added, so Node_ns refers to it below.
            if (Node_ns == null) {
                NameSpaceDefinitions.AddToList ("com", IPackage.Com.DeclareNameSpace.uri);
                Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);
            }

            // Node_ns.Key is passed as the element prefix and Node_ns.Value as its namespace URI.
            XmlNode theNode = WriteManifestDoc.CreateNode (XmlNodeType.Element, Node_ns.Key, "TypeLib", Node_ns.Value);

            // Null values are omitted, so a missing or rejected GUID produces no attribute rather
            // than an empty one; attributes always come out in this fixed order, whatever the
            // input order was.
            if (Id != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("Id");
                NewNameValueXmlAttributeObj.Value = Id;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            if (ProxyStubClsid != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("ProxyStubClsid");
                NewNameValueXmlAttributeObj.Value = ProxyStubClsid;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            if (SynchronousInterface != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("SynchronousInterface");
                NewNameValueXmlAttributeObj.Value = SynchronousInterface;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            if (AsynchronousInterface != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("AsynchronousInterface");
                NewNameValueXmlAttributeObj.Value = AsynchronousInterface;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            //--------
            if (ComVersionList != null) {
                // Versions are appended before the comments, so on output every saved comment
                // follows all Version elements, whatever their original positions.
                foreach (ComTypeLibVersion aVersion in ComVersionList) {
                    XmlNode TheResult = aVersion.CreateNode (WriteManifestDoc, NameSpaceDefinitions);

                    // This appends the new node to the 'parent' one.
                    theNode.AppendChild (TheResult);
                }
            }

            //--------
            if (XmlCommentList != null) {
                foreach (string aComment in XmlCommentList) {
                    XmlComment newComment = WriteManifestDoc.CreateComment (aComment);

                    theNode.AppendChild (newComment);
                }
            }

            return theNode;
        }

        //*****************************************************
        // True if this instance's ID matches the given string
        public bool IsTypelibDefined (string typelib)
        {
            // Returns false when either side is null. An input starting with a brace has its first
            // and last characters dropped, and the rest is compared with Id ignoring case.
            // Example: "{AB12}" becomes "AB12" and matches an Id of "ab12".
            if (typelib != null && Id != null) {
                string InCompareString = typelib;

                // Only the opening brace is tested; the last character is removed whatever it is.
                if ((typelib).StartsWith ("{")) {
                    // Strip out the { } braces
                    InCompareString = typelib.Substring (1, (typelib.Length - 2));
                }

                if (Id.Equals (InCompareString, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }

            return false;
        }

        //*****************************************************
        // This method returns nothing, it just may update IsBadEntry
        private void ReadInXmlNodeData (XmlNode node)
        {
            // Attributes ////////////////////////////////////
            // Check all the present values on the node.
            // Type of desired node's expected attribute names and values.

            foreach (XmlAttribute attrib in node.Attributes) {
                // Each attribute has its own try, so an exception while reading one is logged and
                // flags the entry, but the loop goes on to the next attribute.
                try {
                    switch (GeneralTypes.Statics.Trim_NS (attrib.Name)) {
                    //-----
                    case "Id":
                        // Worked check: for Id="xyz" the setter rejects the value and Id stays
                        // null, so "xyz".Equals(null) is false and the entry is flagged. A valid
                        // GUID is stored as given and compares equal.
                        Id = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (Id))) {
                            IsBadEntry = true;

                            // The log gets the raw attribute text, so the rejected value shows in
                            // the event.
                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    case "ProxyStubClsid":
                        // Same store-then-compare check as Id, applied to ProxyStubClsid.
                        ProxyStubClsid = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (ProxyStubClsid))) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    case "SynchronousInterface":
                        SynchronousInterface = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (SynchronousInterface))) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    case "AsynchronousInterface":
                        AsynchronousInterface = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (AsynchronousInterface))) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    default:
                        // Any attribute name not matched after Trim_NS flags the entry; no case
                        // lets extra attributes through silently.
                        IsBadEntry = true;

                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute (attrib.Name, attrib.Value, node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    // The exception is logged against the parent element's name, not the
                    // attribute's.
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            // ChildNodes ////////////////////////////////////
            foreach (XmlNode Child_node in node.ChildNodes) {
                try {
                    // The switch uses the name after Trim_NS, while the Version case below still
                    // inspects the untrimmed name to check its prefix.
                    switch (GeneralTypes.Statics.Trim_NS (Child_node.Name)) {
                    //-----
                    case "#comment":
                        // Track the comments in the saved list:
                        XmlCommentList.Add (global::RepackageMsix.Statics.StaticClass.FormatComment (Child_node.InnerText));
                        break;

                    //-----
                    case "Version":
                        // ---

                        ComTypeLibVersion nextVersion = null;

                        // Example: a name with one colon splits into two parts, so its first part,
                        // lowercased, must equal the COM DeclareNameSpace.prefix. A bare "Version"
                        // has one part and is accepted without any prefix check.
                        string[] split_element_prefix = Child_node.Name.Split (new Char[] { ':' });

                        if (split_element_prefix.Count () == 2) {
                            string prefix_match = DeclareNameSpace.prefix;

                            string test_tested_prefix = split_element_prefix [0].ToLower ();

                            if (test_tested_prefix.Equals (prefix_match)) {
                                nextVersion = new ComTypeLibVersion (Child_node);
                            } else {
                                // A wrong prefix leaves nextVersion null, so no ComTypeLibVersion
                                // is built and nothing is added.
                                IsBadEntry = true;

                                RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, Child_node.Name, Child_node.InnerXml);
                            }
                        } else {
                            nextVersion = new ComTypeLibVersion (Child_node);
                        }

                        // ---
                        if (nextVersion != null) {
                            // A Version that parses with IsBadEntry set is logged and discarded,
                            // and it flags this TypeLib too, so one bad version marks the whole
                            // entry.
                            if (nextVersion.IsBadEntry) {
                                IsBadEntry = true;

                                RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, Child_node.Name, Child_node.InnerXml);
                            } else {
                                // Accepted versions keep their document order, and CreateNode
                                // writes them back in that order.
                                ComVersionList.Add (nextVersion);
                            }
                        }
                        break;

                    //-----
                    default:
                        // Any child other than a comment or Version flags the entry and is logged
                        // as an unknown element.
                        IsBadEntry = true;

                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement (node.Name, Child_node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            //***************************************
            //---

            if (!VerifyRequirements ()) {
                // Runs after both loops, so it sees the final Id. A missing Id and an Id rejected
                // by the GUID check look the same here, and both are reported as missing
                // requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements ()
        {
            // Id is the only required value; the other three GUIDs and the version list may all be
            // absent.
            if (Id == null) {
                return false;
            }

            return true;
        }
    }

    //*****************************************************
    //*************************************************************************************************
    public class TypelibPath
    {
        /// <summary>
        /// Raised by the read loop on rejected values, unknown attributes or children, exceptions
        /// or a missing Path; reset only by Clear.
        /// </summary>
        public bool IsBadEntry;

        //-------------------------------------
        public List<string> XmlCommentList { get; set; } = new List<string> ();

        //-------------------------------------
        private string _Path;
        public string Path {
            get {
                return _Path;
            }

            set {
                // Path accepts only strings that pass Validate_FileName_String; any other string
                // is ignored and the previous value kept.
                if (value == null || GeneralTypes.Statics.Validate_FileName_String (value)) {
                    _Path = value;
                }
            }
        }

        //-------------------------------------
        private string _ResourceId;
        public string ResourceId {
            get {
                return _ResourceId;
            }

            set {
                // ResourceId is kept as text rather than a number and must pass
                // Validate_PositiveNumber_String; it is optional.
                if (value == null || GeneralTypes.Statics.Validate_PositiveNumber_String (value)) {
                    _ResourceId = value;
                }
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TypelibPath (XmlNode node)
        {
            // As with TypeLib, a null node leaves an empty, unflagged instance.
            Clear ();

            // -----
            if (node != null) {
                ReadInXmlNodeData (node);
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public void Clear ()
        {
            IsBadEntry = false;

            XmlCommentList.Clear ();
            Path = null;
            ResourceId = null;
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TypelibPath DeepClone ()
        {
            // Only Path and ResourceId are copied; comments and IsBadEntry stay at the defaults
            // set by the null-node constructor.
            TypelibPath newOne = new TypelibPath (null);

            if (this._Path != null) {
                newOne.Path = (string)this._Path.Clone ();
            }

            if (this._ResourceId != null) {
                newOne.ResourceId = (string)this._ResourceId.Clone ();
            }

            return newOne;
        }

        //*****************************************************
        // XmlDocument.CreateNode () creates a new XmlNode node of the given type.
        // Node types ascribed this way do not have to be defined.
        // Xmlnode Elements will write out the tag as ns:tag with this method,
        // use output its XML to the raw text to set the namespace on the output.
        public XmlNode CreateNode (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Namespaces have to be added to the NameSpaceDefinitions
            // otherwise the attribute name spaces ARE set but all the parent
            // xmlns:parent_nsname is NOT SET and is not correct.
            NameSpace Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);

            // Same namespace lookup as in TypeLib.CreateNode: "com" is added only when the COM URI
            // is not yet listed.
            if (Node_ns == null) {
                NameSpaceDefinitions.AddToList ("com", IPackage.Com.DeclareNameSpace.uri);
                Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);
            }

            // The element name comes from Node_Name, so the caller decides which tag is written;
            // the attributes and comments are the same either way.
            XmlNode theNode = WriteManifestDoc.CreateNode (XmlNodeType.Element, Node_ns.Key, Node_Name, Node_ns.Value);

            if (Path != null) {
                {
                    // This overload with a null namespace URI gives an attribute with no
                    // namespace, like the one-argument form used for ResourceId.
                    XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("Path", null);
                    NewNameValueXmlAttributeObj.Value = Path;
                    theNode.Attributes.Append (NewNameValueXmlAttributeObj);
                }
            }

            if (ResourceId != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("ResourceId");
                NewNameValueXmlAttributeObj.Value = ResourceId;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            //--------
            if (XmlCommentList != null) {
                foreach (string aComment in XmlCommentList) {
                    XmlComment newComment = WriteManifestDoc.CreateComment (aComment);

                    theNode.AppendChild (newComment);
                }
            }

            return theNode;
        }

        //*****************************************************
        // This method returns nothing, it just may update IsBadEntry
        private void ReadInXmlNodeData (XmlNode node)
        {
            // Attributes ////////////////////////////////////
            // Check all the present values on the node.
            // Type of desired node's expected attribute names and values.

            foreach (XmlAttribute attrib in node.Attributes) {
                try {
                    switch (GeneralTypes.Statics.Trim_NS (attrib.Name)) {
                    //-----
                    case "Path":
                        // Same store-then-compare check as TypeLib: a path the validator rejects
                        // leaves Path null, the comparison fails and the entry is flagged.
                        Path = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (Path))) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    case "ResourceId":
                        // A ResourceId that fails the positive-number check leaves the field null
                        // and flags the entry the same way.
                        ResourceId = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (ResourceId))) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    default:
                        IsBadEntry = true;

                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute (attrib.Name, attrib.Value, node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            // ChildNodes ////////////////////////////////////
            foreach (XmlNode Child_node in node.ChildNodes) {
                try {
                    // Comments are the only children this element allows; anything else flags it.
                    switch (GeneralTypes.Statics.Trim_NS (Child_node.Name)) {
                    //-----
                    case "#comment":
                        // Track the comments in the saved list:
                        XmlCommentList.Add (global::RepackageMsix.Statics.StaticClass.FormatComment (Child_node.InnerText));
                        break;

                    //-----
                    default:
                        IsBadEntry = true;

                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement (node.Name, Child_node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            //***************************************
            //---

            if (!VerifyRequirements ()) {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements ()
        {
            // Path is required and ResourceId optional, so an element carrying only ResourceId
            // still fails here.
            if (Path == null) {
                return false;
            }

            return true;
        }
    }

    //*****************************************************
    //*****************************************************
    public class TypelibRef
    {
        /// <summary>
        /// Raised by the read loop on rejected values, unknown attributes or children, exceptions
        /// or a missing Id; reset only by Clear.
        /// </summary>
        public bool IsBadEntry;

        //-------------------------------------
        public List<string> XmlCommentList { get; set; } = new List<string> ();

        //-------------------------------------
        private string _Id;
        public string Id {
            get {
                return _Id;
            }

            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_GUID_String (value)) {
                    _Id = value;
                }
            }
        }

        //-------------------------------------
        private string _VersionNumber;
        public string VersionNumber {
            get {
                return _VersionNumber;
            }

            set {
                // Empty is a valid value
                if (value == null || GeneralTypes.Statics.Validate_VersionCom_String (value)) {
                    _VersionNumber = value;
                }
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TypelibRef (XmlNode node)
        {
            // A null node leaves an empty, unflagged instance, which DeepClone relies on.
            Clear ();

            // -----
            if (node != null) {
                ReadInXmlNodeData (node);
            }
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public void Clear ()
        {
            IsBadEntry = false;

            XmlCommentList.Clear ();
            Id = null;
            VersionNumber = null;
        }

        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        //-------------------------------------
        public TypelibRef DeepClone ()
        {
            // Copies Id and VersionNumber only; comments are left out and the clone starts
            // unflagged.
            TypelibRef newOne = new TypelibRef (null);

            if (this._Id != null) {
                newOne.Id = (string)this._Id.Clone ();
            }

            if (this._VersionNumber != null) {
                newOne.VersionNumber = (string)this._VersionNumber.Clone ();
            }

            return newOne;
        }

        //*****************************************************
        // XmlDocument.CreateNode () creates a new XmlNode node of the given type.
        // Node types ascribed this way do not have to be defined.
        // Xmlnode Elements will write out the tag as ns:tag with this method,
        // use output its XML to the raw text to set the namespace on the output.
        public XmlNode CreateNode (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Namespaces have to be added to the NameSpaceDefinitions
            // otherwise the attribute name spaces ARE set but all the parent
            // xmlns:parent_nsname is NOT SET and is not correct.
            NameSpace Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);

            // Same namespace lookup as the other two writers: "com" is added only when the COM URI
            // is not yet listed.
            if (Node_ns == null) {
                NameSpaceDefinitions.AddToList ("com", IPackage.Com.DeclareNameSpace.uri);
                Node_ns = NameSpaceDefinitions.FindByUrl (IPackage.Com.DeclareNameSpace.uri);
            }

            // The element is written with the tag TypeLib, the same tag TypeLib.CreateNode uses,
            // but it carries only Id, VersionNumber and comments.
            XmlNode theNode = WriteManifestDoc.CreateNode (XmlNodeType.Element, Node_ns.Key, "TypeLib", Node_ns.Value);

            if (Id != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("Id");
                NewNameValueXmlAttributeObj.Value = Id;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            if (VersionNumber != null) {
                XmlAttribute NewNameValueXmlAttributeObj = WriteManifestDoc.CreateAttribute ("VersionNumber");
                NewNameValueXmlAttributeObj.Value = VersionNumber;
                theNode.Attributes.Append (NewNameValueXmlAttributeObj);
            }

            //--------
            if (XmlCommentList != null) {
                foreach (string aComment in XmlCommentList) {
                    XmlComment newComment = WriteManifestDoc.CreateComment (aComment);

                    theNode.AppendChild (newComment);
                }
            }

            return theNode;
        }

        //*****************************************************
        // This method returns nothing, it just may update IsBadEntry
        private void ReadInXmlNodeData (XmlNode node)
        {
            // Attributes ////////////////////////////////////
            // Check all the present values on the node.
            // Type of desired node's expected attribute names and values.

            foreach (XmlAttribute attrib in node.Attributes) {
                try {
                    switch (GeneralTypes.Statics.Trim_NS (attrib.Name)) {
                    //-----
                    case "Id":
                        // A non-GUID Id leaves the property null, so the comparison fails and the
                        // entry is flagged.
                        Id = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (Id))) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    case "VersionNumber":
                        // A version string the validator rejects leaves VersionNumber unchanged,
                        // so the comparison fails and the entry is flagged.
                        VersionNumber = attrib.Value;

                        // Data check
                        if (!(attrib.Value.Equals (VersionNumber))) {
                            IsBadEntry = true;

                            RepackageMsix.DumpManifestEventToEventLog_BadValue (node.Name, attrib.Name, attrib.Value);
                        }
                        break;

                    //-----
                    default:
                        IsBadEntry = true;

                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute (attrib.Name, attrib.Value, node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            // ChildNodes ////////////////////////////////////
            foreach (XmlNode Child_node in node.ChildNodes) {
                try {
                    // Comments are the only children allowed; any other child flags the entry.
                    switch (GeneralTypes.Statics.Trim_NS (Child_node.Name)) {
                    //-----
                    case "#comment":
                        // Track the comments in the saved list:
                        XmlCommentList.Add (global::RepackageMsix.Statics.StaticClass.FormatComment (Child_node.InnerText));
                        break;

                    //-----
                    default:
                        IsBadEntry = true;

                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement (node.Name, Child_node.Name);
                        break;
                    }
                } catch (Exception e) {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                }
            }

            //***************************************
            //---

            if (!VerifyRequirements ()) {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements ()
        {
            // Id is required and VersionNumber optional.
            if (Id == null) {
                return false;
            }

            return true;
        }
    }

    //*****************************************************
}
