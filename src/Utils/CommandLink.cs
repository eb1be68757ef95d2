/*
 * Clickable control drawn entirely in OnPaint: an optional image at the left, a bold header line,
 * then description text below it. Mouse enter and leave switch a hover flag and repaint, which
 * adds a highlighted background and a border.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Utils
{
    /// <summary>
    /// Button showing an image at the left, a bold header and a description under it.
    /// </summary>
    class CommandLink : Control
    {
        internal enum VerticalAlign
        {
            Top,
            Middle,
            Bottom
        }

        /// <summary>
        /// One margin in pixels is used around the image, between the image and the text, and at
        /// the top and right of the text.
        /// </summary>
        private const int space = 6;
        private bool hover;

        public Image Image { get; set; }
        public VerticalAlign ImageVerticalAlign { get; set; }
        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }

        public CommandLink()
        {
            // Double buffering avoids flicker on hover repaints, and ResizeRedraw repaints the
            // whole control whenever its size changes.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            this.Cursor = Cursors.Hand;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hover = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hover = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The hover fill is painted first so that the image and text are drawn on top of it.
            if (hover)
            {
                e.Graphics.FillRectangle(SystemBrushes.GradientInactiveCaption, this.ClientRectangle);
                e.Graphics.DrawRectangle(SystemPens.ActiveCaption, 0, 0, this.Width - 1, this.Height - 1);
            }
            int left = space;
            if (Image != null)
            {
                // For a control 60 pixels high and a 32-pixel image, Top gives 6, Middle gives
                // (60-32)/2 = 14, and Bottom gives 60-32-6 = 22.
                int top = space;
                if (ImageVerticalAlign == VerticalAlign.Middle)
                    top = (this.Height - Image.Height) / 2;
                else if (ImageVerticalAlign == VerticalAlign.Bottom)
                    top = this.Height - Image.Height - space;
                e.Graphics.DrawImage(Image, left, top, Image.Width, Image.Height);
                // With a 32-pixel image the text starts at 6+32+6 = 44; with no image it starts at
                // 6.
                left += Image.Width + space;
            }
            // A bold copy of the control's font is made on each paint and disposed when the block
            // ends.
            using (Font bold = new Font(this.Font, FontStyle.Bold))
            {
                Rectangle header = new Rectangle(left, space, this.Width - left - space, bold.Height);
                TextRenderer.DrawText(e.Graphics, HeaderText, bold, header, this.ForeColor, TextFormatFlags.EndEllipsis);
                // The description starts 2 pixels below the header, has the same width, and takes
                // the rest of the height; text that does not fit ends with an ellipsis.
                Rectangle description = new Rectangle(left, header.Bottom + 2, header.Width, this.Height - header.Bottom - 2);
                TextRenderer.DrawText(e.Graphics, DescriptionText, this.Font, description, SystemColors.GrayText, TextFormatFlags.EndEllipsis);
            }
        }
    }
}
