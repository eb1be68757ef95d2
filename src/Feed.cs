/*
 * Models feeds identified by URL, each holding named categories with a subscribed flag.
 * Feed.Create asks Subscription.Instance for a feed with the given URL and builds a new one when
 * that gives null. It then fills only fields that are still empty and merges in categories, so
 * repeated calls enrich the same object. Feed equality and hashing depend on the URL alone.
 * Category equality ignores case under the invariant culture.
 */
using Microsoft.Feeds.Interop;
using System;
using System.Collections.Generic;

namespace Wellara.FeedViewer {
    public sealed class Feed : IEquatable<Feed>, IEqualityComparer<Feed>, IComparable<Feed> {
        Uri feedUrl;
        string feedName;
        List<Category> categories;
        /// <summary>
        /// Nullable so Create can tell "never set" apart from false; the Prior property reports an
        /// unset value as false.
        /// </summary>
        bool? prior;

        /// <summary>
        /// Existing values win: if the stored feed is already named "News", passing "Other" leaves
        /// "News". Categories merge through Category equality, so adding "tech" to a feed holding
        /// "Tech" adds nothing.
        /// </summary>
        internal static Feed Create(Uri feedUrl, string feedName = null, bool? prior = null, List<Category> categories = null) {
            var feed = Subscription.Instance[feedUrl];
            if (feed == null) feed = new Feed();
            if (feed.feedUrl == null) feed.feedUrl = feedUrl;
            if (string.IsNullOrEmpty(feed.feedName) && feedName != null) feed.feedName = feedName;
            if (!feed.prior.HasValue && prior.HasValue) feed.prior = prior;
            if (categories != null) {
                foreach (var category in categories) {
                    if (!feed.Categories.Contains(category)) feed.Categories.Add(category);
                }
            }
            return feed;
        }

        private Feed() {
            this.categories = new List<Category>();
        }
        public Uri URL { get { return feedUrl; } }
        /// <summary>
        /// With no name set, the URL text stands in. An empty-string name is returned as is.
        /// </summary>
        public string Name { get { return feedName == null ? feedUrl.ToString() : feedName; } set { if (feedName != value) feedName = value; } }
        public List<Category> Categories { get { return categories; } set { categories = value; } }
        public bool Prior { get { return prior == true; } internal set { prior = value; } }
        public bool IsSubscribedCategory(string name) {
            // The Categories setter accepts null, so the list is rebuilt here before use.
            if (categories == null) categories = new List<Category>();
            foreach (Category cat in categories) {
                // Matching here uses case-sensitive string equality, unlike Category.Equals, so
                // "Tech" does not match a stored "tech" and a second entry gets added.
                if (cat.Name == name) return cat.Subscribed;
            }
            // An unknown category is recorded as subscribed, so later calls with the same name
            // return the stored flag instead of adding it again.
            categories.Add(new Category(name, true));
            return true;
        }
        public override string ToString() {
            return feedName != null ? feedName : feedUrl.ToString();
        }
        public override int GetHashCode() {
            return feedUrl.GetHashCode();
        }
        /// <summary>
        /// Uri's == operator compares values, so two distinct Feed objects with equal URLs are
        /// equal.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is Feed && feedUrl == ((Feed)obj).feedUrl;
        }

        // IEquatable member
        public bool Equals(Feed other) {
            return feedUrl.Equals(other.feedUrl);
        }



        // IEqualityComparer members
        public bool Equals(Feed x, Feed y) {
            return x.feedUrl == y.feedUrl;
        }
        public int GetHashCode(Feed obj) {
            return obj.feedUrl.GetHashCode();
        }
        public static bool operator ==(Feed x, Feed y) {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            return x.feedUrl == y.feedUrl;
        }
        public static bool operator !=(Feed x, Feed y) {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null)) return false;
            if (ReferenceEquals(x, null)) return true;
            if (ReferenceEquals(y, null)) return true;
            return x.feedUrl != y.feedUrl;
        }


        // IComparable member
        public int CompareTo(Feed other) {
            // Name is empty only when the name was set to ""; in that case both feeds are ordered
            // by absolute URI instead.
            if (string.IsNullOrEmpty(this.Name) || string.IsNullOrEmpty(other.Name)) {
                return this.URL.AbsoluteUri.CompareTo(other.URL.AbsoluteUri);
            } else {
                return this.Name.CompareTo(other.Name);
            }
        }
    }


    public sealed class Category : IEquatable<Category>, IEqualityComparer<Category>, IComparable<Category> {
        string name;
        bool subscribed;
        public Category(string name, bool subscribed) {
            this.name = name;
            this.subscribed = subscribed;
        }
        public string Name { get { return name; } }
        public bool Subscribed { get { return subscribed; } set { subscribed = value; } }
        public override string ToString() {
            return name;
        }
        public override int GetHashCode() {
            // Hashing uses the same case-insensitive rule as Equals, so "Tech" and "TECH" hash
            // alike, as dictionaries and Contains require.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(name);
        }
        public override bool Equals(object obj) {
            return obj is Category && Equals((Category)obj);
        }
        public bool Equals(Category other) {
            return name.Equals(other.name, StringComparison.InvariantCultureIgnoreCase);
        }
        public bool Equals(Category x, Category y) {
            return x.Name.Equals(y.Name, StringComparison.InvariantCultureIgnoreCase);
        }
        public int GetHashCode(Category obj) {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.Name);
        }
        public int CompareTo(Category other) {
            // Ordering uses the default culture-sensitive comparison, which respects case. Two
            // categories that are equal can therefore still compare as nonzero.
            return name.CompareTo(other.name);
        }
        public static bool operator ==(Category x, Category y) {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            return x.name.Equals(y.name, StringComparison.InvariantCultureIgnoreCase);
        }
        public static bool operator !=(Category x, Category y) {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null)) return false;
            if (ReferenceEquals(x, null)) return true;
            if (ReferenceEquals(y, null)) return true;
            return !x.name.Equals(y.name, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
