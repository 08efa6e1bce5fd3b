#!/bin/bash
# Stand-in for the game's installation on this machine, which is a host program and not rebuilt.
# It points the registry key that GameInfoProvider opens at the small install folder beside this
# script, writes that folder's saves shortcut to a saves folder, and then runs the command it is
# given, for example: stubs/host.sh dotnet test
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
state="$stubs/.host"

# The key is taken from the code that opens it; Mono's file-backed registry keeps each key as a
# folder, in lower case, holding its values.xml.
key=$(sed -n 's/.*LocalMachine.OpenSubKey(@"\([^"]*\)").*/\1/p' "$stubs/../Civ4EditorModel/src/Civ4MapGenerator/GameInfo/GameInfoProvider.cs")
keydir="$state/registry/LocalMachine/$(echo "$key" | tr '\\' / | tr '[:upper:]' '[:lower:]')"
mkdir -p "$keydir" "$state/saves/WorldBuilder"
cat > "$keydir/values.xml" <<VALUES
<values>
<value name="INSTALLDIR" type="string">$stubs/install</value>
</values>
VALUES

# A shell link with only a LinkInfo, whose LocalBasePath is the saves folder.
python3 - "$stubs/install/_Civ4Saves.lnk" "$state/saves" <<'LINK'
import struct, sys, uuid
target = sys.argv[2].encode() + b"\0"
volume = struct.pack("<IIII", 17, 3, 0, 16) + b"\0"
base = 0x1C + len(volume)
info = volume + target + b"\0"
info = struct.pack("<IIIIIII", 0x1C + len(info), 0x1C, 1, 0x1C, base, 0, base + len(target)) + info
header = struct.pack("<I16sII24xIIIHHII", 0x4C, uuid.UUID("00021401-0000-0000-C000-000000000046").bytes_le, 2, 0x10, 0, 0, 1, 0, 0, 0, 0)
open(sys.argv[1], "wb").write(header + info + b"\0\0\0\0")
LINK

export MONO_REGISTRY_PATH="$state/registry"
# The code builds its paths with backslashes.
export MONO_IOMAP=all
exec "$@"
