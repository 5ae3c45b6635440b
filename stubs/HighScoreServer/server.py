#!/usr/bin/env python3
"""A plain stand-in for the game's high-score server, on this machine only.

GET /scores/index/<game>[?delay=ms]  the table, best first: one "name<TAB>score<TAB>MM/dd/yyyy HH:mm:ss" line a score
GET /scores/create/<game>?name=&score=&time=&hash=   adds a score, then answers the table
Each game's table starts as ten blank entries of 0 points and keeps the top ten, in memory for as long as the
server runs; an answer waits the delay it is asked for. Usage: server.py [port] (default 5110)."""
import sys
import time
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

tables = {}


def table(game):
    start = datetime.now().strftime('%m/%d/%Y %H:%M:%S')
    return tables.setdefault(game, [('', 0, start)] * 10)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        parts = url.path.strip('/').split('/')
        if len(parts) != 3 or parts[0] != 'scores' or parts[1] not in ('index', 'create'):
            self.send_error(404)
            return
        scores = table(parts[2])
        query = parse_qs(url.query)
        time.sleep(int(query.get('delay', ['0'])[0]) / 1000)
        if parts[1] == 'create':
            scores.append((query['name'][0][:3].upper(), int(query['score'][0]), query['time'][0]))
        scores.sort(key=lambda s: (-s[1], datetime.strptime(s[2], '%m/%d/%Y %H:%M:%S')))
        del scores[10:]
        body = '\n'.join('%s\t%d\t%s' % s for s in scores).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 5110), Handler).serve_forever()
