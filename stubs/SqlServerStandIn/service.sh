#!/usr/bin/env bash
# Starts (up) or stops (down) the SQL Server stand-in and the PostgreSQL behind it.
# up: starts PostgreSQL 15 unless it runs, makes the stand-in's role, and starts the built stand-in
# unless its port already answers; down: stops what up started.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
bin="$here/bin/Release/net10.0"
pidfile="${TMPDIR:-/tmp}/rentroom-standin.pid"
pgmark="${TMPDIR:-/tmp}/rentroom-postgres.started"
port=$(sed -n 's/^ *Port *= *//p' "$here/standin.conf")

case "${1:-up}" in
  up)
    if ! pg_ctlcluster 15 main status >/dev/null 2>&1; then
      pg_ctlcluster 15 main start
      touch "$pgmark"
    fi
    runuser -u postgres -- psql -qc "DO \$\$BEGIN IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'standin') THEN CREATE ROLE standin LOGIN SUPERUSER PASSWORD 'standin'; END IF; END\$\$" >/dev/null
    if ! (exec 3<>"/dev/tcp/localhost/$port") 2>/dev/null; then
      [ -f "$bin/SqlServerStandIn.dll" ] || dotnet build "$here/SqlServerStandIn.csproj" -c Release -nologo -v q >/dev/null
      nohup dotnet "$bin/SqlServerStandIn.dll" >"${TMPDIR:-/tmp}/rentroom-standin.log" 2>&1 &
      echo $! >"$pidfile"
      for _ in $(seq 50); do (exec 3<>"/dev/tcp/localhost/$port") 2>/dev/null && break; sleep 0.2; done
    fi
    ;;
  down)
    [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
    rm -f "$pidfile"
    if [ -f "$pgmark" ]; then
      pg_ctlcluster 15 main stop
      rm -f "$pgmark"
    fi
    ;;
esac
