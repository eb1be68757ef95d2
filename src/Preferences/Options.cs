/*
 * Shows application settings in a preferences page and writes them back. The constructor builds
 * the controls, can swap their captions for Czech ones, and loads values from Settings.Instance.
 * Only after that does it attach the interval handler. The move-effect handlers update Settings as
 * soon as the user clicks. ControlClosing writes every control back to Settings and shows or hides
 * the tray through main. Each change to the search interval is passed to Kernel straight away.
 */
using System;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Preferences
{
    sealed class Options : PreferencesControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupTray;
        private System.Windows.Forms.CheckBox checkShowApplicationEvents;
        private System.Windows.Forms.CheckBox checkDownloadError;
        private System.Windows.Forms.CheckBox checkNewsNotify;
        private System.Windows.Forms.CheckBox checkTrayIcon;
        private System.Windows.Forms.GroupBox groupUpdate;
        private System.Windows.Forms.RadioButton radioNoUpdate;
        private System.Windows.Forms.RadioButton radioManualUpdate;
        private System.Windows.Forms.RadioButton radioAutoUpdate;
        private System.Windows.Forms.GroupBox groupBoxMain;
        private System.Windows.Forms.RadioButton radioButtonDrawMoveEffectDown;
        private System.Windows.Forms.RadioButton radioButtonDrawMoveEffectUp;
        private System.Windows.Forms.Label labelDrawMoveEffectDirection;
        private System.Windows.Forms.CheckBox checkHideOnStart;
        private System.Windows.Forms.CheckBox checkDrawMoveEffect;
        private System.Windows.Forms.GroupBox groupSearch;
        private System.Windows.Forms.NumericUpDown numericSearchInterval;
        private System.Windows.Forms.Label labelMinutes;
        private System.Windows.Forms.Label labelSearch;

        private void LocalizeComponent()
        {
            // The choice is made by the current region's three-letter ISO code, not by the UI
            // culture. Any other region keeps the English designer captions. SuspendLayout and
            // ResumeLayout(false) batch the caption changes without forcing an immediate layout.
            if (System.Globalization.RegionInfo.CurrentRegion.ThreeLetterISORegionName.Equals("CZE"))
            {
                SuspendLayout();
                groupUpdate.Text = @"Nové verze programu";
                radioNoUpdate.Text = @"Nezjišťovat novější verze programu";
                radioManualUpdate.Text = @"Upozornit, bude-li dostupná nová verze";
                radioAutoUpdate.Text = @"Samočinně stáhnout a nainstalovat novou verzi";
                groupTray.Text = @"Oznamovací oblast";
                checkShowApplicationEvents.Text = @"Oznámit méně důležité události programu";
                checkDownloadError.Text = @"Oznámit neúspěšné stažení kanálu";
                checkNewsNotify.Text = @"Oznámit příjem nových zpráv";
                checkTrayIcon.Text = @"Zobrazit ikonu v oznamovací oblasti";
                labelDrawMoveEffectDirection.Text = @"Směr posouvání:";
                radioButtonDrawMoveEffectUp.Text = @"Nahoru";
                radioButtonDrawMoveEffectDown.Text = @"Dolů";
                groupBoxMain.Text = @"Obecné";
                checkHideOnStart.Text = @"Po spuštění minimalizovat";
                checkDrawMoveEffect.Text = @"Plynulé posouvání zpráv";
                groupSearch.Text = @"Nové zprávy";
                labelSearch.Text = @"Heldat nové zprávy každých";
                labelMinutes.Text = @"minut";
                ResumeLayout(false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupTray = new System.Windows.Forms.GroupBox();
            this.checkShowApplicationEvents = new System.Windows.Forms.CheckBox();
            this.checkDownloadError = new System.Windows.Forms.CheckBox();
            this.checkNewsNotify = new System.Windows.Forms.CheckBox();
            this.checkTrayIcon = new System.Windows.Forms.CheckBox();
            this.groupUpdate = new System.Windows.Forms.GroupBox();
            this.radioNoUpdate = new System.Windows.Forms.RadioButton();
            this.radioManualUpdate = new System.Windows.Forms.RadioButton();
            this.radioAutoUpdate = new System.Windows.Forms.RadioButton();
            this.groupBoxMain = new System.Windows.Forms.GroupBox();
            this.radioButtonDrawMoveEffectDown = new System.Windows.Forms.RadioButton();
            this.radioButtonDrawMoveEffectUp = new System.Windows.Forms.RadioButton();
            this.labelDrawMoveEffectDirection = new System.Windows.Forms.Label();
            this.checkHideOnStart = new System.Windows.Forms.CheckBox();
            this.checkDrawMoveEffect = new System.Windows.Forms.CheckBox();
            this.groupSearch = new System.Windows.Forms.GroupBox();
            this.labelSearch = new System.Windows.Forms.Label();
            this.labelMinutes = new System.Windows.Forms.Label();
            this.numericSearchInterval = new System.Windows.Forms.NumericUpDown();
            this.groupTray.SuspendLayout();
            this.groupUpdate.SuspendLayout();
            this.groupBoxMain.SuspendLayout();
            this.groupSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericSearchInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // groupTray
            // 
            this.groupTray.Controls.Add(this.checkShowApplicationEvents);
            this.groupTray.Controls.Add(this.checkDownloadError);
            this.groupTray.Controls.Add(this.checkNewsNotify);
            this.groupTray.Controls.Add(this.checkTrayIcon);
            this.groupTray.Location = new System.Drawing.Point(9, 148);
            this.groupTray.Name = "groupTray";
            this.groupTray.Size = new System.Drawing.Size(491, 70);
            this.groupTray.TabIndex = 1;
            this.groupTray.TabStop = false;
            this.groupTray.Text = "Tray icon";
            // 
            // checkShowApplicationEvents
            // 
            this.checkShowApplicationEvents.AutoSize = true;
            this.checkShowApplicationEvents.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkShowApplicationEvents.Location = new System.Drawing.Point(230, 19);
            this.checkShowApplicationEvents.Name = "checkShowApplicationEvents";
            this.checkShowApplicationEvents.Size = new System.Drawing.Size(209, 17);
            this.checkShowApplicationEvents.TabIndex = 4;
            this.checkShowApplicationEvents.Text = "Notify less important application events";
            this.checkShowApplicationEvents.UseVisualStyleBackColor = true;
            // 
            // checkDownloadError
            // 
            this.checkDownloadError.AutoSize = true;
            this.checkDownloadError.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkDownloadError.Location = new System.Drawing.Point(230, 42);
            this.checkDownloadError.Name = "checkDownloadError";
            this.checkDownloadError.Size = new System.Drawing.Size(223, 17);
            this.checkDownloadError.TabIndex = 3;
            this.checkDownloadError.Text = "Notify warning due to feed download error";
            this.checkDownloadError.UseVisualStyleBackColor = true;
            // 
            // checkNewsNotify
            // 
            this.checkNewsNotify.AutoSize = true;
            this.checkNewsNotify.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkNewsNotify.Location = new System.Drawing.Point(6, 42);
            this.checkNewsNotify.Name = "checkNewsNotify";
            this.checkNewsNotify.Size = new System.Drawing.Size(154, 17);
            this.checkNewsNotify.TabIndex = 1;
            this.checkNewsNotify.Text = "Notify when news received";
            this.checkNewsNotify.UseVisualStyleBackColor = true;
            this.checkNewsNotify.CheckedChanged += new System.EventHandler(this.checkNewsNotify_CheckedChanged);
            // 
            // checkTrayIcon
            // 
            this.checkTrayIcon.AutoSize = true;
            this.checkTrayIcon.Checked = true;
            this.checkTrayIcon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkTrayIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkTrayIcon.Location = new System.Drawing.Point(6, 19);
            this.checkTrayIcon.Name = "checkTrayIcon";
            this.checkTrayIcon.Size = new System.Drawing.Size(96, 17);
            this.checkTrayIcon.TabIndex = 0;
            this.checkTrayIcon.Text = "Show tray icon";
            this.checkTrayIcon.UseVisualStyleBackColor = true;
            // 
            // groupUpdate
            // 
            this.groupUpdate.Controls.Add(this.radioNoUpdate);
            this.groupUpdate.Controls.Add(this.radioManualUpdate);
            this.groupUpdate.Controls.Add(this.radioAutoUpdate);
            this.groupUpdate.Location = new System.Drawing.Point(9, 55);
            this.groupUpdate.Name = "groupUpdate";
            this.groupUpdate.Size = new System.Drawing.Size(291, 87);
            this.groupUpdate.TabIndex = 2;
            this.groupUpdate.TabStop = false;
            this.groupUpdate.Text = "Update";
            // 
            // radioNoUpdate
            // 
            this.radioNoUpdate.AutoSize = true;
            this.radioNoUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioNoUpdate.Location = new System.Drawing.Point(7, 64);
            this.radioNoUpdate.Name = "radioNoUpdate";
            this.radioNoUpdate.Size = new System.Drawing.Size(161, 17);
            this.radioNoUpdate.TabIndex = 4;
            this.radioNoUpdate.Tag = "NotifyAfterUpdateDisabled";
            this.radioNoUpdate.Text = "Do not check for any update";
            this.radioNoUpdate.UseVisualStyleBackColor = true;
            // 
            // radioManualUpdate
            // 
            this.radioManualUpdate.AutoSize = true;
            this.radioManualUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioManualUpdate.Location = new System.Drawing.Point(7, 41);
            this.radioManualUpdate.Name = "radioManualUpdate";
            this.radioManualUpdate.Size = new System.Drawing.Size(196, 17);
            this.radioManualUpdate.TabIndex = 3;
            this.radioManualUpdate.Tag = "NotifyAfterUpdateDisabled";
            this.radioManualUpdate.Text = "Notify when new version is available";
            this.radioManualUpdate.UseVisualStyleBackColor = true;
            // 
            // radioAutoUpdate
            // 
            this.radioAutoUpdate.AutoSize = true;
            this.radioAutoUpdate.Checked = true;
            this.radioAutoUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.radioAutoUpdate.Location = new System.Drawing.Point(7, 18);
            this.radioAutoUpdate.Name = "radioAutoUpdate";
            this.radioAutoUpdate.Size = new System.Drawing.Size(246, 17);
            this.radioAutoUpdate.TabIndex = 2;
            this.radioAutoUpdate.TabStop = true;
            this.radioAutoUpdate.Tag = "NotifyAfterUpdateEnabled";
            this.radioAutoUpdate.Text = "Automatically download and install new version";
            this.radioAutoUpdate.UseVisualStyleBackColor = true;
            // 
            // groupBoxMain
            // 
            this.groupBoxMain.Controls.Add(this.radioButtonDrawMoveEffectDown);
            this.groupBoxMain.Controls.Add(this.radioButtonDrawMoveEffectUp);
            this.groupBoxMain.Controls.Add(this.labelDrawMoveEffectDirection);
            this.groupBoxMain.Controls.Add(this.checkHideOnStart);
            this.groupBoxMain.Controls.Add(this.checkDrawMoveEffect);
            this.groupBoxMain.Location = new System.Drawing.Point(308, 7);
            this.groupBoxMain.Name = "groupBoxMain";
            this.groupBoxMain.Size = new System.Drawing.Size(192, 135);
            this.groupBoxMain.TabIndex = 0;
            this.groupBoxMain.TabStop = false;
            this.groupBoxMain.Text = "Behavior";
            // 
            // radioButtonDrawMoveEffectDown
            // 
            this.radioButtonDrawMoveEffectDown.AutoSize = true;
            this.radioButtonDrawMoveEffectDown.Checked = true;
            this.radioButtonDrawMoveEffectDown.Location = new System.Drawing.Point(29, 102);
            this.radioButtonDrawMoveEffectDown.Name = "radioButtonDrawMoveEffectDown";
            this.radioButtonDrawMoveEffectDown.Size = new System.Drawing.Size(53, 17);
            this.radioButtonDrawMoveEffectDown.TabIndex = 6;
            this.radioButtonDrawMoveEffectDown.TabStop = true;
            this.radioButtonDrawMoveEffectDown.Text = "Down";
            this.radioButtonDrawMoveEffectDown.UseVisualStyleBackColor = true;
            this.radioButtonDrawMoveEffectDown.CheckedChanged += new System.EventHandler(this.radioButtonDrawMoveEffectDirection_CheckedChanged);
            // 
            // radioButtonDrawMoveEffectUp
            // 
            this.radioButtonDrawMoveEffectUp.AutoSize = true;
            this.radioButtonDrawMoveEffectUp.Location = new System.Drawing.Point(29, 81);
            this.radioButtonDrawMoveEffectUp.Name = "radioButtonDrawMoveEffectUp";
            this.radioButtonDrawMoveEffectUp.Size = new System.Drawing.Size(39, 17);
            this.radioButtonDrawMoveEffectUp.TabIndex = 5;
            this.radioButtonDrawMoveEffectUp.Text = "Up";
            this.radioButtonDrawMoveEffectUp.UseVisualStyleBackColor = true;
            this.radioButtonDrawMoveEffectUp.CheckedChanged += new System.EventHandler(this.radioButtonDrawMoveEffectDirection_CheckedChanged);
            // 
            // labelDrawMoveEffectDirection
            // 
            this.labelDrawMoveEffectDirection.AutoSize = true;
            this.labelDrawMoveEffectDirection.Location = new System.Drawing.Point(25, 63);
            this.labelDrawMoveEffectDirection.Name = "labelDrawMoveEffectDirection";
            this.labelDrawMoveEffectDirection.Size = new System.Drawing.Size(52, 13);
            this.labelDrawMoveEffectDirection.TabIndex = 4;
            this.labelDrawMoveEffectDirection.Text = "Direction:";
            // 
            // checkHideOnStart
            // 
            this.checkHideOnStart.AutoSize = true;
            this.checkHideOnStart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkHideOnStart.Location = new System.Drawing.Point(9, 20);
            this.checkHideOnStart.Name = "checkHideOnStart";
            this.checkHideOnStart.Size = new System.Drawing.Size(112, 17);
            this.checkHideOnStart.TabIndex = 3;
            this.checkHideOnStart.Text = "Minimalize on start";
            this.checkHideOnStart.UseVisualStyleBackColor = true;
            // 
            // checkDrawMoveEffect
            // 
            this.checkDrawMoveEffect.AutoSize = true;
            this.checkDrawMoveEffect.Checked = true;
            this.checkDrawMoveEffect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkDrawMoveEffect.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkDrawMoveEffect.Location = new System.Drawing.Point(9, 43);
            this.checkDrawMoveEffect.Name = "checkDrawMoveEffect";
            this.checkDrawMoveEffect.Size = new System.Drawing.Size(131, 17);
            this.checkDrawMoveEffect.TabIndex = 0;
            this.checkDrawMoveEffect.Text = "Move headlines effect";
            this.checkDrawMoveEffect.UseVisualStyleBackColor = true;
            this.checkDrawMoveEffect.CheckedChanged += new System.EventHandler(this.checkDrawMoveEffect_CheckedChanged);
            // 
            // groupSearch
            // 
            this.groupSearch.Controls.Add(this.numericSearchInterval);
            this.groupSearch.Controls.Add(this.labelMinutes);
            this.groupSearch.Controls.Add(this.labelSearch);
            this.groupSearch.Location = new System.Drawing.Point(9, 7);
            this.groupSearch.Name = "groupSearch";
            this.groupSearch.Size = new System.Drawing.Size(291, 42);
            this.groupSearch.TabIndex = 3;
            this.groupSearch.TabStop = false;
            this.groupSearch.Text = "Search";
            // 
            // labelSearch
            // 
            this.labelSearch.AutoSize = true;
            this.labelSearch.Location = new System.Drawing.Point(6, 16);
            this.labelSearch.Name = "labelSearch";
            this.labelSearch.Size = new System.Drawing.Size(141, 13);
            this.labelSearch.TabIndex = 0;
            this.labelSearch.Text = "Search new headlines every";
            // 
            // labelMinutes
            // 
            this.labelMinutes.AutoSize = true;
            this.labelMinutes.Location = new System.Drawing.Point(209, 16);
            this.labelMinutes.Name = "labelMinutes";
            this.labelMinutes.Size = new System.Drawing.Size(43, 13);
            this.labelMinutes.TabIndex = 1;
            this.labelMinutes.Text = "minutes";
            // 
            // numericSearchInterval
            // 
            this.numericSearchInterval.Location = new System.Drawing.Point(152, 14);
            this.numericSearchInterval.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numericSearchInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericSearchInterval.Name = "numericSearchInterval";
            this.numericSearchInterval.Size = new System.Drawing.Size(51, 20);
            this.numericSearchInterval.TabIndex = 2;
            this.numericSearchInterval.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupSearch);
            this.Controls.Add(this.groupTray);
            this.Controls.Add(this.groupUpdate);
            this.Controls.Add(this.groupBoxMain);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "Options";
            this.ControlClosing += new System.Windows.Forms.FormClosingEventHandler(this.Options_ControlClosing);
            this.groupTray.ResumeLayout(false);
            this.groupTray.PerformLayout();
            this.groupUpdate.ResumeLayout(false);
            this.groupUpdate.PerformLayout();
            this.groupBoxMain.ResumeLayout(false);
            this.groupBoxMain.PerformLayout();
            this.groupSearch.ResumeLayout(false);
            this.groupSearch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericSearchInterval)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code

        /// <summary>
        /// InitializeComponent must run first, because LocalizeComponent and the loading code use
        /// the controls it creates. The stored SearchInterval must lie within the control's range
        /// of 1 to 1440. Otherwise, assigning Value throws ArgumentOutOfRangeException.
        /// </summary>
        public Options()
        {
            InitializeComponent();
            LocalizeComponent();
            // In the designer the page returns here and keeps the designer's defaults instead of
            // reading Settings.
            if (DesignMode) return;
            checkTrayIcon.Checked = Settings.Instance.ShowTrayIcon;
            checkNewsNotify.Checked = Settings.Instance.ShowNewsNotify;
            checkHideOnStart.Checked = Settings.Instance.HideOnStart;
            checkDownloadError.Checked = Settings.Instance.ShowDownloadError;
            // The designer checks this box. A stored false therefore raises
            // checkDrawMoveEffect_CheckedChanged, which disables the direction label and radios
            // and writes false back.
            checkDrawMoveEffect.Checked = Settings.Instance.DrawMoveEffect;
            // Down is the designer default, so only Up needs setting. Checking Up unchecks Down in
            // the same group and raises the direction handler.
            if (Settings.Instance.DrawMoveEffectDirection == Main.Reader.Direction.Up)
                radioButtonDrawMoveEffectUp.Checked = true;
            checkShowApplicationEvents.Checked = Settings.Instance.ShowApplicationEvents;
            // The designer checks Auto. For Notify or No, checking the matching radio unchecks
            // Auto through grouping. The check below also clears Auto for any value that is not
            // Auto. For a value other than the three, no radio stays checked.
            if (Settings.Instance.UpdateMode == Settings.UpdateOptions.Notify)
                radioManualUpdate.Checked = true;
            if (Settings.Instance.UpdateMode == Settings.UpdateOptions.No)
                radioNoUpdate.Checked = true;
            if (Settings.Instance.UpdateMode != Settings.UpdateOptions.Auto)
                radioAutoUpdate.Checked = false;
            // The stored value is shown before ValueChanged is handled, so only a change by the
            // user reschedules feed downloads.
            numericSearchInterval.Value = Settings.Instance.SearchInterval;
            this.numericSearchInterval.ValueChanged += new System.EventHandler(this.numericSearchInterval_ValueChanged);
        }

        #region eventhandlery

        /// <summary>
        /// Both radios share this handler. It reads Up's state rather than the sender, so the
        /// stored direction always follows Up whichever radio raised the event.
        /// </summary>
        private void radioButtonDrawMoveEffectDirection_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDrawMoveEffectUp.Checked)
                Settings.Instance.DrawMoveEffectDirection = Main.Reader.Direction.Up;
            else
                Settings.Instance.DrawMoveEffectDirection = Main.Reader.Direction.Down;
        }

        /// <summary>
        /// The setting is stored at once. The direction controls are enabled only while the effect
        /// is on, so a direction can be picked only when it applies.
        /// </summary>
        private void checkDrawMoveEffect_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.DrawMoveEffect = checkDrawMoveEffect.Checked;
            if (checkDrawMoveEffect.Checked)
            {
                radioButtonDrawMoveEffectUp.Enabled = true;
                radioButtonDrawMoveEffectDown.Enabled = true;
                labelDrawMoveEffectDirection.Enabled = true;
            }
            else
            {
                radioButtonDrawMoveEffectUp.Enabled = false;
                radioButtonDrawMoveEffectDown.Enabled = false;
                labelDrawMoveEffectDirection.Enabled = false;
            }
        }

        /// <summary>
        /// Checking news notification forces the tray icon on. Unchecking the tray icon later is
        /// not blocked.
        /// </summary>
        private void checkNewsNotify_CheckedChanged(object sender, EventArgs e)
        {
            if (checkNewsNotify.Checked) checkTrayIcon.Checked = true;
        }

        /// <summary>
        /// Commits every control to Settings when the page closes. Move effect and direction are
        /// written again even though their handlers already stored them.
        /// </summary>
        private void Options_ControlClosing(object sender, FormClosingEventArgs e)
        {
            if (checkTrayIcon.Checked)
            {
                Settings.Instance.ShowTrayIcon = true;
                // The tray is shown or hidden at once through main, not only on the next start.
                main.TrayShow();
            }
            else
            {
                Settings.Instance.ShowTrayIcon = false;
                main.TrayHide();
            }

            Settings.Instance.ShowNewsNotify = checkNewsNotify.Checked;
            Settings.Instance.HideOnStart = checkHideOnStart.Checked;
            Settings.Instance.ShowDownloadError = checkDownloadError.Checked;
            // If no update radio is checked, none of these branches runs and UpdateMode keeps its
            // previous value.
            if (radioAutoUpdate.Checked) Settings.Instance.UpdateMode = Settings.UpdateOptions.Auto;
            else if (radioManualUpdate.Checked) Settings.Instance.UpdateMode = Settings.UpdateOptions.Notify;
            else if (radioNoUpdate.Checked) Settings.Instance.UpdateMode = Settings.UpdateOptions.No;
            Settings.Instance.DrawMoveEffect = checkDrawMoveEffect.Checked;
            if (radioButtonDrawMoveEffectUp.Checked)
                Settings.Instance.DrawMoveEffectDirection = Main.Reader.Direction.Up;
            else
                Settings.Instance.DrawMoveEffectDirection = Main.Reader.Direction.Down;
            Settings.Instance.ShowApplicationEvents = checkShowApplicationEvents.Checked; 
            // The 1 to 1440 range fits in Int16. Convert.ToInt16 rounds the decimal Value.
            Settings.Instance.SearchInterval = Convert.ToInt16(numericSearchInterval.Value);
        }

        /// <summary>
        /// Every change reschedules downloads at once, including each arrow-key step. For example,
        /// stepping from 20 to 23 makes three calls.
        /// </summary>
        private void numericSearchInterval_ValueChanged(object sender, EventArgs e)
        {
            Kernel.Instance.ChangeFeedDownloadInterval(numericSearchInterval.Value);
        }

        #endregion eventhandlery
    }
}
