// Stands in for Offreg.dll (the Windows offline registry library) off Windows, for the calls
// VRegClass (RepackageMsix/src/VRegClass.cs) makes. It reads and writes real registry hive
// (regf) files such as a package's Registry.dat: OROpenHive loads the whole hive into a key tree,
// the key calls work on that tree, ORSaveHive writes it back as a regf 1.5 file.
// Reached from the DllImport("Offreg.dll") with no dllmap: Mono finds libOffreg.so, which
// stubs/install.sh builds, on LD_LIBRARY_PATH.
// Strings are UTF-16 as Mono marshals LPWStr; handles are pointers to keys; a hive handle is its root key.
#include <cstdint>
#include <cstring>
#include <ctime>
#include <fstream>
#include <map>
#include <memory>
#include <sstream>
#include <string>
#include <vector>

typedef uint32_t DWORD;
typedef std::u16string wstr;

enum : DWORD { OK = 0, E_NOTFOUND = 2, E_DENIED = 5, E_HANDLE = 6, E_PARAM = 87, E_EXISTS = 183,
               E_MOREDATA = 234, E_NOMORE = 259, E_BADDB = 1009 };

struct Hive;
struct Value { wstr name; DWORD type; std::string data; };
struct Key {
    wstr name; uint64_t stamp = 0; std::string sd;
    std::vector<Key*> subs; std::vector<Value> vals; Key* parent = nullptr; Hive* hive = nullptr;
};
struct Hive { std::vector<std::unique_ptr<Key>> keys; Key* root = nullptr; };

static uint64_t now() { return (uint64_t)time(nullptr) * 10000000ULL + 116444736000000000ULL; }

static wstr up(const wstr& s) {
    wstr r(s);
    for (auto& c : r) if ((c >= u'a' && c <= u'z') || (c >= 0xE0 && c <= 0xFE && c != 0xF7)) c -= 32;
    return r;
}

static Key* newKey(Hive* h, Key* parent, const wstr& name) {
    h->keys.emplace_back(new Key());
    Key* k = h->keys.back().get();
    k->name = name; k->hive = h; k->parent = parent; k->stamp = now();
    if (parent) {
        // subkeys are kept in the hive's order: by upper-cased name
        auto it = parent->subs.begin();
        while (it != parent->subs.end() && up((*it)->name) < up(name)) ++it;
        parent->subs.insert(it, k);
        k->sd = parent->sd;
    }
    return k;
}

static Key* child(Key* k, const wstr& name) {
    wstr u = up(name);
    for (Key* s : k->subs) if (up(s->name) == u) return s;
    return nullptr;
}

static std::vector<wstr> split(const char16_t* path) {
    std::vector<wstr> parts; wstr cur;
    for (const char16_t* p = path; p && *p; ++p) {
        if (*p == u'\\') { if (!cur.empty()) parts.push_back(cur); cur.clear(); } else cur += *p;
    }
    if (!cur.empty()) parts.push_back(cur);
    return parts;
}

static std::string utf8path(const char16_t* w) {
    std::string s;
    for (; *w; ++w) {
        uint32_t c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1]) { c = 0x10000 + ((c - 0xD800) << 10) + (w[1] - 0xDC00); ++w; }
        if (c == '\\') c = '/';
        if (c < 0x80) s += (char)c;
        else if (c < 0x800) { s += (char)(0xC0 | c >> 6); s += (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { s += (char)(0xE0 | c >> 12); s += (char)(0x80 | (c >> 6 & 0x3F)); s += (char)(0x80 | (c & 0x3F)); }
        else { s += (char)(0xF0 | c >> 18); s += (char)(0x80 | (c >> 12 & 0x3F)); s += (char)(0x80 | (c >> 6 & 0x3F)); s += (char)(0x80 | (c & 0x3F)); }
    }
    return s;
}

// ---- reading a regf file ------------------------------------------------------------------

