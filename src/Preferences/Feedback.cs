/*
 * Shows a small fixed tool window where the user types feedback text and an email, then posts both
 * to a web endpoint as a small XML document. The constructor builds the controls and then replaces
 * the title and button caption with Czech ones when the current region is the Czech Republic. Send
 * closes the window only after the request completes without an exception; any failure while
 * sending is shown in a message box and the form stays open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Preferences
{
    internal class Feedback : Form
    {
        private IContainer components;
        private Button feedbackButton;
        private Label feedbackLabel;
        private TextBox feedbackEmail;
        private TextBox feedbackText;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            feedbackButton = new Button();
            feedbackLabel = new Label();
            feedbackEmail = new TextBox();
            feedbackText = new TextBox();
            SuspendLayout();
            // 
            // feedbackButton
            // 
            feedbackButton.Location = new Point(197, 227);
            feedbackButton.Name = "feedbackButton";
            feedbackButton.Size = new Size(75, 23);
            feedbackButton.TabIndex = 1;
            feedbackButton.Text = "Send";
            feedbackButton.UseVisualStyleBackColor = true;
            feedbackButton.Click += new EventHandler(Send);
            // 
            // feedbackLabel
            // 
            feedbackLabel.AutoSize = true;
            feedbackLabel.Location = new Point(12, 232);
            feedbackLabel.Name = "feedbackLabel";
            feedbackLabel.Size = new Size(35, 13);
            feedbackLabel.TabIndex = 2;
            feedbackLabel.Text = "Email:";
            // 
            // feedbackEmail
            // 
            feedbackEmail.Location = new Point(53, 229);
            feedbackEmail.Name = "feedbackEmail";
            feedbackEmail.Size = new Size(138, 20);
            feedbackEmail.TabIndex = 3;
            // 
            // feedbackText
            // 
            feedbackText.Location = new Point(12, 12);
            feedbackText.Multiline = true;
            feedbackText.Name = "feedbackText";
            feedbackText.Size = new Size(260, 209);
            feedbackText.TabIndex = 4;
            // 
            // Feedback
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 262);
            Controls.Add(feedbackText);
            Controls.Add(feedbackEmail);
            Controls.Add(feedbackLabel);
            Controls.Add(feedbackButton);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Feedback";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Feedback";
            ResumeLayout(false);
            PerformLayout();
        }

        private void LocalizeComponent()
        {
            // Only the three-letter region code "CZE" switches captions, and the label keeps
            // "Email:".
            if (RegionInfo.CurrentRegion.ThreeLetterISORegionName == "CZE")
            {
                SuspendLayout();
                Text = "Sdělit názor";
                feedbackButton.Text = "Odeslat";
                ResumeLayout(false);
            }
        }

        public Feedback()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites captions that
            // InitializeComponent sets.
            LocalizeComponent();
        }

        private void Send(object sender, EventArgs e)
        {
            try
            {
                // Email and text go through JScript escape first, so a quote or angle bracket
                // typed by the user becomes %22 or %3C and cannot end the attribute or element
                // early.
                string xml =
                    "<feedback application=\"Feed Viewer " + Application.ProductVersion.ToString() + "\" email=\"" +
                    Microsoft.JScript.GlobalObject.escape(feedbackEmail.Text) + "\">" +
                    Microsoft.JScript.GlobalObject.escape(feedbackText.Text) +
                    "</feedback>";
                // After escape, non-ASCII characters appear as %uXXXX sequences, so the string is
                // pure ASCII and this encoding keeps every character.
                Byte[] requestData = Encoding.ASCII.GetBytes(xml);
                HttpWebRequest request =
                    (HttpWebRequest) WebRequest.Create("http://feedback.example/feedback.ashx");
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // The length is set from the encoded byte count before the request stream is
                // opened.
                request.ContentLength = requestData.Length;
                using (Stream requestStream = request.GetRequestStream())
                    requestStream.Write(requestData, 0, requestData.Length);
                using (HttpWebResponse httpResponse = (HttpWebResponse) request.GetResponse())
                {
                    Stream responseStream = httpResponse.GetResponseStream();
                    if (responseStream != null)
                    {
                        string responseData = new StreamReader(responseStream).ReadToEnd();
                        // The body is read first so that it can go into the exception message,
                        // which the catch below shows to the user.
                        if (httpResponse.StatusCode != HttpStatusCode.OK)
                        {
                            throw new Exception("HTTP Error: {" + httpResponse.StatusDescription + "} Response: {" +
                                                responseData + "}");
                        }
                    }
                }
                // Only a sent feedback closes the window; after a failure the text stays for
                // another try.
                Close();
            }
            catch (Exception ex)
            {
                // The window title is used as the caption, so it follows the localized title.
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
