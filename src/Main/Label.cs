/*
 * Draws a headline title onto a parent control without being a control itself. It hooks the
 * parent's paint and mouse events, paints inside its Location/Size rectangle, and turns the
 * parent's mouse activity into its own hover, leave and click events. The mouseInside flag records
 * whether the pointer was last seen inside the rectangle, so hover and leave fire once per
 * crossing. With no Headline set, nothing is drawn and hover and click never fire.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Main
{
    class Label
    {
        private Font font;
        private Brush brush;

        private bool mouseInside = false;

        public event EventHandler<MouseEventArgs> MouseHover;
        public event EventHandler<EventArgs> MouseLeave;
        public event EventHandler<HeadlineEventArgs> MouseClick;

        public Label(Control parent)
        {
            parent.Paint += new PaintEventHandler(OnPaint);
            parent.MouseMove += new MouseEventHandler(parent_MouseMove);
            parent.MouseClick += new MouseEventHandler(parent_MouseClick);
            parent.MouseLeave += new EventHandler(parent_MouseLeave);

            // Prefers Segoe UI at 7.5 points and falls back to Trebuchet MS when Segoe UI is not
            // installed.
            if (Misc.IsFontAvailable("Segoe UI"))
            {
                font = new Font("Segoe UI", 7.5F);
            }
            else
            {
                font = new Font("Trebuchet MS", 7.5F);
            }

            // Going through ForeColor creates the brush that OnPaint and the ForeColor getter
            // depend on.
            ForeColor = Color.White;
        }

        void parent_MouseLeave(object sender, System.EventArgs e)
        {
            // Leave is raised only if the pointer was inside, so leaving the parent from elsewhere
            // raises nothing.
            if (mouseInside)
            {
                mouseInside = false;

                if (MouseLeave != null)
                    MouseLeave(this, e);
            }
        }

        void parent_MouseClick(object sender, MouseEventArgs e)
        {
            // A click counts only when a headline is set, the pointer is inside and someone
            // listens; the event carries the headline and the pressed button.
            if (Headline != null && mouseInside && MouseClick != null)
            {
                Cursor.Current = Cursors.Hand;
                MouseClick(this, new HeadlineEventArgs(Headline, e.Button));
            }
        }

        void parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (Headline != null)
            {
                // Edges are inclusive: with Location (10,5) and Size (100,20), the point (110,25)
                // still counts as inside.
                if (!mouseInside && Location.X <= e.X &&
                     e.X <= Location.X + Size.Width &&
                     Location.Y <= e.Y &&
                     e.Y <= Location.Y + Size.Height)
                {
                    mouseInside = true;
                    if (MouseHover != null)
                        MouseHover(this, e);
                }
                // Same inclusive bounds, negated, so a move that just set the flag cannot clear it
                // in the same call.
                if (mouseInside && !(e.X >= Location.X && Location.X + Size.Width >= e.X &&
                   e.Y >= Location.Y && Location.Y + Size.Height >= e.Y))
                {
                    mouseInside = false;
                    if (MouseLeave != null)
                        MouseLeave(this, e);
                }

                if (mouseInside)
                    Cursor.Current = Cursors.Hand;
            }
        }

        internal void OnPaint(Object sender, PaintEventArgs e)
        {
            if (Headline != null)
            {
                // Drawing into a layout rectangle wraps the title to the label's width.
                e.Graphics.DrawString(Headline.Title, font, brush, new Rectangle(Location, Size), StringFormat.GenericDefault);
            }
        }       

        #region Properties

        public Point Location { get; set; }
        public Size Size { get; set; }
        public Headline Headline { get; set; }
        /// <summary>
        /// Visibility follows Headline alone.
        /// </summary>
        public bool Visible { get { return Headline != null; } }

        public int Width
        {
            get
            { return Size.Width; }
            set
            {
                // Changes the width and keeps the current height.
                Size = new Size(value, Size.Height);
            }
        }

        public int Height
        {
            get { return Size.Height; }
        }

        public int Top
        {
            get { return Location.Y; }
            set
            {
                // Moves vertically and keeps the current X.
                Location = new Point(Location.X, value);
            }
        }

        public Color ForeColor
        {
            // Reads the color back from the solid brush.
            get { return ((SolidBrush)brush).Color; }
            set
            {
                brush = new SolidBrush(value);
            }
        }

        #endregion

        public override string ToString()
        {
            return Headline.Title;
        }
    }
}
