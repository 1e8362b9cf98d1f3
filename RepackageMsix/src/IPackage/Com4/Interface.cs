/*
 * Models an Interface element of the com4 namespace: a mandatory Id, optional marshaling
 * attributes, and a list of TypeLib children held as TypeLibRef objects. Construction clears every
 * field and, when given a node, reads the attributes through validating setters. It turns TypeLib
 * children into TypeLibRef instances and drops any child whose own IsBadEntry is set. CreateNode
 * writes the attributes, then each TypeLib child, then the stored comments, registering the com4
 * namespace if needed. DeepClone copies the attributes through the setters and deep-clones each
 * TypeLibRef into a fresh list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static RepackageMsix.IPackage.GeneralTypes.Statics;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com4
{
    public class Interface
    {
        /// <summary>
        /// Set by any rejected, unknown or throwing attribute, a bad TypeLib child, or a missing
        /// Id; Clear resets it.
        /// </summary>
        public Boolean IsBadEntry = false;

        //----------------------------------------------------------------------------------------
        // Class Interface Params
        /// <summary>
        /// Mandatory
        /// </summary>
        private String _Id;
        public String Id
        {
            get { return _Id; }
            // A value refused by Validate_GUID_String is ignored and the previous value is kept.
            // Null always clears the field.
            set { if (value == null || Validate_GUID_String(value)) this._Id = value; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _UseUniversalMarshaler;
        public String UseUniversalMarshaler
        {
            get { return _UseUniversalMarshaler; }
            // The string is only checked with Convert_To_Boolean and is stored as given, not
            // converted. If the conversion throws, the value is dropped and the old one stays.
            set { if (value == null) this._UseUniversalMarshaler = value; 
                  else { try { Convert_To_Boolean(value); this._UseUniversalMarshaler = value; } catch { } } }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _ProxyStubClsid;
        public String ProxyStubClsid
        {
            get { return _ProxyStubClsid; }
            // ProxyStubClsid, SynchronousInterface and AsynchronousInterface all follow the Id
            // rule: a value is accepted only when Validate_GUID_String passes.
            set { if (value == null || Validate_GUID_String(value)) this._ProxyStubClsid = value; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _SynchronousInterface;
        public String SynchronousInterface
        {
            get { return _SynchronousInterface; }
            set { if (value == null || Validate_GUID_String(value)) this._SynchronousInterface = value; }
        }
        /// <summary>
        /// Optional
        /// </summary>
        private String _AsynchronousInterface;
        public String AsynchronousInterface
        {
            get { return _AsynchronousInterface; }
            set { if (value == null || Validate_GUID_String(value)) this._AsynchronousInterface = value; }
        }


        public List<String> XmlCommentList { get; set; } = new List<String>();

        /// <summary>
        /// Holds only TypeLibRef children whose IsBadEntry is false. CreateNode writes each one
        /// back as a TypeLib element.
        /// </summary>
        public List<TypeLibRef> TypeLibList { get; set; } = new List<TypeLibRef>();

        //----------------------------------------------------------------------------------------
        public Interface(XmlNode node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }

        //----------------------------------------------------------------------------------------
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            this.Id = null;
            this.UseUniversalMarshaler = null;
            this.ProxyStubClsid = null;
            this.SynchronousInterface = null;
            this.AsynchronousInterface = null;
            // A new list is assigned rather than the old one being cleared, so a list handed out
            // earlier by the getter is left untouched.
            this.TypeLibList = new List<TypeLibRef>();
        }

        public Interface DeepClone()
        {
            // The null node only runs Clear. IsBadEntry and XmlCommentList are not copied to the
            // clone.
            Interface newObject = new Interface(null);

            if (this._Id != null)
                newObject.Id = (String)this._Id.Clone();

            if (this._UseUniversalMarshaler != null)
                newObject.UseUniversalMarshaler = (String)this._UseUniversalMarshaler.Clone();

            if (this._ProxyStubClsid != null)
                newObject.ProxyStubClsid = (String)this._ProxyStubClsid.Clone();

            if (this._SynchronousInterface != null)
                newObject.SynchronousInterface = (String)this._SynchronousInterface.Clone();

            if (this._AsynchronousInterface != null)
                newObject.AsynchronousInterface = (String)this._AsynchronousInterface.Clone();

            // Each child is cloned by its own DeepClone rather than being added as the same
            // instance.
            foreach (TypeLibRef subObj in this.TypeLibList)
            {
                newObject.TypeLibList.Add(subObj.DeepClone());
            }

            return newObject;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Same namespace lookup as the other com4 writers: an existing prefix for
            // DeclareNameSpace.uri wins, and "com4" is registered only when none exists.
            NameSpace newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (newDeclNS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                newDeclNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode classNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, newDeclNS.Key, "Interface", newDeclNS.Value);

            if (this.Id != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("Id");
                att.Value = this.Id;
                classNode.Attributes.Append(att);
            }

            if (this.UseUniversalMarshaler != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("UseUniversalMarshaler");
                att.Value = this.UseUniversalMarshaler;
                classNode.Attributes.Append(att);
            }

            if (this.ProxyStubClsid != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("ProxyStubClsid");
                att.Value = this.ProxyStubClsid;
                classNode.Attributes.Append(att);
            }

            if (this.SynchronousInterface != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("SynchronousInterface");
                att.Value = this.SynchronousInterface;
                classNode.Attributes.Append(att);
            }

            if (this.AsynchronousInterface != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("AsynchronousInterface");
                att.Value = this.AsynchronousInterface;
                classNode.Attributes.Append(att);
            }

            // TypeLib children are appended before comments. The output order is therefore
            // attributes, then TypeLib elements, then comments, regardless of the order they were
            // read in.
            foreach (TypeLibRef tlrNode in TypeLibList)
            {
                XmlNode node = tlrNode.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "TypeLib");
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

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Each attribute is handled in its own try block, so an exception on one still
                    // lets the rest be read.
                    switch (Trim_NS(attr.Name))
                    {
                        case "Id":
                            Id = attr.Value;
                            // A mismatch after assignment means the setter refused the value. For
                            // example, an Id that fails Validate_GUID_String leaves Id null, which
                            // is logged here and again by VerifyRequirements.
                            if (!attr.Value.Equals(Id)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "UseUniversalMarshaler":
                            // Whenever Convert_To_Boolean accepts the text, the stored string
                            // equals attr.Value, so only unconvertible text reaches the bad-value
                            // branch.
                            UseUniversalMarshaler = attr.Value;
                            if (!attr.Value.Equals(UseUniversalMarshaler)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "ProxyStubClsid":
                            ProxyStubClsid = attr.Value;
                            if (!attr.Value.Equals(ProxyStubClsid)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;
                            
                        case "SynchronousInterface":
                            SynchronousInterface = attr.Value;
                            if (!attr.Value.Equals(SynchronousInterface)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
                            break;

                        case "AsynchronousInterface":
                            AsynchronousInterface = attr.Value;
                            if (!attr.Value.Equals(AsynchronousInterface)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); }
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

                        case "TypeLib":
                            // The child parses itself in its constructor. A bad child is logged
                            // with its inner XML and left out of TypeLibList, because the break
                            // skips the Add.
                            TypeLibRef newTypeLib = new TypeLibRef(innerNode);
                            if (newTypeLib.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, innerNode.Name, innerNode.InnerXml);
                                break;
                            }
                            TypeLibList.Add(newTypeLib);
                            break;

                        default:
                            // Unknown child elements are logged but do not mark this entry bad.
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
            // Only Id is required; every other attribute may be absent and the TypeLib list may be
            // empty.
            if (this.Id == null)
                return false;
            return true;
        }
    }
}
