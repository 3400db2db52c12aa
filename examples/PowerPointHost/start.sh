#!/bin/sh
# Starts the stand-in Quatavio server on a free port and the example PowerPoint host, with the add-in's data source pointed at the server.
set -e
cd "$(dirname "$0")/../.."
dotnet build stubs/QuatavioServer/QuatavioServer.csproj -nologo -v q -clp:NoSummary
dotnet build examples/PowerPointHost/PowerPointHost.csproj -nologo -v q -clp:NoSummary
log=$(mktemp)
mono stubs/QuatavioServer/bin/Debug/net48/QuatavioServer.exe --port 0 >"$log" 2>&1 &
server=$!
trap 'kill $server' EXIT
until grep -q "listening on" "$log"; do sleep 0.2; done
url=$(grep -o "http://127.0.0.1:[0-9]*" "$log" | head -n 1)
echo "Quatavio stand-in at $url (requests logged in $log)"
# Settings: LocalApplicationData/Dorrilia/PowerPointAddin (Mono: $XDG_DATA_HOME), older unencrypted format (see examples/ExcelHost/start.sh).
export XDG_DATA_HOME="$(mktemp -d)"
mkdir -p "$XDG_DATA_HOME/Dorrilia/PowerPointAddin/3.4"
cat >"$XDG_DATA_HOME/Dorrilia/PowerPointAddin/3.4/Settings.xml" <<XML
<DorriliaExcelAddInSettings Encrypted="false">
  <DataSources Selected="Local">
    <DataSource Name="Local" QUATAVIO="$url" IsSSO="False" Auth="$url" Endpoint="/extensions/0/3/" />
  </DataSources>
</DorriliaExcelAddInSettings>
XML
MONO_IOMAP=all mono -O=-inline examples/PowerPointHost/bin/Debug/net48/PowerPointHost.exe "$@"
