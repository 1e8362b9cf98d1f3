#!/bin/sh
# Builds the stand-ins of stubs/ for runs off Windows and prints the environment that lets the
# project's own calls reach them:
#   libOffreg.so, libPkgWrap.so  for DllImport("Offreg.dll") / ("PkgWrap.dll"): Mono looks for
#                                lib<Name>.so on LD_LIBRARY_PATH when a name ends in .dll
#   makeappx.exe, makemsix.exe, mt.exe, signtool.exe, smctl.exe, msixmgr.exe
#                                for Process.Start(<name>): on PATH
# Needs g++, zlib (zlib1g-dev) and mcs (mono-complete).
# Use:  eval "$(stubs/install.sh [outdir])"     (outdir defaults to /tmp/zalsatia-stubs)
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-${TMPDIR:-/tmp}/zalsatia-stubs}
mkdir -p "$out/lib" "$out/bin"

g++ -std=c++17 -O2 -shared -fPIC -o "$out/lib/libOffreg.so" "$here/offreg/offreg.cpp" >&2
g++ -std=c++17 -O2 -shared -fPIC -o "$out/lib/libPkgWrap.so" "$here/pkgwrap/pkgwrap.cpp" -lz >&2

mcs -nologo -r:System.IO.Compression -r:System.IO.Compression.FileSystem -r:System.Xml -r:System.Xml.Linq \
    -out:"$out/bin/makeappx.exe" "$here/makeappx/makeappx.cs" >&2
cp "$out/bin/makeappx.exe" "$out/bin/makemsix.exe"
mcs -nologo -r:System.Drawing -out:"$out/bin/mt.exe" "$here/mt/mt.cs" "$here/ResourceLib/ResourceLib.cs" >&2
cp "$here/signtool/signtool.exe" "$here/signtool/smctl.exe" "$here/msixmgr/msixmgr.exe" "$out/bin/"
chmod +x "$out/bin/"*

echo "export PATH=\"$out/bin:\$PATH\""
echo "export LD_LIBRARY_PATH=\"$out/lib\${LD_LIBRARY_PATH:+:\$LD_LIBRARY_PATH}\""
echo "export MONO_IOMAP=all"
