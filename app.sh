#!/usr/bin/env bash
# app.sh [RUNDIR] : build the desktop app, lay out its run-time folder RUNDIR (default run/ at the repo root, the
#                   folder web.sh puts the site under as RUNDIR/web): MV Multiviewr.exe with its dlls, config/ (the
#                   shipped files where absent), Log/, layouts/, web/App_Data/; then start it on the X display
#                   $DISPLAY with MONO_IOMAP=all. APP_NOBUILD=1 skips the build, APP_NORUN=1 the start.
set -euo pipefail
cd "$(dirname "$0")"
run=${1:-run}
[ "${APP_NOBUILD:-}" = 1 ] || dotnet build 003_gstreamer15/gstreamer15.csproj -c Release -nologo -v q
out=003_gstreamer15/bin/Release/net48
mkdir -p "$run/config" "$run/Log" "$run/layouts" "$run/web/App_Data"
cp "$out"/*.exe "$out"/*.dll "$out"/*.config "$run/"
cp -n "$out"/config/* "$run/config/"
[ "${APP_NORUN:-}" = 1 ] && exit 0
cd "$run"
MONO_IOMAP=all exec mono "MV Multiviewr.exe"
