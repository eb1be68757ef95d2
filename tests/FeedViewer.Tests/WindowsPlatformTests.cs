/*
 * Runs the program with Windows feed-list collaboration on, against an XML store file that stands
 * for the shared feed list. The store is read at start-up. Program actions are then written back
 * into it, and edits made to the file later are followed. Each test writes the store, starts the
 * program, and compares the inbox titles and the rewritten store. Titles looks only at headlines
 * linked to win.example.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Wellara.FeedViewer.Tests
{
    /// <summary>
    /// The Windows feed list (JOBS.md 16), each test on a store file of its own, so that the feed
    /// lists that earlier tests left behind don't follow its changes.
    /// </summary>
    public class WindowsPlatformTests : IDisposable
    {
        // store first: it starts TestHost, which sets FEEDS_STORE.
        readonly string store = Path.Combine(TestHost.Scratch, "store-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Read once TestHost's static constructor has set the variable. Dispose puts it back so
        /// that later classes use the common store again.
        /// </summary>
        readonly string shared = Environment.GetEnvironmentVariable("FEEDS_STORE");

        public WindowsPlatformTests()
        {
            // xUnit builds a new instance for each test, so each test points FEEDS_STORE at a new
            // file.
            Environment.SetEnvironmentVariable("FEEDS_STORE", store);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FEEDS_STORE", shared);
        }

        static XElement Feed(string url, params XElement[] items)
        {
            return new XElement("feed", new XAttribute("name", "Win"), new XAttribute("url", url), items);
        }

        static XElement Item(string title, bool read)
        {
            // The link host is always win.example, which is what Titles filters on. The read flag
            // is written as "true" or "false".
            return new XElement("item", new XAttribute("title", title), new XAttribute("link", "http://win.example/" + title),
                new XAttribute("pubDate", DateTime.UtcNow), new XAttribute("read", read), title + " text");
        }

        void Write(XElement feeds)
        {
            File.WriteAllText(store, feeds.ToString());
        }

        // The program started as it starts, with the feed subscribed and the store holding the feeds.
        void Start(Uri feed, XElement feeds)
        {
            MainTests.Prepare(feed);
            // The store is written before StartUpSequence so that the feed list finds it at
            // start-up.
            Write(feeds);
            Settings.Instance.CollaborateWithWindowsRSS = true;
            Kernel.Instance.StartUpSequence();
            // Start returns only after the downloads have finished.
            TestHost.WaitFor(() => Kernel.Instance.DownloadStatus == DownloadStatus.Finished);
        }

        // The inbox's headlines from the store, leaving out any that other tests' threads still add.
        static string[] Titles()
        {
            return Inbox.Instance.Where(h => h.URL.Host == "win.example").Select(h => h.Title).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void StoreAndProgramShareFeedsAndReadItemsAndFollowEachOther()
        {
            // Neither served feed has items, so every headline the test sees comes from the store.
            var site = TestHost.Serve("win.xml", TestHost.Rss("Win", "http://win.example/"), "own.xml", TestHost.Rss("Own", "http://own.example/"));
            Start(new Uri(site + "own.xml"), new XElement("feeds", new XElement("folder", new XAttribute("name", "News"),
                Feed(site + "win.xml", Item("old", true), Item("new", false), Item("next", false)))));
            Assert.True(Subscription.Instance.IsSubscribedFeed(new Uri(site + "win.xml")));
            var stored = XElement.Load(store);
            // At start-up the program's own subscription is added to the store at top level, under
            // the channel title "Own".
            Assert.Equal("Own", (string)stored.Elements("feed").Single(f => (string)f.Attribute("url") == site + "own.xml").Attribute("name"));
            // The item "old" is marked read in the store, so it never reaches the inbox.
            Assert.Equal(new[] { "new", "next" }, Titles());

            Kernel.Instance.DeleteHeadline(Inbox.Instance.First(h => h.Title == "new"));
            // Deleting a headline marks its store item as read.
            Assert.Equal("true", (string)XElement.Load(store).Descendants("item").Single(i => (string)i.Attribute("title") == "new").Attribute("read"));
            Assert.Equal(new[] { "next" }, Titles());

            // read in another program
            stored = XElement.Load(store);
            stored.Descendants("item").Single(i => (string)i.Attribute("title") == "next").SetAttributeValue("read", true);
            Write(stored);
            // The file change reaches the program asynchronously, so the test polls until "next"
            // leaves the inbox.
            TestHost.WaitFor(() => Titles().Length == 0);
        }

        [Fact]
        public void FeedsAddedOrDeletedAndItemsNewInTheStoreAreFollowedWhileListening()
        {
            // The channel link is on win.example, so Titles counts "mine" too.
            var site = TestHost.Serve("own.xml", TestHost.Rss("Own", "http://win.example/", "mine"));
            var own = new Uri(site + "own.xml");
            Start(own, new XElement("feeds"));
            // The empty store gains exactly one feed, the program's own subscription.
            Assert.Single(XElement.Load(store).Elements("feed"));
            Assert.Equal(new[] { "mine" }, Titles());

            // own deleted, another added
            Write(new XElement("feeds", Feed("http://127.0.0.1:1/win.xml", Item("fresh", false))));
            // The store holds the item "fresh" itself, so it shows up without anything being
            // fetched from that URL.
            TestHost.WaitFor(() => Titles().SequenceEqual(new[] { "fresh" }));
            Assert.True(Subscription.Instance.IsSubscribedFeed(new Uri("http://127.0.0.1:1/win.xml")));
            // A feed missing from the rewritten store is unsubscribed.
            Assert.False(Subscription.Instance.IsSubscribedFeed(own));
        }
    }
}
