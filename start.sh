#!/usr/bin/env bash
# Starts the app (Example/) with the API stand-in on 127.0.0.1:${PORT:-5080}, in a fresh working
# folder that holds copies of the database and the API data. Arguments go to the host (--vr).
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-5080}
dotnet build "$here/Example" -nologo -v q >/dev/null
dotnet build "$here/stubs/ApiServer" -nologo -v q >/dev/null
work=$(mktemp -d)
cp -r "$here/stubs/ApiServer/data" "$work/data"
mkdir -p "$work/Assets/StreamingAssets"
cp "$here/Assets/StreamingAssets/kunkun.db" "$work/Assets/StreamingAssets/"
dotnet "$here/stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll" "$port" "$work/data" >/dev/null &
server=$!
trap "kill $server" EXIT
until (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
cd "$work"
WWW_URL_MAP="https://app360.example=http://127.0.0.1:$port;http://www.sandbox.example=http://127.0.0.1:$port" \
  dotnet "$here/Example/bin/Debug/net10.0/Example.dll" "$@"
