using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wellara.FeedViewer.Tests
{
    /// <summary>
    /// What every test shares: a scratch settings folder, FEEDVIEWER_PING at loopback, the web
    /// stand-in (stubs/web/server.py) as the proxy, fresh singletons, and a wait that pumps the UI.
    /// </summary>
    static class TestHost
    {
        internal static readonly string Root = FindRoot();
        internal static readonly string Scratch = Path.Combine(Path.GetTempPath(), "feedviewer-tests-" + Process.GetCurrentProcess().Id);
        internal static readonly string BrowserLog = Path.Combine(Scratch, "browser.log");
        static Process web;
        static int webPort;

        static TestHost()
        {
            Directory.CreateDirectory(Scratch);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Scratch);
            Environment.SetEnvironmentVariable("FEEDVIEWER_PING", "127.0.0.1");
            Environment.SetEnvironmentVariable("FEEDS_STORE", Path.Combine(Scratch, "feeds-store.xml"));
            Environment.SetEnvironmentVariable("BROWSER_LOG", BrowserLog);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        static string FindRoot()
        {
            foreach (var metadata in typeof(TestHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
                if (metadata.Key == "Root")
                    return Path.GetFullPath(metadata.Value);
            throw new InvalidOperationException("no Root metadata");
        }

        /// <summary>
        /// Forgets every singleton, the Windows feed list's store and (unless told otherwise) the
        /// settings file, so the next call builds the program's state anew.
        /// </summary>
        internal static void Reset(bool deleteSettings = true)
        {
            // The Windows feed list of an earlier test keeps watching the store: it stops passing
            // its events on to the singletons of the next.
            var windows = (WindowsPlatform)typeof(WindowsPlatform).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (windows != null)
                windows.Listening(false);
            if (deleteSettings && File.Exists(Settings.SettingsFile))
                File.Delete(Settings.SettingsFile);
            File.Delete(Environment.GetEnvironmentVariable("FEEDS_STORE"));
            foreach (var type in typeof(Kernel).Assembly.GetTypes())
            {
                var field = type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
                if (field != null && field.FieldType == type)
                    field.SetValue(null, null);
            }
        }

        /// <summary>
        /// Starts the web stand-in once, on a free port of its own, and makes it the proxy of
        /// every web request of this process. Returns its port.
        /// </summary>
        internal static int WebStandIn()
        {
            if (web == null)
            {
                webPort = FreePort();
                web = Process.Start(new ProcessStartInfo("timeout", string.Format("1800 python3 \"{0}\" {1}", Path.Combine(Root, "stubs", "web", "server.py"), webPort))
                {
                    UseShellExecute = false,
                    EnvironmentVariables = { { "FEEDBACK_LOG", Path.Combine(Scratch, "feedback.log") } }
                });
                WaitFor(() => { try { using (new TcpClient("127.0.0.1", webPort)) return true; } catch (SocketException) { return false; } });
            }
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", webPort);
            return webPort;
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves the given text at http://127.0.0.1:port/&lt;name&gt; for each (name, content)
        /// pair until the process ends. Returns the base address, ending in a slash.
        /// </summary>
        internal static string Serve(params string[] nameContentPairs)
        {
            var port = FreePort();
            var prefix = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var name = context.Request.Url.AbsolutePath.TrimStart('/');
                    var index = Array.IndexOf(nameContentPairs, name);
                    var body = Encoding.UTF8.GetBytes(index >= 0 && index % 2 == 0 ? nameContentPairs[index + 1] : "");
                    context.Response.StatusCode = index >= 0 && index % 2 == 0 ? 200 : 404;
                    context.Response.ContentType = name.EndsWith(".html") ? "text/html" : "text/xml";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return prefix;
        }

        /// <summary>
        /// Pumps the UI message queue until the condition holds; fails after the timeout.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, int timeoutSeconds = 30)
        {
            var end = DateTime.Now.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not met in " + timeoutSeconds + " s");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// An RSS 2.0 document with one item per title, each linked to base + title.
        /// </summary>
        internal static string Rss(string channel, string link, params string[] titles)
        {
            var items = new StringBuilder();
            foreach (var title in titles)
                items.AppendFormat("<item><title>{0}</title><link>{1}{0}</link><description>{0} text</description><pubDate>{2:r}</pubDate></item>", title, link, DateTime.UtcNow);
            return string.Format("<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>{0}</title><link>{1}</link><description>{0}</description>{2}</channel></rss>", channel, link, items);
        }
    }
}
