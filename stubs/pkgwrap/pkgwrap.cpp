// Stands in for PkgWrap.dll (the native package reader) off Windows, for the seven functions
// RepackageMsix.cs calls (GetStats, and UnPack2's fallback when ZipFile cannot read a package).
// It reads the package's zip directory (zip64 too), inflates entries with zlib and extracts them
// under the unpack folder, payload files one per ProcessReadNextIngredientW call, footprint files
// through GetAppXManifestFile / GetFootprintFile. Names are percent-decoded as the package's part
// names; content types come from its [Content_Types].xml.
// Reached from the DllImport("PkgWrap.dll") as libPkgWrap.so on LD_LIBRARY_PATH (stubs/install.sh).
#include <zlib.h>
#include <algorithm>
#include <cstdint>
#include <cstring>
#include <fstream>
#include <sstream>
#include <string>
#include <sys/stat.h>
#include <vector>

struct Entry { std::string name; uint16_t method; uint64_t csize, usize, local; };
struct Reader {
    std::string file, base, types;
    std::vector<Entry> entries;
    std::vector<size_t> payload;
    size_t next = 0;
};

static const char* footprint[] = { "AppxManifest.xml", "AppxBlockMap.xml", "AppxSignature.p7x",
                                   "AppxMetadata/CodeIntegrity.cat", "[Content_Types].xml" };

static uint64_t rd(const std::string& f, size_t o, int n) {
    uint64_t v = 0;
    if (o + n <= f.size()) memcpy(&v, &f[o], n);
    return v;
}

static bool same(const std::string& a, const std::string& b) {
    return a.size() == b.size() && std::equal(a.begin(), a.end(), b.begin(), [](char x, char y) { return tolower(x) == tolower(y); });
}

static std::string unixPath(const char* p) { std::string s(p ? p : ""); std::replace(s.begin(), s.end(), '\\', '/'); return s; }

static std::string decode(const std::string& n) {
    std::string s;
    for (size_t i = 0; i < n.size(); i++) {
        if (n[i] == '%' && i + 2 < n.size() && isxdigit(n[i + 1]) && isxdigit(n[i + 2])) { s += (char)std::stoi(n.substr(i + 1, 2), nullptr, 16); i += 2; }
        else s += n[i];
    }
    return s;
}

static void say(char* log, int64_t max, const std::string& msg) {
    if (!log || max <= 0) return;
    size_t n = std::min<size_t>(msg.size(), (size_t)max - 1);
    memcpy(log, msg.data(), n); log[n] = 0;
}

static bool data(Reader* r, const Entry& e, std::string& out) {
    size_t p = e.local + 30 + rd(r->file, e.local + 26, 2) + rd(r->file, e.local + 28, 2);
    if (rd(r->file, e.local, 4) != 0x04034b50 || p + e.csize > r->file.size()) return false;
    if (e.method == 0) { out = r->file.substr(p, e.csize); return true; }
    if (e.method != 8) return false;
    out.assign(e.usize, '\0');
    z_stream z{};
    if (inflateInit2(&z, -15) != Z_OK) return false;
    z.next_in = (Bytef*)&r->file[p]; z.avail_in = (uInt)e.csize;
    z.next_out = (Bytef*)&out[0]; z.avail_out = (uInt)e.usize;
    int rc = inflate(&z, Z_FINISH);
    inflateEnd(&z);
    return rc == Z_STREAM_END || (e.usize == 0);
}

static bool extract(Reader* r, const Entry& e) {
    if (r->base.empty()) return false;
    std::string content, path = r->base + "/" + decode(e.name);
    if (!data(r, e, content)) return false;
    for (size_t i = 1; (i = path.find('/', i)) != std::string::npos; i++) mkdir(path.substr(0, i).c_str(), 0755);
    std::ofstream out(path, std::ios::binary);
    out << content;
    return out.good();
}

static const Entry* find(Reader* r, const char* name) {
    for (const Entry& e : r->entries) if (same(decode(e.name), name)) return &e;
    return nullptr;
}

// the value of attribute a in the xml element text el
static std::string attr(const std::string& el, const char* a) {
    size_t p = el.find(std::string(" ") + a + "=\"");
    if (p == std::string::npos) return "";
    p += strlen(a) + 3;
    return el.substr(p, el.find('"', p) - p);
}

static std::string contentType(Reader* r, const std::string& name) {
    std::string ext = name.substr(name.find_last_of("./") + 1), def;
    for (size_t p = 0; (p = r->types.find('<', p)) != std::string::npos; p++) {
        std::string el = r->types.substr(p, r->types.find('>', p) - p);
        if (el.compare(0, 9, "<Override") == 0 && same(attr(el, "PartName"), "/" + name)) return attr(el, "ContentType");
        if (el.compare(0, 8, "<Default") == 0 && name.find('.') != std::string::npos && same(attr(el, "Extension"), ext)) def = attr(el, "ContentType");
    }
    return def;
}

