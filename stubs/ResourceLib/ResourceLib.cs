// Stand-in for the NuGet package Vestris.ResourceLib (not served here): reads the icon groups of a
// PE file (.exe/.dll resource directory) or of an .ico file, with only the members that ZalsaTia's
// NewApplication window uses. It only reads.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Vestris.ResourceLib
{
    /// <summary>
    /// Parses PE and .ico files in memory to yield icon groups and their images as bitmaps.
    /// PeResources.Read loads the whole file and finds the resource directory through the optional
    /// header's data directories. It turns RVAs into file offsets with the section table, then
    /// walks the type, name and language levels into a map from type to named byte arrays.
    /// GroupIcons matches GRPICONDIR entries to RT_ICON resources by id;
    /// IconDirectoryResource.LoadFrom and ResourceInfo.Load both build on these two calls, while
    /// IconFile slices an .ico directly. DeviceIndependentBitmap decodes its bytes on first access
    /// to Image or Mask and keeps both bitmaps.
    /// </summary>
    public static class Kernel32
    {
        /// <summary>
        /// Only the two icon types are defined in this stub, whereas the library's enum also names
        /// the other standard RT_ values, such as RT_CURSOR, RT_VERSION and RT_MANIFEST.
        /// </summary>
        public enum ResourceTypes { RT_ICON = 3, RT_GROUP_ICON = 14 }
    }

    /// <summary>A resource type or name: a number, or (for named resources) a string.</summary>
    public class ResourceId
    {
        private readonly IntPtr _id;
        private readonly string _name;

        public ResourceId(uint value) { _id = new IntPtr(value); }
        internal ResourceId(string name) { _name = name; }

        public IntPtr Id => _id;

        public Kernel32.ResourceTypes ResourceType
        {
            get
            {
                if (_name != null) throw new InvalidCastException("Resource type " + _name + " is a name, not a number");
                return (Kernel32.ResourceTypes)_id.ToInt32();
            }
        }

        public override bool Equals(object obj) => obj is ResourceId other && other._id == _id && other._name == _name;
        public override int GetHashCode() => _name != null ? _name.GetHashCode() : _id.GetHashCode();
        public override string ToString() => _name ?? _id.ToString();
    }

    public class Resource
    {
        public ResourceId Name { get; set; }
    }

    /// <summary>One image of an icon: the directory entry and the image bytes (a DIB or a PNG).</summary>
    public class IconImageResource : Resource
    {
        private readonly byte _width;
        public DeviceIndependentBitmap Image { get; }

        internal IconImageResource(byte width, byte[] data)
        {
            _width = width;
            Image = new DeviceIndependentBitmap(data);
        }

        public int Width => _width == 0 ? 256 : _width;

        public PixelFormat PixelFormat
        {
            get
            {
                switch (Image.BitCount)
                {
                    case 1: return PixelFormat.Format1bppIndexed;
                    case 4: return PixelFormat.Format4bppIndexed;
                    case 8: return PixelFormat.Format8bppIndexed;
                    case 16: return PixelFormat.Format16bppRgb555;
                    case 24: return PixelFormat.Format24bppRgb;
                    default: return PixelFormat.Format32bppArgb;
                }
            }
        }
    }

    public class IconResource : IconImageResource
    {
        internal IconResource(byte width, byte[] data) : base(width, data) { }
    }

    /// <summary>An icon group (RT_GROUP_ICON) and its images.</summary>
    public class IconDirectoryResource : Resource
    {
        public List<IconResource> Icons { get; } = new List<IconResource>();

        public IconDirectoryResource()
        {
            Name = new ResourceId(1);
        }

        public IconDirectoryResource(IconFile iconFile) : this()
        {
            Icons.AddRange(iconFile.Icons);
        }

        /// <summary>Reads the icon group named Name from a PE file; throws when it has none.</summary>
        public void LoadFrom(string filename)
        {
            Dictionary<ResourceId, List<KeyValuePair<ResourceId, byte[]>>> all = PeResources.Read(filename);
            if (all.TryGetValue(new ResourceId((uint)Kernel32.ResourceTypes.RT_GROUP_ICON), out var groups))
            {
                foreach (var group in groups)
                {
                    if (group.Key.Equals(Name))
                    {
                        Icons.Clear();
                        Icons.AddRange(PeResources.GroupIcons(all, group.Value));
                        return;
                    }
                }
            }
            throw new FileNotFoundException("No icon group " + Name + " in " + filename);
        }
    }

    /// <summary>An .ico file: ICONDIR, then 16-byte entries pointing at the image bytes.</summary>
    public class IconFile
    {
        internal List<IconResource> Icons { get; } = new List<IconResource>();

        public IconFile(string filename)
        {
            byte[] ico = File.ReadAllBytes(filename);
            if (BitConverter.ToUInt16(ico, 0) != 0 || BitConverter.ToUInt16(ico, 2) != 1)
                throw new InvalidDataException(filename + " is not an icon file");
            int count = BitConverter.ToUInt16(ico, 4);
            for (int i = 0; i < count; i++)
            {
                int entry = 6 + i * 16;
                int size = BitConverter.ToInt32(ico, entry + 8);
                int offset = BitConverter.ToInt32(ico, entry + 12);
                byte[] data = new byte[size];
                Buffer.BlockCopy(ico, offset, data, 0, size);
                Icons.Add(new IconResource(ico[entry], data));
            }
        }
    }

    /// <summary>All resources of a PE file, by type; each list holds the resources of that type.</summary>
    public class ResourceInfo : IDisposable
    {
        public Dictionary<ResourceId, List<Resource>> Resources { get; } = new Dictionary<ResourceId, List<Resource>>();

        public void Load(string filename)
        {
            Resources.Clear();
            var all = PeResources.Read(filename);
            foreach (var type in all)
            {
                List<Resource> list = new List<Resource>();
                foreach (var res in type.Value)
                {
                    if (type.Key.Equals(new ResourceId((uint)Kernel32.ResourceTypes.RT_GROUP_ICON)))
                    {
                        IconDirectoryResource idr = new IconDirectoryResource { Name = res.Key };
                        idr.Icons.AddRange(PeResources.GroupIcons(all, res.Value));
                        list.Add(idr);
                    }
                    else
                    {
                        // Every type other than RT_GROUP_ICON becomes a bare Resource carrying
                        // only its Name here, unlike the library, which builds typed objects such
                        // as VersionResource for the types it knows.
                        list.Add(new Resource { Name = res.Key });
                    }
                }
                Resources.Add(type.Key, list);
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, because Load reads the file into a byte array and
        /// holds no handle; the library's ResourceInfo loads the module as a data file and frees it
        /// when disposed.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// The image of one icon entry: a BITMAPINFOHEADER DIB (colour rows, then the AND mask, both
    /// bottom-up; biHeight counts both) or a PNG.
    /// </summary>
    public class DeviceIndependentBitmap
    {
        private readonly byte[] _data;
        private Bitmap _image, _mask;

        public DeviceIndependentBitmap(byte[] data) { _data = data; }

        private bool IsPng => _data.Length > 8 && _data[0] == 0x89 && _data[1] == (byte)'P' && _data[2] == (byte)'N' && _data[3] == (byte)'G';

        internal int BitCount => IsPng ? 32 : BitConverter.ToUInt16(_data, 14);

        public Bitmap Image { get { Decode(); return _image; } }
        public Bitmap Mask { get { Decode(); return _mask; } }

        private void Decode()
        {
            if (_image != null) return;
            if (IsPng)
            {
                using (System.Drawing.Image png = System.Drawing.Image.FromStream(new MemoryStream(_data)))
                {
                    _image = new Bitmap(png);
                }
                _mask = new Bitmap(_image.Width, _image.Height);
                return;
            }
            int headerSize = BitConverter.ToInt32(_data, 0);
            int width = BitConverter.ToInt32(_data, 4);
            int height = BitConverter.ToInt32(_data, 8) / 2;
            int bpp = BitCount;
            int colors = BitConverter.ToInt32(_data, 32);
            if (colors == 0 && bpp <= 8) colors = 1 << bpp;
            int palette = headerSize;
            int xor = palette + colors * 4;
            int xorStride = (width * bpp + 31) / 32 * 4;
            int and = xor + xorStride * height;
            int andStride = (width + 31) / 32 * 4;

            bool hasAlpha = false;
            if (bpp == 32)
                for (int i = xor + 3; i < and; i += 4) hasAlpha |= _data[i] != 0;

            _image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            _mask = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                int row = xor + (height - 1 - y) * xorStride;
                int maskRow = and + (height - 1 - y) * andStride;
                for (int x = 0; x < width; x++)
                {
                    bool transparent = maskRow + x / 8 < _data.Length && (_data[maskRow + x / 8] & (0x80 >> (x % 8))) != 0;
                    int b, g, r, a = transparent ? 0 : 255;
                    if (bpp <= 8)
                    {
                        int index = (_data[row + x * bpp / 8] >> (8 - bpp - (x * bpp % 8))) & ((1 << bpp) - 1);
                        b = _data[palette + index * 4]; g = _data[palette + index * 4 + 1]; r = _data[palette + index * 4 + 2];
                    }
                    else if (bpp == 16)
                    {
                        int v = BitConverter.ToUInt16(_data, row + x * 2);
                        b = (v & 0x1F) << 3; g = ((v >> 5) & 0x1F) << 3; r = ((v >> 10) & 0x1F) << 3;
                    }
                    else
                    {
                        int p = row + x * (bpp / 8);
                        b = _data[p]; g = _data[p + 1]; r = _data[p + 2];
                        if (hasAlpha) a = _data[p + 3];
                    }
                    _image.SetPixel(x, y, Color.FromArgb(a, r, g, b));
                    _mask.SetPixel(x, y, transparent ? Color.White : Color.Black);
                }
            }
        }
    }

    /// <summary>Reads the resource directory (data directory 2) of a PE file.</summary>
    internal static class PeResources
    {
        /// <summary>Type → (name, bytes of the first language).</summary>
        internal static Dictionary<ResourceId, List<KeyValuePair<ResourceId, byte[]>>> Read(string filename)
        {
            byte[] pe = File.ReadAllBytes(filename);
            var result = new Dictionary<ResourceId, List<KeyValuePair<ResourceId, byte[]>>>();
            int peHeader = pe.Length > 0x40 && pe[0] == 'M' && pe[1] == 'Z' ? BitConverter.ToInt32(pe, 0x3C) : -1;
            if (peHeader < 0 || peHeader + 24 > pe.Length || BitConverter.ToUInt32(pe, peHeader) != 0x4550)
                throw new BadImageFormatException(filename + " is not a PE file");
            int sections = BitConverter.ToUInt16(pe, peHeader + 6);
            int optional = peHeader + 24;
            int sectionTable = optional + BitConverter.ToUInt16(pe, peHeader + 20);
            int dataDirectories = optional + (BitConverter.ToUInt16(pe, optional) == 0x20B ? 112 : 96);
            uint resourceRva = BitConverter.ToUInt32(pe, dataDirectories + 2 * 8);
            if (resourceRva == 0) return result;

            Func<uint, int> offsetOf = rva =>
            {
                for (int s = 0; s < sections; s++)
                {
                    int h = sectionTable + s * 40;
                    uint va = BitConverter.ToUInt32(pe, h + 12);
                    uint size = Math.Max(BitConverter.ToUInt32(pe, h + 8), BitConverter.ToUInt32(pe, h + 16));
                    if (rva >= va && rva < va + size) return (int)(BitConverter.ToUInt32(pe, h + 20) + (rva - va));
                }
                throw new BadImageFormatException("Resource RVA outside every section in " + filename);
            };
            int root = offsetOf(resourceRva);

            foreach (var type in Entries(pe, root, root))
            {
                var list = new List<KeyValuePair<ResourceId, byte[]>>();
                foreach (var name in Entries(pe, root, root + (int)(type.Value & 0x7FFFFFFF)))
                {
                    uint langEntry = name.Value;
                    // Level 3 is the language: the first one is taken.
                    foreach (var lang in Entries(pe, root, root + (int)(name.Value & 0x7FFFFFFF))) { langEntry = lang.Value; break; }
                    int dataEntry = root + (int)langEntry;
                    byte[] data = new byte[BitConverter.ToUInt32(pe, dataEntry + 4)];
                    Buffer.BlockCopy(pe, offsetOf(BitConverter.ToUInt32(pe, dataEntry)), data, 0, data.Length);
                    list.Add(new KeyValuePair<ResourceId, byte[]>(name.Key, data));
                }
                result[type.Key] = list;
            }
            return result;
        }

        /// <summary>The entries of one IMAGE_RESOURCE_DIRECTORY: id or name, and OffsetToData.</summary>
        private static IEnumerable<KeyValuePair<ResourceId, uint>> Entries(byte[] pe, int root, int directory)
        {
            int count = BitConverter.ToUInt16(pe, directory + 12) + BitConverter.ToUInt16(pe, directory + 14);
            for (int i = 0; i < count; i++)
            {
                int entry = directory + 16 + i * 8;
                uint name = BitConverter.ToUInt32(pe, entry);
                ResourceId id = (name & 0x80000000) != 0
                    ? new ResourceId(Encoding.Unicode.GetString(pe, root + (int)(name & 0x7FFFFFFF) + 2, BitConverter.ToUInt16(pe, root + (int)(name & 0x7FFFFFFF)) * 2))
                    : new ResourceId(name);
                yield return new KeyValuePair<ResourceId, uint>(id, BitConverter.ToUInt32(pe, entry + 4));
            }
        }

        /// <summary>The images of a GRPICONDIR: 14-byte entries whose last field is the RT_ICON id.</summary>
        internal static List<IconResource> GroupIcons(Dictionary<ResourceId, List<KeyValuePair<ResourceId, byte[]>>> all, byte[] group)
        {
            var icons = new List<IconResource>();
            all.TryGetValue(new ResourceId((uint)Kernel32.ResourceTypes.RT_ICON), out var images);
            int count = BitConverter.ToUInt16(group, 4);
            for (int i = 0; i < count && images != null; i++)
            {
                int entry = 6 + i * 14;
                ResourceId id = new ResourceId(BitConverter.ToUInt16(group, entry + 12));
                foreach (var image in images)
                {
                    if (image.Key.Equals(id)) { icons.Add(new IconResource(group[entry], image.Value)); break; }
                }
            }
            return icons;
        }
    }
}
