#!/usr/bin/env bash
# Starts the server stand-in on a free loopback port, runs the start against it (SELSALIO_SERVER), stops the server.
# usage: start/run.sh [project] [seconds]   e.g. start/run.sh durak 10   (no seconds: until Application.Quit or Ctrl-C)
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/server/Server.csproj -v q -nologo > /dev/null
dotnet build start/Start.csproj -v q -nologo > /dev/null
log=$(mktemp)
dotnet stubs/server/bin/Debug/net10.0/SELSALIO.Server.dll 127.0.0.1:0 > "$log" 2>&1 &
server=$!
trap 'kill $server 2> /dev/null; rm -f "$log"' EXIT
until grep -q '^listening on ' "$log"; do
	kill -0 $server 2> /dev/null || { cat "$log"; exit 1; }
	sleep 0.2
done
export SELSALIO_SERVER=$(sed -n 's/^listening on //p' "$log" | head -n 1)
echo "server stand-in on $SELSALIO_SERVER"
dotnet start/bin/Debug/net10.0/Start.dll "${1:-durak}" ${2:+"$2"}
