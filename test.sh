#!/bin/sh
# Builds both programs and runs all tests: the admin tool's with dotnet test, the utility's
# under Mono with xunit's net48 console runner inside xvfb-run.
set -e
cd "$(dirname "$0")"
dotnet build src/Admintool/Admintool.csproj
dotnet build tests/Joplin.Tests/Joplin.Tests.csproj
dotnet test tests/Admintool.Tests/Admintool.Tests.csproj
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
HOME="$(mktemp -d)" xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/Joplin.Tests/bin/Debug/net48/Joplin.Tests.dll -parallel none
