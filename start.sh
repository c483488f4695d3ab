#!/bin/bash
# Builds the site and starts PostgreSQL, the SQL Server stand-in, fastcgi-mono-server4 and nginx on http://127.0.0.1:8080/
# RESET=1 loads db/ into a fresh database.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=/tmp/backoffice
mkdir -p $RUN Upload Documents && mkdir -p -m 1777 /tmp/backoffice-import
dotnet build BackOffice.csproj -v q -nologo
dotnet build stubs/SqlServer -c Release -v q -nologo
for p in $RUN/*.pid; do [ -f "$p" ] && kill $(cat "$p") 2>/dev/null || true; rm -f "$p"; done
pg_ctlcluster 15 main start >/dev/null 2>&1 || true
until pg_isready -q -h 127.0.0.1; do sleep 1; done
export PGPASSWORD=backoffice PGOPTIONS=--client-min-messages=warning
if [ "$RESET" = 1 ]; then su postgres -c "dropdb --if-exists --force backoffice" >/dev/null; fi
if ! su postgres -c "psql -tAc \"select 1 from pg_roles where rolname='backoffice'\"" | grep -q 1; then
  su postgres -c "psql -qc \"create role backoffice login superuser password 'backoffice'\""
fi
PSQL="psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U backoffice backoffice"
if ! su postgres -c "psql -tAc \"select 1 from pg_database where datname='backoffice'\"" | grep -q 1; then
  su postgres -c "createdb -O backoffice backoffice && psql -qc \"alter database backoffice set datestyle='ISO, MDY'\""
  $PSQL -f db/schema.sql -f stubs/SqlServer/compat.sql -f db/seed.sql
fi
$PSQL -f stubs/SqlServer/compat.sql $(ls db/procedures*.sql 2>/dev/null | sed 's/^/-f /')
nohup dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll > $RUN/sqlserver.log 2>&1 & echo $! > $RUN/sqlserver.pid
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:$ROOT /socket=tcp:127.0.0.1:9000 > $RUN/fastcgi.log 2>&1 & echo $! > $RUN/fastcgi.pid
cat > $RUN/nginx.conf <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
  access_log off;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:8080;
    root $ROOT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
nginx -c $RUN/nginx.conf
for i in $(seq 60); do curl -s -o /dev/null http://127.0.0.1:8080/Default.aspx && break; sleep 2; done
echo "Back office at http://127.0.0.1:8080/Default.aspx (user admin, password admin)"
