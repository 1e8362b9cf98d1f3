/*
 * Fills a string collection with a fixed, ordered list of folder names, starting with the per-user
 * data folders. Because it derives from ObservableCollection, the list stays editable after
 * construction and raises change notifications.
 */
using System.Collections.ObjectModel;

namespace ZalsaTia.Windows;

internal class MfrOverrideTraditionalOptions : ObservableCollection<string> {
    public MfrOverrideTraditionalOptions () {
        Add("Local AppData");
        Add("AppData");
        Add("LocalAppDataLow");
        Add("Common AppData");
        // Entries with a backslash join a base name and a subfolder; each doubled backslash in the
        // literal becomes a single backslash in the stored string.
        Add("FOLDERID_System\\Catroot2");
        Add("FOLDERID_System\\Catroot");
        Add("FOLDERID_System\\drivers\\etc");
        Add("FOLDERID_System\\driverstore");
        Add("FOLDERID_System\\logfiles");
        Add("FOLDERID_System\\spool");
        Add("SystemX86");
        Add("UserProgramFiles");
        Add("ProgramFilesCommonX86");
        Add("ProgramFilesX86");
        Add("SystemX64");
        Add("ProgramFilesCommonX64");
        Add("ProgramFilesX64");
        Add("System");
        Add("Fonts");
        Add("Windows\\Microsoft.NET");
        Add("Windows");
        Add("Common AppData\\Microsoft\\Windows\\AppRepository");
        Add("Local AppData\\Microsoft\\Windows");
        Add("Common Programs");
        Add("Profile");
        Add("AppVPackageDrive");
    }
}
