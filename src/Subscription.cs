/*
 * Keeps one shared registry of subscribed feeds, keyed by feed URL, where each feed carries
 * categories that have a subscribed flag. Nearly every member locks the dictionary itself while it
 * reads or writes it, and category edits also lock the individual Feed. Adding or removing a feed
 * raises Changed after that lock is released, while loading, replacing, category edits and title
 * updates raise nothing. Headline queries look up the headline's feed URL to report whether it is
 * subscribed, prioritized, or has all its categories subscribed.
 */
using System;
using System.Collections.Generic;

namespace Wellara.FeedViewer
{
    sealed class Subscription
    {
        /// <summary>
        /// Being volatile lets the unlocked first check in Instance see an object that was fully
        /// constructed inside the lock.
        /// </summary>
        static volatile Subscription instance;
        /// <summary>
        /// Objekt pro synchronizaci přístupu k proměnné instance.
        /// </summary>
        static object syncRoot = new Object();
        /// <summary>
        /// The dictionary is also the lock object for the members below, so any new code that
        /// touches it must lock it as well.
        /// </summary>
        Dictionary<Uri, Feed> subscription = new Dictionary<Uri, Feed>();

        /// <summary>
        /// Zabraňuje vytvoření instance třídy zvenčí.
        /// </summary>
        Subscription() { }

        internal static Subscription Instance
        {
            get
            {
                // The outer check skips locking once the instance exists. The inner check stops
                // two threads that both passed the outer one from creating two instances.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new Subscription();
                    }
                }

