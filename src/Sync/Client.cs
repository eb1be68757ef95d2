namespace Wellara.FeedViewer.Sync
{
    using System;
    using System.Xml;
    using System.Threading;
    using System.Collections.Generic;
    using SyncV1;

    /// <summary>
    /// Representuje klienta přístupového k na serveru.
    /// </summary>
    sealed class Client
    {

        /// <summary>
        /// Inicializuje novou instanci třídy <see cref="Client"/>.
        /// </summary>
        private Client()
        {
        }

        #region Události

        /// <summary>
        /// Událost vyvolaná při změně attributů serveru
        /// </summary>
        internal event EventHandler UpdateServerInfo;

        /// <summary>
        /// Událost vyvolaná při varování.
        /// </summary>
        internal event Notify Warning;

        /// <summary>
        /// Událost vyvolaná při nahrání příspěvků
        /// </summary>
        internal event EventHandler<SpacesUploadEventArgs> HeadlinesUploaded;

        /// <summary>
        /// Událost vyvolaná při chybě.
        /// </summary>
        internal event Notify Notify;

        #endregion Události

        #region Klientská logika

        /// <summary> 
        /// Konstanta zjednodušující identifikaci klienta na serveru
        /// </summary>
        internal const string Name = "Feed Viewer Server";

        /// <summary>
        /// Výchozí počet sekund, než se zpráva odešle na server.
        /// </summary>
        private const int waitBeforeUploadUrlInterval = 5;

        /// <summary>
        /// Vlákno, ve kterém se odesílají na server přečtené příspěvky
        /// </summary>
        private Thread LinkUploader;

        /// <summary>
        /// Hodnota určující, jestli uživatel iniciativně udělil pokyn k odeslání
        /// </summary>
        private bool uploaderWaiting;

        /// <summary>
        /// Počet sekund, než se zpráva odešle na server.
        /// </summary>
        private int waitBeforeUploadUrl = waitBeforeUploadUrlInterval;

        /// <summary>
        /// Sedý url adresy příspěvků (používá se při nahrávání URL na server)
        /// </summary>
        private List<string> urlUploadBuffer = new List<string>();

        
        /// <summary>
        /// Seegrované url adresy příspěvků a používá se jako mezipaměť ID.
        /// </summary>
        private SortedDictionary<Uri, int> identificators =
                                                new SortedDictionary<Uri, int>(new UrlComparer());

        #region Servisní funkce

        /// <summary>
        /// Vloží identifikátor serveru pro příspěvek do mezipaměti, pokud tam ještě není.
        /// </summary>
        /// <param name="url">Adresa příspěvku.</param>
        /// <param name="id">Identifikátor serveru.</param>
        internal void Load(Uri url, int id)
        {
            // Unlike the read-list download, this never overwrites an ID that is already cached,
            // so the first ID stored for a URL wins.
            lock (identificators)
            {
                if (!identificators.ContainsKey(url))
                {
                    identificators.Add(url, id);
                }
            }
        }

        /// <summary>
        /// Naplní mezipaměť Read, zvětší TransferSize o velikost náčteného textu a vrací prvky subscription a read.
        /// </summary>
        internal void SyncWithServer(
            out List<Feed> subscription,
            out List<Headline> read)
        {
            // Both lists are created before any network call, so callers always get non-null
            // lists, even when the server is unreachable or an exception is caught.
            subscription = new List<Feed>();
            read = new List<Headline>();
            try
            {
                // If the subscription download returns null, the method returns before the read
                // list is requested. A failed first call therefore skips both downloads.
                XmlNode xnl = GetSubscribedFeeds();
                if (xnl != null)
                {
                    // A root element with any other name is skipped without an error, but the read
                    // list is still downloaded.
                    if (xnl.Name == "subscription")
                    {
                        foreach (XmlNode xn in xnl.ChildNodes)
                        {
                            if (xn.Name == "feed")
                            {
                                Uri url = null;
                                string name = null;
                                List<Category> categories = new List<Category>();
                                // Null means the server sent no "prior" element or a value that
                                // Boolean.TryParse rejects. Feed.Create receives it unchanged.
                                bool? prior = null;

                                foreach (XmlNode xn2 in xn.ChildNodes)
                                {
                                    // Jestliže požadovaný prvek dokumentu je v pořádku,
                                    // nastavíme příslušnou vlastnost.
                                    if (xn2.Name == "url")
                                    {
                                        // Each child element is expected to have a text node. An
                                        // empty element makes FirstChild null, which throws and
                                        // ends the whole sync in the catch below.
                                        url = new Uri(xn2.FirstChild.Value);
                                    }
                                    else if (xn2.Name == "category")
                                    {
                                        categories.Add(new Category(xn2.FirstChild.Value.ToString(), false));
                                    }
                                    else if (xn2.Name == "name")
                                    {
                                        name = xn2.FirstChild.Value;
                                    }
                                    else if (xn2.Name == "prior")
                                    {
                                        bool p;
                                        if (Boolean.TryParse(xn2.FirstChild.Value, out p))
                                        {
                                            prior = p;
                                        }
                                    }
                                }

                                // Zbývající vlastnosti již mohou mít svoji výchozí hodnotu.
                                subscription.Add(Feed.Create(url, name, prior, categories));
                            }
                        }
                        // This counts characters of the text content, not bytes on the wire and
                        // not markup. Setting the property also raises UpdateServerInfo.
                        TransferSize += xnl.InnerText.Length;
                    }
                }
                else
                {
                    return;
                }

                xnl = ReadHeadlines();

                if (xnl != null)
                {
                    if (xnl.Name == "read")
                    {
                        #region Zpracování souboru 
                        // i counts every "url" element, including entries older than a year that
                        // are left out of the read list.
                        int i = 0;
                        int max = 0;
                        int min = int.MaxValue;
                        foreach (XmlNode xn in xnl.ChildNodes)
                        {
                            // Jestliže obsahuje přečtenou zprávu ..
                            if (xn.Name == "url")
                            {
                                // .. nastavíme odpovídající vlastnosti přečtené zprávě ..
                                Uri url = new Uri(xn.InnerText);
                                // A missing "date" or "id" attribute, or a value that does not
                                // parse, throws. The catch then ends processing of the remaining
                                // entries.
                                string dateString = xn.Attributes["date"].Value;
                                int id = int.Parse(xn.Attributes["id"].Value);
                                if (max < id)
                                {
                                    max = id;
                                }
                                if (min > id)
                                {
                                    min = id;
                                }
                                DateTime date = DateTime.Parse(dateString);
                                Headline headline = new Headline(url, null, null, date, null, null, null, null, null, null, null, null);
                                // Both this method and the uploader thread write to the ID cache,
                                // so both update it under a lock on the dictionary.
                                lock (identificators)
                                {
                                    if (!identificators.ContainsKey(url))
                                    {
                                        // Only URLs not already cached are added to the read list.
                                        // A URL that is already known just has its server ID
                                        // replaced.
                                        identificators.Add(url, id);

                                        // .. ale jenom v případě, že je datumu přečtení méně než rok.
                                        if (!Misc.OlderThanYear(date))
                                        {
                                            read.Add(headline);
                                        }
                                    }
                                    else
                                    {
                                        identificators[url] = id;
                                    }
                                }
                                // The local read store is updated for every entry, including
                                // entries older than a year and entries that are already cached.
                                Read.Instance.Update(headline);
                                i++;

                                // Progress is reported every 100 entries, for example at 100, 200
                                // and 300. The final count is always set after the loop.
                                if (i % 100 == 0)
                                {
                                    ReadCount = i;
                                }
                            }
                        }
                        ReadCount = i;
                        TransferSize += xnl.InnerText.Length;
                        #endregion
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // Any failure in either download is reported as a warning. Lists that were already
                // filled are returned as they stand.
                if (Notify != null)
                {
                    Notify(NotifyLevel.Warning,
                        Misc.Text(25),
                        Misc.Text(26) + e.Message);
                }
            }
        }

        /// <summary>
        /// This counts pending debounced requests. Only the call that brings it back to zero
        /// performs the upload.
        /// </summary>
        private int feedSynchronizationRequests = 0;

        /// <summary>
        /// Synchronizuje aktuální zdroje
        /// </summary>
        internal void FeedSyncUpload(object _async)
        {
            // When called on a background thread, the call waits 5 seconds. If other requests
            // arrive during that wait, only the last one uploads. For example, three calls one
            // second apart lead to a single upload about 5 seconds after the third call.
            if (Misc.ThrowWhenExecuteOnBackground(Thread.CurrentThread, new WaitCallback(FeedSyncUpload)))
            {
                Interlocked.Increment(ref feedSynchronizationRequests);
                System.Threading.Thread.Sleep(1000 * waitBeforeUploadUrlInterval);
                if (Interlocked.Decrement(ref feedSynchronizationRequests) <= 0)
                {
                    FeedSyncUpload();
                }
            }
        }

        /// <summary>
        /// Nahraje aktuální přihlášení na server.
        /// </summary>
        private void FeedSyncUpload()
        {
            try
            {
                // The subscription XML is built by hand. Only &, < and > are escaped.
                string subscription = "<subscription>";
                foreach (Feed f in Subscription.Instance.Subscriptions)
                {
                    // "&" is replaced first so that the "&" in "&lt;" and "&gt;" is not escaped a
                    // second time.
                    subscription += "<feed><url>" + f.URL.ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</url>";
                    if (f.Categories != null)
                    {
                        foreach (Category c in f.Categories)
                        {
                            // Only categories marked as unsubscribed are sent, so the server
                            // stores exclusions. A feed with no such category is sent as a URL
                            // only.
                            if (!c.Subscribed)
                            {
                                subscription += "<category subscribed=\"" + c.Subscribed.ToString().ToLower() + "\">" + c.Name.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</category>";
                            }
                        }
                    }
                    subscription += "</feed>";
                }
                subscription += "</subscription>";
                SetSubscribedFeeds(subscription);
                if (Settings.Instance.ShowApplicationEvents && Notify != null)
                {
                    Notify(NotifyLevel.Notify, Client.Name, Misc.Text(40));
                }
            }
            catch (Exception e)
            {
                if (Notify != null)
                {
                    Notify(NotifyLevel.Warning,
                        Misc.Text(37),
                        e.Message);
                }
            }
        }

        #endregion Servisní funkce

        /// <summary>
        /// Počet stažených dat.
        /// </summary>
        internal int TransferSize
        {
            get
            {
                return transferSize;
            }
            set
            {
                // Every assignment raises UpdateServerInfo, even when the value does not change.
                transferSize = value;
                if (UpdateServerInfo != null)
                {
                    UpdateServerInfo(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Počet stažených zpráv.
        /// </summary>
        internal int ReadCount
        {
            get
            {
                return readCount;
            }
            set
            {
                readCount = value;
                if (UpdateServerInfo != null)
                {
                    UpdateServerInfo(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Zjišťuje, jestli jsou odebírané příspěvky synchronizovány.
        /// </summary>
        internal bool SubscribeSynchronized
        {
            get
            {
                return readDownloaded;
            }
        }

        #region Propojení s klientem

        /// <summary>
        /// Přidá na seznam uri adres příspěvku, které je třeba nahrát.
        /// </summary>
        /// <param name="url">Adresa příspěvku.</param>
        internal void MarkAsRead(Uri url)
        {
            // When offline, URLs are dropped rather than queued, so they are not uploaded later.
            if (connected)
            {
                lock (identificators)
                {
                    // A URL that already has a cached server ID counts as uploaded and is not
                    // queued again.
                    if (!identificators.ContainsKey(url))
                    {
                        // Each new URL resets the countdown to 5 seconds. A steady stream of reads
                        // therefore postpones the upload until 5 seconds after the last one.
                        waitBeforeUploadUrl = waitBeforeUploadUrlInterval;
                        lock (urlUploadBuffer)
                            urlUploadBuffer.Add(url.ToString());
                        MarkAsRead(uploaderWaiting);
                    }
                }
            }
        }

        /// <summary>
        /// Přidá na na seznam kolekci url adres příspěvků, které je třeba nahrát.
        /// </summary>
        /// <param name="collection">Kolekce url adres typu <see cref="Uri"/>, které
        /// se budou nahrávat na server.</param>
        /// <seealso cref="MarkAsRead(Uri)"/>
        internal void MarkAsRead(IEnumerable<Uri> collection)
        {
            foreach (Uri url in collection)
            {
                MarkAsRead(url);
            }
        }

        /// <summary>
        /// Synchronizuje stav do místa uživatelova požadavku.
        /// </summary>
        /// <param name="uploaderWaiting">Hodnota pozasteveného chodu synchronizační služby.</param>
        private void MarkAsRead(bool uploaderWaiting)
        {
            // The first call always starts an uploader thread.
            if (LinkUploader == null)
            {
                MarkAsRead(out LinkUploader);
                return;
            }

            // A new thread is started only when no uploader is counting down. Otherwise the
            // running thread picks up the new URL once its countdown ends.
            if (!uploaderWaiting)
            {
                MarkAsRead(out LinkUploader);
            }
        }

        /// <summary>
        /// Funkce ukládající informace.
        /// </summary>
        /// <param name="thread">Výstupní parametr vlákna.</param>
        private void MarkAsRead(out Thread thread)
        {
            thread = new Thread(MarkAsRead);
            thread.Priority = ThreadPriority.Normal;
            // This is a foreground thread, so a pending upload keeps the process alive until it
            // finishes.
            thread.IsBackground = false;
            // Set before the thread runs, so a second URL marked at once does not start another.
            uploaderWaiting = true;
            thread.Start();
        }

        /// <summary>
        /// Ukládá aktuální informace.
        /// </summary>
        private void MarkAsRead()
        {
            // The countdown runs in one-second steps. MarkAsRead(Uri) can raise it again while
            // this loop runs.
            while (waitBeforeUploadUrl > 0)
            {
                uploaderWaiting = true;
                Thread.Sleep(1000);
                waitBeforeUploadUrl--;
            }
            uploaderWaiting = false;

            string[] urls;

            // The buffer is copied and cleared in one step, so URLs added after this point go to
            // the next batch.
            lock (urlUploadBuffer)
            {
                urls = urlUploadBuffer.ToArray();
                urlUploadBuffer.Clear();
            }

            if (urls.Length > 0)
            {
                // The server returns IDs in the same order as the URLs, so ids[i] belongs to
                // urls[i]. Null means the call failed, and this batch is not retried.
                int[] ids = HeadlinesRead(urls);
                if (ids != null)
                {
                    lock (identificators)
                    {
                        for (int i = 0; i < urls.Length; i++)
                        {
                            Uri url = new Uri(urls[i]);
                            if (!identificators.ContainsKey(url))
                            {
                                identificators.Add(url, ids[i]);
                            }
                            else
                            {
                                identificators[url] = ids[i];
                            }
                        }
                    }

                    // The event is raised without a null check, and only when the server returned
                    // IDs.
                    HeadlinesUploaded(this, new SpacesUploadEventArgs(ids.Length));
                }
            }
        }

        /// <summary>
        /// Odešle na server špecifikované url adresy příspěvků.
        /// </summary>
        /// <param name="urls">Pole reprezentující url adresy.</param>
        /// <returns>Pole identifikátorů serveru.</returns>
        private int[] HeadlinesRead(string[] urls)
        {
            try
            {
                FeedViewerSync s = new FeedViewerSync();
                s.UserAgent = "Feed Viewer";
                // The timeout grows with the batch size: 30 s plus 200 ms per URL. For example, 50
                // URLs give 30000 + 10000 = 40000 ms.
                s.Timeout = 30000 + (urls.Length * 200);
                int[] ids = s.HeadlinesRead(Settings.Instance.SpacesUserName, Settings.Instance.SpacesPasswordHash, urls);
                return ids;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Stáhne a načte úplnou nabídku příspěvků.
        /// </summary>
        /// <returns>Dokument reprezentující nabídku ze serveru</returns>
        internal XmlNode GetSubscribedFeeds()
        {
            if (Connected)
            {
                try
                {
                    // The flag is set before the request is sent, so SubscribeSynchronized reports
                    // true even if this download then fails.
                    readDownloaded = true;
                    FeedViewerSync s = new FeedViewerSync();
                    s.UserAgent = "Feed Viewer";
                    s.Timeout = 120000;
                    string xml = s.GetSubscribedFeeds(Settings.Instance.SpacesUserName, Settings.Instance.SpacesPasswordHash);

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xml);
                    return xmlDoc.DocumentElement;
                }
                catch (Exception)
                {
                    // Any failure, including malformed XML, marks the client as offline. The next
                    // read of Connected verifies the credentials again.
                    Connected = false;
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Odeslání zpráv na server
        /// </summary>
        /// <param name="subscription">Dokument, nabídka, kterou chceme odeslat na server</param>
        internal void SetSubscribedFeeds(string subscription)
        {
            if (Connected)
            {
                try
                {
                    FeedViewerSync s = new FeedViewerSync();
                    s.UserAgent = "Feed Viewer";
                    s.Timeout = 120000;
                    s.SetSubscribedFeeds(Settings.Instance.SpacesUserName, Settings.Instance.SpacesPasswordHash, subscription);
                }
                catch (Exception)
                {
                    Connected = false;
                }
            }
        }

        /// <summary>
        /// Stáhnutí servisních informací (naposledy přečtené příspěvky, přidružené url adresy příspěvků ...) s využitím klienta z intrenetu.
        /// </summary>
        /// <returns>Dokument reprezentující náčtené zprávy o příspěvcích.</returns>
        private XmlNode ReadHeadlines()
        {
            if (Connected)
            {
                try
                {
                    // The cached server IDs describe what the client already has. The request
                    // sends the range they span and the gaps inside it.
                    List<int> ids = new List<int>(identificators.Values);

                    ids.Sort();
                    int from, to;
                    if (ids.Count > 0)
                    {
                        to = ids[ids.Count - 1];
                        from = ids[0];
                    }
                    else
                    {
                        to = from = 0;
                    }

                    List<int> miss = new List<int>();
                    List<int> tos = new List<int>();
                    // Each gap is sent as the pair (last ID before the gap, next ID after it). For
                    // example, IDs 3, 4, 7, 8, 12 give from = 3, to = 12, miss = [4, 8] and tos =
                    // [7, 12]. With no cached IDs, from and to are both 0 and no gaps are sent.
                    for (int i = 0; i < ids.Count - 1; i++)
                    {
                        if (ids[i] + 1 < ids[i + 1])
                        {
                            miss.Add(ids[i]);
                            tos.Add(ids[i + 1]);
                        }
                    }

                    FeedViewerSync s = new FeedViewerSync();
                    s.UserAgent = "Feed Viewer";
                    s.Timeout = 180000;
                    string xml = s.GetReadHeadlines(Settings.Instance.SpacesUserName, Settings.Instance.SpacesPasswordHash, from, true, to, true, miss.ToArray(), tos.ToArray());

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xml);
                    return xmlDoc.DocumentElement;
                }
                catch (Exception)
                {
                    Connected = false;
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        #endregion Propojení s klientem

        #region Servisní funkce

        /// <summary>
        /// Změní heslo uživatele.
        /// </summary>
        /// <param name="newPassword">Nové heslo.</param>
        internal bool ChangePassword(string newPassword)
        {
            try
            {
                FeedViewerSync s = new FeedViewerSync();
                s.UserAgent = "Feed Viewer";
                s.Timeout = 20000;

                Boolean result;
                Boolean done;
                s.ChangePassword(Settings.Instance.SpacesUserName,
                    Settings.Instance.SpacesPasswordHash,
                    newPassword, out result, out done);

                // "done" false means the service did not complete the request. It is turned into
                // an exception so the catch reports false and marks the client offline.
                if (!done)
                {
                    throw new Exception();
                }

                return result;
            }
            catch (Exception)
            {
                Connected = false;
                return false;
            }
        }

        /// <summary>
        /// Vytvoří uživatele na serveru.
        /// </summary>
        /// <param name="username">Nové uživatelské kódové jméno.</param>
        /// <param name="password">Nové uživatelské heslo.</param>
        /// <returns>Jestli proces dopadl kladně.</returns>
        internal bool CreateUser(string username, string password)
        {
            try
            {
                FeedViewerSync s = new FeedViewerSync();
                s.UserAgent = "Feed Viewer";
                s.Timeout = 180000;

                Boolean result;
                Boolean done;
                s.CreateUser(username, password, out result, out done);

                if (!done)
                {
                    throw new Exception();
                }

                return result;
            }
            catch (Exception)
            {
                // Unlike the other calls, a failure here does not change the connection state.
                return false;
            }
        }

        /// <summary>
        /// Ověří uživatelské přihlášení.
        /// </summary>
        /// <param name="username">Jméno.</param>
        /// <param name="password">Heslo.</param>
        /// <returns>Jestli ověření proběhlo v pořádku.</returns>
        internal bool Verify(string username, string password)
        {
            try
            {
                FeedViewerSync s = new FeedViewerSync();
                s.UserAgent = "Feed Viewer";
                s.Timeout = 10000;

                Boolean result, done;
                s.Verify(username, password, out result, out done);

                if (!done)
                {
                    throw new Exception();
                }

                // Rejected credentials erase the stored password hash. After that, CredentailsOwn
                // is false and Connected stops calling Verify automatically.
                if (result)
                {
                    connected = true;
                    return true;
                }
                else
                {
                    CredentailsErase();
                    connected = false;
                    return false;
                }
            }
            catch (Exception)
            {
                // A transport failure leaves the credentials in place, so a later read of
                // Connected tries to verify again.
                if (Warning != null)
                {
                    Warning(NotifyLevel.Warning,
                        Misc.Text(25),
                        Misc.Text(73));
                }
                connected = false;
                return false;
            }
        }

        /// <summary>
        /// Ověří uživatelské přihlášení.
        /// </summary>
        /// <returns>Jestli ověření proběhlo v pořádku.</returns>
        internal bool Verify()
        {
            return Verify(Settings.Instance.SpacesUserName, Settings.Instance.SpacesPasswordHash);
        }

        /// <summary>
        /// Označí daný příspěvek za přečtený.
        /// </summary>
        /// <param name="headline">Příspěvek.</param>
        internal void MarkAsRead(Headline headline)
        {
            // Obsolete headlines are never uploaded.
            if (!headline.Obsolete)
            {
                MarkAsRead(headline.URL);
            }
        }

        #endregion Servisní funkce


        /// <summary>
        /// Singleton instance
        /// </summary>
        private static volatile Client instance;
        private static object syncRoot = new Object();
        internal static Client Instance
        {
            get
            {
                // Double-checked locking. The volatile field makes sure the second check sees an
                // instance published by another thread.
                if (instance == null)
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new Client();
                    }

                return instance;
            }
        }

        #region Stavové informace

        /// <summary>
        /// Stav připojení vůči serveru.
        /// </summary>
        internal bool Connected
        {
            get
            {
                // Reading this property can make a blocking network call with a 10-second timeout
                // whenever own credentials exist and the client is not connected.
                if (CredentailsOwn && !connected)
                {
                    return Verify();
                }
                else
                {
                    return connected;
                }
            }
            private set
            {
                connected = value;
            }
        }

        /// <summary>
        /// Uložená hodnota připojení vůči serveru.
        /// </summary>
        private bool connected;

        /// <summary>
        /// Určuje, jestli se vlastní přihlašovací údaje používají pro přístupu k serveru.
        /// </summary>
        internal bool CredentailsOwn
        {
            get
            {
                // Both the user name and the password hash must be set. Erasing only the hash is
                // enough to stop automatic verification.
                return Settings.Instance.SpacesUserName != null && Settings.Instance.SpacesPasswordHash != null;
            }
        }

        /// <summary>
        /// Určuje, jestli si klient navázal spojení.
        /// </summary>
        /// <remarks>
        /// Uložená hodnota identifikuje klienta, jestli je dostupný z internetu.
        /// </remarks>
        private bool readDownloaded;

        /// <summary>
        /// Odstraní vlastní přihlašovací údaje.
        /// </summary>
        internal void CredentailsErase()
        {
            Settings.Instance.SpacesPasswordHash = null;
            // This goes through the setter only, so it does not trigger a verification.
            Connected = false;
        }

        /// <summary>
        /// Uložená hodnota naposledy přečtených záznamů.
        /// </summary>
        private int readCount;

        /// <summary>
        /// Uložená hodnota o měření počtu dat, které klient za seancí stahuje
        /// </summary>
        private int transferSize;

        /// <summary>
        /// Získá identifikátor serveru pro příspěvek.
        /// </summary>
        internal int? HeadlineSpacesId(Uri url)
        {
            // This returns null for any URL that has no server ID in the cache yet, for example
            // one that is still queued for upload.
            lock (identificators)
            {
                if (identificators.ContainsKey(url))
                {
                    return identificators[url];
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion Stavové informace

        #endregion Klienstká logika
    }
}
