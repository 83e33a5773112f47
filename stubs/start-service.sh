#!/bin/sh
# Starts a service under mono-service with the stand-ins: builds stubs/winapi and the service (the
# build lays Services.dll.config, the dllmap to the stand-in, beside Services.dll), then runs it in
# the foreground. Usage: MONO_REGISTRY_PATH=<folder> stubs/start-service.sh SydeFen|DranoTo
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
name=$1
project="$root/$name"
: "${MONO_REGISTRY_PATH:?set MONO_REGISTRY_PATH to the registry folder}"
gcc -shared -fPIC -o "$root/stubs/winapi/libwinapi.so" "$root/stubs/winapi/winapi.c"
dotnet build "$project/$name.csproj" -c Release -o "$root/out/$name" >/dev/null
export MONO_REGISTRY_PATH
exec mono-service -l:"/tmp/$name.lock" -d:"$root/out/$name" --debug "$root/out/$name/$name.exe"
