/*
 * Defines the feed platform contract: unread headlines, subscribed feeds, read state by URL or
 * headline, connection status, and adding or removing feeds.
 */
namespace Wellara.FeedViewer 
{
    using System;
using System.Collections.Generic;

    /// <summary>
    /// RSS Platform interface.
    /// </summary>
    internal interface IRssPlatform
    {
        IEnumerable<Headline> UnreadItems { get; }

        IEnumerable<Feed> SubscribedFeeds { get; set; }

        void MarkAsRead(Headline headline);

        bool IsRead(Uri url);

        bool Connected { get; }

        void AddFeed(Feed feed);

        void RemoveFeed(Uri url);
    }
}
