#!/usr/bin/env bash
# Starts the server stand-in (unless one already listens on the port), then the player at the first scene;
# commands go to the player's standard input. `bash start.sh server` starts only the server, in the foreground.
set -euo pipefail
cd "$(dirname "$0")"
export GAME_SERVER_PORT="${GAME_SERVER_PORT:-18080}"
dotnet build player/Player.csproj -v q -nologo >/dev/null
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >/dev/null
server=(dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$GAME_SERVER_PORT")
if [ "${1:-}" = server ]; then exec "${server[@]}"; fi
if ! (exec 3<>"/dev/tcp/127.0.0.1/$GAME_SERVER_PORT") 2>/dev/null; then
  log="${TMPDIR:-/tmp}/gameserver.log"
  "${server[@]}" > "$log" 2>&1 &
  pid=$!
  trap 'kill $pid 2>/dev/null' EXIT
  for i in $(seq 50); do grep -q listening "$log" 2>/dev/null && break; sleep 0.2; done
fi
dotnet player/bin/Debug/net10.0/Player.dll
