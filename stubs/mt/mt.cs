// Stands in for mt.exe (the Windows SDK manifest tool) off Windows, for the one call the analysis
// makes (IAnalysis.ExesComAndVirtualization.cs): mt.exe -inputresource:"<file>";#<id> -out:"<file>"
// It copies the RT_MANIFEST resource with that id out of the PE file's resource section;
// exit code 0 when written, 31 when the file has no such manifest or is no PE file.
// Built together with stubs/ResourceLib/ResourceLib.cs, whose PeResources reads the resource section.
using System;
using System.Collections.Generic;
using System.IO;
using Vestris.ResourceLib;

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
            byte[] manifest = Find(input.Replace('\\', '/'), id);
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

    // RT_MANIFEST (24) / id / first language, through the resource directory that ResourceLib's stand-in reads.
    static byte[] Find(string file, int id)
    {
        List<KeyValuePair<ResourceId, byte[]>> manifests;
        if (!PeResources.Read(file).TryGetValue(new ResourceId(24), out manifests)) return null;
        foreach (KeyValuePair<ResourceId, byte[]> manifest in manifests)
        {
            if (manifest.Key.Equals(new ResourceId((uint)id))) return manifest.Value;
        }
        return null;
    }
}
