/*
 * Builds a four-item string list in a set order, keeping names that contain spaces exactly as
 * written.
 */
using System.Collections.ObjectModel;

namespace ZalsaTia.Windows;

internal class MfrOverrideLocalOptions : ObservableCollection<string> {
    public MfrOverrideLocalOptions() {
        Add("ThisPCDesktopFolder");
        Add("Personal");
        Add("Common Desktop");
        Add("Common Documents");
    }
}
