#!/usr/bin/env bash
# Installs what is missing (Mono, libsqlite3, gcc), restores and builds Security.sln,
# then runs every test project under Mono with xunit.console and prints the totals.
set -u
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v gcc >/dev/null 2>&1 || need+=(gcc)
ldconfig -p 2>/dev/null | grep -q 'libsqlite3\.so\.0' || need+=(libsqlite3-0)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null || exit 1
fi
export MONO_IOMAP=all

# the password vault stand-in, copied beside PasswordVaultAPI.dll by its project
gcc -shared -fPIC -O2 -o stubs/pwvault/libpwvault.so stubs/pwvault/pwvault.c || exit 1

dotnet build Security.sln -c Release -nologo -v q || exit 1

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
passed=0; failed=0; rc=0
for dll in tests/*/bin/Release/net48/*.Tests.dll; do
    [ -e "$dll" ] || continue
    out=$(cd "$(dirname "$dll")" && mono "$runner" "$(basename "$dll")" -noshadow 2>&1)
    code=$?
    echo "$out" | grep -vE '^\s*$' | grep -E 'FAIL|Total:|Exception|Assert|at ' | head -60
    totals=$(echo "$out" | grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' | tail -1)
    if [ -z "$totals" ]; then
        echo "no totals from $dll"; rc=1; continue
    fi
    read -r total errors fail skipped <<<"$(echo "$totals" | grep -oE '[0-9]+' | tr '\n' ' ')"
    passed=$((passed + total - fail - skipped))
    failed=$((failed + fail + errors))
    [ $code -eq 0 ] || rc=1
done
echo "$passed passed, $failed failed"
[ $failed -eq 0 ] && [ $rc -eq 0 ]
