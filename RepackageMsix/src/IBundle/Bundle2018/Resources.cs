/*
 * Holds a list of up to 200 Resource entries plus an optional Default flag. Reading parses Default
 * with Convert.ToBoolean and builds a Resource for each Resource child. Unknown names, exceptions,
 * bad resources and overflowing lists set IsBadEntry and are logged. Unlike packages in
 * OptionalBundle, a bad Resource is dropped rather than kept. CreateNode writes Default, then each
 * resource in list order under the given namespace. DeepClone copies Default and deep-clones every
 * Resource. Package creates one of these for its Resources child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IBundle.Bundle2018
{
    public class Resources
    {
        public bool IsBadEntry = false;

        /// <summary>
        /// Null means the attribute was absent or unreadable, and CreateNode then leaves it out.
        /// </summary>
        public bool? Default { get; set; } = null;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Reading fills this with at most 200 entries, but callers can still replace or extend it
        /// through the public setter.
        /// </summary>
        public List<Resource> ResourceList { get; set; } = new List<Resource>();
        public Resources(XmlNode node)
        {
            Clear();
            if (node == null) { return; }
            ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this.Default = null;
            ResourceList.Clear();
        }
        public Resources DeepClone()
        {
            var c = new Resources(null);
            // bool? is a value type, so assignment copies it, null included.
            c.Default = this.Default;

                foreach (var ResourceItem in this.ResourceList) { c.ResourceList.Add(ResourceItem.DeepClone()); }
            return c;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (this.Default != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Default");
                // XmlConvert gives "true" or "false", the schema form. Convert.ToBoolean reads either case back,
                // so a round trip keeps the value.
                a.Value = XmlConvert.ToString(this.Default.Value);
                node.Attributes.Append(a);
            }
            foreach (var ResourceItem in this.ResourceList)
            {
                var newNode = ResourceItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resource", Node_Ns);
                node.AppendChild(newNode);
            }

            return node;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    switch (att.Name.Trim_NS())
                    {
                        case "Default":
                            try
                            {
                                // Convert.ToBoolean ignores case and surrounding white space, so "
                                // TRUE " becomes true. A value such as "1" throws. The catch then
                                // leaves Default null, without setting IsBadEntry or logging.
                                this.Default = Convert.ToBoolean(att.Value);
                            }
                            catch { this.Default = null; }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case Statics.StaticClass.xmlCommentString:
                            this.XmlCommentList.Add(Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        case "Resource":
                            var newResource = new Resource(subNode);
                            if (newResource.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                                // This break skips the add below, so a bad Resource is logged but
                                // never stored, and it does not count toward the 200 cap.
                                break;
                            }
                            // The first 200 good resources are kept. The 201st and later ones are
                            // logged as "Too many entries." and dropped.
                            if (this.ResourceList.Count < 200) { this.ResourceList.Add(newResource); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name); }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// This always returns true, so an empty Resources element with no children is accepted.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }

    } //End Class
} // End RepackageMsix.IBundle.Bundle2018
