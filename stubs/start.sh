#!/usr/bin/env bash
# Starts stubs/StubServers in the background (HTTP 80, HTTPS 443, OCI/TLS 2209 on loopback), waits until it answers,
# and prints its pid. Run stubs/setup.sh first. Log: stubs/.run/StubServers.log.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p .run
if [ -f .run/pid ] && kill -0 "$(cat .run/pid)" 2>/dev/null; then cat .run/pid; exit 0; fi
# fd 9 (the caller's restart lock, if any) is closed for the server so that it does not hold the lock.
nohup dotnet StubServers/bin/Release/net10.0/StubServers.dll --data data --certs .certs > .run/StubServers.log 2>&1 9>&- &
echo $! > .run/pid
for _ in $(seq 1 60); do
    if curl -s -o /dev/null "https://$(grep -v '^\s*#' hosts.txt | awk 'NF {print $1; exit}')/"; then cat .run/pid; exit 0; fi
    kill -0 "$(cat .run/pid)" 2>/dev/null || { cat .run/StubServers.log >&2; exit 1; }
    sleep 0.5
done
echo "StubServers did not answer; see stubs/.run/StubServers.log" >&2
exit 1
