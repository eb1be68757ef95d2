using System;
using System.Linq;
using System.Net;
using Xunit;

namespace Wellara.FeedViewer.Tests
{
    /// <summary>
    /// Google Reader through Kernel's start-up sequence, against the stand-in's seeded account
    /// (stubs/web/data/google.json); and the JsonNode cases its answers rest on.
    /// </summary>
    public class GoogleReaderTests
    {
        const string Email = "reader@example.com", Password = "reader-pass";
        static readonly Uri News = new Uri("http://news.example/rss"), Blog = new Uri("http://blog.example/atom"), Added = new Uri("http://added.example/rss");

        /// <summary>
        /// Every test calls this first so that it starts from the state TestHost.Reset gives, with
        /// only the password varying.
        /// </summary>
        static void Account(string password)
        {
            TestHost.Reset();
            TestHost.WebStandIn();
            Settings.Instance.UpdateMode = Settings.UpdateOptions.No;
            Settings.Instance.GoogleEmail = Email;
            Settings.Instance.GooglePassword = password;
        }

        [Fact]
        public void AccountSubscriptionsAndUnreadItemsComeInAndChangesGoBack()
        {
            Account(Password);
            Kernel.Instance.StartUpSequence();
            TestHost.WaitFor(() => Kernel.Instance.DownloadStatus == DownloadStatus.Finished);

            Assert.True(Subscription.Instance.IsSubscribedFeed(News) && Subscription.Instance.IsSubscribedFeed(Blog));
            var inbox = Inbox.Instance.ToList();
            Assert.Equal(new[] { "Harbour bridge reopens", "Notes on gardening", "Rain all week" }, inbox.Select(h => h.Title).OrderBy(t => t));
            var bridge = inbox.Single(h => h.Title == "Harbour bridge reopens");
            Assert.Equal("Example News", bridge.FeedName);
            Assert.Equal(new[] { "News" }, bridge.Categories);

            // Deleting a headline in Kernel is expected to mark it read on the service as well.
            Kernel.Instance.DeleteHeadline(bridge);
            Assert.True(GoogleReader.Instance.IsRead(bridge));
            Kernel.Instance.Preferences_AddFeed(Added, "Added");
            Kernel.Instance.Preferences_RemoveFeed(Blog);

            // what the service keeps now
            Assert.Equal(new[] { News, Added }, GoogleReader.Instance.SubscribedFeeds.Select(f => f.URL));
            Assert.Equal(new[] { "Rain all week" }, GoogleReader.Instance.UnreadItems.Select(h => h.Title));
        }

        [Fact]
        public void WrongPasswordRaisesErrorSignInAndCallsNothingWhileFailedCallsRaiseErrorOccured()
        {
            Account("wrong");
            int signIn = 0, errors = 0;
            var noFeeds = false;
            GoogleReader.Instance.ErrorSignIn += (s, e) => signIn++;
            GoogleReader.Instance.ErrorOccured += (s, e) => errors++;
            Kernel.Instance.NoFeeds += () => noFeeds = true;
            Kernel.Instance.StartUpSequence();
            TestHost.WaitFor(() => noFeeds);
            Assert.Equal(1, signIn);
            Assert.False(GoogleReader.Instance.Connected);

            // with the service out of reach any call would fail: not signed in, none is made
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", TestHost.FreePort());
            Assert.Empty(GoogleReader.Instance.UnreadItems);
            GoogleReader.Instance.AddFeed(Added);
            Assert.Equal(0, errors);

            TestHost.WebStandIn();
            // After a good sign-in the connection is cut again, so exactly one failed call should
            // raise exactly one ErrorOccured.
            GoogleReader.Instance.Login(Email, Password);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", TestHost.FreePort());
            Assert.Empty(GoogleReader.Instance.SubscribedFeeds);
            Assert.Equal(1, errors);
            TestHost.WebStandIn();
        }

        [Fact]
        public void JsonNodeReadsBareValuesWhereverTheyStand()
        {
            // Value is expected to give the bare text of strings, numbers, booleans and null
            // alike, by key or by index, at any depth.
            var node = new JsonNode("{\"a\": \"x\", \"b\": 1}");
            Assert.Equal("x", node["a"].Value);
            Assert.Equal("1", node["b"].Value);
            Assert.Equal("2", new JsonNode("[1,2]")[1].Value);
            Assert.Equal("x", new JsonNode("{\"a\":1,\"b\":\"x\"}")["b"].Value);
            node = new JsonNode("{\"o\":{\"t\":true},\"l\":[\"s\",null]}");
            Assert.Equal("true", node["o"]["t"].Value);
            Assert.Equal("null", node["l"][1].Value);
        }
    }
}
