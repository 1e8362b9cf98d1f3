/*
 * Parses a bundle XML element into at most one Identity and one Packages child, reports each
 * problem it finds to the event log while setting IsBadEntry, and rebuilds an element from the
 * parsed state through CreateNode. The constructor runs Clear and then, only for a non-null node,
 * ReadInXmlNodeData, so new Bundle(null) yields an empty object, which DeepClone then fills.
 * Children parse themselves in their own constructors and the parent only inspects their
 * IsBadEntry, so one bad leaf marks its ancestors bad as well. After all child nodes are read,
 * VerifyRequirements decides whether a required part is missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2014
{
    public class Bundle
    {
        /// <summary>
        /// Starts false and only turns true while reading; a parent reads it right after
        /// constructing this object to decide whether to log a bad value.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Identity Identity { get; set; }
        public Packages Packages { get; set; }

        public Bundle(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        /// <summary>
        /// Resets the flag, the comments and both children; the constructor calls it before reading
        /// so each instance starts from the same empty state.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this.Identity = null;
            this.Packages = null;
        }

        /// <summary>
        /// Copies Identity and Packages through their own DeepClone; XmlCommentList and IsBadEntry
        /// are not copied, so the clone starts with an empty comment list and a false flag.
        /// </summary>
        public Bundle DeepClone()
        {
            Bundle R = new Bundle(null);

            if (this.Identity != null)  R.Identity  = this.Identity.DeepClone();
            if (this.Packages != null)  R.Packages  = this.Packages.DeepClone();
            return R;
        }

        /// <summary>
        /// Node_Ns supplies the prefix (Key) and the namespace URI (Value); both children are
        /// emitted in this same namespace with fixed names, Identity first and then Packages, and a
        /// null child is simply omitted.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode Bundle_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (this.Identity != null)
            {
                XmlNode Identity_Node = Identity.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", Node_Ns);
                Bundle_Node.AppendChild(Identity_Node);
            }
            if (this.Packages != null)
            {
                XmlNode Packages_Node = Packages.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", Node_Ns);
                Bundle_Node.AppendChild(Packages_Node);
            }

            return Bundle_Node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // No attribute is recognised here, so each attribute present marks the entry bad and
            // is logged; the try/catch keeps one failing log call from ending the loop.
            foreach (XmlAttribute Xml_Attribute in node.Attributes)
            {
                try
                {
                    string strKey = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(Xml_Attribute.Name);

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(Xml_Attribute.Name, Xml_Attribute.Value, node.Name);
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            foreach (XmlNode Xml_Node in node.ChildNodes)
            {
                try
                {
                    // Element names go through Trim_NS before matching, while comment nodes carry
                    // the DOM name "#comment" and are stored after FormatComment.
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(Xml_Node.Name))
                    {
                        case "#comment": this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(Xml_Node.InnerText)); break;
                        case "Identity": 
                            { 
                                // The child is kept even when it reports itself bad, so later code
                                // can still see a partly parsed Identity; only a second Identity
                                // is discarded.
                                Identity Child = new Identity(Xml_Node);
                                if (Child.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Xml_Node.Name, Xml_Node.InnerXml);
                                }
                                if (this.Identity == null)
                                {
                                    this.Identity = Child;
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", Xml_Node.Name);
                                }
                            }
                            break;
                        case "Packages":
                            {
                                Packages Child = new Packages(Xml_Node);
                                if (Child.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Xml_Node.Name, Xml_Node.InnerXml);
                                }
                                if (this.Packages == null)
                                {
                                    this.Packages = Child;
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", Xml_Node.Name);
                                }
                            }
                            break;
                        // Anything else, including a text node (DOM name "#text"), is logged as an
                        // unknown element.
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Xml_Node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            // Runs once after both loops, so a missing child is reported even when every child
            // that is present was fine.
            if (!VerifyRequirements()) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        private bool VerifyRequirements()
        {
            if ((Identity == null) || (Packages == null)) return false;
            return true;
        }
    }
}
