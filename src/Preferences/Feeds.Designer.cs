using Wellara.FeedViewer.Properties;

namespace Wellara.FeedViewer.Preferences {
internal sealed partial class Feeds {
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.TabControl tabsFeed;
	private System.Windows.Forms.TabPage tabFeed;
	private System.Windows.Forms.Label labelNoCategories;
	private System.Windows.Forms.CheckedListBox categoryiesBox;
	private System.Windows.Forms.Button buttonExport;
	private System.Windows.Forms.Button buttonImport;
	private System.Windows.Forms.TabPage tabCategoryies;
	private System.Windows.Forms.PictureBox pictureLogo;
	private System.Windows.Forms.RadioButton radioReceiveNewOnly;
	private System.Windows.Forms.RadioButton radioReceiveAll;
	private System.Windows.Forms.Button buttonCategoryies;
	private System.Windows.Forms.Label labelFeedName;
	private System.Windows.Forms.Button buttonSelectAll;
	private ScrollListBox listfeeds;
	private Switch switch1;
	private Switch switch7;
	private Switch switch6;
	private Switch switch5;
	private Switch switch4;
	private Switch switch3;
	private Switch switch2;
	private Switch switch8;
	private System.Windows.Forms.Label labelUrl;
	private System.Windows.Forms.Button buttonDelete;
	private System.Windows.Forms.Button buttonAdd;
	private System.Windows.Forms.TextBox textBoxFeedUrl;
	private System.Windows.Forms.PictureBox vtext;
	private System.Windows.Forms.Button buttonDeselectAll;

