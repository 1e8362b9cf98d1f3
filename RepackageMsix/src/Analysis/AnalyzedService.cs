using System;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// A service declared in the manifest, with the executable and arguments it runs.
    /// </summary>
    public class AnalyzedService
    {
        public IPackage.Desktop6.Service service { get; set; }
        public string executable { get; set; }
        public string arguments { get; set; }

        public AnalyzedService(IPackage.Desktop6.Service service, string executable, string arguments)
        {
            this.service = service;
            this.executable = executable;
            this.arguments = arguments;
        }

        /// <summary>The startup type as its ServiceStartupTypes number; no type reads as auto.</summary>
        public int StartupTypeAsInt
        {
            get
            {
                if (service?.StartupType != null && Enum.TryParse(service.StartupType, true, out ServiceStartupTypes t)) return (int)t;
                return (int)ServiceStartupTypes.auto;
            }
        }
    }
}
