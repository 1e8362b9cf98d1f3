/*
 * Reads a provider element's attributes into plain properties, matching attribute names without
 * regard to case and ignoring unknown ones. A null node, or one without attributes, leaves every
 * property null.
 */
using System;

namespace RepackageMsix.Analysis
{
    public class AnalyzedEventProvider
    {
        public String Name { get; set; }
        public String GUID { get; set; }
        public String Symbol { get; set; }
        public String ResourceFileName { get; set; }
        public String MessageFileName { get; set; }

        public AnalyzedEventProvider(System.Xml.XmlNode NodeProvider)
        {
            if (NodeProvider != null && NodeProvider.Attributes != null)
            {
                foreach (System.Xml.XmlAttribute xmlAttribute in NodeProvider.Attributes)
                {
                    switch (xmlAttribute.Name.ToLower())
                    {
                        case "name":
                            // A value that starts with a brace loses its first and last
                            // characters, so {abc} becomes abc. The name and guid attributes are
                            // handled the same way.
                            if (xmlAttribute.Value.StartsWith("{"))
                                Name = xmlAttribute.Value.Substring(1,xmlAttribute.Value.Length-2);
                            else
                                Name = xmlAttribute.Value;
                            break;
                        case "guid":
                            if (xmlAttribute.Value.StartsWith("{"))
                                GUID = xmlAttribute.Value.Substring(1, xmlAttribute.Value.Length - 2);
                            else
                                GUID = xmlAttribute.Value;
                            break;
                        case "symbol":
                            Symbol = xmlAttribute.Value;
                            break;
                        case "resourcefilename":
                            ResourceFileName = xmlAttribute.Value;
                            break;
                        case "messagefilename":
                            MessageFileName = xmlAttribute.Value;
                            break;
                    }
                }
            }
        }

    }
}