extern "C" {

void* CreateUnPackageClass(const char* package, const char* baseFolder, char* log) {
    std::ifstream in(unixPath(package), std::ios::binary);
    if (!in) { say(log, 256, "\n\tCannot open " + unixPath(package)); return nullptr; }
    Reader* r = new Reader();
    std::stringstream ss; ss << in.rdbuf(); r->file = ss.str();
    r->base = unixPath(baseFolder);
    const std::string& f = r->file;
    size_t eocd = std::string::npos;
    for (size_t p = f.size() >= 22 ? f.size() - 22 : 0; p + 22 <= f.size() && p + 65557 >= f.size(); p--) {
        if (rd(f, p, 4) == 0x06054b50) { eocd = p; break; }
        if (p == 0) break;
    }
    if (eocd == std::string::npos) { say(log, 256, "\n\tNot a zip package: " + unixPath(package)); delete r; return nullptr; }
    uint64_t count = rd(f, eocd + 10, 2), dir = rd(f, eocd + 16, 4);
    if ((count == 0xFFFF || dir == 0xFFFFFFFF) && eocd >= 20 && rd(f, eocd - 20, 4) == 0x07064b50) {
        size_t z = rd(f, eocd - 12, 8);
        count = rd(f, z + 32, 8); dir = rd(f, z + 48, 8);
    }
    for (size_t p = dir, i = 0; i < count && rd(f, p, 4) == 0x02014b50; i++) {
        Entry e{ f.substr(p + 46, rd(f, p + 28, 2)), (uint16_t)rd(f, p + 10, 2), rd(f, p + 20, 4), rd(f, p + 24, 4), rd(f, p + 42, 4) };
        // zip64 extra field: the sizes and offset that did not fit, in this order
        for (size_t x = p + 46 + e.name.size(), end = x + rd(f, p + 30, 2); x + 4 <= end; x += 4 + rd(f, x + 2, 2)) {
            if (rd(f, x, 2) != 1) continue;
            size_t v = x + 4;
            if (e.usize == 0xFFFFFFFF) { e.usize = rd(f, v, 8); v += 8; }
            if (e.csize == 0xFFFFFFFF) { e.csize = rd(f, v, 8); v += 8; }
            if (e.local == 0xFFFFFFFF) { e.local = rd(f, v, 8); }
        }
        p += 46 + rd(f, p + 28, 2) + rd(f, p + 30, 2) + rd(f, p + 32, 2);
        if (e.name.empty() || e.name.back() == '/') continue;
        bool isFootprint = false;
        for (const char* fp : footprint) isFootprint |= same(decode(e.name), fp);
        if (!isFootprint) r->payload.push_back(r->entries.size());
        r->entries.push_back(e);
    }
    if (const Entry* t = find(r, "[Content_Types].xml")) data(r, *t, r->types);
    say(log, 256, "\n\tOpened " + unixPath(package) + ": " + std::to_string(r->entries.size()) + " files");
    return r;
}

int GetFileCount(void* reader) { return reader ? (int)((Reader*)reader)->payload.size() : 0; }

int GetLongestPath(void* reader) {
    size_t longest = 0;
    if (reader) for (size_t i : ((Reader*)reader)->payload) longest = std::max(longest, decode(((Reader*)reader)->entries[i].name).size());
    return (int)longest;
}

int64_t ProcessReadNextIngredientW(void* reader, char16_t* name, int64_t maxName, char16_t* type, int64_t maxType,
                                   uint64_t* size, char* log, int64_t maxLog) {
    Reader* r = (Reader*)reader;
    if (name && maxName > 0) name[0] = 0;
    if (type && maxType > 0) type[0] = 0;
    if (!r || r->next >= r->payload.size()) return 1;
    const Entry& e = r->entries[r->payload[r->next++]];
    std::string n = decode(e.name), t = contentType(r, e.name);
    std::u16string wn, wt(t.begin(), t.end());
    for (size_t i = 0; i < n.size(); i++) {   // UTF-8 to UTF-16, with the package's backslashes
        uint32_t c = (uint8_t)n[i];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0xFF;
        while (more-- && i + 1 < n.size()) c = (c << 6) | ((uint8_t)n[++i] & 0x3F);
        if (c >= 0x10000) { wn += (char16_t)(0xD800 + ((c - 0x10000) >> 10)); c = 0xDC00 + ((c - 0x10000) & 0x3FF); }
        wn += c == '/' ? u'\\' : (char16_t)c;
    }
    if (name && maxName > 0) { size_t k = std::min<size_t>(wn.size(), maxName - 1); memcpy(name, wn.data(), k * 2); name[k] = 0; }
    if (type && maxType > 0) { size_t k = std::min<size_t>(wt.size(), maxType - 1); memcpy(type, wt.data(), k * 2); type[k] = 0; }
    if (size) *size = e.usize;
    if (!r->base.empty() && !extract(r, e)) { say(log, maxLog, "\n\tCannot extract " + n); return (int64_t)(int32_t)0x80004005; }
    say(log, maxLog, "\n\tExtracted " + n);
    return 0;
}

static int footprintFile(void* reader, const char* wanted, char* name, int64_t maxName, char* log, int64_t maxLog) {
    Reader* r = (Reader*)reader;
    const Entry* e = r ? find(r, wanted) : nullptr;
    if (!e || !extract(r, *e)) { say(log, maxLog, std::string("\n\tNot found: ") + wanted); return 0; }
    const char* base = strrchr(wanted, '/');
    say(name, maxName, base ? base + 1 : wanted);
    say(log, maxLog, std::string("\n\tExtracted ") + wanted);
    return 1;
}

int GetAppXManifestFile(void* reader, char* name, int64_t maxName, char* log, int64_t maxLog) {
    return footprintFile(reader, footprint[0], name, maxName, log, maxLog);
}

// fType: 1 BlockMap, 2 Signature, 3 CodeIntegrity, 4 Content_Types
int GetFootprintFile(void* reader, int fType, char* name, int64_t maxName, char* log, int64_t maxLog) {
    if (fType < 1 || fType > 4) return 0;
    return footprintFile(reader, footprint[fType], name, maxName, log, maxLog);
}

void CloseReader(void* reader) { delete (Reader*)reader; }

}
