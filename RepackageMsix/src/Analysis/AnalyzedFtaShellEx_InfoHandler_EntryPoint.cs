/*
 * Pairs an entry point file with its registry shell extension entries for info handlers; the list
 * starts empty rather than null.
 */
using RepackageMsix.Interfaces;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFtaShellEx_InfoHandler_EntryPoint
    {
        public string entrypointfile { get; set; }

        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
    }
}
