using RepackageMsix.Interfaces;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// A startup-folder shortcut with no matching startup task; item or dItem is set, by the kind
    /// of shortcut.
    /// </summary>
    public class AnalyzedShortcutNeedingStartupExtension
    {
        public StartMenuItem item { get; set; }
        public DesktopMenuItem dItem { get; set; }

        public AnalyzedShortcutNeedingStartupExtension(StartMenuItem item) { this.item = item; }
        public AnalyzedShortcutNeedingStartupExtension(DesktopMenuItem dItem) { this.dItem = dItem; }
    }
}
