#!/bin/sh
# Starts the stand-in Quatavio server on a free port and the example Excel host, with the add-in's data source pointed at the server.
set -e
cd "$(dirname "$0")/../.."
for project in stubs/QuatavioServer/QuatavioServer.csproj examples/ExcelHost/ExcelHost.csproj; do
  out=$(dotnet build $project -nologo -v q) || { echo "$out"; exit 1; }
done
log=$(mktemp)
mono stubs/QuatavioServer/bin/Debug/net48/QuatavioServer.exe --port 0 >"$log" 2>&1 &
server=$!
trap 'kill $server' EXIT
until grep -q "listening on" "$log"; do sleep 0.2; done
url=$(grep -o "http://127.0.0.1:[0-9]*" "$log" | head -n 1)
echo "Quatavio stand-in at $url (requests logged in $log)"
# The add-in's settings live in LocalApplicationData/Dorrilia/ExcelAddIn (Mono: $XDG_DATA_HOME). A fresh folder gets an
# unencrypted settings file of the older format, which the add-in upgrades (features URL: $url/a/feature-access-control-service).
export XDG_DATA_HOME="$(mktemp -d)"
mkdir -p "$XDG_DATA_HOME/Dorrilia/ExcelAddIn/3.4"
cat >"$XDG_DATA_HOME/Dorrilia/ExcelAddIn/3.4/Settings.xml" <<EOF
<DorriliaExcelAddInSettings Encrypted="false">
  <DataSources Selected="Local">
    <DataSource Name="Local" QUATAVIO="$url" IsSSO="False" Auth="$url" Endpoint="/extensions/0/3/" />
  </DataSources>
</DorriliaExcelAddInSettings>
EOF
# The Excel stand-in is English; an English culture beside it gives the English connection.
LANG=en_US.UTF-8 MONO_IOMAP=all mono -O=-inline examples/ExcelHost/bin/Debug/net48/ExcelHost.exe
