#!/bin/bash
# Starts the site: MariaDB where it is down, the schema, the build, fastcgi-mono-server4 and nginx on 127.0.0.1:8080.
set -e
cd "$(dirname "$0")"
site="$PWD/src/Daldelin.Calmeren.POS.BackOfficeGUI"

mysqladmin ping --silent 2>/dev/null || service mariadb start
mysql < db/schema.sql
dotnet build "$site" -nologo -v q

mkdir -p .run
pkill -f fastcgi-mono-server4 || true
nginx -p "$PWD/" -c nginx.conf -s stop 2>/dev/null || true
nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 > .run/fastcgi.log 2>&1 &
nginx -p "$PWD/" -c nginx.conf

for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/Reports/consolidatereport.aspx && exit 0
    sleep 1
done
echo "The site did not answer: see .run/" >&2
exit 1
