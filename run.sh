#!/usr/bin/env bash
# ./run.sh test   installs what is missing, builds, starts the servers, runs every test, stops them.
# ./run.sh start  installs what is missing, builds, starts the servers and waits until Ctrl-C.
# Servers, all on 127.0.0.1: web host (nginx :8080 in front of mono-fastcgi-server4 :9000),
# FTP (pyftpdlib :2121, user garberex/garberex, folder out/ftp), SMTP (aiosmtpd :25, Maildir out/mail).
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
OUT=$ROOT/out

install() {
    local missing=""
    for package in mono-complete nginx-light mono-fastcgi-server4 python3-pyftpdlib python3-aiosmtpd; do
        dpkg -s "$package" > /dev/null 2>&1 || missing="$missing $package"
    done
    if [ -n "$missing" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
    fi
}

build() {
    dotnet build stubs/ReportServer/ReportServer.csproj -o "$OUT/reportserver"
    rm -rf "$OUT/web"
    mkdir -p "$OUT/web/bin"
    cp "$OUT"/reportserver/{Evvinix.GARBEREX,Microsoft.ReportingServices.Interfaces}.dll "$OUT/web/bin/"
    cp src/Extension/UI/Default.aspx src/Extensions/ExtensionUserControl.ascx stubs/ReportManager/Subscription.aspx "$OUT/web/"
}

start() {
    rm -rf "$OUT/ftp" "$OUT/mail"
    mkdir -p "$OUT/ftp" "$OUT/export"
    fastcgi-mono-server4 --applications=/:"$OUT/web" --socket=tcp:127.0.0.1:9000 > "$OUT/fastcgi.log" 2>&1 &
    /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -u garberex -P garberex -d "$OUT/ftp" -w > "$OUT/ftp.log" 2>&1 &
    /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$OUT/mail" > "$OUT/smtp.log" 2>&1 &
    trap stop EXIT
    trap exit INT TERM
    nginx -p "$OUT/" -c "$ROOT/nginx.conf"
    for port in 9000 2121 25 8080; do
        for _ in $(seq 60); do
            (exec 3<> "/dev/tcp/127.0.0.1/$port") 2> /dev/null && break
            sleep 0.5
        done
    done
}

stop() {
    nginx -p "$OUT/" -c "$ROOT/nginx.conf" -s quit || true
    kill $(jobs -p) 2> /dev/null || true
    wait
}

install
build
start
case "${1:-}" in
    test)
        dotnet test tests/Evvinix.GARBEREX.Tests.csproj
        ;;
    start)
        echo "Settings control preview: http://127.0.0.1:8080/Default.aspx"
        echo "Report manager stand-in:  http://127.0.0.1:8080/Subscription.aspx"
        wait
        ;;
esac
