#!/usr/bin/env bash
# Builds everything and runs every test under Mono and Xvfb, one at a time, against a fresh
# registry folder; ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build RalvedorGrant.slnx -c Release -nologo -v q || exit 1
work=$(mktemp -d)
export MONO_REGISTRY_PATH="$work/registry"
runner="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
(cd "$work" && xvfb-run -a mono "$runner" "$OLDPWD/tests/RalvedorGrant.Tests/bin/Release/net48/RalvedorGrant.Tests.dll" \
  -parallel none -noshadow -xml "$work/results.xml")
line=$(grep -m1 -o '<assembly [^>]*>' "$work/results.xml" 2>/dev/null)
passed=$(echo "$line" | sed -n 's/.* passed="\([0-9]*\)".*/\1/p')
failed=$(echo "$line" | sed -n 's/.* failed="\([0-9]*\)".*/\1/p')
errors=$(echo "$line" | sed -n 's/.* errors="\([0-9]*\)".*/\1/p')
failed=$(( ${failed:-1} + ${errors:-0} ))
echo "${passed:-0} passed, $failed failed"
[ "$failed" -eq 0 ]
