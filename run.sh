#!/usr/bin/env bash
# Builds the CRM site and its stand-ins (stubs/SqlServer, stubs/GeoIp) and serves the site on 127.0.0.1
# with nginx in front of fastcgi-mono-server4.
#   ./run.sh start   serves http://127.0.0.1:8080/ until stopped (data kept in .run/CRM.db)
#   ./run.sh test    serves a copy on ports of its own with a new database, runs tests/CRM_MVC.Tests, stops it
set -eu
cd "$(dirname "$0")"

build() {
    dotnet build src/CRM_MVC -nologo -v q
    dotnet build stubs/SqlServer -nologo -v q
    dotnet build stubs/GeoIp -nologo -v q
}

wait_port() {
    for _ in $(seq 1 120); do
        (exec 3<>/dev/tcp/127.0.0.1/"$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "nothing answers on port $1; see the logs in $run" >&2
    return 1
}

# serve SITE WEB_PORT FASTCGI_PORT SQL_PORT GEOIP_PORT, with its data, logs and pids in $run
serve() {
    mkdir -p "$run/tmp"
    dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$4" "$run/CRM.db" src/CRM_MVC/App_Data/CRM.sql >"$run/sqlserver.log" 2>&1 &
    echo $! >>"$run/pids"
    dotnet stubs/GeoIp/bin/Debug/net10.0/GeoIp.dll "$5" >"$run/geoip.log" 2>&1 &
    echo $! >>"$run/pids"
    fastcgi-mono-server4 /applications=/:"$1" /socket=tcp:127.0.0.1:"$3" >"$run/fastcgi.log" 2>&1 &
    echo $! >>"$run/pids"
    sed -e "s#@RUN@#$run#g; s/@WEB_PORT@/$2/; s/@FASTCGI_PORT@/$3/" host/nginx.conf >"$run/nginx.conf"
    nginx -c "$run/nginx.conf" -g 'daemon off;' &
    echo $! >>"$run/pids"
    for port in "$4" "$5" "$3" "$2"; do wait_port "$port"; done
}

stop() {
    kill $(cat "$run/pids") 2>/dev/null || true
    rm -f "$run/pids"
}

case "${1:-}" in
start)
    build
    run=$PWD/.run
    mkdir -p "$run"
    trap stop EXIT
    serve "$PWD/src/CRM_MVC" 8080 9000 1433 8090
    echo "CRM site: http://127.0.0.1:8080/ (Ctrl+C stops it)"
    wait
    ;;
test)
    build
    run=$(mktemp -d)
    trap stop EXIT
    cp -r src/CRM_MVC "$run/site"
    sed -i 's/127.0.0.1,1433/127.0.0.1,11433/; s#127.0.0.1:8090#127.0.0.1:18090#' "$run/site/Web.config"
    serve "$run/site" 18080 19000 11433 18090
    CRM_URL=http://127.0.0.1:18080 GEOIP_URL=http://127.0.0.1:18090 dotnet test tests/CRM_MVC.Tests -nologo
    ;;
*)
    echo "usage: ./run.sh start | test" >&2
    exit 2
    ;;
esac
