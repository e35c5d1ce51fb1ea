#!/usr/bin/env bash
# Starts OtherApply on this machine: PostgreSQL (for SQL Server), Mono's FastCGI server and nginx (for IIS), all on 127.0.0.1.
# Keeps running until stopped; stopping it (Ctrl+C or TERM) stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
SITE=$ROOT/OtherApply.Web/src
RUN=$ROOT/.run
WEB_PORT=${WEB_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
PG_PORT=55432

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
command -v nginx >/dev/null || need+=(nginx-light)
ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || need+=(postgresql)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | tail -n 1)

dotnet build OtherApply.Web/OtherApply.Web.csproj -nologo -v q
cp stubs/Portal.aspx "$SITE/Portal.aspx"

rm -rf "$RUN"
mkdir -p "$RUN"
PGDATA=$(mktemp -d /tmp/otherapply-pg.XXXXXX)
chown postgres "$PGDATA"

stop() {
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
    [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
    runuser -u postgres -- "$PGBIN/pg_ctl" -D "$PGDATA" -m fast stop >/dev/null 2>&1 || true
    rm -rf "$PGDATA"
}
trap stop EXIT
trap 'exit 0' INT TERM

runuser -u postgres -- "$PGBIN/initdb" -D "$PGDATA" -A trust -U postgres -E UTF8 --locale=C.UTF-8 >"$RUN/initdb.log"
runuser -u postgres -- "$PGBIN/pg_ctl" -D "$PGDATA" -l "$PGDATA/server.log" -w start \
    -o "-c listen_addresses=127.0.0.1 -c port=$PG_PORT -c unix_socket_directories=$PGDATA -c max_prepared_transactions=20" >/dev/null
psql() { command psql -h 127.0.0.1 -p $PG_PORT -v ON_ERROR_STOP=1 -q "$@"; }
psql -U postgres -c "CREATE ROLE otherapply LOGIN PASSWORD 'otherapply'" -c "CREATE DATABASE otherapply OWNER otherapply"
psql -U otherapply -d otherapply -f db/schema.sql -f db/seed.sql

fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"

cat >"$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log $RUN/nginx-access.log;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $SITE;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
nginx -p "$RUN" -c "$RUN/nginx.conf"

echo "OtherApply: http://127.0.0.1:$WEB_PORT/Portal.aspx"
wait
