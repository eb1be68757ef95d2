using System;
using System.Net;
using System.Windows.Forms;
using System.IO;
using Ionic.Zip;
using System.Security.Permissions;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using System.Text.RegularExpressions;

namespace Wellara.FeedViewer
{
    /// <summary>
    /// Single shared instance that reads a release listing page, keeps the highest version found in
    /// linked zip names, and then either raises NewVersionAvailable or downloads and extracts that
    /// release next to the executable.
    /// </summary>
    sealed class Update
    {
        #region Sigleton
        /// <summary>
        /// Volatile so that a thread reading the field outside the lock in Instance sees a fully
        /// constructed object.
        /// </summary>
        private static volatile Update instance;
        private static object syncRoot = new Object();

        internal static Update Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two threads that both saw null from each creating one.
                if (Update.instance == null)
                {
                    lock (syncRoot)
                        if (Update.instance == null)
                            Update.instance = new Update();
                }

                return Update.instance;
            }
        }
        #endregion

        #region NewVersionAvailable
        public delegate void EventNewVersionAvailable(String version);
        public event EventNewVersionAvailable NewVersionAvailable;
        #endregion

        /// <summary>
        /// Starts at the running version, so only strictly newer releases replace it; the value
        /// persists across calls and never decreases.
        /// </summary>
        Version latest;

        private Update()
        {
            latest = new Version(Application.ProductVersion);
        }

        internal void CheckForUpdate()
        {
            try
            {
                if (Settings.Instance.UpdateMode != Settings.UpdateOptions.No)
                {
                    HtmlWeb web = new HtmlWeb() { AutoDetectEncoding = true };
                    HtmlDocument doc = web.Load("http://feedviewer.wellara.net/releases/");
                    // Accepts only hrefs of the exact form /releases/a.b.c.d.zip with four numeric
                    // parts.
                    Regex regex = new Regex("^/releases/[0-9]+\\.[0-9]+\\.[0-9]+\\.[0-9]+\\.zip$");

                    foreach (HtmlNode n in Misc.GetElementsByTagName(doc, "a"))
                    {
                        if (n.Attributes["href"] != null && regex.IsMatch(n.Attributes["href"].Value))
                        {
                            String s = n.Attributes["href"].Value;

                            s = s.Substring(10);
                            s = s.Substring(0, s.Length - 4);

                            Version v = new Version(s);

                            if (latest < v)
                                latest = v;
                        }
                    }

                    // Compares against the running version rather than the earlier value of
                    // latest, so each later call reports the same newer release again.
                    if (latest > new Version(Application.ProductVersion))
                    { 
                        // Notify mode only raises the event; any other mode except No downloads at
                        // once on the calling thread.
                        if (Settings.Instance.UpdateMode == Settings.UpdateOptions.Notify)
                        {
                            if (NewVersionAvailable != null)
                                NewVersionAvailable(latest.ToString());
                        }
                        else
                        {
                            DownloadUpdate();
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                //no error handling
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The state argument is ignored; this overload gives DownloadUpdate a single-object
        /// parameter for callback use.
        /// </summary>
        internal void DownloadUpdate(Object state)
        {
            DownloadUpdate();
        }
        internal void DownloadUpdate()
        {
            try
            {
                //Try to download new version
                using WebClient client = new WebClient();

                //Ensure rights write in application dir
                FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.AllAccess, (Path.GetDirectoryName(Application.ExecutablePath)));
                // Throws if write access to the executable's folder is not granted, which stops
                // the update before anything is downloaded.
                permission.Demand();

                client.Proxy = System.Net.WebRequest.DefaultWebProxy;
                client.Credentials = CredentialCache.DefaultCredentials;

                // Uses whatever latest holds, which is the running version unless CheckForUpdate
                // found a newer one.
                String url = "http://feedviewer.wellara.net/releases/" + latest.ToString() + ".zip";
                String download = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), latest.ToString() + ".zip");

                // Removes any leftover archive of the same name before downloading.
                if (File.Exists(download))
                    File.Delete(download);

                client.DownloadFile(url, download);

                String outdir = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), latest.ToString());

                try
                {
                    using (ZipFile zip = ZipFile.Read(download))
                        zip.ExtractAll(outdir, ExtractExistingFileAction.OverwriteSilently);
                }
                catch
                {
                    // Removes partly extracted output if reading or extracting the archive fails.
                    Directory.Delete(outdir, true);
                }
                finally
                {
                    // The downloaded archive is deleted whether or not extraction succeeded.
                    File.Delete(download);
                }
            }
            catch (UnauthorizedAccessException)
            {
                //No error handling...
            }
            catch (Exception)
            {
            }
        }
    }
}
