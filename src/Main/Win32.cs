/*
 * Declares the Win32 calls that draw a layered window from a bitmap with per-pixel alpha. A screen
 * device context comes from GetDC, the bitmap is selected into a compatible memory context, and
 * UpdateLayeredWindow blends it onto the screen. Each GetDC needs a matching ReleaseDC and each
 * CreateCompatibleDC a matching DeleteDC.
 */
using System;
using System.Runtime.InteropServices;

namespace Wellara.FeedViewer.Main
{
    /// <summary>
    /// The user32 and gdi32 calls that PerPixelAlphaForm draws with, as Windows declares them.
    /// </summary>
    static class Win32
    {
        /// <summary>
        /// UpdateLayeredWindow works only on a window with this extended style.
        /// </summary>
        public const int WS_EX_LAYERED = 0x80000;
        /// <summary>
        /// Blends with the BLENDFUNCTION's alpha instead of a colour key.
        /// </summary>
        public const int ULW_ALPHA = 0x02;
        public const byte AC_SRC_OVER = 0x00;
        /// <summary>
        /// The source bitmap carries its own alpha, which Windows expects premultiplied into the
        /// colour channels.
        /// </summary>
        public const byte AC_SRC_ALPHA = 0x01;

        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx;
            public int cy;

            public Size(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;

            public Point(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Packed to match the native four-byte BLENDFUNCTION.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, uint crKey, ref BLENDFUNCTION pblend, uint dwFlags);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hdc);

        /// <summary>
        /// GDI can't delete an object that is still selected into a context, so the previous object
        /// returned here is the one to select back before deleting the bitmap.
        /// </summary>
        [DllImport("gdi32.dll", ExactSpelling = true)]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
