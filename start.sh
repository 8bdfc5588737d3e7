#!/usr/bin/env bash
# Builds and starts the program under Mono (under Xvfb when there is no display), with the SQL
# Server stand-in over PostgreSQL and the QR service stand-in running for as long as the program
# does.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RentRoom.sln -c Release -nologo -v q >/dev/null
stubs/SqlServerStandIn/service.sh up
stubs/QrService/service.sh up
trap 'stubs/QrService/service.sh down; stubs/SqlServerStandIn/service.sh down' EXIT
export MONO_IOMAP=all PATH="$PWD/stubs/explorer:$PATH" FONTCONFIG_FILE="$PWD/stubs/fonts/fonts.conf"
app=RentRoomVs2026_01/bin/Release/net48/RentRoomVs2026_01.exe
if [ -n "${DISPLAY:-}" ]; then
  mono "$app"
else
  xvfb-run -a -s "-screen 0 1280x1024x24" mono "$app"
fi
