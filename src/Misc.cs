/*
 * Static helpers used across the program. They look up user-visible texts by number, move work
 * onto the UI thread or the thread pool, convert dates, HTML and colour strings, protect stored
 * secrets with DPAPI, and export the current subscriptions as OPML. The two thread helpers return
 * whether the caller should go on in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using HtmlAgilityPack;

namespace Wellara.FeedViewer
{
    /// <summary>
    /// Helpers shared by every part of the program: texts, threads, dates, HTML, colours and the
    /// settings file's encoding.
    /// </summary>
    internal static class Misc
    {
        /// <summary>
        /// Keyed by number; the numbers are not contiguous.
        /// </summary>
        private static readonly Dictionary<int, string> texts = new Dictionary<int, string>
        {
            { 0, "Error" },
            { 2, "Loading..." },
            { 4, "Add feeds" },
            { 5, "Feed download error" },
            { 6, "No headlines" },
            { 7, "Reset position" },
            { 9, "Settings error" },
            { 10, "Show" },
            { 11, "Options" },
            { 12, "Exit" },
            { 13, "Hide tray icon" },
            { 14, "The settings could not be saved:" },
            { 19, "New version available" },
            { 20, "Click here to download it." },
            { 25, "Synchronization" },
            { 26, "Synchronization failed: " },
            { 37, "Subscriptions upload failed" },
            { 40, "Synchronized" },
            { 47, "Minimize" },
            { 54, "Offline" },
            { 57, "Version" },
            { 69, "Google Reader error" },
            { 72, "Google Reader sign-in failed" },
            { 73, "The synchronization server is not reachable" },
        };

        internal static string Text(int number)
        {
            // A number missing from the table throws KeyNotFoundException.
            return texts[number];
        }

        internal static string Text(string text)
        {
            // Returned unchanged.
            return text;
        }

        internal static bool IsFontAvailable(string name)
        {
            // An exact, case-sensitive comparison with each installed family's name.
            foreach (FontFamily family in FontFamily.Families)
                if (family.Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// True on the control's UI thread, where the caller runs its body; elsewhere the method
        /// is invoked there with the same arguments and false is returned.
        /// </summary>
        internal static bool ThrowWhenExecuteOnForeground(Control control, Action method)
        {
            // The cast selects the params Delegate overload; without it, the call would resolve to
            // this same method and recurse forever.
            return ThrowWhenExecuteOnForeground(control, (Delegate)method);
        }

        internal static bool ThrowWhenExecuteOnForeground<T>(Control control, Action<T> method, T argument)
        {
            return ThrowWhenExecuteOnForeground(control, (Delegate)method, argument);
        }

        internal static bool ThrowWhenExecuteOnForeground(Control control, Delegate method, params object[] arguments)
        {
            if (!control.InvokeRequired)
                return true;
            // Invoke blocks until the UI thread has run the method and rethrows any exception from
            // it here.
            control.Invoke(method, arguments);
            return false;
        }

        /// <summary>
        /// True on a background thread; otherwise the callback is queued to the thread pool.
        /// </summary>
        internal static bool ThrowWhenExecuteOnBackground(Thread thread, WaitCallback callback)
        {
            // Tests the given thread, which need not be the calling one. For a foreground thread,
            // the callback is queued with a null state and false is returned.
            if (thread.IsBackground)
                return true;
            ThreadPool.QueueUserWorkItem(callback, null);
            return false;
        }

        internal static bool OlderThanYear(this DateTime date)
        {
            // Compares with local time, so date should be local too.
            return date < DateTime.Now.AddYears(-1);
        }

        internal static string DateToString(DateTime date)
        {
            // The sortable pattern yyyy-MM-ddTHH:mm:ss, identical in every culture and without a
            // time-zone part.
            return date.ToString("s", CultureInfo.InvariantCulture);
        }

        internal static string EntiteToText(string text)
        {
            return HttpUtility.HtmlDecode(text);
        }

        internal static string[] EntiteToText(string[] texts)
        {
            return Array.ConvertAll(texts, EntiteToText);
        }

        internal static string HtmlToText(string html)
        {
            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            // Text nodes are joined, entities are decoded, then each run of whitespace becomes one
            // space. For example, <p>a&amp;b followed by a line break, spaces and c</p> gives a&b
            // c.
            return Regex.Replace(EntiteToText(doc.DocumentNode.InnerText), @"\s+", " ").Trim();
        }

        internal static IEnumerable<HtmlNode> GetElementsByTagName(HtmlAgilityPack.HtmlDocument doc, string name)
        {
            // Lazy: nodes at any depth are found as the result is enumerated.
            return doc.DocumentNode.Descendants(name);
        }

        internal static bool TryStringToColour(string text, out Color colour)
        {
            int argb;
            // Eight hex digits fill the int with alpha first, so #FF112233 gives alpha 255, red
            // 0x11, green 0x22 and blue 0x33. On failure argb is 0, so colour becomes transparent
            // black and false is returned.
            var ok = int.TryParse(text.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb);
            colour = Color.FromArgb(argb);
            return ok;
        }

        internal static string ColourToString(this Color colour)
        {
            // The inverse of TryStringToColour: always eight uppercase digits including alpha,
            // such as #FF112233.
            return "#" + colour.ToArgb().ToString("X8");
        }

        internal static string Encript(this string text)
        {
            // DPAPI encrypts with the current Windows user's key, so only that user can decrypt
            // the result; Base64 lets it be stored as text.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        internal static string Decript(string text)
        {
            // Throws FormatException on bad Base64, and CryptographicException when the data was
            // not protected for this user.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
        }

        internal static List<Headline> Intersect(List<Headline> first, List<Headline> second)
        {
            // Keeps first's items in first's order; each is looked up with List.Contains, so
            // Headline's equality decides a match.
            return first.FindAll(second.Contains);
        }

        internal static bool Inside(Form form, MouseEventArgs e)
        {
            // A top-level form's Bounds are in screen coordinates, so e must carry screen
            // coordinates too.
            return form.Bounds.Contains(e.Location);
        }

        /// <summary>
        /// The subscriptions as OPML 1.0, without the XML declaration.
        /// </summary>
        internal static string OPML
        {
            get
            {
                var text = new StringWriter();
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                {
                    writer.WriteStartElement("opml");
                    writer.WriteAttributeString("version", "1.0");
                    writer.WriteStartElement("head");
                    writer.WriteElementString("title", "Feed Viewer subscriptions");
                    writer.WriteEndElement();
                    writer.WriteStartElement("body");
                    foreach (var feed in Subscription.Instance.Subscriptions)
                    {
                        var categories = new List<string>();
                        foreach (var category in feed.Categories)
                            if (category.Subscribed)
                                categories.Add(category.Name);
                        writer.WriteStartElement("outline");
                        writer.WriteAttributeString("title", feed.Name);
                        writer.WriteAttributeString("text", feed.Name);
                        writer.WriteAttributeString("type", "rss");
                        writer.WriteAttributeString("xmlUrl", feed.URL.ToString());
                        // The category attribute is left out when none of the feed's categories is
                        // subscribed.
                        if (categories.Count > 0)
                            writer.WriteAttributeString("category", string.Join(",", categories.ToArray()));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                // Read after the using block because disposing the writer flushes it into text.
                return text.ToString();
            }
        }
    }
}
