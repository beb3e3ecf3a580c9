#!/usr/bin/env bash
# Starts the server stand-in, then the player at the first scene; commands go to the player's standard input.
set -euo pipefail
cd "$(dirname "$0")"
export GAME_SERVER_PORT="${GAME_SERVER_PORT:-18080}"
dotnet build player/Player.csproj -v q -nologo >/dev/null
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$GAME_SERVER_PORT" > "${TMPDIR:-/tmp}/gameserver.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do grep -q listening "${TMPDIR:-/tmp}/gameserver.log" 2>/dev/null && break; sleep 0.2; done
dotnet run --no-build --project player
