#!/usr/bin/env bash
# Starts the stand-in services of stubs/ (EseService, UFAgentMon), then the program; stops the
# services again when the program ends. Run after building: dotnet build src/BriroDor
cd "$(dirname "$0")/../src/BriroDor/bin/Debug/net48" || exit 1
export MONO_IOMAP=all
mono StandInService.exe EseService & ese=$!
mono StandInService.exe UFAgentMon & ufa=$!
trap 'kill $ese $ufa 2>/dev/null' EXIT
sleep 2
mono BriroDor.exe "$@"
