// Stands in for makeappx.exe (Windows SDK) and makemsix.exe (msix-packaging) off Windows; built
// as both names by stubs/install.sh and found on PATH by RepackageMsix.Pack's Process.Start.
// "pack /d <folder> /p <package>" (or "-d"/"-p") writes the folder as a package: every file
// stored, then AppxManifest.xml, AppxBlockMap.xml (SHA-256 of each 64 KiB block) and
// [Content_Types].xml. The footprint files of an unpacked package are not carried over; the
// package is unsigned.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// Unlike makeappx, this stub accepts only the pack verb with /d and /p, ignores every other
/// option, and makes no schema check of AppxManifest.xml.
/// </summary>
static class MakeAppx
{
    static readonly string[] Footprint = { "AppxBlockMap.xml", "[Content_Types].xml", "AppxSignature.p7x", "AppxMetadata/CodeIntegrity.cat" };
    static readonly Dictionary<string, string> Types = new Dictionary<string, string>
    {
        ["exe"] = "application/x-msdownload", ["dll"] = "application/x-msdownload", ["xml"] = "application/xml",
        ["png"] = "image/png", ["jpg"] = "image/jpeg", ["ico"] = "image/vnd.microsoft.icon", ["json"] = "application/json", ["txt"] = "text/plain",
    };

    static int Main(string[] args)
    {
        string verb = args.Length > 0 ? args[0].ToLowerInvariant() : "", folder = null, package = null;
        for (int i = 1; i < args.Length - 1; i++)
        {
            string opt = args[i].TrimStart('/', '-').ToLowerInvariant();
            // paths reach here as the Windows code wrote them
            if (opt == "d") folder = args[++i].Replace('\\', '/');
            else if (opt == "p") package = args[++i].Replace('\\', '/');
        }
        if (folder == null || package == null || verb != "pack")
        {
            Console.Error.WriteLine("usage: pack /d <folder> /p <package>");
            return unchecked((int)0x80070057);
        }
        try
        {
            return Pack(Path.GetFullPath(folder), package);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return unchecked((int)0x80080200);
        }
    }

    static int Pack(string folder, string package)
    {
        var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
            .Select(f => f.Substring(folder.Length).TrimStart('/').Replace('\\', '/'))
            .Where(n => !Footprint.Any(fp => fp.Equals(n, StringComparison.OrdinalIgnoreCase)))
            .ToList();
        string manifest = files.FirstOrDefault(n => n.Equals("AppxManifest.xml", StringComparison.OrdinalIgnoreCase));
        if (manifest == null)
        {
            Console.Error.WriteLine("AppxManifest.xml is missing from " + folder);
            return unchecked((int)0x8BAD0034);
        }
        files.Remove(manifest);
        files.Add(manifest);

        XNamespace bm = "http://schemas.microsoft.com/appx/2010/blockmap", ct = "http://schemas.openxmlformats.org/package/2006/content-types";
        var blockMap = new XElement(bm + "BlockMap", new XAttribute("HashMethod", "http://www.w3.org/2001/04/xmlenc#sha256"));
        var contentTypes = new XElement(ct + "Types");
        // An existing package is replaced without a prompt, which makeappx does only when given
        // /o.
        File.Delete(package);
        using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
        using (var sha = SHA256.Create())
        {
            foreach (string name in files)
            {
                byte[] data = File.ReadAllBytes(Path.Combine(folder, name));
                string part = PartName(name);
                // Every file is stored uncompressed, whereas makeappx deflates files unless it is
                // given /nc.
                using (var s = zip.CreateEntry(part, CompressionLevel.NoCompression).Open())
                {
                    s.Write(data, 0, data.Length);
                }
                var file = new XElement(bm + "File", new XAttribute("Name", name.Replace('/', '\\')), new XAttribute("Size", data.Length),
                    new XAttribute("LfhSize", 30 + Encoding.UTF8.GetByteCount(part)));
                for (int i = 0; i < data.Length; i += 65536)
                {
                    file.Add(new XElement(bm + "Block", new XAttribute("Hash", Convert.ToBase64String(sha.ComputeHash(data, i, Math.Min(65536, data.Length - i))))));
                }
                blockMap.Add(file);

                string ext = Path.GetExtension(name).TrimStart('.').ToLowerInvariant();
                string type = Types.TryGetValue(ext, out string t) ? t : "application/octet-stream";
                if (name == manifest)
                {
                    contentTypes.Add(new XElement(ct + "Override", new XAttribute("PartName", "/" + part), new XAttribute("ContentType", "application/vnd.ms-appx.manifest+xml")));
                }
                else if (ext.Length == 0)
                {
                    contentTypes.Add(new XElement(ct + "Override", new XAttribute("PartName", "/" + part), new XAttribute("ContentType", type)));
                }
                else if (!contentTypes.Elements(ct + "Default").Any(d => (string)d.Attribute("Extension") == ext))
                {
                    contentTypes.Add(new XElement(ct + "Default", new XAttribute("Extension", ext), new XAttribute("ContentType", type)));
                }
            }
            contentTypes.Add(new XElement(ct + "Override", new XAttribute("PartName", "/AppxBlockMap.xml"), new XAttribute("ContentType", "application/vnd.ms-appx.blockmap+xml")));
            Write(zip, "AppxBlockMap.xml", blockMap);
            Write(zip, "[Content_Types].xml", contentTypes);
        }
        Console.WriteLine("Package creation succeeded: " + files.Count + " files in " + package);
        return 0;
    }

    static void Write(ZipArchive zip, string name, XElement root)
    {
        using (var s = zip.CreateEntry(name, CompressionLevel.Optimal).Open())
        using (var w = XmlWriter.Create(s, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
        {
            new XDocument(new XDeclaration("1.0", "UTF-8", "no"), root).Save(w);
        }
    }

    // The zip entry name of a file: its path as a URI, with what a URI may not hold percent-encoded.
    static string PartName(string name)
    {
        var sb = new StringBuilder();
        foreach (byte b in Encoding.UTF8.GetBytes(name))
        {
            char c = (char)b;
            if (b < 0x80 && (char.IsLetterOrDigit(c) || "-._~!$&'()+,;=@/".IndexOf(c) >= 0)) sb.Append(c);
            else sb.Append('%').Append(b.ToString("X2"));
        }
        return sb.ToString();
    }
}
