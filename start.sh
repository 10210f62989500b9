#!/usr/bin/env bash
# Starts the site on this machine: PostgreSQL, the SQL Server stand-in with db/schema.sql, the SMS gateway
# and SMTP stand-ins, and nginx with fastcgi-mono-server4 serving src/ on http://127.0.0.1:$SITE_PORT/.
# `./start.sh stop` stops what it started. Settings (environment): SITE_PORT, SQL_PORT, SMS_PORT, DB_NAME,
# STATE_DIR (logs, pids, sms.jsonl, mail/), SITE_DIR, NO_BUILD=1 (skip the build), RECREATE=1 (new database).
set -eu
root=$(cd "$(dirname "$0")" && pwd)
SITE_PORT=${SITE_PORT:-8080}; SQL_PORT=${SQL_PORT:-1433}; SMS_PORT=${SMS_PORT:-8025}; DB_NAME=${DB_NAME:-college}
STATE_DIR=${STATE_DIR:-$root/run}; SITE_DIR=${SITE_DIR:-$root/src}; FCGI_PORT=$((SITE_PORT + 1000))
PG="Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres"
CERT=/usr/local/share/ca-certificates/college-localhost.crt; KEY=/etc/ssl/private/college-localhost.key
mkdir -p "$STATE_DIR/mail"

stop() {
  for f in "$STATE_DIR"/*.pid; do
    [ -f "$f" ] || continue
    pid=$(cat "$f"); rm -f "$f"
    kill "$pid" 2>/dev/null || continue
    for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
  done
}
started() { echo $! > "$STATE_DIR/$1.pid"; }
wait_port() {
  for _ in $(seq 1 120); do
    (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.5
  done
  echo "nothing listens on port $1: see $STATE_DIR/*.log" >&2; exit 1
}

stop
[ "${1:-}" = stop ] && exit 0
[ "${NO_BUILD:-}" = 1 ] || dotnet build "$root/CollegeAdmin.slnx" -v q -nologo > "$STATE_DIR/build.log" || { cat "$STATE_DIR/build.log"; exit 1; }

pg_ctlcluster "$(ls /etc/postgresql | sort -n | tail -1)" main start > /dev/null 2>&1 || true
wait_port 5432
su postgres -c "psql -qc \"alter user postgres password 'postgres'\"" > /dev/null

if [ ! -f "$CERT" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost -addext subjectAltName=DNS:localhost \
    -keyout "$KEY" -out "$CERT" 2> /dev/null
  update-ca-certificates > /dev/null 2>&1
fi

sqlserver="$root/stubs/SqlServer/bin/SqlServer.dll"
# the database with the schema: made when missing (or anew with RECREATE), kept as it is otherwise
dotnet "$sqlserver" --pg "$PG" --schema "$root/db/schema.sql" ${RECREATE:+--recreate "$DB_NAME"} --exec "$DB_NAME" /dev/null
nohup dotnet "$sqlserver" --port "$SQL_PORT" --pg "$PG" --schema "$root/db/schema.sql" > "$STATE_DIR/sqlserver.log" 2>&1 & started sqlserver
nohup python3 "$root/stubs/SmsGateway/gateway.py" "$SMS_PORT" "$STATE_DIR/sms.jsonl" > "$STATE_DIR/sms.log" 2>&1 & started sms
nohup /usr/bin/python3 "$root/stubs/Smtp/smtpd.py" 587 "$STATE_DIR/mail" "$CERT" "$KEY" > "$STATE_DIR/smtp.log" 2>&1 & started smtp

export MONO_IOMAP=all
nohup fastcgi-mono-server4 /applications=/:"$SITE_DIR" /socket=tcp:127.0.0.1:$FCGI_PORT > "$STATE_DIR/fastcgi.log" 2>&1 & started fastcgi
# nginx's workers run as the user who starts it, so they can write the temp paths (large posted forms go there)
cat > "$STATE_DIR/nginx.conf" <<CONF
daemon off;
user $(id -un);
pid $STATE_DIR/nginx.pid.nginx;
error_log $STATE_DIR/nginx.log;
events { worker_connections 256; }
http {
  access_log off;
  client_body_temp_path $STATE_DIR/nginx-tmp; fastcgi_temp_path $STATE_DIR/nginx-tmp;
  proxy_temp_path $STATE_DIR/nginx-tmp; uwsgi_temp_path $STATE_DIR/nginx-tmp; scgi_temp_path $STATE_DIR/nginx-tmp;
  server {
    listen 127.0.0.1:$SITE_PORT;
    root $SITE_DIR;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
mkdir -p "$STATE_DIR/nginx-tmp"
nohup nginx -c "$STATE_DIR/nginx.conf" > "$STATE_DIR/nginx.out" 2>&1 & started nginx

for p in "$SQL_PORT" "$SMS_PORT" 587 "$FCGI_PORT" "$SITE_PORT"; do wait_port "$p"; done
echo "http://127.0.0.1:$SITE_PORT/Default.aspx"
