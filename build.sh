#!/usr/bin/env bash
# One command for a clean checkout: installs what is missing, builds the solution, runs the tests.
#   ./build.sh          install + build + test
#   ./build.sh build    install + build only
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v xvfb-run >/dev/null 2>&1 || need+=(xvfb)
command -v wkhtmltopdf >/dev/null 2>&1 || need+=(wkhtmltopdf)
command -v pdftotext >/dev/null 2>&1 || need+=(poppler-utils)
command -v openssl >/dev/null 2>&1 || need+=(openssl)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}"
fi

export MONO_IOMAP=all
dotnet build Pelvirio.sln -nologo -v q
# The Amadeus hub stand-in's localhost certificate, its CA put into Mono's store
stubs/AmadeusHub/make-cert.sh
if [ "${1:-test}" = "test" ]; then
  xvfb-run -a dotnet test Pelvirio.sln --no-build -nologo
fi
