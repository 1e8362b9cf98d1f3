/*
 * Models a COM class entry: a GUID Id, an optional DisplayName and up to four ProxyStubDll
 * children from the Com2 namespace. The constructor clears state and reads the given node, parsing
 * each attribute and child in its own try block, so errors set IsBadEntry and are logged while
 * reading goes on. A final check requires an Id. CreateNode rebuilds the element under a name and
 * namespace supplied by the caller and lets each ProxyStubDll create its own child node.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com
{
    using Statics;
    using GeneralTypes;
    using global::RepackageMsix.IPackage.Com2;

    public class ComClass
    {
        public bool IsBadEntry;
        private string _Id;
        private string _DisplayName;
        /// <summary>
        /// Only values the GUID validator accepts are stored; a refused value leaves the previous
        /// one.
        /// </summary>
        public string Id { get => _Id; set { if (value == null || Statics.Validate_GUID_String(value)) _Id = value; } }
        /// <summary>
        /// The value is trimmed and a blank result becomes null before validation. Example: "
        /// Sample " is stored as "Sample" if the validator accepts it, so the raw-versus-stored
        /// comparison in ReadInXmlNodeData flags the entry bad; an all-space value is stored as
        /// null and is flagged the same way.
        /// </summary>
        public string DisplayName { get => _DisplayName; set { string Value = value; if (Value != null) { Value = Value.Trim(); if (Value.Length == 0) Value = null; } if (Value == null || Statics.Validate_DisplayName_String(Value)) _DisplayName = Value; } }
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<ProxyStubDll> Com2_ProxyStubDllList { get; set; } = new List<ProxyStubDll>();

        public ComClass(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id = null;
            DisplayName = null;
            Com2_ProxyStubDllList.Clear();
        }

        /// <summary>
        /// The copy starts from a cleared instance, so IsBadEntry is false and the comment list is
        /// empty; Id and DisplayName go through their setters again and each ProxyStubDll is added
        /// as its own DeepClone.
        /// </summary>
        public ComClass DeepClone()
        {
            ComClass Clone = new ComClass(null);
            if (_Id != null)
                Clone.Id = (string)_Id.Clone();
            if (_DisplayName != null)
                Clone.DisplayName = (string)_DisplayName.Clone();
            foreach (ProxyStubDll Item in Com2_ProxyStubDllList)
                Clone.Com2_ProxyStubDllList.Add(Item.DeepClone());
            return Clone;
        }

        /// <summary>
        /// Node_Ns must not be null, since its Key and Value are read directly; this method
        /// registers no namespace of its own for the class element.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode NodeComClass = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (Id != null)
            {
                XmlAttribute AttId = WriteManifestDoc.CreateAttribute("Id");
                AttId.Value = Id;
                NodeComClass.Attributes.Append(AttId);
            }
            if (DisplayName != null)
            {
                XmlAttribute AttDisplayName = WriteManifestDoc.CreateAttribute("DisplayName");
                AttDisplayName.Value = DisplayName;
                NodeComClass.Attributes.Append(AttDisplayName);
            }
            if (Com2_ProxyStubDllList != null)
                foreach (ProxyStubDll ProxyStubDllItem in Com2_ProxyStubDllList)
                {
                    XmlNode NodeItem = ProxyStubDllItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeComClass.AppendChild(NodeItem);
                }
            return NodeComClass;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute XmlAttributeItem in node.Attributes)
            {
                try
                {
                    switch (XmlAttributeItem.Name.Trim_NS())
                    {
                        case "Id":
                            Id = XmlAttributeItem.Value;
                            if (XmlAttributeItem.Value.Equals(Id) == false)
                                IsBadEntry = true;
                            break;
                        case "DisplayName":
                            DisplayName = XmlAttributeItem.Value;
                            if (XmlAttributeItem.Value.Equals(DisplayName) == false)
                                IsBadEntry = true;
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode XmlNodeItem in node.ChildNodes)
            {
                try
                {
                    switch (XmlNodeItem.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(XmlNodeItem.InnerText.FormatComment());
                            break;
                        // A ProxyStubDll is only accepted with a colon prefix that equals
                        // Com2.DeclareNameSpace.prefix after lower-casing. An unprefixed one is
                        // logged as a bad value and a wrong prefix as an unknown element.
                        case "ProxyStubDll":
                            string[] ProxyStubDllNameDef = XmlNodeItem.Name.Split(':');
                            if (ProxyStubDllNameDef.Count() == 2)
                            {
                                string prefix = Com2.DeclareNameSpace.prefix;
                                if (ProxyStubDllNameDef[0].ToLower().Equals(prefix))
                                {
                                    ProxyStubDll ProxyStubDllItem = new ProxyStubDll(XmlNodeItem);
                                    if (ProxyStubDllItem.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerXml);
                                        break;
                                    }
                                    // At most four are kept: with four already in the list, a
                                    // fifth valid entry is dropped, logged as Too many entries and
                                    // the class is marked bad, while the first four stay.
                                    if (Com2_ProxyStubDllList.Count < 4)
                                        Com2_ProxyStubDllList.Add(ProxyStubDllItem);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", XmlNodeItem.Name);
                                    }
                                    break;
                                }
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlNodeItem.Name);
                                break;
                            }
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerXml);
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
        /// Requires a non-null Id and no more than four ProxyStubDll entries; DisplayName is
        /// optional.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Id == null || Com2_ProxyStubDllList.Count > 4)
                return false;
            return true;
        }
    }
}
