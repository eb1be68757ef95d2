/*
 * Fills the About and Help tabs of the preferences pane with the assembly version, the settings
 * file path wrapped to fit, and link handlers that open pages through the kernel. On a Czech
 * region the fixed English captions are replaced before the dynamic texts are set. The embedded
 * browser loads the help page lazily, the first time its tab is selected.
 */
using System;
using System.Windows.Forms;
using Wellara.FeedViewer.Main;

namespace Wellara.FeedViewer.Preferences
{
    internal sealed partial class Help : PreferencesControl
    {
        public Help()
        {
            InitializeComponent();
            LocalizeComponent();
            #region // verze programu
            {
                // A localized prefix from Misc.Text followed by the executing assembly's version.
                labelAppVersion.Text = Misc.Text(57) + " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
            #endregion // verze programu
            #region // cesta k settings.xml
            {
                // Returns early under DesignMode, leaving the placeholder text in the label.
                if (DesignMode) return;

                // c is always the last separator, because a separator found from index 80 onward
                // can never come after it. The path therefore wraps before its final segment.
                if (Settings.SettingsFile.Length > 80)
                {
                    // A 100-character path whose last separator is at index 90 shows its first 91
                    // characters, a line break, then the last 9. With no separator at all, c is -1
                    // and the first line is empty.
                    int c = Math.Max(Settings.SettingsFile.LastIndexOf(System.IO.Path.DirectorySeparatorChar), Settings.SettingsFile.IndexOf(System.IO.Path.DirectorySeparatorChar, 80));
                    this.labelSettingsXmlLocation.Text = Settings.SettingsFile.Substring(0, c + 1) + "\n" + Settings.SettingsFile.Substring(c + 1, Settings.SettingsFile.Length - c - 1);
                    // The group grows by 17 pixels to make room for the second line.
                    groupSettings.Height = groupSettings.Height + 17;
                }
                else
                {
                    this.labelSettingsXmlLocation.Text = Settings.SettingsFile;
                }
            }
            #endregion // cesta k settings.xml
        }

        private void settingsXmlLocation_Click(object sender, EventArgs e)
        {
            // Runs on the thread pool, so the click handler returns without waiting for the
            // browser to open.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(settingsXmlLocation_Click));
        }

        private void settingsXmlLocation_Click(object state)
        {
            Kernel.Instance.OpenBrowserTab(Settings.SettingsFile);
        }

        private void linkSendFeedback_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            new Feedback().Show();
        }

        private void linkHomepage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Kernel.Instance.OpenBrowserTab("http://feedviewer.example/");
        }

        private void linkOpenSource_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Kernel.Instance.OpenBrowserTab("http://feedviewer.codeplex.com");
        }

        private void tabsHelp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabsHelp.SelectedTab == tabWeb)
            {
                // Loads only on the first selection, since Url is set after navigation. When the
                // browser is offline nothing loads, and a later selection tries again.
                if (webBrowser.Url == null && !webBrowser.IsOffline)
                {
                    webBrowser.Navigate("http://feedviewer.example/help/");
                }
            }
        }

        private void pictureBoxDonate_Click(object sender, EventArgs e)
        {
            Kernel.Instance.OpenBrowserTab("https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=PAYPAL_BUTTON_ID&lc=CZ&item_name=Feed%20Viewer&currency_code=CZK&bn=PP%2dDonationsBF%3abtn_donate_SM%2egif%3aNonHosted");
        }

        private void LocalizeComponent()
        {
            // Only the Czech region gets translated captions; other regions keep the designer's
            // English. Layout is suspended so the label changes are laid out once.
            if (System.Globalization.RegionInfo.CurrentRegion.ThreeLetterISORegionName == "CZE")
            {
                this.SuspendLayout();
                this.linkSendFeedback.Text = "zaslat názor";
                this.groupSettings.Text = "Soubor s nastavením";
                this.tabAbout.Text = "O aplikaci";
                this.tabWeb.Text = "Nápověda";
                this.labelAuthor.Text = "Autor:";
                this.ResumeLayout(false);
            }

        }
    }
}
