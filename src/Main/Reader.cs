/*
 * Shows four headline rows from the Inbox and rotates them every six seconds when more than four
 * are active. It either rewrites the rows or slides a fifth row in one pixel per 40 ms tick.
 * Hovering a row replaces the rows with one full-size view of that headline; the wheel then steps
 * through the inbox, and leaving the view restores the rows. A click marks the headline read,
 * removes it from the Inbox, moves the offset back, and queues following (left button) or erasing
 * (right) on the thread pool. The control paints the background, the separator lines and every row
 * itself.
 */
namespace Wellara.FeedViewer.Main 
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Reader.
    /// </summary>
    internal sealed class Reader : Control
    {
        /// <summary>
        /// Event raised when the fully displayed headline changes.
        /// </summary>
        public event EventHandler<HeadlineViewEventArgs> HeadlineViewChanged;

        /// <summary>
        /// Pixels moved per mover tick. The 32-pixel row pitch takes 32 ticks, about 1.3 s at 40
        /// ms.
        /// </summary>
        private const int step = 1;

        /// <summary>
        /// Rotation timer at 6000 ms, running from construction. The mover timer at 40 ms is
        /// started by rotation or by visibility and stopped by its own tick.
        /// </summary>
        private Timer timerLoop;
        private Timer timerMover;

        private Label view1;
        private Label view3;
        private Label view4;
        private Label view2;
        private Label view5;
        private Label viewFull;

        /// <summary>
        /// Row (0 to 4) last hovered; wheel steps and full-view clicks read headlines relative to
        /// it.
        /// </summary>
        private int hoverOn;

        public enum Direction { Up, Down }

        /// <summary>
        /// Initializes a new instance of the <see cref="Reader"/> class.
        /// </summary>
        public Reader()
        {
            this.Name = "Reader";
            this.DoubleBuffered = true;
            this.Size = new Size(115, 125);
            this.VisibleChanged += new EventHandler(this.Reader_VisibleChanged);
            this.Paint += new PaintEventHandler(this.Reader_Paint);
            this.Resize += new System.EventHandler(this.Reader_Resize);
            this.timerLoop = new Timer();
            this.timerLoop.Enabled = true;
            this.timerLoop.Interval = 6000;
            this.timerLoop.Tick += new EventHandler(this.timerLoop_Tick);
            this.timerMover = new Timer();
            this.timerMover.Interval = 40;
            this.timerMover.Tick += new EventHandler(this.timerMover_Tick);
            this.Location = new Point(2, 25);

            // Rows are 25 pixels high on a 32-pixel pitch. view5 starts at 128, just below the
            // 125-pixel control, and only comes into view while sliding in.
            this.view1 = new Label(this) { Location = new Point(0, 0), Size = new Size(115, 25) };
            this.view2 = new Label(this) { Location = new Point(0, 32), Size = new Size(115, 25) };
            this.view3 = new Label(this) { Location = new Point(0, 64), Size = new Size(115, 25) };
            this.view4 = new Label(this) { Location = new Point(0, 96), Size = new Size(115, 25) };
            this.view5 = new Label(this) { Location = new Point(0, 128), Size = new Size(115, 25) };
            // Covers the whole control to show one hovered headline.
            this.viewFull = new Label(this) { Location = new Point(0, 0), Size = new Size(115, 125) };

            this.view1.MouseClick += this.view_MouseClick;
            this.view2.MouseClick += this.view_MouseClick;
            this.view3.MouseClick += this.view_MouseClick;
            this.view4.MouseClick += this.view_MouseClick;
            this.view5.MouseClick += this.view_MouseClick;
            this.viewFull.MouseClick += this.view_MouseClick;

            this.view1.MouseHover += this.view_MouseHover;
            this.view2.MouseHover += this.view_MouseHover;
            this.view3.MouseHover += this.view_MouseHover;
            this.view4.MouseHover += this.view_MouseHover;
            this.view5.MouseHover += this.view_MouseHover;
            // Only the full view listens for MouseLeave, because leaving it is what restores the
            // rows.
            this.viewFull.MouseLeave += this.viewFull_MouseLeave;

            Inbox.Instance.CountChanged += this.Inbox_CountChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The Inbox singleton outlives this control, so the handler is removed to stop the
                // inbox from calling a disposed control.
                Inbox.Instance.CountChanged -= this.Inbox_CountChanged;
                this.timerLoop.Dispose();
                this.timerMover.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Reader_Load(object sender, EventArgs e)
        {
            Inbox.Instance.CountChanged += this.Inbox_CountChanged;
        }

        private void Inbox_CountChanged(object sender, InboxStateEventArgs e)
        {
            // CountChanged arrives on whichever thread changed the inbox, so the handler re-runs
            // itself on the UI thread. ObjectDisposedException is ignored in case the control was
            // disposed in between.
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new EventHandler<InboxStateEventArgs>(this.Inbox_CountChanged), sender, e);
                }
                catch (ObjectDisposedException) { }
            }
            else if (e.ChangeToEmpty || e.ChangeBelowFour)
            {
                // Rows are rewritten here only when four or fewer items are active, since above
                // that the rotation timer rewrites them. An open full view is left untouched.
                if (this.Visible && !this.viewFull.Visible)
                {
                    this.WriteHeadlines();
                    this.Refresh();
                }
            }
        }

        private void Reader_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // If the control was hidden mid-slide, the rows are off their rest positions (0,
                // 32, 64, 96), so the slide is resumed to finish it.
                if (!this.timerMover.Enabled && (this.view1.Top != 0 || this.view2.Top != 32 || this.view3.Top != 64 || this.view4.Top != 96))
                {
                    this.timerMover.Start();
                }

                this.WriteHeadlines();
            }
        }

        private void timerLoop_Tick(object sender, EventArgs e)
        {
            // Rotation needs more than four active items, since four or fewer all fit. It pauses
            // while a headline is shown in full.
            if (!this.viewFull.Visible && Inbox.Instance.CountCurrent > 4)
            {
                if (this.Visible)
                {
                    // The offset moves first. The slide then plays, and WriteHeadlines fills the
                    // rows from the new offset when it ends.
                    Inbox.Instance.Hop();
                    if (Settings.Instance.DrawMoveEffect)
                    {
                        this.timerMover.Start();
                    }
                    else
                    {
                        this.WriteHeadlines();
                        this.Refresh();
                    }
                }
            }
        }

        private void WriteHeadlines()
        {
            // Row order follows the slide direction, so new items appear on the side the sliding
            // row enters from. view5 is not set here.
            Headline[] headlines = Inbox.Instance.ReadActualHeadlines(Settings.Instance.DrawMoveEffectDirection);
            this.view1.Headline = headlines[0];
            this.view2.Headline = headlines[1];
            this.view3.Headline = headlines[2];
            this.view4.Headline = headlines[3];
        }

        private void timerMover_Tick(object sender, EventArgs e)
        {
            // Hovering during a slide stops it and snaps the rows back to rest.
            if (this.viewFull.Visible)
            {
                this.timerMover.Stop();
                this.view1.Top = 0;
                this.view2.Top = 32;
                this.view3.Top = 64;
                this.view4.Top = 96;
                return;
            }

            // First tick of a slide: view5 gets row 3 of the advanced offset, the item not yet
            // shown. It is placed 8 pixels past view4 for Down (top 96 + 25 + 8 = 129) or before
            // view1 for Up (0 - 25 - 8 = -33).
            if (this.view1.Top == 0)
            {
                this.view5.Headline = Inbox.Instance.ReadNextHeadline(2);
                if (Settings.Instance.DrawMoveEffectDirection == Reader.Direction.Down)
                {
                    this.view5.Top = this.view4.Top + this.view4.Height + 8;
                }
                else
                {
                    this.view5.Top = this.view1.Top - this.view5.Height - 8;
                }
            }

            // Down moves until view2 reaches the top (32 ticks). Up moves until view5 reaches 0
            // (33 ticks).
            if (this.view2.Top > 0 && Settings.Instance.DrawMoveEffectDirection == Reader.Direction.Down)
            {
                this.view1.Top -= step;
                this.view2.Top -= step;
                this.view3.Top -= step;
                this.view4.Top -= step;
                this.view5.Top -= step;
            }
            else if (this.view5.Top < 0 && Settings.Instance.DrawMoveEffectDirection == Reader.Direction.Up)
            {
                this.view1.Top += step;
                this.view2.Top += step;
                this.view3.Top += step;
                this.view4.Top += step;
                this.view5.Top += step;
            }
            else if (this.view1.Top != 0)
            {
                // The slide has ended with view1 at -32 or 33, so the rows snap back to rest,
                // view5 is cleared, and the rows are refilled from the advanced offset.
                this.timerMover.Enabled = false;
                this.view1.Top = 0;
                this.view2.Top = 32;
                this.view3.Top = 64;
                this.view4.Top = 96;
                this.view5.Top = 128;
                this.view5.Headline = null;

                if (this.view1.Headline != null)
                {
                    this.WriteHeadlines();
                }
            }

            this.Refresh();
        }

        private void view_MouseHover(object sender, EventArgs e)
        {
            // The hovered row's headline moves to the full view, and every row is cleared so only
            // that headline is drawn.
            this.viewFull.Headline = ((Label)sender).Headline; 

            this.view1.Headline = null;
            this.view2.Headline = null;
            this.view3.Headline = null;
            this.view4.Headline = null;
            this.view5.Headline = null;

            if (sender.Equals(this.view1)) this.hoverOn = 0;
            if (sender.Equals(this.view2)) this.hoverOn = 1;
            if (sender.Equals(this.view3)) this.hoverOn = 2;
            if (sender.Equals(this.view4)) this.hoverOn = 3;
            if (sender.Equals(this.view5)) this.hoverOn = 4;

            this.HeadlineViewChanged(this, new HeadlineViewEventArgs(this.viewFull.Headline));
        }

        private void viewFull_MouseLeave(object sender, EventArgs e)
        {
            this.viewFull.Headline = null;
            this.WriteHeadlines();

            this.HeadlineViewChanged(this, new HeadlineViewEventArgs());
        }

        /// <summary>
        /// The value is not stored; lines take their color from Settings.Instance.LineColor, so
        /// setting this only repaints.
        /// </summary>
        public Color LineColor { set { this.Refresh(); } }

        public void MouseWheel(object sender, MouseEventArgs e)
        {
            // Needs at least two headlines and an open full view. Wheel down (negative Delta)
            // shows row hoverOn + 1 and hops +1, so each step goes one further: hoverOn 2 with
            // offset 0 shows item 3, then offset 1 shows item 4. Wheel up mirrors this with -1.
            if (Inbox.Instance.Count > 1 && this.viewFull.Visible)
            {   
                this.viewFull.Headline = e.Delta < 0 ? Inbox.Instance.ReadNextHeadline(this.hoverOn) : Inbox.Instance.ReadPreviousHeadline(this.hoverOn);

                Inbox.Instance.Hop(e.Delta < 0 ? 1 : -1);

                this.HeadlineViewChanged(this, new HeadlineViewEventArgs(this.viewFull.Headline));
            }
        }

        private void OnHeadlineFollow(object headline)
        {
            // Runs on a thread-pool thread queued by view_MouseClick. The state arrives as object,
            // hence the type check.
            if (!(headline is Headline))
            {
                return;
            }

            Headline h = (Headline)headline;

            h.ReadDate = DateTime.Now;

            Kernel.Instance.FollowHeadline(h);
        }

        private void OnHeadlineErase(object headline)
        {
            if (!(headline is Headline))
            {
                return;
            }

            // Same as OnHeadlineFollow, but hands the headline to Kernel.Instance.DeleteHeadline.
            Headline h = (Headline)headline;

            h.ReadDate = DateTime.Now;

            Kernel.Instance.DeleteHeadline(h);
        }

        private void view_MouseClick(object sender, HeadlineEventArgs e)
        {
            Headline headline = e.Headline;

            // Marking read and removing from the inbox happen on the UI thread before the button
            // check, so even a middle click consumes the headline.
            Read.Instance.MarkAsRead(headline);
            Inbox.Instance.Remove(headline);

            // Offsets the removal. With offset L and hovered row h, the next item slides to index
            // L + h, and after this hop ReadNextHeadline(h) reads exactly that index.
            Inbox.Instance.Hop(-1);

            if (sender.Equals(this.viewFull))
            {
                // With the inbox empty no headline can be read, so listeners get an empty event
                // instead.
                if (Inbox.Instance.Count > 0)
                {
                    this.viewFull.Headline = Inbox.Instance.ReadNextHeadline(this.hoverOn);
                    this.HeadlineViewChanged(this, new HeadlineViewEventArgs(this.viewFull.Headline));
                }
                else
                {
                    this.HeadlineViewChanged(this, new HeadlineViewEventArgs());
                }
            }

            System.Threading.WaitCallback waitCallback;

            if (e.Button == MouseButtons.Left)
            {
                waitCallback = this.OnHeadlineFollow;
            }
            else if (e.Button == MouseButtons.Right)
            {
                waitCallback = this.OnHeadlineErase;
            }
            else
            {
                return;
            }

            // The follow or erase work runs off the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(waitCallback, headline);
        }

        public Color TextColor 
        { 
            set 
            {
                this.view1.ForeColor = value;
                this.view2.ForeColor = value;
                this.view3.ForeColor = value;
                this.view4.ForeColor = value;
                this.view5.ForeColor = value;
                this.viewFull.ForeColor = value;
            } 
        }
        private void Reader_Resize(object sender, EventArgs e) 
        {
            // Rows and the full view follow the control width; heights and positions stay fixed.
            this.view1.Width = this.Width;
            this.view2.Width = this.Width;
            this.view3.Width = this.Width;
            this.view4.Width = this.Width;
            this.view5.Width = this.Width;
            this.viewFull.Width = this.Width;
        }

        private void Reader_Paint(object sender, PaintEventArgs e) 
        {
            // Copies a Width by Height area of the background image, starting at pixel (5, 31),
            // onto the whole control.
            e.Graphics.DrawImage(
                Settings.Instance.Background,
                new Rectangle(0, 0, Width, Height),
                2 * 2 + 1, 
                2 * 8 + 15, 
                Width, 
                Height, 
                GraphicsUnit.Pixel);

            DrawLines(e.Graphics);

            // Rows are painted onto the same Graphics after the background and lines, so text lies
            // on top.
            this.view1.OnPaint(sender, e);
            this.view2.OnPaint(sender, e);
            this.view3.OnPaint(sender, e);
            this.view4.OnPaint(sender, e);
            this.view5.OnPaint(sender, e);
            this.viewFull.OnPaint(sender, e);
        }

        private void DrawLines(Graphics g)
        {
            // Separators are skipped in full view. Each line sits 4 pixels below a row's bottom,
            // inside the 7-pixel gap: view1 at 0 and 25 high gives y 29. Positions are read live,
            // so the lines move with a slide.
            if (!this.viewFull.Visible)
            {
                int X1 = 1, X2 = this.Width - 2, Y;
                Pen p = new Pen(Settings.Instance.LineColor, 1);
                //vodorovne linie
                Y = this.view1.Top + this.view1.Height + 4;
                g.DrawLine(p, new Point(X1, Y), new Point(X2, Y));
                Y = this.view2.Top + this.view2.Height + 4;
                g.DrawLine(p, new Point(X1, Y), new Point(X2, Y));
                Y = this.view3.Top + this.view3.Height + 4;
                g.DrawLine(p, new Point(X1, Y), new Point(X2, Y));
                Y = this.view4.Top + this.view4.Height + 4;
                g.DrawLine(p, new Point(X1, Y), new Point(X2, Y));
                if (this.view5.Visible)
                {
                    Y = this.view5.Top + this.view5.Height + 4;
                    g.DrawLine(p, new Point(X1, Y), new Point(X2, Y));
                }
                p.Dispose();
            }
        }
    }
}
