#!/usr/bin/env bash
# Builds and starts the program beside the update server's stand-in (stubs/UpdateServer), which
# listens on 127.0.0.1:8642; http_proxy points the program's update check at it.
# Usage: bash start.sh [latest-version]   (the stand-in's latest version, 2.1 by default)
set -e
cd "$(dirname "$0")"
dotnet build src -nologo -v q
dotnet build stubs/UpdateServer -nologo -v q
mono stubs/UpdateServer/bin/Debug/net48/UpdateServer.exe 8642 "Keep Weightin'" "${1:-2.1}" &
server=$!
trap 'kill $server' EXIT
http_proxy=http://127.0.0.1:8642 mono src/bin/Debug/net48/KeepWeightin.exe
