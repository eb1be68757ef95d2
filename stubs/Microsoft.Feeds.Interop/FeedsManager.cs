// Stands in for Microsoft.Feeds.Interop, the interop of the Windows RSS Platform (msfeeds.dll): the
// feed list that Internet Explorer shares, with its folders, feeds, items and folder watcher. The
// list lives in the XML file named by FEEDS_STORE (only in memory when that is unset), e.g.
//   <feeds><feed name="News" url="http://…"><item title="…" link="http://…" guid="…"
//   pubDate="2024-01-31T10:00:00Z" read="false">description</item></feed><folder name="…">…</folder></feeds>
// It is read at start, written on each change and read again when another process changes it (polled
// twice a second); each change raises the watcher events it implies. Nothing is downloaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Feeds.Interop
{
    public enum FEEDS_EVENTS_SCOPE { FES_ALL = 0 }

    public enum FEEDS_EVENTS_MASK { FEM_FOLDEREVENTS = 1, FEM_FEEDEVENTS = 2 }

    public delegate void IFeedFolderEvents_FeedAddedEventHandler(string Path);

    public delegate void IFeedFolderEvents_FeedDeletedEventHandler(string Path);

    public delegate void IFeedFolderEvents_FeedItemCountChangedEventHandler(string Path, int itemCountType);

    /// <summary>
    /// This stub declares only three events, whereas the platform's folder events also include
    /// folder, rename, move and download events. So renaming a feed here raises nothing.
    /// </summary>
    public interface IFeedFolderEvents_Event
    {
        event IFeedFolderEvents_FeedAddedEventHandler FeedAdded;
        event IFeedFolderEvents_FeedDeletedEventHandler FeedDeleted;
        event IFeedFolderEvents_FeedItemCountChangedEventHandler FeedItemCountChanged;
    }

    public interface IFeedsEnum : IEnumerable
    {
    }

    public interface IFeedFolder
    {
        object Feeds { get; }
        object Subfolders { get; }
        object CreateFeed(string name, string url);
        bool ExistsFeed(string name);
        object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask);
    }

    public interface IFeed
    {
        string Name { get; }
        string Url { get; }
        object Parent { get; }
        object Items { get; }
        void Rename(string name);
        void Delete();
    }

    public interface IFeedItem
    {
        string Title { get; }
        string Link { get; }
        string Guid { get; }
        string Description { get; }
        DateTime PubDate { get; }
        bool IsRead { get; set; }
    }

    public class FeedsManager
    {
        internal readonly XElement Root = new XElement("feeds");
        readonly List<FeedFolderWatcher> watchers = new List<FeedFolderWatcher>();
        readonly string store = Environment.GetEnvironmentVariable("FEEDS_STORE");
        string text; // the store's text as last written or read
        readonly Timer poll;

        public FeedsManager()
        {
            if (string.IsNullOrEmpty(store))
                return;
            Poll(null);
            poll = new Timer(Poll, null, 500, 500);
        }

        public object RootFolder
        {
            get { return new FeedFolder(this, Root); }
        }

        public bool IsSubscribed(string feedUrl)
        {
            lock (Root)
                return Root.Descendants("feed").Any(f => (string)f.Attribute("url") == feedUrl);
        }

        public object GetFeed(string feedPath)
        {
            return Find(f => PathOf(f) == feedPath, feedPath);
        }

        public object GetFeedByUrl(string feedUrl)
        {
            return Find(f => (string)f.Attribute("url") == feedUrl, feedUrl);
        }

        object Find(Func<XElement, bool> match, string what)
        {
            lock (Root)
            {
                var feed = Root.Descendants("feed").FirstOrDefault(match);
                if (feed == null)
                    throw new COMException("No feed " + what);
                return new Feed(this, feed);
            }
        }

        // A feed's path: the names of its folders and its own, joined by backslashes.
        internal static string PathOf(XElement feed)
        {
            return string.Join("\\", feed.AncestorsAndSelf().Reverse().Skip(1).Select(e => (string)e.Attribute("name")));
        }

        internal void Watch(FeedFolderWatcher watcher)
        {
            lock (Root)
                watchers.Add(watcher);
        }

        // Makes a change (writing the store when asked) and raises the watcher events it implies.
        internal void Change(Action change, bool save = true)
        {
            Dictionary<string, Tuple<string, int, int>> before, after;
            FeedFolderWatcher[] listeners;
            lock (Root)
            {
                before = Counts();
                change();
                after = Counts();
                if (save && !string.IsNullOrEmpty(store))
                    File.WriteAllText(store, text = Root.ToString());
                listeners = watchers.ToArray();
            }
            foreach (var watcher in listeners)
                watcher.Raise(before, after);
        }

        // Each feed's address with its path and its read and unread item counts.
        Dictionary<string, Tuple<string, int, int>> Counts()
        {
            var counts = new Dictionary<string, Tuple<string, int, int>>();
            foreach (var feed in Root.Descendants("feed"))
            {
                var read = feed.Elements("item").Count(i => (bool?)i.Attribute("read") == true);
                counts[(string)feed.Attribute("url")] = Tuple.Create(PathOf(feed), read, feed.Elements("item").Count() - read);
            }
            return counts;
        }

        void Poll(object state)
        {
            try
            {
                Change(() =>
                {
                    var read = File.Exists(store) ? File.ReadAllText(store) : text;
                    if (read != text)
                    {
                        Root.ReplaceNodes(XElement.Parse(read).Nodes());
                        text = read;
                    }
                }, false);
            }
            catch (Exception e) when (e is IOException || e is XmlException)
            {
                // the other process has not finished writing it: read it at the next poll
            }
        }
    }

    class FeedsEnum : List<object>, IFeedsEnum
    {
        internal FeedsEnum(FeedsManager manager, IEnumerable<object> items)
        {
            lock (manager.Root)
                AddRange(items);
        }
    }

    class FeedFolder : IFeedFolder
    {
        readonly FeedsManager manager;
        readonly XElement element;

        internal FeedFolder(FeedsManager manager, XElement element)
        {
            this.manager = manager;
            this.element = element;
        }

        public object Feeds
        {
            get { return new FeedsEnum(manager, element.Elements("feed").Select(e => new Feed(manager, e))); }
        }

        public object Subfolders
        {
            get { return new FeedsEnum(manager, element.Elements("folder").Select(e => new FeedFolder(manager, e))); }
        }

        public bool ExistsFeed(string name)
        {
            lock (manager.Root)
                return element.Elements("feed").Any(e => (string)e.Attribute("name") == name);
        }

        public object CreateFeed(string name, string url)
        {
            var feed = new XElement("feed", new XAttribute("url", url));
            manager.Change(() => element.Add(Named(element, feed, name)));
            return new Feed(manager, feed);
        }

        // As the platform, names a feed only with a name that no other feed of its folder has.
        internal static XElement Named(XElement folder, XElement feed, string name)
        {
            if (string.IsNullOrEmpty(name) || folder.Elements("feed").Any(e => e != feed && (string)e.Attribute("name") == name))
                throw new COMException("Feed name empty or taken: " + name);
            feed.SetAttributeValue("name", name);
            return feed;
        }

        // The watcher hears of every feed in the list, as one of the root folder for FES_ALL does.
        public object GetWatcher(FEEDS_EVENTS_SCOPE scope, FEEDS_EVENTS_MASK mask)
        {
            // The scope and mask are ignored here, so every watcher gets every event. The platform
            // raises only the events that the scope and mask select.
            var watcher = new FeedFolderWatcher();
            manager.Watch(watcher);
            return watcher;
        }
    }

    class FeedFolderWatcher : IFeedFolderEvents_Event
    {
        public event IFeedFolderEvents_FeedAddedEventHandler FeedAdded;
        public event IFeedFolderEvents_FeedDeletedEventHandler FeedDeleted;
        public event IFeedFolderEvents_FeedItemCountChangedEventHandler FeedItemCountChanged;

        internal void Raise(Dictionary<string, Tuple<string, int, int>> before, Dictionary<string, Tuple<string, int, int>> after)
        {
            foreach (var feed in before)
                if (!after.ContainsKey(feed.Key) && FeedDeleted != null)
                    FeedDeleted(feed.Value.Item1);
            foreach (var feed in after)
            {
                Tuple<string, int, int> old;
                if (!before.TryGetValue(feed.Key, out old))
                {
                    if (FeedAdded != null)
                        FeedAdded(feed.Value.Item1);
                    old = Tuple.Create("", 0, 0);
                }
                // FEICF_READ_ITEM_COUNT_CHANGED = 1, FEICF_UNREAD_ITEM_COUNT_CHANGED = 2
                var flags = (old.Item2 != feed.Value.Item2 ? 1 : 0) | (old.Item3 != feed.Value.Item3 ? 2 : 0);
                // Flags come only from read and unread count differences between snapshots of the
                // whole list. A change that leaves both counts equal, such as an item's title,
                // raises nothing here.
                if (flags != 0 && FeedItemCountChanged != null)
                    FeedItemCountChanged(feed.Value.Item1, flags);
            }
        }
    }

    class Feed : IFeed
    {
        readonly FeedsManager manager;
        readonly XElement element;

        internal Feed(FeedsManager manager, XElement element)
        {
            this.manager = manager;
            this.element = element;
        }

        public string Name
        {
            get { return (string)element.Attribute("name"); }
        }

        public string Url
        {
            get { return (string)element.Attribute("url"); }
        }

        public object Parent
        {
            get { return new FeedFolder(manager, element.Parent); }
        }

        public object Items
        {
            get { return new FeedsEnum(manager, element.Elements("item").Select(e => new FeedItem(manager, e))); }
        }

        public void Rename(string name)
        {
            manager.Change(() => FeedFolder.Named(element.Parent, element, name));
        }

        public void Delete()
        {
            manager.Change(() => element.Remove());
        }
    }

    class FeedItem : IFeedItem
    {
        readonly FeedsManager manager;
        readonly XElement element;

        internal FeedItem(FeedsManager manager, XElement element)
        {
            this.manager = manager;
            this.element = element;
        }

        public string Title
        {
            get { return (string)element.Attribute("title"); }
        }

        public string Link
        {
            get { return (string)element.Attribute("link"); }
        }

        public string Guid
        {
            get { return (string)element.Attribute("guid"); }
        }

        public string Description
        {
            get { return element.Value; }
        }

        public DateTime PubDate
        {
            get { return (DateTime)element.Attribute("pubDate"); }
        }

        public bool IsRead
        {
            get { return (bool?)element.Attribute("read") == true; }
            set { manager.Change(() => element.SetAttributeValue("read", value)); }
        }
    }
}
