// Stands in for TweetSharp's TwitterService: the home timeline of the authenticated account, asked
// from the Twitter API (the web stand-in here) with the account's token and read from its JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Web.Script.Serialization;

namespace TweetSharp
{
    public class TwitterService
    {
        string token;

        public void AuthenticateWith(string token, string tokenSecret)
        {
            this.token = token;
        }

        // As in TweetSharp, a failed request gives null instead of throwing.
        public IEnumerable<TwitterStatus> ListTweetsOnHomeTimeline(ListTweetsOnHomeTimelineOptions options)
        {
            var statuses = new List<TwitterStatus>();
            try
            {
                var client = new WebClient();
                client.Headers[HttpRequestHeader.Authorization] = "OAuth oauth_token=\"" + Uri.EscapeDataString(token) + "\"";
                var json = client.DownloadString("http://api.twitter.com/1.1/statuses/home_timeline.json");
                foreach (Dictionary<string, object> s in (object[])new JavaScriptSerializer().DeserializeObject(json))
                    statuses.Add(new TwitterStatus
                    {
                        Id = Convert.ToInt64(s["id"]),
                        Text = (string)s["text"],
                        CreatedDate = DateTime.ParseExact((string)s["created_at"], "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture),
                        User = new TwitterUser { ScreenName = (string)((Dictionary<string, object>)s["user"])["screen_name"] }
                    });
            }
            catch (WebException)
            {
                return null;
            }
            return statuses;
        }
    }

    public class ListTweetsOnHomeTimelineOptions
    {
    }

    public class TwitterStatus
    {
        public long Id { get; set; }
        public string Text { get; set; }
        public DateTime CreatedDate { get; set; }
        public TwitterUser User { get; set; }
    }

    public class TwitterUser
    {
        public string ScreenName { get; set; }
    }
}
