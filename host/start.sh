#!/usr/bin/env bash
# Starts the web service stand-in (stubs/Server) on 127.0.0.1:5080, then the kiosk host on a
# device folder. Arguments go to the host: [device folder] [--provision [settings file]].
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build host/SistemaComedor.Host.csproj -v q -nologo
dotnet build stubs/Server/Server.csproj -v q -nologo
dotnet stubs/Server/bin/Debug/net10.0/SistemaComedor.Server.dll --port 5080 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet host/bin/Debug/net10.0/SistemaComedor.Host.dll "$@"
# The app restarts itself as a new host process (after saving its configuration, or every 1000
# polls): the stand-in stays up while one runs.
while pgrep -f "SistemaComedor.Host.dll" >/dev/null; do sleep 1; done
