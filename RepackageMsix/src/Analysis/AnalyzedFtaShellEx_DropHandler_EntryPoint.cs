/*
 * Pairs an entry point file path with a list of RegistryFTAShellExEntryPoint records, whose list
 * is initialized empty so callers can append entries straight away.
 */
using RepackageMsix.Interfaces;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFtaShellEx_DropHandler_EntryPoint
    {
        public string entrypointfile { get; set; }
        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();

    }
}
