// Stands in for mt.exe (the Windows SDK manifest tool) off Windows, for the one call the analysis
// makes (IAnalysis.10.cs): mt.exe -inputresource:"<file>";#<id> -out:"<file>"
// It copies the RT_MANIFEST resource with that id out of the PE file's resource section;
// exit code 0 when written, 31 when the file has no such manifest.
using System;
using System.IO;

static class Mt
{
    static int Main(string[] args)
    {
        string input = null, output = null;
        int id = 1;
        foreach (string a in args)
        {
            if (a.StartsWith("-inputresource:", StringComparison.OrdinalIgnoreCase))
            {
                input = a.Substring(15);
                int hash = input.LastIndexOf(";#");
                if (hash >= 0) { id = int.Parse(input.Substring(hash + 2)); input = input.Substring(0, hash); }
            }
            else if (a.StartsWith("-out:", StringComparison.OrdinalIgnoreCase)) output = a.Substring(5);
        }
        if (input == null || output == null)
        {
            Console.Error.WriteLine("usage: mt.exe -inputresource:<file>;#<id> -out:<file>");
            return 1;
        }
        try
        {
            byte[] manifest = Find(File.ReadAllBytes(input.Replace('\\', '/')), id);
            if (manifest == null)
            {
                Console.Error.WriteLine("mt.exe : general error c101008c: no manifest #" + id + " in " + input);
                return 31;
            }
            File.WriteAllBytes(output.Replace('\\', '/'), manifest);
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("mt.exe : general error: " + ex.Message);
            return 31;
        }
    }

    // RT_MANIFEST (24) / id / first language, through the resource directory of the PE image.
    static byte[] Find(byte[] pe, int id)
    {
        int peOff = BitConverter.ToInt32(pe, 0x3C);
        if (BitConverter.ToUInt32(pe, peOff) != 0x4550) return null;
        int sections = BitConverter.ToUInt16(pe, peOff + 6), optSize = BitConverter.ToUInt16(pe, peOff + 20), opt = peOff + 24;
        int dirs = opt + (BitConverter.ToUInt16(pe, opt) == 0x20b ? 112 : 96);
        uint resRva = BitConverter.ToUInt32(pe, dirs + 2 * 8);
        if (resRva == 0) return null;
        Func<uint, int> fileOffset = rva =>
        {
            for (int s = opt + optSize, i = 0; i < sections; i++, s += 40)
            {
                uint va = BitConverter.ToUInt32(pe, s + 12), size = Math.Max(BitConverter.ToUInt32(pe, s + 8), BitConverter.ToUInt32(pe, s + 16));
                if (rva >= va && rva < va + size) return (int)(rva - va + BitConverter.ToUInt32(pe, s + 20));
            }
            return -1;
        };
        int res = fileOffset(resRva);
        if (res < 0) return null;
        Func<int, int, int> entry = (dir, want) =>
        {
            int named = BitConverter.ToUInt16(pe, dir + 12), ids = BitConverter.ToUInt16(pe, dir + 14);
            for (int e = dir + 16 + named * 8, i = 0; i < ids; i++, e += 8)
            {
                if (want < 0 || BitConverter.ToUInt32(pe, e) == want) return (int)(BitConverter.ToUInt32(pe, e + 4) & 0x7FFFFFFF);
            }
            return -1;
        };
        int type = entry(res, 24);
        int name = type < 0 ? -1 : entry(res + type, id);
        int lang = name < 0 ? -1 : entry(res + name, -1);
        if (lang < 0) return null;
        int data = fileOffset(BitConverter.ToUInt32(pe, res + lang));
        byte[] manifest = new byte[BitConverter.ToUInt32(pe, res + lang + 4)];
        Array.Copy(pe, data, manifest, 0, manifest.Length);
        return manifest;
    }
}
