#!/usr/bin/env bash
# Starts the app (Example/) with the API stand-in on 127.0.0.1:${PORT:-5080}, in the working
# folder .run/, which keeps the database, the downloaded files and the API data between starts;
# they are copied in only when not there yet. Arguments go to the host (--vr).
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-5080}
dotnet build "$here/Example" -nologo -v q >/dev/null
dotnet build "$here/stubs/ApiServer" -nologo -v q >/dev/null
work="$here/.run"
mkdir -p "$work/Assets/StreamingAssets"
[ -d "$work/data" ] || cp -r "$here/stubs/ApiServer/data" "$work/data"
[ -f "$work/Assets/StreamingAssets/kunkun.db" ] || cp "$here/Assets/StreamingAssets/kunkun.db" "$work/Assets/StreamingAssets/"
dotnet "$here/stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll" "$port" "$work/data" >/dev/null &
server=$!
trap "kill $server" EXIT
until (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
cd "$work"
WWW_URL_MAP="https://app360.example=http://127.0.0.1:$port;http://www.sandbox.example=http://127.0.0.1:$port" \
  dotnet "$here/Example/bin/Debug/net10.0/Example.dll" "$@"
