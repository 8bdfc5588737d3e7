#!/usr/bin/env bash
# Builds everything and runs every test under Mono and Xvfb, against the SQL Server stand-in over
# PostgreSQL and the QR service stand-in; exits non-zero when a build or a test fails.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RentRoom.sln -c Release -nologo -v q -clp:ErrorsOnly
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"

# The tests' database starts empty; the connection the program saved is forgotten before and after.
standin=stubs/SqlServerStandIn/service.sh
saved=/usr/share/RentRoom2026/ConnectDB.config
"$standin" up
stubs/QrService/service.sh up
runuser -u postgres -- psql -qc "DROP DATABASE IF EXISTS roomrentaldb_test WITH (FORCE)" >/dev/null
rm -f "$saved"
trap 'stubs/QrService/service.sh down; "$standin" down; rm -f "$saved"' EXIT

# Each run gets a home of its own, so the licence values the tests write to the registry start clean.
export HOME="$(mktemp -d)" MONO_IOMAP=all PATH="$PWD/stubs/explorer:$PATH" FONTCONFIG_FILE="$PWD/stubs/fonts/fonts.conf"
log="$HOME/tests.log"
status=0
timeout 900 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Release/net48/RentRoom.Tests.dll -parallel none 2>&1 | tee "$log" || status=$?
# The runner's summary as the plain closing line: N passed, N failed.
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -1 |
  awk -F'[:,] *' '{ printf "%d passed, %d failed, %d skipped\n", $2 - $4 - $6 - $8, $4 + $6, $8 }'
exit $status
