/*
 * Reads a channel element's name, type and enabled attributes and holds the publishers that
 * AnalyzedEventHandlerManFile attaches for matching events.
 */
using System;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public class AnalyzedEventProviderChannel
    {
        public List<AnalyzedEventProviderChannelPublisher> PublisherList { get; set; } = new List<AnalyzedEventProviderChannelPublisher>();
        public String Name { get; set; }
        public String Type { get; set; }
        public String Access { get; set; }
        public String Isolation { get; set; }
        /// <summary>
        /// Stays false unless an enabled attribute sets it.
        /// </summary>
        public Boolean Enabled { get; set; }

        public AnalyzedEventProviderChannel(System.Xml.XmlNode xNode)
        {
            if (xNode != null && xNode.Attributes != null)
            {
                // Attribute names are compared in lower case; unknown attributes, and message,
                // store nothing.
                foreach (System.Xml.XmlAttribute xmlAttribute in xNode.Attributes)
                {
                    switch (xmlAttribute.Name.ToLower())
                    {
                        case "name":
                            Name = xmlAttribute.Value;
                            break;
                        case "type":
                            Type = xmlAttribute.Value;
                            break;
                        case "enabled":
                            // Convert.ToBoolean accepts only "true" or "false" in any case. The
                            // numeric forms "1" and "0" are handled before it; any other value
                            // throws, and the caller's catch then abandons the whole file.
                            Enabled = xmlAttribute.Value.Trim() == "1" || (xmlAttribute.Value.Trim() != "0" && Convert.ToBoolean(xmlAttribute.Value));
                            break;
                        case "message":

                            break;
                    }
                }
            }
        }
    }
}
