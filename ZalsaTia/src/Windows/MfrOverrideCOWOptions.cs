/*
 * Holds three fixed string choices; "default" is added first, so it sits at index zero.
 */
using System.Collections.ObjectModel;

namespace ZalsaTia.Windows;

internal class MfrOverrideCOWOptions : ObservableCollection<string> {
    public MfrOverrideCOWOptions() {
        Add("default");
        Add("enablePe");
        Add("disableAll");
    }
}
