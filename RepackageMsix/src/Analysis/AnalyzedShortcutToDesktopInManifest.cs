/*
 * Pairs a manifest Application with a Desktop7 Shortcut, keeping both together as one analysis
 * result for a desktop shortcut found in the manifest.
 */
using RepackageMsix.IPackage.Desktop7;

namespace RepackageMsix.Analysis
    {
    public class AnalyzedShortcutToDesktopInManifest
        {
        public global::RepackageMsix.IPackage.Foundation.Application manApp;
        public global::RepackageMsix.IPackage.Desktop7.Shortcut d7Shortcut;

        public AnalyzedShortcutToDesktopInManifest(global::RepackageMsix.IPackage.Foundation.Application ManApp, global::RepackageMsix.IPackage.Desktop7.Shortcut D7Shortcut)
            {
            manApp = ManApp;
            d7Shortcut = D7Shortcut;
            }
        }
    }
