#!/bin/bash
# Starts the site: the SQL Server stand-in on db/ (data in the SQLite file given, by default
# run/broker.sqlite), fastcgi-mono-server4 on src/ and nginx in front; Ctrl-C stops all three.
set -e
cd "$(dirname "$0")/.."
repo=$PWD
data=${1:-run/broker.sqlite}
mkdir -p run/nginx
trap 'trap - EXIT; kill 0' INT TERM EXIT
dotnet out/sqlserver/SqlServerStandIn.dll 14330 "$data" db &
fastcgi-mono-server4 /applications=/:"$repo/src" /socket=tcp:127.0.0.1:9901 &
nginx -p "$repo" -c host/nginx.conf -e run/nginx/error.log &
echo "Open http://127.0.0.1:8080/Login.aspx (sign in as admin / admin123)"
wait
