/*
 * Fills a string collection with two fixed entries, "true" then "false".
 */
using System.Collections.ObjectModel;

namespace ZalsaTia.Windows;

internal class MfrIlvAwareOptions : ObservableCollection<string> {
    public MfrIlvAwareOptions() {
        Add("true");
        Add("false");
    }
}
