using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using static RepackageMsix.IPackage.Com4.NewClass;

namespace RepackageMsix.IPackage.Com4
{
    /// <summary>
    /// One MiscStatus element: a required OleMiscFlag plus up to 1000 Aspect children. Rejected
    /// values and bad children mark the entry bad.
    /// </summary>
    public class MiscStatus
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        //
        //Key/value pairs that identify table attribute names and their values for an OLE-compound
        //document (OCD) object. The global list of OCD table attribute names, along with their values, can be managed by a WinRT component.
        //Attributes are contextual to the component and surface.If the attribute values also apply to other class surfaces,
        //they should be declared with each.
        //
        // Name: OleMiscFlag
        // 
        // Value that identifies attributes for an OLE-compound document (OCD) object.
        // For information about OLE conformance, storage, memory, compound document, naming, and linking,
        // aggregation, and default user interface requirements, as well as Identity and ClassFactory, Globalization,
        // Registration, Enumeration, and Category Management support, see https://docs.microsoft.com/en-us/cpp/build/common-conventions?view=vs-2019#cpp-ole-conformance.
        //
        // Parameter Value: Required
        private string _OleMiscFlag;
        public string OleMiscFlag
        {
            get { return _OleMiscFlag; }
            set
            {
                // A rejected flag leaves the field unchanged, which is null after Clear. The
                // read-back check in ReadInXmlNodeData relies on this.
                if (value == null) { _OleMiscFlag = null; return; }
                if (GeneralTypes.Statics.Validate_OleMiscCom_String(value))
                {
                    _OleMiscFlag = value;
                }
            }
        }
        //
        //Key/value pairs that identify table attribute names and their values for an OLE-compound
        //document (OCD) object. The global list of OCD table attribute names, along with their values, can be managed by a WinRT component.
        //Attributes are contextual to the component and surface.If the attribute values also apply to other class surfaces,
        //they should be declared with each.
        public List<Aspect> AspectList { get; set; } = new List<Aspect>();
        // Constructors
        public MiscStatus(XmlNode node)
        { Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }
        // Functions
        public void Clear()
        { IsBadEntry = false;
            XmlCommentList.Clear();
            OleMiscFlag = null;
            // AspectList is replaced with a new list, not emptied. A list obtained earlier keeps
            // its items.
            AspectList = new List<Aspect>();
        }
        public MiscStatus DeepClone()
        { //
            MiscStatus NewInstance = new MiscStatus(null);
            // The copy goes through the setter, so the flag is validated again. IsBadEntry and
            // XmlCommentList are not copied.
            if (_OleMiscFlag != null) { NewInstance.OleMiscFlag = (string)_OleMiscFlag.Clone(); }
            //
            // Each Aspect List Item.
            foreach (Aspect AspectItem in AspectList)
            { NewInstance.AspectList.Add(AspectItem.DeepClone()); }
            return NewInstance;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            //
            NameSpace com4NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // The com4 namespace is registered under the "com4" prefix only when no entry with
            // this URI exists.
            if (com4NameSpace == null)
            { NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                com4NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode Element_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, com4NameSpace.Key, "MiscStatus", com4NameSpace.Value);
            //
            if (OleMiscFlag!= null)
            { XmlAttribute xa = WriteManifestDoc.CreateAttribute("OleMiscFlag");
                xa.Value = OleMiscFlag;
                Element_Node.Attributes.Append(xa);
            }
            // Each AspectList Entry
            foreach (Aspect AspectItem in AspectList)
            { XmlNode xn = AspectItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(xn);
            }
            // Comments
            if (XmlCommentList!=null)
            { foreach (string s in XmlCommentList)
                { XmlComment xc = WriteManifestDoc.CreateComment(s);
                    Element_Node.AppendChild(xc);
                }
            }
            //
            return Element_Node;
        }
        //
        //---------------------------------------------------------------
        private void ReadInXmlNodeData(XmlNode node)
        { //
            foreach (XmlAttribute xa in node.Attributes)
            { try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xa.Name))
                    {
                        case "OleMiscFlag":
                            OleMiscFlag = xa.Value;
                            // A stored value that differs from the attribute text means the setter
                            // refused it.
                            if (!(xa.Value.Equals(OleMiscFlag))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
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
                        case "Aspect":
                            {
                                Aspect ASPT = new Aspect(sub_node);
                                // A bad Aspect is not kept. Its inner XML is logged and the whole
                                // MiscStatus is marked bad.
                                if (ASPT.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, sub_node.Name, sub_node.InnerXml);
                                    break;
                                }
                                else
                                {
                                    // The limit applies to accepted Aspects only. Once 1000 are
                                    // held, each further good Aspect is dropped, logged as "Too
                                    // many entries" and marks the entry bad.
                                    if (AspectList.Count >= 1000) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, sub_node.Name, "Too many entries"); }
                                    else { AspectList.Add(ASPT); }
                                }
                            }
                            break;
                        default:
                            // Unknown child elements are logged but do not mark the entry bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, sub_node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        //
        private bool VerifyRequirements()
        { //
            // Required
            if (OleMiscFlag == null) { return false; }
            // Max 1000 entries
            if (AspectList.Count > 1000) { return false; }
            return true;
        }
    }
}
