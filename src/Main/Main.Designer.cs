using System;
using System.Drawing;
using System.Windows.Forms;

using Wellara.FeedViewer.Preferences;
using Wellara.FeedViewer.Properties;
using Wellara.FeedViewer.Sync;

namespace Wellara.FeedViewer.Main
{
    public sealed partial class Main
    {
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tray = new System.Windows.Forms.NotifyIcon(this.components);
            this.timerToHideTray = new System.Windows.Forms.Timer(this.components);
            this.display = new Wellara.FeedViewer.Main.Display();
            this.SuspendLayout();
            // 
            // tray
            // 
            this.tray.Icon = Wellara.FeedViewer.Properties.Resources.tray;
            this.tray.BalloonTipClicked += new System.EventHandler(this.tray_BalloonTipClicked);
            this.tray.BalloonTipClosed += new System.EventHandler(this.tray_BalloonTipClosed);
            this.tray.DoubleClick += new System.EventHandler(this.tray_DoubleClick);
            this.tray.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tray_MouseClick);
            // 
            // timerToHideTray
            // 
            this.timerToHideTray.Interval = 5000;
            this.timerToHideTray.Tick += new System.EventHandler(this.timerToHideTray_Tick);
            // 
            // display
            // 
            this.display.BackColor = System.Drawing.Color.Transparent;
            this.display.Location = new System.Drawing.Point(4, 4);
            this.display.Margin = new System.Windows.Forms.Padding(0);
            this.display.Name = "display";
            this.display.Size = new System.Drawing.Size(119, 152);
            this.display.TabIndex = 35;
            // 
            // Main
            // 
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Application;
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.Color.Pink;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(126, 159);
            this.ControlBox = false;
            this.Controls.Add(this.display);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Main";
            this.Opacity = 0D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Feed Viewer";
            this.TransparencyKey = System.Drawing.Color.Pink;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.Load += new System.EventHandler(this.Main_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Main_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Main_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.Main_DragOver);
            this.DragLeave += new System.EventHandler(this.Main_DragLeave);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Main_HelpRequested);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Main_KeyUp);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.NotifyIcon tray;
        private System.Windows.Forms.Timer timerToHideTray;
        private Display display;

        #endregion

        public Main()
        {
            InitializeComponent();

            if (!this.DesignMode)
            {
                Kernel.Instance.DownloadStatusChanged += Kernel_DownloadStatusChanged;
                Kernel.Instance.Offline += this.Kernel_Offline;
                Kernel.Instance.NoFeeds += this.Kernel_NoFeeds;

                Inbox.Instance.CountChanged += Inbox_CountChanged;

                display.HeadlineViewChanged += display_HeadlineViewChanged;

                Wellara.FeedViewer.Update.Instance.NewVersionAvailable +=update_NewVersionAvailable;

                Client.Instance.Warning += Notify;
                Client.Instance.Notify += Notify;
                Client.Instance.HeadlinesUploaded += Instance_HeadlinesUploaded;

                GoogleReader.Instance.ErrorOccured += GoogleReader_ErrorOccured;
                GoogleReader.Instance.ErrorSignIn += GoogleReader_ErrorSignIn;

                Settings.Instance.Error += Notify;

                Downloader.Instance.Warning += Notify;

                InitializeSkin();

                MenuItem menuItemShow = new MenuItem();
                menuItemShow.Index = 0;
                menuItemShow.Text = Misc.Text(10);
                menuItemShow.DefaultItem = true;
                menuItemShow.Click += new System.EventHandler(this.menuItemShow_Click);

                MenuItem menuItemOptions = new MenuItem();
                menuItemOptions.Index = 0;
                menuItemOptions.Text = Misc.Text(11);
                menuItemOptions.Click += new System.EventHandler(this.menuItemOptions_Click);

                MenuItem menuItemExit = new MenuItem();
                menuItemExit.Index = 0;
                menuItemExit.Text = Misc.Text(12);
                menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);

                MenuItem menuItemHide = new MenuItem();
                menuItemHide.Checked = true;
                menuItemHide.Index = 0;
                menuItemHide.Text = Misc.Text(13);
                menuItemHide.Click += new System.EventHandler(this.menuItemHide_Click);

                MenuItem menuItemMinimalize = new MenuItem();
                menuItemMinimalize.Index = 0;
                menuItemMinimalize.Text = Misc.Text(47);
                menuItemMinimalize.Click += new System.EventHandler(this.menuItemMinimalize_Click);

                MenuItem menuItemReset = new MenuItem();
                menuItemReset.Index = 0;
                menuItemReset.Text = Misc.Text(7);
                menuItemReset.Click += new System.EventHandler(this.menuItemReset_Click);

                ContextMenu contextMenu = new ContextMenu();
                contextMenu.MenuItems.AddRange(new MenuItem[] {
                menuItemShow,
                menuItemHide,
                menuItemReset,
                menuItemOptions,
                menuItemMinimalize,
                menuItemExit});

                tray.ContextMenu = contextMenu;
            }
            else
            {
                this.BackgroundImage = Resources.background;
            }
        }

        private void Notify(NotifyLevel level, string caption, string message)
        {
            switch (level)
            {
                case NotifyLevel.Notify:
                    Notify(caption, message);
                    break;
                case NotifyLevel.Warning:
                    Warning(caption, message);
                    break;
                case NotifyLevel.Error:
                    Error(caption, message);
                    break;
            }
        }

        private void InitializeSkin()
        {
            BackgroundImage = Settings.Instance.Background;
            display.Symbol = Settings.Instance.Symbol;
            display.TextColor = Settings.Instance.TextColour;
            display.LineColor = Settings.Instance.LineColor;
            display.Border = Settings.Instance.Margin;

            if (Settings.Instance.WindowPosition != null)
            {
                StartPosition = FormStartPosition.Manual;
                this.Left = Settings.Instance.WindowPosition.Value.X;
                this.Top = Settings.Instance.WindowPosition.Value.Y;
            }
        }

        private void Main_Load(object sender, System.EventArgs e)
        {
            if (Settings.Instance.ShowTrayIcon)
            {
                tray.Visible = true;
            }
            if (Settings.Instance.HideOnStart)
            {
                Minimize();
            }

            tray.Text = "Feed Viewer (0)";
            this.Text = "Feed Viewer (0)";
            Kernel.Instance.StartUpSequence(null);

            if (Args != null)
            {
                ProcessParameters(null, Args);
                Args = null;
            }
            if(Environment.OSVersion.Version > new Version(6,1))
                this.Width = 126;

            menu = new Menu(this, this.Left + this.Width, this.Top);
            menu.FormClosed += new FormClosedEventHandler(menuItemExit_Click);
            menu.Options += () => ShowPreferences();
            menu.Minimalize += () => Minimize();
        }

        public void ProcessParameters(object sender, string[] args)
        {
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].StartsWith("feed://"))
                    {
                        args[i] = "http://" + args[i].Substring(7, args[i].Length - 7);
                    }
                    if (args[i].StartsWith("http://"))
                    {
                        SetFocus();
                        ShowPreferences();
                        preferences.addFeedUrlAutomatically(args[i]);
                        return;
                    }
                }
            }
        }

        private void menuItemShow_Click(object sender, System.EventArgs e)
        {
            SetFocus();
        }

        private void menuItemOptions_Click(object sender, System.EventArgs e)
        {
            ShowPreferences();
        }

        private void menuItemExit_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void menuItemHide_Click(object sender, System.EventArgs e)
        {
            Settings.Instance.ShowTrayIcon = false;
            TrayHide();
        }

        private void menuItemMinimalize_Click(object sender, System.EventArgs e)
        {
            Minimize();
        }

        private void menuItemReset_Click(object sender, System.EventArgs e)
        {
            Top   = 20;
            Left  = 20;
            menu.Main_Moved(sender, e);
        }

        private void tray_DoubleClick(object sender, System.EventArgs e)
        {
            SetFocus();
        }

        private void tray_MouseClick(object sender, MouseEventArgs e)
        {
            SetFocus();
        }

        void Kernel_Offline()
        {
            if (Inbox.Instance.Count == 0)
                display.ChangeMode(Display.MainMode.Offline);
        }

        void Kernel_NoFeeds()
        {
            display.ChangeMode(Display.MainMode.NoFeeds);
        }

        void update_NewVersionAvailable(string version)
        {
            if (!Misc.ThrowWhenExecuteOnForeground(this, update_NewVersionAvailable, version))
                return;
            tray.ShowBalloonTip(1, Misc.Text(19) + " - " + version, Misc.Text(20), ToolTipIcon.Info);
            tray.Tag = trayIconInformation.newVersionInfo;
        }

        private enum trayIconInformation { newsCount, newVersionInfo, error, info, synchronizationSuccess };

        internal void TrayHide()
        {
            tray.Visible = false;
        }

        internal void TrayShow()
        {
            tray.Visible = true;
        }

        internal void Error(string text)
        {
            try
            {
                tray.Tag = trayIconInformation.error;
                tray.ShowBalloonTip(1, Misc.Text(0), text, ToolTipIcon.Error);
            }
            catch
            {
                MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        internal void Error(string caption, string text)
        {
            if (!Misc.ThrowWhenExecuteOnForeground(this, new System.Action<string, string>(Error), caption, text))
                return;
            tray.Visible = true;
            tray.Tag = trayIconInformation.error;
            tray.ShowBalloonTip(1, caption, text, ToolTipIcon.Error);
            timerToHideTray.Stop();
            timerToHideTray.Start();
        }

        internal void Warning(string caption, string text)
        {
            if (!Misc.ThrowWhenExecuteOnForeground(this, new System.Action<string, string>(Warning), caption, text))
                return;
            tray.Visible = true;
            tray.Tag = trayIconInformation.error;
            tray.ShowBalloonTip(1, caption, text, ToolTipIcon.Warning);
            timerToHideTray.Stop();
            timerToHideTray.Start();
        }

        internal void Notify(string caption, string text)
        {
            if (!Misc.ThrowWhenExecuteOnForeground(this, new System.Action<string, string>(Notify), caption, text))
                return;
            tray.Visible = true;
            tray.Tag = trayIconInformation.info;
            tray.ShowBalloonTip(1, caption, text, ToolTipIcon.Info);
            timerToHideTray.Stop();
            timerToHideTray.Start();
        }

        internal void Notify(string text)
        {
            Notify(string.Empty, text);
        }

        private void timerToHideTray_Tick(object sender, System.EventArgs e)
        {
            tray.Tag = null;
            tray.Visible = Settings.Instance.ShowTrayIcon;
        }

        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            MouseWheelHooker.MouseWheel -= Main_MouseWheel;
            Settings.Instance.WindowPosition = this.Location;
            Settings.Instance.Save();
        }

        int trayKnownCount = 0;

        private void TrayMeetNews()
        {
            if (!Misc.ThrowWhenExecuteOnForeground(this, TrayMeetNews))
                return;
            if (Settings.Instance.ShowNewsNotify && Inbox.Instance.Count > trayKnownCount)
            {
                string text = string.Empty;
                var trayTips = new System.Collections.SortedList();
                string feedname;
                for (int i = 0; i < Inbox.Instance.Count; i++)
                {
                    bool prior = i < Inbox.Instance.CountPrior;
                    feedname = Inbox.Instance[prior ? i : i - Inbox.Instance.CountPrior, prior].FeedName;
                    if (!trayTips.Contains(feedname))
                        trayTips.Add(feedname, "0");
                    trayTips[feedname] = int.Parse(trayTips[feedname].ToString()) + 1;
                }
                foreach (string f in trayTips.Keys)
                    text += f + " (" + trayTips[f] + ")\n";

                text = text.Substring(0, text.Length - 1);

                trayKnownCount = Inbox.Instance.Count;
                tray.ShowBalloonTip(1, "(" + Inbox.Instance.Count + ")", text, ToolTipIcon.Info);
                tray.Tag = trayIconInformation.newsCount;
            }
        }

        private void tray_BalloonTipClicked(object sender, System.EventArgs e)
        {
            if (tray.Tag != null && tray.Tag.GetType() == typeof(trayIconInformation))
            {
                if ((trayIconInformation)tray.Tag == trayIconInformation.newVersionInfo)
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Wellara.FeedViewer.Update.Instance.DownloadUpdate));
                if ((trayIconInformation)tray.Tag == trayIconInformation.newsCount)
                    SetFocus();
            }
        }

        private void tray_BalloonTipClosed(object sender, System.EventArgs e)
        {
            tray.Tag = null;
        }

        public override void SetFocus()
        {
            if (Misc.ThrowWhenExecuteOnForeground(this, SetFocus))
            {
                TopMost     = false;
                base.SetFocus();
                this.Visible = true;
                this.Activate();
                this.Select();
            }
        }

        private void UpdateHeadlinesCount()
        {
            if (Misc.ThrowWhenExecuteOnForeground(this, UpdateHeadlinesCount))
            {
                tray.Text   = "Feed Viewer (" + Inbox.Instance.Count.ToString() + ")";
                this.Text   = "Feed Viewer (" + Inbox.Instance.Count.ToString() + ")";
                if (Inbox.Instance.Count == 0 && tray.Visible && tray.Tag != null && tray.Tag is trayIconInformation && (trayIconInformation)tray.Tag == trayIconInformation.newsCount)
                {
                    tray.Visible = false;
                    tray.Visible = true;
                }
            }
        }

        internal void ShowPreferences(object sender, System.EventArgs e)
        {
            ShowPreferences();
        }

        private void ShowPreferences()
        {
            if (preferences == null || preferences.IsDisposed)
            {
                preferences = new Preferences.Preferences(this);
                preferences.ReskinRequired += new EventHandler(Preferences_ReskinRequired);
            }
            preferences.Show();
        }

        private void Main_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Kernel.Instance.OpenBrowserTab(Settings.web + "help/");
        }

        private void mainLabel_TextChanged(object sender, System.EventArgs e)
        {
            this.Invalidate(false);
        }

        private void Main_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Help || e.KeyCode == Keys.F1)
                this.OnHelpRequested(new HelpEventArgs(new Point(this.Left, this.Top)));
            else
                if (e.KeyCode == Keys.Escape && !e.Alt)
                    this.Close();
        }

        internal Reader reader
        {
            get { return display.Reader; }
        }

        void GoogleReader_ErrorOccured(object sender, EventArgs e)
        {
            Warning(Misc.Text(25), Misc.Text(69));
        }

        void GoogleReader_ErrorSignIn(object sender, EventArgs e)
        {
            Warning(Misc.Text(25), Misc.Text(72));
        }

        void Preferences_ReskinRequired(object sender, EventArgs e)
        {
            InitializeSkin();
        }

        void Inbox_CountChanged(object sender, InboxStateEventArgs e)
        {
            UpdateHeadlinesCount();
            if (e.Count < trayKnownCount)
                trayKnownCount = e.Count;
        }

        void Kernel_DownloadStatusChanged(DownloadStatus e)
        {
            if(e == DownloadStatus.Finished)
            {
                if (Inbox.Instance.Count == 0)
                    display.ChangeMode(Display.MainMode.NoHeadlines);

                TrayMeetNews();
            }
        }

        bool mouseWheelHoking = false;
        void display_HeadlineViewChanged(object sender, HeadlineViewEventArgs e)
        {
            if (e.Full)
            {
                TopMost = true;
                if (!mouseWheelHoking)
                {
                    MouseWheelHooker.MouseWheel += new MouseEventHandler(Main_MouseWheel);
                    mouseWheelHoking = true;
                }
            }
            else
            {
                TopMost = false;
                if (mouseWheelHoking)
                {
                    MouseWheelHooker.MouseWheel -= Main_MouseWheel;
                    mouseWheelHoking = false;
                }
            }
        }

        void Instance_HeadlinesUploaded(object sender, SpacesUploadEventArgs e)
        {
            if (Settings.Instance.ShowApplicationEvents)
                this.Notify(Client.Name, Misc.Text(40) + " (" + e.Count + ")");
        }

        internal void Main_MouseWheel(object sender, MouseEventArgs e)
        {
            if (Misc.Inside(this, e))
            {
                reader.MouseWheel(sender, e);
                ((MouseEventExtArgs)e).Handled = true;
            }
        }

        private void Main_DragOver(object sender, DragEventArgs e)
        {
        }

        private void Main_DragLeave(object sender, EventArgs e)
        {
        }

        private void Main_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void Main_DragDrop(object sender, DragEventArgs e)
        {
        }

        protected override void Minimalized()
        {
            this.tray.Visible = true;
        }

        protected override void Restored()
        {
            this.display.Refresh();

            if (!Settings.Instance.ShowTrayIcon)
                tray.Visible = false;
        }

        protected override void OnMouseMove(MouseTrackForm.Mouse direction, object sender, EventArgs e)
        {
            if (direction == Mouse.Enter)
            {
                menu.BeginShow();
                if (Inbox.Instance.Count > 0)
                {
                    SetFocus();
                    Restore();
                }
            }
            else
            {
                if (direction == Mouse.Leave)
                    if (IsCursorOutside)
                    {
                        menu.BeginClose();
                        TopMost = false;
                        this.Deactivate();
                    }
            }
        }
    }
}
