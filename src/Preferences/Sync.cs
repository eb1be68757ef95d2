/*
 * Sync-service account settings page. Account actions hash the typed password, then run the
 * network calls through Run on the thread pool, and Done brings each answer back to show it and
 * re-enable the page. UpdateState redraws the labels and button states from Client.Instance and
 * Settings.Instance after every text change, finished action or UpdateServerInfo event. The page
 * subscribes to that event in the constructor and must unsubscribe in Dispose.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Client = Wellara.FeedViewer.Sync.Client;

namespace Wellara.FeedViewer.Preferences
{
    /// <summary>
    /// Settings page for the sync service account: sign in, create an account, change the
    /// password, sign out, and the figures of the session.
    /// </summary>
    sealed class Sync : PreferencesControl
    {
        private GroupBox groupAccount;
        private Label labelUserName;
        private TextBox textUserName;
        private Label labelPassword;
        private TextBox textPassword;
        private Button buttonSignIn;
        private Button buttonCreate;
        private Button buttonSignOut;
        private Label labelState;
        private Label labelResult;
        private GroupBox groupPassword;
        private Label labelNewPassword;
        private TextBox textNewPassword;
        private Button buttonChangePassword;
        private Label labelInfo;

        /// <summary>
        /// Raised on the UI thread after a sync has replaced the subscriptions.
        /// </summary>
        internal event EventHandler UpdateFeedList;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The singleton's event holds a reference to this page, so without this line a
                // closed page would stay reachable and keep receiving updates.
                Client.Instance.UpdateServerInfo -= Client_UpdateServerInfo;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.groupAccount = new GroupBox();
            this.labelUserName = new Label();
            this.textUserName = new TextBox();
            this.labelPassword = new Label();
            this.textPassword = new TextBox();
            this.buttonSignIn = new Button();
            this.buttonCreate = new Button();
            this.buttonSignOut = new Button();
            this.labelState = new Label();
            this.labelResult = new Label();
            this.groupPassword = new GroupBox();
            this.labelNewPassword = new Label();
            this.textNewPassword = new TextBox();
            this.buttonChangePassword = new Button();
            this.labelInfo = new Label();
            this.groupAccount.SuspendLayout();
            this.groupPassword.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupAccount
            // 
            this.groupAccount.Controls.Add(this.labelUserName);
            this.groupAccount.Controls.Add(this.textUserName);
            this.groupAccount.Controls.Add(this.labelPassword);
            this.groupAccount.Controls.Add(this.textPassword);
            this.groupAccount.Controls.Add(this.buttonSignIn);
            this.groupAccount.Controls.Add(this.buttonCreate);
            this.groupAccount.Controls.Add(this.buttonSignOut);
            this.groupAccount.Controls.Add(this.labelState);
            this.groupAccount.Controls.Add(this.labelResult);
            this.groupAccount.Location = new Point(9, 7);
            this.groupAccount.Name = "groupAccount";
            this.groupAccount.Size = new Size(491, 118);
            this.groupAccount.TabIndex = 0;
            this.groupAccount.TabStop = false;
            this.groupAccount.Text = "Account";
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Location = new Point(6, 22);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Text = "User name:";
            // 
            // textUserName
            // 
            this.textUserName.Location = new Point(100, 19);
            this.textUserName.Name = "textUserName";
            this.textUserName.Size = new Size(150, 20);
            this.textUserName.TabIndex = 0;
            this.textUserName.TextChanged += new EventHandler(this.text_TextChanged);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(6, 48);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Text = "Password:";
            // 
            // textPassword
            // 
            this.textPassword.Location = new Point(100, 45);
            this.textPassword.Name = "textPassword";
            this.textPassword.Size = new Size(150, 20);
            this.textPassword.TabIndex = 1;
            this.textPassword.UseSystemPasswordChar = true;
            this.textPassword.TextChanged += new EventHandler(this.text_TextChanged);
            // 
            // buttonSignIn
            // 
            this.buttonSignIn.Location = new Point(260, 17);
            this.buttonSignIn.Name = "buttonSignIn";
            this.buttonSignIn.Size = new Size(110, 23);
            this.buttonSignIn.TabIndex = 2;
            this.buttonSignIn.Text = "Sign in";
            this.buttonSignIn.Click += new EventHandler(this.buttonSignIn_Click);
            // 
            // buttonCreate
            // 
            this.buttonCreate.Location = new Point(376, 17);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new Size(110, 23);
            this.buttonCreate.TabIndex = 3;
            this.buttonCreate.Text = "Create account";
            this.buttonCreate.Click += new EventHandler(this.buttonCreate_Click);
            // 
            // buttonSignOut
            // 
            this.buttonSignOut.Location = new Point(260, 43);
            this.buttonSignOut.Name = "buttonSignOut";
            this.buttonSignOut.Size = new Size(110, 23);
            this.buttonSignOut.TabIndex = 4;
            this.buttonSignOut.Text = "Sign out";
            this.buttonSignOut.Click += new EventHandler(this.buttonSignOut_Click);
            // 
            // labelState
            // 
            this.labelState.AutoSize = true;
            this.labelState.Location = new Point(6, 76);
            this.labelState.Name = "labelState";
            // 
            // labelResult
            // 
            this.labelResult.AutoSize = true;
            this.labelResult.Location = new Point(6, 96);
            this.labelResult.Name = "labelResult";
            // 
            // groupPassword
            // 
            this.groupPassword.Controls.Add(this.labelNewPassword);
            this.groupPassword.Controls.Add(this.textNewPassword);
            this.groupPassword.Controls.Add(this.buttonChangePassword);
            this.groupPassword.Location = new Point(9, 131);
            this.groupPassword.Name = "groupPassword";
            this.groupPassword.Size = new Size(491, 50);
            this.groupPassword.TabIndex = 1;
            this.groupPassword.TabStop = false;
            this.groupPassword.Text = "Change password";
            // 
            // labelNewPassword
            // 
            this.labelNewPassword.AutoSize = true;
            this.labelNewPassword.Location = new Point(6, 22);
            this.labelNewPassword.Name = "labelNewPassword";
            this.labelNewPassword.Text = "New password:";
            // 
            // textNewPassword
            // 
            this.textNewPassword.Location = new Point(100, 19);
            this.textNewPassword.Name = "textNewPassword";
            this.textNewPassword.Size = new Size(150, 20);
            this.textNewPassword.TabIndex = 0;
            this.textNewPassword.UseSystemPasswordChar = true;
            this.textNewPassword.TextChanged += new EventHandler(this.text_TextChanged);
            // 
            // buttonChangePassword
            // 
            this.buttonChangePassword.Location = new Point(260, 17);
            this.buttonChangePassword.Name = "buttonChangePassword";
            this.buttonChangePassword.Size = new Size(110, 23);
            this.buttonChangePassword.TabIndex = 1;
            this.buttonChangePassword.Text = "Change";
            this.buttonChangePassword.Click += new EventHandler(this.buttonChangePassword_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.AutoSize = true;
            this.labelInfo.Location = new Point(15, 195);
            this.labelInfo.Name = "labelInfo";
            // 
            // Sync
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupAccount);
            this.Controls.Add(this.groupPassword);
            this.Controls.Add(this.labelInfo);
            this.Name = "Sync";
            this.groupAccount.ResumeLayout(false);
            this.groupAccount.PerformLayout();
            this.groupPassword.ResumeLayout(false);
            this.groupPassword.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Component Designer generated code

        public Sync()
        {
            InitializeComponent();
            if (DesignMode) return;
            // Pre-fills the last saved user name; the password box starts empty, so the sign-in
            // buttons start disabled.
            textUserName.Text = Settings.Instance.SpacesUserName;
            Client.Instance.UpdateServerInfo += Client_UpdateServerInfo;
            UpdateState();
        }

        /// <summary>
        /// The service only ever sees this hash of a password: SHA-1, lower-case hex.
        /// </summary>
        private static string Hash(string password)
        {
            using (SHA1 sha = SHA1.Create())
            {
                // BitConverter yields dash-separated upper-case pairs; removing the dashes from
                // the 20-byte digest leaves 40 hex characters, which are then lower-cased.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Shows the account and the figures; a button is enabled only when the fields it needs are filled.
        /// </summary>
        private void UpdateState()
        {
            bool own = Client.Instance.CredentailsOwn;
            labelState.Text = own ? "Signed in as " + Settings.Instance.SpacesUserName : "Not signed in";
            labelInfo.Text = "Transferred: " + Client.Instance.TransferSize + " characters, read headlines: " + Client.Instance.ReadCount;
            // Sign-in and create need the same two fields, so they share one condition.
            buttonSignIn.Enabled = buttonCreate.Enabled = textUserName.Text.Length > 0 && textPassword.Text.Length > 0;
            // Changing a password needs a signed-in account as well as a non-empty new password.
            buttonChangePassword.Enabled = own && textNewPassword.Text.Length > 0;
            buttonSignOut.Enabled = own;
        }

        /// <summary>
        /// Runs the network work on the thread pool; its answer comes back to the UI thread.
        /// </summary>
        private void Run(Func<string> work)
        {
            // Disabling the whole page also disables its child controls, so no second request can
            // start until Done re-enables it.
            Enabled = false;
            ThreadPool.QueueUserWorkItem(delegate { Done(work()); });
        }

        /// <summary>
        /// Misc.Text(40) ("Synchronized") is the answer of a sign-in that synced the subscriptions.
        /// The window may have been closed while the work ran.
        /// </summary>
        private void Done(string result)
        {
            // Done returns without doing anything when the page is already disposed or when
            // Misc.ThrowWhenExecuteOnForeground returns false.
            if (IsDisposed || !Misc.ThrowWhenExecuteOnForeground(this, Done, result)) return;
            labelResult.Text = result;
            Enabled = true;
            UpdateState();
            // Only the exact Misc.Text(40) answer, which only SignIn returns, asks the main window
            // to reload its feed list.
            if (result == Misc.Text(40) && UpdateFeedList != null)
                UpdateFeedList(this, EventArgs.Empty);
        }

        /// <summary>
        /// On success the account is kept in the settings, synced and its feeds downloaded at once (off
        /// the UI thread).
        /// </summary>
        private string SignIn(string user, string hash)
        {
            // Settings are written only after Verify succeeds, so a failed sign-in leaves the
            // stored account as it was.
            if (!Client.Instance.Verify(user, hash))
                return "Sign-in failed";
            Settings.Instance.SpacesUserName = user;
            Settings.Instance.SpacesPasswordHash = hash;
            // Runs on the pool thread, so the sync and the feed downloads do not block the window.
            Kernel.Instance.SyncWithSpaces(null);
            Kernel.Instance.InitializeFeeds();
            return Misc.Text(40);
        }

        #region eventhandlery

        private void text_TextChanged(object sender, EventArgs e)
        {
            UpdateState();
        }

        private void Client_UpdateServerInfo(object sender, EventArgs e)
        {
            // UpdateState runs here only when Misc.ThrowWhenExecuteOnForeground returns true.
            if (Misc.ThrowWhenExecuteOnForeground(this, UpdateState))
                UpdateState();
        }

        private void buttonSignIn_Click(object sender, EventArgs e)
        {
            // The text is read on the UI thread before Run, because the work delegate runs on a
            // pool thread and must not touch controls.
            string user = textUserName.Text, hash = Hash(textPassword.Text);
            Run(delegate { return SignIn(user, hash); });
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            string user = textUserName.Text, hash = Hash(textPassword.Text);
            // A created account goes straight through SignIn with the same hash, so it is
            // verified, saved and synced in one step.
            Run(delegate { return Client.Instance.CreateUser(user, hash) ? SignIn(user, hash) : "The account could not be created"; });
        }

        private void buttonChangePassword_Click(object sender, EventArgs e)
        {
            string hash = Hash(textNewPassword.Text);
            Run(delegate
            {
                if (!Client.Instance.ChangePassword(hash))
                    return "The password was not changed";
                // The saved hash changes only after the service accepts the new password.
                Settings.Instance.SpacesPasswordHash = hash;
                return "The password was changed";
            });
        }

        private void buttonSignOut_Click(object sender, EventArgs e)
        {
            // Signing out runs on the UI thread without Run and refreshes the page at once.
            Client.Instance.CredentailsErase();
            UpdateState();
        }

        #endregion eventhandlery
    }
}
