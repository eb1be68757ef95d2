/*
 * Loads and saves the application's options, subscribed feeds, feed categories, inbox headlines
 * and visited headlines in one XML file under the local application data folder. A single lazily
 * created instance reads that file in its constructor. It fills its own properties and hands
 * feeds, visited headlines and sync ids to the Subscription, Read and Sync.Client singletons as it
 * goes. Save walks those same singletons and the Inbox, builds the document by hand with Serialize
 * escaping the text, and replaces the file in one write. Read failures are swallowed, and save
 * failures are reported through the Error event.
 */
using System;
using System.Drawing;

using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Wellara.FeedViewer.Main;
using System.Collections.Generic;
using Wellara.FeedViewer.Sync;
using TweetSharp;

namespace Wellara.FeedViewer
{
    /// <summary>
    /// Holds every persisted setting and is the only reader and writer of the settings file. All
    /// state lives in this one instance, and the constructor is the only place the file is read.
    /// </summary>
    sealed class Settings
    {
        #region Collaborators

        /// <summary>
        /// Option key strings. The loader compares against them and Save passes them to
        /// WriteOption, so they are the file format. Changing one means an existing file's value
        /// for that key is no longer recognised and falls back to the default.
        /// </summary>
        private const string background = "background";
        private const string collaborateWithWindowsRSS = "collaborateWithWindowsRSS";
        private const string directSync = "directSync";
        private const string showTrayIcon = "showTrayIcon";
        private const string showNewsNotify = "showNewsNotify";
        private const string hideOnStart = "hideOnStart";
        private const string showDownloadError = "showDownloadError";
        private const string updateMode = "update";
        private const string drawMoveEffect = "drawMoveEffect";
        private const string drawMoveEffectDirection = "drawMoveEffectDirection";
        private const string showApplicationEvents = "showApplicationEvents";
        private const string windowX = "windowX";
        private const string windowY = "windowY";
        private const string spacesUserName = "username";
        private const string spacesPasswordHash = "password";
        private const string googleEmail = "googleEmail";
        private const string googlePassword = "googlePassword";
        private const string inactiveTransparency = "inactiveTransparency";
        private const string textColor = "textColor";
        private const string lineColor = "lineColor";
        private const string symbol = "symbol";
        private const string margin = "margin";
        private const string dot = "dot";
        private const string searchInterval = "searchInterval";

        private const string twitterAccessToken = "twitterAccessToken";
        private const string twitterAccessTokenSecret = "twitterAccessTokenSecret";

        #endregion

        #region Singleton

        /// <summary>
        /// Volatile, so a thread that sees the field non-null outside the lock also sees a fully
        /// constructed object.
        /// </summary>
        static volatile Settings instance;
        static object syncRoot = new Object();

