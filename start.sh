#!/usr/bin/env bash
# Starts the total schedule part: builds when a source is newer than the DLL, creates the
# SQLite database from its schema when it is missing, then runs fastcgi-mono-server4 behind
# nginx on 127.0.0.1:$PORT (default 8080) until stopped.
set -euo pipefail
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FASTCGI_PORT=$((PORT + 1000))
DLL=src/bin/TotalScheduleNew.dll
DB=src/App_Data/TotalSchedule.db

if [ ! -f "$DLL" ] || [ -n "$(find src stubs \( -name '*.cs' -o -name '*.resx' -o -name '*.csproj' \) -newer "$DLL" -not -path '*/obj/*' | head -1)" ]; then
    dotnet build src/TotalScheduleNew.csproj -nologo -v q
fi
[ -f "$DB" ] || sqlite3 "$DB" < src/App_Data/TotalSchedule.sql

RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $RUN/body;
    server {
        listen 127.0.0.1:$PORT;
        root $PWD/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF

pids=()
cleanup() { kill "${pids[@]}" 2>/dev/null || true; wait || true; rm -rf "$RUN"; }
trap cleanup EXIT
trap 'exit 0' INT TERM

fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:$FASTCGI_PORT &
pids+=($!)
nginx -p "$RUN" -c "$RUN/nginx.conf" -e stderr -g 'daemon off;' &
pids+=($!)
echo "Total schedule on http://127.0.0.1:$PORT/"
wait -n
