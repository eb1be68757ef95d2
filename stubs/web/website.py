"""Stands in for Feed Viewer's own web sites: feedviewer.wellara.net (the releases page linking
each version listed in data/releases.txt, and each version's zip, made on the fly with a small
text file inside), feedback.example (a POST's body is appended to the file named by FEEDBACK_LOG)
and feedviewer.example (the home page and the help page)."""
import html
import io
import os
import tempfile
import zipfile

RELEASES = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data', 'releases.txt')
PAGE = '<!DOCTYPE html><html><head><title>{0}</title></head><body><h1>{0}</h1>{1}</body></html>'


def versions():
    with open(RELEASES, encoding='utf-8') as f:
        return [line.strip() for line in f if line.strip()]


def releases(request):
    if request.path == '/releases/':
        links = ''.join('<li><a href="/releases/{0}.zip">Feed Viewer {0}</a></li>'.format(html.escape(v)) for v in versions())
        return 200, 'text/html', PAGE.format('Feed Viewer releases', '<ul>' + links + '</ul>')
    name = request.path[len('/releases/'):]
    if request.path.startswith('/releases/') and name.endswith('.zip') and name[:-4] in versions():
        buffer = io.BytesIO()
        with zipfile.ZipFile(buffer, 'w') as archive:
            archive.writestr('readme.txt', 'Feed Viewer ' + name[:-4] + '\n')
        return 200, 'application/zip', buffer.getvalue()
    return 404, 'text/plain', 'not found'


def feedback(request):
    if request.method != 'POST':
        return 405, 'text/plain', 'POST only'
    log = os.environ.get('FEEDBACK_LOG') or os.path.join(tempfile.gettempdir(), 'feedviewer-feedback.log')
    with open(log, 'ab') as f:
        f.write(request.body + b'\n')
    return 200, 'text/plain', 'OK'


def pages(request):
    if request.path == '/':
        return 200, 'text/html', PAGE.format('Feed Viewer', '<p>A small RSS gadget.</p><p><a href="/help/">Help</a></p>')
    if request.path == '/help/':
        return 200, 'text/html', PAGE.format('Feed Viewer help', '<p>Add feeds in Preferences, Feeds. F1 opens this page.</p>')
    return 404, 'text/plain', 'not found'


def handle(request):
    return {'feedviewer.wellara.net': releases, 'feedback.example': feedback}.get(request.host, pages)(request)
