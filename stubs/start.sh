#!/usr/bin/env bash
# The program's start command: makes the registry keys Mono lacks, puts the stand-ins (such as
# shutdown.exe) first on PATH and runs the built App.exe under Mono (under Xvfb if no display).
set -u
stubs="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
app="$stubs/../src/bin/Debug/net48/App.exe"

bash "$stubs/registry.sh"
export PATH="$stubs:$PATH"
export MONO_IOMAP=all

if [ ! -f "$app" ]; then
    echo "start.sh: $app not found; build src/App.csproj first." >&2
    exit 1
fi

if [ -z "${DISPLAY:-}" ]; then
    exec xvfb-run -a mono "$app" "$@"
else
    exec mono "$app" "$@"
fi
