# Stand-in for the SMS provider's HTTP endpoint that DAccess2.send_sms calls: records each message and answers with a new message id.
# Usage: python3 gateway.py PORT RECORD_FILE
# GET /sms?user=<account>&password=<password>&sender=<sender id>&mobile=<numbers, comma separated>&message=<text>
# appends one JSON line {account, number, text, id} per number to RECORD_FILE and answers with the message id.
import json
import sys
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

port = int(sys.argv[1])
record_file = sys.argv[2]
lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        query = parse_qs(urlparse(self.path).query)
        account = query.get("user", [""])[0]
        text = query.get("message", [""])[0]
        numbers = [n.strip() for n in query.get("mobile", [""])[0].split(",") if n.strip()]
        if not numbers:
            self.answer(400, "no mobile number")
            return
        message_id = uuid.uuid4().hex
        with lock:
            with open(record_file, "a", encoding="utf-8") as f:
                for number in numbers:
                    f.write(json.dumps({"account": account, "number": number, "text": text, "id": message_id}) + "\n")
        self.answer(200, message_id)

    def answer(self, status, body):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
