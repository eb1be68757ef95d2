"""Stands in for the Twitter API (api.twitter.com) that TweetSharp asks: the home timeline of the
account whose access token comes in the OAuth Authorization header, that is the tweets of the
account and of those it follows, newest first. Accounts and tweets come from data/twitter.json;
a tweet's date is its minutes_ago before the moment it is asked."""
import datetime
import json
import os
import re
import urllib.parse

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data', 'twitter.json'), encoding='utf-8') as f:
    DATA = json.load(f)


def handle(request):
    if request.path != '/1.1/statuses/home_timeline.json':
        return 404, 'application/json', '{"errors":[{"code":34,"message":"Sorry, that page does not exist"}]}'
    token = re.search(r'oauth_token="([^"]*)"', request.headers.get('Authorization') or '')
    account = DATA['accounts'].get(urllib.parse.unquote(token.group(1))) if token else None
    if account is None:
        return 401, 'application/json', '{"errors":[{"code":89,"message":"Invalid or expired token"}]}'
    users = [account['screen_name']] + account['follows']
    count = int(request.query.get('count', ['20'])[0])
    now = datetime.datetime.now(datetime.timezone.utc)
    timeline = sorted((t for t in DATA['tweets'] if t['user'] in users), key=lambda t: t['minutes_ago'])[:count]
    return 200, 'application/json', json.dumps([{
        'id': t['id'], 'id_str': str(t['id']), 'text': t['text'],
        'created_at': (now - datetime.timedelta(minutes=t['minutes_ago'])).strftime('%a %b %d %H:%M:%S +0000 %Y'),
        'user': {'screen_name': t['user']}} for t in timeline])
