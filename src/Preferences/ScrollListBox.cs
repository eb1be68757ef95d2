using System;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Preferences
{
    /// <summary>
    /// ListBox that raises Scroll whenever its TopIndex changes, whatever moved it (scroll bar,
    /// wheel, keys, selection).
    /// </summary>
    class ScrollListBox : ListBox
    {
        internal class ScrollListBoxScrollArgs : EventArgs
        {
            internal ScrollListBoxScrollArgs(int top, bool byUser)
            {
                this.Top = top;
                this.ByUser = byUser;
            }

            internal int Top { get; private set; }

            /// <summary>
            /// False when the owner raises it itself after refilling the list.
            /// </summary>
            internal bool ByUser { get; private set; }
        }

        private int top;

        internal event EventHandler<ScrollListBoxScrollArgs> Scroll;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Every move of the list ends in a message to it (scrolling, input or repaint), so the
            // top row is compared after each one.
            if (this.TopIndex != top)
            {
                top = this.TopIndex;
                if (Scroll != null)
                    Scroll(this, new ScrollListBoxScrollArgs(top, true));
            }
        }
    }
}