        /// <summary>
        /// Double-checked locking: only the first caller takes the lock and runs the constructor.
        /// That constructor reads the file and pushes data into the Subscription, Read and
        /// Sync.Client singletons, so those must be usable at first access.
        /// </summary>
        internal static Settings Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new Settings();
                    }
                }

                return instance;
            }
        }

        #endregion

        /// <summary>
        /// Backing delegate for Error. It is changed only through the compare-and-swap loops below,
        /// so concurrent subscribe and unsubscribe calls do not lose handlers.
        /// </summary>
        Notify error;
        internal event Notify Error
        {
            add
            {
                Notify current;
                Notify comparand;
                // Reads the current list, builds a combined copy and swaps it in only if the field
                // still holds what was read. If another thread changed it in between, the loop
                // retries with the new value.
                do
                {
                    comparand = this.error;
                    Notify combined = (Notify)Delegate.Combine(comparand, value);
                    current = System.Threading.Interlocked.CompareExchange<Notify>(ref this.error, combined, comparand);
                }
                while (current != comparand);
            }
            remove
            {
                Notify current;
                Notify comparand;
                // Same retry loop as add. Delegate.Remove yields null when the last handler goes,
                // which leaves the event with no subscribers.
                do
                {
                    comparand = this.error;
                    Notify remaining = (Notify)Delegate.Remove(comparand, value);
                    current = System.Threading.Interlocked.CompareExchange<Notify>(ref this.error, remaining, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Returns the XML-escaped form of a string for embedding as element text. It runs the text
        /// through XmlSerializer and cuts off everything outside the string element.
        /// </summary>
        private string Serialize(string s)
        {
            // Null and empty both give an empty element such as "<value></value>". The loader sees
            // no child node there and treats the field as absent.
            if (s == null || s == string.Empty)
                return string.Empty;

            XmlSerializer serializer = new XmlSerializer(typeof(String));
            StringWriter writer = new StringWriter();
            
            serializer.Serialize(writer, s);
            string sser = writer.ToString();

            // The value starts after the <string ...> start tag, whatever line break and
            // namespace attributes precede it; 9 = </string>
            int start = sser.IndexOf('>', sser.IndexOf("<string")) + 1;
            // Example: for "a&b" the output ends with "...>a&amp;b</string>". start points just
            // past that '>', and dropping the 9-character end tag leaves "a&amp;b".
            return sser.Substring(start, sser.Length - start - 9);
        }


        /// <summary>
        /// Sets every default first, so any key missing from the file, or the whole file missing,
        /// leaves a usable value. The stored values are then read over these defaults.
        /// </summary>
        Settings()
        {
            this.ShowTrayIcon = true;
            this.ShowNewsNotify = false;
            this.HideOnStart = false;
            this.ShowDownloadError = false;
            this.DrawMoveEffect = true;
            this.DrawMoveEffectDirection = Reader.Direction.Down;
            this.ShowApplicationEvents = false;
            this.InactiveTransparency = true;
            this.UpdateMode = UpdateOptions.Auto;
            this.CollaborateWithWindowsRSS = true;
            
            this.backgroundFile = null;
            this.Background = Properties.Resources.background;
            this.Symbol = Properties.Resources.symbol;

            this.TextColour = Color.White;
            this.LineColor = Color.FromArgb(0x56, 0x6D, 0x99);
            this.Symbol = Properties.Resources.symbol;
            this.Margin = 6;

            // Created before reading, so Inbox is never null even when the file is absent or
            // loading stops early.
            this.tempinbox = new List<Headline>();

            this.SearchInterval = 20;

            // Any exception while reading, such as a malformed file, is swallowed; the options read
            // up to that point are kept, and feeds, categories and the window position gathered so
            // far are never applied because those steps come after the loop.
            try
            {
                if (File.Exists(SettingsFile))
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, loading the document fetches no external DTD or entity.
                    doc.XmlResolver = null;
                    doc.Load(SettingsFile);

                    // A root element with any other name is ignored entirely, and only the
                    // defaults stay in effect.
                    if (doc.DocumentElement.Name == "settings")
                    {

                        List<Feed> temp = new List<Feed>();
                        Dictionary<Uri, List<Category>> cattemp = new Dictionary<Uri, List<Category>>();

                        // Start at int.MinValue as a marker for "not read". The check after the
                        // loop relies on it.
                        int? x = int.MinValue;
                        int? y = int.MinValue;

                        // Top-level elements are dispatched by name, and unknown names are
                        // skipped. Element order in the file does not matter, because categories
                        // and the window position are only applied once the loop ends.
                        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                        {
                            if (node.Name == "visited")
                            {

                                Uri link = null;
                                DateTime? date = null;
                                string title = null;
                                string id = null;
                                Uri feed = null;


                                // Each field uses only its element's first child value. If an
                                // element repeats, the later one overwrites the earlier.
                                foreach (XmlNode childnode in node.ChildNodes)
                                {
                                    if (childnode.Name == "link" && childnode.HasChildNodes)
                                    {
                                        Uri.TryCreate(childnode.FirstChild.Value, UriKind.Absolute, out link);

                                    }
                                    else if (childnode.Name == "date" && childnode.HasChildNodes)
                                    {
                                        DateTime outdate;
                                        if (DateTime.TryParse(childnode.FirstChild.Value, out outdate))
                                            date = outdate;

                                    }
                                    else if (childnode.Name == "title" && childnode.HasChildNodes)
                                    {
                                        title = childnode.FirstChild.Value;
                                        // Titles are HTML-decoded after XML parsing, so text such
                                        // as "&amp;" left in the stored value becomes "&".
                                        title = System.Web.HttpUtility.HtmlDecode(title);
                                    }
                                    else if (childnode.Name == "id" && childnode.HasChildNodes)
                                    {
                                        id = childnode.FirstChild.Value;
                                    }
                                    else if (childnode.Name == "feed" && childnode.HasChildNodes)
                                    {
                                        Uri.TryCreate(childnode.FirstChild.Value, UriKind.Absolute, out feed);
                                    }
                                }

                                // A visited entry is kept only if it has an absolute link, a
                                // parseable date, and a date that OlderThanYear does not reject.
                                // Anything dropped here is also absent from the next Save, so old
                                // entries disappear after one load/save cycle.
                                if (link != null && date != null && !date.Value.OlderThanYear())
                                {
                                    int spacesid;
                                    // A numeric id is handed to Sync.Client together with the
                                    // link. A missing or non-numeric id just skips that call.
                                    if (id != null && int.TryParse(id, out spacesid))
                                    {
                                        Wellara.FeedViewer.Sync.Client.Instance.Load(link, spacesid);
                                    }

                                    // Only link, title, feed URL and the date are filled. The
                                    // headline goes straight to Read, not to this object.
                                    Headline head = new Headline(link, title, null, null, feed, null, null, null, null, null, date, null);
                                    Read.Instance.Load(head);
                                }
                            }
                            else if (node.Name == "feed")
                            {
                                Uri url = null;
                                string name = null;
                                // Prior stays true when the element is missing or not a boolean.
                                bool prior = true;

                                foreach (XmlNode childnode in node.ChildNodes)
                                {
                                    if (childnode.Name == "url" && childnode.HasChildNodes)
                                    {
                                        Uri.TryCreate(childnode.FirstChild.Value, UriKind.Absolute, out url);
                                    }
                                    else if (childnode.Name == "title" && childnode.HasChildNodes)
                                    {
                                        name = childnode.FirstChild.Value;
                                    }
                                    else if (childnode.Name == "prior" && childnode.HasChildNodes)
                                    {
                                        bool pr;
                                        if (bool.TryParse(childnode.FirstChild.Value, out pr))
                                            prior = pr;
                                    }
                                }


                                // A feed needs both an absolute URL and a title, or it is skipped.
                                // Its categories are attached after the loop.
                                if (url != null && name != null)
                                {
                                    temp.Add(Feed.Create(url, name, prior, null));
                                }
                            }
                            else if (node.Name == "options")
                            {
                                // Each options element carries one key and one value. Both must be
                                // present and non-empty, or the pair is ignored.
                                string key = null;
                                string value = null;

                                foreach (XmlNode childnode in node.ChildNodes)
                                {
                                    if (childnode.Name == "key" && childnode.HasChildNodes)
                                    {
                                        key = childnode.FirstChild.Value;
                                    }
                                    else if (childnode.Name == "value" && childnode.HasChildNodes)
                                    {
                                        value = childnode.FirstChild.Value;
                                    }
                                }

                                if (value != null && key != null)
                                {
                                    // Lower-case "true"/"false" as written by Save are mapped to
                                    // the framework strings before bool.TryParse; any other
                                    // non-boolean text leaves that option at its default.
                                    bool flag;
                                    if (value == "true")
                                        value = bool.TrueString;
                                    if (value == "false")
                                        value = bool.FalseString;

                                    if (key == showTrayIcon)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.ShowTrayIcon = flag;
                                    }
                                    else if (key == showNewsNotify)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.ShowNewsNotify = flag;
                                    }
                                    else if (key == hideOnStart)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.HideOnStart = flag;
                                    }
                                    else if (key == showDownloadError)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.ShowDownloadError = flag;
                                    }
                                    else if (key == drawMoveEffect)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.DrawMoveEffect = flag;
                                    }
                                    else if (key == drawMoveEffectDirection)
                                    {
                                        // Only the exact lower-case names that Save writes are
                                        // accepted. Any other text keeps the current direction.
                                        if (value == "up")
                                            this.DrawMoveEffectDirection = Reader.Direction.Up;
                                        else if (value == "down")
                                            this.DrawMoveEffectDirection = Reader.Direction.Down;
                                    }
                                    else if (key == collaborateWithWindowsRSS)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.CollaborateWithWindowsRSS = flag;
                                    }
                                    else if (key == showApplicationEvents)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.ShowApplicationEvents = flag;
                                    }
                                    else if (key == inactiveTransparency)
                                    {
                                        if (bool.TryParse(value, out flag))
                                            this.InactiveTransparency = flag;
                                    }
                                    else if (key == updateMode)
                                    {
                                        // Accepts the lower-cased enum names Save writes: "auto",
                                        // "notify", "no". Anything else keeps the Auto default.
                                        if (value == "notify")
                                            this.UpdateMode = UpdateOptions.Notify;
                                        else if (value == "no")
                                            this.UpdateMode = UpdateOptions.No;
                                        else if (value == "auto")
                                            this.UpdateMode = UpdateOptions.Auto;
                                    }
                                    else if (key == background)
                                    {
                                        // The value is a file path. BackgroundOverride only
                                        // applies it if the image exists and has the required
                                        // size; otherwise the built-in background set above
                                        // remains.
                                        this.BackgroundOverride(value);
                                    }
                                    else if (key == symbol)
                                    {
                                        this.SymbolOverride(value);
                                    }
                                    else if (key == spacesUserName)
                                    {
                                        this.SpacesUserName = value;
                                    }
                                    else if (key == spacesPasswordHash)
                                    {
                                        this.SpacesPasswordHash = value;
                                    }
                                    else if (key == googleEmail)
                                    {
                                        this.GoogleEmail = value;
                                    }
                                    else if (key == googlePassword)
                                    {
                                        try
                                        {
                                            // If Misc.Decript throws, GoogleReader's
                                            // CredentailsErase is called and GooglePassword keeps
                                            // its current value.
                                            this.GooglePassword = Misc.Decript(value);
                                        }
                                        catch
                                        {
                                            GoogleReader.Instance.CredentailsErase();
                                        }
                                    }
                                    else if (key == Settings.windowX)
                                    {
                                        int cx;
                                        if (int.TryParse(value, out cx))
                                            x = cx;
                                    }
                                    else if (key == Settings.windowY)
                                    {
                                        int cy;
                                        if (int.TryParse(value, out cy))
                                            y = cy;
                                    }
                                    else if (key == textColor)
                                    {
                                        Color outcolor;
                                        // If Misc.TryStringToColour fails to parse, the default
                                        // colour stays.
                                        if (Misc.TryStringToColour(value, out outcolor))
                                            this.TextColour = outcolor;
                                    }
                                    else if (key == lineColor)
                                    {
                                        Color outcolor;
                                        if (Misc.TryStringToColour(value, out outcolor))
                                            this.LineColor = outcolor;
                                    }
                                    else if (key == margin)
                                    {
                                        int i;
                                        if (int.TryParse(value, out i))
                                            this.Margin = i;
                                    }
                                    else if (key == searchInterval)
                                    {
                                        int i;
                                        if (int.TryParse(value, out i))
                                            this.SearchInterval = i;
                                    }
                                    else if (key == twitterAccessToken)
                                    {
                                        this.TwitterAccessToken = value;
                                    }
                                    else if (key == twitterAccessTokenSecret)
                                    {
                                        try
                                        {
                                            // If Misc.Decript throws, the secret is cleared to
                                            // null rather than kept.
                                            this.TwitterTokenSecret = Misc.Decript(value);
                                        }
                                        catch
                                        {
                                            this.TwitterTokenSecret = null;
                                        }
                                    }

                                }
                            }
                            else if (node.Name == "category")
                            {
                                Uri feedUrl = null;
                                string name = null;
                                string actived = null;

                                foreach (XmlNode childnode in node.ChildNodes)
                                {
                                    if (childnode.Name == "feedUrl" && childnode.HasChildNodes)
                                    {
                                        Uri.TryCreate(childnode.FirstChild.Value, UriKind.Absolute, out feedUrl);
                                    }
                                    else if (childnode.Name == "name" && childnode.HasChildNodes)
                                    {
                                        name = childnode.FirstChild.Value;
                                    }
                                    else if (childnode.Name == "actived" && childnode.HasChildNodes)
                                    {
                                        // Lower-case booleans from Save are mapped to framework
                                        // strings. A missing actived element leaves null,
                                        // bool.TryParse fails, and the category is dropped.
                                        actived = childnode.FirstChild.Value;

                                        if (actived == "true")
                                            actived = bool.TrueString;
                                        if (actived == "false")
                                            actived = bool.FalseString;
                                    }
                                }


                                if (feedUrl != null && name != null)
                                {
                                    bool outvalue;
                                    if (bool.TryParse(actived, out outvalue))
                                    {
                                        Category newCat = new Category(name, outvalue);
                                        // Categories are grouped by feed URL, so several category
                                        // elements for one feed end up in one list, in file order.
                                        if (!cattemp.ContainsKey(feedUrl))
                                            cattemp.Add(feedUrl, new List<Category>());
                                        cattemp[feedUrl].Add(newCat);
                                    }
                                }
                            }
                            else if (node.Name == "inbox")
                            {
                                Uri feedUrl = null;
                                string feedName = null;
                                Uri url = null;
                                string title = null;
                                string description = null;
                                DateTime? date = null;

                                // An inbox element always yields one headline; any field that is
                                // missing or fails to parse is left null.
                                foreach (XmlNode childnode in node.ChildNodes)
                                {
                                    if (childnode.Name == "feedUrl" && childnode.HasChildNodes)
                                    {
                                        Uri.TryCreate(childnode.FirstChild.Value, UriKind.Absolute, out feedUrl);
                                    }
                                    else if (childnode.Name == "feedTitle" && childnode.HasChildNodes)
                                    {
                                        feedName = childnode.FirstChild.Value;
                                    }
                                    else if (childnode.Name == "url" && childnode.HasChildNodes)
                                    {
                                        Uri.TryCreate(childnode.FirstChild.Value, UriKind.Absolute, out url);
                                    }
                                    else if (childnode.Name == "title" && childnode.HasChildNodes)
                                    {
                                        title = childnode.FirstChild.Value;
                                    }
                                    else if (childnode.Name == "description" && childnode.HasChildNodes)
                                    {
                                        description = childnode.FirstChild.Value;
                                    }
                                    else if (childnode.Name == "pubDate" && childnode.HasChildNodes)
                                    {
                                        DateTime outdate;
                                        if (DateTime.TryParse(childnode.FirstChild.Value, out outdate))
                                            date = outdate;

                                    }
                                }

                                Headline head = new Headline(url, title, null, date, feedUrl, feedName, null, description, null, null, null, null);
                                // These headlines are only kept in tempinbox and exposed through
                                // Inbox. This class passes them nowhere else.
                                tempinbox.Add(head);
                            }
                        }

                        // Categories whose feed URL matches no loaded feed are discarded here.
                        // Matching uses Uri dictionary equality against each feed's URL.
                        foreach (Feed fd in temp)
                        {
                            if (cattemp.ContainsKey(fd.URL))
                                fd.Categories = cattemp[fd.URL];
                        }

                        // Called even when no feed was read, in which case Subscription receives
                        // an empty list.
                        Subscription.Instance.Load(temp);

                        // WindowPosition is set only when both windowX and windowY were read; a
                        // missing coordinate stays int.MinValue and means "no saved position".
                        if (x != int.MinValue && y != int.MinValue)
                            this.WindowPosition = new Point(x.Value, y.Value);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes one visited element in the layout the loader reads back. Link, title and feed are
        /// escaped through Serialize.
        /// </summary>
        private void WriteVisited(StringWriter writer, Headline headline, int? id)
        {
            writer.Write("  <visited>\r\n");
            writer.Write("    <link>" + Serialize(headline.URL.ToString()) + "</link>\r\n");
            // With no read date, the current time is stored, so the entry starts its one-year
            // retention from this save.
            if (headline.ReadDate != null)
                writer.Write("    <date>" + Misc.DateToString(headline.ReadDate.Value) + "</date>\r\n");
            else
                writer.Write("    <date>" + Misc.DateToString(DateTime.Now) + "</date>\r\n");

            // A title that is empty or equal to the URL is written as an empty element, and on
            // load it comes back as a null title.
            if (headline.Title != headline.URL.ToString() && headline.Title != null && headline.Title != string.Empty)
                writer.Write("    <title>" + Serialize(headline.Title) + "</title>\r\n");
            else
                writer.Write("    <title />\r\n");

            // An empty id element has no child node, so the loader skips the sync-id call for it.
            if (id != null)
                writer.Write("    <id>" + id.Value.ToString() + "</id>\r\n");
            else
                writer.Write("    <id />\r\n");

            if (headline.FeedURL != null)
                writer.Write("    <feed>" + Serialize(headline.FeedURL.ToString()) + "</feed>\r\n");
            else
                writer.Write("    <feed />\r\n");

            writer.Write("  </visited>\r\n");
        }

        /// <summary>
        /// Writes one feed element with escaped URL and name.
        /// </summary>
        private void WriteFeed(StringWriter writer, Feed feed)
        {
            writer.Write("  <feed>\r\n");

            writer.Write("    <url>" + Serialize(feed.URL.ToString()) + "</url>\r\n");
            writer.Write("    <title>" + Serialize(feed.Name) + "</title>\r\n");
            // Prior is written as "True" or "False" by bool formatting. The loader's bool.TryParse
            // reads it back.
            writer.Write("    <prior>" + feed.Prior + "</prior>\r\n");

            writer.Write("  </feed>\r\n");
        }

        /// <summary>
        /// The key is written without escaping; the value is escaped, as user names, e-mails and
        /// file paths may hold XML-special characters.
        /// </summary>
        private void WriteOption(StringWriter writer, string key, string value)
        {
            writer.Write("  <options>\r\n");

            writer.Write("    <key>" + key + "</key>\r\n");
            writer.Write("    <value>" + Serialize(value) + "</value>\r\n");

            writer.Write("  </options>\r\n");
        }

        /// <summary>
        /// Writes one category element. The actived text is written unescaped and is expected to be
        /// the lower-case boolean from Save.
        /// </summary>
        private void WriteCategory(StringWriter writer, string feedUrl, string name, string actived)
        {
            writer.Write("  <category>\r\n");

            writer.Write("    <feedUrl>" + Serialize(feedUrl) + "</feedUrl>\r\n");
            writer.Write("    <name>" + Serialize(name) + "</name>\r\n");
            writer.Write("    <actived>" + actived + "</actived>\r\n");

            writer.Write("  </category>\r\n");
        }

        /// <summary>
        /// Writes one inbox element. Every field except pubDate passes through Serialize, and a
        /// null field becomes an empty element that loads back as null.
        /// </summary>
        private void WriteInbox(StringWriter writer, string feedUrl, string feedName, string url, string title, string description, string pubDate)
        {
            writer.Write("  <inbox>\r\n");
            writer.Write("    <feedUrl>" + Serialize(feedUrl) + "</feedUrl>\r\n");
            writer.Write("    <feedTitle>" + Serialize(feedName) + "</feedTitle>\r\n");
            writer.Write("    <url>" + Serialize(url) + "</url>\r\n");
            writer.Write("    <title>" + Serialize(title) + "</title>\r\n");
            writer.Write("    <description>" + Serialize(description) + "</description>\r\n");
            writer.Write("    <pubDate>" + pubDate + "</pubDate>\r\n");

            writer.Write("  </inbox>\r\n");
        }

        /// <summary>
        /// Rewrites the whole settings file from current state: feeds, categories, options, inbox,
        /// visited headlines, then Twitter credentials. The loader accepts elements in any order.
        /// </summary>
        public void Save()
        {
            // If any of the three source collections is still null, returns without writing, so a
            // save before loading has finished cannot overwrite the file with partial data.
            if (Subscription.Instance.Subscriptions == null ||
                Wellara.FeedViewer.Inbox.Instance.InnerHeadlines == null ||
                Read.Instance.InnerHeadlines == null)
                return;

            try
            {

                // The document is built fully in memory and written only at the end. An exception
                // partway through leaves the existing file untouched.
                StringWriter writer = new StringWriter();
                writer.Write(@"<?xml version=""1.0"" standalone=""yes""?>" + "\r\n");
                writer.Write("<settings>\r\n");

                Dictionary<Uri, List<Category>> cats = new Dictionary<Uri, List<Category>>();


                foreach (Feed feed in Subscription.Instance.Subscriptions)
                {
                    WriteFeed(writer, feed);
                    if (feed.Categories != null)
                    {
                        // Categories are collected per feed URL here and written after all feed
                        // elements.
                        cats.Add(feed.URL, new List<Category>());
                        foreach (Category category in feed.Categories)
                        {
                            cats[feed.URL].Add(category);
                        }

                    }
                }


                foreach (KeyValuePair<Uri, List<Category>> kvpair in cats)
                {
                    foreach (Category cat in kvpair.Value)
                    {
                        // Subscribed is lower-cased to "true"/"false", which the loader maps back
                        // before parsing.
                        WriteCategory(writer, kvpair.Key.ToString(), cat.Name, cat.Subscribed.ToString().ToLower());
                    }
                }

                WriteOption(writer, collaborateWithWindowsRSS, this.CollaborateWithWindowsRSS.ToString().ToLower());
                WriteOption(writer, showTrayIcon, this.ShowTrayIcon.ToString().ToLower());
                WriteOption(writer, showNewsNotify, this.ShowNewsNotify.ToString().ToLower());
                WriteOption(writer, hideOnStart, this.HideOnStart.ToString().ToLower());
                WriteOption(writer, showDownloadError, this.ShowDownloadError.ToString().ToLower());
                // Enum names are lower-cased, e.g. UpdateOptions.Notify becomes "notify", matching
                // the strings the loader compares against.
                WriteOption(writer, updateMode, this.UpdateMode.ToString().ToLower());
                WriteOption(writer, drawMoveEffect, this.DrawMoveEffect.ToString().ToLower());
                WriteOption(writer, drawMoveEffectDirection, this.DrawMoveEffectDirection.ToString().ToLower());
                WriteOption(writer, showApplicationEvents, this.ShowApplicationEvents.ToString().ToLower());
                WriteOption(writer, inactiveTransparency, InactiveTransparency.ToString().ToLower());
                WriteOption(writer, textColor, TextColour.ColourToString());
                WriteOption(writer, lineColor, LineColor.ColourToString());
                WriteOption(writer, margin, Margin.ToString());
                WriteOption(writer, searchInterval, SearchInterval.ToString());

                // Credentials are written only when set. Once they are unset, the next load leaves
                // them null.
                if (this.SpacesUserName != null)
                    WriteOption(writer, spacesUserName, this.SpacesUserName);

                if (this.SpacesPasswordHash != null)
                    WriteOption(writer, spacesPasswordHash, this.SpacesPasswordHash);

                if (!string.IsNullOrEmpty(this.GoogleEmail))
                    WriteOption(writer, googleEmail, this.GoogleEmail);

                // The password is stored through the Encript extension, and the loader reverses it
                // with Misc.Decript.
                if (!string.IsNullOrEmpty(this.GooglePassword))
                    WriteOption(writer, googlePassword, this.GooglePassword.Encript());

                // Both coordinates are written together, which satisfies the loader's rule that
                // both must be present.
                if (this.WindowPosition != null)
                {
                    WriteOption(writer, windowX, WindowPosition.Value.X.ToString());
                    WriteOption(writer, windowY, WindowPosition.Value.Y.ToString());
                }

                // backgroundFile and symbolFile are non-null only after a successful override, so
                // built-in images write no option.
                if (backgroundFile != null)
                {
                    WriteOption(writer, background, backgroundFile);
                }

                if (symbolFile != null)
                {
                    WriteOption(writer, symbol, symbolFile);
                }


                // Only inbox headlines from feeds whose Prior flag is true are persisted. The
                // lookup goes through Subscription's indexer by the headline's feed URL.
                foreach (Headline head in Wellara.FeedViewer.Inbox.Instance.InnerHeadlines)
                {
                    if (Subscription.Instance[head.FeedURL].Prior)
                        WriteInbox(writer, head.FeedURL.ToString(), head.FeedName, head.URL.ToString(), head.Title, head.Description, Misc.DateToString(head.PubDate));
                }

                foreach (Headline head in Read.Instance.InnerHeadlines)
                {
                    // A sync id of 0 is treated the same as no id and written as an empty element.
                    int? id = Wellara.FeedViewer.Sync.Client.Instance.HeadlineSpacesId(head.URL);
                    if (id != null && id.Value == 0)
                        id = null;
                    WriteVisited(writer, head, id);
                }

                if(!string.IsNullOrEmpty(this.TwitterAccessToken))
                    WriteOption(writer, twitterAccessToken, this.TwitterAccessToken);

                if(!string.IsNullOrEmpty(this.TwitterTokenSecret))
                    WriteOption(writer, twitterAccessTokenSecret, this.TwitterTokenSecret.Encript());

                writer.Write("</settings>");

                // Creates the folder on first save, since SettingsFile points inside a dedicated
                // subfolder.
                if (!Directory.Exists(Path.GetDirectoryName(SettingsFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));

                // Replaces the file in a single call with the full document text.
                File.WriteAllText(SettingsFile, writer.ToString());
            }
            catch (Exception e)
            {
                // Reports the failure with two Misc.Text strings plus the exception message, and
                // only if some handler is subscribed.
                if (error != null)
                    error(NotifyLevel.Error, Misc.Text(9), Misc.Text(14) + " " + e.Message);
            }
        }

        /// <summary>
        /// Path is the user's local application data folder, then "Feed Viewer", then
        /// "settings.xml". It is recomputed on each access.
        /// </summary>
        internal static string SettingsFile
        {
            get
            {
                return Path.Combine(
                                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                        "Feed Viewer", "settings.xml");
            }
        }

        /// <summary>
        /// True only when the settings file already exists.
        /// </summary>
        internal static bool CanWrite
        {
            get
            {
                return File.Exists(Settings.SettingsFile);
            }
        }

        internal string SpacesUserName
        {
            get;
            set;
        }

        internal string SpacesPasswordHash
        {
            get;
            set;
        }

        internal string GooglePassword
        {
            get;
            set;
        }

        internal string GoogleEmail
        {
            get;
            set;
        }

        internal bool CollaborateWithWindowsRSS
        {
            get;
            set;
        }

        internal bool ShowTrayIcon
        {
            get;
            set;
        }

        internal bool ShowNewsNotify
        {
            get;
            set;
        }

        internal bool HideOnStart
        {
            get;
            set;
        }

        internal bool ShowDownloadError
        {
            get;
            set;
        }

        internal bool DrawMoveEffect
        {
            get;
            set;
        }

        internal bool ShowApplicationEvents
        {
            get;
            set;
        }

        internal bool InactiveTransparency
        {
            get;
            set;
        }

        /// <summary>
        /// Save writes these names lower-cased, and the loader maps "auto", "notify" and "no" back
        /// to them.
        /// </summary>
        internal enum UpdateOptions
        {
            Auto,
            Notify,
            No
        }

        internal UpdateOptions UpdateMode
        {
            get;
            set;
        }

        /// <summary>
        /// Null means no saved position. It is set by the loader only when both coordinates were
        /// read.
        /// </summary>
        internal Point? WindowPosition
        {
            get;
            set;
        }

        internal Reader.Direction DrawMoveEffectDirection
        {
            get;
            set;
        }


        /// <summary>
        /// Changed only through BackgroundOverride and BackgroundToNative, which keep
        /// backgroundFile in step with it.
        /// </summary>
        internal Bitmap Background
        {
            get;
            private set;
        }

        public static readonly Uri web = new Uri("http://feedviewer.example/");

        internal Color TextColour
        {
            get;
            set;
        }

        internal Color LineColor
        {
            get;
            set;
        }

        /// <summary>
        /// Changed only through SymbolOverride and SymbolToNative, which keep symbolFile in step
        /// with it.
        /// </summary>
        internal Image Symbol
        {
            get;
            private set;
        }

        internal int Margin
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 20, and any integer found in the file is accepted as is.
        /// </summary>
        internal int SearchInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Accepts a background image only if the file exists and decodes to exactly 126 by 159
        /// pixels. On success both the image and its path are stored, so Save persists the path.
        /// </summary>
        internal void BackgroundOverride(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    Bitmap b = new Bitmap(filename);
                    if (b.Width == 126 && b.Height == 159)
                    {
                        this.Background = b;
                        this.backgroundFile = filename;
                    }
                    else
                    {
                        // A wrongly sized image is disposed and the path cleared. Background keeps
                        // whatever image it held before, default or earlier override.
                        b.Dispose();
                        this.backgroundFile = null;
                    }
                }
                else
                {
                    this.backgroundFile = null;
                }
            }

            catch
            {
                // Any failure to open or decode the file clears the path, leaving the current
                // image in place.
                this.backgroundFile = null;
            }

        }

        /// <summary>
        /// Paths of the override images. Null means the built-in image is in use, and Save then
        /// writes no option.
        /// </summary>
        private string backgroundFile;
        private string symbolFile;

        /// <summary>
        /// Same rules as BackgroundOverride, but the symbol image must be exactly 23 by 23 pixels.
        /// </summary>
        internal void SymbolOverride(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    Bitmap b = new Bitmap(filename);
                    if (b.Width == 23 && b.Height == 23)
                    {
                        this.Symbol = b;
                        this.symbolFile = filename;
                    }
                    else
                    {
                        b.Dispose();
                        this.symbolFile = null;
                    }
                }
                else
                {
                    this.symbolFile = null;
                }
            }

            catch
            {
                this.symbolFile = null;
            }
        }

        /// <summary>
        /// Restores the built-in background and clears the path, so the next Save drops the
        /// background option.
        /// </summary>
        internal void BackgroundToNative()
        {
            this.Background = Properties.Resources.background;
            this.backgroundFile = null;
        }

        /// <summary>
        /// Restores the built-in symbol and clears the path, so the next Save drops the symbol
        /// option.
        /// </summary>
        internal void SymbolToNative()
        {
            this.Symbol = Properties.Resources.symbol;
            this.symbolFile = null;
        }

        /// <summary>
        /// Inbox headlines read from the file at construction. Save writes from the Inbox singleton
        /// instead, not from this list.
        /// </summary>
        private List<Headline> tempinbox;
        internal List<Headline> Inbox
        {
            get
            {
                return tempinbox;
            }
        }


        /// <summary>
        /// Stored as given. Save writes the token unencoded and the secret through Encript, and
        /// only when non-empty.
        /// </summary>
        internal string TwitterAccessToken { get; set; }
        internal string TwitterTokenSecret { get; set; }
    }
}
