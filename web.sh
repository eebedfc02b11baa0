#!/usr/bin/env bash
# web.sh start [PORT] [RUNDIR] : lay out the web admin site in RUNDIR/web (beside the app's exe folder RUNDIR,
#                                 with RUNDIR/config and RUNDIR/Log) and serve it on http://127.0.0.1:PORT/
#                                 (mono-fastcgi-server4 behind nginx). Defaults: 8080, run/ at the repo root.
# web.sh stop [RUNDIR]          : stop both.
# WEB_NOBUILD=1 skips building 002_webapi2 first.
set -euo pipefail
cd "$(dirname "$0")"
repo=$(pwd)
cmd=${1:-start}
if [ "$cmd" = stop ]; then run=${2:-run}; else port=${2:-8080}; run=${3:-run}; fi
mkdir -p "$run"
run=$(cd "$run" && pwd)
ngx="$run/nginx"

stop() {
  if [ -f "$ngx/nginx.pid" ]; then nginx -p "$ngx/" -e "$ngx/error.log" -c "$ngx/nginx.conf" -s quit 2>/dev/null || true; fi
  if [ -f "$ngx/fastcgi.pid" ]; then
    pid=$(cat "$ngx/fastcgi.pid")
    kill "$pid" 2>/dev/null || true
    for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    kill -9 "$pid" 2>/dev/null || true
    rm -f "$ngx/fastcgi.pid" "$ngx/fastcgi.sock"
  fi
  for _ in $(seq 50); do [ -f "$ngx/nginx.pid" ] || break; sleep 0.1; done
  rm -f "$ngx/nginx.pid"
}

case "$cmd" in
  stop) stop ;;
  start)
    stop
    [ "${WEB_NOBUILD:-}" = 1 ] || dotnet build 002_webapi2/webapi2.csproj -c Release -nologo -v q
    src=002_webapi2/src
    mkdir -p "$run/web/api" "$run/web/bin" "$run/web/App_Data" "$run/config" "$run/Log" "$ngx/tmp"
    cp "$src"/*.aspx "$run/web/"
    cp "$src"/api/*.asmx "$run/web/api/"
    cp "$src"/bin/* "$run/web/bin/"
    # The app's shipped config (config.xml template etc.) when present; what is already there stays.
    if [ -d 003_gstreamer15/config ]; then cp -rn 003_gstreamer15/config/. "$run/config/"; fi
    ln -sf "$(command -v ffprobe)" "$run/config/fmv.exe"
    ln -sf "$(command -v yt-dlp)" "$run/config/youtube-dl.exe"
    cat > "$ngx/nginx.conf" <<EOF
$( [ "$(id -u)" = 0 ] && echo 'user root;')
worker_processes 1;
pid $ngx/nginx.pid;
error_log $ngx/error.log;
events { worker_connections 64; }
http {
  include /etc/nginx/mime.types;
  access_log $ngx/access.log;
  client_body_temp_path $ngx/tmp/body;
  fastcgi_temp_path $ngx/tmp/fastcgi;
  proxy_temp_path $ngx/tmp/proxy;
  uwsgi_temp_path $ngx/tmp/uwsgi;
  scgi_temp_path $ngx/tmp/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$port;
    root $run/web;
    index index.aspx;
    location ~ \.(asmx|aspx|ashx)(/|$) {
      fastcgi_split_path_info ^(.+?\.(?:asmx|aspx|ashx))(/.*)$;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO \$fastcgi_path_info;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 120s;
      fastcgi_pass unix:$ngx/fastcgi.sock;
    }
  }
}
EOF
    MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$run/web" /socket=unix:"$ngx/fastcgi.sock" \
      </dev/null >"$ngx/fastcgi.log" 2>&1 &
    echo $! > "$ngx/fastcgi.pid"
    for _ in $(seq 300); do [ -S "$ngx/fastcgi.sock" ] && break; sleep 0.1; done
    [ -S "$ngx/fastcgi.sock" ] || { echo "fastcgi-mono-server4 did not start, see $ngx/fastcgi.log"; stop; exit 1; }
    chmod 666 "$ngx/fastcgi.sock"
    nginx -p "$ngx/" -e "$ngx/error.log" -c "$ngx/nginx.conf"
    echo "site http://127.0.0.1:$port/ from $run/web"
    ;;
  *) echo "usage: web.sh start [PORT] [RUNDIR] | web.sh stop [RUNDIR]"; exit 2 ;;
esac
