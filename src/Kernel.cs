/*
 * Keeps one set of feed subscriptions and one inbox of unread headlines in step with a sync
 * server, GoogleReader, Windows RSS and Twitter. A single instance is created on first access and
 * subscribes to WindowsPlatform events, network-availability changes and a periodic timer.
 * StartUpSequence runs on each of these triggers: it checks the network, merges feeds from the
 * server, then GoogleReader, then Windows RSS, and then fills the inbox through AddHeadline. Every
 * new headline goes through AddHeadline, which decides between the inbox and marking it read
 * everywhere. User actions from preferences and headline clicks are spread by hand to each store,
 * followed by a feed upload to the server.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Wellara.FeedViewer
{
    /// <summary>
    /// Hub for all tasks and the app itself.
    /// </summary>
    class Kernel : IRssPlatform
    {
        /// <summary>
        /// The constructor runs only once, from Instance, so each event handler is attached exactly
        /// once.
        /// </summary>
        private Kernel()
        {
            WindowsPlatform.Instance.FeedAdded += WindowsPlatform_FeedAdded;
            WindowsPlatform.Instance.FeedDeleted += WindowsPlatform_FeedDeleted;
            WindowsPlatform.Instance.HeadlineNew += WindowsPlatform_HeadlineNew;
            WindowsPlatform.Instance.HeadlineRead += WindowsPlatform_HeadlineRead;
            NetworkChange.NetworkAvailabilityChanged += StartUpSequence;

            // SearchInterval is taken as minutes and turned into milliseconds, so 15 gives 15 * 60
            // * 1000 = 900000.
            var timeInMilliseconds = Settings.Instance.SearchInterval * 60 * 1000;

            // The first tick comes after one full interval, not at once, so the first sequence
            // must be started by calling StartUpSequence.
            feedRefresher = new Timer(StartUpSequence, null, timeInMilliseconds, timeInMilliseconds);
        }

        /// <summary>
        /// Headlines from feeds that are not subscribed are dropped without any trace. Every
        /// headline from a subscribed feed has its title recorded before the read and duplicate
        /// checks run.
        /// </summary>
        internal void AddHeadline(Headline headline)
        {
            if (Subscription.Instance.IsSubscribed(headline))
            {
                Read.Instance.AddHeadlineTitle(headline);
                // The inbox gets the headline only if it is unread in Read, WindowsPlatform and
                // GoogleReader, its category is subscribed, and it is not already in the inbox.
                // For example, an unread headline whose category is unsubscribed takes the else
                // branch.
                if (!(Read.Instance.IsRead(headline) || !Subscription.Instance.IsSubscribedCategory(headline) ||
               WindowsPlatform.Instance.IsRead(headline) || GoogleReader.Instance.IsRead(headline) || Inbox.Instance.IsDupicate(headline)))
                    Inbox.Instance.Add(headline);
                else
                {
                    // Any headline rejected above, whether duplicate, read elsewhere or in an
                    // unsubscribed category, is marked read in all four stores so that they agree.
                    Read.Instance.MarkAsRead(headline);
                    WindowsPlatform.Instance.MarkAsRead(headline);
                    Sync.Client.Instance.MarkAsRead(headline);
                    GoogleReader.Instance.MarkAsRead(headline);
                }
            }
        }

        /// <param name="_async">Is it start within thread or not</param>
        internal void SyncWithSpaces(object _async)
        {
            //if we're not in background thread, start the sequence in background
            if (!Misc.ThrowWhenExecuteOnBackground(Thread.CurrentThread, SyncWithSpaces))
                return;

            // When the sync client is not connected, nothing here changes.
            if (Sync.Client.Instance.Connected)
            {
                List<Feed> feedsInServer;
                List<Headline> headlinesReadInServer;

                // Both lists are filled by the server call and are used below without a null
                // check.
                Sync.Client.Instance.SyncWithServer(out feedsInServer, out headlinesReadInServer);

                //if server contains some feeds we set it as subscribed feeds, otherwise if we have some subscribed feeds we upload them
                if (feedsInServer.Count > 0)
                {
                    // Server feeds replace the local list outright. With 3 feeds on the server and
                    // 5 locally, 3 remain afterward.
                    Subscription.Instance.Subscriptions = feedsInServer;
                }
                else if (Subscription.Instance.SubscribedFeedCount > 0)
                    Sync.Client.Instance.FeedSyncUpload(null);

                //read headlines and remove them from inbox
                if (headlinesReadInServer.Count > 0)
                    foreach (var headline in headlinesReadInServer)
                        Read.Instance.MarkAsRead(headline);
                // Runs even when the list is empty, after each server-read headline has been
                // marked read locally.
                Inbox.Instance.Delete(headlinesReadInServer);

            }
        }


        /// <summary>
        /// Copies in both directions. Feeds unknown locally are added locally and to GoogleReader,
        /// then every local feed is pushed to Windows RSS, and Windows read items are loaded into
        /// Read.
        /// </summary>
        private void SyncWithWindowsRSS()
        {
            //don't sync with Windows RSS if disabled
            if (!Settings.Instance.CollaborateWithWindowsRSS)
                return;

            //stop listening
            WindowsPlatform.Instance.Listening(false);

            //get feeds from Windows RSS
            var isChange = false;
            // Listening stays off while this loop runs and while feeds are pushed back below.
            foreach (var feed in WindowsPlatform.Instance.SubscribedFeeds)
                //if feed is unknown, add the feed
                if (!Subscription.Instance.IsSubscribedFeed(feed.URL))
                {
                    //add new subscription
                    Subscription.Instance.AddFeed(feed.URL, feed.Name);
                    // Only the local list and GoogleReader get the new feed here, because Windows
                    // RSS is where it came from.
                    GoogleReader.Instance.AddFeed(feed.URL);
                    isChange = true;
                }
            //sync up changes if any
            if (isChange)
                Sync.Client.Instance.FeedSyncUpload(null);

            //pass all our feeds to Windows RSS
            foreach (var feed in Subscription.Instance.Subscriptions)
                WindowsPlatform.Instance.AddFeed(feed.URL, feed.Name);

            //get read headlines
            foreach (var headline in WindowsPlatform.Instance.ReadItems)
                Read.Instance.Load(headline);

            //start listening again
            WindowsPlatform.Instance.Listening(true);
        }

        /// <summary>
        /// Only pulls feeds from GoogleReader. Local feeds are not pushed to it here.
        /// </summary>
        private void SyncWithGoogleReader()
        {
            //we can't be connected to GoogleReader if we do not have credentials of our own
            if (!GoogleReader.Instance.Connected && GoogleReader.Instance.CredentailsOwn)
                GoogleReader.Instance.Login(Settings.Instance.GoogleEmail,Settings.Instance.GooglePassword);

            // Covers a failed login as well as the case with no own credentials.
            if (!GoogleReader.Instance.Connected)
                return;

            bool isChange = false;
            // A feed found here also goes to Windows RSS, so SyncWithWindowsRSS, which runs later,
            // already knows it.
            foreach (var feed in GoogleReader.Instance.SubscribedFeeds)
                //if feed is unknown, add the feed
                if (!Subscription.Instance.IsSubscribedFeed(feed.URL))
                {
                    //add new feed subscription
                    Subscription.Instance.AddFeed(feed.URL, feed.Name);
                    WindowsPlatform.Instance.AddFeed(feed.URL, feed.Name);
                    isChange = true;
                }

            //sync up changes
            if (isChange)
                Sync.Client.Instance.FeedSyncUpload(null);
        }

        // Preferences - events from preferences Control
        internal void Preferences_AddFeed(Uri url, string name)
        {
            // The sync server is told last, after all three local and remote lists hold the feed.
            Subscription.Instance.AddFeed(url, name);
            WindowsPlatform.Instance.AddFeed(url, name);
            GoogleReader.Instance.AddFeed(url);
            Sync.Client.Instance.FeedSyncUpload(null);
        }

        internal void Preferences_RemoveFeed(Uri url)
        {
            // The order matches Preferences_AddFeed. The inbox is also cleared of this feed's
            // headlines.
            Subscription.Instance.RemoveFeed(url);
            WindowsPlatform.Instance.RemoveFeed(url);
            GoogleReader.Instance.RemoveFeed(url);
            Inbox.Instance.DeleteAll(url);
            Sync.Client.Instance.FeedSyncUpload(null);
        }

        internal void Preferences_FeedCategoryChanged(Uri feedUrl, string name, bool subscribed)
        {
            // A category change touches only the local subscription and the server. Windows RSS
            // and GoogleReader are not told.
            Subscription.Instance.SubscribedCategory(feedUrl, name, subscribed);
            Sync.Client.Instance.FeedSyncUpload(null);
        }

        //WindowsPlatform - events from Windows RSS listener
        #region WindowsPlatform

        private void WindowsPlatform_HeadlineNew(object sender, HeadlineEventArgs e)
        {
            AddHeadline(e.Headline);
        }

        /// <summary>
        /// Windows RSS is not marked again, since the event came from it. Every other store is
        /// updated, and the inbox drops the item.
        /// </summary>
        private void WindowsPlatform_HeadlineRead(object sender, HeadlineEventArgs e)
        {
            Inbox.Instance.Delete(e.Headline);
            Read.Instance.MarkAsRead(e.Headline);
            Sync.Client.Instance.MarkAsRead(e.Headline);
            GoogleReader.Instance.MarkAsRead(e.Headline);
        }

        /// <summary>
        /// Uses this class's RemoveFeed, so GoogleReader keeps the feed that was deleted in Windows
        /// RSS.
        /// </summary>
        private void WindowsPlatform_FeedDeleted(object sender, FeedEventArgs e)
        {
            RemoveFeed(e.Url);
            Sync.Client.Instance.FeedSyncUpload(null);
        }

        /// <summary>
        /// Added only locally and on the server. GoogleReader gets it during the next
        /// SyncWithGoogleReader only if it is there already, never from here.
        /// </summary>
        private void WindowsPlatform_FeedAdded(object sender, FeedEventArgs e)
        {
            Subscription.Instance.AddFeed(e.Url, e.Name);
            Sync.Client.Instance.FeedSyncUpload(null);
        }
        #endregion WindowsPlatform

        //IRssPlatform - Other listeners
        #region IRssPlatform

        public void DeleteHeadline(Headline headline)
        {
            // Marks the headline read on the three other platforms. Read and Inbox are left to the
            // caller.
            Sync.Client.Instance.MarkAsRead(headline);
            WindowsPlatform.Instance.MarkAsRead(headline);
            GoogleReader.Instance.MarkAsRead(headline);
        }
        #endregion

        /// <summary>
        /// The volatile field lets the outer null check in Instance see a fully built object
        /// without taking the lock.
        /// </summary>
        private static volatile Kernel instance;
        private static object syncRoot = new Object();

        internal static Kernel Instance
        {
            get
            {
                // Double-checked locking: the second check stops two threads that both saw null
                // from building two kernels.
                if (instance == null)
                    lock (syncRoot)
                        if (instance == null)
                            instance = new Kernel();

                return instance;
            }
        }

        /// <summary>
        /// The private event is reached only through DownloadStatusChanged and the setter below.
        /// </summary>
        private event System.Action<DownloadStatus> downloadStatusChanged;

        internal event System.Action<DownloadStatus> DownloadStatusChanged
        {
            add { downloadStatusChanged += value; }
            remove { downloadStatusChanged -= value; }
        }

        private DownloadStatus downloadStatus;

        internal DownloadStatus DownloadStatus
        {
            get { return downloadStatus; }
            set
            {
                // Listeners hear only real changes, so setting InProgress twice raises one notice.
                var notifyIfChange = !(value == downloadStatus);
                downloadStatus = value;
                if (notifyIfChange && downloadStatusChanged != null)
                {
                    downloadStatusChanged(value);
                }
            }
        }

        /// <summary>
        /// Network-availability handler. Both going online and going offline start the full
        /// sequence, and CheckNetworkAvailable decides what it does.
        /// </summary>
        void StartUpSequence(object sender, NetworkAvailabilityEventArgs e)
        {
            StartUpSequence(null);
        }

        internal void StartUpSequence()
        {
            StartUpSequence(null);
        }

        /// <summary>
        /// The timer calls this overload directly, with its state as the argument.
        /// </summary>
        internal void StartUpSequence(object async)
        {
            //if we're not in background thread, start the sequence in background
            if (!Misc.ThrowWhenExecuteOnBackground(Thread.CurrentThread, StartUpSequence))
                return;

            //one sequence at a time: a timer tick or network change waits for the running one
            lock (syncRoot)
            {
                //if we have network connection
                if (CheckNetworkAvailable())
                {
                    // The server goes first because it may replace the whole subscription list.
                    // GoogleReader and Windows RSS then only add feeds that are still unknown.
                    this.SyncWithSpaces(null);
                    this.SyncWithGoogleReader();
                    this.SyncWithWindowsRSS();

                    // Checked after all three merges, so feeds pulled from any of them count.
                    if (Subscription.Instance.SubscribedFeedCount > 0)
                    {
                        // Headlines are loaded only when at least one feed is subscribed.
                        // Otherwise NoFeeds listeners are told.
                        InitializeFeeds();
                    }
                    else if (afterStartUpEvent != null)
                    {
                        afterStartUpEvent();
                    }

                    //check for updates
                    Update.Instance.CheckForUpdate();
                }
                else if (afterStartUpEventWhenOffline != null)
                {
                    afterStartUpEventWhenOffline();
                }
            }
        }



        /// <summary>
        /// Returns true only if the OS reports a network and at least one host answers a ping.
        /// </summary>
        private bool CheckNetworkAvailable()
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                // FEEDVIEWER_PING, when set, is a comma-separated host list that replaces the
                // built-in one. Entries are not trimmed, so spaces after commas stay in the names.
                var pings = (Environment.GetEnvironmentVariable("FEEDVIEWER_PING") ?? "18.70.0.160,18.71.0.151,18.72.0.3").Split(',');
                // Each host can take up to 10 seconds, so three silent hosts delay startup by
                // about 30 seconds.
                var timeout = 10000;

                // try to ping
                foreach (var ping in pings)
                    if (Ping(ping, timeout))
                        return true;

                return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns true only on a Success reply. Any other status, such as a timeout, gives false.
        /// </summary>
        private bool Ping(string who, int timeout)
        {
            using (var pingSender = new Ping())
            {
                // Time to live of 32 hops, don't fragment.
                var options = new PingOptions(32, true);

                // Create a data buffer of 32 ASCII bytes.
                var message = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                var buffer = ASCIIEncoding.ASCII.GetBytes(message);

                // The host string may be a name or an address, and it is resolved by Ping.Send.
                var reply = pingSender.Send(who, timeout, buffer, options);

                return reply.Status == IPStatus.Success ? true : false;
            }
        }

        /// <summary>
        /// Fills the inbox from the saved inbox, unread Windows RSS, GoogleReader and Twitter
        /// items, then freshly downloaded headlines. Every source goes through AddHeadline, so
        /// duplicates and read items are filtered.
        /// </summary>
        internal void InitializeFeeds()
        {
            //start add feed if online
            DownloadStatus = DownloadStatus.InProgress;
            // Listening is turned off while headlines are gathered and back on once all sources
            // are done.
            WindowsPlatform.Instance.Listening(false);

            //add all headlines to inbox from the saved inbox
            foreach (Headline headline in Settings.Instance.Inbox)
                AddHeadline(headline);
            // The saved list is cleared because its items are now in the live inbox or have been
            // marked read.
            Settings.Instance.Inbox.Clear();

            //add all unread items from Windows RSS
            foreach (Headline headline in WindowsPlatform.Instance.UnreadItems)
                AddHeadline(headline);

            //add all unread items from GoogleReader
            foreach (Headline headline in GoogleReader.Instance.UnreadItems)
                AddHeadline(headline);

            //add all unread items from Twitter
            foreach (Headline headline in Twitter.Instance.UnreadItems)
                AddHeadline(headline);

            // add feeds
            foreach (var headline in Downloader.Instance.ReceiveFeed(Subscription.Instance.SubscribedFeed)) AddHeadline(headline);

            // Listening is turned back on before listeners are told the download finished.
            WindowsPlatform.Instance.Listening(true);
            DownloadStatus = DownloadStatus.Finished;
            // Forces a collection after a load of many headline objects.
            GC.Collect();
        }

        /// <summary>
        /// A headline is marked read remotely only when the browser actually started. Local Read
        /// and Inbox are not touched here.
        /// </summary>
        internal void FollowHeadline(Headline headline)
        {
            if (OpenBrowserTab(headline))
            {
                Sync.Client.Instance.MarkAsRead(headline);
                WindowsPlatform.Instance.MarkAsRead(headline);
                GoogleReader.Instance.MarkAsRead(headline);
            }
        }

        internal bool OpenBrowserTab(Headline headline)
        {
            return this.OpenBrowserTab(headline.URL.ToString());
        }

        internal void OpenBrowserTab(Uri url)
        {
            OpenBrowserTab(url.AbsoluteUri);
        }


        /// <summary>
        /// Returns false instead of throwing when the process cannot be started.
        /// </summary>
        internal bool OpenBrowserTab(string url)
        {
            try
            {
                // Mono's shell execute fails on Linux, so there the browser is xdg-open itself.
                var psi = Type.GetType("Mono.Runtime") != null ? new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false } : new ProcessStartInfo(url);
                // Outside Mono the URL itself is started through the shell, so the default handler
                // for its scheme opens it.
                Process.Start(psi);
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing xdg-open or no handler for the URL, ends up here.
                return false;
            }

        }

        /// <summary>
        /// Convert.ToInt32 rounds fractional milliseconds, so 2.5 minutes gives 150000. It throws
        /// OverflowException above about 35791 minutes.
        /// </summary>
        internal void ChangeFeedDownloadInterval(decimal minutes)
        {
            //change feed timer
            feedRefresher.Change(Convert.ToInt32((minutes * 60) * 1000), Convert.ToInt32((minutes * 60) * 1000));
        }

        #region IRssPlatform
        /// <summary>
        /// IRssPlatform view of this kernel: its unread items are the current inbox contents.
        /// </summary>
        public IEnumerable<Headline> UnreadItems
        {
            get { return Inbox.Instance.InnerHeadlines; }
        }

        public IEnumerable<Feed> SubscribedFeeds
        {
            get
            {
                return Subscription.Instance.Subscriptions;
            }
            set
            {
                Subscription.Instance.Subscriptions = value;
            }
        }

        public void MarkAsRead(Headline headline)
        {
            Read.Instance.MarkAsRead(headline);
        }

        public bool IsRead(Uri url)
        {
            return Read.Instance.IsRead(url);
        }

        /// <summary>
        /// The local kernel counts as always connected, unlike the remote platforms.
        /// </summary>
        public bool Connected
        {
            get { return true; }
        }

        public void AddFeed(Feed feed)
        {
            Subscription.Instance.AddFeed(feed);
        }

        /// <summary>
        /// Used by the Windows feed-deleted handler. It removes only the local subscription and its
        /// inbox headlines.
        /// </summary>
        public void RemoveFeed(Uri url)
        {
            Subscription.Instance.RemoveFeed(url);
            Inbox.Instance.DeleteAll(url);
        }

        #endregion IRssPlatform

        /// <summary>
        /// Created in the constructor, so it is never null when ChangeFeedDownloadInterval runs.
        /// </summary>
        Timer feedRefresher = null;
        private event System.Action afterStartUpEventWhenOffline;
        /// <summary>
        /// Raised at the end of StartUpSequence when no network or ping check succeeds.
        /// </summary>
        internal event System.Action Offline
        {
            add { afterStartUpEventWhenOffline += value; }
            remove { afterStartUpEventWhenOffline -= value; }
        }

        private event Action afterStartUpEvent;
        /// <summary>
        /// Raised after a successful online sync that leaves zero subscribed feeds.
        /// </summary>
        internal event Action NoFeeds
        {
            add { afterStartUpEvent += value; }
            remove { afterStartUpEvent -= value; }
        }
    }
}
