#!/usr/bin/env bash
# Does the device's part: /Application is the game's read-only data, /Documents its writable folder.
# ./run.sh test  builds and runs the tests;  ./run.sh  starts the game.
set -e
root="$(cd "$(dirname "$0")" && pwd)"
SUDO=""; [ "$(id -u)" -eq 0 ] || SUDO="sudo"
$SUDO ln -sfn "$root/src/Application" /Application
$SUDO mkdir -p /Documents
$SUDO chmod a+rwx /Documents
if [ "$1" = "test" ]; then
  exec dotnet test "$root/tests/Trader.Tests/Trader.Tests.csproj"
fi
exec dotnet run --project "$root/src"
