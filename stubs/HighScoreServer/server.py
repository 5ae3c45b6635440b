#!/usr/bin/env python3
"""A plain stand-in for the game's high-score server, on this machine only.

GET /scores/index/<game>            the table, best first: one "name<TAB>score<TAB>MM/dd/yyyy HH:mm:ss" line a score
GET /scores/create/<game>?name=&score=&time=&hash=   adds a score, then answers the table
Each game's table starts as the game's own local table does (5000 down to 500, no names) and keeps ten scores,
in memory for as long as the server runs. Usage: server.py [port] (default 5110)."""
import sys
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

tables = {}


def table(game):
    start = datetime.now().strftime('%m/%d/%Y %H:%M:%S')
    return tables.setdefault(game, [('', score, start) for score in range(5000, 0, -500)])


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        parts = url.path.strip('/').split('/')
        if len(parts) != 3 or parts[0] != 'scores' or parts[1] not in ('index', 'create'):
            self.send_error(404)
            return
        scores = table(parts[2])
        if parts[1] == 'create':
            query = parse_qs(url.query)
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
