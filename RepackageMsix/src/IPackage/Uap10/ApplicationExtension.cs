/*
 * Models a uap10 Extension element that carries a validated Category attribute and a list of
 * Protocol children on top of the ExtensionBase fields. Reading parses the base data, then
 * Category, then each Protocol. A protocol that fails to parse is logged and left out of
 * ProtocolList, and the extension is flagged bad. CreateNode writes the element back, registering
 * the uap10 prefix if it is missing, and the two CLSID queries search the kept protocols.
 * DeepClone builds a separate copy that includes a deep copy of each protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

/*
        <uap10:Extension Category="windows.protocol">
          <uap10:Protocol Name="ecs">
            <uap:DisplayName>DisplayName</uap:DisplayName>
          </uap10:Protocol>
        </uap10:Extension>
 */

namespace RepackageMsix.IPackage.Uap10
{
    using GeneralTypes;
    public class ApplicationExtension : ExtensionBase
    {
        /// <summary>
        /// Written only through the Category setter, so it holds null or a value the uap10 category
        /// validator accepted.
        /// </summary>
        private string _Category = null;



        public string Category
        {
            get { return (_Category); }
            set
            {
                // The validator is called with the flags true and false; a rejected value is
                // ignored without an exception, and the old value stays.
                if ((value == null) ||
                    (Statics.Validate_ExtensionCategory_Uap10_String(value, true, false) == true))
                {
                    _Category = value;
                }
            }
        }

        /// <summary>
        /// Initialised at declaration so Clear, which runs from the constructor, can empty it
        /// without a null check; Clear empties the list in place rather than replacing it.
        /// </summary>
        public List<Protocol> ProtocolList { get; set; } = new List<Protocol>();


        public ApplicationExtension(XmlNode node)
        {
            this.Clear();

            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public override void Clear()
        {
            base.Clear();
            Category = null;
            ProtocolList.Clear();
        }

        /// <summary>
        /// The shared fields below are assigned to retVal, so the clone returned gets them
        /// along with Category and the Protocol list.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension retVal = new ApplicationExtension(null);

            // The base clone's values are copied field by field onto a new instance of this
            // subclass, and the comment list is copied into a new list so the two instances do not
            // share it.
            ExtensionBase extension = base.Clone();

            retVal.IsBadEntry = extension.IsBadEntry;
            retVal.XmlCommentList = new List<string>(extension.XmlCommentList);

            retVal.Executable = extension.Executable;
            retVal.EntryPoint = extension.EntryPoint;
            retVal.RuntimeType = extension.RuntimeType;
            retVal.StartPage = extension.StartPage;
            retVal.ResourceGroup = extension.ResourceGroup;
            retVal.Uap10_TrustLevel = extension.Uap10_TrustLevel;
            retVal.Uap10_RuntimeBehavior = extension.Uap10_RuntimeBehavior;
            retVal.Uap10_HostId = extension.Uap10_HostId;
            retVal.Uap10_Parameters = extension.Uap10_Parameters;

            retVal.Uap11_Id = extension.Uap11_Id;
            retVal.Uap11_Subsystem = extension.Uap11_Subsystem;
            retVal.Uap11_SupportsMultipleInstances = extension.Uap11_SupportsMultipleInstances;
            retVal.Uap11_ResourceGroup = extension.Uap11_ResourceGroup;
            retVal.Uap11_CurrentDirectoryPath = extension.Uap11_CurrentDirectoryPath;
            retVal.Uap11_Parameters = extension.Uap11_Parameters;

            retVal.Desktop7_CompatMode = extension.Desktop7_CompatMode;
            retVal.Desktop7_Scope = extension.Desktop7_Scope;

            if (this._Category != null)
            {
                retVal.Category = (string)this._Category.Clone();
            }

            // retVal's list is empty after its constructor, so after this loop it holds one deep
            // copy for each protocol, in the same order.
            foreach (Protocol protocol in this.ProtocolList)
            {
                retVal.ProtocolList.Add(protocol.DeepClone());
            }

            return (retVal);
        }


        /// <summary>
        /// Returns true as soon as any protocol reports a reference to clsid, and false for an
        /// empty ProtocolList; the matching itself is left to Protocol.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (Protocol protocol in ProtocolList)
            {
                if (protocol.HasClsidReference(clsid))
                {
                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// The same search as HasClsidReference, but it asks each protocol whether it defines
        /// clsid.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (Protocol protocol in ProtocolList)
            {
                if (protocol.HasClsidDefinition(clsid))
                {
                    return (true);
                }
            }

            return (false);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // A missing uap10 namespace is registered under the 'uap10' prefix and fetched again,
            // so ns below refers to the registered entry.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap10", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Extension", ns.Value);

            if (this.Category != null)
            {
                var attributeCategory = WriteManifestDoc.CreateAttribute("Category");
                attributeCategory.Value = this.Category;
                node.Attributes.Append(attributeCategory);
            }

            // Category is appended before AddToCreatedNode adds the base-class data, and the
            // protocols follow as child elements.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, node);


            // Protocols are written in list order, one child element for each.
            if (this.ProtocolList != null)
            {
                foreach (Protocol protocol in this.ProtocolList)
                {
                    XmlNode Unode = protocol.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(Unode);
                }
            }


            return (node);
        }



        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base data is read first; this override handles only Category and Protocol and
            // ignores other names without flagging them.
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string NameMinusNS = Statics.Trim_NS(attribute.Name);

                    switch (NameMinusNS)
                    {
                        case "Category":
                            this.Category = attribute.Value;

                            // A Category rejected by the setter leaves it null, so Equals fails
                            // and the entry is flagged; VerifyRequirements later flags the missing
                            // Category again and logs it.
                            if (!attribute.Value.Equals(this.Category))
                            {
                                this.IsBadEntry = true;
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    string NameMinusNS = Statics.Trim_NS(subNode.Name);

                    switch (NameMinusNS)
                    {
                        case "Protocol":
                            // Each Protocol parses its own subtree; when there are several
                            // Protocol children, every good one is kept in document order.
                            Protocol protocol = new Protocol(subNode);

                            if (protocol.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                // The failing protocol's inner XML is logged, and the protocol is
                                // left out of ProtocolList.
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            else
                            {
                                ProtocolList.Add(protocol);
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Category == null)
            {
                return (false);
            }
            return (true);
        }
    }
}
