/*
 * Collects the registry shell-extension entries for one entry point file alongside the manifest
 * shell-extension entries, grouped by handler kind, so a WPF view can show them side by side. Each
 * Visibility_LV property collapses its list view when the matching manifest list is empty and
 * shows it otherwise. GetEntryPoint gives the bare file name for display.
 */
using RepackageMsix.Analysis;
using System.Collections.Generic;
using System.Windows;

namespace RepackageMsix.Interfaces
{
    public class AnalyzedFtaShellExEntryPoint
    {
        /// <summary>
        /// The lists start empty rather than null, so the Count checks in the Visibility properties
        /// meet a null list only if a caller assigns one.
        /// </summary>
        public List<RegistryFTAShellExEntryPoint> RegistryFTAShellExEntryPointList { get; set; } = new List<RegistryFTAShellExEntryPoint>();
        public List<ManifestFtaShellEx_ContextMenu_EntryPoint> ManifestFtaShellEx_ContextMenu_EntryPointList { get; set; } = new List<ManifestFtaShellEx_ContextMenu_EntryPoint>();
        public List<ManifestFtaShellEx_IconHandler> ManifestFtaShellEx_IconHandlerList { get; set; } = new List<ManifestFtaShellEx_IconHandler>();
        public List<ManifestFtaShellEx_PropertyHandler_EntryPoint> ManifestFtaShellEx_PropertyHandler_EntryPointList { get; set; } = new List<ManifestFtaShellEx_PropertyHandler_EntryPoint>();
        public List<ManifestFtaShellEx_ThumbnailHandler_EntryPoint> ManifestFtaShellEx_ThumbnailHandler_EntryPointList { get; set; } = new List<ManifestFtaShellEx_ThumbnailHandler_EntryPoint>();
        public List<ManifestFtaShellEx_PreviewHandler_EntryPoint> ManifestFtaShellEx_PreviewHandler_EntryPointList { get; set; } = new List<ManifestFtaShellEx_PreviewHandler_EntryPoint>();
        public List<ManifestFtaShellEx_DragAndDropHandler_EntryPoint> ManifestFtaShellEx_DragAndDropHandler_EntryPointList { get; set; } = new List<ManifestFtaShellEx_DragAndDropHandler_EntryPoint>();
        /// <summary>
        /// Full path of the file these entries belong to, shortened for display by GetEntryPoint.
        /// </summary>
        public string entrypointfile { get; set; }

        public Visibility Visibility_LV_ContextMenus => (ManifestFtaShellEx_ContextMenu_EntryPointList.Count == 0) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility Visibility_LV_IconHandlers => (ManifestFtaShellEx_IconHandlerList.Count == 0) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility Visibility_LV_PropertyHandlers => (ManifestFtaShellEx_PropertyHandler_EntryPointList.Count == 0)
            ? Visibility.Collapsed
            : Visibility.Visible;
        public Visibility Visibility_LV_ThumbnailHandlers => (ManifestFtaShellEx_ThumbnailHandler_EntryPointList.Count == 0) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility Visibility_LV_PreviewHandlers => (ManifestFtaShellEx_PreviewHandler_EntryPointList.Count == 0) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility Visibility_LV_DragAndDropHandlers => (ManifestFtaShellEx_DragAndDropHandler_EntryPointList.Count == 0) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Returns the text after the last backslash, so C:\Tools\shellext.dll gives shellext.dll.
        /// A null or backslash-free value comes back unchanged, and a value ending in a backslash
        /// yields an empty string.
        /// </summary>
        public string GetEntryPoint
        {
            get
            {
                if (entrypointfile != null && entrypointfile.Contains("\\"))
                    return entrypointfile.Substring(entrypointfile.LastIndexOf("\\") + 1);
                else
                    return entrypointfile;
            }
        }


    }
}
