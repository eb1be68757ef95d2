using System.Drawing;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Preferences
{
    /// <summary>
    /// Plain form with a thin line painted round its edge, for windows without a system border.
    /// </summary>
    class BorderedAero : Form
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }
    }
}
