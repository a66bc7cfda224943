#!/usr/bin/env bash
# Starts the time-zone stand-in on 127.0.0.1, points the app at it through
# SIDEREAL_TIMEZONE_API_URL, runs the command given, then stops the server.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
[ -d "$here/node_modules" ] || npm ci --prefix "$here" --silent
out=$(mktemp)
node "$here/server.js" > "$out" &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$out"' EXIT
for _ in $(seq 100); do [ -s "$out" ] && break; sleep 0.1; done
SIDEREAL_TIMEZONE_API_URL=$(head -n 1 "$out")
export SIDEREAL_TIMEZONE_API_URL
"$@"
