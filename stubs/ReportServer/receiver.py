#!/usr/bin/env python3
# Stand-in for the support server that receives system reports: stores the body of each POST in the
# given folder and answers 200. Usage: receiver.py PORT FOLDER (listens on 127.0.0.1 only).
import http.server
import os
import sys
import uuid

port, folder = int(sys.argv[1]), sys.argv[2]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        with open(os.path.join(folder, uuid.uuid4().hex + ".report"), "wb") as report:
            report.write(body)
        self.send_response(200)
        self.end_headers()

    def log_message(self, *args):
        pass


http.server.HTTPServer(("127.0.0.1", port), Handler).serve_forever()
