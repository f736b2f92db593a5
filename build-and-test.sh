#!/usr/bin/env bash
# Builds everything (the library, the program, the stand-ins in stubs/, the tests) and runs the
# tests under Mono and Xvfb. Prints "N passed, N failed" last.
set -eu
cd "$(dirname "$0")"
dotnet build Nanoflash3.slnx -c Debug -nologo -v q
for out in bin bin/tests; do
  gcc -shared -fPIC -O2 -o $out/libiphlpapi.so stubs/Iphlpapi/iphlpapi.c
  gcc -shared -fPIC -O2 -o $out/libmodemlines.so stubs/ModemLines/modemlines.c -ldl
  chmod +x $out/pd4cmd_extern.exe # Mono starts a program from the working directory only when it is executable
done
XUNIT=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
cd bin/tests
rm -f ../test-results.xml
set +e
LD_PRELOAD=$PWD/libmodemlines.so xvfb-run -a mono "$XUNIT" Nanoflash3.Tests.dll -noshadow -noappdomain -xml ../test-results.xml
rc=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("../test-results.xml").getroot().find("assembly")
print("%s passed, %s failed" % (a.get("passed"), int(a.get("failed")) + int(a.get("errors", 0))))
PY
exit $rc
