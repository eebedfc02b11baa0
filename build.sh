#!/usr/bin/env bash
# build.sh test  : build every project and run every test (under Xvfb)
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
case "${1:-test}" in
  test)
    dotnet build MV.slnx -c Release -nologo -v q
    xvfb-run -a dotnet test MV.slnx -c Release --no-build -nologo
    ;;
  *) echo "usage: build.sh test"; exit 2 ;;
esac
