
/*
 * Two data records for Run and RunOnce registry values, each keeping the value's name and data
 * plus the IsLM, IsWow and IsRunOnce flags. Only the Run record also tracks whether the entry is
 * already in the manifest.
 */
namespace RepackageMsix.Analysis
    {
    public class AnalyzedRunRegistryEntry
        {
        public bool IsLM { get; set; }
        public bool IsWow { get; set; }
        public bool IsRunOnce { get; set; }

        public string ItemName { get; set; }

        public string ItemValue { get; set; }

        public bool IsInManifest { get; set; }

        public AnalyzedRunRegistryEntry() { }
        }

    public class AnalyzedRunOnceRegistryEntry
        {
        public bool IsLM { get; set; }
        public bool IsWow { get; set; }
        public bool IsRunOnce { get; set; }

        public string ItemName { get; set; }

        public string ItemValue { get; set; }

        public AnalyzedRunOnceRegistryEntry() { }
        }
    }
