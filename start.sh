#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:5080 with the stand-ins it needs.
set -e
cd "$(dirname "$0")"
dotnet build NorlaRa.slnx
cd 001_NorlaRaControllers
exec dotnet run --no-build --urls http://127.0.0.1:5080
