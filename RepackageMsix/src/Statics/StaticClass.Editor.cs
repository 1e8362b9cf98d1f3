using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;

namespace RepackageMsix.Statics
{
    /// <summary>
    /// Helpers that only the editor (ZalsaTia) calls: manifest look-ups, path forms, registry data
    /// forms for the value editor, and the folder tables of the PSF file redirection fixup.
    /// </summary>
    public static partial class StaticClass
    {
        #region Manifest
        /// <summary>The application that runs PsfFtaCom, or null.</summary>
        public static IPackage.Foundation.Application FindPsfFtaComManifestApplication(IPackage.IPackage manifest) => IPackage.IPackage.FindManifestApplicationWithPsfFtaCom(manifest);

        /// <summary>True when any application or package extension of the manifest defines the ProgId.</summary>
        public static bool FindAnyComProgIdWithProgId(AppXManifest appxmanifest, string progId)
        {
            IPackage.IPackage manifest = appxmanifest.IManifestPackage;
            return (manifest.man_Applications != null && manifest.man_Applications.ApplicationsList.Any(a => a.HasProgIdInApplication(progId)))
                || (manifest.man_PackageExtensions != null && manifest.man_PackageExtensions.FindPackageExtension_ComProgIdDefinition(progId));
        }

        /// <summary>
        /// Appends the application, creating the list when needed. The PsfFtaCom host stays the
        /// last application, so a new one goes in front of it.
        /// </summary>
        public static void AddApplicationToManifestApplicationList(IPackage.IPackage manifest, IPackage.Foundation.Application application, bool hasPsfFtaComApp, string tempFolder)
        {
            if (manifest.man_Applications == null) manifest.man_Applications = new IPackage.Foundation.Applications(null, tempFolder);
            List<IPackage.Foundation.Application> list = manifest.man_Applications.ApplicationsList;
            IPackage.Foundation.Application ftaCom = hasPsfFtaComApp ? FindPsfFtaComManifestApplication(manifest) : null;
            if (ftaCom != null) list.Insert(list.IndexOf(ftaCom), application);
            else list.Add(application);
        }

        /// <summary>A file name unique to the package: "Contoso.App" and "PsfLauncher1.exe" give "Contoso.App_PsfLauncher1.exe".</summary>
        public static string CreateJsonIdableFilename(string identityName, string filename) => Regex.Replace(identityName + "_" + filename, @"[^A-Za-z0-9._-]", "");
        #endregion Manifest

        #region Paths
        public static string ReplaceVFSWithNativePath(string path) => ReplacePackageRelativeVFSPathWithNativePath(path);

        /// <summary>"VFS\ProgramFilesX86\App" becomes "[{ProgramFilesX86}]\App", the form Registry.dat uses.</summary>
        public static string ReplaceVFSWithRegistryPath(string path)
        {
            if (path == null) return null;
            foreach (string[] f in VfsFolders)
            {
                string vfs = "VFS\\" + f[0];
                int at = path.IndexOf(vfs, StringComparison.OrdinalIgnoreCase);
                if (at >= 0 && (path.Length == at + vfs.Length || path[at + vfs.Length] == '\\'))
                    return path.Substring(0, at) + "[{" + f[0] + "}]" + path.Substring(at + vfs.Length);
            }
            return path;
        }

        /// <summary>The extension without its dot: "Assets\app.ico" gives "ico".</summary>
        public static string GetFileExtension(string path) => path == null || !path.Contains('.') ? "" : path.Substring(path.LastIndexOf('.') + 1);

        public static string ExtractFilePathFromExeCmdline(string commandLine) => new SplitFilePathAndArguments(commandLine).FilePath;
        public static string ExtractArgumentsFromExeCmdLine(string commandLine) => new SplitFilePathAndArguments(commandLine).Arguments;
        #endregion Paths

