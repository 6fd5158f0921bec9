#!/usr/bin/env bash
# Starts the Telleren bench on this machine (as root): installs what it needs, starts the stand-in servers (for add-ins
# that talk to one) and runs the program, under Xvfb when no display is set. The area database and the branding files
# sit beside the exe; the Mock CRM add-in is listed, and any add-in assembly can be browsed to.
set -euo pipefail
cd "$(dirname "$0")/.."
bash .ci/setup
bash stubs/setup.sh
dotnet build BackEnd.slnx -nologo -v q -clp:ErrorsOnly
bash stubs/start.sh >/dev/null
out=CrmAddins.Telleren/bin/Debug
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then exec mono "$out/CrmAddins.Telleren.exe" "$@"; fi
exec xvfb-run -a -s "-screen 0 1280x800x24" mono "$out/CrmAddins.Telleren.exe" "$@"