struct Reader {
    const std::string& f;
    uint32_t u32(size_t o) const { uint32_t v = 0; if (o + 4 <= f.size()) memcpy(&v, &f[o], 4); return v; }
    uint16_t u16(size_t o) const { uint16_t v = 0; if (o + 2 <= f.size()) memcpy(&v, &f[o], 2); return v; }
    // cell data position for a hive-bin relative offset
    size_t cell(uint32_t off) const {
        size_t p = 4096 + (size_t)off + 4;
        if (off == 0xFFFFFFFF || p >= f.size()) throw E_BADDB;
        return p;
    }
    wstr name(size_t p, size_t len, bool comp) const {
        wstr n;
        if (p + len > f.size()) throw E_BADDB;
        for (size_t i = 0; i < len; i += comp ? 1 : 2)
            n += comp ? (char16_t)(uint8_t)f[p + i] : (char16_t)u16(p + i);
        return n;
    }
    void subkeys(uint32_t list, std::vector<uint32_t>& out) const {
        size_t p = cell(list);
        uint16_t n = u16(p + 2);
        std::string sig = f.substr(p, 2);
        for (uint16_t i = 0; i < n; i++) {
            if (sig == "lf" || sig == "lh") out.push_back(u32(p + 4 + i * 8));
            else if (sig == "li") out.push_back(u32(p + 4 + i * 4));
            else if (sig == "ri") subkeys(u32(p + 4 + i * 4), out);
            else throw E_BADDB;
        }
    }
    std::string data(uint32_t size, uint32_t off, size_t vk) const {
        if (size & 0x80000000) return f.substr(vk + 8, size & 0x7FFFFFFF);
        if (size == 0) return std::string();
        size_t p = cell(off);
        if (size > 16344 && f.compare(p, 2, "db") == 0) {
            std::string d;
            size_t segs = cell(u32(p + 4));
            for (uint16_t i = 0; i < u16(p + 2) && d.size() < size; i++) {
                size_t s = cell(u32(segs + i * 4));
                d += f.substr(s, std::min<size_t>(16344, size - d.size()));
            }
            return d;
        }
        if (p + size > f.size()) throw E_BADDB;
        return f.substr(p, size);
    }
    void key(uint32_t off, Key* k, int depth) const {
        size_t p = cell(off);
        if (f.compare(p, 2, "nk") != 0 || depth > 512) throw E_BADDB;
        k->stamp = ((uint64_t)u32(p + 8) << 32) | u32(p + 4);
        uint32_t sk = u32(p + 44);
        if (sk != 0xFFFFFFFF) { size_t s = cell(sk); k->sd = f.substr(s + 20, u32(s + 16)); }
        if (u32(p + 20)) {
            std::vector<uint32_t> subs;
            subkeys(u32(p + 28), subs);
            for (uint32_t s : subs) {
                size_t sp = cell(s);
                Key* c = newKey(k->hive, k, name(sp + 76, u16(sp + 72), u16(sp + 2) & 0x20));
                key(s, c, depth + 1);
            }
        }
        uint32_t nv = u32(p + 36);
        if (nv) {
            size_t list = cell(u32(p + 40));
            for (uint32_t i = 0; i < nv; i++) {
                size_t vk = cell(u32(list + i * 4));
                if (f.compare(vk, 2, "vk") != 0) throw E_BADDB;
                k->vals.push_back({ name(vk + 20, u16(vk + 2), u16(vk + 16) & 1), u32(vk + 12),
                                    data(u32(vk + 4), u32(vk + 8), vk) });
            }
        }
    }
};

// ---- writing a regf file ------------------------------------------------------------------

struct Writer {
    std::string b;          // the hive bins, offsets relative to the first bin
    size_t binEnd = 0;
    std::map<std::string, uint32_t> sks;
    std::map<uint32_t, uint32_t> skRefs;

