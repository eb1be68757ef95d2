/*
 * Keeps the set of headlines the user has read, held as a single process-wide instance. Each
 * headline is indexed three ways: by its link, by feed URL and title, and by feed URL and ID.
 * IsRead(Headline) counts a headline as read if any index holds it or it is obsolete. Load and
 * MarkAsRead fill the indexes with the first entry winning, Update merges read dates and IDs, and
 * Remove clears entries. Each index is guarded by locking on the dictionary itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wellara.FeedViewer
{
    sealed class Read
    {
	private static object syncRoot = new object();
	/// <summary>
	/// Volatile so the unlocked read in Instance sees a fully constructed object.
	/// </summary>
	private static volatile Read instance = null;
	/// <summary>
	/// Link index: at most one headline per URL.
	/// </summary>
	private SortedDictionary<Uri, Headline> treeLink     = new SortedDictionary<Uri, Headline>(new UrlComparer());
	/// <summary>
	/// Feed URL, then title, to headline.
	/// </summary>
	private SortedDictionary<Uri, SortedDictionary<string, Headline>> treeFeed = new SortedDictionary<Uri, SortedDictionary<string, Headline>>(new UrlComparer());
	/// <summary>
	/// Feed URL, then ID, to headline.
	/// </summary>
	private SortedDictionary<Uri, SortedDictionary<string, Headline>> treeId   = new SortedDictionary<Uri, SortedDictionary<string, Headline>>(new UrlComparer());

	private Read()
        {
        }

	internal static Read Instance
	{
	    get
	    {
		// Checked outside the lock to skip locking once created, and again inside so only one
		// instance is made when threads race.
		if (instance == null)
		{
		    lock (syncRoot)
		    {
			if (instance == null){instance = new Read();}
		    }
		}

		return instance;
	    }
	}

	internal void Load(Headline headline)
	{
		// Obsolete headlines are never stored; IsRead(Headline) still reports them read through
		// the age check.
		if (!headline.Obsolete)
		{
			lock (treeLink)
			{
				// An existing entry is kept, so the first headline stored for a link wins.
				if (!treeLink.ContainsKey(headline.URL))
				{
					treeLink.Add(headline.URL, headline);
				}
			}

			if (headline.FeedURL != null && headline.Title != null)
			{
				lock (treeFeed)
				{
					if (!treeFeed.ContainsKey(headline.FeedURL))
					{
						treeFeed.Add(headline.FeedURL, new SortedDictionary<string, Headline>());
					}
				}

				lock (treeFeed)
				{
					if (!treeFeed[headline.FeedURL].ContainsKey(headline.Title))
					{
						treeFeed[headline.FeedURL].Add(headline.Title, headline);
					}
				}
			}

			//FeedBurner ID

			if (headline.FeedURL != null && headline.ID != null)
			{
				lock (treeId)
				{
					if (!treeId.ContainsKey(headline.FeedURL))
					{
						treeId.Add(headline.FeedURL, new SortedDictionary<string, Headline>());
					}
				}

				lock (treeId)
				{
					if (!treeId[headline.FeedURL].ContainsKey(headline.ID))
					{
						treeId[headline.FeedURL].Add(headline.ID, headline);
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlike Load, this does not check Obsolete before registering the ID.
	/// </summary>
	internal void Update(Headline headline)
	{
		if (headline.ReadDate != null)
		{
			lock (treeLink)
			{
				// Only a headline already stored under this link is changed; a new link is not
				// added here.
				if (treeLink.ContainsKey(headline.URL))
				{
					// The stored read date is replaced only when it is missing or later than the
					// incoming one, so the earliest is kept: stored day 10 with incoming day 2
					// gives day 2, while incoming day 20 leaves day 10.
					if ((treeLink[headline.URL].ReadDate == null) || (treeLink[headline.URL].ReadDate != null && treeLink[headline.URL].ReadDate.Value > headline.ReadDate.Value))
					{
						treeLink[headline.URL].ReadDate = headline.ReadDate;
					}
				}
			}
		}

		//FeedBurner ID

		if (headline.FeedURL != null && headline.ID != null)
		{
			lock (treeId)
			{
				if (!treeId.ContainsKey(headline.FeedURL))
				{
					treeId.Add(headline.FeedURL, new SortedDictionary<string, Headline>());
				}
			}

			lock (treeId)
			{
				if (!treeId[headline.FeedURL].ContainsKey(headline.ID))
				{
					treeId[headline.FeedURL].Add(headline.ID, headline);
				}
			}
		}
	}

	internal void Remove(Headline headline)
	{
		// Each index is cleared independently and missing keys are skipped; emptied inner
		// dictionaries stay in place.
		Remove(headline.URL);

		if (headline.FeedURL != null && headline.Title != null)
		{
			lock (treeFeed)
			{
				if (treeFeed.ContainsKey(headline.FeedURL) && treeFeed[headline.FeedURL].ContainsKey(headline.Title))
				{
				   treeFeed[headline.FeedURL].Remove(headline.Title);
				}
			}
		}

		if (headline.FeedURL != null && headline.ID != null)
		{
			lock (treeId)
			{
				if (treeId.ContainsKey(headline.FeedURL) && treeId[headline.FeedURL].ContainsKey(headline.ID))
				{
				   treeId[headline.FeedURL].Remove(headline.ID);
				}
			}
		}
	}

	internal void Remove(Uri url)
	{
		lock (treeLink)
		{
			if (treeLink.ContainsKey(url))
			{
				treeLink.Remove(url);
			}
		}
	}

	internal void Remove(string url)
	{
            // new Uri throws UriFormatException for text that is not an absolute URI.
            Remove(new Uri(url));
	}

	/// <summary>
	/// Checks in order: link, then age, then feed and title, then feed and ID; the first hit
	/// returns true.
	/// </summary>
	internal bool IsRead(Headline headline)
	{
		lock (treeLink)
		{
			if (treeLink.ContainsKey(headline.URL))
			{
				return true;
			}
		}

		if (headline.Obsolete)
		{
			return true;
		}

		if (headline.FeedURL != null && headline.Title != null)
		{
			lock (treeFeed)
			{
				if (treeFeed.ContainsKey(headline.FeedURL) && treeFeed[headline.FeedURL].ContainsKey(headline.Title)) { return true; }
			}
		}

		if (headline.FeedURL != null && headline.ID != null)
		{
			lock (treeId)
			{
				if (treeId.ContainsKey(headline.FeedURL) && treeId[headline.FeedURL].ContainsKey(headline.ID)) { return true; }
			}
		}

		return false;
	}

	/// <summary>
	/// Only the link index is consulted here, with no age or feed checks.
	/// </summary>
	internal bool IsRead(string link)
	{
		Uri linkUri = new Uri(link);
		lock (treeLink)
		{
			return treeLink.ContainsKey(linkUri);
		}
	}

	internal bool IsRead(Uri link)
	{
		lock (treeLink)
		{
			return treeLink.ContainsKey(link);
		}
	}

	/// <summary>
	/// True for a stored link or for a date that Misc.OlderThanYear reports as old.
	/// </summary>
	internal bool IsRead(Uri link, DateTime pubDate)
	{
		lock (treeLink)
		{
			if (treeLink.ContainsKey(link))
			{
				return true;
			}
		}

		if (Misc.OlderThanYear(pubDate) == true)
		{
			return true;
		}

		return false;
	}

	internal bool IsRead(Uri link, string pubDate)
	{
		DateTime date;
		// An unparsable date falls back to the link-only check, so age is not considered.
		if (DateTime.TryParse(pubDate, out date))
		{
			return IsRead(link, date);
		}
		else
		{
			return IsRead(link);
		}
	}

	internal bool IsRead(Uri link, string feed, string title, string pubDate)
	{
		return IsRead(link, pubDate);
	}

	/// <summary>
	/// Same effect as Load, but each index's existence check and insert happen under a single lock.
	/// </summary>
	internal void MarkAsRead(Headline headline)
	{
		if (!headline.Obsolete)
		{
			lock (treeLink)
			{
				if (!treeLink.ContainsKey(headline.URL))
				{
					treeLink.Add(headline.URL, headline);
				}
			}

			if (headline.FeedURL != null && headline.Title != null)
			{
				lock (treeFeed)
				{
					if (!treeFeed.ContainsKey(headline.FeedURL))
					{
						treeFeed.Add(headline.FeedURL, new SortedDictionary<string, Headline>());
					}

					if (!treeFeed[headline.FeedURL].ContainsKey(headline.Title))
					{
						treeFeed[headline.FeedURL].Add(headline.Title, headline);
					}
				}
			}

			//FeedBurner ID

			if (headline.FeedURL != null && headline.ID != null)
			{
				lock (treeId)
				{
					if (!treeId.ContainsKey(headline.FeedURL))
					{
						treeId.Add(headline.FeedURL, new SortedDictionary<string, Headline>());
					}

					if (!treeId[headline.FeedURL].ContainsKey(headline.ID))
					{
						treeId[headline.FeedURL].Add(headline.ID, headline);
					}
				}
			}
		}
	}

	internal List<Headline> InnerHeadlines
	{
		get
		{
			// Values are copied under the lock so callers can iterate the result without holding
			// it.
			List<Headline> headlines = new List<Headline>();
			lock (treeLink)
			{
				foreach (KeyValuePair<Uri, Headline> item in treeLink) { headlines.Add(item.Value); }
			}
			
			return headlines;
		}
	}

	public int Count
	{
		get
		{
			return treeLink.Count;
		}
	}

        /// <summary>
        /// Copies the title onto the stored headline for that link. The Title setter ignores null
        /// or empty, so such a title leaves the stored one unchanged.
        /// </summary>
        public void AddHeadlineTitle(Headline headline)
        {
            lock(treeLink){
              if(treeLink.ContainsKey(headline.URL)) {
                Headline storedHeadline = treeLink[headline.URL];
                storedHeadline.Title = headline.Title;
              }
            }
        }

        /// <summary>
        /// As an iterator, this takes the lock when enumeration starts and holds it until
        /// enumeration ends or the enumerator is disposed. Uri == compares by value, so a separate
        /// Uri instance with the same address matches.
        /// </summary>
        public IEnumerable<Headline> ReadHeadlines(Uri feedUrl)
        {
            lock (treeLink)
                foreach(Headline headline in treeLink.Values)
                    if (headline.FeedURL == feedUrl)
                        yield return headline;
        }
    }
}
