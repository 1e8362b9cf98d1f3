using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

/////
///// THIS CLASS IS NOT SIMILAR TO OTHER <TYPE>CLASS IN OTHER ISSUES
/////
///// It stores it contents such that when RePackageAgent.cs is reading in original manifest, all info is directly copied
///// into dataclasses versus its tradition of serializing into said dataclasses.
/////
///// For this instance, ProxyStub class is held within the "Applications.Application.Extensions.Extension.ProxyStub" element--structurally at that point
///// in the MSIX manifest.
/////
///// The block of data read in is not considered an external, but instead handled as elements within a block of code for a new DLL... Sucking it in
///// is how we tie it to that new MSIX DLL.
/////
///// Tradition of 'TYPE'Class.cs is to provide custom handling for the data block found: still has attributes/elements of an array to describe its internal nature.
/////

namespace RepackageMsix.IPackage.Com
{
    /// <summary>
    /// Holds one ProxyStub element. The COM class values of the same node are kept in BaseClass,
    /// which is built from that node: Id, DisplayName and the ProxyStubDll list. This class itself
    /// only keeps Path and the comments.
    /// </summary>
    public class ProxyStub
    {       
        /// <summary>
        /// Set when a value is rejected, a read throws, or the requirements fail. The object is
        /// still filled in, and callers decide what to do with it. Only Clear resets this flag.
        /// </summary>
        public bool IsBadEntry = false;

        //[Attribute] (position of this comment is for tracking order only)
        private string _Path;
        public ComClass BaseClass { get; set; }//[Attribute]
        public string Path 
        {
            get
            {
                return _Path;
            }
            set
            {
                // A value the validator rejects is dropped without error, and the old value stays.
                // The reader detects this by comparing the stored value with the input. Null is
                // always accepted, so Clear can reset the field.
                if ((value == null) || (GeneralTypes.Statics.Validate_FileName_String(value)))
                {
                    this._Path = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>(); //#comment

        /// <summary>
        /// Clear runs first so every field starts from its reset value. A null node gives an empty
        /// instance, which DeepClone builds on.
        /// </summary>
        public ProxyStub(XmlNode node)
        {
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();
            this.BaseClass = null;
            this.Path = null;
        }

        public ProxyStub DeepClone()
        {
            // Built from a null node, so no parsing or logging happens. Copied values go through
            // the setters and are validated again.
            ProxyStub newClass = new ProxyStub(null);

            if (this._Path != null)
            {
                newClass.Path = (string)this._Path.Clone();
            }
            newClass.BaseClass = this.BaseClass.DeepClone();

            return newClass;
        }

        /// <summary>
        /// Writes the Id, Path and DisplayName attributes, then the ProxyStubDll children, then
        /// comments. The element always uses the com namespace, which is added under the "com" key
        /// when NameSpaceDefinitions lacks it.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace genericNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (genericNs == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                genericNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, genericNs.Key, "ProxyStub", genericNs.Value);

            if ((this.BaseClass != null) && (this.BaseClass.Id != null))
            {
                XmlAttribute att1 = WriteManifestDoc.CreateAttribute("Id");
                att1.Value = this.BaseClass.Id;
                root.Attributes.Append(att1);
            }

            if (this.Path != null)
            {
                XmlAttribute att2 = WriteManifestDoc.CreateAttribute("Path");
                att2.Value = this.Path;
                root.Attributes.Append(att2);
            }

            if ((this.BaseClass != null) && (this.BaseClass.DisplayName != null))
            {
                XmlAttribute att3 = WriteManifestDoc.CreateAttribute("DisplayName");
                att3.Value = this.BaseClass.DisplayName;
                root.Attributes.Append(att3);
            }

            if ((this.BaseClass != null) && this.BaseClass.Com2_ProxyStubDllList != null)
            {
                foreach (global::RepackageMsix.IPackage.Com2.ProxyStubDll proxy in this.BaseClass.Com2_ProxyStubDllList)
                {
                    XmlNode proxyNode = proxy.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(proxyNode);
                }
            }

            // Comments are appended after the child elements, so their original place among
            // siblings is not kept.
            if (this.XmlCommentList != null)
            {
                foreach (string cm in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(cm);
                    root.AppendChild(comment);
                }
            }

            return root;
        }

        public bool HasClsidReference(string clsid)//method(return<cls) invokes->
        {
            //We will reference this class through ExeServer/ProxyStub, not here.

            return (false);
        }

        public bool HasClsidDefinition(string clsid)//method(return<cls) invokes->
        {
            // A CLSID counts as defined here only when Path is also set. The Id match ignores
            // case.
            if ((this.BaseClass != null) && (this.BaseClass.Id.Equals(clsid, StringComparison.OrdinalIgnoreCase)) && (this.Path != null))
            {
                return (true);
            }
            return (false);
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // BaseClass is read from the same node first. A failure there flags this entry, but
            // reading goes on.
            this.BaseClass = new ComClass(node);
            if (this.BaseClass.IsBadEntry == true)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node.Name, node.InnerXml);
            }

            // Only Path is handled here. The other attributes belong to BaseClass, so there is no
            // default case flagging unknown names.
            foreach (XmlAttribute x in node.Attributes)
            {
                // Each attribute has its own try, so one failure does not skip the rest.
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(x.Name))
                    {
                        case "Path":
                        {
                            // If the setter rejects the value, Path stays null and the comparison
                            // below fails, which marks the entry bad.
                            this.Path = x.Value;
                            if (x.Value.Equals(this.Path) != true)
                            {
                                this.IsBadEntry = true;
                            }
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Only comments are kept from the children; the ProxyStubDll children are held by
            // BaseClass.
            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    switch (x.Name)
                    {
                        case "#comment":
                        {
                            this.XmlCommentList.Add(StaticClass.FormatComment(x.InnerText));
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after all attributes and children are read, since it needs both Path and the
            // ProxyStubDll list.
            if (this.VerifyRequirements() != true)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            //The following are not individually required; however, at least one must be present for implementation to be of any use.
            //These two elements are the last in the list of child element testing because at this point if anything else is
            //missing, the ProxyStub class is deemed a bad element.
            if ((this._Path == null) && (this.BaseClass.Com2_ProxyStubDllList.Count == 0))
            {
                return (false);
            }

            return (true);
        }
    }
}
