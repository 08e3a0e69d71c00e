#!/bin/bash
# Builds everything and runs all tests under Mono inside a virtual X server.
# The last line of the output is always "N passed, N failed".
cd "$(dirname "$0")"
ROOT=$PWD
LOG=$(mktemp)
trap 'rm -f "$LOG"' EXIT

summary()
{
    echo "$1 passed, $2 failed"
    exit "$3"
}

if ! dotnet build tests/Hmg4k.Tests.csproj -nologo -v quiet > "$LOG" 2>&1; then
    grep -E "error" "$LOG" | sort -u | head -40
    echo "Build failed."
    summary 0 0 1
fi
if [ ! -f stubs/ptyshim.so ] || [ stubs/ptyshim.c -nt stubs/ptyshim.so ]; then
    gcc -shared -fPIC -O2 -o stubs/ptyshim.so stubs/ptyshim.c -ldl || summary 0 0 1
fi

OUT=tests/bin/Debug/net48
RUNNER=$OUT/xunit.console.exe
[ -f "$RUNNER" ] || RUNNER=$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

xvfb-run -a env MONO_IOMAP=all LD_PRELOAD="$ROOT/stubs/ptyshim.so" \
    mono "$RUNNER" "$OUT/Hmg4k.Tests.dll" "$@" 2>&1 | tee "$LOG"
RC=${PIPESTATUS[0]}

# The runner's totals: "Total: T, Errors: E, Failed: F, Skipped: S, ..."
TOTALS=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$LOG" | tail -1)
if [ -z "$TOTALS" ]; then
    echo "The test runner gave no totals."
    summary 0 0 1
fi
TOTAL=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<< "$TOTALS")
ERRORS=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<< "$TOTALS")
FAILED=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<< "$TOTALS")
SKIPPED=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<< "$TOTALS")
FAILED=$((FAILED + ERRORS))
PASSED=$((TOTAL - FAILED - SKIPPED))
[ "$RC" -eq 0 ] && [ "$FAILED" -eq 0 ] && summary "$PASSED" "$FAILED" 0
summary "$PASSED" "$FAILED" 1
