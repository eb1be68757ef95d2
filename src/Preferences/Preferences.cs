/*
 * Builds a borderless settings window in which five pane controls share one area below a tab bar,
 * and only one pane is visible at a time. The bar's SelectionChanged event drives bar_Click, which
 * hides every pane and then shows the one that matches the chosen tab. The constructor builds the
 * controls, localizes the title, gives each pane the main window through SetPointers, and opens on
 * the feeds pane. On closing, each pane gets a chance to react before Settings is saved. The sync
 * pane can ask the feeds pane to reload its list, and the skin pane's ReskinRequired event is
 * passed through to outside subscribers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Wellara.FeedViewer.Main;
using Wellara.FeedViewer.Properties;

namespace Wellara.FeedViewer.Preferences
{
    internal sealed class Preferences : BorderedAero
    {
        private IContainer components;
        private Button buttonOK;

        private Feeds feed;
        private Skin skin;
        private Sync sync;
        private Options options;
        private Help help;
        private Bar bar;

        private Main.Main main;

        /// <summary>
        /// Holds the panes in the order feed, skin, sync, options, help, so the constructor can
        /// give each one the main window and hide it.
        /// </summary>
        private readonly PreferencesControl[] controls;

        private void LocalizeComponent ()
        {
            // Only a Czech current region changes the title. Any other region keeps the
            // "Preferences" text set by InitializeComponent, which must run first or it would
            // overwrite this.
            if (System.Globalization.RegionInfo.CurrentRegion.ThreeLetterISORegionName == "CZE")
            {
                SuspendLayout ();

                Text = "Nastavení";

                ResumeLayout (false);
            }
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose ();
            }

            base.Dispose (disposing);
        }

        /// <summary>
        /// Every pane sits at (0, 43) with size 508x230, directly under the 43-pixel bar, so the
        /// panes overlap and visibility alone decides which one shows. The OK button sits below
        /// them at y 274.
        /// </summary>
        private void InitializeComponent ()
		{
            buttonOK = new Button ();
            bar = new Bar ();
            feed = new Feeds ();
            help = new Help ();
            options = new Options ();
            sync = new Sync ();
            skin = new Skin ();
            SuspendLayout ();

            // 
            // button_OK
            // 
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.ImeMode = ImeMode.NoControl;
            buttonOK.Location = new Point (421, 274);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size (75, 23);
            buttonOK.TabIndex = 6;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            // Closing the form here goes through Options_FormClosing, so OK also saves the
            // settings.
            buttonOK.Click += buttonOK_Click;
            // 
            // bar
            // 
            bar.Location = new Point (0, 0);
            bar.Name = "bar";
            bar.Size = new Size (508, 43);
            bar.TabIndex = 13;
            // Tab changes arrive as a Bar.Tabs value, which bar_Click uses to pick the pane.
            bar.SelectionChanged += bar_Click;
            // 
            // feeds
            // 
            feed.Location = new Point (0, 43);
            feed.Name = "feed";
            feed.Size = new Size (508, 230);
            feed.TabIndex = 8;
            // Raised on the import thread, so the download runs off the UI thread.
            feed.FeedsDownloadRequest += (sender, e) => Kernel.Instance.InitializeFeeds ();
            // 
            // help
            // 
            help.Location = new Point (0, 43);
            help.Name = "help";
            help.Size = new Size (508, 230);
            help.TabIndex = 12;
            // 
            // options
            // 
            options.Location = new Point (0, 43);
            options.Name = "options";
            options.Size = new Size (508, 230);
            options.TabIndex = 11;
            // 
            // sync
            // 
            sync.Location = new Point (0, 43);
            sync.Name = "sync";
            sync.Size = new Size (508, 230);
            sync.TabIndex = 10;
            // Lets the sync pane refresh the feeds pane without holding a reference to it.
            sync.UpdateFeedList += Sync_UpdateFeedList;
            // 
            // skin
            // 
            skin.Location = new Point (0, 43);
            skin.Name = "skin";
            skin.Size = new Size (508, 230);
            skin.TabIndex = 9;
            // 
            // Preferences
            // 
            AccessibleRole = AccessibleRole.Window;
            AutoScaleDimensions = new SizeF (6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size (508, 305);
            Controls.Add (bar);
            Controls.Add (feed);
            Controls.Add (buttonOK);
            Controls.Add (help);
            Controls.Add (options);
            Controls.Add (sync);
            Controls.Add (skin);
            FormBorderStyle = FormBorderStyle.None;
            Icon = Resources.Icon;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Preferences";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Preferences";
            FormClosing += Options_FormClosing;
            ResumeLayout (false);
        }

        /// <summary>
        /// Handlers are attached straight to the skin pane's event, so skin must already exist.
        /// InitializeComponent creates it in the constructor.
        /// </summary>
        internal event EventHandler ReskinRequired
        {
            add { skin.ReskinRequired += value; }
            remove { skin.ReskinRequired -= value; }
        }

        public Preferences (Main.Main main)
        {
            InitializeComponent ();
            LocalizeComponent ();

            this.main = main;

            // The panes are hidden inside one layout suspension, and then the feeds pane is shown
            // as the starting page.
            SuspendLayout ();

            controls = new PreferencesControl[] {feed,skin,sync,options,help};
            foreach (PreferencesControl control in controls)
            {
                control.SetPointers (main);
                control.Visible = false;
            }

            feed.Visible = true;
            ResumeLayout (false);
        }

        /// <summary>
        /// Switches to the feeds tab first, so the pane that receives the URL is the visible one.
        /// </summary>
        internal void addFeedUrlAutomatically (string url)
        {
            bar_Click (Bar.Tabs.Feed);
            feed.addFeedUrlAutomatically (url);
        }


        private void exitButon_Click (object sender, EventArgs e)
        {
            Application.Exit ();
        }

        
        private void Options_FormClosing (object sender, FormClosingEventArgs e)
        {
            // Each pane receives the same sender and closing arguments. Settings are saved only
            // after every pane has run its closing step, so values the panes write at that point
            // are included in the save.
            foreach (PreferencesControl control in new PreferencesControl[] {feed,skin,sync,options,help})
                control.OnControlClosing (sender, e);

            Settings.Instance.Save ();
        }

        /// <summary>
        /// Hides all five panes and then shows one. A tab value not listed in the switch leaves
        /// every pane hidden. The History tab shows the skin pane.
        /// </summary>
        private void bar_Click (Bar.Tabs selectedTab)
        {
            SuspendLayout ();
                
            feed.Visible = false;
            skin.Visible = false;
            sync.Visible = false;
            options.Visible = false;
            help.Visible = false;
               
            switch (selectedTab)
            {
                case Bar.Tabs.Feed:
                    feed.Visible = true;
                    break;
                case Bar.Tabs.History:
                    skin.Visible = true;
                    break;
                case Bar.Tabs.Sync:
                    sync.Visible = true;
                    break;
                case Bar.Tabs.Options:
                    options.Visible = true;
                    break;
                case Bar.Tabs.Help:
                    help.Visible = true;
                    break;
            }

            ResumeLayout ();
        }

        private void buttonOK_Click (object sender, EventArgs e)
        {
            Close ();
        }

        /// <summary>
        /// Rebuilds the feeds pane's list when the sync pane raises UpdateFeedList.
        /// </summary>
        private void Sync_UpdateFeedList (object sender, EventArgs e)
        {
            feed.InitializeFeedList ();
        }
    }
}
