using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap2
{

    // https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-managedurls_uap6
    // uap2:ManagedUrls
    // And uap2:Url

    // Remarks:
    // An allow list enables users to configure only the URLs that are defined. 
    // The app executable is always added to the evaluation list and can be configured even if it is not included in the allow list.

    public class ManagedUrls
    {
        public bool IsBadEntry = false;

        /// <summary>
        /// This is a #comment that was found in the xml. This will be written to a file
        /// </summary>
        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        // uap2:Url
        public List<Url> UrlList { get; set; } = new List<Url>();

        public ManagedUrls(XmlNode node)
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
            UrlList.Clear();
        }

        public ManagedUrls DeepClone()
        {
            // Comments are not copied into the clone, and neither is IsBadEntry.
            ManagedUrls c = new ManagedUrls(null);

            foreach (Url item in UrlList)
            {
                c.UrlList.Add(item.DeepClone());
            }

            return c;
        }

        public bool HasClsidReference(string clsid)
        {
            foreach (Url url in UrlList)
            {
                if (url.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            foreach (Url url in UrlList)
            {
                if (url.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap2", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ManagedUrls", ns.Value);
            // Comments that were read in are written back out ahead of the Url entries.
            foreach (string comment in XmlCommentList)
            {
                xmlNode.AppendChild(WriteManifestDoc.CreateComment(comment));
            }


            if (UrlList != null)
            {
                foreach (Url item in UrlList)
                {
                    XmlNode xm = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlNode.AppendChild(xm);
                }
            }

            return xmlNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Every attribute is unexpected here, including namespace declarations, so any one of
            // them flags the entry as bad.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {

                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        // This element has no attributes.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                    continue;
                }
            }



            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        // This is a comment inside of the xml document.
                        // This will be written to a file.
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                            break;

                        case "Url":
                            // This url has the possiblity of being a string value or a reference to a string value and would be 
                            // inside of the package resource file.
                            Url ufg = new Url(item);
                            // A bad Url is logged and not kept, so UrlList holds only valid
                            // entries.
                            if (ufg.IsBadEntry == true)
                            {
                                // This means that the xml is not valid somehow.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                break;
                            }
                            else if (UrlList.Count() < 200)
                            {
                                UrlList.Add(ufg);
                            }
                            else
                            {
                                // If there are too many uap2:Url elements this will cause us to fail.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", item.Name);
                            }
                            break;


                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                    continue;
                }
            }

            // Check the requirements to make sure we did get a valid Xml element and not just one that is similiar.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;

                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }



        private bool VerifyRequirements()
        {
            // uap2:ManagedUrls/uap2:Url[1..200] - A list of one or more URLs that will be accessed through WebView and included in the allow list. The string should specify the scheme (http:// or https://) and end with a trailing forward slash. If there are no URLs this package will fail to register.
            if (UrlList.Count < 1 || UrlList.Count > 200) { return false; }

            return true;
        }
    }
}
