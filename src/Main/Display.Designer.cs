
namespace Wellara.FeedViewer.Main
{
    partial class Display
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
                Inbox.Instance.CountChanged -= new System.EventHandler<InboxStateEventArgs>(Inbox_CountChanged);
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelCount = new System.Windows.Forms.Label();
            this.pictureBoxSymbol = new System.Windows.Forms.PictureBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelFeed = new System.Windows.Forms.Label();
            this.reader = new Reader();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSymbol)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCount
            // 
            this.labelCount.BackColor = System.Drawing.Color.Transparent;
            this.labelCount.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
            this.labelCount.ForeColor = System.Drawing.Color.White;
            this.labelCount.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelCount.Location = new System.Drawing.Point(4, 7);
            this.labelCount.Margin = new System.Windows.Forms.Padding(0);
            this.labelCount.Name = "labelCount";
            this.labelCount.Size = new System.Drawing.Size(111, 14);
            this.labelCount.TabIndex = 2;
            this.labelCount.Visible = false;
            // 
            // pictureBoxSymbol
            // 
            this.pictureBoxSymbol.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxSymbol.Image = Properties.Resources.symbol;
            this.pictureBoxSymbol.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBoxSymbol.Location = new System.Drawing.Point(46, 45);
            this.pictureBoxSymbol.Name = "pictureBoxSymbol";
            this.pictureBoxSymbol.Size = new System.Drawing.Size(23, 23);
            this.pictureBoxSymbol.TabIndex = 33;
            this.pictureBoxSymbol.TabStop = false;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.BackColor = System.Drawing.Color.Transparent;
            this.labelStatus.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelStatus.Location = new System.Drawing.Point(25, 75);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(62, 14);
            this.labelStatus.TabIndex = 34;
            this.labelStatus.Text = "Initializing";
            // 
            // labelFeed
            // 
            this.labelFeed.BackColor = System.Drawing.Color.Transparent;
            this.labelFeed.Font = new System.Drawing.Font("Tahoma", 6.75F);
            this.labelFeed.ForeColor = System.Drawing.Color.White;
            this.labelFeed.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelFeed.Location = new System.Drawing.Point(9, 4);
            this.labelFeed.Margin = new System.Windows.Forms.Padding(0);
            this.labelFeed.Name = "labelFeed";
            this.labelFeed.Size = new System.Drawing.Size(101, 21);
            this.labelFeed.TabIndex = 32;
            this.labelFeed.Visible = false;
            // 
            // reader
            // 
            this.reader.Location = new System.Drawing.Point(1, 25);
            this.reader.Margin = new System.Windows.Forms.Padding(0);
            this.reader.Name = "reader";
            this.reader.Size = new System.Drawing.Size(115, 125);
            this.reader.TabIndex = 35;
            this.reader.Visible = false;
            // 
            // Display
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelFeed);
            this.Controls.Add(this.pictureBoxSymbol);
            this.Controls.Add(this.labelCount);
            this.Controls.Add(this.reader);
            this.DoubleBuffered = true;
            this.Location = new System.Drawing.Point(4, 4);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Display";
            this.Size = new System.Drawing.Size(119, 152);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSymbol)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelCount;
        private System.Windows.Forms.PictureBox pictureBoxSymbol;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelFeed;
        private Reader reader;
    }
}
