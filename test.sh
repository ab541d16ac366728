#!/usr/bin/env bash
# Builds the app and its tests, starts the program on port $TEST_PORT (default 8090) with a fresh
# database (src/App_Data/TotalSchedule.db and the mail folder are replaced), runs the tests with
# Mono's xunit console runner, stops the program. Exits non-zero when a test fails.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/TotalScheduleNew.csproj -nologo -v q
dotnet build tests/TotalScheduleNew.Tests -nologo -v q
rm -rf src/App_Data/TotalSchedule.db src/App_Data/mail

export PORT=${TEST_PORT:-8090} TS_ROOT=$PWD
export TS_URL=http://127.0.0.1:$PORT
LOG=$(mktemp)
./start.sh > "$LOG" 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null; wait $SERVER 2>/dev/null; rm -f "$LOG"' EXIT
for _ in $(seq 60); do
    curl -sf -o /dev/null "$TS_URL/Edu/ExternalApps/_Intent/TotalSchedule_M/WebForm1.aspx" && break
    kill -0 $SERVER 2>/dev/null || { cat "$LOG"; exit 1; }
    sleep 1
done

RUNNER=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
mono "$RUNNER" tests/TotalScheduleNew.Tests/bin/Debug/net48/TotalScheduleNew.Tests.dll -noappdomain
