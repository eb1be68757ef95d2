/*
 * Blank images at fixed sizes and fixed English message texts for the rest of the program. Every
 * image property paints a new solid-colour bitmap through Plain on each read, and the icons are
 * made from such bitmaps, so repeated reads never share an object.
 */
using System.Drawing;

namespace Wellara.FeedViewer.Properties
{
    /// <summary>
    /// The program's images and texts. The images are blank placeholders for the missing art:
    /// plain colours at the sizes the windows expect.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Plain(int width, int height, Color colour)
        {
            // The 32-bit ARGB format keeps the alpha value of the four-argument colours used by
            // the menu images, so those images stay partly transparent.
            var bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(bitmap))
                graphics.Clear(colour);
            return bitmap;
        }

        private static Icon PlainIcon(Color colour)
        {
            // The icon is built from a 16 by 16 bitmap through its icon handle.
            return Icon.FromHandle(Plain(16, 16, colour).GetHicon());
        }

        /// <summary>
        /// Each read returns a new bitmap, so a caller that stores one should read the property
        /// once instead of on every use.
        /// </summary>
        internal static Bitmap background { get { return Plain(126, 159, Color.FromArgb(0x1E, 0x26, 0x3A)); } }
        internal static Bitmap symbol { get { return Plain(23, 23, Color.FromArgb(0x56, 0x6D, 0x99)); } }
        internal static Bitmap menu { get { return Plain(21, 84, Color.FromArgb(0xC0, 0x1E, 0x26, 0x3A)); } }
        internal static Bitmap menu1 { get { return Plain(21, 84, Color.FromArgb(0xE0, 0x2E, 0x38, 0x52)); } }
        internal static Bitmap menu2 { get { return Plain(21, 84, Color.FromArgb(0xE0, 0x36, 0x42, 0x60)); } }
        internal static Bitmap menu3 { get { return Plain(21, 84, Color.FromArgb(0xE0, 0x3E, 0x4C, 0x6E)); } }
        internal static Bitmap logo { get { return Plain(117, 15, Color.FromArgb(0x56, 0x6D, 0x99)); } }
        internal static Bitmap arrow { get { return Plain(16, 16, Color.FromArgb(0x56, 0x6D, 0x99)); } }
        internal static Bitmap vtext_en { get { return Plain(26, 58, Color.FromArgb(0x56, 0x6D, 0x99)); } }
        internal static Bitmap vtext_cz { get { return Plain(26, 58, Color.FromArgb(0x56, 0x6D, 0x99)); } }
        internal static Icon Icon { get { return PlainIcon(Color.FromArgb(0x56, 0x6D, 0x99)); } }
        internal static Icon tray { get { return PlainIcon(Color.FromArgb(0x56, 0x6D, 0x99)); } }

        /// <summary>
        /// These are compile-time constants, so their values are copied into each place that uses
        /// them.
        /// </summary>
        internal const string NoFeedFromURLWarning = "No feed was found at this address.";
        internal const string Error_caption = "Error";
        internal const string ChooseFeedURL_short = "Choose a feed";
        internal const string WarningAlreadySubscribed = "This feed is already subscribed.";
        internal const string WarningAlreadySubscribed_caption = "Already subscribed";
        internal const string WarningCategoryHidden = "This feed has no categories yet.";
        internal const string TypeFeedURLWarning = "Type the address of a feed or a web page";
        internal const string ImportError_caption = "Import error";
    }
}
