/*
 * Reads a file's headers to classify it as a PE image, records its bitness, subsystem, .NET
 * status, runtime version and stack sizes, and parses its application manifest. Names with a
 * PE-style extension go through GetPEInfo, which reads headers through PEAnalyzer, and then
 * through GetManifest, which parses any manifest it finds into AnalyzedExeManifest. GetManifest
 * tries reflection over embedded resources, then a byte search of the whole file for the
 * manifest's XML root, then an extractor that writes to a temporary file; each later attempt runs
 * only if the earlier ones did not succeed. The reflection and extractor attempts test isDotNet,
 * which GetPEInfo sets, so the constructor must call GetPEInfo first. ReWriteStackReserve patches
 * the stack-reserve value directly in the file's header bytes and updates the cached property.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Diagnostics;
using System.Reflection.Emit;
using System.Reflection;
using System.Reflection.PortableExecutable;
using System.Reflection.Metadata;
using System.Text;
using System.Xml.Serialization;
using System.Xml;

namespace RepackageMsix.PeInfo
{
    /// <summary>
    /// Holds the results of analyzing one file in public fields filled during construction, so an
    /// instance is a snapshot of the file at that moment; only stackReserveSize changes afterwards,
    /// through ReWriteStackReserve.
    /// </summary>
    public class AnalyzedPeInfo
    {
        /// <summary>
        /// The path given to the constructor; ReWriteStackReserve reopens the file at this path
        /// rather than taking its own.
        /// </summary>
        public string pathname;

        /// <summary>
        /// GetPEInfo edits this object in place and returns it, so the constructor's assignment
        /// keeps the same instance.
        /// </summary>
        public BitWin bitwin;
        /// <summary>
        /// Raw COFF machine value, set only when the PE signature is verified; it stays 0
        /// otherwise.
        /// </summary>
        public ushort machineType;
        /// <summary>
        /// Set for files with a CLR header, or for files without one whose runtime reference has a
        /// major version above 4.
        /// </summary>
        public bool isDotNet;
        public bool isNativeImage;
        /// <summary>
        /// Null when the file has no metadata or no matching runtime reference, which
        /// GetDotNetNamedVersion turns into an empty string.
        /// </summary>
        public Version DotRuntimeVersion;
        /// <summary>
        /// Count of section headers PEAnalyzer parsed; stays 0 when it produced none.
        /// </summary>
        public int sectionHeaderCount;
        public UInt64 stackCommitSize;
        public UInt64 stackReserveSize { get; set; }  // expandable/writeable to 64 bits
        public FileVersionInfo FileVersionInfo;

        public string GetDotNetNamedVersion
        {
            get
            {
                if (DotRuntimeVersion == null) return "";
                switch (DotRuntimeVersion.Major)
                {
                    case 1: return "1.x";
                    case 2: return "3.x";
                    case 3: return "3.0";
                    case 4: return "4.x";
                    case 5: return "5.0";
                    case 6: return "6.0";
                    case 7: return "7.0";
                    case 8: return "8.0";
                    case 9: return "9.0";
                    case 10: return "10.0";
                    case 11: return "11.0";
                    default: break;
                }
                return DotRuntimeVersion.ToString();
            }
        }

        /// <summary>
        /// Manifest Application Settings in AnalyzedExeManifest
        /// </summary>
        public AnalyzedExeManifest AnalyzedExeManifest = new AnalyzedExeManifest();

        /// <summary>
        /// Null-Initializing Constructor
        /// </summary>
        public AnalyzedPeInfo(string PathName)
        {
            pathname = PathName;
            // A fresh BitWin ensures every exit path, including the early return below, leaves a
            // non-null classification.
            bitwin = new BitWin();
            // Null paths and names ending in .ni.dll, .ni.exe or dll.debug are marked NOTPEFORMAT
            // without the file being opened; the null test comes first, so ToLower is never called
            // on null.
            try { if (PathName == null || PathName.ToLower().EndsWith(".ni.dll") || PathName.ToLower().EndsWith(".ni.exe") || PathName.ToLower().EndsWith("dll.debug")) { bitwin.exebittype = ExeBitType.NOTPEFORMAT; return; } } // PSF-Special Cases!
            catch { }
            // Only .exe, .dll and .dll.debug names, compared case-insensitively, are analyzed;
            // every other extension is treated as not PE, whatever the file contains.
            bool fmt = false; try { if (PathName.ToLower().EndsWith(".exe") || PathName.ToLower().EndsWith(".dll") || PathName.ToLower().EndsWith(".dll.debug")) fmt = true; } catch { }
            if (fmt)
            {
                try
                {
                    // GetPEInfo catches its own exceptions, so a failure here usually comes from
                    // the manifest or version calls below.
                    bitwin = GetPEInfo(PathName);
                    AnalyzedExeManifest = GetManifest(PathName);
                    // If any of these calls throws, the later ones are skipped and their fields
                    // keep defaults; for example, FileVersionInfo stays null.
                    FileVersionInfo = FileVersionInfo.GetVersionInfo(PathName);
                }
                catch
                {
                    // NOOP
                }
            }
            else bitwin.exebittype = ExeBitType.NOTPEFORMAT;
        }

        /// <summary>
        /// Reads the file's leading bytes, patches SizeOfStackReserve in memory and writes the same
        /// span back at offset 0; I/O exceptions propagate to the caller, and the method returns
        /// true whenever it completes.
        /// </summary>
        public bool ReWriteStackReserve(ulong NewSize)
        {
            FileInfo fi = new FileInfo(pathname);
            byte[] buff;
            int size = 16384; // 16KB buffer incorporates all headers
            // Files smaller than 16KB are read whole, so size never exceeds the file length.
            if (fi.Length < size) size = (int)fi.Length;
            using (BinaryReader reader = new BinaryReader(File.OpenRead(pathname)))
            {
                buff = new byte[size];
                reader.Read(buff, 0, size); // buff now contains up to 16KB of file contents
            }
            IMAGE_DOS_HEADER IDH = new IMAGE_DOS_HEADER(buff, size, 0);
            if (IDH.HeaderValidated)
            {
                int n = IDH.e_lfanew;         // bytes added to start of dos header to reach PE Signature
                // Checks for the four signature bytes 'P', 'E', 0, 0; an e_lfanew at or beyond the
                // bytes read makes this indexing throw.
                if (buff[n] == 0x50 && buff[n + 1] == 0x45 && buff[n + 2] == 0x00 && buff[n + 3] == 0x00)
                {
                    IMAGE_PECOFF_HEADER IPH = new IMAGE_PECOFF_HEADER(buff, size, IDH.e_lfanew + 4);
                    // A non-null PE32 optional header means the field is 32 bits wide; otherwise
                    // the PE32+ header is assumed.
                    if (IPH.OH_Wnotplus != null)
                    {
                        // A 4-byte signature, a 20-byte COFF header and 72 bytes into the optional
                        // header add up to e_lfanew + 96; with e_lfanew 0x80 the patch lands at
                        // 0xE0.
                        int wOffset = IDH.e_lfanew + 4 + 48 + 44;    //  osw to SizeOfStackReserve (x86/x64)
                        // NewSize is truncated to 32 bits, so 0x1_0000_0000 would be written as 0;
                        // BitConverter uses host byte order, which on little-endian hosts matches
                        // the PE layout.
                        byte[] wData = BitConverter.GetBytes((UInt32)NewSize);
                        for (int i = 0; i < 4; i++) buff[wOffset + i] = wData[i];
                        // Updates the parsed header object too, though IPH is local and is
                        // discarded when the method returns.
                        IPH.OH_Wnotplus.SizeOfStackReserve = (UInt32)NewSize;
                    }
                    else
                    {
                        // PE32+ drops BaseOfData and widens ImageBase, so SizeOfStackReserve is
                        // still 72 bytes into the optional header, giving the same e_lfanew + 96
                        // but 8 bytes wide.
                        int wOffset = IDH.e_lfanew + 48 + 48;        // osp to SizeOfStackResrve (x86/x64)
                        byte[] wData = BitConverter.GetBytes(NewSize);
                        for (int i = 0; i < 8; i++) buff[wOffset + i] = wData[i];
                        IPH.OH_Wplus.SizeOfStackReserve = NewSize;
                    }
                }
            }
            // FileMode.Open does not truncate, so only the first size bytes are replaced; this
            // runs whether or not the header checks passed, and when they failed the bytes written
            // are the ones just read.
            using (var writer = new BinaryWriter(File.Open(pathname, FileMode.Open, FileAccess.ReadWrite)))
            {
                writer.Write(buff, 0, size);
                // The cached property changes only after the write completes without an exception.
                stackReserveSize = NewSize;
            }
            return true;
        }


        /// <summary>
        /// Classifies the file from PEAnalyzer's parsed headers and, as side effects, fills
        /// machineType, isDotNet, isNativeImage, DotRuntimeVersion, sectionHeaderCount and the
        /// stack sizes; any exception is reported through the event provider, and the bitwin field
        /// is returned as far as it got.
        /// </summary>
        private BitWin GetPEInfo(string PathName)
        {
            PEAnalyzer pea;
            try
            {
                pea = new PEAnalyzer(PathName);
                if (pea.ImageDosHeader.HeaderValidated)
                {
                    if (pea.PESignatureVerified)
                    {
                        machineType = pea.pecoff_header.machine;
                        // ARM and ARMNT fall into the 32-bit category and IA64 and ARM64 into the
                        // 64-bit one; an unlisted machine leaves exebittype at BitWin's default.
                        switch (pea.pecoff_header.machine)
                        {
                            case (ushort)IMAGE_MACHINETYPES.I386:   // i386
                                // A CLR header means managed code, so the CorFlags decide bitness
                                // rather than the machine field alone.
                                if (pea.pecoff_header.Cor20 != null)
                                {
                                    isDotNet = true;
                                    // With an optional header, PE32+ gives x64, then 32BITREQUIRED
                                    // gives x86, then 32BITPREFERRED gives AnyCPU with
                                    // prefer32bit; for example, PE32 with ILONLY and
                                    // 32BITPREFERRED yields AnyCPU with prefer32bit set.
                                    if (pea.pecoff_header.HasOptionalHeader)
                                    {
                                        if (pea.pecoff_header.HasPE32Plus) bitwin.exebittype = ExeBitType.x64; // unusual!
                                        else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITREQUIRED) != 0)
                                        {
                                            if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITPREFERRED) != 0) { bitwin.prefer32bit = true; bitwin.exebittype = ExeBitType.x86; }
                                            else bitwin.exebittype = ExeBitType.x86;
                                        }
                                        else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITPREFERRED) != 0) { bitwin.prefer32bit = true; bitwin.exebittype = ExeBitType.AnyCPU; }
                                        else bitwin.exebittype = ExeBitType.AnyCPU;
                                    }
                                    else
                                    {
                                        // Without an optional header, either 32-bit flag sets
                                        // prefer32bit, and 32BITREQUIRED takes precedence over
                                        // ILONLY when choosing the type.
                                        if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITREQUIRED) != 0 || (pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITPREFERRED) != 0) bitwin.prefer32bit = true;
                                        if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITREQUIRED) != 0) bitwin.exebittype = ExeBitType.x86;
                                        else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_ILONLY) != 0) bitwin.exebittype = ExeBitType.AnyCPU;
                                        else
                                        {
                                            // With neither flag, the type stays Unknown unless the
                                            // path names a native image under a NativeImages_v
                                            // folder; a path containing "_64\" under it, such as
                                            // …\assembly\NativeImages_v4_64\Foo\Foo.ni.dll, gives
                                            // x64.
                                            bitwin.exebittype = ExeBitType.Unknown;
                                            string upperPath = PathName.ToUpper();
                                            if (upperPath.EndsWith(".NI.DLL") || upperPath.EndsWith(".NI.EXE"))
                                            {
                                                isNativeImage = true;
                                                if (upperPath.Contains("ASSEMBLY\\NATIVEIMAGES_V"))
                                                {
                                                    if (upperPath.Contains("_32\\")) bitwin.exebittype = ExeBitType.x86;
                                                    else if (upperPath.Contains("_64\\")) bitwin.exebittype = ExeBitType.x64;
                                                }
                                            }
                                        }
                                    }
                                    DotRuntimeVersion = GetRuntimeVersion(PathName);
                                }
                                else  // this is not a .Net .exe (could be .Net .dll)
                                {
                                    bitwin.exebittype = ExeBitType.x86;
                                    DotRuntimeVersion = GetRuntimeVersion(PathName);
                                    if (DotRuntimeVersion != null && DotRuntimeVersion.Major > 4) isDotNet = true;
                                }
                                break;
                            case (ushort)IMAGE_MACHINETYPES.ARM:   // arm
                            case (ushort)IMAGE_MACHINETYPES.ARMNT:   // armnt
                                bitwin.exebittype = ExeBitType.x86;
                                break;
                            case (ushort)IMAGE_MACHINETYPES.AMD64:   // amd64
                                // Managed AMD64 uses the same order as I386, except that without
                                // an optional header IL_LIBRARY also gives AnyCPU and no matching
                                // flag gives x64 instead of Unknown.
                                if (pea.pecoff_header.Cor20 != null)
                                {
                                    isDotNet = true;
                                    if (pea.pecoff_header.HasOptionalHeader)
                                    {
                                        if (pea.pecoff_header.HasPE32Plus) bitwin.exebittype = ExeBitType.x64;
                                        else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITREQUIRED) != 0)
                                        {
                                            if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITPREFERRED) != 0) { bitwin.prefer32bit = true; bitwin.exebittype = ExeBitType.x86; }
                                            else bitwin.exebittype = ExeBitType.x86;
                                        }
                                        else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITPREFERRED) != 0) { bitwin.prefer32bit = true; bitwin.exebittype = ExeBitType.AnyCPU; }
                                        else bitwin.exebittype = ExeBitType.AnyCPU;
                                    }
                                    else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_32BITREQUIRED) != 0) bitwin.exebittype = ExeBitType.x86;
                                    else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_ILONLY) != 0) bitwin.exebittype = ExeBitType.AnyCPU;
                                    else if ((pea.pecoff_header.Cor20.Flags & (uint)COR20HEADER_FLAGS.COMIMAGE_FLAGS_IL_LIBRARY) != 0) bitwin.exebittype = ExeBitType.AnyCPU; // x64/AnyCPU - reconcile later
                                    else bitwin.exebittype = ExeBitType.x64;
                                    DotRuntimeVersion = GetRuntimeVersion(PathName);
                                }
                                else  // this is not a .Net .exe (could be .Net .dll)
                                {
                                    // Mirrors the I386 non-managed case, with x64 as the default
                                    // type.
                                    bitwin.exebittype = ExeBitType.x64;
                                    // but could this be a .Net .dll???
                                    DotRuntimeVersion = GetRuntimeVersion(PathName);
                                    if (DotRuntimeVersion != null && DotRuntimeVersion.Major > 4) isDotNet = true;
                                }
                                break;
                            case (ushort)IMAGE_MACHINETYPES.IA64:   // ia64
                                bitwin.exebittype = ExeBitType.x64;
                                break;
                            case (ushort)IMAGE_MACHINETYPES.ARM64:   // arm64
                                bitwin.exebittype = ExeBitType.x64;
                                break;
                            default:       // we don't know this type
                                break;
                        }
                        // The subsystem is read from whichever optional header PEAnalyzer
                        // produced; only NATIVE, GUI and console values are mapped, and others
                        // leave exewintype unchanged.
                        if (pea.pecoff_header.OH_Wnotplus != null)
                            switch (pea.pecoff_header.OH_Wnotplus.Subsystem)
                            {
                                case (ushort)IMAGE_WINDOWS_SUBSYSTEM.NATIVE: bitwin.exewintype = ExeWinType.Native; break;
                                case (ushort)IMAGE_WINDOWS_SUBSYSTEM.WINDOWS_GUI: bitwin.exewintype = ExeWinType.Gui; break;
                                case (ushort)IMAGE_WINDOWS_SUBSYSTEM.WINDOWS_CUI: bitwin.exewintype = ExeWinType.Console; break;
                                default: break;
                            }
                        else if (pea.pecoff_header.OH_Wplus != null)
                            switch (pea.pecoff_header.OH_Wplus.Subsystem)
                            {
                                case (ushort)IMAGE_WINDOWS_SUBSYSTEM.NATIVE: bitwin.exewintype = ExeWinType.Native; break;
                                case (ushort)IMAGE_WINDOWS_SUBSYSTEM.WINDOWS_GUI: bitwin.exewintype = ExeWinType.Gui; break;
                                case (ushort)IMAGE_WINDOWS_SUBSYSTEM.WINDOWS_CUI: bitwin.exewintype = ExeWinType.Console; break;
                                default: break;
                            }
                    }
                    else
                    {
                        // A valid DOS header with no PE signature is marked as possibly 16-bit
                        // only when PEAnalyzer flags NE format; otherwise the defaults remain.
                        if (pea.PossibleNEFormat)
                        {
                            bitwin.exebittype = ExeBitType.Maybe16Bit;
                            bitwin.exewintype = ExeWinType.Possibly16Bit;
                        }
                    }
                }
                else
                {
                    // An invalid DOS header marks both bitness and window type as not PE.
                    bitwin.exebittype = ExeBitType.NOTPEFORMAT;
                    bitwin.exewintype = ExeWinType.NOTPEFORMAT;
                }

                // Section count and stack sizes are read whenever PEAnalyzer produced a COFF
                // header, even if the signature check above failed.
                if (pea.pecoff_header != null)
                {
                    if (pea.pecoff_header.SectionHeaders != null)
                        sectionHeaderCount = pea.pecoff_header.SectionHeaders.Count;
                    //
                    if (pea.pecoff_header.OH_Wnotplus != null)
                    {
                        stackCommitSize = pea.pecoff_header.OH_Wnotplus.SizeofStackCommit;
                        stackReserveSize = pea.pecoff_header.OH_Wnotplus.SizeOfStackReserve;
                    }
                    else if (pea.pecoff_header.OH_Wplus != null)
                    {
                        stackCommitSize = pea.pecoff_header.OH_Wplus.SizeofStackCommit;
                        stackReserveSize = pea.pecoff_header.OH_Wplus.SizeOfStackReserve;
                    }
                }
                else
                {
                    stackCommitSize = 0;
                    stackReserveSize = 0;
                }
            }
            catch (Exception ex)
            {
                // Exceptions end classification early; the fields already set stay set, and bitwin
                // is still returned below.
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(PathName, "Analyzing PeInfo", ex.Message);
            }
            return bitwin;
        }  // GetPEInfo()



        /// <summary>
        /// Builds and returns a new manifest object that stays at its defaults when no attempt
        /// succeeds; the constructor assigns the result to the AnalyzedExeManifest field.
        /// </summary>
        public AnalyzedExeManifest GetManifest(string filepath)
        {
            AnalyzedExeManifest exeManifest = new AnalyzedExeManifest();
            bool bGotManifest = false;

            // FIRST - Try Desktop .Net-specific loader

            if (!bGotManifest && isDotNet)
            {
                try
                {
                    // On runtimes that do not support reflection-only loading this throws, and the
                    // empty catch below moves on to the byte search.
                    Assembly assembly = Assembly.ReflectionOnlyLoadFrom(filepath);
                    if (assembly != null)
                    {
                        foreach (string resname in assembly.GetManifestResourceNames())
                        {
                            // Every resource name is written to the console, not just manifests.
                            Console.WriteLine(resname);
                            // EXAMPLE: Log4Net.exe.manifest
                            if (resname.EndsWith(".manifest", StringComparison.OrdinalIgnoreCase))
                            {
                                using (var manifestStream = assembly.GetManifestResourceStream(resname))
                                {
                                    ProcessManifestStream(manifestStream, exeManifest);
                                    bGotManifest = true;
                                }
                            }
                        }
                    }
                }
                catch { }
            }

            // SECOND - Try Binary Reader - Text Strings

            if (!bGotManifest)
            {
                try
                {
                    byte[] xmbuff = null;
                    int xmlength = -1;
                    FileInfo fi = new FileInfo(filepath);
                    using (var reader = new BinaryReader(File.OpenRead(filepath)))
                    {
                        // The whole file is held in memory for the search.
                        xmbuff = new byte[fi.Length];
                        xmlength = reader.Read(xmbuff, 0, (int)fi.Length); // buff now contains up to n bytes of file contents
                    }
                    // The search runs only if the read returned every byte; a short read skips
                    // this attempt.
                    if (xmbuff != null && xmlength == fi.Length)
                    {
                        long start = FindXmlStart(xmbuff, fi.Length); // check for "<assembly", "<ASSEMBLY", "<asmv1:assembly" or "<ASMV1:ASSEMBLY"
                        if (start >= 0)
                        {
                            long end = FindXmlEnd(xmbuff, fi.Length, start); // check for "</assembly>" or "</asmv1:assembly>"
                            if (end >= 0)
                            {

                                // We found the manifest in the binary buffer
                                using (MemoryStream memStream = new MemoryStream(xmbuff, (int)start, (int)(end - start + 1)))
                                {
                                    try
                                    {
                                        // At this point we call routines to extract pertinent details from xml
                                        ProcessManifestStream(memStream, exeManifest);
                                        bGotManifest = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        string message1 = ex.Message;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string message1 = ex.Message;
                }
            }

            // THIRD - use ManifestExtractor Class that doesn't require Reflection
            if (!bGotManifest && isDotNet == true)
            {
                try
                {
                    // Paths containing these names skip the extractor entirely.
                    if (filepath.Contains("PsfRuntime") || filepath.Contains("PsfRunDll")) { }     // avoid unexpected recursion
                    else
                    {
                        // A random name in the temp folder keeps concurrent extractions from
                        // sharing a file.
                        string tempFile = System.IO.Path.Combine(Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                        if (Win32ManifestExtractor.ExtractManifest(filepath, tempFile))
                        {
                            using (FileStream fs = new FileStream(tempFile, FileMode.Open))
                            {
                                if (fs != null)
                                {
                                    ProcessManifestStream(fs, exeManifest);
                                }
                            }
                            // The temporary file is deleted after its stream is closed by the
                            // using block.
                            File.Delete(tempFile);
                            bGotManifest = true;
                        }
                    }
                }
                catch { }
            }
            return exeManifest;
        }

        /// <summary>
        /// Makes one forward pass over the XML and acts only on element nodes, matching names
        /// case-insensitively; reader.Name includes any namespace prefix, so only unprefixed names
        /// reach these cases.
        /// </summary>
        private void ProcessManifestStream(Stream ms, AnalyzedExeManifest exeManifest)
        {
            using (XmlReader reader = XmlReader.Create(ms))
            {
                // XmlReader.Create reads nothing yet, so the type is set to Internal before any
                // node is parsed, even if a later Read throws.
                exeManifest.ManifestType = ManifestTypes.Internal; // assume successful if file is open
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                switch (reader.Name.ToUpper())
                                {
                                    case "ASSEMBLY":
                                        break;
                                    case "DEPENDENCY":
                                        break;
                                    case "DEPENDENTASSEMBLY":
                                        break;
                                    case "ASSEMBLYIDENTITY":
                                        // Every assemblyIdentity element with attributes is
                                        // appended, including one directly under the root that
                                        // describes the file itself; GetAttribute returns null for
                                        // attributes that are absent.
                                        if (reader.HasAttributes)
                                        {
                                            AnalyzedExeManifestDependencyAssembly dependencyAssembly = new AnalyzedExeManifestDependencyAssembly();
                                            try
                                            {
                                                dependencyAssembly.Type = reader.GetAttribute("type");
                                                dependencyAssembly.Name = reader.GetAttribute("name");
                                                dependencyAssembly.Version = reader.GetAttribute("version");
                                                try
                                                {
                                                    dependencyAssembly.ProcessorArchitecture = reader.GetAttribute("processorArchitecture");
                                                }
                                                catch { }
                                                try
                                                {
                                                    dependencyAssembly.PublicKeyToken = reader.GetAttribute("publicKeyToken");
                                                }
                                                catch { }
                                                try
                                                {
                                                    dependencyAssembly.Language = reader.GetAttribute("language");
                                                }
                                                catch { }
                                                exeManifest.dependentAssemblyList.Add(dependencyAssembly);
                                            }
                                            catch { }
                                        }
                                        break;
                                    case "REQUESTEDEXECUTIONLEVEL":
                                        {
                                            // level and uiAccess are mapped case-insensitively; an
                                            // unrecognized value leaves the earlier setting in
                                            // place.
                                            if (reader.HasAttributes)
                                            {
                                                try
                                                {
                                                    object o = reader.GetAttribute("level");
                                                    if (o != null)
                                                    {
                                                        switch (o.ToString().ToUpper())
                                                        {
                                                            case "ASINVOKER":
                                                                exeManifest.ManifestHasElevation = ManifestRunLevels.AsInvoker; 
                                                                break;
                                                            case "HIGHESTAVAILABLE":
                                                                exeManifest.ManifestHasElevation = ManifestRunLevels.HighestAvailable;
                                                                break;
                                                            case "REQUIREADMINISTRATOR":
                                                                exeManifest.ManifestHasElevation = ManifestRunLevels.RequireAdministrator;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                }
                                                catch { }
                                                try
                                                {
                                                    object o = reader.GetAttribute("uiAccess");
                                                    if (o != null)
                                                    {
                                                        switch (o.ToString().ToUpper())
                                                        {
                                                            case "FALSE": 
                                                                exeManifest.ManifestUIAccess = ManifestUIAccesses.False;
                                                                break;
                                                            case "TRUE":
                                                                exeManifest.ManifestUIAccess = ManifestUIAccesses.True;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                        break;
                                    case "FILEEXCLUSION":
                                        {
                                            // fileExclusion is read for the same level and
                                            // uiAccess attributes and writes the same two fields,
                                            // so whichever element comes last in the document
                                            // wins.
                                            if (reader.HasAttributes)
                                            {
                                                try
                                                {
                                                    object o = reader.GetAttribute("level");
                                                    if (o != null)
                                                    {
                                                        switch (o.ToString().ToUpper())
                                                        {
                                                            case "ASINVOKER":
                                                                exeManifest.ManifestHasElevation = ManifestRunLevels.AsInvoker;
                                                                break;
                                                            case "HIGHESTAVAILABLE":
                                                                exeManifest.ManifestHasElevation = ManifestRunLevels.HighestAvailable;
                                                                break;
                                                            case "REQUIREADMINISTRATOR":
                                                                exeManifest.ManifestHasElevation = ManifestRunLevels.RequireAdministrator;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                }
                                                catch {; }
                                                try
                                                {
                                                    object o = reader.GetAttribute("uiAccess");
                                                    if (o != null)
                                                    {
                                                        switch (o.ToString().ToUpper())
                                                        {
                                                            case "FALSE":
                                                                exeManifest.ManifestUIAccess = ManifestUIAccesses.False;
                                                                break;
                                                            case "TRUE":
                                                                exeManifest.ManifestUIAccess = ManifestUIAccesses.True;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }

                                                }
                                                catch { }
                                            }
                                        }
                                        break;
                                    case "ACTIVECODEPAGE": // OS handling of Unicode strings
                                        // Element nodes have no value in XmlReader, so the
                                        // inner-XML branch supplies the text; for example,
                                        // <activeCodePage>UTF-8</activeCodePage> yields "UTF-8",
                                        // and the reader moves past the closing tag.
                                        if (reader.HasValue) exeManifest.ActiveCodePage = reader.Value;
                                        else try { string str = reader.ReadInnerXml(); exeManifest.ActiveCodePage = str; } catch { }
                                        break;
                                    default: break;
                                } // switch
                            } // case XmlNodeType.Element (this Inner Switch completes operating upon the ELEMENT
                            break;
                        // All non-element node types are ignored.
                        case XmlNodeType.Attribute:
                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.CDATA:
                            break;
                        case XmlNodeType.EntityReference:
                            break;
                        case XmlNodeType.Entity:
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            break;
                        case XmlNodeType.Whitespace:
                            break;
                        case XmlNodeType.SignificantWhitespace:
                            break;
                        case XmlNodeType.EndElement:
                            break;
                        case XmlNodeType.EndEntity:
                            break;
                        case XmlNodeType.XmlDeclaration:
                            break;

                    } // outer switch
                } // while (reader.Read())
            } // using XmlReader
        } // ProcessManifestStream


        /// <summary>
        /// Finds the first byte of the manifest's root tag in two passes, counting matched
        /// characters with a counter that resets on mismatch; each position may match either the
        /// lower- or upper-case target, so mixed case such as "&lt;Assembly" also matches.
        /// </summary>
        private long FindXmlStart(byte[] buff, long length)
        {
            long start = -1;
            char[] target1 = "<assembly".ToCharArray();             //   <assembly
            char[] target1a = "<ASSEMBLY".ToCharArray();            //   <ASSEMBLY
            char[] target2 = "<asmv1:assembly".ToCharArray();       //   <asmv1:assembly
            char[] target2a = "<ASMV1:ASSEMBLY".ToCharArray();      //   <ASMV1:ASSEMBLY
            // With a length of 1000, where is 900, so the first pass scans 900–999 and the second
            // scans 0–914.
            long where = length * 9 / 10;   // assume manifest starts within last 10%
            int pos1 = 0;
            int pos2 = 0;
            for (long i = where; i < length; i++)
            {
                if (buff[i] == target1[pos1] || buff[i] == target1a[pos1])
                {
                    pos1++;
                    // Converts the index of the last matched character back to the '<': a
                    // "<assembly" ending at 908 returns 900.
                    if (pos1 == target1.Length) return (i - pos1 + 1);
                }
                else pos1 = 0;
                if (buff[i] == target2[pos2] || buff[i] == target2a[pos2])
                {
                    pos2++;
                    if (pos2 == target2.Length) return (i - pos2 + 1);
                }
                else pos2 = 0;
            }
            // now again from beginning up to point one character above most recent attempt
            pos1 = 0;
            pos2 = 0;
            // The second pass runs target2.Length past where, so a tag that straddles index 900 is
            // still found.
            for (long i = 0; i < where + target2.Length; i++)
            {
                if (buff[i] == target1[pos1] || buff[i] == target1a[pos1])
                {
                    pos1++;
                    if (pos1 == target1.Length) return (i - pos1 + 1);
                }
                else pos1 = 0;
                if (buff[i] == target2[pos2] || buff[i] == target2a[pos2])
                {
                    pos2++;
                    if (pos2 == target2.Length) return (i - pos2 + 1);
                }
                else pos2 = 0;
            }
            return start; // -1
        }  // FindXmlStart

        /// <summary>
        /// Returns the index of the closing tag's final '&gt;' searching from start, or -1 when
        /// start is outside 0 to length - 2 or no closing tag follows.
        /// </summary>
        private long FindXmlEnd(byte[] buff, long length, long start)
        {
            string target1 = "</assembly>";       //   </assembly>
            string target2 = "</asmv1:assembly>";       //   </asmv1:assembly>
            long result = -1;
            if (start >= 0 && start < length - 1)
            {
                int pos1 = 0;
                int pos2 = 0;
                for (long i = start; i < length; i++)
                {
                    // Each byte is cast to a char and lowercased before comparing against the
                    // lowercase targets, so "</ASSEMBLY>" also matches.
                    if (char.ToLower((char)buff[i]) == target1[pos1])
                    {
                        pos1++;
                        // Returns i, not the tag's first index, so the caller's slice includes the
                        // whole closing tag.
                        if (pos1 == target1.Length) return i;
                    }
                    else pos1 = 0;
                    if (char.ToLower((char)buff[i]) == target2[pos2])
                    {
                        pos2++;
                        if (pos2 == target2.Length) return i;
                    }
                    else pos2 = 0;
                }
            }
            return result; // -1
        }

        /// <summary>
        /// Gets the .Net framework version referenced by an assembly  
        /// such as 'System.Private.CoreLib, Version=8.0.0.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e' ==> 8.0.0.0
        /// "System.Runtime" is also suitable target
        /// System.Runtime Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a
        /// Requires using System.Reflection.Metadata;
        /// Requires using System.Reflection.PortableExecutable;
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        /// <remarks>
        /// https://learn.microsoft.com/en-us/dotnet/api/system.version.build?view=net-9.0#system-version-build
        /// https://learn.microsoft.com/en-us/dotnet/api/system.version.revision?view=net-9.0#system-version-revision
        /// </remarks>
        private Version GetRuntimeVersion(string FilePath)
        {
            Version retver = null;
            try
            {
                using (var fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                {
                    using (PEReader peReader = new PEReader(fs, PEStreamOptions.PrefetchMetadata))
                    {
                        // A file without CLR metadata yields null, which GetPEInfo treats as
                        // having no .NET runtime.
                        if (!peReader.HasMetadata) return null;
                        MetadataReader metadataReader = peReader.GetMetadataReader();

                        // get assemblyref for target
                        foreach (AssemblyReferenceHandle handle in metadataReader.AssemblyReferences)
                        {
                            AssemblyReference assemblyReference = metadataReader.GetAssemblyReference(handle);
                            string assName = metadataReader.GetString(assemblyReference.Name);
                            if (assName == "System.Runtime" || assName == "System.Private.CoreLib" || assName == "System.Interop.RuntimeServices" || assName == "WindowsBase" || assName == "PresentationFramework" || assName == "mscorlib")
                            {
                                // References with major version 0 are skipped.
                                if (assemblyReference.Version != null && assemblyReference.Version.Major != 0)
                                {
                                    Version ver = new Version(assemblyReference.Version.Major, assemblyReference.Version.Minor, assemblyReference.Version.Build, assemblyReference.Version.Revision);
                                    // retver is still null at the first qualifying reference, and
                                    // the loop breaks once it is set, so the first qualifying
                                    // reference in metadata order is returned.
                                    if (retver == null || ver > retver)
                                    {
                                        retver = ver;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("System.Collections.Immutable") && ex.Message.Contains("Version="))
                {
                    retver = new Version(ex.Message.Substring(ex.Message.IndexOf("Version=") + 8).Split(',')[0]);
                }
            }
            return retver;
        }



    } // AnalyzedPeInfo class
} // RepackageMsix.PeInfo namespace
