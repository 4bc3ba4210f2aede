#!/bin/bash
# 建置並啟動入口網站: ./run.sh [PORT]  (預設 8080, 只聽 127.0.0.1; ROOT=網站根目錄, 預設 src)
set -e
cd "$(dirname "$0")"
PORT=${1:-8080}
ROOT=$(realpath "${ROOT:-src}")
BIN=$ROOT/bin
mkdir -p "$BIN" "$ROOT/App_Data"
mcs -target:library -out:"$BIN/dblib.dll" dblib/*.cs
mcs -target:library -out:"$BIN/mainlib.dll" -r:System.Configuration -r:System.Data -r:"$BIN/dblib.dll" mainlib/*.cs
mcs -target:library -out:"$BIN/Stubs.dll" -r:System.Web -r:System.Data -r:Mono.Data.Sqlite stubs/SqlServer.cs stubs/SignIn.cs
mcs -target:library -out:"$BIN/DevExpress.Web.v13.1.dll" -r:System.Web -r:System.Data -r:System.Drawing stubs/DevExpress.cs
[ -f "$ROOT/App_Data/POS.db" ] || sqlite3 "$ROOT/App_Data/POS.db" < db/schema.sql

RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
daemon off;
user root;
pid $RUN/nginx.pid;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT;
    index MainPage.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass unix:$RUN/fcgi.sock;
    }
  }
}
CONF
nginx -p "$RUN" -c "$RUN/nginx.conf" -e "$RUN/error.log" &
echo "http://127.0.0.1:$PORT/SignIn.axd?id=s001"
exec fastcgi-mono-server4 --applications=/:"$ROOT" --socket=unix --filename="$RUN/fcgi.sock"
