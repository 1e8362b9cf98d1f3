/*
 * Parses an event instrumentation manifest file into the provider and channel descriptions the
 * package needs. The constructor loads the XML and, only when the root element is
 * instrumentationManifest, records both file names, reads the provider and builds one channel
 * object per channel element. For each channel it scans every event element in the document and
 * keeps the events that name that channel and carry level, keywords and task attributes. Each kept
 * event becomes a publisher: GetGuidFromTaskName resolves its task name to a GUID, and
 * GetMaskFromKeywords ORs its keyword names into one mask. Any exception stops parsing and leaves
 * whatever was already collected.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.Analysis
{
    public class AnalyzedEventHandlerManFile
    {
        public string ManFileNameSource { get; set; }
        public string ManFileNamePackage { get; set; }
        public AnalyzedEventProvider Provider { get; set; }
        public List<AnalyzedEventProviderChannel> ChannelList { get; set; } = new List<AnalyzedEventProviderChannel>();
        public bool HasManifestEntry { get; set; }


        public AnalyzedEventHandlerManFile(string ManFileSource, string ManFilePackage)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver set, Load does not fetch external resources such as referenced
                // DTDs.
                xDoc.XmlResolver = null;
                xDoc.Load(ManFileSource);
                // The root name comparison is case-sensitive. Any other root leaves the object
                // empty, with both file names null.
                if (xDoc.DocumentElement.Name.Equals("instrumentationManifest") == true)
                {
                    this.ManFileNameSource = ManFileSource;
                    this.ManFileNamePackage = ManFilePackage;

                    XmlNodeList xNodeList;
                    XmlNodeList NodeChannelList;
                    
                    xNodeList = xDoc.GetElementsByTagName("provider");
                    
                    if (xNodeList != null)
                    {
                        // Each provider element replaces the previous one, so when there are
                        // several providers only the last is kept.
                        foreach (XmlNode ProviderNode in xNodeList)
                        {
                            Provider = new AnalyzedEventProvider(ProviderNode);
                        }
                    }

                    // These lists cover the whole document, so events, tasks and keywords are
                    // matched across every provider in the file, not only the one kept above.
                    NodeChannelList = xDoc.GetElementsByTagName("channel");
                    XmlNodeList NodeTaskList = xDoc.GetElementsByTagName("task");
                    XmlNodeList NodeEventList = xDoc.GetElementsByTagName("event");
                    XmlNodeList NodeKeywordsList = xDoc.GetElementsByTagName("keyword");

                    if (NodeChannelList != null)
                    {
                        foreach (XmlNode channelnode in NodeChannelList)
                        {
                            AnalyzedEventProviderChannel aepc = new AnalyzedEventProviderChannel(channelnode);

                            if (NodeEventList != null)
                            {
                                // Every event is tested against every channel. An event that names
                                // channel C adds a publisher only to the channel object whose Name
                                // equals C exactly, with case compared.
                                foreach (XmlNode eventnode in NodeEventList)
                                {
                                    Boolean channelMatchesConfigFile = false;
                                    String levelValue = null;
                                    String keywordsValue = null;
                                    String taskValue = null;
                                    if (eventnode.Attributes != null)
                                    {
                                        foreach (XmlAttribute eventnodeAttributes in eventnode.Attributes)
                                        {
                                            // Attribute names are compared in lower case, but
                                            // attribute values are kept as written.
                                            switch (eventnodeAttributes.Name.ToLower())
                                            {
                                                case "channel":
                                                    // On a mismatch this break leaves only the switch
                                                    // statement, so the remaining attributes are still
                                                    // read and the match flag simply stays false.
                                                    if (eventnodeAttributes.Value.Equals(aepc.Name) == false)
                                                        break;
                                                    channelMatchesConfigFile = true;
                                                    break;

                                                case "level":
                                                    levelValue = eventnodeAttributes.Value;
                                                    break;

                                                case "task":
                                                    taskValue = eventnodeAttributes.Value;
                                                    break;

                                                case "keywords":
                                                    keywordsValue = eventnodeAttributes.Value;
                                                    break;

                                                case "symbol":
                                                    break;
                                                case "opcode":
                                                    break;
                                                case "value":
                                                    break;
                                            }
                                        }

                                        // An event that lacks any of the channel, level, keywords
                                        // or task attributes produces no publisher.
                                        if (channelMatchesConfigFile == true && levelValue != null && keywordsValue != null && taskValue != null)
                                        {
                                            // The event is also dropped when its task name has no
                                            // matching task element, or when the matching element
                                            // has no eventGUID.
                                            String taskGUID = GetGuidFromTaskName(NodeTaskList, taskValue);

                                            if (taskGUID != null)
                                            {
                                                AnalyzedEventProviderChannelPublisher aepcp = new AnalyzedEventProviderChannelPublisher();
                                                aepcp.Level = levelValue;
                                                // Keyword names become one hex mask string, so two
                                                // events that list the same keywords in a different
                                                // order produce the same Keywords value.
                                                aepcp.Keywords = GetMaskFromKeywords(NodeKeywordsList, keywordsValue);

                                                aepcp.ControlGuid = taskGUID;
                                                Boolean DuplicateFound = false;
                                                foreach (AnalyzedEventProviderChannelPublisher cp in aepc.PublisherList)
                                                {
                                                    // Stored Keywords hold the computed mask, such as
                                                    // "0x3", and are compared against this event's
                                                    // computed mask. Only the GUID comparison ignores
                                                    // case.
                                                    if ((cp.Level.Equals(levelValue) == true) && (cp.Keywords.Equals(aepcp.Keywords) == true) && (cp.ControlGuid.ToLower().Equals(taskGUID.ToLower()) == true))
                                                    {
                                                        DuplicateFound = true;
                                                        break;
                                                    }
                                                }
                                                // Every qualifying event that is not a duplicate
                                                // adds a publisher to the channel.
                                                if (DuplicateFound == false)
                                                    aepc.PublisherList.Add(aepcp);

                                            }
                                        }
                                    }
                                }
                            }
                            // A channel is added even when no event produced a publisher for it.
                            ChannelList.Add(aepc);
                        }
                    }
                }
            }
            catch (Exception m)
            {
                // Failures such as a missing file, malformed XML or an unparsable channel enabled
                // value end parsing here. Channels added before the failure remain in ChannelList.
                var me = m.Message;
            }
        }

        /// <summary>
        /// Returns the eventGUID of the first task element whose name attribute equals taskname
        /// exactly and which also has an eventGUID. A value that starts with a brace loses its
        /// first and last characters, so {ABC} gives ABC. Attribute names match without regard to
        /// case, and null means no such task was found.
        /// </summary>
        private String GetGuidFromTaskName(XmlNodeList tasklist, String taskname)
        {
            if (tasklist != null)
            {
                foreach (XmlNode taskNode in tasklist)
                {
                    if (taskNode.Attributes != null)
                    {
                        Boolean NameMatchFound = false;
                        String FoundKeyWordGuid = null;
                        foreach (XmlAttribute taskNodeAtt in taskNode.Attributes)
                        {
                            //Hunting for first node with same name
                            if (taskNodeAtt.Name.ToLower().Equals("name"))
                            {
                                if (taskNodeAtt.Value.Equals(taskname))
                                {
                                    NameMatchFound = true;
                                }
                            }
                            else if (taskNodeAtt.Name.ToLower().Equals("eventguid"))
                            {
                                if (taskNodeAtt.Value.StartsWith("{"))
                                {
                                    FoundKeyWordGuid = taskNodeAtt.Value.Substring(1, taskNodeAtt.Value.Length - 2);

                                }
                                else
                                {
                                    FoundKeyWordGuid = taskNodeAtt.Value;
                                }
                            }
                        }
                        if (NameMatchFound == true && FoundKeyWordGuid != null)
                        {
                            return FoundKeyWordGuid;
                        }


                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the keyword list on single spaces and skips the empty pieces that repeated spaces
        /// leave. It ORs together the mask of every keyword element whose name matches a listed
        /// word without regard to case. Example: keywords Read Write with masks 0x1 and 0x2 give
        /// 0x3. Names with no keyword element add nothing, so a list with no matches gives 0x0.
        /// </summary>
        private String GetMaskFromKeywords(XmlNodeList keywordlist, String keywords)
        {
            String[] kwords = keywords.Split(' ');
            UInt64 mask = 0;

            foreach (XmlNode node in keywordlist)
            {
                foreach (String kword in kwords)
                {
                    if (kword.Length > 0)
                    {

                        String FoundKeyWordName = null;
                        String FoundKeyWordVal = null;

                        foreach (System.Xml.XmlAttribute xmlAttribute in node.Attributes)
                        {
                            if (xmlAttribute.Name.ToLower().Equals("name"))
                            {
                                FoundKeyWordName = xmlAttribute.Value;
                            }
                            if (xmlAttribute.Name.ToLower().Equals("mask"))
                            {
                                FoundKeyWordVal = xmlAttribute.Value;
                            }

                        }
                        if (FoundKeyWordName != null && FoundKeyWordVal != null && kword.ToLower().Equals(FoundKeyWordName.ToLower()) == true)
                        {
                            try
                            {
                                UInt64 nextMask;
                                if (FoundKeyWordVal.ToLower().StartsWith("0x"))
                                {
                                    // Masks are parsed as 64-bit values. A malformed number
                                    // throws and is skipped by the empty catch.
                                    nextMask = Convert.ToUInt64(FoundKeyWordVal.Substring(2), 16);
                                }
                                else
                                {
                                    nextMask = Convert.ToUInt64(FoundKeyWordVal);
                                }
                                mask = mask | nextMask;

                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            // Formats the mask in upper-case hex without leading zeros; for example, a mask of 10
            // becomes 0xA.
            return "0x" + mask.ToString("X");
        }
    }
}
