#!/usr/bin/env python3
# Stand-in for the add-on update server and the SQL Server setup download (both unreachable here).
# Serves on 127.0.0.1 only: the tool list (GET /api/ApiMobil/GetAppList, List<ErpFile> JSON), a
# tool's link (GET /api/ApiMobil/GetApp?app=X.rar), a tool's archive (GET .../Download?file=X.rar,
# a zip that SharpCompress reads, holding the stand-in tool arac.cs compiled with mcs under the
# tool's exe name) and any setup under /download/...exe (a small text file).
# The program reaches it through the GuncellemeSunucusu setting of ErpKurulumArac.exe.config.
# Usage: python3 sunucu.py --port 14331
import argparse, datetime, io, json, os, subprocess, tempfile, zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

# Archive name -> exe name, as the program's tool list has them. The program's own archive
# (ErpKurulumArac.rar) is left out so that an update never overwrites the running program.
ARACLAR = {"ErpImport.rar": "ErpImport.exe", "ErpFisImport.rar": "ErpFisImport.exe",
           "DepoSevk.rar": "DepoSevk.exe", "MobilEtiketBas.rar": "MobilEtiketBas.msi",
           "ErpSubeRapor.rar": "ErpSubeRapor.exe", "Erp12MuhasebeConnector.rar": "Erp12MuhasebeConnector.exe",
           "ERP12MobileKur.rar": "ERP12MobileKur.exe", "Erp12ETicaret.rar": "ErpETicaretEntegre.exe",
           "ErpServis.rar": "ErpServis.exe"}
LINK = "http://mirror.updates.example/api/ApiMobil/Download?file="

a = argparse.ArgumentParser()
a.add_argument("--port", type=int, default=14331)
port = a.parse_args().port
ARAC = os.path.join(tempfile.mkdtemp(prefix="updatestub-"), "arac.exe")
subprocess.run(["mcs", "-nologo", "-out:" + ARAC, os.path.join(os.path.dirname(os.path.abspath(__file__)), "arac.cs")], check=True)
TARIH = datetime.datetime.fromtimestamp(os.path.getmtime(ARAC)).strftime("%Y-%m-%dT%H:%M:%S")


def arsiv(exe):
    b = io.BytesIO()
    with zipfile.ZipFile(b, "w", zipfile.ZIP_DEFLATED) as z:
        z.write(ARAC, exe)
    return b.getvalue()


class Isleyici(BaseHTTPRequestHandler):
    def do_GET(self):
        u = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(u.query).items()}
        yol = u.path.lower()
        if yol == "/api/apimobil/getapplist":
            self.gonder(json.dumps([{"Tarih": TARIH, "DosyaAdi": k, "Versiyon": "1.0.0", "Link": LINK + k} for k in ARACLAR]).encode())
        elif yol == "/api/apimobil/getapp" and q.get("app") in ARACLAR:
            self.gonder(json.dumps(LINK + q["app"]).encode())
        elif yol == "/api/apimobil/download" and q.get("file") in ARACLAR:
            self.gonder(arsiv(ARACLAR[q["file"]]), "application/octet-stream")
        elif yol.startswith("/download/") and yol.endswith(".exe"):
            self.gonder(("SQL Server setup stand-in: " + os.path.basename(u.path) + "\n").encode(), "application/octet-stream")
        else:
            self.send_error(404)

    def log_message(self, *a):
        pass

    def gonder(self, veri, tip="application/json"):
        self.send_response(200)
        self.send_header("Content-Type", tip)
        self.send_header("Content-Length", str(len(veri)))
        self.end_headers()
        self.wfile.write(veri)


ThreadingHTTPServer(("127.0.0.1", port), Isleyici).serve_forever()