        #region Images
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(width, height);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>Writes the largest image of an .ico file in the format that the target's extension names (png by default).</summary>
        public static bool ConvertIconFileToOtherType(string iconFile, string targetFile)
        {
            try
            {
                using (System.Drawing.Icon icon = new System.Drawing.Icon(iconFile, 256, 256))
                using (System.Drawing.Bitmap bitmap = icon.ToBitmap())
                {
                    System.Drawing.Imaging.ImageFormat format = GetFileExtension(targetFile).ToLower() switch
                    {
                        "bmp" => System.Drawing.Imaging.ImageFormat.Bmp,
                        "jpg" or "jpeg" => System.Drawing.Imaging.ImageFormat.Jpeg,
                        _ => System.Drawing.Imaging.ImageFormat.Png
                    };
                    bitmap.Save(targetFile, format);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion Images

        #region Registry data for the value editor
        /// <summary>REG_MULTI_SZ: one string per line.</summary>
        public static string Reg_DataArrayToMultiString(byte[] data) => data == null ? "" : string.Join(Environment.NewLine, Encoding.Unicode.GetString(data).Split('\0').Where(s => s.Length > 0));
        public static byte[] Reg_MultiStringToDataArray(string text) => Encoding.Unicode.GetBytes(string.Concat(text.Replace("\r", "").Split('\n').Where(s => s.Length > 0).Select(s => s + "\0")) + "\0");
        public static ulong Reg_DataArrayToQword(byte[] data) => data != null && data.Length >= 8 ? BitConverter.ToUInt64(data, 0) : 0;
        public static byte[] Reg_QwordToDataArray(ulong value) => BitConverter.GetBytes(value);
        public static byte[] Reg_DwordToDataArray(uint value) => BitConverter.GetBytes(value);
        /// <summary>REG_BINARY as hex bytes: "01 0A FF".</summary>
        public static string Reg_DataArrayToBinaryAsString(byte[] data) => data == null ? "" : string.Join(" ", data.Select(b => b.ToString("X2")));

        /// <summary>Hex bytes separated by spaces, commas or dashes; null when the text is not that.</summary>
        public static byte[] Reg_BinaryAsStringToDataArray(string text)
        {
            string[] parts = (text ?? "").Split(new[] { ' ', ',', '-', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] data = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 2 || !byte.TryParse(parts[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out data[i])) return null;
            }
            return data;
        }

        /// <summary>Typed text that may belong to a decimal number (digits and a leading sign).</summary>
        public static bool IsTextNumericSignedDecimalOnly(string text) => Regex.IsMatch(text, @"^[-+]?[0-9]*$");
        public static bool IsTextNumericSignedDecimal32Only(string text) => IsTextNumericSignedDecimalOnly(text);
        #endregion Registry data for the value editor

        #region Regular expressions in the PSF editor
        public static bool IsValidRegEx(string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) return false;
            try { _ = new Regex(pattern); return true; }
            catch (ArgumentException) { return false; }
        }

        public static void SetUI_GoodRegEx(Control control) => control.Foreground = Brushes.Black;
        public static void SetUI_BadRegEx(Control control) => control.Foreground = Brushes.Red;
        #endregion Regular expressions in the PSF editor

        #region Folders of the file redirection fixup
        /// <summary>Known folder names of the fixup's config and the package folders they stand for.</summary>
        public static Dictionary<string, string> VariablizedMappings_Json_VFS() => new Dictionary<string, string>
        {
            { "ProgramFilesX64", "VFS\\ProgramFilesX64" },
            { "ProgramFilesX86", "VFS\\ProgramFilesX86" },
            { "ProgramFilesCommonX64", "VFS\\ProgramFilesCommonX64" },
            { "ProgramFilesCommonX86", "VFS\\ProgramFilesCommonX86" },
            { "System", "VFS\\SystemX64" },
            { "SystemX86", "VFS\\SystemX86" },
            { "Windows", "VFS\\Windows" },
            { "Fonts", "VFS\\Fonts" },
            { "ProgramData", "VFS\\Common AppData" },
            { "LocalAppData", "VFS\\Local AppData" },
            { "RoamingAppData", "VFS\\AppData" },
        };

        /// <summary>The per-user and shared data folders (Windows FOLDERID values) and their VFS folder.</summary>
        public static List<Guid2VfsPath> JsonSpecialFolderGuids { get; } = new List<Guid2VfsPath>
        {
            new Guid2VfsPath { GuidStr = "{3EB685DB-65F9-4CF6-A03A-E3EF65729F3D}", VfsPath = "AppData" },
            new Guid2VfsPath { GuidStr = "{F1B32785-6FBA-4FCF-9D55-7B8E7F157091}", VfsPath = "Local AppData" },
            new Guid2VfsPath { GuidStr = "{A520A1A4-1780-4FF6-BD18-167343C5AF16}", VfsPath = "LocalAppDataLow" },
            new Guid2VfsPath { GuidStr = "{62AB5D82-FDC1-4DC3-A9DD-070D1D495D97}", VfsPath = "Common AppData" },
            new Guid2VfsPath { GuidStr = "{FDD39AD0-238F-46AF-ADB4-6C85480369C7}", VfsPath = "" },
        };

        /// <summary>The same data folders as package paths, excluded when the package has none.</summary>
        public static List<string> JsonSpecialFoldersIfNotPresent { get; } = JsonSpecialFolderGuids.Where(g => g.VfsPath.Length > 0).Select(g => "VFS\\" + g.VfsPath).ToList();
        #endregion Folders of the file redirection fixup
    }
}
