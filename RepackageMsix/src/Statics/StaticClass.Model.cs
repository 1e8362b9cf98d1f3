using System;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace RepackageMsix.Statics
{
    /// <summary>
    /// The helpers the manifest model (IPackage, IBundle, IAppInstaller) calls.
    /// </summary>
    public static partial class StaticClass
    {
        /// <summary>XmlNode.Name of a comment node.</summary>
        public const string xmlCommentString = "#comment";
        public const string XmlFoundationUrl = "http://schemas.microsoft.com/appx/manifest/foundation/windows10";
        public const string BundleXmlFoundationUrl = "http://schemas.microsoft.com/appx/2013/bundle";

        /// <summary>
        /// Comment text as it may be written back into a manifest: "--" may not stand inside an XML
        /// comment, nor "-" at its end.
        /// </summary>
        public static string FormatComment(string comment)
        {
            string s = comment ?? "";
            while (s.Contains("--"))
                s = s.Replace("--", "- -");
            return s.EndsWith("-") ? s + " " : s;
        }

        /// <summary>
        /// The Windows build for a release name ("1809", "21H2Win11", "latest", or the prefix of a
        /// manifest namespace such as "Desktop7"). 0 when unknown.
        /// </summary>
        public static uint GetWinBuildVerFromString(string version)
        {
            switch (version)
            {
                case "1809": return 17763;
                case "2004": return 19041;
                case "21H1": return 19043;
                case "2kNum": return 20000; // the build the com4/com5 schemas name, which has no release name
                case "Desktop7": return 20348;
                case "21H2Win11": return 22000;
                case "23H2": return 22631;
                case "latest": return 26100;
            }
            return 0;
        }

        /// <summary>
        /// An image for a logo file of the package. When the file itself is absent, the first
        /// qualified variant beside it (e.g. Logo.scale-100.png for Logo.png) is taken; null if none.
        /// </summary>
        public static ImageSource GetIconFromSource(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                {
                    string dir = Path.GetDirectoryName(filename);
                    filename = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileNameWithoutExtension(filename) + ".*" + Path.GetExtension(filename)).FirstOrDefault() : null;
                }
                return filename == null ? null : GetImageSourceFromFile(filename);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>A shell verb name made a valid verb Id: only letters, digits, '-' and '_', at most 64.</summary>
        public static string CleanupVerbId(string verb)
        {
            if (verb == null)
                return null;
            string id = new string(verb.Where(c => c < 128 && (char.IsLetterOrDigit(c) || c == '-' || c == '_')).ToArray());
            return id.Length > 64 ? id.Substring(0, 64) : id;
        }

        /// <summary>Compares two dotted versions number by number; a missing part counts as 0.</summary>
        public static int CompareVersionStrings(string v1, string v2)
        {
            long[] a = (v1 ?? "").Split('.').Select(p => long.TryParse(p, out long n) ? n : 0).ToArray();
            long[] b = (v2 ?? "").Split('.').Select(p => long.TryParse(p, out long n) ? n : 0).ToArray();
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int c = (i < a.Length ? a[i] : 0).CompareTo(i < b.Length ? b[i] : 0);
                if (c != 0)
                    return c;
            }
            return 0;
        }

        /// <summary>
        /// A registry path in token form ("[{ProgramFilesX86}]\App\a.dll") as a package-relative
        /// path ("VFS\ProgramFilesX86\App\a.dll"); "[{AppVPackageRoot}]\a.dll" gives "a.dll". Any
        /// other path comes back unchanged.
        /// </summary>
        public static string ReplaceIfVarFormPath(string path)
        {
            int end = path == null || !path.StartsWith("[{") ? -1 : path.IndexOf("}]");
            if (end < 0)
                return path;
            string folder = path.Substring(2, end - 2);
            string rest = path.Substring(end + 2).TrimStart('\\');
            if (folder.Equals("AppVPackageRoot", StringComparison.OrdinalIgnoreCase))
                return rest;
            return @"VFS\" + folder + (rest.Length > 0 ? @"\" + rest : "");
        }

        /// <summary>A REG_DWORD value's data (little-endian); 0 when there are fewer than 4 bytes.</summary>
        public static uint Reg_DataArrayToDword(byte[] data) => data != null && data.Length >= 4 ? BitConverter.ToUInt32(data, 0) : 0;

        public static string Guid_RemoveBrackets(string guid) => guid?.Trim().TrimStart('{').TrimEnd('}');
    }
}
