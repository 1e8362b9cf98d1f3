/*
 * Checks that LnkFile reads a .lnk shortcut that the test builds byte by byte. Shortcut assembles
 * the binary layout in a list, and the test writes it to a uniquely named temp file and reads it
 * back. It then compares the target, arguments, working directory and ID-list path with the values
 * the shortcut was built from, and deletes the file afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RepackageMsix;
using RepackageMsix.Interfaces;
using Xunit;

namespace ZalsaTia.Tests
{
    public class LnkFileTests
    {
        // A shortcut laid out as Windows writes it ([MS-SHLLINK]): the header, the item ID list (My Computer,
        // the drive, then one item per path part with a short name and its long name in a 0xBEEF0004 block),
        // LinkInfo with the local base path, then the Unicode working directory and arguments.
        private static byte[] Shortcut(string target, string workingDir, string arguments)
        {
            List<byte> b = new List<byte>();
            void U16(int v) => b.AddRange(BitConverter.GetBytes((ushort)v));
            void U32(uint v) => b.AddRange(BitConverter.GetBytes(v));
            // Each item gets a 2-byte size prefix that counts the prefix itself, so a 16-byte body
            // is written with size 18.
            byte[] Item(params byte[][] parts) { byte[] d = parts.SelectMany(p => p).ToArray(); return BitConverter.GetBytes((ushort)(d.Length + 2)).Concat(d).ToArray(); }

            U32(0x4C); b.AddRange(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            U32(0x1 | 0x2 | 0x10 | 0x20 | 0x80); // IDList, LinkInfo, WorkingDir, Arguments, Unicode
            // These fields complete the fixed header, so together with the size and CLSID it spans
            // the 0x4C bytes declared first.
            U32(0x20); b.AddRange(new byte[24]); U32(0); U32(0); U32(1); U16(0); U16(0); U32(0); U32(0);

            List<byte> ids = new List<byte>();
            ids.AddRange(Item(new byte[] { 0x1F, 0x50 }, new Guid("20D04FE0-3AEA-1069-A2D8-08002B30309D").ToByteArray()));
            ids.AddRange(Item(new byte[] { 0x2F }, Encoding.ASCII.GetBytes(@"C:\"), new byte[20]));
            // Substring(3) drops the drive prefix, so the test target gives the parts Program
            // Files, Vendor and app.exe, one item each.
            foreach (string part in target.Substring(3).Split('\\'))
            {
                byte[] ext = new byte[46].Concat(Encoding.Unicode.GetBytes(part + "\0")).Concat(new byte[2]).ToArray();
                // The start of the zeroed block is overwritten with its own length, version 9 and
                // the signature, and the long name follows at offset 46.
                BitConverter.GetBytes((ushort)ext.Length).CopyTo(ext, 0);
                BitConverter.GetBytes((ushort)9).CopyTo(ext, 2);
                BitConverter.GetBytes(0xBEEF0004).CopyTo(ext, 4);
                ids.AddRange(Item(new byte[] { 0x32, 0 }, new byte[10], Encoding.ASCII.GetBytes("SHORT~1\0"), ext));
            }
            // The list size adds 2 for the zero terminator written after the items.
            U16(ids.Count + 2); b.AddRange(ids); U16(0);

            byte[] volume = { 0x11, 0, 0, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0x10, 0, 0, 0, 0 };
            byte[] basePath = Encoding.ASCII.GetBytes(target + "\0");
            // The size is the header, volume and base path plus one zero byte for an empty common
            // path suffix; for the test target that is 0x1C + 17 + 32 + 1 = 78.
            uint size = (uint)(0x1C + volume.Length + basePath.Length + 1);
            // The last offset, size - 1, points at that final zero byte, so the suffix reads as
            // empty.
            U32(size); U32(0x1C); U32(1); U32(0x1C); U32((uint)(0x1C + volume.Length)); U32(0); U32(size - 1);
            b.AddRange(volume); b.AddRange(basePath); b.Add(0);

            // Each string's length is written in characters, not bytes, before its UTF-16 text.
            foreach (string s in new[] { workingDir, arguments }) { U16(s.Length); b.AddRange(Encoding.Unicode.GetBytes(s)); }
            U32(0);
            return b.ToArray();
        }

        [Fact]
        public void ReadLnkFile_ShortcutWrittenByWindows_GivesTargetArgumentsAndWorkingDirectory()
        {
            string target = @"C:\Program Files\Vendor\app.exe";
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lnk");
            File.WriteAllBytes(path, Shortcut(target, @"C:\Program Files\Vendor", "/x \"y\""));
            try
            {
                LnkFile lnk = new LnkFile(new Ingredients(Path.GetTempPath()));

                Assert.True(lnk.ReadLnkFile(path));
                Assert.Equal(target, lnk.TargetPath);
                Assert.Equal("/x \"y\"", lnk.TargetArguments);
                Assert.Equal(@"C:\Program Files\Vendor", lnk.WorkingDirectory);
                Assert.Equal(target, lnk.ShellLink.LinkTargetIDList.Path);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
