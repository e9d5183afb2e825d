#!/usr/bin/env bash
# Stops everything scripts/start.sh started.
. "$(dirname "$0")/env.sh"
for f in "$RUN"/*.pid; do
  [ -f "$f" ] || continue
  pid=$(cat "$f"); kill -- -"$pid" 2>/dev/null || kill "$pid" 2>/dev/null
  rm -f "$f"
done
[ -f "$RUN/nginx/nginx.pid" ] && kill "$(cat "$RUN/nginx/nginx.pid")" 2>/dev/null
pkill -f "mariadbd.*$RUN/mysql" 2>/dev/null
pkill -f "fastcgi-mono-server4.exe.*$FCGI_PORT" 2>/dev/null
sleep 1
true
