#!/usr/bin/env bash
# Starts the web service stand-in (stubs/Server) on 127.0.0.1:5080, then the kiosk host on a
# device folder. Arguments go to the host: [device folder] [--provision [settings file]].
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build host/SistemaComedor.Host.csproj -v q -nologo
dotnet build stubs/Server/Server.csproj -v q -nologo
log=$(mktemp)
dotnet stubs/Server/bin/Debug/net10.0/SistemaComedor.Server.dll --port 5080 > >(tee "$log") &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
# Go on only once this stand-in listens: if it ends first (port 5080 taken), the kiosk would
# poll whatever holds the port.
until grep -q "listening on" "$log"; do
    if ! kill -0 $server 2>/dev/null; then
        echo "start.sh: the web service stand-in did not start (is port 5080 taken?)" >&2
        exit 1
    fi
    sleep 0.2
done
dotnet host/bin/Debug/net10.0/SistemaComedor.Host.dll "$@"
# The app restarts itself as a new host process with the same arguments (after saving its
# configuration, or every 1000 polls): the stand-in stays up while this device's host runs.
args=$(printf '%s\n' "$@")
this_device_running() {
    local p
    for p in $(pgrep -f "SistemaComedor.Host.dll" || true); do
        [ "$(readlink /proc/$p/cwd 2>/dev/null)" = "$PWD" ] &&
            [ "$(tr '\0' '\n' < /proc/$p/cmdline 2>/dev/null | sed '1,/SistemaComedor\.Host\.dll$/d')" = "$args" ] && return 0
    done
    return 1
}
while this_device_running; do sleep 1; done
