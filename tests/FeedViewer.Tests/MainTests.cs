/*
 * Tests the gadget's main window as Program opens it, driving it through private members reached
 * by reflection. Prepare resets state, turns updates off and subscribes feeds before Open shows
 * the form, so start-up sees them. TestHost.Serve provides local feeds, and WaitFor polls because
 * downloads and drawing finish asynchronously. Field reads private fields and Call invokes
 * non-public methods, which also stand in for mouse, key and menu input.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Wellara.FeedViewer.Main;
using Xunit;
using WinLabel = System.Windows.Forms.Label;

namespace Wellara.FeedViewer.Tests
{
    /// <summary>
    /// The gadget as Program starts it: start-up states, headlines, reading, removing, settings,
    /// command line, tray and keys.
    /// </summary>
    public class MainTests
    {
        /// <summary>
        /// The walk goes up through the base types because GetField with NonPublic does not return
        /// private fields declared on a base class. No match throws MissingFieldException, and a
        /// wrong T throws on the cast.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }

        internal static void Call(object owner, Type type, string name, params object[] args)
        {
            // The overload is picked by the runtime types of the arguments, so none may be null
            // and each must match the declared parameter type exactly. Only non-public instance
            // methods declared on or inherited by the given type are found. For example,
            // typeof(Control) is passed to reach OnClick.
            type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(owner, args);
        }

        /// <summary>
        /// Fresh state, web stand-in on, updates off, the given feeds subscribed.
        /// </summary>
        internal static void Prepare(params Uri[] feeds)
        {
            TestHost.Reset();
            TestHost.WebStandIn();
            Settings.Instance.UpdateMode = Settings.UpdateOptions.No;
            foreach (var feed in feeds)
                Subscription.Instance.AddFeed(feed, "Local " + feed.Segments[1]);
        }

        internal static Main.Main Open(string[] args = null)
        {
            // Args is set in the initializer, before Show raises Load, so start-up sees the
            // command line.
            var main = new Main.Main { Args = args };
            main.Show();
            return main;
        }

        internal static Main.Main Start(string[] args, params Uri[] feeds)
        {
            Prepare(feeds);
            return Open(args);
        }

        static WinLabel Status(Main.Main main)
        {
            return Field<WinLabel>(Field<Display>(main, "display"), "labelStatus");
        }

        [Fact]
        public void StartWithoutFeedsOffersAddFeedsThatOpensPreferences()
        {
            using (var main = Start(null))
            {
                TestHost.WaitFor(() => Status(main).Text == Misc.Text(4));
                Assert.Equal(Cursors.Hand, Status(main).Cursor);
                // Invoking OnClick directly simulates a click on the label without a mouse.
                Call(Status(main), typeof(Control), "OnClick", EventArgs.Empty);
                Assert.True(Field<Form>(main, "preferences").Visible);

                // Entered again and then left for another mode, the text opens nothing.
                Field<Form>(main, "preferences").Close();
                // Entering the no-feeds mode again and then leaving it must disarm the label, so
                // the second click opens nothing.
                Field<Display>(main, "display").ChangeMode(Display.MainMode.NoFeeds);
                Field<Display>(main, "display").ChangeMode(Display.MainMode.Offline);
                Call(Status(main), typeof(Control), "OnClick", EventArgs.Empty);
                Assert.False(Field<Form>(main, "preferences").Visible);
            }
        }

        [Fact]
        public void StartWithFeedsOnOneHostShowsAllHeadlinesWithPriorAndLowCounts()
        {
            // Serve takes file name and content pairs. The third feed is RSS 1.0 (RDF), with its
            // date in dc:date.
            var site = TestHost.Serve("low.xml", TestHost.Rss("Low", "http://low.example/", "a", "b", "c", "d", "e"),
                "prior.xml", TestHost.Rss("Prior", "http://prior.example/", "p"),
                "rdf.xml", "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns=\"http://purl.org/rss/1.0/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">" +
                "<channel rdf:about=\"http://rdf.example/\"><title>Rdf</title><link>http://rdf.example/</link></channel>" +
                "<item rdf:about=\"http://rdf.example/r\"><title>r</title><link>http://rdf.example/r</link><dc:date>2026-01-01</dc:date></item></rdf:RDF>");
            Prepare(new Uri(site + "low.xml"), new Uri(site + "prior.xml"), new Uri(site + "rdf.xml"));
            // The prior flag is set before Open so the first download already sorts that feed's
            // headline first.
            Subscription.Instance[new Uri(site + "prior.xml")].Prior = true;
            using (var main = Open())
            {
                var display = Field<Display>(main, "display");
                TestHost.WaitFor(() => Kernel.Instance.DownloadStatus == DownloadStatus.Finished && display.Reader.Visible);
                Assert.Equal("1 / 6", Field<WinLabel>(display, "labelCount").Text);
                Assert.Equal("p", Inbox.Instance[0].Title);
                Assert.Contains(Inbox.Instance, h => h.Title == "r" && h.FeedName == "Rdf");
            }
        }

        [Fact]
        public void StartWithFeedsButNothingNewSaysNoHeadlines()
        {
            var site = TestHost.Serve("empty.xml", TestHost.Rss("Empty", "http://empty.example/"));
            using (var main = Start(null, new Uri(site + "empty.xml")))
                TestHost.WaitFor(() => Status(main).Text == Misc.Text(6));
        }

        [Fact]
        public void HeadlinesLeaveOutReadDuplicateAndUncheckedCategories()
        {
            // The feed holds one new item twice, one item marked read below, and one item in the
            // unchecked Sport category. Only a single "new" should reach the inbox.
            var site = TestHost.Serve("mixed.xml", "<rss version=\"2.0\"><channel><title>Mixed</title><link>http://mixed.example/</link>" +
                "<item><title>new</title><link>http://mixed.example/new</link></item>" +
                "<item><title>read</title><link>http://mixed.example/read</link></item>" +
                "<item><title>new</title><link>http://mixed.example/new</link></item>" +
                "<item><title>sport</title><link>http://mixed.example/sport</link><category>Sport</category></item>" +
                "</channel></rss>");
            TestHost.Reset();
            var feed = new Uri(site + "mixed.xml");
            Subscription.Instance.AddFeed(feed, "Mixed");
            Subscription.Instance.AddFeedCategory(feed, "Sport", false);
            Read.Instance.MarkAsRead(new Headline(new Uri("http://mixed.example/read"), "read", feedUrl: feed, readDate: DateTime.Now));
            Kernel.Instance.InitializeFeeds();
            Assert.Equal(1, Inbox.Instance.Count);
            Assert.Equal("new", Inbox.Instance[0].Title);
        }

        [Fact]
        public void LeftClickOpensTheHeadlineAndMarksItRead()
        {
            var site = TestHost.Serve("click.xml", TestHost.Rss("Click", "http://click.example/", "one"));
            // The log is deleted first so that waiting for it to exist detects only this test's
            // browser launch.
            File.Delete(TestHost.BrowserLog);
            using (var main = Start(null, new Uri(site + "click.xml")))
            {
                var reader = Field<Display>(main, "display").Reader;
                TestHost.WaitFor(() => reader.Visible && Inbox.Instance.Count == 1);
                // The mouse is moved over the reader before clicking at the same point, as a real
                // click would be.
                Call(reader, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
                Call(reader, typeof(Control), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                TestHost.WaitFor(() => File.Exists(TestHost.BrowserLog));
                Assert.Contains("http://click.example/one", File.ReadAllText(TestHost.BrowserLog));
                Assert.True(Read.Instance.IsRead(new Uri("http://click.example/one")));
                Assert.Equal(0, Inbox.Instance.Count);
            }
        }

        [Fact]
        public void RemovingAFeedDropsItsHeadlinesPriorOrNot()
        {
            TestHost.Reset();
            // Port 1 serves nothing, so these feeds never download and the inbox holds only the
            // headlines added by hand.
            var low = new Uri("http://127.0.0.1:1/low");
            var prior = new Uri("http://127.0.0.1:1/prior");
            Subscription.Instance.AddFeed(low, "Low");
            Subscription.Instance.AddFeed(prior, "Prior");
            Subscription.Instance[prior].Prior = true;
            // This adds two low headlines and one prior headline.
            foreach (var feed in new[] { low, prior, low })
                Inbox.Instance.Add(new Headline(new Uri(feed + "/" + Guid.NewGuid()), "t", feedUrl: feed));
            Kernel.Instance.Preferences_RemoveFeed(low);
            Assert.Equal(0, Inbox.Instance.CountLow);
            // a low feed no longer active
            Inbox.Instance.Add(new Headline(new Uri(low + "/x"), "x", feedUrl: low));
            // Only prior is listed as active, so the low headline added again is erased while the
            // prior one stays.
            Inbox.Instance.EraseUnactivedFeedsItems(new[] { prior });
            Assert.Equal(0, Inbox.Instance.CountLow);
            Assert.Equal(1, Inbox.Instance.CountPrior);
            Kernel.Instance.Preferences_RemoveFeed(prior);
            Assert.Equal(0, Inbox.Instance.Count);
        }

        [Fact]
        public void SettingsKeepEverythingAcrossARestart()
        {
            TestHost.Reset();
            // The address and name hold &, < and >, and later values hold $, a space and non-ASCII
            // text, to check they survive XML escaping.
            var feed = new Uri("http://example.org/feed?a=1&b=2");
            Subscription.Instance.AddFeed(feed, "Feed <One> & Co");
            Subscription.Instance[feed].Prior = true;
            Subscription.Instance.AddFeedCategory(feed, "Tech", false);
            Read.Instance.MarkAsRead(new Headline(new Uri("http://example.org/read"), "Read one", feedUrl: feed, readDate: DateTime.Now));
            Inbox.Instance.Add(new Headline(new Uri("http://example.org/new"), "New one", pubDate: DateTime.Now, feedUrl: feed, feedName: "Feed <One> & Co", description: "About it"));
            var s = Settings.Instance;
            s.SearchInterval = 7;
            s.ShowTrayIcon = false;
            s.TextColour = Color.FromArgb(1, 2, 3);
            s.LineColor = Color.FromArgb(200, 10, 20, 30);
            s.Margin = 9;
            s.GoogleEmail = "me@example.org";
            s.GooglePassword = "pa$$ wörd";
            s.TwitterAccessToken = "token";
            s.TwitterTokenSecret = "secret";
            s.SpacesUserName = "r&d <team>";
            s.Save();
            // The password must not appear in plain text in the saved file.
            Assert.DoesNotContain("pa$$", File.ReadAllText(Settings.SettingsFile));
            // An option value that is not a boolean leaves that option alone, not the rest.
            File.WriteAllText(Settings.SettingsFile, File.ReadAllText(Settings.SettingsFile).Replace("<settings>", "<settings><options><key>hideOnStart</key><value>no</value></options>"));

            // Reset(false) serves as the restart here: the settings file written above is kept and
            // read again.
            TestHost.Reset(false);
            s = Settings.Instance;
            var loaded = Subscription.Instance[feed];
            Assert.Equal("Feed <One> & Co", loaded.Name);
            Assert.True(loaded.Prior);
            Assert.False(loaded.IsSubscribedCategory("Tech"));
            Assert.True(Read.Instance.IsRead(new Uri("http://example.org/read")));
            var inbox = Assert.Single(s.Inbox);
            Assert.Equal(new Uri("http://example.org/new"), inbox.URL);
            Assert.Equal("New one", inbox.Title);
            Assert.Equal("About it", inbox.Description);
            Assert.Equal(7, s.SearchInterval);
            Assert.False(s.ShowTrayIcon);
            // ARGB values are compared because Color equality also compares how the colour was
            // made, not just its value.
            Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), s.TextColour.ToArgb());
            Assert.Equal(Color.FromArgb(200, 10, 20, 30).ToArgb(), s.LineColor.ToArgb());
            Assert.Equal(9, s.Margin);
            Assert.Equal("pa$$ wörd", s.GooglePassword);
            Assert.Equal("secret", s.TwitterTokenSecret);
            Assert.Equal("r&d <team>", s.SpacesUserName);
            Assert.Null(s.WindowPosition);
        }

        [Fact]
        public void OptionsAreKeptInSettingsWhenPreferencesClose()
        {
            using (var main = Start(null))
            {
                Call(main, typeof(Main.Main), "ShowPreferences");
                var preferences = Field<Form>(main, "preferences");
                var options = Field<Control>(preferences, "options");
                Field<CheckBox>(options, "checkTrayIcon").Checked = false;
                Field<CheckBox>(options, "checkNewsNotify").Checked = true;
                // Clearing the tray icon box is expected not to stick, and ShowTrayIcon is still
                // true after the restart.
                Assert.True(Field<CheckBox>(options, "checkTrayIcon").Checked);
                Field<RadioButton>(options, "radioManualUpdate").Checked = true;
                Field<RadioButton>(options, "radioButtonDrawMoveEffectUp").Checked = true;
                Field<NumericUpDown>(options, "numericSearchInterval").Value = 5;
                preferences.Close();
            }
            TestHost.Reset(false);
            Assert.True(Settings.Instance.ShowNewsNotify);
            Assert.True(Settings.Instance.ShowTrayIcon);
            // Choosing manual update is expected to store the Notify update mode.
            Assert.Equal(Settings.UpdateOptions.Notify, Settings.Instance.UpdateMode);
            Assert.Equal(Reader.Direction.Up, Settings.Instance.DrawMoveEffectDirection);
            Assert.Equal(5, Settings.Instance.SearchInterval);
        }

        [Fact]
        public void NoSavedPositionLeavesTheWindowWhereTheSystemPutsIt()
        {
            TestHost.Reset();
            Settings.Instance.Save();
            TestHost.Reset(false);
            using (var main = new Main.Main())
            {
                Assert.Null(Settings.Instance.WindowPosition);
                // With no saved position, the form must not be placed manually.
                Assert.NotEqual(FormStartPosition.Manual, main.StartPosition);
            }
        }

        [Fact]
        public void FeedLinkOnTheCommandLineOpensPreferencesWithIt()
        {
            using (var main = Start(new[] { "feed://127.0.0.1:1/cmd.xml" }))
            {
                var preferences = Field<Form>(main, "preferences");
                Assert.True(preferences.Visible);
                // The feed: scheme given on the command line is expected to reach the feed box as
                // http.
                Assert.Equal("http://127.0.0.1:1/cmd.xml", Field<TextBox>(Field<Control>(preferences, "feed"), "textBoxFeedUrl").Text);
            }
        }

        [Fact]
        public void TrayMenuAndKeysDoWhatTheySay()
        {
            File.Delete(TestHost.BrowserLog);
            var site = TestHost.Serve("prior.xml", TestHost.Rss("Prior", "http://prior.example/", "p1", "p2"), "low.xml", TestHost.Rss("Low", "http://low.example/", "l1", "l2", "l3"));
            Prepare(new Uri(site + "prior.xml"), new Uri(site + "low.xml"));
            Subscription.Instance[new Uri(site + "prior.xml")].Prior = true;
            Settings.Instance.ShowNewsNotify = true;
            using (var main = Open())
            {
                var tray = Field<NotifyIcon>(main, "tray");
                // The news balloon names prior and low feeds, each with its own count, and stays
                // away while nothing is new; a new prior headline brings it back.
                Form balloon = null;
                // The balloon is found by its type name, since the type is not referenced here.
                TestHost.WaitFor(() => (balloon = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "BalloonWindow")) != null);
                // Two prior and three low headlines make 5, shown as "(5)".
                Assert.Equal("(5)", Field<string>(balloon, "title"));
                Assert.Equal("Low (3)\nPrior (2)", Field<string>(balloon, "text"));
                // The tag is cleared first, so its staying null shows that TrayMeetNews did
                // nothing while nothing was new.
                tray.Tag = null;
                Call(main, typeof(Main.Main), "TrayMeetNews");
                Assert.Null(tray.Tag);
                Inbox.Instance.Add(new Headline(new Uri("http://prior.example/p3"), "p3", feedUrl: new Uri(site + "prior.xml"), feedName: "Prior"));
                // One new prior headline brings the total to 6 and brings the balloon back.
                Call(main, typeof(Main.Main), "TrayMeetNews");
                Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "BalloonWindow" && Field<string>(f, "title") == "(6)");
                // This finds a tray menu item by its display text, giving null if none matches.
                MenuItem Item(int text) { foreach (MenuItem item in tray.ContextMenu.MenuItems) if (item.Text == Misc.Text(text)) return item; return null; }
                Item(7).PerformClick();
                Assert.Equal(new Point(20, 20), main.Location);
                Item(13).PerformClick();
                Assert.False(tray.Visible);
                Assert.False(Settings.Instance.ShowTrayIcon);
                Item(11).PerformClick();
                Assert.True(Field<Form>(main, "preferences").Visible);
                Call(main, typeof(Main.Main), "Main_KeyUp", main, new KeyEventArgs(Keys.F1));
                TestHost.WaitFor(() => File.Exists(TestHost.BrowserLog));
                Assert.Contains("http://feedviewer.example/help/", File.ReadAllText(TestHost.BrowserLog));
                // Escape is expected to close the main window, disposing it.
                Call(main, typeof(Main.Main), "Main_KeyUp", main, new KeyEventArgs(Keys.Escape));
                TestHost.WaitFor(() => main.IsDisposed);
            }
        }

        [Fact]
        public void HttpsRssLinksAndAtomLinksWithoutRelOrTypeGiveHeadlines()
        {
            var site = TestHost.Serve("secure.xml", TestHost.Rss("Secure", "https://secure.example/", "s"),
                "atom.xml", "<feed xmlns=\"http://www.w3.org/2005/Atom\"><title>Atom</title><entry><title>a</title><link href=\"http://atom.example/a\"/></entry></feed>");
            TestHost.Reset();
            Subscription.Instance.AddFeed(new Uri(site + "secure.xml"), "Secure");
            Subscription.Instance.AddFeed(new Uri(site + "atom.xml"), "Atom");
            Kernel.Instance.InitializeFeeds();
            Assert.Contains(Inbox.Instance, h => h.URL == new Uri("https://secure.example/s"));
            Assert.Contains(Inbox.Instance, h => h.URL == new Uri("http://atom.example/a"));
        }

        [Fact]
        public void LowHeadlinesLeaveByAddressReadIdsCountAndEqualItemsShareASet()
        {
            TestHost.Reset();
            var feed = new Uri("http://127.0.0.1:1/store");
            Subscription.Instance.AddFeed(feed, "Store");
            var low = new Uri("http://store.example/low");
            Inbox.Instance.Add(new Headline(low, "low", feedUrl: feed));
            // A low headline is removed by its address alone.
            Inbox.Instance.Delete(low);
            Assert.Equal(0, Inbox.Instance.Count);
            // a read item loaded with its ID, as from the Windows feed list
            Read.Instance.Load(new Headline(new Uri("http://store.example/a"), "a", feedUrl: feed, id: "g1", readDate: DateTime.Now));
            // A different link with the same ID g1 counts as read, because read items are matched
            // by ID here.
            Assert.True(Read.Instance.IsRead(new Headline(new Uri("http://store.example/b"), "b", feedUrl: feed, id: "g1")));
            var headlines = new System.Collections.Generic.HashSet<Headline> { new Headline(null, "c", id: "g2") };
            // Headlines with the same ID are expected to be equal, even when one has no URL and
            // their titles differ.
            Assert.Contains(new Headline(new Uri("http://store.example/d"), "d", id: "g2"), headlines);
            // Category names compare without regard to case, so "Tech" and "tech" form one set
            // entry.
            Assert.Single(new System.Collections.Generic.HashSet<Category> { new Category("Tech", true), new Category("tech", true) });
        }
    }
}
