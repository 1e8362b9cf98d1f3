/*
 * Models a bundle element that holds at most one Identity and one Packages child. It is read from
 * an XmlNode, deep-copied, and written back into a new XmlDocument. Parsing hands each recognized
 * child to that child type's constructor and copies the child's IsBadEntry into this one, so a
 * problem anywhere below also raises the flag on the bundle. CreateNode walks the same tree the
 * other way, passing the target document, the shared NameSpaces collection and the element
 * namespace down to each child. Failures inside the per-item try blocks do not escape; they set
 * IsBadEntry and are reported through the RepackageMsix logging calls.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2013
{
    public class Bundle
    {
        /// <summary>
        /// Set when any attribute, child or requirement check fails, including failures already
        /// flagged by a nested Identity or Packages. Within this class only Clear resets it.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Holds the text of XML comments found among the children, after FormatComment. CreateNode
        /// does not write these back and DeepClone does not copy them.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Identity Identity { get; set; } // Element
        public Packages Packages { get; set; } // Element




        /// <summary>
        /// A null node yields an empty instance with IsBadEntry false and no requirement check.
        /// DeepClone relies on this to build its copy before filling it.
        /// </summary>
        public Bundle(XmlNode node)
        {
            Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        } // Ctor
        /// <summary>
        /// The constructor calls this first, so parsing always starts from null children, an empty
        /// comment list and a false flag.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Identity = null;
            Packages = null;
        } // Clear
        /// <summary>
        /// Copies only Identity and Packages, each through its own DeepClone, so the clone shares
        /// no nested objects with the source. The clone's IsBadEntry starts false and its comment
        /// list starts empty.
        /// </summary>
        public Bundle DeepClone()
        {
            Bundle retval = new Bundle(null);
            // Clone Element Identity.
            if (null != this.Identity)
            {
                retval.Identity = this.Identity.DeepClone();
            }
            // Clone Element Packages.
            if (null != this.Packages)
            {
                retval.Packages = this.Packages.DeepClone();
            }
            return (retval);
        } // DeepClone
        /// <summary>
        /// Builds a detached element named Node_Name using the prefix and URI in Node_Ns, then
        /// appends Identity before Packages, skipping either one that is null. Both children get
        /// the same Node_Ns, so they are written in the bundle's namespace. The caller must insert
        /// the returned node into the document.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {   // Create element node.
            XmlNode retval = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            // Create child element node Identity.
            if (null != this.Identity)
            {
                XmlNode bee_Identity = this.Identity.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Identity", Node_Ns);
                retval.AppendChild(bee_Identity);
            }
            // Create child element node Packages.
            if (null != this.Packages)
            {
                XmlNode bee_Packages = this.Packages.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Packages", Node_Ns);
                retval.AppendChild(bee_Packages);
            }
            return (retval);
        } // CreateNode

        /// <summary>
        /// Reads attributes, then children, then checks requirements. Each item has its own try
        /// block, so an exception flags the entry and the loop moves on to the next item.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {   // All Attributes.
            // The switch has only a default branch, so every attribute on this node, whatever its
            // name, flags the entry and is logged.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } // foreach (XmlAttribute attr in node.Attributes)

            // All element nodes.
            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (childnode.Name.Trim_NS())
                    {
                        // System.Xml names comment nodes "#comment"; they are kept as text instead
                        // of being reported as unknown elements.
                        case "#comment":
                            XmlCommentList.Add(childnode.InnerText.FormatComment());
                            break;
                        case "Identity":
                            // The child parses itself. A flagged child is still stored if it is
                            // the first Identity, so the tree keeps whatever values did validate.
                            Identity Identity1 = new Identity(childnode);
                            if (Identity1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            // Only the first Identity is kept; a second one is still parsed, then
                            // reported as too many entries and discarded.
                            if (null == this.Identity)
                            {
                                this.Identity = Identity1;
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name);
                            }
                            break;
                        case "Packages":
                            // Handled like Identity: the first Packages is kept and its flag
                            // passed up, and later ones are logged and dropped.
                            Packages Packages1 = new Packages(childnode);
                            if (Packages1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            if (null == this.Packages)
                            {
                                this.Packages = Packages1;
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name);
                            }
                            break;
                        // Any other child name lands here and is logged as unknown, with the
                        // bundle node name for context.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } // foreach (XmlNode childnode in node.ChildNodes)
            // Verify Class requirements are met.
            if (VerifyRequirements() == false)
            {
                // Runs after every child has been seen, so a missing Identity or Packages is
                // reported once, with node.InnerText as context.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        } // ReadInXmlNodeData(XmlNode node)
        /// <summary>
        /// Both children are mandatory. Their own validity is not checked again here, because it
        /// already fed IsBadEntry during parsing.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (null == this.Identity) { return (false); }
            if (null == this.Packages) { return (false); }
            return (true);
        } // VerifyRequirements
    } // class Bundle
} // namespace RepackageMsix.IBundle.Bundle2013
