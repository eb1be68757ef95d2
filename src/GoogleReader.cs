/*
 * Keeps one signed-in session with Google Reader. Login posts the account to ClientLogin and keeps
 * the returned Auth token, and every later call goes through Call, which skips the work when no
 * token is held and turns any exception into ErrorOccured. Request sends that token in the
 * Authorization header and fetches a fresh edit token before each POST. UnreadItems stores the
 * list it fetched, and MarkAsRead accepts only headlines from that list, recording each one it
 * posts so IsRead can answer without asking the service; syncRoot guards both lists as well as the
 * creation of the single instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Wellara.FeedViewer
{
    /// <summary>
    /// Google Reader account: ClientLogin, then the Reader API's JSON. Not signed in, every member
    /// does nothing.
    /// </summary>
    sealed class GoogleReader
    {
        private const string google = "http://www.google.com/";
        private const string readState = "user/-/state/com.google/read";

        private GoogleReader()
        {
        }

        /// <summary>
        /// Volatile so that the unlocked null check in Instance, on any thread, sees a fully built
        /// object.
        /// </summary>
        private static volatile GoogleReader instance;
        /// <summary>
        /// Also the lock that guards items and read.
        /// </summary>
        private static object syncRoot = new Object();

        internal static GoogleReader Instance
        {
            get
            {
                // Checked again inside the lock because two threads can both pass the first check;
                // only the first to take the lock creates the instance.
                if (instance == null)
                    lock (syncRoot)
                        if (instance == null)
                            instance = new GoogleReader();

                return instance;
            }
        }

        internal event EventHandler ErrorOccured;
        internal event EventHandler ErrorSignIn;

        /// <summary>
        /// The ClientLogin token, where null means signed out; Connected, Call and IsRead test it.
        /// It is volatile because Login may set it on one thread while calls run on others.
        /// </summary>
        private volatile string auth;

        //items of the last fetched (unread) reading list, and those of them marked read since
        private List<Headline> items = new List<Headline>();
        private List<Headline> read = new List<Headline>();

        internal bool Connected
        {
            get { return auth != null; }
        }

        internal bool CredentailsOwn
        {
            get { return !string.IsNullOrEmpty(Settings.Instance.GoogleEmail) && !string.IsNullOrEmpty(Settings.Instance.GooglePassword); }
        }

        //called from Settings' constructor: must not read Settings.Instance
        internal void CredentailsErase()
        {
            auth = null;
        }

        internal void Login(string email, string password)
        {
            try
            {
                var values = new NameValueCollection { { "Email", email }, { "Passwd", password }, { "service", "reader" }, { "source", "Wellara-FeedViewer" } };
                // The reply is plain text with one key=value per line, and only the value of the
                // Auth line is kept, trimmed of trailing whitespace such as a carriage return. If
                // no line starts with Auth=, auth keeps its earlier value.
                using (var client = new WebClient())
                    foreach (var line in Encoding.UTF8.GetString(client.UploadValues(google + "accounts/ClientLogin", values)).Split('\n'))
                        if (line.StartsWith("Auth="))
                            auth = line.Substring(5).Trim();
            }
            catch (WebException)
            {
                // A WebException, meaning no connection or an error status, signs out and raises
                // ErrorSignIn; any other exception reaches the caller.
                auth = null;
                if (ErrorSignIn != null)
                    ErrorSignIn(this, EventArgs.Empty);
            }
        }

        internal IEnumerable<Feed> SubscribedFeeds
        {
            get
            {
                var feeds = new List<Feed>();
                Call(() =>
                {
                    // Only ids starting with feed/ are kept, and cutting those five characters
                    // leaves the feed's address.
                    foreach (JsonNode subscription in new JsonNode(Request("subscription/list?output=json", null))["subscriptions"])
                        if (subscription["id"].Value.StartsWith("feed/"))
                            feeds.Add(Feed.Create(new Uri(subscription["id"].Value.Substring(5)), subscription["title"].Value));
                });
                // Empty when signed out; if the call fails partway, the feeds read before the
                // failure are still returned.
                return feeds;
            }
        }

        internal void AddFeed(Uri url)
        {
            // Failures are not returned here but reach ErrorOccured through Call. Request adds the
            // edit token T to these values.
            Call(() => Request("subscription/edit", new NameValueCollection { { "s", "feed/" + url.AbsoluteUri }, { "ac", "subscribe" } }));
        }

        internal void RemoveFeed(Uri url)
        {
            Call(() => Request("subscription/edit", new NameValueCollection { { "s", "feed/" + url.AbsoluteUri }, { "ac", "unsubscribe" } }));
        }

        internal IEnumerable<Headline> UnreadItems
        {
            get
            {
                var fetched = new List<Headline>();
                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                if (Call(() =>
                {
                    // xt excludes items that carry the read state, so only unread items come back.
                    foreach (JsonNode item in new JsonNode(Request("stream/contents/user/-/state/com.google/reading-list?xt=" + readState + "&output=json", null))["items"])
                    {
                        var labels = new List<string>();
                        // A label category ends in /label/ and the label's name, so a value ending
                        // /label/News gives News; the 7 skipped characters are the length of
                        // /label/.
                        foreach (JsonNode category in item["categories"])
                            if (category.Value.Contains("/label/"))
                                labels.Add(category.Value.Substring(category.Value.IndexOf("/label/") + 7));

                        var origin = item["origin"];
                        // published counts seconds since the Unix epoch in UTC, so 3600 is one
                        // hour after it, shown in local time. The streamId loses its feed/ prefix,
                        // as subscription ids do.
                        fetched.Add(new Headline(new Uri(item["alternate"][0]["href"].Value), item["title"].Value,
                            pubDate: epoch.AddSeconds(long.Parse(item["published"].Value)).ToLocalTime(),
                            feedUrl: new Uri(origin["streamId"].Value.Substring(5)), feedName: origin["title"].Value,
                            description: item["summary"]["content"].Value, categories: labels, id: item["id"].Value));
                    }
                }))
                    lock (syncRoot)
                    {
                        // Replaced only when the whole fetch succeeded. read is emptied at the
                        // same time because it holds entries of items; after a failure the earlier
                        // lists stay.
                        items = fetched;
                        read = new List<Headline>();
                    }

                // After a failure this is the partial or empty list, not the stored one.
                return fetched;
            }
        }

        internal bool IsRead(Headline headline)
        {
            // False whenever signed out, even if read still holds entries.
            lock (syncRoot)
                return Connected && read.Contains(headline);
        }

        internal void MarkAsRead(Headline headline)
        {
            Headline item;
            // Null when the headline is already recorded or is not in the last fetched list, and
            // then nothing is posted. The lock is released before the network call, so it is not
            // held during the request.
            lock (syncRoot)
                item = read.Contains(headline) ? null : items.Find(i => i == headline);

            // Recorded as read only when the edit-tag call succeeded; after a failure the headline
            // stays unrecorded, so a later call posts it again.
            if (item != null && Call(() => Request("edit-tag", new NameValueCollection { { "i", item.ID }, { "a", readState } })))
                lock (syncRoot)
                    read.Add(item);
        }

        /// <summary>
        /// Runs a call to the service when signed in; a failure raises ErrorOccured. True when it ran.
        /// </summary>
        private bool Call(Action call)
        {
            // When signed out, the action does not run and no event is raised.
            if (!Connected)
                return false;

            try
            {
                call();
                return true;
            }
            catch (Exception)
            {
                if (ErrorOccured != null)
                    ErrorOccured(this, EventArgs.Empty);
                return false;
            }
        }

        /// <summary>
        /// GET of a Reader API path, or a POST of the values with a fresh edit token.
        /// </summary>
        private string Request(string path, NameValueCollection values)
        {
            using (var client = new WebClient() { Encoding = Encoding.UTF8 })
            {
                // Every request carries the ClientLogin token, including the nested token request.
                client.Headers[HttpRequestHeader.Authorization] = "GoogleLogin auth=" + auth;
                if (values == null)
                    return client.DownloadString(google + "reader/api/0/" + path);

                // Each POST first makes its own GET for an edit token and writes it into the
                // caller's collection as T, so every edit costs two requests.
                values["T"] = Request("token", null);
                return Encoding.UTF8.GetString(client.UploadValues(google + "reader/api/0/" + path, values));
            }
        }
    }
}
