# Shared settings of the start, stop and test scripts (sourced, not run).
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
RUN=$ROOT/.run
WEB_PORT=${WEB_PORT:-8080}          # nginx: the site
FCGI_PORT=${FCGI_PORT:-9000}        # fastcgi-mono-server4
TDS_PORT=${TDS_PORT:-14330}         # stubs/SqlServer: SQL Server's stand-in
DB_PORT=${DB_PORT:-3307}            # MariaDB behind it
GCM_PORT=${GCM_PORT:-8081}          # stubs/Gcm: push server's stand-in
DB_USER=dorvira
DB_PASS=dorvira
export MONO_IOMAP=all
export MONO_DEBUG=no-gdb-backtrace   # a crashed host is restarted at once (shared/DESIGN.md: Mono fault)
export APPHOST_CONFIG=$RUN/applicationHost.config   # IIS and Windows service stand-ins (stubs/)
export MARIADB="Server=127.0.0.1;Port=$DB_PORT;User ID=$DB_USER;Password=$DB_PASS"
mkdir -p "$RUN"
