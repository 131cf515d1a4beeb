#!/bin/bash
# Builds every project and runs every test project under Mono, each from its own output folder
# through a copy of mono-sgen (see README: the programs keep their files beside MainModule).
set -u
cd "$(dirname "$0")"
dotnet build RunnerConnect.sln -v q -nologo || exit 1
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe)
mono=$(readlink -f "$(command -v mono-sgen)")
status=0 passed=0 failed=0
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  dir=$(dirname "$dll")
  cmp -s "$mono" "$dir/mono-sgen" || cp "$mono" "$dir/mono-sgen"
  # No app domain: the summary is printed before anything is torn down.
  out=$(cd "$dir" && LANG=it_IT.UTF-8 MONO_IOMAP=all xvfb-run -a ./mono-sgen "$runner" "$(basename "$dll")" -noshadow -appdomains denied 2>&1)
  rc=$?
  echo "$out"
  total=$(echo "$out" | sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' | tail -1)
  # No summary: the runner failed or crashed before the results.
  [ -z "$total" ] && { status=1; failed=$((failed + 1)); continue; }
  set -- $total
  bad=$(($2 + $3))
  # Once the summary is printed, it decides: Mono may still abort at exit (libgdiplus).
  [ $bad -ne 0 ] && status=1
  [ $rc -ne 0 ] && [ $bad -eq 0 ] && echo "exit code $rc after every test had passed: not counted"
  passed=$((passed + $1 - bad)); failed=$((failed + bad))
done
echo "tests: $passed passed, $failed failed"
exit $status
