using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap15
{
    using IPackage = global::RepackageMsix.IPackage;
    /// <summary>
    /// Uap15 Capabilities element holding Capability, CustomCapability and DeviceCapability
    /// children; unlike ApplicationExtension, children flagged bad are still kept.
    /// </summary>
    public class Capabilities
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<IPackage.Foundation.Capability> CapabilityChoiceList { get; set; } = new List<Foundation.Capability>();
        public List<IPackage.Uap4.CustomCapability> CustomCapabilityChoiceList { get; set; } = new List<Uap4.CustomCapability>();
        public List<IPackage.Foundation.DeviceCapability> DeviceCapabilityChoiceList { get; set; } = new List<Foundation.DeviceCapability>();

        public Capabilities(XmlNode? node)
        {
            Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            CapabilityChoiceList.Clear();
            CustomCapabilityChoiceList.Clear();
            DeviceCapabilityChoiceList.Clear();
        }
        public Capabilities DeepClone()
        {
            Capabilities nodeMaster = new Capabilities(null);

            foreach (string element in  XmlCommentList)
            {
                nodeMaster.XmlCommentList.Add (element);
            }
            foreach (IPackage.Foundation.Capability element in CapabilityChoiceList)
            {
                nodeMaster.CapabilityChoiceList.Add(element.DeepClone());
            }
            foreach (IPackage.Uap4.CustomCapability element in  CustomCapabilityChoiceList)
            {
                nodeMaster.CustomCapabilityChoiceList.Add (element.DeepClone());
            }
            // DeviceCapability has no DeepClone, so each copy is read back from its own written element.
            XmlDocument cloneDoc = new XmlDocument();
            foreach (IPackage.Foundation.DeviceCapability element in DeviceCapabilityChoiceList)
            {
                nodeMaster.DeviceCapabilityChoiceList.Add(new Foundation.DeviceCapability(element.CreateNode(cloneDoc, new NameSpaces())));
            }
            return (nodeMaster);
        }
        /// <summary>
        /// Comments are appended after all capabilities, so their position among the children is
        /// not preserved on output.
        /// </summary>
        public XmlNode? CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace? NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode topNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "Capabilities", NS.Value);

            foreach(Foundation.Capability element in CapabilityChoiceList)
            {
                XmlNode? childNode = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                topNode.AppendChild(childNode);
            }
            foreach(Uap4.CustomCapability element in CustomCapabilityChoiceList)
            {
                XmlNode? childNode = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                topNode.AppendChild(childNode);
            }
            foreach(Foundation.DeviceCapability element in DeviceCapabilityChoiceList)
            {
                XmlNode? childNode = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                topNode.AppendChild(childNode);
            }

            if (XmlCommentList != null)
            {
                foreach (string element in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(element);
                    topNode.AppendChild(comment);
                }
            }

            return (topNode);
        }
        void ReadInXmlNodeData(XmlNode node)
        {
            foreach(XmlNode element in node.ChildNodes)
            {
                try
                {
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(element.Name);
                    switch (name)
                    {
                        // The name is trimmed first, so "#comment" matches here; the stored text
                        // is passed through FormatComment first.
                        case ("#comment"):
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(element.InnerText));
                            break;
                        case ("Capability"):
                            IPackage.Foundation.Capability tmp1 = new Foundation.Capability(element);
                            CapabilityChoiceList.Add(tmp1);
                            if (tmp1.IsBadEntry == true) IsBadEntry = true;
                            break;
                        case ("CustomCapability"):
                            IPackage.Uap4.CustomCapability tmp2 = new Uap4.CustomCapability(element);
                            CustomCapabilityChoiceList.Add(tmp2);
                            if (tmp2.IsBadEntry == true) IsBadEntry = true;
                            break;
                        case ("DeviceCapability"):
                            IPackage.Foundation.DeviceCapability tmp3 = new Foundation.DeviceCapability(element);
                            DeviceCapabilityChoiceList.Add(tmp3);
                            if (tmp3.IsBadEntry == true) IsBadEntry = true;
                            break;
                        // Unknown children are logged but, unlike the other failures, do not mark
                        // the entry bad.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement (node.Name, element.Name);
                            break;
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception (ee, node.Name);
                }
            }
            if (VerifyRequirements()==false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Either list holding more than 100 entries fails; 100 each is still allowed.
        /// </summary>
        bool VerifyRequirements()
        {
            if (CapabilityChoiceList.Count > 100 || CustomCapabilityChoiceList.Count > 100)
            {
                return (false);
            }
            return (true);
        }
    }
}
