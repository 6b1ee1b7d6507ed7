#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, then runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -c Release stubs/SqlServerStub/SqlServerStub.csproj -v q -nologo
dotnet build ErpKurulumArac.slnx -v q -nologo
T=tests/ErpKurulumArac.Tests/bin/Debug/net48
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* "$T/"
rm -f "$T/sonuc.xml"
# The runner sits beside the tests, so Application.StartupPath is the tests' folder.
# Now and then Mono's first XOpenDisplay fails ("Could not open display") though Xvfb is up; the run is then repeated.
for deneme in 1 2 3; do
  (cd "$T" && MONO_IOMAP=all timeout 1800 xvfb-run -a -s "-screen 0 1280x1024x24" mono xunit.console.exe ErpKurulumArac.Tests.dll -noappdomain -xml sonuc.xml "$@") 2>&1 | tee "$T/cikti.txt" || true
  grep -q "Could not open display" "$T/cikti.txt" || break
done
python3 - "$T/sonuc.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
p, f, s = int(a.get("passed")), int(a.get("failed")) + int(a.get("errors", "0")), int(a.get("skipped"))
print(f"{p} passed, {f} failed, {s} skipped")
sys.exit(1 if f or not p else 0)
PY
