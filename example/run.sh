#!/bin/bash
# Builds and runs the example on example/input.txt, against the stand-ins started here.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo Example.csproj >/dev/null
source ../stubs/start.sh
run_mono bin/Debug/net48/Example.exe "${1:-input.txt}"
cmp /tmp/cyneVo-upload.txt "$RUN/ftp/cyneVo-upload.txt" && echo "6. The file on the FTP server has the same bytes"
