/*
 * Groups the icon handler data for one entry point file: registry entries and manifest-declared
 * handlers, plus a lookup of a manifest handler by CLSID.
 */
using RepackageMsix.Interfaces;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public class AnalyzedFtaShellEx_IconHandler_EntryPoint
    {
        public string entrypointfile { get; set; }

        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();

        public List<ManifestFtaShellEx_IconHandler> ManifestFta_ShellEx_IconHandlerList { get; set; } = new List<ManifestFtaShellEx_IconHandler>();

        /// <summary>
        /// Returns the first handler in list order whose Clsid matches ignoring case, or null when
        /// none match. A null argument, or a null Clsid in the list, throws once the loop reaches
        /// it.
        /// </summary>
        public ManifestFtaShellEx_IconHandler FindManifestIconHandlerByGuid(string Clsid)
        {
            // A gross approximation of the logic Windows uses
            foreach (var e in this.ManifestFta_ShellEx_IconHandlerList)
            {
                if (e.Clsid.ToLower().Equals(Clsid.ToLower()))
                {
                    return e;
                }
            }
            return null;
        }

    }

    public class ManifestFtaShellEx_IconHandler
    {
        // The flavor of FTA handling
        public bool IsSchemaDesktop10 { get; set; }
        public string Clsid { get; set; }
    }
}