    void put32(size_t o, uint32_t v) { memcpy(&b[o], &v, 4); }
    void put16(size_t o, uint16_t v) { memcpy(&b[o], &v, 2); }
    void freeRest() { if (binEnd > b.size()) { size_t n = binEnd - b.size(); b.resize(binEnd); put32(binEnd - n, (uint32_t)n); } }
    // returns the cell offset; its data starts 4 bytes further
    uint32_t alloc(size_t len) {
        size_t sz = (len + 4 + 7) & ~(size_t)7;
        if (b.size() + sz > binEnd) {
            freeRest();
            size_t start = b.size(), bin = (32 + sz + 4095) & ~(size_t)4095;
            b.resize(start + 32);
            memcpy(&b[start], "hbin", 4); put32(start + 4, (uint32_t)start); put32(start + 8, (uint32_t)bin);
            binEnd = start + bin;
        }
        uint32_t off = (uint32_t)b.size();
        b.resize(b.size() + sz);
        put32(off, (uint32_t)-(int32_t)sz);
        return off;
    }
    uint32_t blob(const std::string& d) { uint32_t o = alloc(d.size()); memcpy(&b[o + 4], d.data(), d.size()); return o; }
    static bool narrow(const wstr& s) { for (char16_t c : s) if (c > 0xFF) return false; return true; }
    static std::string stored(const wstr& s) {
        std::string r;
        bool n = narrow(s);
        for (char16_t c : s) { r += (char)(c & 0xFF); if (!n) r += (char)(c >> 8); }
        return r;
    }
    uint32_t security(const std::string& sd) {
        auto it = sks.find(sd);
        if (it == sks.end()) {
            uint32_t o = alloc(20 + sd.size());
            memcpy(&b[o + 4], "sk", 2); put32(o + 20, (uint32_t)sd.size());
            memcpy(&b[o + 24], sd.data(), sd.size());
            it = sks.emplace(sd, o).first;
        }
        skRefs[it->second]++;
        return it->second;
    }
    uint32_t value(const Value& v) {
        std::string n = stored(v.name);
        uint32_t o = alloc(20 + n.size()), size = (uint32_t)v.data.size(), doff = 0;
        if (size <= 4) { char in[4] = {0}; memcpy(in, v.data.data(), size); memcpy(&doff, in, 4); size |= 0x80000000; }
        else if (size <= 16344) doff = blob(v.data);
        else {
            std::string segs;
            for (size_t i = 0; i < v.data.size(); i += 16344) {
                uint32_t s = blob(v.data.substr(i, 16344)); segs.append((char*)&s, 4);
            }
            uint32_t list = blob(segs);
            doff = alloc(8);
            memcpy(&b[doff + 4], "db", 2); put16(doff + 6, (uint16_t)(segs.size() / 4)); put32(doff + 8, list);
        }
        memcpy(&b[o + 4], "vk", 2); put16(o + 6, (uint16_t)n.size()); put32(o + 8, size); put32(o + 12, doff);
        put32(o + 16, v.type); put16(o + 20, narrow(v.name) ? 1 : 0);
        memcpy(&b[o + 24], n.data(), n.size());
        return o;
    }
    uint32_t lh(const std::vector<std::pair<uint32_t, uint32_t>>& e, size_t from, size_t n) {
        uint32_t o = alloc(4 + n * 8);
        memcpy(&b[o + 4], "lh", 2); put16(o + 6, (uint16_t)n);
        for (size_t i = 0; i < n; i++) { put32(o + 8 + i * 8, e[from + i].first); put32(o + 12 + i * 8, e[from + i].second); }
        return o;
    }
    uint32_t key(const Key* k, uint32_t parent, const std::string& defaultSd) {
        std::string n = stored(k->name);
        uint32_t o = alloc(76 + n.size());
        std::vector<std::pair<uint32_t, uint32_t>> subs;
        uint32_t maxName = 0, maxVName = 0, maxData = 0;
        const std::string& sd = k->sd.empty() ? defaultSd : k->sd;
        for (const Key* s : k->subs) {
            uint32_t hash = 0;
            for (char16_t c : up(s->name)) hash = hash * 37 + c;
            subs.push_back({ key(s, o, sd), hash });
            maxName = std::max<uint32_t>(maxName, (uint32_t)s->name.size() * 2);
        }
        uint32_t subList = 0xFFFFFFFF, valList = 0xFFFFFFFF;
        if (subs.size() > 1012) {
            std::vector<uint32_t> leaves;
            for (size_t i = 0; i < subs.size(); i += 1012) leaves.push_back(lh(subs, i, std::min<size_t>(1012, subs.size() - i)));
            subList = alloc(4 + leaves.size() * 4);
            memcpy(&b[subList + 4], "ri", 2); put16(subList + 6, (uint16_t)leaves.size());
            for (size_t i = 0; i < leaves.size(); i++) put32(subList + 8 + i * 4, leaves[i]);
        } else if (!subs.empty()) subList = lh(subs, 0, subs.size());
        if (!k->vals.empty()) {
            std::string offs;
            for (const Value& v : k->vals) {
                uint32_t vo = value(v); offs.append((char*)&vo, 4);
                maxVName = std::max<uint32_t>(maxVName, (uint32_t)v.name.size() * 2);
                maxData = std::max<uint32_t>(maxData, (uint32_t)v.data.size());
            }
            valList = blob(offs);
        }
        uint32_t skOff = security(sd);
        size_t p = o + 4;
        memcpy(&b[p], "nk", 2);
        put16(p + 2, (uint16_t)((narrow(k->name) ? 0x20 : 0) | (k->parent ? 0 : 0x0C)));
        memcpy(&b[p + 4], &k->stamp, 8);
        put32(p + 16, parent); put32(p + 20, (uint32_t)subs.size()); put32(p + 28, subList);
        put32(p + 32, 0xFFFFFFFF); put32(p + 36, (uint32_t)k->vals.size()); put32(p + 40, valList);
        put32(p + 44, skOff); put32(p + 48, 0xFFFFFFFF); put32(p + 52, maxName);
        put32(p + 60, maxVName); put32(p + 64, maxData); put16(p + 72, (uint16_t)n.size());
        memcpy(&b[p + 76], n.data(), n.size());
        return o;
    }
};

