/*
 * Drives the update check and the Help window through their settings and controls, and checks what
 * reaches the web server, the browser log or the disk. The update check runs three times, once
 * under each update mode. TestHost.Reset between the runs gives each one fresh singletons and,
 * because the settings file is deleted, default settings. Handlers on non-public controls are
 * called through reflection. Proxies are swapped out and always restored in finally blocks, so
 * later tests reach the web server again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Wellara.FeedViewer.Preferences;
using Help = Wellara.FeedViewer.Preferences.Help;
using Xunit;

namespace Wellara.FeedViewer.Tests
{
    public class UpdateTests
    {
        // A proxy that never answers: Pending() tells whether anything was asked.
        internal static TcpListener SilentProxy()
        {
            // Port 0 lets the system pick a free loopback port.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // The default proxy is process-wide, so any request that uses it queues a connection
            // here, and Pending() then turns true without anything being answered.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);
            return proxy;
        }

        static void Raise(Control control, string handler, EventArgs e)
        {
            // Looks the handler up by its name and the exact runtime type of e, so an args object
            // of a derived type won't match a handler that declares the base type. GetMethod then
            // returns null and Invoke throws.
            control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        [Fact]
        public void NotifyAnnouncesAutoUnpacksBesideTheProgramNoAsksNothing()
        {
            TestHost.Reset();
            TestHost.WebStandIn();
            string announced = null;
            Settings.Instance.UpdateMode = Settings.UpdateOptions.Notify;
            Update.Instance.NewVersionAvailable += v => announced = v;
            Update.Instance.CheckForUpdate();
            // In Notify mode the check only raises NewVersionAvailable with the version the server
            // offers.
            Assert.Equal("1.2.0.0", announced);

            // The settings file is gone, so UpdateMode is back at its default, which the test
            // expects to download the update, unpack it into a folder named after the version
            // beside the executable, and delete the zip.
            TestHost.Reset();
            var unpacked = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "1.2.0.0");
            try
            {
                Update.Instance.CheckForUpdate();
                Assert.Equal("Feed Viewer 1.2.0.0\n", File.ReadAllText(Path.Combine(unpacked, "readme.txt")));
                Assert.False(File.Exists(unpacked + ".zip"));
            }
            finally
            {
                // Removes the unpacked folder so that a later run starts without it.
                if (Directory.Exists(unpacked))
                    Directory.Delete(unpacked, true);
            }

            TestHost.Reset();
            Settings.Instance.UpdateMode = Settings.UpdateOptions.No;
            var proxy = SilentProxy();
            try
            {
                Update.Instance.CheckForUpdate();
                // In No mode, no connection reaches the proxy at all.
                Assert.False(proxy.Pending());
            }
            finally
            {
                proxy.Stop();
                TestHost.WebStandIn();
            }
        }

        [Fact]
        public void HelpSendsEscapedFeedbackAndClosesTheWindow()
        {
            TestHost.Reset();
            TestHost.WebStandIn();
            // The Help window is built but never shown. Find searches nested controls too.
            var link = (LinkLabel)new Help().Controls.Find("linkSendFeedback", true)[0];
            Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
            // The click opens a Feedback window, which is taken from the open forms.
            var feedback = Application.OpenForms.OfType<Feedback>().Single();
            feedback.Controls["feedbackEmail"].Text = "me@example.cz";
            feedback.Controls["feedbackText"].Text = "Hi <all> & \"you\" \u00fc\u20ac";
            ((Button)feedback.Controls["feedbackButton"]).PerformClick();
            Assert.True(feedback.IsDisposed);
            // The server writes the posted feedback to feedback.log. The text is escaped in the
            // style of JavaScript's escape: space is %20, < is %3C, & is %26, " is %22, ü is %FC,
            // and € becomes %u20AC because it lies above 0xFF.
            Assert.Contains("email=\"me@example.cz\">Hi%20%3Call%3E%20%26%20%22you%22%20%FC%u20AC</feedback>", File.ReadAllText(Path.Combine(TestHost.Scratch, "feedback.log")));
        }

        [Fact]
        public void HelpLinksReachTheBrowser()
        {
            TestHost.Reset();
            var help = new Help();
            var log = Environment.GetEnvironmentVariable("BROWSER_LOG");
            var link = (LinkLabel)help.Controls.Find("linkHomepage", true)[0];
            Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
            Raise(help.Controls.Find("labelSettingsXmlLocation", true)[0], "OnClick", EventArgs.Empty);
            // The browser command on PATH appends each URL or path it receives to BROWSER_LOG, so
            // the test polls until the settings path appears.
            TestHost.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Contains(Settings.SettingsFile));
            Assert.Contains("http://feedviewer.example/", File.ReadAllLines(log));

            // A settings path over 80 characters wraps before the file name.
            var dir = Path.Combine(TestHost.Scratch, new string('d', 80));
            // Help reads the settings path when it is built. Moving XDG_DATA_HOME to a folder
            // whose name alone is 80 characters makes the path longer than 80, so a line break is
            // put before settings.xml.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            try
            {
                var text = new Help().Controls.Find("labelSettingsXmlLocation", true)[0].Text;
                Assert.Equal(Path.Combine(dir, "Feed Viewer") + Path.DirectorySeparatorChar + "\nsettings.xml", text);
            }
            finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestHost.Scratch); }
        }
    }
}
