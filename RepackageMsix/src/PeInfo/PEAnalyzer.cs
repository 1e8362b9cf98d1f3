/*
 * Parses an executable file in memory to find its headers and to copy out its embedded Win32
 * manifest. PEAnalyzer reads the whole file, lets IMAGE_DOS_HEADER find and bound e_lfanew, checks
 * for the PE (or NE) signature there, and builds IMAGE_PECOFF_HEADER just past it. That header
 * reads the optional header, then the section table, and only then the data directories, because
 * turning their RVAs into file offsets needs the sections. Win32ManifestExtractor then walks the
 * resource tree from ResourceOffset and writes out the manifest bytes it finds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RepackageMsix.PeInfo
{
    /// <summary>
    /// Bitness, subsystem and 32-bit preference of an executable image.
    /// </summary>
    public class BitWin
    {
        public ExeBitType exebittype;
        public ExeWinType exewintype;
        public bool prefer32bit;
    }

    /// <summary>
    /// The MZ header; e_lfanew (at 0x3C) is the offset of the PE signature.
    /// </summary>
    public class IMAGE_DOS_HEADER
    {
        public bool HeaderValidated;
        public int e_lfanew;

        public IMAGE_DOS_HEADER(byte[] buff, int size, int offset)
        {
            // The whole 0x40-byte DOS header must lie inside the buffer before e_lfanew is read;
            // otherwise HeaderValidated stays false.
            if (size >= offset + 0x40 && buff[offset] == 'M' && buff[offset + 1] == 'Z')
            {
                e_lfanew = BitConverter.ToInt32(buff, offset + 0x3C);
                // Valid only when the 4 signature bytes at e_lfanew fit in the buffer; for
                // example, e_lfanew 0x80 needs at least 0x84 bytes. PEAnalyzer relies on this when
                // it indexes those bytes.
                HeaderValidated = e_lfanew > 0 && e_lfanew + 4 <= size;
            }
        }
    }

    /// <summary>
    /// The fields read from a PE32 or PE32+ optional header.
    /// </summary>
    public class IMAGE_OPTIONAL_HEADER
    {
        public ushort Subsystem;
        public ulong SizeOfStackReserve;
        public ulong SizeofStackCommit;
    }

    /// <summary>
    /// Only the Flags field of the CLI header is read, from offset 16.
    /// </summary>
    public class IMAGE_COR20_HEADER
    {
        public uint Flags;
    }

    public class IMAGE_SECTION_HEADER
    {
        public uint VirtualSize;
        public uint VirtualAddress;
        public uint SizeOfRawData;
        public uint PointerToRawData;
    }

    /// <summary>
    /// The COFF file header starting at offset (just after "PE\0\0"), its optional header
    /// (OH_Wnotplus for PE32, OH_Wplus for PE32+), the section table and, when the CLR data
    /// directory points inside the buffer, the CLI header.
    /// </summary>
    public class IMAGE_PECOFF_HEADER
    {
        public ushort machine;
        public bool HasOptionalHeader;
        public bool HasPE32Plus;
        public IMAGE_OPTIONAL_HEADER OH_Wnotplus;
        public IMAGE_OPTIONAL_HEADER OH_Wplus;
        public IMAGE_COR20_HEADER Cor20;
        public List<IMAGE_SECTION_HEADER> SectionHeaders = new List<IMAGE_SECTION_HEADER>();
        /// <summary>File offset of the resource directory, when present.</summary>
        public int ResourceOffset = -1;

        public IMAGE_PECOFF_HEADER(byte[] buff, int size, int offset)
        {
            machine = BitConverter.ToUInt16(buff, offset);
            // The COFF header is 20 bytes, with NumberOfSections at +2 and SizeOfOptionalHeader at
            // +16, and the optional header follows it.
            int sections = BitConverter.ToUInt16(buff, offset + 2);
            int optSize = BitConverter.ToUInt16(buff, offset + 16);
            int opt = offset + 20;
            HasOptionalHeader = optSize > 0;
            int dirs = 0;
            if (HasOptionalHeader && opt + optSize <= size)
            {
                // Magic 0x20B marks PE32+; any other value is read as PE32.
                HasPE32Plus = BitConverter.ToUInt16(buff, opt) == 0x20B;
                // Subsystem sits at +68 in both formats. The stack fields after it are 8 bytes
                // wide in PE32+ and 4 in PE32, which also moves the data directories to +112 or
                // +96.
                IMAGE_OPTIONAL_HEADER oh = new IMAGE_OPTIONAL_HEADER { Subsystem = BitConverter.ToUInt16(buff, opt + 68) };
                if (HasPE32Plus)
                {
                    oh.SizeOfStackReserve = BitConverter.ToUInt64(buff, opt + 72);
                    oh.SizeofStackCommit = BitConverter.ToUInt64(buff, opt + 80);
                    OH_Wplus = oh;
                    dirs = opt + 112;
                }
                else
                {
                    oh.SizeOfStackReserve = BitConverter.ToUInt32(buff, opt + 72);
                    oh.SizeofStackCommit = BitConverter.ToUInt32(buff, opt + 76);
                    OH_Wnotplus = oh;
                    dirs = opt + 96;
                }
            }
            // Section headers are 40 bytes each and start right after the optional header, at its
            // declared size. The loop stops early when a header would pass the end of the buffer.
            for (int i = 0, s = opt + optSize; i < sections && s + 40 <= size; i++, s += 40)
            {
                SectionHeaders.Add(new IMAGE_SECTION_HEADER
                {
                    VirtualSize = BitConverter.ToUInt32(buff, s + 8),
                    VirtualAddress = BitConverter.ToUInt32(buff, s + 12),
                    SizeOfRawData = BitConverter.ToUInt32(buff, s + 16),
                    PointerToRawData = BitConverter.ToUInt32(buff, s + 20)
                });
            }
            // The directories are read after the section table because RvaToOffset searches it.
            // The 15*8 check requires entries 0 through 14 to lie inside the optional header:
            // index 2 is the resource table and index 14 the CLR header.
            if (dirs > 0 && dirs + 15 * 8 <= opt + optSize)
            {
                ResourceOffset = RvaToOffset(BitConverter.ToUInt32(buff, dirs + 2 * 8));
                int cor = RvaToOffset(BitConverter.ToUInt32(buff, dirs + 14 * 8));
                // cor is -1 when the RVA is 0 or lies in no section, so a missing CLR header
                // leaves Cor20 null.
                if (cor > 0 && cor + 20 <= size)
                    Cor20 = new IMAGE_COR20_HEADER { Flags = BitConverter.ToUInt32(buff, cor + 16) };
            }
        }

        /// <summary>
        /// A section covers RVAs from VirtualAddress up to the larger of its two sizes. For
        /// VirtualAddress 0x1000 and PointerToRawData 0x400, RVA 0x1234 maps to offset 0x634. RVA
        /// 0, or one outside every section, gives -1.
        /// </summary>
        public int RvaToOffset(uint rva)
        {
            if (rva == 0) return -1;
            foreach (IMAGE_SECTION_HEADER s in SectionHeaders)
            {
                if (rva >= s.VirtualAddress && rva < s.VirtualAddress + Math.Max(s.VirtualSize, s.SizeOfRawData))
                    return (int)(rva - s.VirtualAddress + s.PointerToRawData);
            }
            return -1;
        }
    }

    /// <summary>
    /// Reads the headers of a whole file: DOS header, PE signature (or an NE one) and COFF header.
    /// </summary>
    public class PEAnalyzer
    {
        public byte[] Image;
        public IMAGE_DOS_HEADER ImageDosHeader;
        public bool PESignatureVerified;
        public bool PossibleNEFormat;
        public IMAGE_PECOFF_HEADER pecoff_header;

        public PEAnalyzer(string path)
        {
            // The whole file stays in Image, which Win32ManifestExtractor reads again.
            Image = File.ReadAllBytes(path);
            ImageDosHeader = new IMAGE_DOS_HEADER(Image, Image.Length, 0);
            // Without a validated DOS header no signature is read and pecoff_header stays null.
            if (!ImageDosHeader.HeaderValidated) return;
            int n = ImageDosHeader.e_lfanew;
            PESignatureVerified = Image[n] == 'P' && Image[n + 1] == 'E' && Image[n + 2] == 0 && Image[n + 3] == 0;
            // NE is checked on two bytes only, and such files get no COFF header.
            PossibleNEFormat = Image[n] == 'N' && Image[n + 1] == 'E';
            if (PESignatureVerified)
                pecoff_header = new IMAGE_PECOFF_HEADER(Image, Image.Length, n + 4);
        }
    }

    /// <summary>
    /// Copies the first RT_MANIFEST (type 24) resource of an image to a file.
    /// </summary>
    public static class Win32ManifestExtractor
    {
        public static bool ExtractManifest(string imagePath, string manifestPath)
        {
            PEAnalyzer pea = new PEAnalyzer(imagePath);
            // False when no PE header was parsed or it has no resource directory.
            if (pea.pecoff_header == null || pea.pecoff_header.ResourceOffset < 0) return false;
            byte[] b = pea.Image;
            int root = pea.pecoff_header.ResourceOffset;
            // Type level: find ID 24, then take the first name and the first language below it.
            int entry = FindEntry(b, root, 24);
            // Each entry's offset (its low 31 bits) is relative to the resource root. Two descents
            // pass the name level and land on the first language entry.
            for (int level = 0; entry >= 0 && level < 2; level++)
                entry = FirstEntry(b, root + (int)(BitConverter.ToUInt32(b, entry + 4) & 0x7FFFFFFF));
            // The language entry must point to data rather than to another directory, so its high
            // bit must be clear.
            if (entry < 0 || (BitConverter.ToUInt32(b, entry + 4) & 0x80000000) != 0) return false;
            // A data entry holds the data's RVA, then its size.
            int data = root + (int)BitConverter.ToUInt32(b, entry + 4);
            int offset = pea.pecoff_header.RvaToOffset(BitConverter.ToUInt32(b, data));
            int size = (int)BitConverter.ToUInt32(b, data + 4);
            // The bytes must lie within the file before they are copied; an existing file at
            // manifestPath is overwritten.
            if (offset < 0 || offset + size > b.Length) return false;
            using (FileStream fs = new FileStream(manifestPath, FileMode.Create))
                fs.Write(b, offset, size);
            return true;
        }

        static int FindEntry(byte[] b, int dir, uint id)
        {
            // The counts of named and ID entries sit at +12 and +14 of the 16-byte directory
            // header. ID entries follow the named ones, so the search starts after them. It
            // accepts only an entry whose ID matches and that points to a subdirectory.
            int named = BitConverter.ToUInt16(b, dir + 12), ids = BitConverter.ToUInt16(b, dir + 14);
            for (int i = named; i < named + ids; i++)
            {
                int e = dir + 16 + i * 8;
                if (BitConverter.ToUInt32(b, e) == id && (BitConverter.ToUInt32(b, e + 4) & 0x80000000) != 0) return e;
            }
            return -1;
        }

        static int FirstEntry(byte[] b, int dir)
        {
            // The first entry, named or ID, lies right after the header; an empty directory gives
            // -1.
            return BitConverter.ToUInt16(b, dir + 12) + BitConverter.ToUInt16(b, dir + 14) > 0 ? dir + 16 : -1;
        }
    }

    public class AnalyzedExeManifestDependencyAssembly
    {
        public string Type;
        public string Name;
        public string Version;
        public string ProcessorArchitecture;
        public string PublicKeyToken;
        public string Language;
    }
}
