"""Stand-in for Google Reader (host www.google.com): ClientLogin at /accounts/ClientLogin and the
Reader API under /reader/api/0/ (token, subscription/list, subscription/edit, stream/contents,
edit-tag) in the API's JSON shapes. Accounts, their subscriptions and items with read states live
in memory, seeded from data/google.json (an item's age_hours sets its date before start-up)."""
import json
import os
import secrets
import threading
import time

API = '/reader/api/0/'
lock = threading.Lock()
accounts = {}  # e-mail -> account
sessions = {}  # Auth token -> e-mail
tokens = {}    # edit token -> e-mail


def load():
    with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data', 'google.json'), encoding='utf-8') as f:
        seed = json.load(f)
    now = time.time()
    for n, account in enumerate(seed['accounts']):
        account['user'] = '%020d' % (n + 1)
        account['subscriptions'] = {s['url']: s for s in account['subscriptions']}
        for i, item in enumerate(account['items']):
            item['id'] = 'tag:google.com,2005:reader/item/%016x' % (n << 32 | i)
            item['published'] = int(now - item.pop('age_hours') * 3600)
        accounts[account['email']] = account


def tags(account, item):
    """The item's categories: reading list while its feed is subscribed, read state, labels."""
    user = 'user/%s/' % account['user']
    subscription = account['subscriptions'].get(item['feed'])
    result = [user + 'state/com.google/reading-list'] if subscription else []
    if item['read']:
        result.append(user + 'state/com.google/read')
    return result + [user + 'label/' + label for label in (subscription or {}).get('labels', [])]


def own(account, stream):
    """A stream id with user/-/ (the signed-in user) written out."""
    return stream.replace('user/-/', 'user/%s/' % account['user'], 1)


def contents(account, stream, query):
    excluded = {own(account, x) for x in query.get('xt', [])}
    chosen = [i for i in account['items'] if (stream == 'feed/' + i['feed'] or stream in tags(account, i))
              and not excluded & set(tags(account, i))]
    chosen.sort(key=lambda i: -i['published'])
    chosen = chosen[:int(query.get('n', ['20'])[0])]
    items = [{
        'crawlTimeMsec': str(i['published'] * 1000), 'id': i['id'], 'categories': tags(account, i),
        'title': i['title'], 'published': i['published'], 'updated': i['published'],
        'alternate': [{'href': i['link'], 'type': 'text/html'}],
        'summary': {'direction': 'ltr', 'content': i['summary']}, 'author': i.get('author', ''),
        'origin': {'streamId': 'feed/' + i['feed'], 'title': account['subscriptions'].get(i['feed'], {}).get('title', i['feed']),
                   'htmlUrl': i['feed']}} for i in chosen]
    return {'direction': 'ltr', 'id': stream, 'title': stream, 'updated': int(time.time()), 'items': items}


def handle(request):
    form = request.form()
    first = lambda name: (form.get(name) or [''])[0]
    with lock:
        if not accounts:
            load()
        if request.path == '/accounts/ClientLogin':
            account = accounts.get(first('Email'))
            if request.method != 'POST' or account is None or account['password'] != first('Passwd') \
                    or first('service') != 'reader':
                return 403, 'text/plain', 'Error=BadAuthentication\n'
            auth = secrets.token_urlsafe(48)
            sessions[auth] = account['email']
            return 200, 'text/plain', 'SID=%s\nLSID=%s\nAuth=%s\n' % (secrets.token_urlsafe(24), secrets.token_urlsafe(24), auth)
        if not request.path.startswith(API):
            return 404, 'text/plain', 'not found'
        header = request.headers.get('Authorization') or ''
        email = sessions.get(header[len('GoogleLogin auth='):]) if header.startswith('GoogleLogin auth=') else None
        if email is None:
            return 401, 'text/html', '<html><body>Unauthorized</body></html>'
        account, call = accounts[email], request.path[len(API):]
        if call == 'token':
            token = secrets.token_urlsafe(24)
            tokens[token] = email
            return 200, 'text/plain', token
        if call == 'subscription/list':
            user = 'user/%s/' % account['user']
            return 200, 'application/json', json.dumps({'subscriptions': [
                {'id': 'feed/' + s['url'], 'title': s['title'], 'sortid': '%08X' % n, 'firstitemmsec': '0', 'htmlUrl': s['url'],
                 'categories': [{'id': user + 'label/' + label, 'label': label} for label in s.get('labels', [])]}
                for n, s in enumerate(account['subscriptions'].values())]})
        if call.startswith('stream/contents/'):
            return 200, 'application/json', json.dumps(contents(account, own(account, call[len('stream/contents/'):]), request.query))
        if request.method != 'POST' or tokens.get(first('T')) != email:
            return 400, 'text/plain', 'Invalid token or method'
        if call == 'subscription/edit':
            stream, action = first('s'), first('ac')
            if not stream.startswith('feed/') or action not in ('subscribe', 'unsubscribe', 'edit'):
                return 400, 'text/plain', 'Bad request'
            url = stream[len('feed/'):]
            if action == 'unsubscribe':
                account['subscriptions'].pop(url, None)
            else:
                account['subscriptions'].setdefault(url, {'url': url, 'title': url, 'labels': []})
                if first('t'):
                    account['subscriptions'][url]['title'] = first('t')
            return 200, 'text/plain', 'OK'
        if call == 'edit-tag':
            read = own(account, 'user/-/state/com.google/read')
            added = read in {own(account, t) for t in form.get('a', [])}
            removed = read in {own(account, t) for t in form.get('r', [])}
            for item in account['items']:
                if item['id'] in form.get('i', []) and added != removed:
                    item['read'] = added
            return 200, 'text/plain', 'OK'
        return 404, 'text/plain', 'unknown call'
