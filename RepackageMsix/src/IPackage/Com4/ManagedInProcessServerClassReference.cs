using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Com4
{
    /// <summary>
    /// Holds one managed in-process server class entry read from the manifest. It validates each
    /// attribute on assignment, marks the entry bad when a value is rejected or unknown, and can
    /// write itself back out as a com4 element.
    /// </summary>
    public class ManagedInProcessServerClassReference
    {
        /// <summary>
        /// Set by ReadInXmlNodeData whenever an attribute is rejected, unknown or throws, or a
        /// requirement is unmet. Clear resets it. DeepClone does not carry it over.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        //
        // Name: Id
        // 
        // GUID of the server class; must match an entry <InProcessServerClass/> or 
        // <LocalServerClass />elsewhere in the package manifest's ClassReference element, or the
        // same GUID that the .dll for this package has registered in its registration free XML file.
        //
        // Parameter Value: Required. GUID.
        //
        private string _Id;
        public string Id
        {
            get
            { // Required
                return _Id;
            }
            set
            { // Required
                // A rejected value returns without assigning, so the field keeps whatever it held
                // before. After Clear that is null, which is how ReadInXmlNodeData notices the
                // rejection.
                if (value== null) { _Id = null; return; }
                if (!(GeneralTypes.Statics.Validate_GUID_String(value))) { return; }
                _Id = value;
            }
        }
        //
        // Name: Virtualization
        // 
        // Indicates whether virtualization is used, either by default, or to enable this Windows 7;
        // Windows Server 2008 R2 COM Sever to run on Windows 8.
        // See COM Virtualization section for a more detailed explanation.
        //
        // Parameter Value: Optional. One of the values in the table below, or if this attribute is empty, then
        // it is treated the same as <false />.
        //
        // Included Attribute Values: Description
        // <False />   
        // or   
        // Optional    Indicates that COM virtualization is not in use.
        // <True />    Indicates that COM virtualization will be used. This value can be used to
        // specify that COM virtualization is used for Windows 7 or Windows Server 2008 R2.
        // <IgnoreFlag></IgnoreFlag>   
        // or   
        // <Ignore />  Indicates that the flag has already been set by the manifest of the client COM
        // application and that it should not be overridden.
        // <DefaultFlag />  Indicates that registry writes from COM applications will be virtualized. This
        // flag is ignored when the <True />value has been previously set. Once this value has
        // been declared, it cannot be changed in the scope of the application. That is a higher
        // privilege COM object can create a server instance using <DefaultFlag /> but it cannot
        // then change the flag after object creation. If you wish to use multiple settings of this
        // flag from within the same application, the classes of the application should be built as
        // separate packages.
        private string _Virtualization;
        public string Virtualization
        {
            get { return _Virtualization; }
            set
            {
                if (value == null) { _Virtualization = null; return; }
                if (!(Statics.Validate_Virtualization_String(value))) { return; }
                _Virtualization=value;
            }
        }
        //
        // Name: ThreadingModel
        // 
        // Describes whether code is thread-safe.
        //
        // Parameter Value: Optional
        // 0x00000000 Default         apartment threaded in Shared environment or native apartment threaded within a Process context.
        // 0x00000001 Free            any thread of any apartment can call the server class that was created
        // 0x00000002 Both            any thread of the apartment that was used to create the se
        //                            server class instance can call into the server class
        // 0x00000003 Apartment       only a specific thread of the apartment that was used to create the
        //                            server class instance can call into the server class
        // 0x80000000 SingleThreaded  only the main thread of the process can call into the server class
        // 0x80000004 Neutral         this value unions the Free and Apartment flags, and allows any thread in any
        //                            apartment to execute all the methods of the associated class without switching.
        private string _ThreadingModel;
        public string ThreadingModel
        {
            get { return _ThreadingModel; }
            set
            {
                if (value == null) { _ThreadingModel = null; return; }
                // Any value that fails validation is dropped, except "Apartment" in any case,
                // which is stored as "STA".
                if (GeneralTypes.Statics.Validate_ThreadingModelCom_String(value))
                {
                    _ThreadingModel = value;
                }
                else
                { 
                    // Because "STA" differs from the attribute text, the read-back check in
                    // ReadInXmlNodeData still marks such an entry bad and logs it, even though a
                    // value was kept.
                    if (value.ToUpper().Equals("APARTMENT"))
                    {
                        _ThreadingModel = "STA";
                    }
                }
            }
        }
        private string _ImplementationClass;
        public string ImplementationClass
        {
            set
            {
                if (value == null) { _ImplementationClass = null; return; }
                if (GeneralTypes.Statics.Validate_ProgId_String(value))
                {
                    _ImplementationClass = value;
                }
            }
            get { return _ImplementationClass; }
        }
        // Constructors
        public ManagedInProcessServerClassReference(XmlNode node)
        { 
            // Clear runs first so every field starts at null. The read-back checks depend on a
            // rejected value leaving null behind.
            Clear();
            if (node != null)
            { 
                ReadInXmlNodeData(node); 
            }
        }
        //  Functions
        //**** Clear Method ****
        // Clear these variables out and free up memory ASAP.
        public void Clear()
        { 
            // XmlCommentList is emptied in place, so any outside holder of the same list sees it
            // emptied too.
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id = null;
            Virtualization = null;
            ThreadingModel = null;
            ImplementationClass = null;
        }
        //-----------------------------------------------------
        //** Deep Clone Method ***
        //
        /// <summary>
        /// Create a new instance a Deep clone of this instance.
        /// </summary>
        /// <returns>a new instance</returns>
        public ManagedInProcessServerClassReference DeepClone()
        { 
            //
            ManagedInProcessServerClassReference NewInstance = new ManagedInProcessServerClassReference(null);
            // Duplicate the simple variables
            if (_Id!= null) { NewInstance.Id = (string)_Id.Clone(); }
            if (_Virtualization!= null) { NewInstance.Virtualization = (string)_Virtualization.Clone(); }
            if (_ThreadingModel!= null) { NewInstance.ThreadingModel = (string)_ThreadingModel.Clone(); }
            if (_ImplementationClass!= null) { NewInstance.ImplementationClass = (string)_ImplementationClass.Clone(); }
            return NewInstance;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        { 
            //
            
            NameSpace com4NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (com4NameSpace == null)
            { 
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                com4NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // Only the element is namespace-qualified. Attributes are created without a namespace.
            XmlNode Element_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, com4NameSpace.Key, NodeName, com4NameSpace.Value);
            //
            if (Id!= null)
            { 
                XmlAttribute xa= WriteManifestDoc.CreateAttribute("Id");
                xa.Value = Id;
                Element_Node.Attributes.Append(xa);
            }
            if (Virtualization!= null)
            { 
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("Virtualization");
                xa.Value = Virtualization;
                Element_Node.Attributes.Append(xa);
            }
            if (ThreadingModel!= null)
            { 
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("ThreadingModel");
                xa.Value = ThreadingModel;
                Element_Node.Attributes.Append(xa);
            }
            if (ImplementationClass!= null)
            { 
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("ImplementationClass");
                xa.Value = ImplementationClass;
                Element_Node.Attributes.Append(xa);
            }
            // Comments
            if (XmlCommentList!=null)
            {
                foreach (string xs in XmlCommentList)
                { XmlComment xc = WriteManifestDoc.CreateComment(xs);
                    Element_Node.AppendChild(xc);
                }
            }
            //
            return Element_Node;
        }
        /// <summary>
        /// Compares the two values without regard to case, for example "ABC-1" matches "abc-1". A
        /// null on either side never matches.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            // ToLower uses the current culture, so the match can depend on the machine's culture
            // settings.
            if (Id != null && clsid != null && Id.ToLower().Equals(clsid.ToLower())) { return true; }
            return false;
        }
        //
        //---------------------------------------------------------------
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute has its own try block, so one failure marks the entry bad and the
            // loop goes on to the next attribute.
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    // Trim_NS strips any prefix, so attributes match on their local name.
                    switch (GeneralTypes.Statics.Trim_NS(xa.Name))
                    {
                        case "Id":
                            Id = xa.Value;
                            // The setter drops values it rejects, so a stored value that differs
                            // from the attribute text means the value was refused.
                            if (!(xa.Value.Equals(Id))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "Virtualization":
                            Virtualization = xa.Value;
                            if (!(xa.Value.Equals(Virtualization))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "ThreadingModel":
                            ThreadingModel = xa.Value;
                            if (!(xa.Value.Equals(ThreadingModel))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "ImplementationClass":
                            ImplementationClass = xa.Value;
                            if (!(xa.Value.Equals(ImplementationClass))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        default:
                            // Attributes with unknown names are logged and make the entry bad.
                            IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode sub_node in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(sub_node.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(sub_node.InnerText));
                            break;
                        default:
                            // Unknown child elements are logged only. Unlike unknown attributes,
                            // they do not mark the entry bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, sub_node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // This check runs after both loops, so it sees the final state of all attributes.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        //
        private bool VerifyRequirements()
        {
            // The only requirement checked is ImplementationClass. A missing or rejected Id does
            // not fail this check.
            if (ImplementationClass == null) { return false; }
            return true;
        }
    }
}
