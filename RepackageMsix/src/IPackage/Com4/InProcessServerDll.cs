/*
 * Models one in-process server DLL element of the com4 manifest namespace, holding a DLL path and
 * a processor architecture. The constructor clears all state and, when given an XML node, reads
 * its attributes through validating setters and keeps its comment children. CreateNode writes the
 * values back as an element whose name the caller supplies. Parse problems are caught per
 * attribute or child, set IsBadEntry and go to the event log, so a caller must read IsBadEntry
 * after construction. DeepClone rebuilds the object through the same setters.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static RepackageMsix.IPackage.GeneralTypes.Statics;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com4
{
    public class InProcessServerDll
    {
        /// <summary>
        /// Set during parsing when an attribute is rejected, unknown or throws, or when a mandatory
        /// value is missing; Clear resets it to false.
        /// </summary>
        public Boolean IsBadEntry = false;

        //----------------------------------------------------------------------------------------
        // Class InProcessServerDll Params
        /// <summary>
        /// Mandatory
        /// </summary>
        private String _Path;
        public String Path
        {
            get { return _Path; }
            // A value the validator refuses is silently dropped and the previous value stays. Null
            // is always accepted, which is how Clear resets the field.
            set { if (value == null || Validate_DllFile_String(value)) this._Path = value; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _ProcessorArchitecture;
        public String ProcessorArchitecture
        {
            get { return _ProcessorArchitecture; }
            // Same rule as Path: a refused value leaves the field unchanged, so the parser detects
            // rejection by comparing the stored value with the input after assignment.
            set { if (value == null || Validate_ArchitectureNonNeutral_String(value)) this._ProcessorArchitecture = value; }
        }

        public List<String> XmlCommentList { get; set; } = new List<String>();

        //----------------------------------------------------------------------------------------
        public InProcessServerDll(XmlNode node)
        {
            // Clear runs first, so a null node yields an empty object; DeepClone relies on this.
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }

        //----------------------------------------------------------------------------------------
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            this.Path = null;
            this.ProcessorArchitecture = null;
        }

        public InProcessServerDll DeepClone()
        {
            // The null node skips parsing. The values then pass through the setters, so each is
            // validated again. IsBadEntry and XmlCommentList are not carried over, so the clone
            // starts with a false flag and no comments.
            InProcessServerDll newObject = new InProcessServerDll(null);

            if (this._Path != null)
                newObject.Path = (String)this._Path.Clone();

            if (this._ProcessorArchitecture != null)
                newObject.ProcessorArchitecture = (String)this._ProcessorArchitecture.Clone();
            
            return newObject;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String NodeName)
        {
            // The element uses whichever prefix is already registered for DeclareNameSpace.uri.
            // Only when none exists is "com4" added, and the lookup is repeated to fetch the new
            // entry.
            NameSpace newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (newDeclNS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Key becomes the element's prefix and Value its namespace URI.
            XmlNode classNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, newDeclNS.Key, NodeName, newDeclNS.Value);

            if (this.Path != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("Path");
                att.Value = this.Path;
                classNode.Attributes.Append(att);
            }

            if (this.ProcessorArchitecture != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("ProcessorArchitecture");
                att.Value = this.ProcessorArchitecture;
                classNode.Attributes.Append(att);
            }

            // Comments are appended after the attributes, so they end up as the element's only
            // children, whatever their position in the source.
            if (XmlCommentList != null)
            {
                foreach (String tempStr in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(tempStr);
                    classNode.AppendChild(comment);
                }
            }

            return classNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Attributes are matched on their Trim_NS name. Each one has its own try
                    // block, so one failing attribute does not stop the others.
                    switch (Trim_NS(attr.Name))
                    {
                        case "Path":
                            this.Path = attr.Value;
                            // On rejection the setter keeps the old value, so inequality means the
                            // validator refused attr.Value. Because the field then stays null,
                            // VerifyRequirements below also reports Path as missing.
                            if (!attr.Value.Equals(this.Path)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "ProcessorArchitecture":
                            this.ProcessorArchitecture = attr.Value;
                            if (!attr.Value.Equals(this.ProcessorArchitecture)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        default:
                            // An unrecognised attribute marks the whole entry bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            //This node has no child nodes.
            foreach (XmlNode innerNode in node.ChildNodes)
            {
                try
                {
                    switch (Trim_NS(innerNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(FormatComment(innerNode.InnerText));
                            break;

                        default:
                            // Unknown child elements are only logged. Unlike unknown attributes,
                            // they leave IsBadEntry unchanged.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, innerNode.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            //Tests for mandatory Elements and Attributes.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, $"Missing Requirements.", node.InnerText);
            }
        }

        private Boolean VerifyRequirements()
        {
            // Both Path and ProcessorArchitecture must be set for the entry to pass; either one
            // being null fails the check.
            if (this.Path == null || this.ProcessorArchitecture == null)
                return false;
            return true;
        }
    }
}