// owner Administrators, group SYSTEM, DACL: Everyone full control, inherited by subkeys
static const std::string& defaultSd() {
    static const unsigned char sd[] = {
        1, 0, 0x04, 0x80, 48, 0, 0, 0, 64, 0, 0, 0, 0, 0, 0, 0, 20, 0, 0, 0,
        2, 0, 28, 0, 1, 0, 0, 0, 0, 0x02, 20, 0, 0x3F, 0, 0x0F, 0, 1, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0,
        1, 2, 0, 0, 0, 0, 0, 5, 32, 0, 0, 0, 0x20, 2, 0, 0,
        1, 1, 0, 0, 0, 0, 0, 5, 18, 0, 0, 0 };
    static const std::string s((const char*)sd, sizeof sd);
    return s;
}

static Key* K(void* h) { return (Key*)h; }

extern "C" {

DWORD ORCreateHive(void** result) {
    if (!result) return E_PARAM;
    Hive* h = new Hive();
    h->root = newKey(h, nullptr, u"ROOT");
    h->root->sd = defaultSd();
    *result = h->root;
    return OK;
}

DWORD OROpenHive(const char16_t* path, void** result) {
    if (!path || !result) return E_PARAM;
    std::ifstream in(utf8path(path), std::ios::binary);
    if (!in) return E_NOTFOUND;
    std::stringstream ss; ss << in.rdbuf();
    std::string f = ss.str();
    if (f.size() < 4096 + 32 || f.compare(0, 4, "regf") != 0) return E_BADDB;
    Hive* h = new Hive();
    try {
        Reader r{ f };
        size_t p = r.cell(r.u32(36));
        h->root = newKey(h, nullptr, r.name(p + 76, r.u16(p + 72), r.u16(p + 2) & 0x20));
        r.key(r.u32(36), h->root, 0);
    } catch (DWORD e) { delete h; return e; }
    *result = h->root;
    return OK;
}

DWORD ORCloseHive(void* h) {
    if (!h) return E_HANDLE;
    delete K(h)->hive;
    return OK;
}

DWORD ORSaveHive(void* h, const char16_t* path, DWORD osMajor, DWORD osMinor) {
    if (!h || !path) return E_PARAM;
    std::string file = utf8path(path);
    if (std::ifstream(file)) return E_EXISTS;
    Writer w;
    uint32_t root = w.key(K(h)->hive->root, 0, defaultSd());
    w.freeRest();
    std::vector<uint32_t> sk;
    for (auto& s : w.skRefs) sk.push_back(s.first);
    for (size_t i = 0; i < sk.size(); i++) {
        w.put32(sk[i] + 8, sk[(i + 1) % sk.size()]); w.put32(sk[i] + 12, sk[(i + sk.size() - 1) % sk.size()]);
        w.put32(sk[i] + 16, w.skRefs[sk[i]]);
    }
    std::string base(4096, '\0');
    auto put = [&](size_t o, uint32_t v) { memcpy(&base[o], &v, 4); };
    uint64_t t = now();
    memcpy(&base[0], "regf", 4); put(4, 1); put(8, 1); memcpy(&base[12], &t, 8);
    put(20, 1); put(24, 5); put(28, 0); put(32, 1); put(36, root); put(40, (uint32_t)w.b.size()); put(44, 1);
    uint32_t sum = 0;
    for (size_t i = 0; i < 508; i += 4) { uint32_t v; memcpy(&v, &base[i], 4); sum ^= v; }
    put(508, sum == 0xFFFFFFFF ? 0xFFFFFFFE : sum == 0 ? 1 : sum);
    memcpy(&w.b[20], &t, 8);
    std::ofstream out(file, std::ios::binary);
    out << base << w.b;
    return out.good() ? OK : E_DENIED;
}

DWORD OROpenKey(void* h, const char16_t* sub, void** result) {
    if (!h || !result) return E_HANDLE;
    Key* k = K(h);
    for (const wstr& part : split(sub)) if (!(k = child(k, part))) return E_NOTFOUND;
    *result = k;
    return OK;
}

DWORD ORCloseKey(void* h) { return h ? OK : E_HANDLE; }

DWORD ORCreateKey(void* h, const char16_t* sub, const char16_t* cls, DWORD options, const void* sd,
                  void** result, DWORD* disposition) {
    if (!h || !result) return E_HANDLE;
    Key* k = K(h);
    DWORD disp = 2;
    for (const wstr& part : split(sub)) {
        Key* c = child(k, part);
        if (!c) { c = newKey(k->hive, k, part); disp = 1; }
        k = c;
    }
    *result = k;
    if (disposition) *disposition = disp;
    return OK;
}

DWORD ORDeleteKey(void* h, const char16_t* sub) {
    if (!h) return E_HANDLE;
    Key* k = K(h);
    if (sub && *sub && OROpenKey(h, sub, (void**)&k) != OK) return E_NOTFOUND;
    if (!k->parent) return E_DENIED;
    if (!k->subs.empty()) return E_DENIED;
    auto& s = k->parent->subs;
    for (auto it = s.begin(); it != s.end(); ++it) if (*it == k) { s.erase(it); break; }
    k->parent = nullptr;
    return OK;
}

DWORD OREnumKey(void* h, DWORD index, char16_t* name, DWORD* nameLen, char16_t* cls, DWORD* clsLen,
                uint64_t* stamp) {
    if (!h) return E_HANDLE;
    if (!name || !nameLen) return E_PARAM;
    Key* k = K(h);
    if (index >= k->subs.size()) return E_NOMORE;
    Key* s = k->subs[index];
    if (s->name.size() + 1 > *nameLen) return E_MOREDATA;
    memcpy(name, s->name.data(), s->name.size() * 2); name[s->name.size()] = 0;
    *nameLen = (DWORD)s->name.size();
    if (cls && clsLen && *clsLen) { cls[0] = 0; *clsLen = 0; }
    if (stamp) *stamp = s->stamp;
    return OK;
}

// A data buffer that is missing or too small gets ERROR_MORE_DATA and the size needed, as
// VRegClass.WalkReadKeys expects; the name is then not written.
DWORD OREnumValue(void* h, DWORD index, char16_t* name, DWORD* nameLen, DWORD* type, uint8_t* data,
                  DWORD* dataLen) {
    if (!h) return E_HANDLE;
    if (!name || !nameLen) return E_PARAM;
    Key* k = K(h);
    if (index >= k->vals.size()) return E_NOMORE;
    const Value& v = k->vals[index];
    if (v.name.size() + 1 > *nameLen) return E_MOREDATA;
    if (type) *type = v.type;
    if (dataLen) {
        if (*dataLen < v.data.size() || (!data && !v.data.empty())) { *dataLen = (DWORD)v.data.size(); return E_MOREDATA; }
        if (data) memcpy(data, v.data.data(), v.data.size());
        *dataLen = (DWORD)v.data.size();
    }
    memcpy(name, v.name.data(), v.name.size() * 2); name[v.name.size()] = 0;
    *nameLen = (DWORD)v.name.size();
    return OK;
}

DWORD ORSetValue(void* h, const char16_t* name, DWORD type, const uint8_t* data, DWORD len) {
    if (!h) return E_HANDLE;
    Key* k = K(h);
    wstr n = name ? wstr(name) : wstr();
    std::string d = data ? std::string((const char*)data, len) : std::string();
    k->stamp = now();
    for (Value& v : k->vals) if (up(v.name) == up(n)) { v.type = type; v.data = d; return OK; }
    k->vals.push_back({ n, type, d });
    return OK;
}

DWORD ORDeleteValue(void* h, const char16_t* name) {
    if (!h) return E_HANDLE;
    Key* k = K(h);
    wstr n = up(name ? wstr(name) : wstr());
    for (auto it = k->vals.begin(); it != k->vals.end(); ++it)
        if (up(it->name) == n) { k->vals.erase(it); return OK; }
    return E_NOTFOUND;
}

}
