#!/usr/bin/env python3
"""Stand-in for Zenith's licence, report and update server, for tests and trying the program on 127.0.0.1.

  python3 stubs/zenith_server.py --port 8750 --reports reports.jsonl --updates ./installers [--broadcast "id|text|url"]

Zenith finds it through the first line of server.txt in its data folder: http://127.0.0.1:8750/
  POST /license   refuses every key: {"valid": false, "message": ..., "plan": "Free Basic license", "broadcast": ...}
  POST /report    the live report; POST /install  an installation. Every POST body is appended to the reports file,
                  one JSON line {"kind", "received", "body"} each (the cloud report comes with POST /license).
  GET  /update    the newest installer (*.exe, *.msi) in the updates folder, its version read from the file name:
                  {"version", "file", "url", "sha256", "size", "notes"}; {"version": ""} when the folder has none.
  GET  /download/<file>  that installer.
With --port 0 it takes a free port. It prints "listening on http://127.0.0.1:<port>/" once ready.
"""
import argparse, hashlib, json, os, re, threading, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlparse

REFUSAL = "This licence key is not recognised by the licence server."


def newest_installer(folder):
    best = None
    for name in os.listdir(folder) if folder and os.path.isdir(folder) else []:
        match = re.search(r"(\d+(?:\.\d+){1,3})\.(exe|msi)$", name, re.I)
        if match:
            version = tuple(int(p) for p in match.group(1).split("."))
            if best is None or version > best[0]:
                best = (version, name, match.group(1))
    return best


class Handler(BaseHTTPRequestHandler):
    def send_json(self, data, status=200):
        body = json.dumps(data).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        kind = urlparse(self.path).path.strip("/")
        if kind not in ("license", "report", "install"):
            return self.send_json({"error": "not found"}, 404)
        raw = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            body = json.loads(raw.decode("utf-8") or "null")
        except ValueError:
            return self.send_json({"error": "body is not JSON"}, 400)
        with self.server.lock, open(self.server.reports, "a", encoding="utf-8") as out:
            out.write(json.dumps({"kind": kind, "received": time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime()), "body": body}) + "\n")
        if kind != "license":
            return self.send_json({"ok": True})
        answer = {"valid": False, "message": REFUSAL, "plan": "Free Basic license"}
        if self.server.broadcast:
            answer["broadcast"] = self.server.broadcast
        self.send_json(answer)

    def do_GET(self):
        path = urlparse(self.path).path
        folder = self.server.updates
        if path == "/update":
            best = newest_installer(folder)
            if best is None:
                return self.send_json({"version": ""})
            file = os.path.join(folder, best[1])
            with open(file, "rb") as f:
                digest = hashlib.sha256(f.read()).hexdigest()
            notes = os.path.join(folder, best[1] + ".txt")
            return self.send_json({"version": best[2], "file": best[1], "url": "download/" + best[1], "sha256": digest,
                                   "size": os.path.getsize(file),
                                   "notes": open(notes, encoding="utf-8").read().strip() if os.path.isfile(notes) else ""})
        if path.startswith("/download/") and folder:
            file = os.path.join(folder, os.path.basename(unquote(path[len("/download/"):])))
            if os.path.isfile(file):
                with open(file, "rb") as f:
                    data = f.read()
                self.send_response(200)
                self.send_header("Content-Type", "application/octet-stream")
                self.send_header("Content-Length", str(len(data)))
                self.end_headers()
                return self.wfile.write(data)
        self.send_json({"error": "not found"}, 404)

    def log_message(self, format, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description="Zenith licence/report/update server stand-in (127.0.0.1 only).")
    parser.add_argument("--port", type=int, default=8750)
    parser.add_argument("--reports", default="reports.jsonl", help="file the received reports are appended to")
    parser.add_argument("--updates", default="", help="folder whose newest installer is offered")
    parser.add_argument("--broadcast", default="", help='"id|text|url" sent back with each licence answer')
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.lock = threading.Lock()
    server.reports = args.reports
    server.updates = args.updates
    parts = args.broadcast.split("|") + ["", ""] if args.broadcast else None
    server.broadcast = {"id": parts[0], "text": parts[1], "url": parts[2]} if parts else None
    print("listening on http://127.0.0.1:%d/" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
