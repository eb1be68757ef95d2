/*
 * Checks that the home timeline fills the inbox only when the set access token is one the web
 * server recognizes. With no token, no connection reaches the proxy. With an unrecognized token
 * the inbox stays empty. With the other token it holds one headline per account.
 */
using System.Linq;
using Xunit;

namespace Wellara.FeedViewer.Tests
{
    public class TwitterTests
    {
        [Fact]
        public void HomeTimelineReachesTheInboxOnlyWithAKnownToken()
        {
            TestHost.Reset();
            var proxy = UpdateTests.SilentProxy();
            try
            {
                Kernel.Instance.InitializeFeeds();
                Assert.False(proxy.Pending());
            }
            finally
            {
                proxy.Stop();
                // Restores the WebStandIn proxy even if the assertion failed, so later requests
                // don't go to the listener that never answers.
                TestHost.WebStandIn();
            }

            Settings.Instance.TwitterAccessToken = "nobody-token";
            Settings.Instance.TwitterTokenSecret = "secret";
            Kernel.Instance.InitializeFeeds();
            Assert.Equal(0, Inbox.Instance.Count);

            Settings.Instance.TwitterAccessToken = "alice-token";
            Kernel.Instance.InitializeFeeds();
            Assert.Equal(new[] { "@alice", "@bob", "@carol" }, Inbox.Instance.Select(h => h.FeedName).OrderBy(n => n));
            var tweet = Inbox.Instance.Single(h => h.ID == "1001");
            Assert.Equal("http://twitter.com/bob/status/1001", tweet.URL.ToString());
            Assert.Equal("Feed Viewer reads Twitter now", tweet.Title);
        }
    }
}
