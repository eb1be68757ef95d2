/*
 * A settings page that shows the current skin from Settings and writes each edit back to Settings
 * at once. Every handler ends in Reskin, which reloads images and colours from Settings rather
 * than from what was picked, so a rejected image leaves the old one showing. Reskin then raises
 * ReskinRequired so the owner can redraw. Margin and transparency handlers are attached only after
 * the constructor has shown the stored values.
 */
using System;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Preferences
{
    /// <summary>
    /// Settings page for the gadget's look: background and symbol images, colours, margin and
    /// inactive transparency. Each change is stored at once and raises ReskinRequired.
    /// </summary>
    sealed class Skin : PreferencesControl
    {
        private System.Windows.Forms.GroupBox groupBackground;
        private System.Windows.Forms.PictureBox pictureBackground;
        private System.Windows.Forms.Button buttonBackground;
        private System.Windows.Forms.Button buttonBackgroundNative;
        private System.Windows.Forms.GroupBox groupSymbol;
        private System.Windows.Forms.PictureBox pictureSymbol;
        private System.Windows.Forms.Button buttonSymbol;
        private System.Windows.Forms.Button buttonSymbolNative;
        private System.Windows.Forms.GroupBox groupLook;
        private System.Windows.Forms.Label labelTextColour;
        private System.Windows.Forms.Button buttonTextColour;
        private System.Windows.Forms.Label labelLineColor;
        private System.Windows.Forms.Button buttonLineColor;
        private System.Windows.Forms.Label labelMargin;
        private System.Windows.Forms.NumericUpDown numericMargin;
        private System.Windows.Forms.CheckBox checkInactiveTransparency;

        internal event EventHandler ReskinRequired;

        #region Component Designer generated code

        /// <summary>
        /// The two Browse buttons share buttonImage_Click and the two colour buttons share
        /// buttonColour_Click; each handler tells its buttons apart by sender.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBackground = new System.Windows.Forms.GroupBox();
            this.pictureBackground = new System.Windows.Forms.PictureBox();
            this.buttonBackground = new System.Windows.Forms.Button();
            this.buttonBackgroundNative = new System.Windows.Forms.Button();
            this.groupSymbol = new System.Windows.Forms.GroupBox();
            this.pictureSymbol = new System.Windows.Forms.PictureBox();
            this.buttonSymbol = new System.Windows.Forms.Button();
            this.buttonSymbolNative = new System.Windows.Forms.Button();
            this.groupLook = new System.Windows.Forms.GroupBox();
            this.labelTextColour = new System.Windows.Forms.Label();
            this.buttonTextColour = new System.Windows.Forms.Button();
            this.labelLineColor = new System.Windows.Forms.Label();
            this.buttonLineColor = new System.Windows.Forms.Button();
            this.labelMargin = new System.Windows.Forms.Label();
            this.numericMargin = new System.Windows.Forms.NumericUpDown();
            this.checkInactiveTransparency = new System.Windows.Forms.CheckBox();
            this.groupBackground.SuspendLayout();
            this.groupSymbol.SuspendLayout();
            this.groupLook.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBackground)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSymbol)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMargin)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBackground
            // 
            this.groupBackground.Controls.Add(this.pictureBackground);
            this.groupBackground.Controls.Add(this.buttonBackground);
            this.groupBackground.Controls.Add(this.buttonBackgroundNative);
            this.groupBackground.Location = new System.Drawing.Point(9, 7);
            this.groupBackground.Name = "groupBackground";
            this.groupBackground.Size = new System.Drawing.Size(150, 215);
            this.groupBackground.TabIndex = 0;
            this.groupBackground.TabStop = false;
            // Settings accepts only a background of this size.
            this.groupBackground.Text = "Background (126 × 159)";
            // 
            // pictureBackground
            // 
            this.pictureBackground.Location = new System.Drawing.Point(12, 19);
            this.pictureBackground.Name = "pictureBackground";
            this.pictureBackground.Size = new System.Drawing.Size(126, 159);
            this.pictureBackground.TabStop = false;
            // 
            // buttonBackground
            // 
            this.buttonBackground.Location = new System.Drawing.Point(12, 184);
            this.buttonBackground.Name = "buttonBackground";
            this.buttonBackground.Size = new System.Drawing.Size(62, 23);
            this.buttonBackground.TabIndex = 0;
            this.buttonBackground.Text = "Browse...";
            this.buttonBackground.UseVisualStyleBackColor = true;
            this.buttonBackground.Click += new System.EventHandler(this.buttonImage_Click);
            // 
            // buttonBackgroundNative
            // 
            this.buttonBackgroundNative.Location = new System.Drawing.Point(76, 184);
            this.buttonBackgroundNative.Name = "buttonBackgroundNative";
            this.buttonBackgroundNative.Size = new System.Drawing.Size(62, 23);
            this.buttonBackgroundNative.TabIndex = 1;
            this.buttonBackgroundNative.Text = "Default";
            this.buttonBackgroundNative.UseVisualStyleBackColor = true;
            this.buttonBackgroundNative.Click += new System.EventHandler(this.buttonBackgroundNative_Click);
            // 
            // groupSymbol
            // 
            this.groupSymbol.Controls.Add(this.pictureSymbol);
            this.groupSymbol.Controls.Add(this.buttonSymbol);
            this.groupSymbol.Controls.Add(this.buttonSymbolNative);
            this.groupSymbol.Location = new System.Drawing.Point(167, 7);
            this.groupSymbol.Name = "groupSymbol";
            this.groupSymbol.Size = new System.Drawing.Size(333, 52);
            this.groupSymbol.TabIndex = 1;
            this.groupSymbol.TabStop = false;
            // Settings accepts only a symbol of this size.
            this.groupSymbol.Text = "Symbol (23 × 23)";
            // 
            // pictureSymbol
            // 
            this.pictureSymbol.Location = new System.Drawing.Point(12, 20);
            this.pictureSymbol.Name = "pictureSymbol";
            this.pictureSymbol.Size = new System.Drawing.Size(23, 23);
            this.pictureSymbol.TabStop = false;
            // 
            // buttonSymbol
            // 
            this.buttonSymbol.Location = new System.Drawing.Point(45, 20);
            this.buttonSymbol.Name = "buttonSymbol";
            this.buttonSymbol.Size = new System.Drawing.Size(75, 23);
            this.buttonSymbol.TabIndex = 0;
            this.buttonSymbol.Text = "Browse...";
            this.buttonSymbol.UseVisualStyleBackColor = true;
            this.buttonSymbol.Click += new System.EventHandler(this.buttonImage_Click);
            // 
            // buttonSymbolNative
            // 
            this.buttonSymbolNative.Location = new System.Drawing.Point(126, 20);
            this.buttonSymbolNative.Name = "buttonSymbolNative";
            this.buttonSymbolNative.Size = new System.Drawing.Size(75, 23);
            this.buttonSymbolNative.TabIndex = 1;
            this.buttonSymbolNative.Text = "Default";
            this.buttonSymbolNative.UseVisualStyleBackColor = true;
            this.buttonSymbolNative.Click += new System.EventHandler(this.buttonSymbolNative_Click);
            // 
            // groupLook
            // 
            this.groupLook.Controls.Add(this.labelTextColour);
            this.groupLook.Controls.Add(this.buttonTextColour);
            this.groupLook.Controls.Add(this.labelLineColor);
            this.groupLook.Controls.Add(this.buttonLineColor);
            this.groupLook.Controls.Add(this.labelMargin);
            this.groupLook.Controls.Add(this.numericMargin);
            this.groupLook.Controls.Add(this.checkInactiveTransparency);
            this.groupLook.Location = new System.Drawing.Point(167, 65);
            this.groupLook.Name = "groupLook";
            this.groupLook.Size = new System.Drawing.Size(333, 157);
            this.groupLook.TabIndex = 2;
            this.groupLook.TabStop = false;
            this.groupLook.Text = "Appearance";
            // 
            // labelTextColour
            // 
            this.labelTextColour.AutoSize = true;
            this.labelTextColour.Location = new System.Drawing.Point(9, 24);
            this.labelTextColour.Name = "labelTextColour";
            this.labelTextColour.Text = "Text colour:";
            // 
            // buttonTextColour
            // 
            this.buttonTextColour.Location = new System.Drawing.Point(130, 19);
            this.buttonTextColour.Name = "buttonTextColour";
            this.buttonTextColour.Size = new System.Drawing.Size(50, 23);
            this.buttonTextColour.TabIndex = 0;
            this.buttonTextColour.Click += new System.EventHandler(this.buttonColour_Click);
            // 
            // labelLineColor
            // 
            this.labelLineColor.AutoSize = true;
            this.labelLineColor.Location = new System.Drawing.Point(9, 53);
            this.labelLineColor.Name = "labelLineColor";
            this.labelLineColor.Text = "Line colour:";
            // 
            // buttonLineColor
            // 
            this.buttonLineColor.Location = new System.Drawing.Point(130, 48);
            this.buttonLineColor.Name = "buttonLineColor";
            this.buttonLineColor.Size = new System.Drawing.Size(50, 23);
            this.buttonLineColor.TabIndex = 1;
            this.buttonLineColor.Click += new System.EventHandler(this.buttonColour_Click);
            // 
            // labelMargin
            // 
            this.labelMargin.AutoSize = true;
            this.labelMargin.Location = new System.Drawing.Point(9, 82);
            this.labelMargin.Name = "labelMargin";
            this.labelMargin.Text = "Margin:";
            // 
            // numericMargin
            // 
            this.numericMargin.Location = new System.Drawing.Point(130, 80);
            // Display.Border takes only 4 to 10.
            this.numericMargin.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericMargin.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.numericMargin.Name = "numericMargin";
            this.numericMargin.Size = new System.Drawing.Size(50, 20);
            this.numericMargin.TabIndex = 2;
            // 
            // checkInactiveTransparency
            // 
            this.checkInactiveTransparency.AutoSize = true;
            this.checkInactiveTransparency.Location = new System.Drawing.Point(12, 112);
            this.checkInactiveTransparency.Name = "checkInactiveTransparency";
            this.checkInactiveTransparency.TabIndex = 3;
            this.checkInactiveTransparency.Text = "Transparent when inactive";
            this.checkInactiveTransparency.UseVisualStyleBackColor = true;
            // 
            // Skin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBackground);
            this.Controls.Add(this.groupSymbol);
            this.Controls.Add(this.groupLook);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "Skin";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBackground)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSymbol)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMargin)).EndInit();
            this.groupBackground.ResumeLayout(false);
            this.groupSymbol.ResumeLayout(false);
            this.groupLook.ResumeLayout(false);
            this.groupLook.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code

        public Skin()
        {
            InitializeComponent();
            // Skips reading Settings when the designer builds the control.
            if (DesignMode) return;
            ShowImagesAndColours();
            numericMargin.Value = Settings.Instance.Margin;
            checkInactiveTransparency.Checked = Settings.Instance.InactiveTransparency;
            // Hooked only after the current values are shown, so showing them stores nothing.
            numericMargin.ValueChanged += new EventHandler(numericMargin_ValueChanged);
            checkInactiveTransparency.CheckedChanged += new EventHandler(checkInactiveTransparency_CheckedChanged);
        }

        private void ShowImagesAndColours()
        {
            // Read back from Settings, so these show what Settings kept, not what was chosen.
            pictureBackground.Image = Settings.Instance.Background;
            pictureSymbol.Image = Settings.Instance.Symbol;
            buttonTextColour.BackColor = Settings.Instance.TextColour;
            buttonLineColor.BackColor = Settings.Instance.LineColor;
        }

        private void Reskin()
        {
            ShowImagesAndColours();
            if (ReskinRequired != null)
                ReskinRequired(this, EventArgs.Empty);
        }

        #region eventhandlery

        /// <summary>
        /// Shared by both Browse buttons. Settings keeps the current image when the file has the
        /// wrong size or can't be read.
        /// </summary>
        private void buttonImage_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Images|*.png;*.gif;*.jpg;*.jpeg;*.bmp";
                // Cancelling leaves Settings untouched and raises no ReskinRequired.
                if (dialog.ShowDialog() != DialogResult.OK) return;
                // Any sender other than buttonBackground is treated as the symbol button.
                if (sender == buttonBackground)
                    Settings.Instance.BackgroundOverride(dialog.FileName);
                else
                    Settings.Instance.SymbolOverride(dialog.FileName);
            }
            Reskin();
        }

        private void buttonBackgroundNative_Click(object sender, EventArgs e)
        {
            // Settings restores its default image, and Reskin then shows it.
            Settings.Instance.BackgroundToNative();
            Reskin();
        }

        private void buttonSymbolNative_Click(object sender, EventArgs e)
        {
            Settings.Instance.SymbolToNative();
            Reskin();
        }

        /// <summary>
        /// Shared by both colour buttons; each shows its colour as its background.
        /// </summary>
        private void buttonColour_Click(object sender, EventArgs e)
        {
            using (ColorDialog dialog = new ColorDialog())
            {
                // The dialog opens on the colour the button shows, which Reskin keeps equal to the
                // one in Settings.
                dialog.Color = ((Button)sender).BackColor;
                if (dialog.ShowDialog() != DialogResult.OK) return;
                if (sender == buttonTextColour)
                    Settings.Instance.TextColour = dialog.Color;
                else
                    Settings.Instance.LineColor = dialog.Color;
            }
            Reskin();
        }

        private void numericMargin_ValueChanged(object sender, EventArgs e)
        {
            // The control keeps its value between 4 and 10, so the conversion to int is exact.
            Settings.Instance.Margin = Convert.ToInt32(numericMargin.Value);
            Reskin();
        }

        private void checkInactiveTransparency_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Instance.InactiveTransparency = checkInactiveTransparency.Checked;
            Reskin();
        }

        #endregion eventhandlery
    }
}
