namespace RepackageMsix.Analysis
{
    /// <summary>
    /// A start menu shortcut kept in a folder: FullFolder is the folder path below the start
    /// menu (e.g. "Tools\Sub"), TopFolder its first part and Shortcut the shortcut name.
    /// WasFromFolderTarget is set for folders read from the package's own shortcuts.
    /// </summary>
    public class AnalyzedStartMenuFolder
    {
        public string FullFolder { get; set; }
        public string TopFolder
        {
            get
            {
                if (FullFolder == null)
                {
                    return null;
                }
                return FullFolder.Split('\\')[0];
            }
        }
        public string Shortcut { get; set; }
        public bool WasFromFolderTarget { get; set; }

        public AnalyzedStartMenuFolder(string fullFolder, string shortcut, bool wasFromFolderTarget)
        {
            FullFolder = fullFolder;
            Shortcut = shortcut;
            WasFromFolderTarget = wasFromFolderTarget;
        }
    }
}
