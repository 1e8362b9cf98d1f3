/*
 * Parses a desktop8 EventTracing manifest element into a list of Provider objects and writes it
 * back out. The constructor resets state with Clear, then reads attributes and children when given
 * a non-null node. A null node gives an empty instance, which DeepClone uses as a blank starting
 * point. Each failing attribute or child is caught, logged through the RepackageMsix event helpers
 * and recorded in IsBadEntry, which a parent such as PackageExtension checks before keeping the
 * object. CreateNode rebuilds the element under the desktop8 namespace, first registering that
 * namespace if the shared NameSpaces list lacks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class EventTracing
    {
        /// <summary>
        /// Set when any attribute, child or requirement check fails. Only Clear resets it, so a
        /// single bad Provider marks the whole element.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Provider> ProviderList { get; set; } = new List<Provider>();

        public EventTracing(XmlNode node)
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
            ProviderList.Clear();
        }

        /// <summary>
        /// Copies only the providers, each through its own DeepClone. The copy starts from the
        /// null-node constructor, so its XmlCommentList stays empty and its IsBadEntry is false.
        /// </summary>
        public EventTracing DeepClone()
        {
            EventTracing returnValue = new EventTracing(null);
            foreach (Provider listItem in ProviderList)
            {
                returnValue.ProviderList.Add(listItem.DeepClone());
            }
            return returnValue;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // FindByUrl is called again after AddToList so the prefix and namespace URI used below
            // come from the shared list, which the other desktop8 CreateNode methods also consult.
            NameSpace item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (item == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode returnValue = WriteManifestDoc.CreateNode(XmlNodeType.Element, item.Key, "EventTracing", item.Value);
            // Providers are the only children written, in list order.
            foreach (Provider listItem in ProviderList)
            {
                XmlNode newNode = listItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                returnValue.AppendChild(newNode);
            }
            return returnValue;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // EventTracing accepts no attributes, so every attribute is reported as unknown and
            // marks the entry bad.
            foreach (XmlAttribute eachAttribute in node.Attributes)
            {
                try
                {
                    String sName = GeneralTypes.Statics.Trim_NS(eachAttribute.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(eachAttribute.Name, eachAttribute.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode eachChild in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(eachChild.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(eachChild.InnerText));
                                break;
                            }
                        case "Provider":
                            {

                                Provider newValue = new Provider(eachChild);
                                // A Provider that reports itself bad is dropped instead of stored,
                                // but its failure still marks this element bad.
                                if (newValue.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    break;
                                }
                                // The list is capped at 1000. With 1000 providers already kept, a
                                // 1001st valid Provider is discarded and logged as "Too many
                                // entries".
                                if (ProviderList.Count < 1000)
                                {
                                    ProviderList.Add(newValue);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachChild.Name, "Too many entries");
                                }

                                break;
                            }
                        // Unknown child elements are logged but, unlike unknown attributes, do not
                        // set IsBadEntry.
                        default:
                            {
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, eachChild.Name);
                                break;
                            }

                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Fails only when more than 1000 providers are held, so an EventTracing with zero
        /// providers passes.
        /// </summary>
        private Boolean VerifyRequirements()
        {

            if (ProviderList.Count > 1000)
            {
                return false;
            }
            return true;
        }

    }
}
