#!/usr/bin/env bash
# Starts TalraDex on this machine (as root): installs what it needs, starts the stand-in servers, puts the area and
# phrase databases in the program-data folder (/usr/share/TalraDex under Mono) and runs the program, under Xvfb when
# no display is set. Arguments are passed on, e.g. --demodevice.
set -euo pipefail
cd "$(dirname "$0")/.."
bash .ci/setup
bash stubs/setup.sh
dotnet build BackEnd.slnx -nologo -v q -clp:ErrorsOnly
bash stubs/start.sh >/dev/null
out=TalraDex/bin/Debug
mkdir -p /usr/share/TalraDex && cp "$out"/Areas.db "$out"/Languages.db /usr/share/TalraDex/
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then exec mono "$out/TalraDex.exe" "$@"; fi
exec xvfb-run -a -s "-screen 0 1280x800x24" mono "$out/TalraDex.exe" "$@"
