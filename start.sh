#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:5080 with the stand-ins it needs; Ctrl+C stops them all.
# Mail goes to Debian's python3-aiosmtpd on 127.0.0.1:2525, which prints each mail.
set -e
cd "$(dirname "$0")"
dotnet build NorlaRa.slnx
trap 'kill 0' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --port 14330 Database/*.sql &
dotnet stubs/PaymentGateway/bin/Debug/net10.0/PaymentGateway.dll --urls http://127.0.0.1:5081 &
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 &
sleep 2
cd NorlaRa
dotnet run --no-build --urls http://127.0.0.1:5080
