#!/bin/bash
# Builds the library and its tests, starts the stand-ins and runs every test under Mono.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo Tests.csproj >/dev/null
source ../stubs/start.sh
run_mono bin/Debug/net48/Tests.exe
