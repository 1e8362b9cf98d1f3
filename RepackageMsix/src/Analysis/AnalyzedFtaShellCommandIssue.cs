/*
 * Plain holder linking a shell-command issue kind and its unsupportable reason to the registry
 * entry point, analyzed entry points and application concerned.
 */
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Foundation;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFtaShellCommandIssue
    {
        public AFSCI_Type AfsciType { get; set; }
        public string WhyUnsupportable { get; set; }

        public RegistryEntryPoint Rfse { get; set; }


        public AnalyzedPotentialEntryPoints Apep { get; set; }

        public Application RelevantManapp { get; set; }
    }
}
