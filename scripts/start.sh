#!/usr/bin/env bash
# Starts the program and leaves it serving: MariaDB (fresh databases from db/), SQL Server's stand-in,
# the push server's stand-in, mono-fastcgi-server4 (started again whenever it exits) and nginx.
set -e
. "$(dirname "$0")/env.sh"
"$ROOT/scripts/stop.sh"
bg() { # name command...: runs in its own process group, pid in $RUN/name.pid
  local name=$1; shift
  setsid "$@" >"$RUN/$name.log" 2>&1 < /dev/null & echo $! > "$RUN/$name.pid"
}
wait_for() { # what test-command...
  local what=$1; shift
  for i in $(seq 1 240); do "$@" >/dev/null 2>&1 && return 0; sleep 0.5; done
  echo "$what did not start; see $RUN" >&2; return 1
}

# MariaDB, own data directory, as root
cat > "$RUN/my.cnf" <<CNF
[mysqld]
datadir=$RUN/mysql
socket=$RUN/mysql.sock
pid-file=$RUN/mysqld.pid
port=$DB_PORT
bind-address=127.0.0.1
lower_case_table_names=1
character-set-server=utf8mb4
collation-server=utf8mb4_general_ci
log-error=$RUN/mysqld.err
skip-log-bin
[client]
socket=$RUN/mysql.sock
CNF
if [ ! -d "$RUN/mysql/mysql" ]; then
  mariadb-install-db --defaults-file="$RUN/my.cnf" --user=root --auth-root-authentication-method=socket >"$RUN/install-db.log" 2>&1
fi
bg mysqld mariadbd --defaults-file="$RUN/my.cnf" --user=root
wait_for MariaDB mariadb --defaults-file="$RUN/my.cnf" -e "select 1"
"$ROOT/scripts/load-db.sh"

bg tds dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll"
bg gcm dotnet "$ROOT/stubs/Gcm/bin/Debug/net10.0/Gcm.dll"

# the ASP.NET host, kept serving (Mono fault after an application domain unload: shared/DESIGN.md)
rm -f "$ROOT/src/log.txt"
bg fastcgi bash -c "while true; do fastcgi-mono-server4 /applications=/:$ROOT/src/ /socket=tcp:127.0.0.1:$FCGI_PORT; sleep 0.3; done"
mkdir -p "$RUN/nginx"
cp "$ROOT/stubs/applicationHost.config" "$RUN/applicationHost.config"
cat > "$RUN/nginx/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events { worker_connections 256; }
http {
  access_log $RUN/nginx/access.log;
  client_body_temp_path $RUN/nginx/body; fastcgi_temp_path $RUN/nginx/fastcgi;
  proxy_temp_path $RUN/nginx/proxy; uwsgi_temp_path $RUN/nginx/uwsgi; scgi_temp_path $RUN/nginx/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $ROOT/src;
    index Service1.svc;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      fastcgi_read_timeout 300;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$RUN/nginx/nginx.conf"
wait_for "SQL Server's stand-in" bash -c "echo > /dev/tcp/127.0.0.1/$TDS_PORT"
wait_for "the site" curl -sf "http://127.0.0.1:$WEB_PORT/Service1.svc?wsdl"
echo "DorviRa is serving:"
echo "  SOAP service  http://127.0.0.1:$WEB_PORT/Service1.svc  (WSDL: ?wsdl)"
for p in CentralEPayment CentralEPaymentPrint CouponInvoice DailySync Restart Warranty24Customers; do
  echo "  page          http://127.0.0.1:$WEB_PORT/$p.aspx"
done
echo "  SQL Server's stand-in 127.0.0.1:$TDS_PORT -> MariaDB 127.0.0.1:$DB_PORT; push stand-in http://127.0.0.1:$GCM_PORT"
echo "Stop with: bash scripts/stop.sh"
