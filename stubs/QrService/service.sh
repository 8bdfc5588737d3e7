#!/usr/bin/env bash
# Starts (up) or stops (down) the stand-in for the QR code web service (Program.cs) on the port
# below, the one App.config's QrServiceUrl names. up starts it unless the port already answers;
# down stops what up started.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
exe="$here/bin/Release/net48/QrService.exe"
pidfile="${TMPDIR:-/tmp}/rentroom-qrservice.pid"
port=14380

case "${1:-up}" in
  up)
    if ! (exec 3<>"/dev/tcp/localhost/$port") 2>/dev/null; then
      [ -f "$exe" ] || dotnet build "$here/QrService.csproj" -c Release -nologo -v q >/dev/null
      nohup mono "$exe" "$port" >"${TMPDIR:-/tmp}/rentroom-qrservice.log" 2>&1 &
      echo $! >"$pidfile"
      for _ in $(seq 50); do (exec 3<>"/dev/tcp/localhost/$port") 2>/dev/null && break; sleep 0.2; done
    fi
    ;;
  down)
    [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
    rm -f "$pidfile"
    ;;
esac
