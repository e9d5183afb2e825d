#!/usr/bin/env bash
# On a clean checkout: installs what is missing, builds, starts the program, runs all tests, stops.
set -e
. "$(dirname "$0")/env.sh"
"$ROOT/scripts/setup.sh"
trap '"$ROOT/scripts/stop.sh"' EXIT
"$ROOT/scripts/start.sh"
dotnet test --no-build -nologo "$ROOT/tests/DorviRa.Tests.csproj" --logger "console;verbosity=normal"
