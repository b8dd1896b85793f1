#!/usr/bin/env bash
# Builds every part and runs all tests under Mono (windows need DISPLAY, e.g. from Xvfb).
set -e
cd "$(dirname "$0")"
dotnet build Enterprise.slnx -nologo -v quiet
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mono "$runner" build/Tests/Tests.dll build/Landalor003.Tests/Landalor003.Tests.dll -noshadow -xml build/test-results.xml
