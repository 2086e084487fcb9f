#!/usr/bin/env bash
# The test command: builds every project of the solution, starts moto_server (S3) and the ZenraVel service
# stand-in on 127.0.0.1, runs the tests under Mono against them, and stops both by process id whatever the outcome.
set -eu
cd "$(dirname "$0")/.."
S3_PORT=${S3_PORT:-5055}
SERVICE_PORT=${SERVICE_PORT:-5080}
export AWS_ENDPOINT_URL_S3=http://127.0.0.1:$S3_PORT
export AWS_ACCESS_KEY_ID=testing AWS_SECRET_ACCESS_KEY=testing AWS_DEFAULT_REGION=ap-northeast-1
export URL_ZENRAVEL_ROOT=http://127.0.0.1:$SERVICE_PORT

dotnet build FirstcareImporter.sln

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
moto_server -H 127.0.0.1 -p "$S3_PORT" > /tmp/firstcare-moto.log 2>&1 &
pids+=($!)
wait_for() { for _ in $(seq 60); do curl -s -o /dev/null "$1" && return 0; sleep 1; done; echo "no answer at $1" >&2; exit 1; }
wait_for "$AWS_ENDPOINT_URL_S3"
dotnet stubs/ZenraVelService/bin/Debug/net10.0/ZenraVelService.dll --urls "$URL_ZENRAVEL_ROOT" \
  --contentRoot "$PWD/stubs/ZenraVelService" > /tmp/firstcare-service.log 2>&1 &
pids+=($!)
wait_for "$URL_ZENRAVEL_ROOT"

dotnet test tests/FirstcareImporter.Tests --no-build