                return instance;
            }
        }

        internal event EventHandler Changed;

        /// <summary>
        /// Dictionary.Add throws on a URL that is already present, and feeds added before that
        /// duplicate remain in place. No Changed event is raised.
        /// </summary>
        internal void Load(IEnumerable<Feed> collection)
        {
            lock (subscription)
            {
                foreach (Feed feed in collection)
                {
                    this.subscription.Add(feed.URL, feed);
                }
            }
        }

        /// <summary>
        /// Vrátí nebo přiřadí předplacené Feedy.
        /// </summary>
        public IEnumerable<Feed> Subscriptions
        {
            set
            {
                lock (subscription)
                {
                    // Clearing and refilling under one lock means readers never see a
                    // half-replaced set. A duplicate URL in value throws after the clear, which
                    // leaves partial contents.
                    subscription.Clear();
                    foreach (var x in value)
                        subscription.Add(x.URL, x);
                }
            }
            get
            {
                List<Feed> result;
                lock (subscription)
                {
                    // The copy is taken under the lock and sorted afterwards, outside it. The sort
                    // uses Feed's default comparison.
                    result = new List<Feed>(subscription.Values);
                }
                result.Sort();
                return result;
            }
        }

        /// <summary>
        /// Změní stav předplatného jedné kategorie.
        /// </summary>
        public void SubscribedCategory(Uri feedUrl, String categoryName, Boolean subscribed)
        {
            lock (subscription)
            {
                Feed feed;
                // An unknown URL is registered here as a feed created from its URL alone, and
                // Changed is not raised.
                if (!subscription.ContainsKey(feedUrl))
                    subscription.Add(feedUrl, Feed.Create(feedUrl, null, null, null));

                feed = subscription[feedUrl];
                lock (feed)
                {
                    // Every category whose name matches is updated. A name that matches no
                    // category is ignored without error.
                    foreach (var category in feed.Categories)
                    {
                        if (category.Name == categoryName)
                        {
                            category.Subscribed = subscribed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is an iterator, so its body runs only when enumerated. Both locks are held while
        /// the caller iterates, and an unknown URL throws KeyNotFoundException at the first
        /// MoveNext rather than at the call.
        /// </summary>
        public IEnumerable<String> SubscribedCategoryes(Uri feedUrl)
        {
            lock (subscription)
            {
                if (subscription.ContainsKey(feedUrl))
                {
                    Feed feed = subscription[feedUrl];
                    lock (feed)
                        foreach (Category category in feed.Categories)
                        {
                            if (category.Subscribed)
                                yield return category.Name;
                        }
                }
                else
                {
                    throw new KeyNotFoundException();
                }
            }
        }
        /// <summary>
        /// Předplatí odběr daného feedu.
        /// </summary>
        public void AddFeed(Feed feed)
        {
            // Add throws for an existing URL in this overload and in the Uri-only one. The (Uri,
            // String) overload instead ignores duplicates.
            lock (subscription)
            {
                subscription.Add(feed.URL, feed);
            }
            // Changed fires only after the dictionary lock has been released.
            if (Changed != null)
                Changed(this, new EventArgs());
        }
        /// <summary>
        /// Předplatí odběr daného feedu.
        /// </summary>
        public void AddFeed(Uri feedUrl)
        {
            Feed feed = Feed.Create(feedUrl, null, null, null);

            lock (subscription)
            {
                subscription.Add(feedUrl, feed);
            }
            if (Changed != null)
                Changed(this, new EventArgs());
        }
        /// <summary>
        /// Předplatí odběr daného feedu.
        /// </summary>
        public void AddFeed(Uri feedUrl, String feedName)
        {
            // The Feed is built before locking even if it is later discarded. Changed fires even
            // when the URL was already present and nothing was added.
            Feed feed = Feed.Create(feedUrl, feedName, null, null);
            lock (subscription)
            {
                if (!subscription.ContainsKey(feedUrl))
                    subscription.Add(feedUrl, feed);
            }
            if (Changed != null)
                Changed(this, new EventArgs());
        }
        /// <summary>
        /// Url předplacených feedů.
        /// </summary>
        public List<Uri> SubscribedFeed
        {
            get { 
                List<Uri> result = new List<Uri>();
                lock (subscription)
                {
                    foreach (var x in subscription.Keys)
                    {
                        result.Add(x);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Zruší předplacení feedu.
        /// </summary>
        public void RemoveFeed(Uri feedUrl)
        {
            lock (subscription)
            {
                if (subscription.ContainsKey(feedUrl))
                    subscription.Remove(feedUrl);
            }
            // Changed fires whether or not a feed was actually removed.
            if (Changed != null)
                Changed(this, new EventArgs());
        }
        /// <summary>
        /// Zjistí jestli je feed předplacený see AddFeed method.
        /// </summary>
        public Boolean IsSubscribedFeed(Uri feedUrl)
        {
            lock (subscription)
            {
                return subscription.ContainsKey(feedUrl);
            }
        }

        /// <summary>
        /// Every category of the headline must be subscribed in its feed, and a null or empty list
        /// counts as subscribed. For example, with categories ["a","b"] where b is unsubscribed,
        /// the loop returns false at b. The dictionary is read without a lock, and its indexer
        /// throws KeyNotFoundException if the headline's feed is not registered.
        /// </summary>
        public Boolean IsSubscribedCategory(Headline headline)
        {
            Uri feedUrl = headline.FeedURL;
            List<String> categories = headline.Categories;
            if (categories == null)
                return true;

            if (categories.Count == 0)
                return true;
            foreach (string category in categories)
            {
                if (!subscription[feedUrl].IsSubscribedCategory(category))
                    return false;
            }
            return true;
        }

        public void AddFeedCategory(Uri feedUrl, String name)
        {
            // A new category defaults to subscribed unless some existing category of the feed is
            // unsubscribed. For example, a feed holding {x: subscribed, y: unsubscribed} gets the
            // new category as unsubscribed.
            Boolean subscribed = true;
            lock (subscription)
            {
                if (subscription.ContainsKey(feedUrl))
                    if (subscription[feedUrl].Categories != null)
                        foreach (Category category in subscription[feedUrl].Categories)
                        {
                            if (!category.Subscribed)
                            {
                                subscribed = false;
                                break;
                            }
                        }
            }
            // The lock is released before this call and taken again inside it, so another thread
            // may change the categories in between.
            AddFeedCategory(feedUrl, name, subscribed);
        }

        public void AddFeedCategories(Uri feedUrl, List<String> categories)
        {
            foreach (string category in categories)
            {
                AddFeedCategory(feedUrl, category);
            }
        }

        public void AddFeedCategory(Uri feedUrl, String name, Boolean subscribed)
        {
            lock (subscription)
            {
                if (subscription.ContainsKey(feedUrl))
                {
                    Category category = new Category(name, subscribed);
                    if (subscription[feedUrl].Categories == null)
                        subscription[feedUrl].Categories = new List<Category>();
                    // When Contains finds an equal category, the existing one and its flag are
                    // left unchanged. A feed URL that is not registered is skipped entirely.
                    if (!subscription[feedUrl].Categories.Contains(category))
                        subscription[feedUrl].Categories.Add(category);
                }
            }
        }

        public Int32 SubscribedFeedCount
        {
            // Count is read without taking the lock.
            get { return subscription.Count; }
        }

        public void UpdateFeedTitle(Uri feedUrl, String feedTitle)
        {
            lock (subscription)
            {
                if (subscription.ContainsKey(feedUrl))
                    subscription[feedUrl].Name = feedTitle;
            }
        }

        internal Boolean IsSubscribed(Headline headline)
        {
            // A headline without a feed URL counts as subscribed here, while IsPrior treats it as
            // not prior.
            if (headline.FeedURL == null)
                return true;
            lock (subscription)
            {
                return subscription.ContainsKey(headline.FeedURL);
            }
        }

        internal Boolean IsPrior(Headline headline)
        {
            if (headline.FeedURL == null)
                return false;
            Boolean result;
            lock (subscription)
            {
                if (subscription.ContainsKey(headline.FeedURL))
                    result = subscription[headline.FeedURL].Prior;
                else
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown URL. The result is the stored Feed
        /// object itself, so changes to it affect the registry.
        /// </summary>
        internal Feed this[Uri feedUrl]
        {
            get
            {
                Feed result;
                lock (subscription)
                {
                    if (subscription.ContainsKey(feedUrl))
                        result = subscription[feedUrl];
                    else
                        result = null;
                }
                return result;
            }
        }
    }
}
