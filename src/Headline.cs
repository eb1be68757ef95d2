/*
 * Represents one feed item and decides when two items count as the same. The constructor sets the
 * fields once. It takes the publication date from a DateTime if given, else from a parsed string,
 * else the current time, and it uses the given feed or creates one from a feed URL. Identity rests
 * on the == operator: every Equals overload and != follow its rules, while the hash code is
 * constant so hashed collections fall back to Equals. Obsolete turns the read date, or failing
 * that the publication date, into an age check.
 */
using System;
using System.Collections.Generic;

namespace Wellara.FeedViewer
{
	public sealed class Headline : IEquatable<Headline>, IEqualityComparer<Headline>
	{
		private Feed feed;
		private string author;
		private Uri url;
		private string title;
		private string description;
		private DateTime pubDate;
		private List<string> categories;
		private string id;

		public Headline(Uri url, string title, Feed feed = null, DateTime? pubDate = null, Uri  feedUrl = null, string feedName = null, string pubDateStr = null, string description = null, List<string> categories = null, string id = null, DateTime? readDate = null, string author = null)
		{
			this.url = url;
			this.title = title;

			this.description = description;
			this.categories = categories;
			this.id = id;

			if (pubDate != null)
				this.pubDate = pubDate.Value;
			else if (!string.IsNullOrEmpty(pubDateStr))
			{
				// A trailing "EST" is cut off before parsing, so the remaining text is parsed
				// without that zone name.
				if (pubDateStr.EndsWith("EST"))
					pubDateStr = pubDateStr.Substring(0, pubDateStr.Length - 3);

				// If parsing fails, TryParse leaves pubDate at DateTime.MinValue rather than the
				// current time.
				DateTime.TryParse(pubDateStr, out this.pubDate);
			}
			else
				this.pubDate = DateTime.Now;

			if (readDate != null)
				ReadDate = readDate;

			// An explicit feed wins over feedUrl; with neither, feed stays null and FeedURL
			// returns null.
			if (feed != null)
				this.feed = feed;
			else if (feedUrl != null)
				this.feed =  Feed.Create(feedUrl, feedName);

			this.author = author;
		}

		public Uri FeedURL {
			get {
				if (feed != null)
					return feed.URL;
				else
					return null;
			}
		}

		/// <summary>
		/// Without a feed, the author stands in as the display name.
		/// </summary>
		public string FeedName {
			get {
				if (feed != null)
					return feed.Name;
				else
					return author;
			}
		}

		public string Title {
			get {
				return title;
			}
			set {
				// Null or empty titles are ignored, so an existing title is never blanked by this
				// setter.
				if (value != string.Empty && value != null) {
					title = value;
				}
			}
		}

		public Uri URL {
			get {
				return url;
			}
		}

		public string ID {
			get {
				return id;
			}
		}

		public string Description {
			get {
				return description;
			}
		}

		public DateTime PubDate {
			get {
				return pubDate;
			}
		}

		public List<string> Categories {
			get {
				return categories;
			}
		}

		internal DateTime? ReadDate {
			get;
			set;
		}

		/// <summary>
		/// The read date, when present, takes precedence over the publication date for the age
		/// check.
		/// </summary>
		internal bool Obsolete {
			get {
				if (ReadDate != null) {
					if (Misc.OlderThanYear(ReadDate.Value))
						return true;

					return false;
				} else {
					if (Misc.OlderThanYear(PubDate))
						return true;

					return false;
				}
			}
		}

		/// <summary>
		/// Equal headlines may share only an ID, a link or a feed with a title, so no field can be
		/// hashed: all give the same code.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}

		public override bool Equals(object obj)
		{
			return obj is Headline && Equals((Headline)obj);
		}

		public override string ToString()
		{
			// Falls back to the link when there is no title.
			return title == null ? url.ToString() : title;
		}

		#region IEquatable<Headline> Members

		/// <summary>
		/// Delegates to the == operator, so all equality paths share one set of rules.
		/// </summary>
		public bool Equals(Headline other)
		{
			return this == other;
		}

		#endregion

		#region IEqualityComparer<Headline> Members

		public bool Equals(Headline x, Headline y)
		{
			return x == y;
		}

		public int GetHashCode(Headline obj)
		{
			return obj.GetHashCode();
		}

		#endregion

		/// <summary>
		/// True when the two items are not equal by the == rules, yet both have an author and the
		/// same non-null title by ordinal comparison, e.g. two posts with different links and IDs
		/// both titled "Update".
		/// </summary>
		public bool IsDuplicateOf(Headline d)
		{
			return !this.Equals(d) && this.author != null && d.author != null && this.title != null && d.title != null && String.CompareOrdinal(this.title, d.title) == 0;
		}

		/// <summary>
		/// Two items are equal if any one of three tests passes: same non-null ID, same non-null
		/// link by Uri value equality, or same non-null feed URL with equal titles. So items with
		/// different IDs but the same link are still equal.
		/// </summary>
		public static bool operator == (Headline x, Headline y)
		{
			if (Object.ReferenceEquals(x, null) && Object.ReferenceEquals(y, null))
				return true;

			if (Object.ReferenceEquals(x, null))
				return false;

			if (Object.ReferenceEquals(y, null))
				return false;

			if (!Object.ReferenceEquals(x.id, null) && !Object.ReferenceEquals(y.id, null))
			{
				//ID attribute
				if (x.id == y.id)
					return true;
			}

			if (!Object.ReferenceEquals(x.url, null) && !Object.ReferenceEquals(y.url, null))
			{
				//LINK attribute
				if (x.url == y.url)
					return true;
			}

			if (!Object.ReferenceEquals(x.FeedURL, null) && !Object.ReferenceEquals(y.FeedURL, null))
			{
				//Same Feed URL, same Headline Title
				if (x.FeedURL == y.FeedURL && x.title == y.title)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Mirrors == test for test with inverted results; a change to one must be made to the
		/// other.
		/// </summary>
		public static bool operator != (Headline x, Headline y)
		{
			if (Object.ReferenceEquals(x, null) && Object.ReferenceEquals(y, null))
				return false;

			if (Object.ReferenceEquals(x, null))
				return true;

			if (Object.ReferenceEquals(y, null))
				return true;

			if (!Object.ReferenceEquals(x.id, null) && !Object.ReferenceEquals(y.id, null))
			{
				//ID attribute
				if (x.id == y.id)
					return false;
			}

			if (!Object.ReferenceEquals(x.url, null) && !Object.ReferenceEquals(y.url, null))
			{
				//LINK attribute
				if (x.url == y.url)
					return false;
			}

			if (!Object.ReferenceEquals(x.FeedURL, null) && !Object.ReferenceEquals(y.FeedURL, null))
			{
				//Same Feed URL, same Headline Title
				if (x.FeedURL == y.FeedURL && x.title == y.title)
					return false;
			}

			return true;
		}
	}
}
