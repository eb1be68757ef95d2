/*
 * Draws a borderless layered window straight from a 32-bit ARGB bitmap, so each pixel's alpha sets
 * its transparency, and a constant opacity byte scales the whole image. SetBitmap pushes the image
 * through UpdateLayeredWindow. The Opacity setter redraws the stored bitmap at the new level, and
 * SetBitmap(bitmap) reuses the current level, so swapping images keeps a running fade.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Main
{
    public class PerPixelAlphaForm : Form
    {
        /// <summary>
        /// Starts at 0, so a first SetBitmap without an opacity gives a fully transparent window.
        /// </summary>
        byte opacity;
        Bitmap bitmap;

        public PerPixelAlphaForm()
        {
            this.FormBorderStyle = FormBorderStyle.None;

        }

        public void SetBitmap(Bitmap bitmap)
        {
            SetBitmap(bitmap, opacity);
        }

        public void SetBitmap(Bitmap bitmap, byte opacity)
        {
            // Any other pixel format is ignored and not stored.
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                return;
            }

            this.bitmap = bitmap;

            // The bitmap is selected into a memory DC compatible with the screen and serves as the
            // source for UpdateLayeredWindow, which also places the window at the form's current
            // Left and Top.
            IntPtr screenDc = Win32.GetDC(IntPtr.Zero);
            IntPtr memDc = Win32.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;

            try
            {
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                oldBitmap = Win32.SelectObject(memDc, hBitmap);

                Win32.Size size = new Win32.Size(bitmap.Width, bitmap.Height);
                Win32.Point pointSource = new Win32.Point(0, 0);
                Win32.Point topPos = new Win32.Point(Left, Top);
                Win32.BLENDFUNCTION blend = new Win32.BLENDFUNCTION();
                blend.BlendOp = Win32.AC_SRC_OVER;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = opacity;
                blend.AlphaFormat = Win32.AC_SRC_ALPHA;

                Win32.UpdateLayeredWindow(Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, Win32.ULW_ALPHA);

            }
            catch
            {
            }
            finally
            {
                Win32.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero)
                {
                    // The old bitmap is selected back first, so hBitmap is no longer selected into
                    // memDc when it is deleted.
                    Win32.SelectObject(memDc, oldBitmap);
                    Win32.DeleteObject(hBitmap);
                }
                Win32.DeleteDC(memDc);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // UpdateLayeredWindow needs a window that has this style.
                cp.ExStyle |= Win32.WS_EX_LAYERED;

                return cp;

            }
        }

        protected byte Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
                // Without a bitmap yet, the value waits for the first SetBitmap.
                if (bitmap != null)
                    SetBitmap(bitmap, opacity);
            }
        }
    }
}
