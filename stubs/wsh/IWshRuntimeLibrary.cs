// Stands in for the IWshRuntimeLibrary COM interop (Windows Script Host Object Model, wshom.ocx),
// of which RepackageMsix uses only WshShell.CreateShortcut on a .url file and IWshURLShortcut.TargetPath
// (StaticClass.ReadUrlFile, called from Interfaces/UrlFile.cs). Compiled into RepackageMsix.
// It reads the .url file as the shell does: TargetPath is the URL= of its [InternetShortcut] section.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshURLShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            string section = null;
            foreach (string line in File.ReadAllLines(PathLink))
            {
                string trimmed = line.Trim();
                int split = trimmed.IndexOf('=');
                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    section = trimmed.Substring(1, trimmed.Length - 2).Trim();
                }
                else if (split > 0 && string.Equals(section, "InternetShortcut", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(trimmed.Substring(0, split).Trim(), "URL", StringComparison.OrdinalIgnoreCase))
                {
                    // Section and key match case-insensitively, and the first URL= counts, as in an .ini read.
                    return new UrlShortcut(trimmed.Substring(split + 1).Trim());
                }
            }
            return new UrlShortcut("");
        }
    }

    internal class UrlShortcut : IWshURLShortcut
    {
        public UrlShortcut(string targetPath)
        {
            TargetPath = targetPath;
        }

        public string TargetPath { get; }
    }
}
