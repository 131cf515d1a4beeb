#!/bin/bash
# Starts one program under Mono from its output folder: ./start.sh RunnerConnect|DiscoveryBikeTcp|DiscoveryTreadmillTCP
# A copy of mono-sgen beside the exe makes MainModule name that folder, where the program keeps its files.
set -e
cd "$(dirname "$0")"
case "$1" in
  RunnerConnect) project=004_RunnerConnect ;;
  DiscoveryBikeTcp) project=001_DiscoveryBikeTcp ;;
  DiscoveryTreadmillTCP) project=002_Norrozo ;;
  *) echo "usage: $0 RunnerConnect|DiscoveryBikeTcp|DiscoveryTreadmillTCP"; exit 2 ;;
esac
dotnet build "$project" -v q -nologo
out="$project/bin/Debug/net48"
mono=$(readlink -f "$(command -v mono-sgen)")
cmp -s "$mono" "$out/mono-sgen" || cp "$mono" "$out/mono-sgen"
cd "$out"
LANG=it_IT.UTF-8 MONO_IOMAP=all exec ./mono-sgen "$1.exe" "${@:2}"
