#!/usr/bin/env bash
# Starts the stand-in for the game's web backend (stubs/WebService) in the background, runs the
# program (host/) with the given arguments against it, and stops the backend after.
# BACKEND_PORT picks the port (default 8099); BACKEND_LOG names a file for the backend's log of
# requests (default: none); BACKEND_DATA names the folder with its news.txt and build.txt (default:
# stubs/WebService/data).
set -u
cd "$(dirname "$0")"
port="${BACKEND_PORT:-8099}"

dotnet run --project stubs/WebService -- "$port" ${BACKEND_DATA:+"$BACKEND_DATA"} >"${BACKEND_LOG:-/dev/null}" 2>&1 &
backend=$!
trap 'kill "$backend" 2>/dev/null; wait "$backend" 2>/dev/null' EXIT

# Wait (up to two minutes, the first run builds it) until the backend accepts connections.
for _ in $(seq 1 1200); do
	if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
		break
	fi
	if ! kill -0 "$backend" 2>/dev/null; then
		echo "run.sh: the web backend stand-in did not start" >&2
		exit 1
	fi
	sleep 0.1
done

export GAME_BACKEND_URL="http://127.0.0.1:$port/"
dotnet run --project host -- "$@"
