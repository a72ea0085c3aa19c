#!/usr/bin/env bash
# The start: builds, starts the stand-in of the game's server on loopback (its log on standard
# error), plays the game with the buttons named on standard input, then stops the server.
set -euo pipefail
cd "$(dirname "$0")"
port=${GAME_SERVER_PORT:-5080}
dotnet build Game.slnx -nologo -v quiet >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "http://127.0.0.1:$port/" >&2 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do kill -0 $server; sleep 0.1; done
export WEB_URL_MAP="https://api.game.example/=http://127.0.0.1:$port/ https://rank.game.example/=http://127.0.0.1:$port/"
dotnet example/bin/Debug/net10.0/Example.dll
