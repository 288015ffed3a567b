#!/usr/bin/env bash
# Builds, starts the backend stand-in on a free loopback port, runs the host against it, and stops the server at the end.
set -e
cd "$(dirname "$0")"
dotnet build host -nologo -v q -clp:ErrorsOnly >&2
dotnet build stubs/Server -nologo -v q -clp:ErrorsOnly >&2
PORT=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$PORT" > >(sed -u 's/^/[server] /' >&2) &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
for i in $(seq 100); do (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.1; done
export UNITY_WWW_SERVER=http://127.0.0.1:$PORT
dotnet host/bin/Debug/net10.0/Host.dll
