/*
 * Draws equal-width tabs from labels, fills the selected one with the highlight colour, and turns
 * a click into a tab index by dividing its x by the tab width. Tabs values and labels are matched
 * by position, so their orders must agree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Preferences
{
    /// <summary>
    /// Tab strip at the top of Preferences: one tab per Tabs value, left to right.
    /// </summary>
    class Bar : Control
    {
        internal enum Tabs
        {
            Feed,
            History,
            Sync,
            Options,
            Help
        }

        // Each tab is labelled by the panel it shows; History shows the skin panel.
        private static readonly string[] labels = { "Feeds", "Skin", "Sync", "Options", "Help" };
        private Tabs selected = Tabs.Feed;

        internal event Action<Tabs> SelectionChanged;

        public Bar()
        {
            this.DoubleBuffered = true;
            // Repaints on every resize so that tab widths follow the new width.
            this.ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Integer width: 403 pixels gives five 80-pixel tabs and a 3-pixel strip at the right
            // that belongs to no tab.
            int width = this.Width / labels.Length;
            e.Graphics.FillRectangle(SystemBrushes.Window, this.ClientRectangle);
            for (int i = 0; i < labels.Length; i++)
            {
                Rectangle tab = new Rectangle(i * width, 0, width, this.Height - 1);
                if (i == (int)selected)
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, tab);
                TextRenderer.DrawText(e.Graphics, labels[i], this.Font, tab, i == (int)selected ? SystemColors.HighlightText : SystemColors.WindowText);
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, this.Height - 1, this.Width, this.Height - 1);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // With a width of 400, x = 250 gives 250 / 80 = 3, which is Options; x in the leftover
            // strip gives 5 and is ignored.
            int i = e.X / (this.Width / labels.Length);
            if (i < labels.Length)
            {
                selected = (Tabs)i;
                this.Invalidate();
                // Raised on every click on a tab, including the one already selected.
                if (SelectionChanged != null)
                    SelectionChanged(selected);
            }
        }
    }
}
