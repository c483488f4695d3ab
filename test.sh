#!/bin/bash
# Installs what is missing, starts the site on a fresh database and runs the tests against it over HTTP.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v nginx >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete nginx mono-fastcgi-server4 postgresql >/dev/null
fi
RESET=1 ./start.sh
set +e
dotnet test tests -nologo 2>&1 | tee /tmp/backoffice/tests.log
status=${PIPESTATUS[0]}
line=$(grep -E "Failed: +[0-9]+, Passed: +[0-9]+" /tmp/backoffice/tests.log | tail -1)
echo "$(echo "$line" | sed -E 's/.*Passed: +([0-9]+).*/\1/') passed, $(echo "$line" | sed -E 's/.*Failed: +([0-9]+).*/\1/') failed"
exit $status
