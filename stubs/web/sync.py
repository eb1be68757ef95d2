"""Stands in for the Feed Viewer sync service (sync-service.example/sync/v1.svc): a SOAP 1.1,
document/literal service with the seven operations that src/Sync/FeedViewerSync.cs calls. Accounts
(name -> password hash), each account's subscription document and its read list live in memory,
seeded from data/sync.json (name -> {"password": hash, "subscription": document})."""
import json
import os
import threading
import time
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape

NS = 'http://tempuri.org/'
SEED = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data', 'sync.json')
ENVELOPE = ('<?xml version="1.0" encoding="utf-8"?><s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/">'
            '<s:Body>{0}</s:Body></s:Envelope>')
lock = threading.Lock()
accounts = {}
if os.path.exists(SEED):
    with open(SEED, encoding='utf-8') as f:
        for name, seed in json.load(f).items():
            accounts[name] = {'password': seed['password'], 'subscription': seed.get('subscription', '<subscription/>'), 'read': []}


class Refused(Exception):
    pass


def account(args):
    a = accounts.get(args.get('username'))
    if a is None or a['password'] != args.get('password'):
        raise Refused('wrong user name or password')
    return a


def verify(args):
    try:
        return account(args) is not None
    except Refused:
        return False


def create_user(args):
    name, password = args.get('username'), args.get('password')
    if not name or not password or name in accounts:
        return False
    accounts[name] = {'password': password, 'subscription': '<subscription/>', 'read': []}
    return True


def change_password(args):
    if not verify(args) or not args.get('newPassword'):
        return False
    account(args)['password'] = args['newPassword']
    return True


def set_subscribed_feeds(args):
    account(args)['subscription'] = args.get('subscription') or '<subscription/>'


def headlines_read(args):
    read = account(args)['read']
    ids = {url: i + 1 for i, (url, date) in enumerate(read)}
    result = []
    for url in args.get('urls', []):
        if url not in ids:
            read.append((url, time.strftime('%Y-%m-%dT%H:%M:%SZ', time.gmtime())))
            ids[url] = len(read)
        result.append(ids[url])
    return result


def get_read_headlines(args):
    first, last = int(args.get('from') or 0), int(args.get('to') or 0)
    gaps = list(zip(args.get('miss', []), args.get('tos', [])))
    urls = ''
    for i, (url, date) in enumerate(account(args)['read']):
        id = i + 1
        if id < first or id > last or any(int(a) < id < int(b) for a, b in gaps):
            urls += '<url id="{0}" date="{1}">{2}</url>'.format(id, date, escape(url))
    return '<read>' + urls + '</read>'


OPERATIONS = {
    'Verify': verify,
    'CreateUser': create_user,
    'ChangePassword': change_password,
    'GetSubscribedFeeds': lambda args: account(args)['subscription'],
    'SetSubscribedFeeds': set_subscribed_feeds,
    'GetReadHeadlines': get_read_headlines,
    'HeadlinesRead': headlines_read,
}


def value(result):
    if isinstance(result, bool):
        return 'true' if result else 'false'
    if isinstance(result, list):
        return ''.join('<int>{0}</int>'.format(i) for i in result)
    return escape(result)


def handle(request):
    if request.path != '/sync/v1.svc' or request.method != 'POST':
        return 404, 'text/plain', 'not found'
    try:
        call = ET.fromstring(request.body).find('{http://schemas.xmlsoap.org/soap/envelope/}Body')[0]
        name = call.tag.split('}')[-1]
        args = {}
        for arg in call:
            key = arg.tag.split('}')[-1]
            args[key] = [item.text or '' for item in arg] if len(arg) else (arg.text or '')
        with lock:
            result = OPERATIONS[name](args)
    except (Refused, KeyError, IndexError, TypeError, ValueError, ET.ParseError) as e:
        fault = '<s:Fault><faultcode>s:Client</faultcode><faultstring>{0}</faultstring></s:Fault>'.format(escape(str(e) or 'bad request'))
        return 500, 'text/xml; charset=utf-8', ENVELOPE.format(fault)
    body = '' if result is None else '<{0}Result>{1}</{0}Result>'.format(name, value(result))
    return 200, 'text/xml; charset=utf-8', ENVELOPE.format('<{0}Response xmlns="{1}">{2}</{0}Response>'.format(name, NS, body))
