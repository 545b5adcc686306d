#!/usr/bin/env bash
# Installs the WPF managed assemblies (framework Microsoft.WindowsDesktop.App) into the dotnet root on Linux,
# so that the tests can load WPF types. Nothing that opens a window works with it. A no-op on Windows and
# where the framework is already there. See ../shared/PLAN.md, "Tests and CI".
set -euo pipefail
[ "$(uname -s)" = "Linux" ] || exit 0
version=10.0.12
dotnet_root=$(dirname "$(readlink -f "$(command -v dotnet)")")
target="$dotnet_root/shared/Microsoft.WindowsDesktop.App/$version"
[ -f "$target/Microsoft.WindowsDesktop.App.deps.json" ] && exit 0

case "$(uname -m)" in
  aarch64|arm64) rid=win-arm64; machine=0xAA64 ;;
  *) rid=win-x64; machine=0x8664 ;;
esac
pack="Microsoft.WindowsDesktop.App.Runtime.$rid"
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
cat > "$work/download.csproj" <<EOF
<Project Sdk="Microsoft.NET.Sdk">
  <PropertyGroup><TargetFramework>net10.0</TargetFramework></PropertyGroup>
  <ItemGroup><PackageDownload Include="$pack" Version="[$version]" /></ItemGroup>
</Project>
EOF
dotnet restore "$work/download.csproj" --packages "$work/packages" -nologo -v:q
src="$work/packages/$(echo "$pack" | tr 'A-Z' 'a-z')/$version"

mkdir -p "$target.tmp"
cp "$src/runtimes/$rid/lib/net10.0/"*.dll "$target.tmp/"
python3 - "$target.tmp" "$src/data/RuntimeList.xml" "$machine" "$rid" "$version" <<'PY'
import glob, json, os, struct, sys
import xml.etree.ElementTree as ET
folder, runtime_list, machine, rid, version = sys.argv[1], sys.argv[2], int(sys.argv[3], 16), sys.argv[4], sys.argv[5]

def patch(path):
    # Turns a ReadyToRun image for Windows into a plain IL image that the runtime loads here.
    b = bytearray(open(path, 'rb').read())
    pe = struct.unpack_from('<I', b, 0x3C)[0]
    struct.pack_into('<H', b, pe + 4, machine)
    nsec = struct.unpack_from('<H', b, pe + 6)[0]
    optsize = struct.unpack_from('<H', b, pe + 20)[0]
    opt = pe + 24
    magic = struct.unpack_from('<H', b, opt)[0]
    dirs = opt + (112 if magic == 0x20B else 96)
    struct.pack_into('<I', b, opt + 16, 0)  # AddressOfEntryPoint
    sections = []
    for i in range(nsec):
        s = opt + optsize + 40 * i
        vsize, va, rawsize, rawptr = struct.unpack_from('<IIII', b, s + 8)
        sections.append((va, max(vsize, rawsize), rawptr))
    def offset(rva):
        for va, size, rawptr in sections:
            if va <= rva < va + size:
                return rva - va + rawptr
        raise ValueError(rva)
    cli_rva = struct.unpack_from('<I', b, dirs + 14 * 8)[0]
    if cli_rva == 0:
        return False
    # import, exception, base relocation, TLS, load config, bound import, IAT, delay import
    for index in (1, 3, 5, 9, 10, 11, 12, 13):
        struct.pack_into('<II', b, dirs + index * 8, 0, 0)
    cor = offset(cli_rva)
    flags = struct.unpack_from('<I', b, cor + 16)[0]
    struct.pack_into('<I', b, cor + 16, flags | 0x1)  # COMIMAGE_FLAGS_ILONLY
    struct.pack_into('<II', b, cor + 64, 0, 0)  # ManagedNativeHeader
    open(path, 'wb').write(b)
    return True

for dll in glob.glob(os.path.join(folder, '*.dll')):
    patch(dll)

runtime = {}
for f in ET.parse(runtime_list).getroot():
    path = f.get('Path', '')
    name = os.path.basename(path)
    if f.get('Type') == 'Managed' and os.path.exists(os.path.join(folder, name)):
        runtime[name] = {'assemblyVersion': f.get('AssemblyVersion'), 'fileVersion': f.get('FileVersion')}
deps = {
    'runtimeTarget': {'name': '.NETCoreApp,Version=v10.0/' + rid, 'signature': ''},
    'compilationOptions': {},
    'targets': {'.NETCoreApp,Version=v10.0': {},
                '.NETCoreApp,Version=v10.0/' + rid: {f'Microsoft.WindowsDesktop.App.Runtime.{rid}/{version}': {'runtime': runtime}}},
    'libraries': {f'Microsoft.WindowsDesktop.App.Runtime.{rid}/{version}': {'type': 'runtimepack', 'serviceable': False, 'sha512': ''}},
}
json.dump(deps, open(os.path.join(folder, 'Microsoft.WindowsDesktop.App.deps.json'), 'w'), indent=2)
config = {'runtimeOptions': {'tfm': 'net10.0', 'framework': {'name': 'Microsoft.NETCore.App', 'version': version}}}
json.dump(config, open(os.path.join(folder, 'Microsoft.WindowsDesktop.App.runtimeconfig.json'), 'w'), indent=2)
PY
rm -rf "$target"
mv "$target.tmp" "$target"
echo "Installed Microsoft.WindowsDesktop.App $version ($rid, IL only) into $target"
