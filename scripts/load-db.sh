#!/usr/bin/env bash
# Loads db/showman.sql and db/culture.sql into fresh databases of the running MariaDB.
set -e
. "$(dirname "$0")/env.sh"
sql() { mariadb --defaults-file="$RUN/my.cnf" "$@"; }
sql -e "CREATE USER IF NOT EXISTS '$DB_USER'@'%' IDENTIFIED BY '$DB_PASS'; CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASS';
GRANT ALL ON *.* TO '$DB_USER'@'%'; GRANT ALL ON *.* TO '$DB_USER'@'localhost';"
for db in showman culture; do
  sql -e "DROP DATABASE IF EXISTS $db; CREATE DATABASE $db CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;"
  sql "$db" < "$ROOT/db/$db.sql"
done
true
