#!/usr/bin/env bash
# Gives the Amadeus hub stand-in an HTTPS certificate for localhost signed by a local CA, and puts
# that CA into Mono's certificate store (cert-sync), so that the connector's SignalR client under
# Mono accepts https://localhost:40544/nafhub. Run once per user (the user store); each checkout has a CA
# of its own name, so that the CAs of several checkouts are all trusted.
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/cert"
mkdir -p "$dir" && cd "$dir"
if [ ! -f localhost.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 3650 -subj "/CN=Pelvirio Hub stand-in CA $(openssl rand -hex 4)" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -keyout localhost.key -out localhost.csr -subj "/CN=localhost" 2>/dev/null
  printf "subjectAltName=DNS:localhost,IP:127.0.0.1\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n" > ext.cnf
  openssl x509 -req -in localhost.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out localhost.crt -days 3650 -extfile ext.cnf 2>/dev/null
fi
cert-sync --quiet --user ca.crt
