/*
 * Shows either a centred status message with a symbol or the headline reader with a count bar, and
 * switches between them as the inbox, the download state and the reader change. The public
 * ChangeMode maps each MainMode onto one of two internal layouts and sets the status text. Inbox
 * count events pick that mode from the kernel's download status and then refresh the "prior / low"
 * count. When the reader reports a full headline view, the feed name replaces the count, and the
 * change reaches this control's own subscribers only when the full state flips.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Wellara.FeedViewer.Preferences;

namespace Wellara.FeedViewer.Main
{
    internal sealed partial class Display : UserControl
    {
        /// <summary>
        /// States that callers set through the public ChangeMode; Normal uses the reading layout,
        /// and every other state shows a status message.
        /// </summary>
        public enum MainMode
        {
            Loading,
            Normal,
            Offline,
            NoHeadlines,
            NoFeeds
        }

        /// <summary>
        /// Offset between the Border value and the reader's left edge, so a Border of 4 puts the
        /// reader flush at x 0.
        /// </summary>
        private const int outsideBorder = 4;
        private enum Mode
        {
            Notification,
            Reading
        }

        private delegate void ChangeModeCallback(MainMode mode);

        public Reader Reader
        {
            get { return reader; }
        }

        /// <summary>
        /// Remembers the last full state passed to subscribers, so HeadlineViewChanged fires once
        /// per flip rather than on every reader event.
        /// </summary>
        private bool HeadlineViewFullStatusAnnounced;

        private EventHandler<HeadlineViewEventArgs> _HeadlineViewChanged;

        /// <summary>
        /// Write-only; one colour goes to the reader and all three labels so the text stays
        /// uniform.
        /// </summary>
        public Color TextColor
        {
            set
            {
                reader.TextColor = value;

                labelFeed.ForeColor = value;

                labelStatus.ForeColor = value;

                labelCount.ForeColor = value;
            }
        }

        public Color LineColor
        {
            set
            {
                reader.LineColor = value;
            }
        }

        /// <summary>
        /// Notification clears and hides the feed and count labels and the reader. Reading leaves
        /// labelFeed as it is, because display_HeadlineViewChanged decides whether it or the count
        /// is shown.
        /// </summary>
        private void ChangeMode(Mode mode)
        {
            if (mode == Mode.Notification)
            {
                labelFeed.Text = string.Empty;
                labelFeed.Visible = false;
                labelCount.Text = string.Empty;
                labelCount.Visible = false;
                reader.Visible = false;
                pictureBoxSymbol.Visible = true;
                labelStatus.Visible = true;
            }
            else if (mode == Mode.Reading)
            {
                reader.Visible = true;
                labelCount.Visible = true;
                pictureBoxSymbol.Visible = false;
                labelStatus.Visible = false;
            }
        }

        internal Image Symbol
        {
            set
            {
                this.pictureBoxSymbol.Image = value;
            }
        }

        /// <summary>
        /// Values outside 4 to 10 are ignored without error. For 7 the inset is 3: reader Left 3,
        /// Top 26, Width 113, and both top labels move to x 3; the getter then returns 3 + 4 = 7.
        /// </summary>
        internal int Border
        {
            get
            {
                return reader.Left + outsideBorder;
            }
            set
            {
                if (value >= 4 && value <= 10)
                {
                    reader.Left = value - outsideBorder;
                    reader.Top = 29 - (value - outsideBorder);
                    reader.Width = 119 - ((value - outsideBorder) * 2);

                    labelFeed.Left = value - outsideBorder;
                    labelCount.Left = value - outsideBorder;
                }
            }
        }

        /// <summary>
        /// Explicit accessors over a private delegate, so display_HeadlineViewChanged can invoke
        /// the delegate directly.
        /// </summary>
        public event EventHandler<HeadlineViewEventArgs> HeadlineViewChanged
        {
            add { _HeadlineViewChanged += value; }
            remove { _HeadlineViewChanged -= value; }
        }

        public Display()
        {
            InitializeComponent();
            labelStatus.Text = Misc.Text(2);
            // labelStatus auto-sizes to its text, so it has to be re-centred after every text
            // or font change. A 62-pixel label in the 119-pixel control gets Left 28.
            labelStatus.Left = (this.Width - labelStatus.Width) / 2;
            // Centred again because the new font changes the label's auto-sized width.
            if (Misc.IsFontAvailable("Segoe UI"))
            {
                labelStatus.Font = new System.Drawing.Font("Segoe UI", 8.24f, FontStyle.Bold);
                labelStatus.Left = (this.Width - labelStatus.Width) / 2;
            }

            if (Misc.IsFontAvailable("Segoe UI Lightweight"))
            {
                labelFeed.Font = new System.Drawing.Font("Segoe UI Lightweight", 6.75f);
            }

            reader.HeadlineViewChanged += new EventHandler<HeadlineViewEventArgs>(display_HeadlineViewChanged);
            // Dispose removes this handler; without that, the inbox singleton keeps a reference to
            // the control and calls into it after disposal.
            Inbox.Instance.CountChanged += new EventHandler<InboxStateEventArgs>(Inbox_CountChanged);
        }

        /// <summary>
        /// On emptying, the mode follows the download status: Idle shows Loading, Finished shows
        /// NoHeadlines, and any other status keeps the current mode. The count is refreshed in
        /// every case.
        /// </summary>
        void Inbox_CountChanged(object sender, InboxStateEventArgs e)
        {
            if (e.ChangeToEmpty)
            {
                if (Kernel.Instance.DownloadStatus == DownloadStatus.Idle)
                {
                    ChangeMode(MainMode.Loading);
                }
                if (Kernel.Instance.DownloadStatus == DownloadStatus.Finished)
                {
                    ChangeMode(MainMode.NoHeadlines);
                }
            }
            else if (e.ChangeToFilled)
            {
                ChangeMode(MainMode.Normal);
            }
            UpdateHeadlinesCount();
        }

        internal void SetInbox(Inbox inbox)
        {
            this.inbox = inbox;
        }

        private Inbox inbox;

        /// <summary>
        /// Změní reader do specifikovaného modu
        /// </summary>
        public void ChangeMode(MainMode mode)
        {
            // The body runs only when this helper call returns true; it then picks the layout and
            // the status text and repaints.
            if (Misc.ThrowWhenExecuteOnForeground(this, ChangeMode, mode))
            {
                // Only the no-feeds mode keeps the click that opens Preferences, and only once.
                if (Parent is Main)
                    labelStatus.Click -= new EventHandler(((Main)Parent).ShowPreferences);
                // NoFeeds turns the status label into a hand-cursor link that opens Preferences on
                // the parent.
                if (mode == MainMode.NoFeeds)
                {
                    ChangeMode(Mode.Notification);
                    labelStatus.Text = Misc.Text(4);
                    labelStatus.Left = (this.Width - labelStatus.Width) / 2;
                    labelStatus.Cursor = Cursors.Hand;
                    labelStatus.Click += new EventHandler(((Main)Parent).ShowPreferences);
                }
                else if (mode == MainMode.NoHeadlines)
                {
                    ChangeMode(Mode.Notification);
                    labelStatus.Text = Misc.Text(6);
                    labelStatus.Left = (this.Width - labelStatus.Width) / 2;
                    labelStatus.Cursor = Cursors.Default;
                }
                else if (mode == MainMode.Normal)
                {
                    ChangeMode(Mode.Reading);
                    // The text is cleared because the status label is hidden in the reading
                    // layout, so no centring is needed.
                    labelStatus.Text = string.Empty;
                    labelStatus.Cursor = Cursors.Default;
                }
                else if (mode == MainMode.Offline)
                {
                    ChangeMode(Mode.Notification);
                    labelStatus.Text = Misc.Text(54);
                    labelStatus.Left = (this.Width - labelStatus.Width) / 2;
                    labelStatus.Cursor = Cursors.Default;
                }
                else if (mode == MainMode.Loading)
                {
                    ChangeMode(Mode.Notification);
                    labelStatus.Text = Misc.Text(2);
                    labelStatus.Left = (this.Width - labelStatus.Width) / 2;
                    labelStatus.Cursor = Cursors.Default;
                }
                // Refresh repaints at once instead of waiting for a later invalidation.
                this.Refresh();
            }
        }

        /// <summary>
        /// Shows the two inbox counts as "prior / low"; counts of 3 and 12 give "3 / 12".
        /// </summary>
        private void UpdateHeadlinesCount()
        {
            if (Misc.ThrowWhenExecuteOnForeground(this, UpdateHeadlinesCount))
            {
                labelCount.Text = Inbox.Instance.CountPrior.ToString() + " / " + Inbox.Instance.CountLow.ToString();
            }
        }

        private delegate void UpdateHeadlinesCountCallback();

        /// <summary>
        /// Swaps the top labels: a full view shows the headline's feed name, otherwise the count
        /// returns. A swap happens only when visibility actually has to change.
        /// </summary>
        private void display_HeadlineViewChanged(object sender, HeadlineViewEventArgs e)
        {
            if (e.Full)
            {
                labelFeed.Text = e.Headline.FeedName;
            }
            if (e.Full && !labelFeed.Visible)
            {
                labelCount.Visible = false;
                labelFeed.Visible = true;
            }
            else if (!e.Full && labelFeed.Visible)
            {
                labelFeed.Visible = false;
                labelCount.Visible = true;
            }

            // Forwards only transitions of the full state, with the reader as sender.
            if (e.Full && !HeadlineViewFullStatusAnnounced)
            {
                _HeadlineViewChanged(sender, e);
                HeadlineViewFullStatusAnnounced = true;
            }
            else if (!e.Full && HeadlineViewFullStatusAnnounced)
            {
                _HeadlineViewChanged(sender, e);
                HeadlineViewFullStatusAnnounced = false;
            }
            this.Refresh();
        }

        /// <summary>
        /// Map the reader's empty and filled notifications onto the NoHeadlines and Normal modes.
        /// </summary>
        private void reader_Empty(object sender, EventArgs e)
        {
            ChangeMode(MainMode.NoHeadlines);
        }

        private void reader_Filled(object sender, EventArgs e)
        {
            ChangeMode(MainMode.Normal);
        }
    }
}
