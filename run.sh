#!/usr/bin/env bash
# ./run.sh test: builds the three parts, starts the SQL Server stand-in, runs all tests, and stops what it started.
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
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$site/App_Data/Northwind.sql" "$tmp/northwind.db" &
up 1433
dotnet test --no-build $tests
