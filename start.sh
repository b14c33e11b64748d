#!/bin/sh
# Starts the client configuration utility with Mono on the current display. It builds the
# utility if needed, then writes the registry values that the product's installer would write
# (CurrentVersion, WorkingDirectory = the output folder, FileCounter) into a Mono registry folder
# of its own under the build output, never the system one.
set -e
cd "$(dirname "$0")"
out="$PWD/src/Torritix/Joplin/bin/Debug/net48/"
[ -f "$out/Joplin.exe" ] || dotnet build src/Torritix/Joplin/Joplin.csproj
export MONO_REGISTRY_PATH="$PWD/src/Torritix/Joplin/bin/registry"
key="$MONO_REGISTRY_PATH/LocalMachine/software/torritix/dccu"
mkdir -p "$key/1.0"
printf '<values>\n<value name="CurrentVersion" type="string">1.0</value>\n</values>\n' > "$key/values.xml"
# The counter is kept from an earlier start of the same output folder.
grep -qF ">$out<" "$key/1.0/values.xml" 2>/dev/null ||
	printf '<values>\n<value name="WorkingDirectory" type="string">%s</value>\n<value name="FileCounter" type="string">1</value>\n</values>\n' "$out" > "$key/1.0/values.xml"
exec mono "$out/Joplin.exe"
