#!/usr/bin/env bash
# Starts the game: the config server stand-in on 127.0.0.1, http_proxy pointed at it, then the host.
# Arguments go to the host (--seconds N, --data DIR). The server stops when the host does.
set -e
cd "$(dirname "$0")"
dotnet build host -v q -nologo
dotnet build stubs/ConfigServer -v q -nologo
port=${CONFIG_PORT:-8790}
dotnet stubs/ConfigServer/bin/Debug/net10.0/ConfigServer.dll "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
export http_proxy=http://127.0.0.1:$port
dotnet host/bin/Debug/net10.0/Host.dll "$@"
