// Stand-in for the NuGet package Securify.ShellLink (not served here): a reader of .lnk files as
// laid out in [MS-SHLLINK], with only the members RepackageMsix's LnkFile needs, and the writer of
// the plain shortcut that the editor's desktop7 shortcut fix rebuilds.
//
// API for LnkFile (names as in the package):
//   Shortcut lnk = Shortcut.ReadFromFile(path);   throws ArgumentException when the file is no shell link
//   lnk.LinkFlags, lnk.IconIndex
//   lnk.LinkTargetIDList.Path     target path named by the item ID list, "" when it names no file-system path
//                                 (LinkTargetIDList is null when the link has no ID list)
//   lnk.LinkInfo.LocalBasePath, lnk.LinkInfo.CommonPathSuffix        (LinkInfo null when absent; Unicode form preferred)
//   lnk.StringData.NameString (description), .RelativePath, .WorkingDir, .CommandLineArguments, .IconLocation
//                                 (StringData null when the link has none; each string null when absent)
//   lnk.ExtraData.EnvironmentVariableDataBlock.TargetUnicode          target with %VARS%, e.g. %windir%\notepad.exe
//   lnk.ExtraData.IconEnvironmentDataBlock.TargetUnicode              icon path with %VARS%
//   lnk.ExtraData.DarwinDataBlock.DarwinDataUnicode                   set on an advertised (MSI) shortcut
//                                 (each block null when absent; ExtraData itself is never null)
//   Shortcut.CreateShortcut(target, iconpath, iconindex).WriteToFile(path)
//                                 target in the environment-variable block, icon in StringData and the icon block
using System;
using System.IO;
using System.Text;
using Securify.ShellLink.Flags;
using Securify.ShellLink.Structures;

namespace Securify.ShellLink.Flags
{
    [Flags]
    public enum LinkFlags : uint
    {
        HasLinkTargetIDList = 0x1,
        HasLinkInfo = 0x2,
        HasName = 0x4,
        HasRelativePath = 0x8,
        HasWorkingDir = 0x10,
        HasArguments = 0x20,
        HasIconLocation = 0x40,
        IsUnicode = 0x80,
        HasExpString = 0x200,
        HasDarwinID = 0x1000,
        HasExpIcon = 0x4000,
    }
}

namespace Securify.ShellLink
{
    public class Shortcut
    {
        static readonly Guid LinkCLSID = new Guid("00021401-0000-0000-C000-000000000046");

        public LinkFlags LinkFlags { get; set; }
        public int IconIndex { get; set; }
        public LinkTargetIDList LinkTargetIDList { get; set; }
        public LinkInfo LinkInfo { get; set; }
        public StringData StringData { get; set; }
        public ExtraData ExtraData { get; set; } = new ExtraData();

        public static Shortcut ReadFromFile(string path)
        {
            return FromByteArray(File.ReadAllBytes(path));
        }

        public static Shortcut CreateShortcut(string path, string iconpath, int iconindex)
        {
            Shortcut lnk = new Shortcut();
            lnk.LinkFlags = LinkFlags.HasIconLocation | LinkFlags.IsUnicode | LinkFlags.HasExpString | LinkFlags.HasExpIcon;
            lnk.IconIndex = iconindex;
            lnk.StringData = new StringData { IconLocation = iconpath };
            lnk.ExtraData.EnvironmentVariableDataBlock = new EnvironmentVariableDataBlock { TargetUnicode = path };
            lnk.ExtraData.IconEnvironmentDataBlock = new IconEnvironmentDataBlock { TargetUnicode = iconpath };
            return lnk;
        }

