/*
 * Keeps unread headlines in two lists, priority and low, and serves them to the display as a
 * rotating window of four rows. Only one list is active at a time: the priority list whenever it
 * holds anything, otherwise the low list. A shared rotation offset (loop) is added to every row
 * index, and the two-argument indexer wraps the sum onto the active list. Hop moves that offset,
 * and removals through the private Delete shift it. Adds and deletes raise CountChanged after the
 * list lock is released, with flags computed from the active list's size. Everything is reached
 * through a lazily created singleton; list access locks the static syncRoot, while the offset has
 * its own loopSync lock.
 */
namespace Wellara.FeedViewer 
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// New headlimes cache.
    /// </summary>
    internal sealed class Inbox : IEnumerable<Headline>
    {
        /// <summary>
        /// Rised when count message in inbox is changed
        /// </summary>
        internal event EventHandler<InboxStateEventArgs> CountChanged;

        /// <summary>
        /// Double-checked lazy singleton; volatile makes the new instance visible to threads that
        /// read it outside the lock. The same syncRoot also guards every list operation below.
        /// </summary>
        private static volatile Inbox instance;
        private static object syncRoot = new Object();

        /// <summary>
        /// Priority headlines; while this list has items, it alone is rotated and shown.
        /// </summary>
        private List<Headline> inbox = new List<Headline>();
        /// <summary>
        /// Non-priority headlines, shown only while the priority list is empty.
        /// </summary>
        private List<Headline> lowInbox = new List<Headline>();

        /// <summary>
        /// Rotation offset added to each row index. After a negative Hop or after removals it can
        /// fall outside the active list's range, so the indexer reduces it modulo the list size.
        /// </summary>
        private int loop = 0;
        private object loopSync = new Object();

        private Inbox() { }

        /// <summary>
        /// Instance of inbox.
        /// </summary>
        internal static Inbox Instance 
        {
            get 
            {
                if (instance == null) 
                {
                    lock (syncRoot) 
                    {
                        if (instance == null)
                        {
                            instance = new Inbox();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns actual headlines to show.
        /// </summary>
        internal Headline[] ReadActualHeadlines(Wellara.FeedViewer.Main.Reader.Direction direction)
        {
            // Builds four display rows from the active list, starting at the offset. Example with
            // six active items and loop 2: Down gives items 2, 3, 4, 5 in slots 0 to 3, and Up
            // gives the same items in slots 3 to 0. With fewer than four active items the Down
            // order is used whatever the direction. Unfilled slots stay null because a new array
            // is null-filled.
            lock (syncRoot)
            {
                var result = new Headline[4];

                // Picks the same list that CountCurrent measures, so the row count and the list
                // read from agree.
                bool prior = this.inbox.Count > 0;

                if (direction == Wellara.FeedViewer.Main.Reader.Direction.Down || this.CountCurrent < 4)
                {
                    for (int i = 0; i < Math.Min(4, this.CountCurrent); i++)
                    {
                        result[i] = this[i, prior];
                    }

                    for (int i = this.Count; i < 4; i++)
                    {
                        result[i] = null;
                    }
                }
                else
                {
                    for (int i = 0; i < Math.Min(4, this.CountCurrent); i++)
                    {
                        result[3 - i] = this[i, prior];
                    }

                    for (int i = this.Count; i < 4; i++)
                    {
                        result[3 - i] = null;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns previous message.
        /// </summary>
        /// <returns>Previous message.</returns>
        internal Headline ReadPreviousHeadline(int move)
        {
            // move is a row relative to the offset, and the result is the item one row earlier,
            // wrapping around the active list. An empty inbox throws here instead of reaching a
            // remainder by zero in the indexer.
            lock (syncRoot)
            {
                if (this.Count <= 0)
                {
                    throw new Exception("Zásobník zpráv je prázdný");    
                }

                return (this[move - 1]);
            }
        }

        /// <summary>
        /// Returns next message.
        /// </summary>
        /// <returns>Next message.</returns>
        internal Headline ReadNextHeadline(int move)
        {
            // Same as ReadPreviousHeadline but one row later. Reader passes 2 to get row 3, the
            // item just past the four shown rows.
            lock (syncRoot)
            {
                if (this.Count <= 0)
                {
                    throw new Exception("Zásobník zpráv je prázdný");
                }

                return (this[move + 1]);
            }
        }

        /// <summary>
        /// Set next "actual" headline position.
        /// </summary>
        internal void Hop()
        {
            // Example: with five active items, loop 4 becomes 0. With an empty active list the
            // offset is left alone, which also avoids a remainder by zero.
            lock (this.loopSync)
            {
                if (CountCurrent > 0)
                {
                    this.loop = (this.loop + 1) % CountCurrent;
                }
            }
        }

        /// <summary>
        /// Set next/previous "actual" headline position.
        /// Positive number = next position
        /// Negative number = previous position
        /// </summary>
        /// <param name="count">How much positions</param>
        internal void Hop(int count)
        {
            // The C# remainder keeps the dividend's sign, so a negative count can leave loop
            // negative. For example, loop 0, count -1 and five items give -1, which the indexer
            // maps to item 4.
            lock (this.loopSync)
            {
                if (CountCurrent > 0)
                {
                    this.loop = (this.loop + count) % CountCurrent;
                }
            }
        }
        /// <summary>
        /// Count of all messages in Inbox
        /// </summary>
        internal int Count { get { return this.inbox.Count + this.lowInbox.Count; } }

        /// <summary>
        /// Count of all hot messages in Inbox
        /// </summary>
        internal int CountPrior { get { return this.inbox.Count; } }

        /// <summary>
        /// Count of all low messages in Inbox
        /// </summary>
        internal int CountLow { get { return this.lowInbox.Count; } }

        /// <summary>
        /// Count of prior or low messages in Inbox
        /// </summary>
        internal int CountCurrent
        {
            get
            {
                // Size of the list being shown. It is zero only when both lists are empty.
                return (this.inbox.Count > 0) ? this.inbox.Count : this.lowInbox.Count;
            }
        }

        internal Headline[] InnerHeadlines
        {
            // Returns a copy of the priority list only. Later inbox changes do not affect the
            // returned array.
            get { return this.inbox.ToArray(); }
        }

        /// <summary>
        /// Erase all messages from feeds, which aren't in parameter.
        /// </summary>
        /// <param name="list">List of URL or Name of feed.</param>
        internal void EraseUnactivedFeedsItems(Uri[] list)
        {
            bool erase = true;

            // A headline is kept if any entry of list equals its FeedURL, or equals its FeedName
            // as text. All other headlines are removed from both lists.
            lock (syncRoot)
            {
                foreach (var items in new[] { this.inbox, this.lowInbox })
                for (int i = 0; i < items.Count; )
                {
                    Uri feedURL = items[i].FeedURL;
                    string feedName = items[i].FeedName;

                    erase = true;
                    for (int j = 0; j < list.Length; j++)
                    {
                        // Uri's == operator compares addresses by value, not by reference.
                        if (list[j] == feedURL || list[j].ToString() == feedName)
                        {
                            erase = false;
                        }
                    }

                    if (erase)
                    {
                        // Goes through the private Delete so the rotation offset is adjusted.
                        this.Delete(items, i);        
                    }
                    else
                    {
                        // i advances only for a kept item, because a removal shifts the next item
                        // into position i.
                        i++;
                    }
                }
            }

            // Raised once, after the lock, even when nothing was removed.
            this.StateChangedCheckDelete();
        }

        /// <summary>
        /// Callers hold syncRoot and pass one of the two inner lists with a valid index. The offset
        /// update then takes loopSync, so the lock order is always syncRoot before loopSync.
        /// </summary>
        private void Delete(List<Headline> list, int index)
        {
            list.RemoveAt(index);

            lock (this.loopSync)
            {
                // Keeps the rotation on the same item after an earlier removal from the rotated
                // list: loop 3 with index 1 removed becomes 2.
                if (this.loop >= index && (list == this.inbox || this.inbox.Count == 0))
                {
                    this.loop--;
                }
            }
        }

        /// <summary>
        /// Example with five items and loop 3: index 4 gives (3+4) % 5 = 2, and a sum of -1 gives
        /// -1 % 5 = -1, corrected to 4. The chosen list must be non-empty, since a remainder by
        /// zero throws DivideByZeroException.
        /// </summary>
        internal Headline this[int index, bool prior]
        {
            get
            {
                lock (syncRoot)
                {
                    if (prior)
                    {
                        index = (this.loop + index) % this.inbox.Count;
                        
                        if (index < 0)
                        {
                            index += this.inbox.Count;
                        }

                        return this.inbox[index];
                    }
                    else
                    {
                        index = (this.loop + index) % this.lowInbox.Count;
                        if (index < 0)
                        {
                            index += this.lowInbox.Count;
                        }

                        return this.lowInbox[index];
                    }
                }
            }
        }

        internal Headline this[int index]
        {
            get
            {
                // Reads from the active list, the same choice CountCurrent makes.
                return this[index, (this.inbox.Count > 0)];
            }
        }

        /// <summary>
        /// Removes every headline of the given feed from both lists, then raises CountChanged once.
        /// </summary>
        internal void DeleteAll(Uri feedUrl)
        {
            lock (syncRoot)
            {
                foreach (var list in new[] { this.inbox, this.lowInbox })
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].FeedURL == feedUrl)
                    {
                        this.Delete(list, i);
                        // Steps back so the item that slid into position i is checked on the next
                        // pass.
                        i--;
                    }
                }
            }

            this.StateChangedCheckDelete();
        }

        /// <summary>
        /// Removes at most one headline with this URL from each list; break leaves only the inner
        /// loop. CountChanged is raised even if nothing matched.
        /// </summary>
        internal void Delete(Uri Url)
        {
            lock (syncRoot)
            {
                foreach (var list in new[] { this.inbox, this.lowInbox })
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].URL == Url)
                    {
                        this.Delete(list, i);
                        break;
                    }
                }
            }

            this.StateChangedCheckDelete();
        }

        /// <summary>
        /// Removes, one at a time through the private Delete, the items that Misc.Intersect reports
        /// as shared between the argument and each list, so the offset is adjusted for every
        /// removal.
        /// </summary>
        internal void Delete(List<Headline> headlines)
        {
            List<Headline> intersect;
            lock (syncRoot)
            {
                foreach (var list in new[] { this.inbox, this.lowInbox })
                {
                    intersect = Misc.Intersect(headlines, list);
                    while (intersect.Count > 0)
                    {
                        this.Delete(list, list.IndexOf(intersect[0]));
                        intersect.RemoveAt(0);
                    }
                }
            }

            this.StateChangedCheckDelete();
        }

        /// <summary>
        /// Raises CountChanged once per URL, since each URL goes through Delete(Uri).
        /// </summary>
        internal void Delete(Uri[] URLs)
        {
            foreach (Uri URL in URLs)
            {
                this.Delete(URL);
            }
        }

        /// <summary>
        /// Removes from whichever list holds the item. The event is raised only if something was
        /// removed, and the result says whether it was.
        /// </summary>
        internal bool Delete(Headline headline)
        {
            bool change = false;

            lock (syncRoot)
            {
                // Contains and Remove match by the headline's Equals.
                if (this.inbox.Contains(headline))
                {
                    this.inbox.Remove(headline);
                    change = true;
                }

                if (this.lowInbox.Contains(headline))
                {
                    this.lowInbox.Remove(headline);
                    change = true;
                }
            }

            if (change)
            {
                this.StateChangedCheckDelete();
            }
            return change;
        }

        /// <summary>
        /// Adds headline.
        /// </summary>
        /// <param name="headline">New headline.</param>
        public void Add(Headline headline)
        {
            // IsPrior is asked before taking the lock, and it alone decides the target list.
            bool active = Subscription.Instance.IsPrior(headline);

            bool change = false;

            lock (syncRoot)
            {
                // A headline equal to one already in either list is ignored, and then no event is
                // raised.
                if (!this.inbox.Contains(headline) && !this.lowInbox.Contains(headline))
                {
                    var inbox = active ? this.inbox : lowInbox;

                    inbox.Add(headline);

                    change = true;
                }
            }

            if (change)
            {
                this.StateChangedCheckAdd();
            }
        }

        /// <summary>
        /// Searches only the low list, and tests with Headline.IsDuplicateOf rather than equality.
        /// It returns on the first match.
        /// </summary>
        public bool IsDupicate(Headline h)
        {
            lock (syncRoot)
            {
                foreach (var current in this.lowInbox)
                {
                    if (h.IsDuplicateOf(current))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs outside syncRoot, so handlers execute on the modifying thread without the list
        /// lock. Example: three active items left give empty false and below-four true.
        /// </summary>
        private void StateChangedCheckDelete()
        {
            if (this.CountChanged != null)
            {
                bool empty = this.CountCurrent == 0;
                bool below4 = this.CountCurrent <= 4;
                this.CountChanged(this, new InboxStateEventArgs(empty, false, below4));
            }
        }

        /// <summary>
        /// After an add, filled is true whenever the active list has items. Below-four is true for
        /// one to four items, so five gives false.
        /// </summary>
        private void StateChangedCheckAdd()
        {
            if (this.CountChanged != null)
            {
                bool filled = this.CountCurrent > 0;
                bool below4 = this.CountCurrent <= 4;
                this.CountChanged(this, new InboxStateEventArgs(false, filled, below4));
            }
        }

        #region ICollection<Headline> Members

        /// <summary>
        /// Empties both lists without raising CountChanged and leaves the rotation offset
        /// unchanged.
        /// </summary>
        public void Clear()
        {
            lock (syncRoot)
            {
                this.inbox.Clear();
                this.lowInbox.Clear();
            }
        }

        public bool Contains(Headline item)
        {
            lock (syncRoot)
            {
                return this.inbox.Contains(item) || this.lowInbox.Contains(item);
            }
        }

        /// <summary>
        /// Writes priority items first, then low items, from arrayIndex onward. The array needs
        /// room for Count items from arrayIndex, otherwise the write throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void CopyTo(Headline[] array, int arrayIndex)
        {
            lock (syncRoot)
            {
                for (int i = 0; i < this.inbox.Count; i++)
                {
                    array[arrayIndex + i] = this.inbox[i];
                }

                for (int i = 0; i < this.lowInbox.Count; i++)
                {
                    array[arrayIndex + this.inbox.Count + i] = this.lowInbox[i];
                }
            }
        }

        /// <summary>Gets a value indicating whether the inbox is read-only.</summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Headline item)
        {
            // Follows Delete(Headline)'s rules for the event and the return value.
            return Delete(item);
        }

        #endregion

        #region IEnumerable<Headline> Members

        /// <summary>
        /// Yields priority items, then low items, without taking syncRoot. Changing a list during
        /// enumeration makes List's enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerator<Headline> GetEnumerator()
        {
            foreach (var headline in inbox)
            {
                yield return headline;
            }

            foreach (var headline in lowInbox)
            {
                yield return headline;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
