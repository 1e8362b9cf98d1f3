/*
 * Reads and writes a WebAccountProvider manifest element with two validated attributes, Url and
 * BackgroundEntryPoint, plus a list of ManagedUrls children. The constructor clears the object and
 * parses the node. Setters silently drop values their validators refuse, and the parser detects
 * that by comparing the stored value with the raw attribute. Unknown attributes or children,
 * exceptions and missing required attributes set IsBadEntry and are logged. CreateNode rebuilds
 * the element in the uap namespace and makes sure both the uap and uap10 namespaces are registered
 * in the shared definitions.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Uap
{
    public class WebAccountProvider
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<ManagedUrls> ManagedUrlsList { get; set; } = new List<ManagedUrls>();
        
        /// <summary>
        /// Enforced by VerifyRequirements after parsing, not by the setter, which always accepts
        /// null.
        /// </summary>
        private string _Url; // required
        public string Url
        {
            get
            {
                return _Url;
            }
            // A value refused by Validate_WebAccountProviderUrl_String is dropped and the old
            // value stays, so after parsing a bad Url is still null.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_WebAccountProviderUrl_String(value)))
                {
                    _Url = value;
                }
            }
        }
        private string _BackgroundEntryPoint; // required
        public string BackgroundEntryPoint
        {
            get
            {
                return _BackgroundEntryPoint;
            }
            // A value refused by Validate_EntryPoint_String is dropped in the same way, leaving
            // the previous value.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_EntryPoint_String(value)))
                {
                    _BackgroundEntryPoint = value;
                }
            }
        }
        
        
        public WebAccountProvider(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            Url = null;
            BackgroundEntryPoint = null;
            ManagedUrlsList.Clear();
        }
        /// <summary>
        /// Copies the strings through the setters and each ManagedUrls through its own DeepClone.
        /// The copy starts from Clear.
        /// </summary>
        public WebAccountProvider DeepClone()
        {
            WebAccountProvider tempElement = new WebAccountProvider(null);

            if (this._Url != null) { tempElement.Url = (string)this._Url.Clone(); }
            if (this._BackgroundEntryPoint != null) { tempElement.BackgroundEntryPoint = (string)this._BackgroundEntryPoint.Clone(); }

            foreach (ManagedUrls item in this.ManagedUrlsList) { tempElement.ManagedUrlsList.Add(item.DeepClone()); }

            return tempElement;
        }
        /// <summary>
        /// Answers false for any CLSID.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Node_Ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode NodeElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "WebAccountProvider", Node_Ns.Value);


            // Registers uap10 when the definitions lack it. The lookup that follows does not
            // change Node_Ns, so the element itself stays in uap.
            if (NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
                NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            }

            if (this.Url != null)
            {
                XmlAttribute aUrl = WriteManifestDoc.CreateAttribute("Url");
                aUrl.Value = this.Url;
                NodeElement.Attributes.Append(aUrl);
            }
            if (this.BackgroundEntryPoint != null)
            {
                XmlAttribute aBackgroundEntryPoint = WriteManifestDoc.CreateAttribute("BackgroundEntryPoint");
                aBackgroundEntryPoint.Value = BackgroundEntryPoint;
                NodeElement.Attributes.Append(aBackgroundEntryPoint);
            }
            // ManagedUrls children follow the attributes, in list order.
            if (this.ManagedUrlsList != null)
            {
                foreach (ManagedUrls item in ManagedUrlsList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeElement.AppendChild(node);
                }
            }

            return NodeElement;
        }

        /// <summary>
        /// Each attribute and each child is parsed in its own try block, so one failure is logged
        /// without ending the loop.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            //Retrieve the Attributes from the node.
            foreach (XmlAttribute xA in node.Attributes)
            {
                try
                {
                    switch (xA.Name.Trim_NS())
                    {
                        // A Url the validator rejects leaves null, and xA.Value.Equals(null) is
                        // false, so the rejected value is logged and the entry is marked bad.
                        case "Url":
                            Url = xA.Value;
                            if (!xA.Value.Equals(Url))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        case "BackgroundEntryPoint":
                            BackgroundEntryPoint = xA.Value;
                            if (!xA.Value.Equals(BackgroundEntryPoint))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xA.Name, xA.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (child.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(child.InnerText.FormatComment());
                            break;
                        // ManagedUrls children are parsed as ManagedUrls; bad ones are
                        // reported and left out of the list.
                        case "ManagedUrls":
                            ManagedUrls mu = new ManagedUrls(child);
                            if (mu.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                break;
                            }
                            this.ManagedUrlsList.Add(mu);
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Both attributes are required. An invalid value counts as missing because the setter left
        /// it null, so it is reported twice: once as a bad value and once here.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Url == null) { return false; }
            if (this.BackgroundEntryPoint == null) { return false; }

            return true;
        }
    }
} // end of namespace RepackageMsix.IPackage.Uap
