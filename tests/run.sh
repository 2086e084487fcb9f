#!/usr/bin/env bash
# The test command: builds every project of the solution, then runs the tests under Mono.
set -eu
cd "$(dirname "$0")/.."
dotnet build FirstcareImporter.sln
dotnet test tests/FirstcareImporter.Tests --no-build