        /// <summary>Writes what CreateShortcut makes: the header, the icon location and the two blocks.</summary>
        public void WriteToFile(string path)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(0x4C);
                w.Write(LinkCLSID.ToByteArray());
                w.Write((uint)LinkFlags);
                w.Write(new byte[0x20]);    // attributes, times and file size
                w.Write(IconIndex);
                w.Write(1);                 // SW_SHOWNORMAL
                w.Write(new byte[12]);      // hot key and reserved
                w.Write((ushort)StringData.IconLocation.Length);
                w.Write(Encoding.Unicode.GetBytes(StringData.IconLocation));
                WriteBlock(w, 0xA0000001, ExtraData.EnvironmentVariableDataBlock.TargetUnicode);
                WriteBlock(w, 0xA0000007, ExtraData.IconEnvironmentDataBlock.TargetUnicode);
                w.Write(0);                 // terminal block
            }
        }

        /// <summary>A 0x314-byte block: size, signature, the target as 260 ANSI bytes, then as 520 bytes of UTF-16.</summary>
        static void WriteBlock(BinaryWriter w, uint signature, string target)
        {
            byte[] block = new byte[0x314];
            byte[] ansi = Encoding.Default.GetBytes(target);
            byte[] unicode = Encoding.Unicode.GetBytes(target);
            BitConverter.GetBytes(0x314).CopyTo(block, 0);
            BitConverter.GetBytes(signature).CopyTo(block, 4);
            Buffer.BlockCopy(ansi, 0, block, 8, Math.Min(ansi.Length, 259));
            Buffer.BlockCopy(unicode, 0, block, 8 + 260, Math.Min(unicode.Length, 518));
            w.Write(block);
        }

        public static Shortcut FromByteArray(byte[] ba)
        {
            // ShellLinkHeader: HeaderSize 0x4C, LinkCLSID, LinkFlags at 0x14, IconIndex at 0x38.
            if (ba.Length < 0x4C || BitConverter.ToUInt32(ba, 0) != 0x4C || new Guid(Sub(ba, 4, 16)) != LinkCLSID)
                throw new ArgumentException("Not a shell link (MS-SHLLINK header expected)");
            Shortcut lnk = new Shortcut();
            lnk.LinkFlags = (LinkFlags)BitConverter.ToUInt32(ba, 0x14);
            lnk.IconIndex = BitConverter.ToInt32(ba, 0x38);
            int pos = 0x4C;

            if ((lnk.LinkFlags & LinkFlags.HasLinkTargetIDList) != 0)
            {
                int size = BitConverter.ToUInt16(ba, pos);
                lnk.LinkTargetIDList = new LinkTargetIDList(Sub(ba, pos + 2, size));
                pos += 2 + size;
            }
            if ((lnk.LinkFlags & LinkFlags.HasLinkInfo) != 0)
            {
                lnk.LinkInfo = new LinkInfo(ba, pos);
                pos += (int)BitConverter.ToUInt32(ba, pos);
            }

            // StringData: each present string is a 16-bit character count, then the characters.
            bool unicode = (lnk.LinkFlags & LinkFlags.IsUnicode) != 0;
            string[] strings = new string[5];
            LinkFlags[] has = { LinkFlags.HasName, LinkFlags.HasRelativePath, LinkFlags.HasWorkingDir, LinkFlags.HasArguments, LinkFlags.HasIconLocation };
            for (int i = 0; i < has.Length; i++)
            {
                if ((lnk.LinkFlags & has[i]) == 0) continue;
                int count = BitConverter.ToUInt16(ba, pos);
                int bytes = unicode ? count * 2 : count;
                strings[i] = (unicode ? Encoding.Unicode : Encoding.Default).GetString(ba, pos + 2, bytes);
                pos += 2 + bytes;
            }
            if ((lnk.LinkFlags & (LinkFlags.HasName | LinkFlags.HasRelativePath | LinkFlags.HasWorkingDir | LinkFlags.HasArguments | LinkFlags.HasIconLocation)) != 0)
            {
                lnk.StringData = new StringData { NameString = strings[0], RelativePath = strings[1], WorkingDir = strings[2], CommandLineArguments = strings[3], IconLocation = strings[4] };
            }

            // ExtraData: blocks of BlockSize, BlockSignature, data, until a block smaller than 4.
            while (pos + 8 <= ba.Length)
            {
                int size = (int)BitConverter.ToUInt32(ba, pos);
                if (size < 8 || pos + size > ba.Length) break;
                uint signature = BitConverter.ToUInt32(ba, pos + 4);
                if (size >= 0x314)
                {
                    // These three blocks share one layout: 260 ANSI bytes, then 520 bytes of UTF-16.
                    string target = CString(ba, pos + 8 + 260, 520, Encoding.Unicode) ?? CString(ba, pos + 8, 260, Encoding.Default);
                    if (signature == 0xA0000001) lnk.ExtraData.EnvironmentVariableDataBlock = new EnvironmentVariableDataBlock { TargetUnicode = target };
                    if (signature == 0xA0000007) lnk.ExtraData.IconEnvironmentDataBlock = new IconEnvironmentDataBlock { TargetUnicode = target };
                    if (signature == 0xA0000006) lnk.ExtraData.DarwinDataBlock = new DarwinDataBlock { DarwinDataUnicode = target };
                }
                pos += size;
            }
            return lnk;
        }

        internal static byte[] Sub(byte[] ba, int offset, int count)
        {
            byte[] r = new byte[count];
            Buffer.BlockCopy(ba, offset, r, 0, count);
            return r;
        }

        /// <summary>The NUL-terminated string at offset within max bytes; null when empty.</summary>
        internal static string CString(byte[] ba, int offset, int max, Encoding enc)
        {
            int step = enc == Encoding.Unicode ? 2 : 1;
            int end = offset;
            while (end + step <= Math.Min(ba.Length, offset + max) && (ba[end] != 0 || (step == 2 && ba[end + 1] != 0))) end += step;
            return end > offset ? enc.GetString(ba, offset, end - offset) : null;
        }
    }
}

