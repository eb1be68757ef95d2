/*
 * Wraps the Windows feed list as a lazily created singleton. The constructor opens the root folder
 * and subscribes to a watcher for feed added, feed deleted and item-count-changed events. Reads
 * walk the folder tree depth-first, and writes create, delete or rename feeds and set items read.
 * Walking the tree fills two shared caches: urls holds the feed addresses seen and seen holds the
 * read state of each item. The watcher handlers receive only a path, so they compare against these
 * caches to tell which feed vanished and which items are new or newly read. Outgoing events are
 * raised only after Listening(true).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Feeds.Interop;

namespace Wellara.FeedViewer
{
    /// <summary>
    /// The Windows feed list (the Windows RSS Platform that Internet Explorer shares).
    /// </summary>
    sealed class WindowsPlatform
    {
        /// <summary>
        /// The root folder must be set before the watcher is asked for. FES_ALL with both masks
        /// covers every folder and feed, not just the root's direct feeds.
        /// </summary>
        private WindowsPlatform()
        {
            root = (IFeedFolder)manager.RootFolder;
            watcher = (IFeedFolderEvents_Event)root.GetWatcher(FEEDS_EVENTS_SCOPE.FES_ALL, FEEDS_EVENTS_MASK.FEM_FOLDEREVENTS | FEEDS_EVENTS_MASK.FEM_FEEDEVENTS);
            watcher.FeedAdded += Watcher_FeedAdded;
            watcher.FeedDeleted += Watcher_FeedDeleted;
            watcher.FeedItemCountChanged += Watcher_FeedItemCountChanged;
        }

        /// <summary>
        /// The field is volatile so that the unlocked first check in Instance never sees a
        /// half-built object.
        /// </summary>
        private static volatile WindowsPlatform instance;
        private static object syncRoot = new Object();

        internal static WindowsPlatform Instance
        {
            get
            {
                // This is double-checked locking: the lock is taken only while no instance exists,
                // and the second check stops two threads that both passed the first from building
                // two instances.
                if (instance == null)
                    lock (syncRoot)
                        if (instance == null)
                            instance = new WindowsPlatform();

                return instance;
            }
        }

        private readonly FeedsManager manager = new FeedsManager();
        private readonly IFeedFolder root;
        /// <summary>
        /// The watcher is kept in a field so it stays referenced for the life of the singleton.
        /// </summary>
        private readonly IFeedFolderEvents_Event watcher;
        /// <summary>
        /// This flag only gates the events raised to callers. The urls cache is still kept while it
        /// is off, but the item-count handler returns early, so seen is not updated then.
        /// </summary>
        private volatile bool listening;

        //addresses of the feeds seen, to tell which one was deleted
        private readonly HashSet<string> urls = new HashSet<string>();

        //read state of each item seen, by feed address and item link
        private readonly Dictionary<string, bool> seen = new Dictionary<string, bool>();

        internal event EventHandler<FeedEventArgs> FeedAdded;
        internal event EventHandler<FeedEventArgs> FeedDeleted;
        internal event EventHandler<HeadlineEventArgs> HeadlineNew;
        internal event EventHandler<HeadlineEventArgs> HeadlineRead;

        internal void Listening(bool listen)
        {
            listening = listen;
        }

        /// <summary>
        /// This is evaluated lazily, and each enumeration also records every address it reaches in
        /// urls. A stored address that is not an absolute URI makes new Uri throw partway through.
        /// </summary>
        internal IEnumerable<Feed> SubscribedFeeds
        {
            get
            {
                foreach (var feed in Feeds(root))
                    yield return Feed.Create(new Uri(feed.Url), feed.Name);
            }
        }

        internal void AddFeed(Uri url, string name)
        {
            //a feed needs a name unique in its folder
            if (string.IsNullOrEmpty(name))
                name = url.Host;
            if (!manager.IsSubscribed(url.AbsoluteUri) && !root.ExistsFeed(name))
                root.CreateFeed(name, url.AbsoluteUri);
        }

        /// <summary>
        /// An address that is not subscribed does nothing. Deleting fires the watcher's
        /// FeedDeleted, which is handled below.
        /// </summary>
        internal void RemoveFeed(Uri url)
        {
            var feed = FeedOf(url);
            if (feed != null)
                feed.Delete();
        }

        internal void UpdateFeedTitle(Uri url, string name)
        {
            var feed = FeedOf(url);
            // The name is checked only in the feed's own folder, since the feed may sit in a
            // subfolder. An empty, unchanged or taken name is ignored without error.
            if (feed != null && !string.IsNullOrEmpty(name) && feed.Name != name && !((IFeedFolder)feed.Parent).ExistsFeed(name))
                feed.Rename(name);
        }

        internal IEnumerable<Headline> ReadItems
        {
            get { return Items(true); }
        }

        internal IEnumerable<Headline> UnreadItems
        {
            get { return Items(false); }
        }

        /// <summary>
        /// This is false both for an unread item and for a headline whose feed or link can no
        /// longer be found.
        /// </summary>
        internal bool IsRead(Headline headline)
        {
            var item = ItemOf(headline);
            return item != null && item.IsRead;
        }

        internal void MarkAsRead(Headline headline)
        {
            var item = ItemOf(headline);
            // A write happens only when the item is still unread, so an item that is already read
            // is not set again.
            if (item != null && !item.IsRead)
                item.IsRead = true;
        }

        //every feed of the folder and of its subfolders
        private IEnumerable<IFeed> Feeds(IFeedFolder folder)
        {
            // Each address is added to urls before the feed is yielded, under a lock because the
            // watcher handlers change the set too. A caller that stops early records only the
            // feeds it reached.
            foreach (IFeed feed in (IFeedsEnum)folder.Feeds)
            {
                lock (urls)
                    urls.Add(feed.Url);
                yield return feed;
            }
            foreach (IFeedFolder subfolder in (IFeedsEnum)folder.Subfolders)
                foreach (var feed in Feeds(subfolder))
                    yield return feed;
        }

        private IEnumerable<Headline> Items(bool read)
        {
            foreach (var feed in Feeds(root))
                foreach (IFeedItem item in (IFeedsEnum)feed.Items)
                    if (item.IsRead == read)
                    {
                        lock (seen)
                            seen[feed.Url + " " + item.Link] = read;
                        yield return ToHeadline(feed, item);
                    }
        }

        private static Headline ToHeadline(IFeed feed, IFeedItem item)
        {
            // An item whose link or feed address is null or not an absolute URI makes new Uri
            // throw.
            return new Headline(new Uri(item.Link), item.Title, pubDate: item.PubDate, feedUrl: new Uri(feed.Url), feedName: feed.Name, description: item.Description, id: item.Guid);
        }

        private IFeed FeedOf(Uri url)
        {
            // The subscription is checked first because GetFeedByUrl throws for an unknown
            // address. The lookup uses the normalised AbsoluteUri text.
            return manager.IsSubscribed(url.AbsoluteUri) ? (IFeed)manager.GetFeedByUrl(url.AbsoluteUri) : null;
        }

        //the item of the headline's feed with the headline's link
        private IFeedItem ItemOf(Headline headline)
        {
            // A headline without a feed address, or from a feed no longer subscribed, gives null.
            // Otherwise items are scanned in order and the first one whose link equals the
            // headline's URL is returned.
            var feed = headline.FeedURL == null ? null : FeedOf(headline.FeedURL);
            if (feed != null)
                foreach (IFeedItem item in (IFeedsEnum)feed.Items)
                    if (new Uri(item.Link) == headline.URL)
                        return item;
            return null;
        }

        //Watcher - events of the Windows feed list
        #region Watcher

        private void Watcher_FeedAdded(string path)
        {
            // The address is recorded even when not listening, so a later deletion of this feed
            // can still be detected.
            var feed = (IFeed)manager.GetFeed(path);
            lock (urls)
                urls.Add(feed.Url);
            if (listening && FeedAdded != null)
                FeedAdded(this, new FeedEventArgs(feed.Url, feed.Name));
        }

        private void Watcher_FeedDeleted(string path)
        {
            List<string> deleted;
            lock (urls)
            {
                // The deleted feed can no longer be looked up by its path, so every recorded
                // address that is no longer subscribed counts as deleted. ToList copies the
                // matches before ExceptWith changes the set being enumerated.
                deleted = urls.Where(url => !manager.IsSubscribed(url)).ToList();
                urls.ExceptWith(deleted);
            }
            // Each vanished address is reported with the last segment of the path as its name, so
            // "Folder\News" gives "News". A feed never recorded in urls raises nothing.
            if (listening && FeedDeleted != null)
                foreach (var url in deleted)
                    FeedDeleted(this, new FeedEventArgs(url, path.Substring(path.LastIndexOf('\\') + 1)));
        }

        //unread items not seen before are new, items seen unread and read now are read
        private void Watcher_FeedItemCountChanged(string path, int itemCountType)
        {
            // Leaving early also skips updating seen, so changes made while not listening are
            // later judged against the older recorded state.
            if (!listening)
                return;
            var feed = (IFeed)manager.GetFeed(path);
            foreach (IFeedItem item in (IFeedsEnum)feed.Items)
            {
                // Four cases follow. An item not seen before that is unread raises HeadlineNew. An
                // item seen unread that is now read raises HeadlineRead. An item not seen before
                // that is already read, or one that went from read to unread, raises nothing but
                // is recorded.
                bool known, wasRead, isRead = item.IsRead;
                lock (seen)
                {
                    known = seen.TryGetValue(feed.Url + " " + item.Link, out wasRead);
                    // The stored state is replaced under the lock, while the events are raised
                    // after it is released.
                    seen[feed.Url + " " + item.Link] = isRead;
                }
                if (!known && !isRead && HeadlineNew != null)
                    HeadlineNew(this, new HeadlineEventArgs(ToHeadline(feed, item)));
                else if (known && !wasRead && isRead && HeadlineRead != null)
                    HeadlineRead(this, new HeadlineEventArgs(ToHeadline(feed, item)));
            }
        }
        #endregion Watcher
    }
}
