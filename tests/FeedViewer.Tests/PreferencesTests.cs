/*
 * Drives the Preferences window through a freshly built Main, reaching private controls and fields
 * by reflection, and checks subscribing, priority switches, category filtering, OPML import, work
 * done after the window closes, and skin changes. Every test either calls Open directly or first
 * seeds Subscription and then calls Open. It then acts on controls and waits with TestHost.WaitFor
 * until background downloads settle in Inbox or Subscription. The constructor resets TestHost
 * before each test, since xUnit builds a new instance per test. Dispose closes the window,
 * disposes main and restores the thread's background flag, so no state leaks between tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Wellara.FeedViewer.Preferences;
using Wellara.FeedViewer.Utils;
using Xunit;

namespace Wellara.FeedViewer.Tests
{
    /// <summary>
    /// The Preferences window as Main opens it: Feeds (subscribe, priority, categories, import)
    /// and Skin panels.
    /// </summary>
    public class PreferencesTests : IDisposable
    {
        /// <summary>
        /// Set by Open. Dispose checks prefs and main for null because a test can throw before Open
        /// has run, for example while serving its files.
        /// </summary>
        Main.Main main;
        Preferences.Preferences prefs;
        Feeds feeds;
        /// <summary>
        /// The thread's IsBackground value on entry, put back by Dispose.
        /// </summary>
        bool background;

        public PreferencesTests()
        {
            TestHost.Reset();
            TestHost.WebStandIn();
            // The program's UI thread is a foreground thread; Misc.ThrowWhenExecuteOnBackground
            // tells it from workers by that.
            background = Thread.CurrentThread.IsBackground;
            Thread.CurrentThread.IsBackground = false;
        }

        public void Dispose()
        {
            if (prefs != null) prefs.Close();
            if (main != null) main.Dispose();
            Thread.CurrentThread.IsBackground = background;
        }

        /// <summary>
        /// Builds Main and opens its Preferences window through the ShowPreferences handler, using
        /// a null sender and empty args. It then takes the window and its Feeds panel out of the
        /// private fields preferences and feed, and waits until the panel is visible so that tests
        /// act on a shown panel.
        /// </summary>
        void Open()
        {
            main = new Main.Main();
            main.ShowPreferences(null, EventArgs.Empty);
            prefs = Get<Preferences.Preferences>(main, "preferences");
            feeds = Get<Feeds>(prefs, "feed");
            TestHost.WaitFor(() => feeds.Visible);
        }

        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null, so the
        /// call throws NullReferenceException; a wrong T throws InvalidCastException.
        /// </summary>
        static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static void Click(Control control)
        {
            // Calls the protected Control.OnClick directly, which raises Click on controls that
            // lack PerformClick, such as the switches and command links.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        static string Page(params string[] feeds)
        {
            // Builds a page whose head holds one RSS alternate link per name. Page("b") gives the
            // title "b feed" and the href "b.xml", relative to the page, and the subscribe test
            // expects that title back as the feed's name.
            return "<html><head>" + string.Concat(feeds.Select(f => "<link rel=\"alternate\" type=\"application/rss+xml\" title=\"" + f + " feed\" href=\"" + f + ".xml\">")) + "</head><body></body></html>";
        }

        static string[] Titles()
        {
            // Sorted titles of every headline in the inbox, so assertions do not depend on
            // download order.
            return Inbox.Instance.Select(h => h.Title).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void SubscribeByAddressByPageAndByChooser()
        {
            // Feed A with two items, a page linking the single feed B, and a page linking the two
            // feeds C and D.
            var site = TestHost.Serve("a.xml", TestHost.Rss("A", "http://a/", "a1", "a2"), "one.html", Page("b"), "b.xml", TestHost.Rss("B", "http://b/", "b1"),
                "two.html", Page("c", "d"), "c.xml", TestHost.Rss("C", "http://c/", "c1"), "d.xml", TestHost.Rss("D", "http://d/", "d1"));
            Open();
            var text = Get<TextBox>(feeds, "textBoxFeedUrl");
            var add = Get<Button>(feeds, "buttonAdd");
            Func<string, bool> subscribed = name => Subscription.Instance.IsSubscribedFeed(new Uri(site + name));

            // Text without a dot keeps Add disabled, while a full URL enables it.
            text.Text = "nodot";
            Assert.False(add.Enabled);
            text.Text = site + "a.xml";
            Assert.True(add.Enabled);
            // The click clears the box and disables Add again, while the feed is fetched in the
            // background; hence the wait on the inbox count.
            add.PerformClick();
            Assert.Equal("", text.Text);
            Assert.False(add.Enabled);
            TestHost.WaitFor(() => Inbox.Instance.Count == 2);
            Assert.True(subscribed("a.xml"));
            Assert.Equal(new[] { "a1", "a2" }, Titles());

            // One feed link on a page: added at once under the link's title.
            text.Text = site + "one.html";
            add.PerformClick();
            TestHost.WaitFor(() => subscribed("b.xml"));
            Assert.Equal("b feed", Subscription.Instance[new Uri(site + "b.xml")].Name);

            // Several: a chooser of command links; the clicked one is subscribed.
            text.Text = site + "two.html";
            add.PerformClick();
            CommandLink[] links = null;
            // The chooser can appear in any open form, so the test polls every open form until
            // exactly two command links exist and keeps them in links.
            TestHost.WaitFor(() => (links = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<CommandLink>()).ToArray()).Length == 2);
            Assert.Equal(new[] { "c feed", "d feed" }, links.Select(l => l.HeaderText));
            Click(links[1]);
            TestHost.WaitFor(() => subscribed("d.xml"));
            TestHost.WaitFor(() => Inbox.Instance.Count == 4); // a1, a2, b1, d1: the Add workers are done
            // C was offered but not clicked, so it stays unsubscribed, and the chooser's form is
            // gone or disposed afterwards.
            Assert.False(subscribed("c.xml"));
            Assert.True(links[1].FindForm() == null || links[1].FindForm().IsDisposed);
        }

        [Fact]
        public void SwitchSetsPriorAndFollowsScroll()
        {
            // Ten named feeds give the list rows to scroll. The test never waits for them to
            // download.
            for (int i = 0; i < 10; i++)
                Subscription.Instance.AddFeed(new Uri("http://127.0.0.1:9/p" + i), "P" + i);
            Open();
            var list = Get<ScrollListBox>(feeds, "listfeeds");
            // The switches belong to on-screen row positions, not to feeds: switches[i] shows row
            // TopIndex + i, as the scroll step below checks.
            var switches = Get<List<Switch>>(feeds, "switches");
            var row = (Feed)list.Items[1];

            // Clicking the second switch marks row 1 as prior and turns that switch on, while row
            // 0 stays as it was.
            Click(switches[1]);
            Assert.True(row.Prior);
            Assert.True(switches[1].Value);
            Assert.False(((Feed)list.Items[0]).Prior);

            // Scrolled one row down, the top switch stands beside row 1.
            list.TopIndex = 1;
            TestHost.WaitFor(() => switches[0].Value);
            Assert.False(switches[1].Value);
        }

        [Fact]
        public void CategoriesListedAndUncheckedOnesStayOut()
        {
            // Items x1 and y1 carry the categories X and Y, and n1 carries none.
            var site = TestHost.Serve("cat.xml", "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Cat</title><link>http://cat/</link>"
                + "<item><title>x1</title><link>http://cat/x1</link><category>X</category></item>"
                + "<item><title>y1</title><link>http://cat/y1</link><category>Y</category></item>"
                + "<item><title>n1</title><link>http://cat/n1</link></item></channel></rss>");
            var url = new Uri(site + "cat.xml");
            Subscription.Instance.AddFeed(url, "Cat");
            // The categories are registered before Open so the panel lists them, and both start
            // checked.
            Subscription.Instance.AddFeedCategories(url, new List<string> { "X", "Y" });
            Open();
            var box = Get<CheckedListBox>(feeds, "categoryiesBox");
            // Selects the only feed and shows the categories tab before the box is read.
            Get<ListBox>(feeds, "listfeeds").SelectedIndex = 0;
            var tabs = Get<TabControl>(feeds, "tabsFeed");
            tabs.SelectedTab = tabs.TabPages["tabCategoryies"];
            Assert.Equal(new object[] { "X", "Y" }, box.Items.Cast<object>());
            Assert.Equal(2, box.CheckedItems.Count);

            // Deselect all and Select all change the Subscribed flags in Subscription, not just
            // the ticks in the box.
            Get<Button>(feeds, "buttonDeselectAll").PerformClick();
            Assert.Empty(box.CheckedItems);
            Assert.DoesNotContain(Subscription.Instance[url].Categories, c => c.Subscribed);
            Get<Button>(feeds, "buttonSelectAll").PerformClick();
            Assert.DoesNotContain(Subscription.Instance[url].Categories, c => !c.Subscribed);
            // The user unticks X.
            box.SelectedIndex = 0;
            box.SetItemChecked(0, false);

            // Reloading the feeds leaves out x1, whose category is unticked, and keeps y1 and the
            // uncategorised n1.
            Kernel.Instance.InitializeFeeds();
            Assert.Equal(new[] { "n1", "y1" }, Titles());
        }

        [Fact]
        public void ImportSubscribesAndDownloads()
        {
            var site = TestHost.Serve("i1.xml", TestHost.Rss("I1", "http://i1/", "i1a", "i1b"), "i2.xml", TestHost.Rss("I2", "http://i2/", "i2a"));
            // The second outline has no title, so the test checks only that its feed is
            // subscribed, not its name.
            var opml = Path.Combine(TestHost.Scratch, "import.opml");
            File.WriteAllText(opml, "<opml version=\"1.0\"><body><outline title=\"I1\" xmlUrl=\"" + site + "i1.xml\"/><outline xmlUrl=\"" + site + "i2.xml\"/></body></opml>");
            Open();

            // The import thread must leave the feed list to the window's thread.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                // Invoked by reflection with a dialog that already names the OPML file and a fresh
                // CancelEventArgs.
                feeds.GetType().GetMethod("ImportSubscriptionAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(feeds, new object[] { new OpenFileDialog { FileName = opml }, new CancelEventArgs() });
                // Three items in all: i1a, i1b and i2a. The finally block turns the cross-thread
                // check off again even if the wait times out.
                TestHost.WaitFor(() => Inbox.Instance.Count == 3);
            }
            finally { Control.CheckForIllegalCrossThreadCalls = false; }
            Assert.Equal("I1", Subscription.Instance[new Uri(site + "i1.xml")].Name);
            Assert.True(Subscription.Instance.IsSubscribedFeed(new Uri(site + "i2.xml")));
            Assert.Equal(new[] { "i1a", "i1b", "i2a" }, Titles());
        }

        [Fact]
        public void AClosedPreferencesWindowIgnoresLaterChangesAndDownloads()
        {
            var site = TestHost.Serve("late.xml", TestHost.Rss("Late", "http://late/", "l1"));
            Open();
            // The OK button dismisses the window before the worker starts.
            Get<Button>(prefs, "buttonOK").PerformClick();
            Exception error = null;
            // A worker thread adds and loads a feed after the window is gone. Any exception is
            // caught into error, because an uncaught one on a thread would end the test process
            // instead of failing the assert.
            var worker = new Thread(() =>
            {
                try { Kernel.Instance.Preferences_AddFeed(new Uri(site + "late.xml"), "Late"); Kernel.Instance.InitializeFeeds(); }
                catch (Exception e) { error = e; }
            });
            worker.Start();
            TestHost.WaitFor(() => !worker.IsAlive);
            Assert.Null(error);
            Assert.Equal(new[] { "l1" }, Titles());
        }

        [Fact]
        public void SkinChangeReskinsAtOnce()
        {
            Open();
            var skin = Get<Skin>(prefs, "skin");
            // A left click at x=150, y=20 on the bar switches to the Skin panel and hides Feeds,
            // as the next asserts show.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<Bar>(prefs, "bar"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 150, 20, 0) });
            Assert.True(skin.Visible);
            Assert.False(feeds.Visible);
            var margin = Get<NumericUpDown>(skin, "numericMargin");
            // The margin starts at 6, so setting it to 9 is a real change.
            Assert.Equal(6, margin.Value);
            int reskins = 0;
            prefs.ReskinRequired += (s, e) => reskins++;

            // A single change raises ReskinRequired exactly once, stores 9 in Settings.Margin and
            // reaches Main's display as its Border immediately.
            margin.Value = 9;
            Assert.Equal(1, reskins);
            Assert.Equal(9, Settings.Instance.Margin);
            Assert.Equal(9, Get<Main.Display>(main, "display").Border);
        }
    }
}
