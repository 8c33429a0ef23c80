#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:5080 with the stand-ins it needs; Ctrl+C stops them all.
set -e
cd "$(dirname "$0")"
dotnet build NorlaRa.slnx
trap 'kill 0' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --port 14330 Database/*.sql &
sleep 2
cd 001_NorlaRaControllers
dotnet run --no-build --urls http://127.0.0.1:5080