	private void InitializeComponent(  ) {
		this.tabsFeed = new System.Windows.Forms.TabControl(  );
		this.tabFeed = new System.Windows.Forms.TabPage(  );
		this.switch8 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.switch7 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.switch6 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.switch5 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.switch4 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.switch3 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.switch2 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.switch1 = new Wellara.FeedViewer.Preferences.Switch(  );
		this.buttonExport = new System.Windows.Forms.Button(  );
		this.buttonImport = new System.Windows.Forms.Button(  );
		this.pictureLogo = new System.Windows.Forms.PictureBox(  );
		this.radioReceiveNewOnly = new System.Windows.Forms.RadioButton(  );
		this.radioReceiveAll = new System.Windows.Forms.RadioButton(  );
		this.buttonCategoryies = new System.Windows.Forms.Button(  );
		this.listfeeds = new Wellara.FeedViewer.Preferences.ScrollListBox(  );
		this.labelUrl = new System.Windows.Forms.Label(  );
		this.buttonDelete = new System.Windows.Forms.Button(  );
		this.buttonAdd = new System.Windows.Forms.Button(  );
		this.textBoxFeedUrl = new System.Windows.Forms.TextBox(  );
		this.vtext = new System.Windows.Forms.PictureBox(  );
		this.tabCategoryies = new System.Windows.Forms.TabPage(  );
		this.buttonDeselectAll = new System.Windows.Forms.Button(  );
		this.buttonSelectAll = new System.Windows.Forms.Button(  );
		this.labelFeedName = new System.Windows.Forms.Label(  );
		this.labelNoCategories = new System.Windows.Forms.Label(  );
		this.categoryiesBox = new System.Windows.Forms.CheckedListBox(  );
		this.tabsFeed.SuspendLayout(  );
		this.tabFeed.SuspendLayout(  );
		( (System.ComponentModel.ISupportInitialize)( this.pictureLogo ) ).BeginInit(  );
		( (System.ComponentModel.ISupportInitialize)( this.vtext ) ).BeginInit(  );
		this.tabCategoryies.SuspendLayout(  );
		this.SuspendLayout(  );
		// 
		// tabsFeed
		// 
		this.tabsFeed.Controls.Add( this.tabFeed );
		this.tabsFeed.Controls.Add( this.tabCategoryies );
		this.tabsFeed.Location = new System.Drawing.Point( 2, 4 );
		this.tabsFeed.Name = "tabsFeed";
		this.tabsFeed.SelectedIndex = 0;
		this.tabsFeed.Size = new System.Drawing.Size( 504, 223 );
		this.tabsFeed.TabIndex = 5;
		this.tabsFeed.SelectedIndexChanged += tabs_SelectedIndexChanged;
		// 
		// tabFeed
		// 
		this.tabFeed.Controls.Add( this.switch8 );
		this.tabFeed.Controls.Add( this.switch7 );
		this.tabFeed.Controls.Add( this.switch6 );
		this.tabFeed.Controls.Add( this.switch5 );
		this.tabFeed.Controls.Add( this.switch4 );
		this.tabFeed.Controls.Add( this.switch3 );
		this.tabFeed.Controls.Add( this.switch2 );
		this.tabFeed.Controls.Add( this.switch1 );
		this.tabFeed.Controls.Add( this.buttonExport );
		this.tabFeed.Controls.Add( this.buttonImport );
		this.tabFeed.Controls.Add( this.pictureLogo );
		this.tabFeed.Controls.Add( this.radioReceiveNewOnly );
		this.tabFeed.Controls.Add( this.radioReceiveAll );
		this.tabFeed.Controls.Add( this.buttonCategoryies );
		this.tabFeed.Controls.Add( this.listfeeds );
		this.tabFeed.Controls.Add( this.labelUrl );
		this.tabFeed.Controls.Add( this.buttonDelete );
		this.tabFeed.Controls.Add( this.buttonAdd );
		this.tabFeed.Controls.Add( this.textBoxFeedUrl );
		this.tabFeed.Controls.Add( this.vtext );
		this.tabFeed.Location = new System.Drawing.Point( 4, 22 );
		this.tabFeed.Name = "tabFeed";
		this.tabFeed.Padding = new System.Windows.Forms.Padding( 3 );
		this.tabFeed.Size = new System.Drawing.Size( 496, 197 );
		this.tabFeed.TabIndex = 0;
		this.tabFeed.Text = "Feed";
		this.tabFeed.UseVisualStyleBackColor = true;
		// 
		// switch8
		// 
		this.switch8.Location = new System.Drawing.Point( 3, 171 );
		this.switch8.Name = "switch8";
		this.switch8.Size = new System.Drawing.Size( 30, 13 );
		this.switch8.TabIndex = 24;
		this.switch8.Text = "switch8";
		this.switch8.Value = false;
		this.switch8.ValueChanged += switch_ValueChanged;
		// 
		// switch7
		// 
		this.switch7.Location = new System.Drawing.Point( 3, 158 );
		this.switch7.Name = "switch7";
		this.switch7.Size = new System.Drawing.Size( 30, 13 );
		this.switch7.TabIndex = 23;
		this.switch7.Text = "switch7";
		this.switch7.Value = false;
		this.switch7.ValueChanged += switch_ValueChanged;
		// 
		// switch6
		// 
		this.switch6.Location = new System.Drawing.Point( 3, 145 );
		this.switch6.Name = "switch6";
		this.switch6.Size = new System.Drawing.Size( 30, 13 );
		this.switch6.TabIndex = 22;
		this.switch6.Text = "switch6";
		this.switch6.Value = false;
		this.switch6.ValueChanged += switch_ValueChanged;
		// 
		// switch5
		// 
		this.switch5.Location = new System.Drawing.Point( 3, 132 );
		this.switch5.Name = "switch5";
		this.switch5.Size = new System.Drawing.Size( 30, 13 );
		this.switch5.TabIndex = 21;
		this.switch5.Text = "switch5";
		this.switch5.Value = false;
		this.switch5.ValueChanged += switch_ValueChanged;
		// 
		// switch4
		// 
		this.switch4.Location = new System.Drawing.Point( 3, 119 );
		this.switch4.Name = "switch4";
		this.switch4.Size = new System.Drawing.Size( 30, 13 );
		this.switch4.TabIndex = 20;
		this.switch4.Text = "switch4";
		this.switch4.Value = false;
		this.switch4.ValueChanged += switch_ValueChanged;
		// 
		// switch3
		// 
		this.switch3.Location = new System.Drawing.Point( 3, 106 );
		this.switch3.Name = "switch3";
		this.switch3.Size = new System.Drawing.Size( 30, 13 );
		this.switch3.TabIndex = 19;
		this.switch3.Text = "switch3";
		this.switch3.Value = false;
		this.switch3.ValueChanged += switch_ValueChanged;
		// 
		// switch2
		// 
		this.switch2.Location = new System.Drawing.Point( 3, 93 );
		this.switch2.Name = "switch2";
		this.switch2.Size = new System.Drawing.Size( 30, 13 );
		this.switch2.TabIndex = 18;
		this.switch2.Text = "switch2";
		this.switch2.Value = false;
		this.switch2.ValueChanged += switch_ValueChanged;
		// 
		// switch1
		// 
		this.switch1.Location = new System.Drawing.Point( 3, 80 );
		this.switch1.Name = "switch1";
		this.switch1.Size = new System.Drawing.Size( 30, 13 );
		this.switch1.TabIndex = 17;
		this.switch1.Text = "switch1";
		this.switch1.Value = false;
		this.switch1.ValueChanged += switch_ValueChanged;
		// 
		// buttonExport
		// 
		this.buttonExport.Location = new System.Drawing.Point( 415, 164 );
		this.buttonExport.Name = "buttonExport";
		this.buttonExport.Size = new System.Drawing.Size( 75, 23 );
		this.buttonExport.TabIndex = 16;
		this.buttonExport.Text = "Export";
		this.buttonExport.UseVisualStyleBackColor = true;
		this.buttonExport.Click += exportSubscription;
		// 
		// buttonImport
		// 
		this.buttonImport.Location = new System.Drawing.Point( 415, 136 );
		this.buttonImport.Name = "buttonImport";
		this.buttonImport.Size = new System.Drawing.Size( 75, 23 );
		this.buttonImport.TabIndex = 15;
		this.buttonImport.Text = "Import";
		this.buttonImport.UseVisualStyleBackColor = true;
		this.buttonImport.Click += importSubscription;
		// 
		// pictureLogo
		// 
		this.pictureLogo.Image = Resources.logo;
		this.pictureLogo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.pictureLogo.Location = new System.Drawing.Point( 190, 10 );
		this.pictureLogo.Name = "pictureLogo";
		this.pictureLogo.Size = new System.Drawing.Size( 117, 15 );
		this.pictureLogo.TabIndex = 12;
		this.pictureLogo.TabStop = false;
		// 
		// radioReceiveNewOnly
		// 
		this.radioReceiveNewOnly.AutoSize = true;
		this.radioReceiveNewOnly.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.radioReceiveNewOnly.Location = new System.Drawing.Point( 34, 32 );
		this.radioReceiveNewOnly.Name = "radioReceiveNewOnly";
		this.radioReceiveNewOnly.Size = new System.Drawing.Size( 158, 17 );
		this.radioReceiveNewOnly.TabIndex = 14;
		this.radioReceiveNewOnly.Text = "Receive new headlines only";
		this.radioReceiveNewOnly.UseVisualStyleBackColor = true;
		this.radioReceiveNewOnly.Visible = false;
		// 
		// radioReceiveAll
		// 
		this.radioReceiveAll.AutoSize = true;
		this.radioReceiveAll.Checked = true;
		this.radioReceiveAll.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.radioReceiveAll.Location = new System.Drawing.Point( 34, 9 );
		this.radioReceiveAll.Name = "radioReceiveAll";
		this.radioReceiveAll.Size = new System.Drawing.Size( 126, 17 );
		this.radioReceiveAll.TabIndex = 13;
		this.radioReceiveAll.TabStop = true;
		this.radioReceiveAll.Text = "Receive all headlines";
		this.radioReceiveAll.UseVisualStyleBackColor = true;
		this.radioReceiveAll.Visible = false;
		// 
		// buttonCategoryies
		// 
		this.buttonCategoryies.Enabled = false;
		this.buttonCategoryies.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.buttonCategoryies.Location = new System.Drawing.Point( 415, 108 );
		this.buttonCategoryies.Name = "buttonCategoryies";
		this.buttonCategoryies.Size = new System.Drawing.Size( 75, 23 );
		this.buttonCategoryies.TabIndex = 9;
		this.buttonCategoryies.Text = "Categoryies";
		this.buttonCategoryies.UseVisualStyleBackColor = true;
		this.buttonCategoryies.Click += categoryiesButton_Click;
		// 
		// listfeeds
		// 
		this.listfeeds.Location = new System.Drawing.Point( 34, 79 );
		this.listfeeds.Name = "listfeeds";
		this.listfeeds.Size = new System.Drawing.Size( 374, 108 );
		this.listfeeds.TabIndex = 8;
		this.listfeeds.Scroll += listfeeds_Scroll;
		this.listfeeds.Click += listfeeds_Click;
		this.listfeeds.SelectedIndexChanged += listfeeds_SelectedIndexChanged;
		// 
		// labelUrl
		// 
		this.labelUrl.Cursor = System.Windows.Forms.Cursors.Hand;
		this.labelUrl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.labelUrl.Location = new System.Drawing.Point( 34, 32 );
		this.labelUrl.Name = "labelUrl";
		this.labelUrl.Size = new System.Drawing.Size( 374, 17 );
		this.labelUrl.TabIndex = 5;
		this.labelUrl.Click += labelUrl_Click;
		// 
		// buttonDelete
		// 
		this.buttonDelete.Enabled = false;
		this.buttonDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.buttonDelete.Location = new System.Drawing.Point( 415, 80 );
		this.buttonDelete.Name = "buttonDelete";
		this.buttonDelete.Size = new System.Drawing.Size( 75, 23 );
		this.buttonDelete.TabIndex = 4;
		this.buttonDelete.Text = "Delete";
		this.buttonDelete.UseVisualStyleBackColor = true;
		this.buttonDelete.Click += deleteFeed_Click;
		// 
		// buttonAdd
		// 
		this.buttonAdd.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.buttonAdd.Enabled = false;
		this.buttonAdd.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.buttonAdd.Location = new System.Drawing.Point( 415, 52 );
		this.buttonAdd.Name = "buttonAdd";
		this.buttonAdd.Size = new System.Drawing.Size( 75, 23 );
		this.buttonAdd.TabIndex = 3;
		this.buttonAdd.Text = "Add";
		this.buttonAdd.UseVisualStyleBackColor = true;
		this.buttonAdd.Click += addFeed_Click;
		// 
		// textBoxFeedUrl
		// 
		this.textBoxFeedUrl.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
		this.textBoxFeedUrl.Location = new System.Drawing.Point( 34, 54 );
		this.textBoxFeedUrl.Name = "textBoxFeedUrl";
		this.textBoxFeedUrl.Size = new System.Drawing.Size( 374, 20 );
		this.textBoxFeedUrl.TabIndex = 0;
		this.textBoxFeedUrl.TextChanged += texturl_TextChanged;
		this.textBoxFeedUrl.Enter += texturl_Enter;
		this.textBoxFeedUrl.KeyPress += texturl_KeyPress;
		this.textBoxFeedUrl.Leave += texturl_Leave;
		// 
		// vtext
		// 
		this.vtext.Image = Resources.vtext_en;
		this.vtext.Location = new System.Drawing.Point( 4, 17 );
		this.vtext.Name = "vtext";
		this.vtext.Size = new System.Drawing.Size( 26, 58 );
		this.vtext.TabIndex = 25;
		this.vtext.TabStop = false;
		// 
		// tabCategoryies
		// 
		this.tabCategoryies.Controls.Add( this.buttonDeselectAll );
		this.tabCategoryies.Controls.Add( this.buttonSelectAll );
		this.tabCategoryies.Controls.Add( this.labelFeedName );
		this.tabCategoryies.Controls.Add( this.labelNoCategories );
		this.tabCategoryies.Controls.Add( this.categoryiesBox );
		this.tabCategoryies.Location = new System.Drawing.Point( 4, 22 );
		this.tabCategoryies.Name = "tabCategoryies";
		this.tabCategoryies.Size = new System.Drawing.Size( 496, 197 );
		this.tabCategoryies.TabIndex = 3;
		this.tabCategoryies.Text = "Feed categoryies";
		this.tabCategoryies.UseVisualStyleBackColor = true;
		// 
		// buttonDeselectAll
		// 
		this.buttonDeselectAll.Location = new System.Drawing.Point( 328, 2 );
		this.buttonDeselectAll.Name = "buttonDeselectAll";
		this.buttonDeselectAll.Size = new System.Drawing.Size( 85, 21 );
		this.buttonDeselectAll.TabIndex = 18;
		this.buttonDeselectAll.Text = "Deselect all";
		this.buttonDeselectAll.UseVisualStyleBackColor = true;
		this.buttonDeselectAll.Visible = false;
		this.buttonDeselectAll.Click += buttonDeselectAll_Click;
		// 
		// buttonSelectAll
		// 
		this.buttonSelectAll.Location = new System.Drawing.Point( 419, 2 );
		this.buttonSelectAll.Name = "buttonSelectAll";
		this.buttonSelectAll.Size = new System.Drawing.Size( 75, 21 );
		this.buttonSelectAll.TabIndex = 17;
		this.buttonSelectAll.Text = "Select all";
		this.buttonSelectAll.UseVisualStyleBackColor = true;
		this.buttonSelectAll.Visible = false;
		this.buttonSelectAll.Click += buttonSelectAll_Click;
		// 
		// labelFeedName
		// 
		this.labelFeedName.AutoSize = true;
		this.labelFeedName.Font = new System.Drawing.Font( "Trebuchet MS", 9.75F, ( ( System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic ) ) );
		this.labelFeedName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.labelFeedName.Location = new System.Drawing.Point( 5, 3 );
		this.labelFeedName.Name = "labelFeedName";
		this.labelFeedName.Size = new System.Drawing.Size( 75, 18 );
		this.labelFeedName.TabIndex = 4;
		this.labelFeedName.Text = "Feed name";
		this.labelFeedName.Visible = false;
		// 
		// labelNoCategories
		// 
		this.labelNoCategories.AutoSize = true;
		this.labelNoCategories.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.labelNoCategories.Location = new System.Drawing.Point( 140, 84 );
		this.labelNoCategories.Name = "labelNoCategories";
		this.labelNoCategories.Size = new System.Drawing.Size( 201, 13 );
		this.labelNoCategories.TabIndex = 0;
		this.labelNoCategories.Text = "No feed to determine categories selected";
		// 
		// categoryiesBox
		// 
		this.categoryiesBox.CheckOnClick = true;
		this.categoryiesBox.FormattingEnabled = true;
		this.categoryiesBox.Location = new System.Drawing.Point( 1, 25 );
		this.categoryiesBox.Name = "categoryiesBox";
		this.categoryiesBox.Size = new System.Drawing.Size( 492, 169 );
		this.categoryiesBox.TabIndex = 1;
		this.categoryiesBox.Visible = false;
		this.categoryiesBox.ItemCheck += categoryiesBox_ItemCheck;
		// 
		// Feeds
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add( this.tabsFeed );
		this.Location = new System.Drawing.Point( 0, 0 );
		this.Name = "Feeds";
		this.tabsFeed.ResumeLayout( false );
		this.tabFeed.ResumeLayout( false );
		this.tabFeed.PerformLayout(  );
		( (System.ComponentModel.ISupportInitialize)( this.pictureLogo ) ).EndInit(  );
		( (System.ComponentModel.ISupportInitialize)( this.vtext ) ).EndInit(  );
		this.tabCategoryies.ResumeLayout( false );
		this.tabCategoryies.PerformLayout(  );
		this.ResumeLayout( false );
	}
}
}
