/*
 * Models a ManagedInProcessServer element: a mandatory Assembly, an optional RuntimeVersion, and
 * two child lists of Class and ClassReference entries that together hold at most 4000 items.
 * Parsing validates the attributes through the setters and builds each child from its node. A
 * child is kept only when its own IsBadEntry is false and the combined cap still has room.
 * CreateNode writes the attributes, then all Class children, then all ClassReference children,
 * then the comments. HasClsidReference and HasClsidDefinition answer lookups by asking the
 * children.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static RepackageMsix.IPackage.GeneralTypes.Statics;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com4
{
    public class ManagedInProcessServer
    {
        /// <summary>
        /// Set by any rejected, unknown or throwing attribute, a bad or over-limit child, or a
        /// missing Assembly; Clear resets it.
        /// </summary>
        public Boolean IsBadEntry = false;

        //----------------------------------------------------------------------------------------
        // Class ManagedInProcessServer Params
        /// <summary>
        /// Mandatory
        /// </summary>
        private String _Assembly;
        public String Assembly
        {
            get { return _Assembly; }
            // Validate_NonEmpty_String gates both Assembly and RuntimeVersion. A refused value
            // leaves the previous one in place.
            set { if (value == null || Validate_NonEmpty_String(value)) this._Assembly = value; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _RuntimeVersion;
        public String RuntimeVersion
        {
            get { return _RuntimeVersion; }
            set { if (value == null || Validate_NonEmpty_String(value)) this._RuntimeVersion = value; }
        }


        public List<String> XmlCommentList { get; set; } = new List<String>();
        
        /// <summary>
        /// Class and ClassReference entries share one limit: their combined count is checked before
        /// each add.
        /// </summary>
        public List<ManagedInProcessServerClass> ClassList { get; set; } = new List<ManagedInProcessServerClass>();

        public List<ManagedInProcessServerClassReference> ClassReferenceList { get; set; } = new List<ManagedInProcessServerClassReference>();


        //----------------------------------------------------------------------------------------
        public ManagedInProcessServer(XmlNode node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }

        //----------------------------------------------------------------------------------------
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            this.Assembly = null;
            this.RuntimeVersion = null;
            // New lists are assigned rather than the old ones being cleared.
            this.ClassList = new List<ManagedInProcessServerClass>();
            this.ClassReferenceList = new List<ManagedInProcessServerClassReference>();
        }

        public ManagedInProcessServer DeepClone()
        {
            // Cloning re-validates the strings through the setters and deep-clones both child
            // lists. Comments and IsBadEntry are not copied.
            ManagedInProcessServer newObject = new ManagedInProcessServer(null);

            if (this._Assembly != null)
                newObject.Assembly = (String)this._Assembly.Clone();

            if (this._RuntimeVersion != null)
                newObject.RuntimeVersion = (String)this._RuntimeVersion.Clone();

            foreach (ManagedInProcessServerClass subObj in this.ClassList)
            {
                newObject.ClassList.Add(subObj.DeepClone());
            }

            foreach (ManagedInProcessServerClassReference subObj in this.ClassReferenceList)
            {
                newObject.ClassReferenceList.Add(subObj.DeepClone());
            }

            return newObject;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the prefix bound to DeclareNameSpace.uri and registers "com4" only when
            // none exists.
            NameSpace newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (newDeclNS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode classNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, newDeclNS.Key, "ManagedInProcessServer", newDeclNS.Value);

            if (this.Assembly != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("Assembly");
                att.Value = this.Assembly;
                classNode.Attributes.Append(att);
            }

            if (this.RuntimeVersion != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("RuntimeVersion");
                att.Value = this.RuntimeVersion;
                classNode.Attributes.Append(att);
            }

            // The element names "Class" and "ClassReference" are passed to the children, which
            // take the name as a parameter.
            foreach (ManagedInProcessServerClass serverClass in ClassList)
            {
                XmlNode node = serverClass.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class");
                classNode.AppendChild(node);
            }

            foreach (ManagedInProcessServerClassReference serverClass in ClassReferenceList)
            {
                XmlNode node = serverClass.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassReference");
                classNode.AppendChild(node);
            }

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

        /// <summary>
        /// Returns true at the first child whose own HasClsidReference matches, checking ClassList
        /// before ClassReferenceList. Empty lists give false.
        /// </summary>
        public Boolean HasClsidReference(String clsid)
        {
            foreach (ManagedInProcessServerClass subClass in ClassList)
            {
                if (subClass.HasClsidReference(clsid))
                    return true;
            }

            foreach (ManagedInProcessServerClassReference subClass in ClassReferenceList)
            {
                if (subClass.HasClsidReference(clsid))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only ClassList entries are asked. An id found only in ClassReferenceList therefore gives
        /// true from HasClsidReference but false here.
        /// </summary>
        public Boolean HasClsidDefinition(String clsid)
        {
            foreach (ManagedInProcessServerClass subClass in ClassList)
            {
                if (subClass.HasClsidDefinition(clsid))
                    return true;
            }

            return false;
        }

        public Boolean HasFilePathDefinition(String filePath)
        {
            return false;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Attributes are matched on their Trim_NS name, and each one gets its own try
                    // block.
                    switch (Trim_NS(attr.Name))
                    {
                        case "Assembly":
                            this.Assembly = attr.Value;
                            // Inequality after assignment means the setter refused attr.Value. For
                            // Assembly this also leaves the field null, so VerifyRequirements logs
                            // a second event.
                            if (!attr.Value.Equals(this.Assembly)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "RuntimeVersion":
                            this.RuntimeVersion = attr.Value;
                            if (!attr.Value.Equals(this.RuntimeVersion)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode innerNode in node.ChildNodes)
            {
                try
                {
                    switch (Trim_NS(innerNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(FormatComment(innerNode.InnerText));
                            break;

                        case "Class":
                            // The child parses itself in its constructor and reports problems
                            // through its own IsBadEntry, which is read just below.
                            ManagedInProcessServerClass serverClass = new ManagedInProcessServerClass(innerNode);
                            if (serverClass.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, innerNode.Name, innerNode.InnerXml);
                            }
                            else if ((ClassList.Count + ClassReferenceList.Count) < 4000)
                                ClassList.Add(serverClass);
                            else
                            { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, innerNode.Name, "Too many entries"); }

                            break;

                        case "ClassReference":
                            // Same rule as Class: the cap counts both lists. With 3999 Class
                            // entries one ClassReference is still added (3999 < 4000), and the
                            // next entry of either kind is rejected as "Too many entries".
                            ManagedInProcessServerClassReference serverClassRef = new ManagedInProcessServerClassReference(innerNode);
                            if (serverClassRef.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, innerNode.Name, innerNode.InnerXml);
                            }
                            else if ((ClassList.Count + ClassReferenceList.Count) < 4000)
                                ClassReferenceList.Add(serverClassRef);
                            else
                            { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, innerNode.Name, "Too many entries"); }
                            break;

                        default:
                            // Unknown child elements are only logged; IsBadEntry is not set.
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
            // Assembly is the only required attribute; both child lists may be empty.
            if (this.Assembly == null)
                return false;

            if ((ClassList.Count + ClassReferenceList.Count) > 4000)
                return false;

            return true;
        }
    }
}
