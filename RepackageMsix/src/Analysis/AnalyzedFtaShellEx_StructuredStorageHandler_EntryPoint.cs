/*
 * Pairs an entry point file with its registry shell extension entries for structured storage
 * handlers; the list starts empty rather than null.
 */
using RepackageMsix.Interfaces;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint
    {
        public string entrypointfile { get; set; }

        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
    }
}
