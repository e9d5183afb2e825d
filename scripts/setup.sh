#!/usr/bin/env bash
# Installs what is missing (Debian and NuGet packages) and builds the site, the stand-ins and the tests.
set -e
. "$(dirname "$0")/env.sh"
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v fastcgi-mono-server4 >/dev/null || need="$need mono-fastcgi-server4"
command -v nginx >/dev/null || need="$need nginx-light"
command -v mariadbd >/dev/null || need="$need mariadb-server"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
for p in src/DorviRa.csproj stubs/SqlServer/SqlServer.csproj stubs/Gcm/Gcm.csproj tests/DorviRa.Tests.csproj; do
  dotnet build -nologo -v q "$ROOT/$p"
done
