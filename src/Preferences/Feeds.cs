/*
 * A preferences control for managing feed subscriptions. It adds a feed from a typed URL, deletes
 * the selected feed, sets a per-feed priority through eight switches lined up with the visible
 * list rows, edits a feed's categories, and imports or exports OPML. Adding runs on the thread
 * pool: AddFeed fetches the URL and either subscribes to it as a feed or pulls feed links from the
 * page into a chooser dialog, and a choice in that dialog queues AddFeed again. The feed list is
 * rebuilt when Subscription changes or a download finishes; these handlers are attached in the
 * constructor and detached in Dispose. The URL box shows a gray prompt that is cleared when the
 * box gains focus and put back when the box is left empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Wellara.FeedViewer.Properties;
using Wellara.FeedViewer.Utils;

namespace Wellara.FeedViewer.Preferences {
internal sealed partial class Feeds : PreferencesControl {
	/// <summary>
	/// Position matters: switches[i] belongs to the list item at listfeeds.TopIndex + i, so the
	/// order here must match the switches' top-to-bottom layout.
	/// </summary>
	private readonly List<Switch> switches;

	/// <summary>
	/// Raised only after an OPML import has finished without error and settings have been saved,
	/// and it is raised on the import thread.
	/// </summary>
	public event EventHandler FeedsDownloadRequest;

	/// <summary>
	/// Detaching from the Kernel and Subscription singletons keeps them from calling handlers on a
	/// disposed control. The DesignMode test matches the constructor, which only attaches outside
	/// design mode.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		if( disposing && components != null ) {
			components.Dispose(  );
		}
		if( disposing && !DesignMode ) {
			Kernel.Instance.DownloadStatusChanged -= Kernel_DownloadStatusChanged;
			Subscription.Instance.Changed -= RefreshFeedList;
		}
		base.Dispose( disposing );
	}

	/// <summary>
	/// The order is required: LocalizeComponent overwrites texts set by InitializeComponent, and
	/// switches must exist before InitializeFeedList, which calls listfeeds_Scroll and indexes that
	/// list.
	/// </summary>
	public Feeds(  ) {
		InitializeComponent(  );
		LocalizeComponent(  );

		switches = new List<Switch> { 
			{ 
				switch1
			}, 
			{ 
				switch2
			}, 
			{ 
				switch3
			}, 
			{ 
				switch4
			}, 
			{ 
				switch5
			}, 
			{ 
				switch6
			}, 
			{ 
				switch7
			}, 
			{ 
				switch8
			}
		};

		if( DesignMode ) {
			return;
		}

		InitializeFeedList(  );
		TextUrlInfo(  );
		Kernel.Instance.DownloadStatusChanged += Kernel_DownloadStatusChanged;
		Subscription.Instance.Changed += RefreshFeedList;
	}

	/// <summary>
	/// Only the Finished status rebuilds the list. RefreshFeedList moves itself to the UI thread
	/// when needed.
	/// </summary>
	private void Kernel_DownloadStatusChanged( DownloadStatus e ) {
		if( e == DownloadStatus.Finished ) {
			RefreshFeedList( this, EventArgs.Empty );
		}
	}

	internal static Uri CreateUri( string url ) {
		if( String.IsNullOrEmpty( url ) ) {
			return null;
		}

		Uri uri;
		if( Uri.TryCreate( url, UriKind.Absolute, out uri ) ) {
			return uri;
		}

		if( url.Contains( "." ) && url.IndexOf( "." ) < ( url.Length - 1 ) ) {
			if( !url.StartsWith( "http://" ) ) {
				if( !url.StartsWith( "www." ) ) {
					url = "www." + url;
				}
				url = "http://" + url;
			}

			if( Uri.TryCreate( url, UriKind.Absolute, out uri ) ) {
				return uri;
			}
		}

		return null;
	}

	/// <summary>
	/// Thread-pool entry point. The array holds the URL, the receive-new-only flag and, when it has
	/// three entries, the display name; otherwise the name is null.
	/// </summary>
	private void AddFeed( object parameter ) {
		object[] parameters = parameter as object[];
		if( parameter != null ) {
			string feedUrl = (string)parameters[ 0 ];
			bool receiveNewOnly = (bool)parameters[ 1 ];
			string name = parameters.Length == 3 ? (string)parameters[ 2 ] : null;
			AddFeed( feedUrl, name, receiveNewOnly );
		}
	}

	/// <summary>
	/// Any failure while building the request or reading the response is shown as the no-feed
	/// warning. When the response has a feed content type, the feed is registered before its
	/// headlines are parsed, so a parse error shows its message but leaves the feed subscribed.
	/// Each headline is either only marked read (receive new only) or added. Any other content is
	/// treated as a page to search for feed links.
	/// </summary>
	private void AddFeed( string feedUrl, string name, bool receiveNewOnly ) {
		Uri uri;
		try {
			uri = CreateUri( feedUrl );
			if( uri == null ) {
				return;
			}
			// A URI whose scheme does not produce an HttpWebRequest makes this cast throw, and the
			// outer catch reports that as the no-feed warning.
			HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create( uri );
			webReq.UserAgent = Application.ProductName + " " + Application.ProductVersion;

			using( WebResponse webRes = webReq.GetResponse(  ) ) {
				if( Downloader.Instance.IsFeedContentType( webRes.ContentType ) ) {
					Kernel.Instance.Preferences_AddFeed( uri, name );
					try {
						foreach( Headline item in Downloader.Instance.ReceiveFeed( webReq.RequestUri, webRes.GetResponseStream(  ) ) ) {
							if( receiveNewOnly ) {
								Read.Instance.MarkAsRead( item );
							}
							else {
								Kernel.Instance.AddHeadline( item );
							}
						}
					} catch( Exception ex ) {
						MessageBox.Show( ex.Message, Misc.Text( 5 ), MessageBoxButtons.OK, MessageBoxIcon.Error );
					}
				}
				else {
					List<FeedLink> extractFeedUrls;
					try {
						// The page is decoded as UTF-8 only when the content type mentions utf-8;
						// otherwise the system default encoding is used.
						extractFeedUrls = new List<FeedLink>( Downloader.Instance.ExtractFeedUrls( uri, webRes.ContentType.ToLower(  ).Contains( "utf-8" ) ? Encoding.UTF8 : Encoding.Default, webRes.GetResponseStream(  ) ) );
						ShowSelectDialog( extractFeedUrls, receiveNewOnly );
					} catch( Exception ) {
						MessageBox.Show( Misc.Text( Resources.NoFeedFromURLWarning ), Misc.Text( Resources.Error_caption ), MessageBoxButtons.OK, MessageBoxIcon.Information );
					}
				}
			}
		} catch( Exception ) {
			MessageBox.Show( Misc.Text( Resources.NoFeedFromURLWarning ), Misc.Text( Resources.Error_caption ), MessageBoxButtons.OK, MessageBoxIcon.Information );
		}
	}

	private delegate void ShowSelectDialogDelegate( List<FeedLink> feeds, bool receiveNewOnly );

	/// <summary>
	/// The method hands itself as a delegate, with its arguments, to
	/// Misc.ThrowWhenExecuteOnForeground and builds the dialog only when that call returns true. No
	/// links gives the warning. Exactly one link is added straight away without asking.
	/// </summary>
	private void ShowSelectDialog( List<FeedLink> feeds, bool receiveNewOnly ) {
		if( Misc.ThrowWhenExecuteOnForeground( this, new ShowSelectDialogDelegate( ShowSelectDialog ), feeds, receiveNewOnly ) ) {
			if( feeds.Count == 0 ) {
				MessageBox.Show( Misc.Text( Resources.NoFeedFromURLWarning ), Misc.Text( Resources.Error_caption ), MessageBoxButtons.OK, MessageBoxIcon.Information );
				return;
			}
			if( feeds.Count == 1 ) {
				ThreadPool.QueueUserWorkItem( AddFeed, new object[] { feeds[ 0 ].Url.ToString(  ), receiveNewOnly, feeds[ 0 ].Name } );
				return;
			}

			// The modeless dialog is 50 pixels tall per link plus 32. For example, three links
			// give a height of 182.
			Form dialogForm = new Form {
				Size = new System.Drawing.Size( 510, ( 50 * feeds.Count ) + 32 ),
				FormBorderStyle = FormBorderStyle.FixedDialog,
				StartPosition = FormStartPosition.CenterScreen,
				Text = Misc.Text( Resources.ChooseFeedURL_short ),
				MaximizeBox = false,
				MinimizeBox = false
			};
			for( int i = 0; i < feeds.Count; i++ ) {
				FeedLink item = feeds[ i ];
				// Each link carries the data its click needs: CausesValidation holds the
				// receive-new-only flag and Tag holds the dialog. The URL is HTML-decoded here,
				// and that decoded text is what gets fetched later.
				CommandLink commandLink = new CommandLink {
					Name = "commandLink" + i,
					Size = new System.Drawing.Size( 500, 50 ),
					Location = new System.Drawing.Point( 2, ( i * 50 ) + 2 ),
					Image = Resources.arrow,
					ImageVerticalAlign = CommandLink.VerticalAlign.Middle,
					BackColor = System.Drawing.Color.Transparent,
					HeaderText = HttpUtility.HtmlDecode( item.Name ),
					DescriptionText = HttpUtility.HtmlDecode( item.Url.ToString(  ) ),
					CausesValidation = receiveNewOnly,
					Tag = dialogForm
				};
				commandLink.Click += CommandLink_Click;
				dialogForm.Controls.Add( commandLink );
			}
			dialogForm.Show(  );
		}
	}

	/// <summary>
	/// Closes the dialog first, then queues AddFeed with the link's URL, flag and name.
	/// </summary>
	private void CommandLink_Click( object sender, EventArgs e ) {
		CommandLink commandLink = sender as CommandLink;
		if( commandLink != null ) {
			Form dialogForm = commandLink.Tag as Form;
			if( dialogForm != null ) {
				dialogForm.Close(  );
				ThreadPool.QueueUserWorkItem( AddFeed, new object[] { commandLink.DescriptionText, commandLink.CausesValidation, commandLink.HeaderText } );
			}
		}
	}

	/// <summary>
	/// The duplicate check runs only when the text already parses as an absolute URI. A bare host
	/// such as "example.com" is expanded later by CreateUri and is not checked here. The box is
	/// cleared right away, not when the background add finishes. Clearing it fires TextChanged,
	/// which keeps Add disabled until new valid text is entered.
	/// </summary>
	private void addFeed_Click( object sender, EventArgs e ) {
		string feedUrl = textBoxFeedUrl.Text;
		if( String.IsNullOrEmpty( feedUrl ) ) {
			return;
		}

		Uri uri;
		if( Uri.TryCreate( feedUrl, UriKind.Absolute, out uri ) ) {
			if( Subscription.Instance.IsSubscribedFeed( uri ) ) {
				MessageBox.Show( Misc.Text( Resources.WarningAlreadySubscribed ), Misc.Text( Resources.WarningAlreadySubscribed_caption ), MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}
		}

		buttonAdd.Enabled = false;
		textBoxFeedUrl.Enabled = false;
		ThreadPool.QueueUserWorkItem( AddFeed, new object[] { feedUrl, radioReceiveNewOnly.Checked } );

		textBoxFeedUrl.Text = String.Empty;
		textBoxFeedUrl.Enabled = true;
		textBoxFeedUrl.Focus(  );
	}

	/// <summary>
	/// Clears the URL label and disables Delete before the Kernel removes the feed by its URL.
	/// </summary>
	private void deleteFeed_Click( object sender, EventArgs e ) {
		if( listfeeds.SelectedItem != null && listfeeds.SelectedItem is Feed ) {
			buttonDelete.Enabled = false;
			labelUrl.Text = String.Empty;
			Feed feed = listfeeds.SelectedItem as Feed;
			Kernel.Instance.Preferences_RemoveFeed( feed.URL );
		}
	}

	/// <summary>
	/// A click enables Delete and Categories whenever a row is selected. A selection change instead
	/// enables Categories only if the feed has categories.
	/// </summary>
	private void listfeeds_Click( object sender, EventArgs e ) {
		if( listfeeds.SelectedIndex > -1 ) {
			buttonDelete.Enabled = true;
			buttonCategoryies.Enabled = true;
		}
		else {
			buttonDelete.Enabled = false;
			buttonCategoryies.Enabled = false;
		}
	}

	/// <summary>
	/// Add is enabled only while a network is available and CreateUri accepts the text, so input
	/// like "example.com" is enough.
	/// </summary>
	private void texturl_TextChanged(  ) {
		if( NetworkInterface.GetIsNetworkAvailable(  ) ) {
			Uri uriResult = CreateUri( textBoxFeedUrl.Text );
			if( uriResult != null ) {
				buttonAdd.Enabled = true;
			}
			else {
				buttonAdd.Enabled = false;
			}
		}
		else {
			buttonAdd.Enabled = false;
		}
	}

	private void texturl_TextChanged( object sender, EventArgs e ) {
		texturl_TextChanged(  );
	}

	/// <summary>
	/// KeyPress runs before the typed character reaches the text, so this check sees the old text;
	/// TextChanged checks again afterwards. Enter triggers an add only when Add is already enabled.
	/// </summary>
	private void texturl_KeyPress( object sender, KeyPressEventArgs e ) {
		texturl_TextChanged(  );
		showReceiveOptions(  );
		if( e.KeyChar == '\r' && buttonAdd.Enabled ) {
			addFeed_Click( this, EventArgs.Empty );
		}
	}

	/// <summary>
	/// labelFeedName is set here so the categories tab shows the feed that was last selected.
	/// </summary>
	private void listfeeds_SelectedIndexChanged( object sender, EventArgs e ) {
		if( listfeeds.SelectedItem != null && listfeeds.SelectedItem is Feed ) {
			Feed feed = listfeeds.SelectedItem as Feed;
			labelUrl.Text = feed.URL.ToString(  );
			labelFeedName.Text = feed.Name;
			if( feed.Categories != null && feed.Categories.Count > 0 ) {
				buttonCategoryies.Enabled = true;
			}
			else {
				buttonCategoryies.Enabled = false;
			}
		}
	}

	private void categoryiesButton_Click( object sender, EventArgs e ) {
		tabsFeed.SelectedTab = tabsFeed.TabPages[ "tabCategoryies" ];
	}

	/// <summary>
	/// Sorts the feed's own category list in place, then refills the checked list with each
	/// category's subscribed state. After Clear no item is selected, so any ItemCheck raised while
	/// filling is ignored by categoryiesBox_ItemCheck.
	/// </summary>
	private void categoryiesPrepaire(  ) {
		if( listfeeds.SelectedItem == null ) {
			return;
		}
		Feed feed = (Feed)listfeeds.SelectedItem;

		categoryiesBox.Items.Clear(  );

		if( feed.Categories != null ) {
			feed.Categories.Sort(  );
			foreach( Category item in feed.Categories ) {
				categoryiesBox.Items.Add( item.Name, item.Subscribed );
			}
		}

		if( categoryiesBox.Items.Count > 0 ) {
			categoryies_show(  );
		}
		else {
			categoryies_hidden(  );
		}
	}

	private void categoryies_show(  ) {
		labelFeedName.Text = labelFeedName.Text;
		labelNoCategories.Visible = false;
		labelFeedName.Visible = true;
		categoryiesBox.Visible = true;
		buttonSelectAll.Visible = true;
		buttonDeselectAll.Visible = true;
	}

	private void categoryies_hidden(  ) {
		labelNoCategories.Text = Misc.Text( Resources.WarningCategoryHidden );
		labelNoCategories.Visible = true;
		categoryiesBox.Visible = false;
		labelFeedName.Visible = false;
		buttonSelectAll.Visible = false;
		buttonDeselectAll.Visible = false;
	}

	/// <summary>
	/// The prompt and logo come back only if the box is empty and focus has not moved to a receive
	/// option. Otherwise picking a radio button would hide the options it belongs to.
	/// </summary>
	private void texturl_Leave( object sender, EventArgs e ) {
		if( textBoxFeedUrl.Text.Length == 0 && !radioReceiveAll.Focused && !radioReceiveNewOnly.Focused ) {
			TextUrlInfo(  );
			hiddenReceiveOptions(  );
		}
	}

	private void TextUrlInfo(  ) {
		textBoxFeedUrl.Text = Misc.Text( Resources.TypeFeedURLWarning );
		textBoxFeedUrl.ForeColor = System.Drawing.Color.DimGray;
	}

	private void textUrlBlank(  ) {
		textBoxFeedUrl.Text = String.Empty;
		textBoxFeedUrl.ForeColor = System.Drawing.SystemColors.WindowText;
	}

	private void texturl_Enter( object sender, EventArgs e ) {
		textUrlBlank(  );
		showReceiveOptions(  );
	}

	/// <summary>
	/// The radio buttons sit where the logo, URL label and vertical caption sit
	/// (radioReceiveNewOnly shares labelUrl's position), so the two groups are always shown and
	/// hidden as opposites.
	/// </summary>
	private void showReceiveOptions(  ) {
		pictureLogo.Visible = false;
		labelUrl.Visible = false;
		radioReceiveAll.Visible = true;
		radioReceiveNewOnly.Visible = true;
		vtext.Visible = false;
	}

	private void hiddenReceiveOptions(  ) {
		pictureLogo.Visible = true;
		labelUrl.Visible = true;
		radioReceiveAll.Visible = false;
		radioReceiveNewOnly.Visible = false;
		vtext.Visible = true;
	}

	private void texturl_MouseClick( object sender, MouseEventArgs e ) {
		showReceiveOptions(  );
	}

	/// <summary>
	/// Opening the categories tab with a feed selected rebuilds the category list. Returning to the
	/// feed tab with an empty URL box restores the logo and label.
	/// </summary>
	private void tabs_SelectedIndexChanged( object sender, EventArgs e ) {
		if( tabsFeed.SelectedTab.Name == "tabCategoryies" && listfeeds.SelectedIndex > -1 ) {
			categoryiesPrepaire(  );
		}
		if( tabsFeed.SelectedTab.Name == "tabFeed" && textBoxFeedUrl.Text.Length == 0 ) {
			hiddenReceiveOptions(  );
		}
	}

	private void texturl_HelpRequested( object sender, HelpEventArgs hlpevent ) {
		MessageBox.Show( "Zadejte URL kanálu, který má být přidán." );
	}

	/// <summary>
	/// ItemCheck fires before the state changes, so e.NewValue is the coming state. Only the
	/// selected item is reported, which is the one the user clicked under CheckOnClick.
	/// </summary>
	private void categoryiesBox_ItemCheck( object sender, ItemCheckEventArgs e ) {
		if( categoryiesBox.SelectedIndex == e.Index ) {
			Kernel.Instance.Preferences_FeedCategoryChanged( ( (Feed)listfeeds.SelectedItem ).URL, categoryiesBox.Items[ e.Index ].ToString(  ), e.NewValue == CheckState.Checked );
		}
	}

	/// <summary>
	/// After filling the list, the switches are synced to the current top row by calling the scroll
	/// handler directly.
	/// </summary>
	internal void InitializeFeedList(  ) {
		listfeeds.Items.Clear(  );
		foreach( Feed feed in Subscription.Instance.Subscriptions ) {
			listfeeds.Items.Add( feed );
		}
		listfeeds_Scroll( this, new ScrollListBox.ScrollListBoxScrollArgs( listfeeds.TopIndex, false ) );
	}

	/// <summary>
	/// An InvalidOperationException from Invoke is swallowed, so a refresh that arrives while the
	/// control has no window handle is dropped.
	/// </summary>
	private void RefreshFeedList( object sender, EventArgs e ) {
		if( InvokeRequired ) {
			try {
				Invoke( (EventHandler)RefreshFeedList, this, e ); // Invoke ensure that proc will be executed on UI thread
			} catch( InvalidOperationException ) {
			}
		}
		else {
			if( !IsDisposed ) {
			    SuspendLayout(  );
			    listfeeds.Items.Clear(  );
			    InitializeFeedList(  );
			    ResumeLayout(  );
			}
		}
	}

	/// <summary>
	/// Puts the URL in normal text color instead of the gray prompt and checks it so Add can be
	/// enabled; it does not add the feed.
	/// </summary>
	internal void addFeedUrlAutomatically( string url ) {
		showReceiveOptions(  );
		textBoxFeedUrl.Text = url;
		textBoxFeedUrl.ForeColor = System.Drawing.SystemColors.WindowText;
		texturl_TextChanged(  );
	}

	/// <summary>
	/// Event will be fired in new import thread.
	/// </summary>
	private void ImportSubscriptionAsync( object sender, CancelEventArgs e )
	{
		// IsBackground is false, so an import that is still running keeps the process alive until
		// it ends. The chosen file name is the thread argument.
		Thread importThread = new Thread( ImportSubscription );
		importThread.IsBackground = false;
		importThread.Start( ( (OpenFileDialog)sender ).FileName );
	
		
	}

	/// <summary>
	/// XmlResolver is null, so no external entities or DTDs are fetched. Only outline elements
	/// directly under body are read, so nested outlines are skipped. Each feed is added to both
	/// Subscription and Kernel, with its title as the name or, when there is no title, its URL. Any
	/// exception shows its message and stops before saving, and feeds added before the error stay.
	/// </summary>
	private void ImportSubscription( object filename ) {
		try {
			XmlDocument xml = new XmlDocument(  );
			xml.XmlResolver = null;
			xml.Load( filename.ToString(  ) );
			if( xml.DocumentElement.Name == "opml" ) {
				foreach( XmlNode opmlNode in xml.DocumentElement.ChildNodes ) {
					if( opmlNode.Name == "body" ) {
						foreach( XmlNode node in opmlNode.ChildNodes ) {
							if( node.Name == "outline" && node.Attributes[ "xmlUrl" ] != null ) {
								//feeds that has no name will use urlfeed instead 
								if( node.Attributes[ "title" ] != null ) {
									//call method Subscription.AdFeed(Uri,name) to each feed.
									Subscription.Instance.AddFeed( new Uri( node.Attributes[ "xmlUrl" ].Value ), node.Attributes[ "title" ].Value );
									Kernel.Instance.Preferences_AddFeed( new Uri( node.Attributes[ "xmlUrl" ].Value ), node.Attributes[ "title" ].Value );
								}
								else {
									Subscription.Instance.AddFeed( new Uri( node.Attributes[ "xmlUrl" ].Value ), node.Attributes[ "xmlUrl" ].Value );
									Kernel.Instance.Preferences_AddFeed( new Uri( node.Attributes[ "xmlUrl" ].Value ), node.Attributes[ "xmlUrl" ].Value );
								}
								if( node.Attributes[ "category" ] != null ) {
									// Categories are comma-separated with empty entries dropped.
									// An entry with "/" after its first character is skipped, and
									// a leading "/" is removed. For example "/Tech,News,/a/b"
									// gives "Tech" and "News". A one-character entry is safe
									// because IndexOf allows a start index equal to the length.
									string[] subscriedCategories = node.Attributes[ "category" ].Value.Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
									for( int i = 0; i < subscriedCategories.Length; i++ ) {
										//category and feed title CANNOT be in the form of /category/title
										if( subscriedCategories[ i ].IndexOf( '/', 1 ) == -1 ) {
											if( subscriedCategories[ i ].StartsWith( "/" ) ) { //a leading "/" is removed
												subscriedCategories[ i ] = subscriedCategories[ i ].Substring( 1, subscriedCategories[ i ].Length - 1 );
											}
											Subscription.Instance.AddFeedCategory( new Uri( node.Attributes[ "xmlUrl" ].Value ), subscriedCategories[ i ] );
										}
									}
								}
							}
						}
					}
				}
			}
		} catch( Exception ex ) {
			MessageBox.Show( ex.Message, Misc.Text( Resources.ImportError_caption ), MessageBoxButtons.OK, MessageBoxIcon.Error );
			return;
		}

		// Saving and the download request happen only when the whole file was processed without an
		// exception.
		Settings.Instance.Save(  );
		if( FeedsDownloadRequest != null ) {
			FeedsDownloadRequest( this, EventArgs.Empty );
		}
	}

	/// <summary>
	/// Opens the label's URL in a browser tab. Nothing happens when the label is empty, as it is
	/// after a delete.
	/// </summary>
	private void labelUrl_Click( object sender, EventArgs e ) {
		Uri uri;
		if( Uri.TryCreate( labelUrl.Text, UriKind.Absolute, out uri ) ) {
			Kernel.Instance.OpenBrowserTab( uri );
		}
	}

	/// <summary>
	/// The FileOk subscription resolves to the CancelEventArgs overload below, which writes the
	/// file once the user confirms a name.
	/// </summary>
	private void exportSubscription( object sender, EventArgs e ) {
		SaveFileDialog sfd = new SaveFileDialog(  );
		sfd.FileName = "feed-viewer-subscriptions";
		sfd.DefaultExt = "xml";
		sfd.Filter = "Soubor OPML s příponou XML|*.xml|Soubor OPML s příponou OPML|*.opml";
		sfd.FileOk += exportSubscription;
		sfd.ShowDialog(  );
	}

	/// <summary>
	/// Writes an XML declaration followed by the OPML text from Misc.OPML. StreamWriter uses UTF-8
	/// by default, which matches the declared encoding.
	/// </summary>
	private void exportSubscription( object sender, CancelEventArgs e ) {
		string opml = Wellara.FeedViewer.Misc.OPML;
		using( System.IO.StreamWriter sw = new System.IO.StreamWriter( ( (SaveFileDialog)sender ).FileName ) ) {
			sw.WriteLine( "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" );
			sw.Write( opml );
		}
	}

	/// <summary>
	/// On confirm, ImportSubscriptionAsync moves the import onto its own thread.
	/// </summary>
	private void importSubscription( object sender, EventArgs e ) {
		OpenFileDialog ofd = new OpenFileDialog(  );
		ofd.FileName = "feed-viewer-subscriptions";
		ofd.Filter = "Soubor OPML s příponou XML|*.xml|Soubor OPML s příponou OPML|*.opml";
		ofd.FileOk += ImportSubscriptionAsync;
		ofd.ShowDialog(  );
	}

	/// <summary>
	/// Every item is reported to the Kernel here, because categoryiesBox_ItemCheck reports only the
	/// selected item.
	/// </summary>
	private void buttonSelectAll_Click( object sender, EventArgs e ) {
		for( int i = 0; i < categoryiesBox.Items.Count; i++ ) {
			categoryiesBox.SetItemChecked( i, true );
			Kernel.Instance.Preferences_FeedCategoryChanged( ( (Feed)listfeeds.SelectedItem ).URL, categoryiesBox.Items[ i ].ToString(  ), true );
		}
	}

	private void buttonDeselectAll_Click( object sender, EventArgs e ) {
		for( int i = 0; i < categoryiesBox.Items.Count; i++ ) {
			categoryiesBox.SetItemChecked( i, false );
			Kernel.Instance.Preferences_FeedCategoryChanged( ( (Feed)listfeeds.SelectedItem ).URL, categoryiesBox.Items[ i ].ToString(  ), false );
		}
	}

	/// <summary>
	/// Switch i shows the Prior value of item Top + i, and switches past the end of the list are
	/// hidden. For example, with 10 feeds and top row 5, switches 0 to 4 show items 5 to 9 and
	/// switches 5 to 7 are hidden.
	/// </summary>
	private void listfeeds_Scroll( object Sender, ScrollListBox.ScrollListBoxScrollArgs e ) {
		for( int i = 0; i < switches.Count; i++ ) {
			if( e.Top + i < listfeeds.Items.Count ) {
				switches[ i ].Visible = true;
				switches[ i ].Value = ( listfeeds.Items[ e.Top + i ] as Feed ).Prior;
			}
			else {
				switches[ i ].Visible = false;
			}
		}
	}

	/// <summary>
	/// The row is found the same way as in listfeeds_Scroll, TopIndex plus the switch's position,
	/// and the new value is written to that feed's Prior.
	/// </summary>
	private void switch_ValueChanged( Switch sender ) {
		if( listfeeds.TopIndex + switches.IndexOf( sender ) < listfeeds.Items.Count ) {
			( listfeeds.Items[ listfeeds.TopIndex + switches.IndexOf( sender ) ] as Feed ).Prior = sender.Value;
		}
	}

	/// <summary>
	/// Czech versions aren't included within resources (yeah, I was a bit lazy).
	/// This is fast emulation =)
	/// </summary>
	private void LocalizeComponent(  ) {
		// The test uses the current region, not the UI language. labelNoCategories is later
		// overwritten from resources by categoryies_hidden.
		if( System.Globalization.RegionInfo.CurrentRegion.ThreeLetterISORegionName == "CZE" ) {
			SuspendLayout(  );
			tabFeed.Text = "Kanály";
			buttonExport.Text = "Exportovat";
			buttonImport.Text = "Importovat";
			radioReceiveNewOnly.Text = "Odebírat až nové zprávy";
			radioReceiveAll.Text = "Odebrat všechny stávající zprávy";
			buttonCategoryies.Text = "Kategorie";
			buttonDelete.Text = "Smazat";
			buttonAdd.Text = "Přidat";
			tabCategoryies.Text = "Kategorie kanálu";
			labelNoCategories.Text = "Pro určení položek nejprve vyberte kanál";
			buttonSelectAll.Text = "Označit vše";
			buttonDeselectAll.Text = "Neoznačit nic";
			vtext.Image = Resources.vtext_cz;
			ResumeLayout( false );
		}
	}
}
}
