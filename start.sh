#!/usr/bin/env bash
# Starts the program under Mono (in Xvfb when there is no display) with the stand-ins from stubs/:
# the SQL Server stand-in on 127.0.0.1:14330 with its data in run/data, the ERP and POS config
# files of stubs/seed beside the exe, the update-server stand-in on 127.0.0.1:14331 (the port of
# the GuncellemeSunucusu setting in App.config) and the schtasks stand-in first on PATH, recording
# its tasks in run/gorevler.txt.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -c Release stubs/SqlServerStub/SqlServerStub.csproj -v q -nologo >/dev/null
dotnet build 001_ErpKurulumArac/ErpKurulumArac.csproj -v q -nologo >/dev/null
B=001_ErpKurulumArac/bin/Debug/net48
mkdir -p run/data
LC_ALL=C bash -c 'cat stubs/seed/*.sql' > run/seed.sql
cp stubs/seed/ERP12.exe.config stubs/seed/P_POS.exe.Config "$B/"
# Model files for a new database (Bağlantı > Yeni Veritabanı): the stand-in's attach makes a catalog
# from the seed when the model is not an SQLite file, so empty files serve.
mkdir -p "$B/data/bos"
touch "$B/data/bos/ERP12.mdf" "$B/data/bos/ERP12_0.ldf"
dotnet stubs/SqlServerStub/bin/Release/net10.0/SqlServerStub.dll --port 14330 --data run/data --seed run/seed.sql &
STUB=$!
python3 stubs/UpdateServer/sunucu.py --port 14331 &
GUNCELLEME=$!
trap 'kill $STUB $GUNCELLEME 2>/dev/null' EXIT
export PATH="$PWD/stubs/schtasks:$PATH" SCHTASKS_KAYIT="$PWD/run/gorevler.txt"
cd "$B"
if [ -n "${DISPLAY:-}" ]; then
  MONO_IOMAP=all mono ErpKurulumArac.exe
else
  MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" mono ErpKurulumArac.exe
fi
