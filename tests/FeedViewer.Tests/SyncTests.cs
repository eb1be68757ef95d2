/*
 * Runs the Sync preferences panel and Client against a FeedViewerSync service. The tests cover an
 * account's life through the panel's buttons, a refused sign-in, and which read headlines a sync
 * asks the server for. Passwords travel as the lowercase hex SHA-1 that Hash builds. Each test
 * uses a new user name from NewUser so runs do not collide on the service. Click fills the boxes,
 * presses a button, waits for the panel to be enabled again and returns the result label's text.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Wellara.FeedViewer.Sync;
using Wellara.FeedViewer.Sync.SyncV1;
using Xunit;
using Panel = Wellara.FeedViewer.Preferences.Sync;

namespace Wellara.FeedViewer.Tests
{
    /// <summary>
    /// The sync account in the Sync tab against the sync service's stand-in, and the read-list rules.
    /// </summary>
    public class SyncTests
    {
        /// <summary>
        /// Lowercase hex SHA-1 of the UTF-8 bytes, 40 characters long. The tests compare it with
        /// Settings.SpacesPasswordHash, so the panel must store this same form.
        /// </summary>
        static string Hash(string password)
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
        }

        static string NewUser()
        {
            // "u" followed by a 32-digit GUID without dashes.
            return "u" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Fills the panel's boxes (null leaves one as it is), clicks the button and waits for the answer.
        /// </summary>
        static string Click(Panel panel, string button, string user = null, string password = null, string newPassword = null)
        {
            foreach (var box in new[] { Tuple.Create("textUserName", user), Tuple.Create("textPassword", password), Tuple.Create("textNewPassword", newPassword) })
                if (box.Item2 != null)
                    MainTests.Field<TextBox>(panel, box.Item1).Text = box.Item2;
            var b = MainTests.Field<Button>(panel, button);
            // A disabled button fails here, with the button's name as the message.
            Assert.True(b.Enabled, button);
            MainTests.Call(b, typeof(Control), "OnClick", EventArgs.Empty);
            // The result is read only once the panel is enabled again.
            TestHost.WaitFor(() => panel.Enabled);
            return MainTests.Field<System.Windows.Forms.Label>(panel, "labelResult").Text;
        }

        [Fact]
        public void SyncTabCreatesSignsOutSignsInSyncsUploadsReadAndChangesPassword()
        {
            var site = TestHost.Serve("a.xml", TestHost.Rss("A", "http://a.example/", "1", "2", "3"), "b.xml", TestHost.Rss("B", "http://b.example/", "4"));
            Uri a = new Uri(site + "a.xml"), b = new Uri(site + "b.xml");
            var user = NewUser();
            using (var main = MainTests.Start(null, a))
            {
                var service = new FeedViewerSync();
                TestHost.WaitFor(() => Inbox.Instance.Count == 3);
                MainTests.Call(main, main.GetType(), "ShowPreferences");
                var prefs = MainTests.Field<Form>(main, "preferences");
                var panel = MainTests.Field<Panel>(prefs, "sync");
                // With no account stored, sign-in and sign-out both start disabled.
                Assert.False(MainTests.Field<Button>(panel, "buttonSignIn").Enabled);
                Assert.False(MainTests.Field<Button>(panel, "buttonSignOut").Enabled);

                // Creating the account stores the name and the password hash in Settings, and the
                // subscribed feed a later reaches the service.
                Assert.Equal(Misc.Text(40), Click(panel, "buttonCreate", user, "secret"));
                Assert.Equal(user, Settings.Instance.SpacesUserName);
                Assert.Equal(Hash("secret"), Settings.Instance.SpacesPasswordHash);
                TestHost.WaitFor(() => service.GetSubscribedFeeds(user, Hash("secret")).Contains(a.ToString()));
                // A second create with the boxes unchanged is refused.
                Assert.Equal("The account could not be created", Click(panel, "buttonCreate"));

                // Sign-out clears the stored hash and disables itself; the name is kept, as the
                // check after the reset shows.
                Click(panel, "buttonSignOut");
                Assert.Null(Settings.Instance.SpacesPasswordHash);
                Assert.False(MainTests.Field<Button>(panel, "buttonSignOut").Enabled);

                // The server now holds feeds a and b with headline 1 of a read. Sign-in pulls both
                // feeds and hides 1, leaving 2, 3 and 4 in the inbox.
                service.SetSubscribedFeeds(user, Hash("secret"), "<subscription><feed><url>" + a + "</url></feed><feed><url>" + b + "</url></feed></subscription>");
                service.HeadlinesRead(user, Hash("secret"), new[] { "http://a.example/1" });
                Assert.Equal(Misc.Text(40), Click(panel, "buttonSignIn"));
                Assert.Equal(new[] { a, b }, Subscription.Instance.Subscriptions.Select(f => f.URL));
                Assert.Equal(2, MainTests.Field<ListBox>(MainTests.Field<Control>(prefs, "feed"), "listfeeds").Items.Count);
                Assert.Equal(new[] { "2", "3", "4" }, Inbox.Instance.Select(h => h.Title).OrderBy(t => t));

                // Deleting a headline sends it to the server as read.
                Kernel.Instance.DeleteHeadline(Inbox.Instance.First(h => h.Title == "2"));
                TestHost.WaitFor(() => service.GetReadHeadlines(user, Hash("secret"), 0, true, 0, true, new int[0], new int[0]).Contains("http://a.example/2"));

                // Only the new-password box is filled; the user name and old password stay from
                // earlier clicks.
                Assert.Equal("The password was changed", Click(panel, "buttonChangePassword", newPassword: "better"));
                Assert.Equal(Hash("better"), Settings.Instance.SpacesPasswordHash);
                prefs.Close();
            }
            // After the reset the user name is still stored and Client verifies, so the changed
            // password was saved.
            TestHost.Reset(false);
            Assert.Equal(user, Settings.Instance.SpacesUserName);
            Assert.True(Client.Instance.Verify());
        }

        [Fact]
        public void AWrongPasswordRefusesAndErasesTheStoredOne()
        {
            MainTests.Prepare();
            bool result, done;
            var user = NewUser();
            // The account is made directly on the service with the right hash, and the panel then
            // signs in with "wrong".
            new FeedViewerSync().CreateUser(user, Hash("right"), out result, out done);
            Settings.Instance.SpacesUserName = user;
            Settings.Instance.SpacesPasswordHash = Hash("right");
            using (var panel = new Panel())
                Assert.Equal("Sign-in failed", Click(panel, "buttonSignIn", user, "wrong"));
            // A refused sign-in erases the stored hash.
            Assert.Null(Settings.Instance.SpacesPasswordHash);
        }

        [Fact]
        public void ReadHeadlinesAsksOnlyForIdsOutsideTheCachedRangeAndInItsGaps()
        {
            MainTests.Prepare();
            var user = NewUser();
            var service = new FeedViewerSync();
            bool result, done;
            service.CreateUser(user, Hash("pw"), out result, out done);
            var urls = Enumerable.Range(1, 6).Select(i => "http://r.example/" + i).ToArray();
            // The service numbers the six read URLs 1 to 6.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, service.HeadlinesRead(user, Hash("pw"), urls));
            Settings.Instance.SpacesUserName = user;
            Settings.Instance.SpacesPasswordHash = Hash("pw");
            // Ids 2 and 4 are cached locally, so only the outside ids 1, 5 and 6 and the gap id 3
            // are fetched, which gives urls 0, 2, 4 and 5.
            Client.Instance.Load(new Uri(urls[1]), 2);
            Client.Instance.Load(new Uri(urls[3]), 4);
            System.Collections.Generic.List<Feed> feeds;
            System.Collections.Generic.List<Headline> read;
            Client.Instance.SyncWithServer(out feeds, out read);
            // No feeds were uploaded to this account, so none come back.
            Assert.Empty(feeds);
            Assert.Equal(new[] { urls[0], urls[2], urls[4], urls[5] }, read.Select(h => h.URL.ToString()));
        }
    }
}
