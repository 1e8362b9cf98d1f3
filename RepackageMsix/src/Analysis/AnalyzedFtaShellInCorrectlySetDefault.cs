/*
 * Carries one registry entry point as the result of the incorrectly-set-default shell check.
 */
using RepackageMsix.Interfaces;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFtaShellInCorrectlySetDefault
    {
        public RegistryEntryPoint registryEntryPoint { get; set; }
    }
}
