namespace Wellara.FeedViewer.Preferences
{
    partial class Help
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabsHelp = new System.Windows.Forms.TabControl();
            this.tabAbout = new System.Windows.Forms.TabPage();
            this.labelAuthor = new System.Windows.Forms.Label();
            this.labelAuthorName = new System.Windows.Forms.Label();
            this.pictureAboutLogo = new System.Windows.Forms.PictureBox();
            this.labelAppVersion = new System.Windows.Forms.Label();
            this.linkOpenSource = new System.Windows.Forms.LinkLabel();
            this.linkHomepage = new System.Windows.Forms.LinkLabel();
            this.linkSendFeedback = new System.Windows.Forms.LinkLabel();
            this.groupSettings = new System.Windows.Forms.GroupBox();
            this.labelSettingsXmlLocation = new System.Windows.Forms.Label();
            this.tabWeb = new System.Windows.Forms.TabPage();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.tabsHelp.SuspendLayout();
            this.tabAbout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureAboutLogo)).BeginInit();
            this.groupSettings.SuspendLayout();
            this.tabWeb.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabsHelp
            // 
            this.tabsHelp.Controls.Add(this.tabAbout);
            this.tabsHelp.Controls.Add(this.tabWeb);
            this.tabsHelp.Location = new System.Drawing.Point(2, 4);
            this.tabsHelp.Name = "tabsHelp";
            this.tabsHelp.SelectedIndex = 0;
            this.tabsHelp.Size = new System.Drawing.Size(504, 223);
            this.tabsHelp.TabIndex = 1;
            this.tabsHelp.SelectedIndexChanged += new System.EventHandler(this.tabsHelp_SelectedIndexChanged);
            // 
            // tabAbout
            // 
            this.tabAbout.Controls.Add(this.labelAuthorName);
            this.tabAbout.Controls.Add(this.labelAuthor);
            this.tabAbout.Controls.Add(this.pictureAboutLogo);
            this.tabAbout.Controls.Add(this.labelAppVersion);
            this.tabAbout.Controls.Add(this.linkOpenSource);
            this.tabAbout.Controls.Add(this.linkHomepage);
            this.tabAbout.Controls.Add(this.linkSendFeedback);
            this.tabAbout.Controls.Add(this.groupSettings);
            this.tabAbout.Location = new System.Drawing.Point(4, 22);
            this.tabAbout.Name = "tabAbout";
            this.tabAbout.Padding = new System.Windows.Forms.Padding(3);
            this.tabAbout.Size = new System.Drawing.Size(496, 197);
            this.tabAbout.TabIndex = 0;
            this.tabAbout.Text = "About";
            this.tabAbout.UseVisualStyleBackColor = true;
            // 
            // labelAuthor
            // 
            this.labelAuthor.AutoSize = true;
            this.labelAuthor.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelAuthor.Location = new System.Drawing.Point(10, 175);
            this.labelAuthor.Name = "labelAuthor";
            this.labelAuthor.Size = new System.Drawing.Size(40, 13);
            this.labelAuthor.TabIndex = 9;
            this.labelAuthor.Text = "author:";
            // 
            // labelAuthorName
            // 
            this.labelAuthorName.AutoSize = true;
            this.labelAuthorName.Location = new System.Drawing.Point(47, 175);
            this.labelAuthorName.Name = "labelAuthorName";
            this.labelAuthorName.Size = new System.Drawing.Size(82, 13);
            this.labelAuthorName.TabIndex = 11;
            this.labelAuthorName.Text = "Jan Novák";
            // 
            // pictureAboutLogo
            // 
            this.pictureAboutLogo.Image = Properties.Resources.logo;
            this.pictureAboutLogo.Location = new System.Drawing.Point(190, 10);
            this.pictureAboutLogo.Name = "pictureAboutLogo";
            this.pictureAboutLogo.Size = new System.Drawing.Size(117, 15);
            this.pictureAboutLogo.TabIndex = 12;
            this.pictureAboutLogo.TabStop = false;
            // 
            // labelAppVersion
            // 
            this.labelAppVersion.AutoSize = true;
            this.labelAppVersion.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelAppVersion.Location = new System.Drawing.Point(192, 36);
            this.labelAppVersion.Name = "labelAppVersion";
            this.labelAppVersion.Size = new System.Drawing.Size(41, 13);
            this.labelAppVersion.TabIndex = 4;
            this.labelAppVersion.Text = "version";
            // 
            // linkOpenSource
            // 
            this.linkOpenSource.AutoSize = true;
            this.linkOpenSource.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkOpenSource.LinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkOpenSource.Location = new System.Drawing.Point(210, 53);
            this.linkOpenSource.Name = "linkOpenSource";
            this.linkOpenSource.Size = new System.Drawing.Size(70, 13);
            this.linkOpenSource.TabIndex = 0;
            this.linkOpenSource.TabStop = true;
            this.linkOpenSource.Text = "Open Source";
            this.linkOpenSource.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkOpenSource.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOpenSource_LinkClicked);
            // 
            // linkHomepage
            // 
            this.linkHomepage.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkHomepage.AutoSize = true;
            this.linkHomepage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkHomepage.LinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkHomepage.Location = new System.Drawing.Point(169, 175);
            this.linkHomepage.Name = "linkHomepage";
            this.linkHomepage.Size = new System.Drawing.Size(153, 13);
            this.linkHomepage.TabIndex = 1;
            this.linkHomepage.TabStop = true;
            this.linkHomepage.Text = "http://feedviewer.example/";
            this.linkHomepage.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkHomepage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkHomepage_LinkClicked);
            // 
            // linkSendFeedback
            // 
            this.linkSendFeedback.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkSendFeedback.AutoSize = true;
            this.linkSendFeedback.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkSendFeedback.LinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkSendFeedback.Location = new System.Drawing.Point(401, 175);
            this.linkSendFeedback.Name = "linkSendFeedback";
            this.linkSendFeedback.Size = new System.Drawing.Size(78, 13);
            this.linkSendFeedback.TabIndex = 7;
            this.linkSendFeedback.TabStop = true;
            this.linkSendFeedback.Text = "send feedback";
            this.linkSendFeedback.VisitedLinkColor = System.Drawing.Color.FromArgb(0, 51, 102);
            this.linkSendFeedback.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSendFeedback_LinkClicked);
            // 
            // groupSettings
            // 
            this.groupSettings.Controls.Add(this.labelSettingsXmlLocation);
            this.groupSettings.Location = new System.Drawing.Point(6, 103);
            this.groupSettings.Name = "groupSettings";
            this.groupSettings.Size = new System.Drawing.Size(484, 38);
            this.groupSettings.TabIndex = 5;
            this.groupSettings.TabStop = false;
            this.groupSettings.Text = "Settings file";
            // 
            // labelSettingsXmlLocation
            // 
            this.labelSettingsXmlLocation.AutoSize = true;
            this.labelSettingsXmlLocation.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelSettingsXmlLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.labelSettingsXmlLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelSettingsXmlLocation.Location = new System.Drawing.Point(6, 16);
            this.labelSettingsXmlLocation.Name = "labelSettingsXmlLocation";
            this.labelSettingsXmlLocation.Size = new System.Drawing.Size(91, 13);
            this.labelSettingsXmlLocation.TabIndex = 0;
            this.labelSettingsXmlLocation.Text = "unknown location";
            this.labelSettingsXmlLocation.Click += new System.EventHandler(this.settingsXmlLocation_Click);
            // 
            // tabWeb
            // 
            this.tabWeb.Controls.Add(this.webBrowser);
            this.tabWeb.Location = new System.Drawing.Point(4, 22);
            this.tabWeb.Name = "tabWeb";
            this.tabWeb.Size = new System.Drawing.Size(496, 197);
            this.tabWeb.TabIndex = 2;
            this.tabWeb.Text = "Help";
            this.tabWeb.UseVisualStyleBackColor = true;
            // 
            // webBrowser
            // 
            this.webBrowser.AllowWebBrowserDrop = false;
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(496, 197);
            this.webBrowser.TabIndex = 0;
            // 
            // Help
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabsHelp);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "Help";
            this.tabsHelp.ResumeLayout(false);
            this.tabAbout.ResumeLayout(false);
            this.tabAbout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureAboutLogo)).EndInit();
            this.groupSettings.ResumeLayout(false);
            this.groupSettings.PerformLayout();
            this.tabWeb.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabsHelp;
        private System.Windows.Forms.TabPage tabAbout;
        private System.Windows.Forms.PictureBox pictureAboutLogo;
        private System.Windows.Forms.Label labelAppVersion;
        private System.Windows.Forms.Label labelAuthor;
        private System.Windows.Forms.LinkLabel linkOpenSource;
        private System.Windows.Forms.LinkLabel linkHomepage;
        private System.Windows.Forms.LinkLabel linkSendFeedback;
        private System.Windows.Forms.GroupBox groupSettings;
        private System.Windows.Forms.Label labelSettingsXmlLocation;
        private System.Windows.Forms.TabPage tabWeb;
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.Label labelAuthorName;
    }
}
