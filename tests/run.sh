#!/bin/bash
# Builds the stub and tests its jobs under Xvfb, with stubs/main-program in place of the main program.
cd "$(dirname "$0")/.." || exit 1
dotnet build -nologo -v q || exit 1
tmp=$(mktemp -d)
Xvfb -displayfd 5 -screen 0 1024x768x24 5>"$tmp/display" >/dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb; rm -rf "$tmp"' EXIT
for _ in $(seq 100); do [ -s "$tmp/display" ] && break; sleep 0.1; done
export DISPLAY=:$(cat "$tmp/display") XDG_CONFIG_HOME="$tmp/config"
pass=0 fail=0

check() { # name, then the command that must succeed
    if "${@:2}"; then pass=$((pass + 1)); echo "ok: $1"; else fail=$((fail + 1)); echo "FAILED: $1"; cat "$tmp/out"; fi
}
stub() { # output, with the main program's, and the exit code into $tmp/out
    { timeout 60 mono bin/Debug/net48/Stub.exe "$@"; echo "exit: $?"; } 2>&1 | cat >"$tmp/out"
}
started() { # runs the stub, then checks the arguments that the main program printed
    stub "${@:2}"
    grep -qx 'Found EXE!' "$tmp/out" && grep -qx 'exit: 0' "$tmp/out" && [ "$(grep '^arg:' "$tmp/out")" = "$1" ]
}
answered_box() { # times "Found EXE!" is printed, then the arguments; answers the box, checks that nothing was started
    stub "${@:2}" &
    timeout 30 xdotool search --sync --onlyvisible --name . key --window %1 Return 2>/dev/null; local box=$?
    wait $!; [ $box = 0 ] && grep -qx 'exit: 0' "$tmp/out" && ! grep -q '^arg:' "$tmp/out" && [ "$(grep -c '^Found EXE!$' "$tmp/out")" = "$1" ]
}

check "missing main program: box, exit 0, nothing started" answered_box 0 /color:Red
exe=$(sed -n 's/^Looking for: //p' "$tmp/out")
mkdir -p "$(dirname "$exe")" && cp stubs/main-program "$exe"
check "main program started with the arguments quoted anew, in order" started 'arg: /color:Red
arg: /style:Flat
arg: /silent
arg: C:\My Folder
arg: D:\Other' /color:Red '/style:"Flat"' /silent 'C:\My Folder' '"D:\Other"'
check "malformed value: parsing error box, exit 0, nothing started" answered_box 1 '/color:"' /silent

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
