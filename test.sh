#!/usr/bin/env bash
# Builds and starts the site in the background (run.sh), runs the tests against it, then stops what it started.
set -uo pipefail
cd "$(dirname "$0")"
./run.sh >run.log 2>&1 &
RUN_PID=$!
trap 'kill $RUN_PID 2>/dev/null; wait $RUN_PID' EXIT

until curl -sf -o /dev/null http://127.0.0.1:${WEB_PORT:-8080}/Portal.aspx; do
    if ! kill -0 $RUN_PID 2>/dev/null; then
        cat run.log
        exit 1
    fi
    sleep 2
done

dotnet test tests/OtherApply.Tests
