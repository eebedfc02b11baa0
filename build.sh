#!/usr/bin/env bash
# build.sh test  : build every project and run every test (under Xvfb)
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
case "${1:-test}" in
  test)
    dotnet build MV.slnx -c Release -nologo -v q
    # one test project at a time: the app's and the web's tests both use 127.0.0.1:5557;
    # two screens (Xinerama) for the viewer's full-screen player on the second screen
    xvfb-run -a -s "+xinerama -screen 0 1280x1024x24 -screen 1 1280x1024x24" dotnet test MV.slnx -c Release --no-build -nologo -m:1
    ;;
  *) echo "usage: build.sh test"; exit 2 ;;
esac
