/*
 * Turns the home timeline of the Twitter account whose tokens are stored in the settings into
 * Headline objects. The single shared instance is created lazily under a lock, and UnreadItems is
 * an iterator, so the request runs only when a caller enumerates it.
 */
using System;
using System.Collections.Generic;
using TweetSharp;

namespace Wellara.FeedViewer
{
    /// <summary>
    /// The home timeline of the Twitter account whose tokens are in the settings, as headlines.
    /// </summary>
    sealed class Twitter
    {
        /// <summary>
        /// Volatile, so a thread that sees a non-null reference also sees a fully constructed
        /// object.
        /// </summary>
        private static volatile Twitter instance;
        private static object syncRoot = new Object();

        internal static Twitter Instance
        {
            get
            {
                // The second check inside the lock stops two threads that both saw null from
                // creating two instances.
                if (instance == null)
                    lock (syncRoot)
                        if (instance == null)
                            instance = new Twitter();

                return instance;
            }
        }

        private Twitter()
        {
        }

        /// <summary>
        /// Each enumeration builds a new service and sends a new request, so enumerating twice
        /// fetches the timeline twice.
        /// </summary>
        internal IEnumerable<Headline> UnreadItems
        {
            get
            {
                //no account, no timeline
                if (string.IsNullOrEmpty(Settings.Instance.TwitterAccessToken) || string.IsNullOrEmpty(Settings.Instance.TwitterTokenSecret))
                    yield break;

                var service = new TwitterService();
                service.AuthenticateWith(Settings.Instance.TwitterAccessToken, Settings.Instance.TwitterTokenSecret);

                //null when the request failed
                var tweets = service.ListTweetsOnHomeTimeline(new ListTweetsOnHomeTimelineOptions());
                if (tweets == null)
                    yield break;

                // Each tweet becomes a headline whose link is the status page built from the
                // screen name and the numeric id; the same id, as a string, becomes the headline
                // id.
                foreach (var tweet in tweets)
                    yield return new Headline(new Uri("http://twitter.com/" + tweet.User.ScreenName + "/status/" + tweet.Id), tweet.Text, pubDate: tweet.CreatedDate, id: tweet.Id.ToString(), author: "@" + tweet.User.ScreenName);
            }
        }
    }
}
