using Securify.ShellLink;
using System;

namespace RepackageMsix.Interfaces
{
    /// <summary>
    /// A .lnk file read through Securify.ShellLink. TargetPath is the target as the shortcut
    /// names it (a native path, possibly with %VARS%, or a URL), never null after a good read.
    /// An advertised (MSI) shortcut carries a Darwin ID instead of a usable target.
    /// OriginalFileLocation is the package-relative place of the .lnk, set by the caller.
    /// </summary>
    public class LnkFile
    {
        public Shortcut ShellLink { get; set; }
        public string TargetPath { get; set; }
        public string TargetArguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconLocation { get; set; }
        public string Description { get; set; }
        public bool IsAdvertized { get; set; }
        public bool IsLinkToUrl => TargetPath != null && (TargetPath.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || TargetPath.StartsWith("https:", StringComparison.OrdinalIgnoreCase));
        public bool TargetOfLnkWasUrlFile => TargetPath != null && TargetPath.EndsWith(".url", StringComparison.OrdinalIgnoreCase);
        public bool TargetOfLnkWasWebsiteFile => TargetPath != null && TargetPath.EndsWith(".website", StringComparison.OrdinalIgnoreCase);
        public string OriginalFileLocation { get; set; }

        public LnkFile(Ingredients ingredients)
        {
        }

        /// <summary>
        /// The target comes from the link info, else the environment-variable block, else the
        /// item ID list. Returns false when the file is no shell link or cannot be read.
        /// </summary>
        public bool ReadLnkFile(string filepath)
        {
            try
            {
                ShellLink = Shortcut.ReadFromFile(filepath);
                string target = null;
                if (ShellLink.LinkInfo != null && !string.IsNullOrEmpty(ShellLink.LinkInfo.LocalBasePath))
                    target = ShellLink.LinkInfo.LocalBasePath + (ShellLink.LinkInfo.CommonPathSuffix ?? "");
                if (string.IsNullOrEmpty(target))
                    target = ShellLink.ExtraData.EnvironmentVariableDataBlock?.TargetUnicode;
                if (string.IsNullOrEmpty(target))
                    target = ShellLink.LinkTargetIDList?.Path;
                TargetPath = target ?? "";
                TargetArguments = ShellLink.StringData?.CommandLineArguments;
                WorkingDirectory = ShellLink.StringData?.WorkingDir;
                Description = ShellLink.StringData?.NameString;
                IconLocation = ShellLink.ExtraData.IconEnvironmentDataBlock?.TargetUnicode ?? ShellLink.StringData?.IconLocation;
                IsAdvertized = ShellLink.ExtraData.DarwinDataBlock != null;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
