using RepackageMsix.Interfaces;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// An entry-point file together with the drag and drop handler registrations found for it;
    /// IsClassic tells a classic shell extension from a newer one.
    /// </summary>
    public class AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint
    {
        public string entrypointfile { get; set; }
        public bool IsClassic { get; set; }
        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
    }

    public class ManifestFtaShellEx_DragAndDropHandler_EntryPoint
    {
        public bool IsSchemaDesktop9 { get; set; }
        public string Clsid { get; set; }
        public string ftaname { get; set; }
    }
}
