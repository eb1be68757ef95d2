#!/usr/bin/env python3
"""Stand-in for the web services that Feed Viewer names (sync service, Google Reader, Twitter,
update site, feedback, home and help pages): ONE small HTTP server on 127.0.0.1, reached as the
program's proxy (http_proxy=http://127.0.0.1:8531). It answers by Host header; each host is served
by its own module beside this file, whose handle(request) gives (status, content type, body).
State lives in memory, seeded from the plain data files in data/.

Usage: server.py [port]   (8531 by default)
"""
import http.server
import importlib
import os
import sys
import urllib.parse

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))

HOSTS = {
    'sync-service.example': 'sync',
    'www.google.com': 'google',
    'api.twitter.com': 'twitter',
    'feedviewer.wellara.net': 'website',
    'feedback.example': 'website',
    'feedviewer.example': 'website',
}


class Request:
    """One request as the host modules see it."""

    def __init__(self, handler):
        target = urllib.parse.urlsplit(handler.path)
        self.method = handler.command
        self.host = (target.hostname or handler.headers.get('Host', '')).split(':')[0].lower()
        self.path = target.path
        self.query = urllib.parse.parse_qs(target.query)
        self.headers = handler.headers
        length = int(handler.headers.get('Content-Length') or 0)
        self.body = handler.rfile.read(length) if length else b''

    def form(self):
        """The query and an url-encoded body together, each name with its list of values."""
        values = dict(self.query)
        for name, items in urllib.parse.parse_qs(self.body.decode('utf-8', 'replace')).items():
            values.setdefault(name, []).extend(items)
        return values


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def answer(self):
        request = Request(self)
        module = HOSTS.get(request.host)
        if module is None:
            status, content_type, body = 404, 'text/plain', b'unknown host'
        else:
            status, content_type, body = importlib.import_module(module).handle(request)
        if isinstance(body, str):
            body = body.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST = do_HEAD = answer

    def log_message(self, format, *args):
        sys.stderr.write('web stand-in: ' + (format % args) + '\n')


def data_file(name):
    """The path of a seed file in data/."""
    return os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data', name)


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8531
    http.server.ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
