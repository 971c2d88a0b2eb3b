#!/usr/bin/env python3
"""Stand-in for the more-games web service: answers the loader's POST (gameName, platform) with the
JSON list of the other games of that platform in games.json (imageUrl, storeUrl), or 404 when there
are none; serves their images as a blank placeholder. The game reaches it as its HTTP proxy
(http_proxy=http://127.0.0.1:PORT), so any host name in a request is answered here.

Usage: python3 stubs/moregames/server.py [PORT] [DATA_FILE]   (defaults: 8080, games.json beside it)
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = sys.argv[2] if len(sys.argv) > 2 else os.path.join(HERE, 'games.json')


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        length = int(self.headers.get('Content-Length', 0))
        form = parse_qs(self.rfile.read(length).decode('utf-8'))
        game = form.get('gameName', [''])[0]
        platform = form.get('platform', [''])[0]
        with open(DATA, encoding='utf-8') as f:
            games = json.load(f)
        others = [{'imageUrl': g['imageUrl'], 'storeUrl': g['storeUrl']}
                  for g in games if g['platform'] == platform and g['name'] != game]
        if others:
            self.answer(200, json.dumps(others).encode('utf-8'), 'application/json')
        else:
            self.answer(404, b'no games for this platform', 'text/plain')

    def do_GET(self):
        if urlsplit(self.path).path.endswith('.png'):
            with open(os.path.join(HERE, 'blank.png'), 'rb') as f:
                self.answer(200, f.read(), 'image/png')
        else:
            self.answer(404, b'not found', 'text/plain')


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    server = HTTPServer(('127.0.0.1', port), Handler)
    print('more-games service on 127.0.0.1:%d' % server.server_port, flush=True)
    server.serve_forever()