namespace Securify.ShellLink.Structures
{
    /// <summary>
    /// The item ID list of the link target. Path is worked out from the shell items the way
    /// SHGetPathFromIDList does for file-system items: a drive item ("C:\") followed by file and
    /// folder items, whose long names come from their 0xBEEF0004 extension block.
    /// </summary>
    public class LinkTargetIDList
    {
        public string Path { get; }

        public LinkTargetIDList(byte[] idList)
        {
            StringBuilder path = new StringBuilder();
            int pos = 0;
            while (pos + 2 <= idList.Length)
            {
                int size = BitConverter.ToUInt16(idList, pos);
                if (size < 3 || pos + size > idList.Length) break;   // TerminalID
                byte type = idList[pos + 2];
                if (type == 0x1F)
                {
                    // Root folder item (My Computer and the like): adds nothing to the path.
                }
                else if ((type & 0x70) == 0x20)
                {
                    // Volume item: the drive, e.g. "C:\", as ANSI text.
                    path.Append(Shortcut.CString(idList, pos + 3, size - 3, Encoding.ASCII));
                }
                else if ((type & 0x70) == 0x30 && path.Length > 0)
                {
                    // File entry item: 12 bytes of size, date and attributes, then the primary name.
                    bool unicodeName = (type & 0x04) != 0;
                    string name = Shortcut.CString(idList, pos + 14, size - 14, unicodeName ? Encoding.Unicode : Encoding.Default);
                    for (int i = pos + 14; i + 8 <= pos + size; i += 2)
                    {
                        if (BitConverter.ToUInt32(idList, i + 4) != 0xBEEF0004) continue;
                        int version = BitConverter.ToUInt16(idList, i + 2);
                        int longName = i + (version >= 7 ? 38 : version >= 3 ? 20 : 18) + (version >= 8 ? 4 : 0) + (version >= 9 ? 4 : 0);
                        name = Shortcut.CString(idList, longName, pos + size - longName, Encoding.Unicode) ?? name;
                        break;
                    }
                    if (path[path.Length - 1] != '\\') path.Append('\\');
                    path.Append(name);
                }
                else
                {
                    // Any other item (network, control panel, URI...) names no file-system path.
                    path.Clear();
                    break;
                }
                pos += size;
            }
            Path = path.ToString();
        }
    }

    public class LinkInfo
    {
        public string LocalBasePath { get; set; }
        public string CommonPathSuffix { get; set; }

        public LinkInfo(byte[] ba, int start)
        {
            int size = (int)BitConverter.ToUInt32(ba, start);
            int headerSize = (int)BitConverter.ToUInt32(ba, start + 4);
            uint flags = BitConverter.ToUInt32(ba, start + 8);
            if ((flags & 1) != 0)   // VolumeIDAndLocalBasePath
            {
                LocalBasePath = headerSize >= 0x24 ? Shortcut.CString(ba, start + (int)BitConverter.ToUInt32(ba, start + 0x1C), size, Encoding.Unicode) : null;
                LocalBasePath = LocalBasePath ?? Shortcut.CString(ba, start + (int)BitConverter.ToUInt32(ba, start + 0x10), size, Encoding.Default);
            }
            CommonPathSuffix = headerSize >= 0x24 ? Shortcut.CString(ba, start + (int)BitConverter.ToUInt32(ba, start + 0x20), size, Encoding.Unicode) : null;
            CommonPathSuffix = CommonPathSuffix ?? Shortcut.CString(ba, start + (int)BitConverter.ToUInt32(ba, start + 0x18), size, Encoding.Default) ?? "";
        }
    }

    public class StringData
    {
        public string NameString { get; set; }
        public string RelativePath { get; set; }
        public string WorkingDir { get; set; }
        public string CommandLineArguments { get; set; }
        public string IconLocation { get; set; }
    }

    public class ExtraData
    {
        public EnvironmentVariableDataBlock EnvironmentVariableDataBlock { get; set; }
        public IconEnvironmentDataBlock IconEnvironmentDataBlock { get; set; }
        public DarwinDataBlock DarwinDataBlock { get; set; }
    }

    public class EnvironmentVariableDataBlock { public string TargetUnicode { get; set; } }
    public class IconEnvironmentDataBlock { public string TargetUnicode { get; set; } }
    public class DarwinDataBlock { public string DarwinDataUnicode { get; set; } }
}
