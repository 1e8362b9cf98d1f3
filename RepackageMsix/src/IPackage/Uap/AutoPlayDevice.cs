/*
 * Holds an AutoPlayDevice manifest element as a list of device launch actions plus its XML
 * comments, and rebuilds it as a uap-qualified element. Construction clears all state and, for a
 * non-null node, reads attributes first and then children. Each problem sets IsBadEntry and is
 * logged without ending the read. LaunchAction children are parsed by LaunchAction_Device and are
 * kept only when not flagged. Cloning, CLSID lookups and node creation all iterate the same
 * LaunchActionList.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
    public class AutoPlayDevice
    {
        /// <summary>
        /// Goes to true on any rejected attribute, rejected child or caught exception while
        /// reading; only Clear puts it back to false.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<LaunchAction_Device> LaunchActionList { get; set; } = new List<LaunchAction_Device>();

        public AutoPlayDevice(XmlNode node)
        {
            // Clearing before reading gives null input an empty, unflagged object, which is what
            // DeepClone builds on.
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            LaunchActionList.Clear();
        }
        public AutoPlayDevice DeepClone()
        {
            // The copy starts empty because it is built from a null node; each launch action is
            // then cloned through its own DeepClone, keeping the order.
            AutoPlayDevice r = new AutoPlayDevice(null);
            foreach (LaunchAction_Device item in this.LaunchActionList)
                r.LaunchActionList.Add(item.DeepClone());
            return r;
        }
        public bool HasClsidReference(string clsid)
        {
            // True as soon as one launch action reports a reference to the CLSID; false when none
            // does or the list is empty.
            foreach (LaunchAction_Device item in this.LaunchActionList)
                if (item.HasClsidReference(clsid)) return true;
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            foreach (LaunchAction_Device item in this.LaunchActionList)
                if (item.HasClsidDefinition(clsid)) return true;
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the uap namespace by its URI, or registers it under the "uap" prefix and finds
            // it again, so the element always gets a resolved prefix and namespace.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode element = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "AutoPlayDevice", ns.Value);

            if (this.LaunchActionList != null)
            {
                // Launch actions go out first and comments after them, so comments that sat
                // between children in the input are moved to the end.
                foreach (LaunchAction_Device item in this.LaunchActionList)
                {
                    XmlNode subElement = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "LaunchAction");
                    element.AppendChild(subElement);
                }
            }
            if (this.XmlCommentList != null)
            {
                foreach (string item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    element.AppendChild(comment);
                }
            }



            return element;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element takes no attributes: every attribute present is flagged and logged as
            // unknown.
            foreach (XmlAttribute myXmlAttribute in node.Attributes)
            {
                try
                {
                    string Attribute = GeneralTypes.Statics.Trim_NS(myXmlAttribute.Name);
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(myXmlAttribute.Name, myXmlAttribute.Value, node.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode myXmlNode in node.ChildNodes)
            {
                // The try sits inside the loop, so one failing child is logged and the remaining
                // children are still read.
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(myXmlNode.Name))
                    {
                        case "#comment":
                            // Comments are stored, after FormatComment, so CreateNode can write
                            // them back.
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(myXmlNode.InnerText));
                            break;
                        case "LaunchAction":
                            LaunchAction_Device item = new LaunchAction_Device(myXmlNode);
                            if (item.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, myXmlNode.Name, myXmlNode.InnerXml);
                            }
                            else
                            {
                                // At most 1000 launch actions are kept. Once 1000 are stored,
                                // Count() is 1000 and the test fails, so any further accepted
                                // action is logged as too many and discarded.
                                if (this.LaunchActionList.Count() < 1000) this.LaunchActionList.Add(item);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", myXmlNode.Name);
                                }
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, myXmlNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Checked after all input is consumed, so it judges the finished object.
            if (!this.VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {

            return true;
        }
    }
}
