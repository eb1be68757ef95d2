/*
 * Event data for Inbox count changes: three flags fixed at construction, plus Count, which reads
 * the singleton Inbox total when accessed, not when raised.
 */
namespace Wellara.FeedViewer
{
    using System;

    internal class InboxStateEventArgs : EventArgs
    {
        public InboxStateEventArgs(bool changeToEmpty, bool changeToFilled, bool changeBelowFour) 
        {
            this.ChangeToEmpty = changeToEmpty;
            this.ChangeToFilled = changeToFilled;
            this.ChangeBelowFour = changeBelowFour;
        }

        public bool ChangeToEmpty { get; private set; }

        public bool ChangeToFilled { get; private set; }

        public bool ChangeBelowFour { get; private set; }

        public int Count { get { return Inbox.Instance.Count; } }
    }
}
