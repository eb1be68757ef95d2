/*
 * Lets a borderless form be dragged by its client area.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Wellara.FeedViewer.Main
{
    public class MouseMoveForm : PerPixelAlphaForm
    {
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HT_CAPTION = 0x2;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd,
                         int Msg, int wParam, int lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        public MouseMoveForm()
        {
        }

        /// <summary>
        /// On a left-button press, releases mouse capture and sends WM_NCLBUTTONDOWN with
        /// HT_CAPTION, so Windows runs its own move loop as if the title bar were pressed.
        /// </summary>
        protected void OnWindowMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }
    }

    
}
