/*
 * Event data naming the headline now shown in full, or null when the full view closes.
 */
namespace Wellara.FeedViewer
{
    using System;

    internal class HeadlineViewEventArgs : EventArgs
    {
        public HeadlineViewEventArgs(Headline headline) { this.Headline = headline; }
        public HeadlineViewEventArgs() { this.Headline = null; }

        public Headline Headline { get; private set; }
    }
}
