/*
 * Holds one publisher for a channel: the event level, the combined keyword mask text and the task
 * GUID without braces.
 */
using System;

namespace RepackageMsix.Analysis
{
    public class AnalyzedEventProviderChannelPublisher
    {
        public String Level { get; set; }
        public String Keywords { get; set; }
        public String ControlGuid { get; set; }
    }
}
