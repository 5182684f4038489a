#!/usr/bin/env bash
# ./run.sh start: builds the three parts, starts the SQL Server stand-in, the site's mono server and nginx,
# and serves http://127.0.0.1:8080/ until stopped.
# ./run.sh test: the same start, then runs all tests, and stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
site=$root/002_MySite/src/MySite
tests=003_TransactionControlUnitTests/src/TransactionControlTest/TransactionControl.UnitTests
tmp=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$tmp"' EXIT
export NTLM_USER_FILE=$root/stubs/SqlServer/ntlm_user

up() { for i in $(seq 120); do (: >/dev/tcp/127.0.0.1/$1) 2>/dev/null && return; sleep 1; done; echo "nothing on port $1" >&2; return 1; }

dotnet build 001_Character/example
dotnet build stubs/SqlServer
dotnet build $tests
[ -f "$site/App_Data/aspnetdb.sqlite" ] || sqlite3 "$site/App_Data/aspnetdb.sqlite" < "$site/App_Data/aspnetdb.sql"
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$site/App_Data/Northwind.sql" "$tmp/northwind.db" &
fastcgi-mono-server4 /applications=/:"$site/" /socket=tcp:127.0.0.1:9000 &
sed "s|@TMP@|$tmp|g; s|@SITE@|$site|g" 002_MySite/nginx.conf > "$tmp/nginx.conf"
nginx -c "$tmp/nginx.conf" &
up 1433; up 9000; up 8080
if [ "${1:-}" = test ]; then
    dotnet test --no-build $tests
else
    echo "Serving http://127.0.0.1:8080/ (Ctrl-C stops it)"
    wait
fi
