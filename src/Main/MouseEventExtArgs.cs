using System.Windows.Forms;

namespace Wellara.FeedViewer.Main
{
    /// <summary>
    /// A hooked mouse event; a handler sets Handled to keep it from the window below.
    /// </summary>
    public class MouseEventExtArgs : MouseEventArgs
    {
        public MouseEventExtArgs(MouseButtons buttons, int clicks, int x, int y, int delta)
            : base(buttons, clicks, x, y, delta)
        {
        }

        public bool Handled { get; set; }
    }
}
