#!/bin/bash
# Starts the program with its stand-ins: a pseudo-terminal pair (socat), the device stand-in on one end, the
# update server stand-in, then the program under Mono. The helpers stop when the program exits.
cd "$(dirname "$0")"
ROOT=$PWD
PROGRAM=src/bin/Debug/net48/Hmg4k.exe
STANDIN=stubs/DeviceStandIn/bin/Debug/net48/DeviceStandIn.exe

# Build when an output is missing or a source is newer than it.
if [ ! -f "$PROGRAM" ] || [ ! -f "$STANDIN" ] || [ -n "$(find src stubs -path '*/bin*' -prune -o -path '*/obj*' -prune -o \
    \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' \) -newer "$STANDIN" -print -quit)" ]; then
    echo "Building ..."
    LOG=$(mktemp)
    if ! { dotnet build stubs/DeviceStandIn/DeviceStandIn.csproj -nologo -v quiet && dotnet build src/Hmg4k.csproj -nologo -v quiet; } > "$LOG" 2>&1; then
        grep -E "error" "$LOG" | sort -u | head -40
        rm -f "$LOG"
        exit 1
    fi
    rm -f "$LOG"
fi
if [ ! -f stubs/ptyshim.so ] || [ stubs/ptyshim.c -nt stubs/ptyshim.so ]; then
    gcc -shared -fPIC -O2 -o stubs/ptyshim.so stubs/ptyshim.c -ldl || exit 1
fi

DIR=$(mktemp -d /tmp/hmg4k.XXXXXX)
PIDS=()
stop()
{
    for pid in "${PIDS[@]}"; do
        kill "$pid" 2> /dev/null
    done
    wait 2> /dev/null
    rm -rf "$DIR"
}
trap stop EXIT

socat pty,raw,echo=0,link="$DIR/hmg4k-pc" pty,raw,echo=0,link="$DIR/hmg4k-device" &
PIDS+=($!)
for i in $(seq 100); do
    [ -e "$DIR/hmg4k-pc" ] && [ -e "$DIR/hmg4k-device" ] && break
    sleep 0.05
done

MONO_IOMAP=all LD_PRELOAD="$ROOT/stubs/ptyshim.so" mono "$STANDIN" "$DIR/hmg4k-device" &
PIDS+=($!)

PORT=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 -m http.server --bind 127.0.0.1 "$PORT" --directory stubs/update-server > "$DIR/update-server.log" 2>&1 &
PIDS+=($!)

echo "Port name to enter in the connection settings: $DIR/hmg4k-pc"
echo "Update server: http://127.0.0.1:$PORT/Firmware/"
# The program runs in the home folder, so the files it saves by default (recordings) do not land in the checkout.
cd "$HOME"
HMG4K_PORT="$DIR/hmg4k-pc" HMG4K_UPDATE_URL="http://127.0.0.1:$PORT/Firmware/" MONO_IOMAP=all \
    LD_PRELOAD="$ROOT/stubs/ptyshim.so" mono "$ROOT/$PROGRAM" "$@"
