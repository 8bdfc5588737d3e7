#!/usr/bin/env bash
# Builds and starts the program under Mono (under Xvfb when there is no display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build 003_RentRoomVs202601/RentRoomVs2026_01.csproj -c Release -nologo -v q >/dev/null
export MONO_IOMAP=all
app=003_RentRoomVs202601/bin/Release/net48/RentRoomVs2026_01.exe
if [ -n "${DISPLAY:-}" ]; then
  exec mono "$app"
else
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$app"
fi
