/*
 * Downloads feeds over HTTP, parses Atom, RSS and RDF XML into Headline objects, and finds feed
 * links in HTML pages. A list of URLs goes through the single-URL overload, which requests the
 * address without caching, checks the content type and passes the response stream to the stream
 * overload. While parsing, the stream overload reports the feed title and the collected categories
 * to Subscription and WindowsPlatform. Download and XML errors go out through the Warning event
 * when settings allow, and any other exception is swallowed. In every one of these cases that URL
 * contributes an empty list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using System.Windows.Forms;
using System.IO;

namespace Wellara.FeedViewer
{
	/// <summary>
	/// Stáhne stránku.
	/// </summary>
	internal class Downloader
	{
		#region Singleton

		/// <summary>
		/// Lazily created shared instance; volatile so a thread that passes the outer null check
		/// without locking sees a fully constructed object.
		/// </summary>
		static private volatile Downloader instance;
		static private object syncRoot = new Object();

		private Downloader()
		{
		}

		/// <summary>
		/// Získá instanci Downloader'u
		/// </summary>
		internal static Downloader Instance
		{
			get
			{
				if( instance == null )
				{
					// The second check inside the lock stops two threads that both saw null from
					// each creating an instance; the outer check skips locking once it exists.
					lock( syncRoot )
					{
						if( instance == null )
						{
							instance = new Downloader();
						}
					}
				}

				return instance;
			}
		}

		#endregion


		/// <summary>
		/// Raised with a level, a caption and a message text; handlers are optional, so every raise
		/// checks for null first.
		/// </summary>
		internal event Notify Warning;

		/// <summary>
		/// Results are concatenated in list order. The single-URL overload catches all exceptions,
		/// so one failing feed adds nothing but does not stop the rest.
		/// </summary>
		internal IEnumerable<Headline> ReceiveFeed( List<Uri> feeds )
		{
			List<Headline> outList = new List<Headline>();

			foreach( Uri aUrl in feeds )
			{
				outList.AddRange( ReceiveFeed( aUrl ) );
			}

			return outList;
		}


		/// <summary>
		/// Parameters after the first semicolon are cut off, e.g. "application/rss+xml;
		/// charset=utf-8" becomes "application/rss+xml" and matches. The comparison is exact and
		/// case-sensitive, so "Text/XML" or "text/html" returns false.
		/// </summary>
		internal bool IsFeedContentType( string contentType )
		{
			List<string> feedTypes = new List<string>() { "text/xml", "application/xml", "application/rss+xml", "application/atom+xml" };
			if( contentType.Contains(";") )
			{
				contentType = contentType.Substring( 0, contentType.IndexOf( ";" ) );
			}

			return feedTypes.Contains(contentType);
		}
		
		internal IEnumerable<Headline> ReceiveFeed( Uri feedUrl )
		{
			List<Headline> outList = new List<Headline>();

			try
			{
				// A non-HTTP address makes this cast throw InvalidCastException, which ends in the
				// silent catch-all below.
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create( feedUrl );
				request.Proxy = WebRequest.DefaultWebProxy;
				// NoCacheNoStore bypasses every cache, so each poll fetches the current feed.
				request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy( System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore );
				request.UserAgent = Application.ProductName + " " + Application.ProductVersion;

				using( WebResponse response = request.GetResponse() )
				{
					// A response whose type is not a feed type is dropped without a warning,
					// giving an empty result.
					if( IsFeedContentType( response.ContentType ))
					{
						outList.AddRange( ReceiveFeed( feedUrl, response.GetResponseStream() ) );
					}
				}

			}
			catch( WebException ex )
			{
				// Error notifications appear only when the user enabled them and a handler is
				// attached.
				if( Settings.Instance.ShowDownloadError && Warning != null )
					Warning( NotifyLevel.Error, Misc.Text( 5 ), "URL: " + feedUrl + "\n" + ex.Message );

			}
			catch( XmlException ex )
			{
				if( Settings.Instance.ShowDownloadError && Warning != null )
					Warning( NotifyLevel.Error, Misc.Text( 5 ), "URL: " + feedUrl + "\n" + ex.Message );
			}
			catch( Exception )
			{
			}

			for( int i = 0; i < outList.Count; i++ )
			{
				if( outList[i].URL == null || outList[i].FeedURL == null )
				{
					outList.RemoveAt( i );
					if( i > 0 ) { i--; } // level down
				}
			}

			return outList;
		}
		
		/// <summary>
		/// The caller keeps ownership of the stream; it is read here but not closed. A null
		/// XmlResolver keeps Load from fetching external DTDs or entities. Malformed input throws
		/// XmlException to the caller.
		/// </summary>
		internal IEnumerable<Headline> ReceiveFeed( Uri feedUrl, Stream responseStreem )
		{
			List<Headline> outList = new List<Headline>();

			XmlDocument xmlFeed = new XmlDocument();
			xmlFeed.XmlResolver = null;
			// Checks that document is XML (throws an exception if not)
			xmlFeed.Load( responseStreem );


			if( xmlFeed.HasChildNodes )
			{
				// Formats are told apart only by the root element's qualified name; namespaces are
				// not checked.
				if( xmlFeed.DocumentElement.Name == "feed" ) // ATOM VERZE
				{
					string sTitle = string.Empty;
					string aSubtitle = string.Empty;

					List<string> categoryList = new List<string>();
					foreach( XmlNode xmlNode in xmlFeed.DocumentElement.ChildNodes )
					{
						switch( xmlNode.Name )
						{
							case "title":
								if( !xmlNode.HasChildNodes )
									break;
								sTitle = Misc.EntiteToText( xmlNode.FirstChild.Value );
								
								// The title is pushed as soon as it is read. Entries that come
								// before the title element are rejected, because sTitle is still
								// empty when those entries are checked.
								Subscription.Instance.UpdateFeedTitle( feedUrl, sTitle );
								WindowsPlatform.Instance.UpdateFeedTitle( feedUrl, sTitle );
								
								break;
							case "subtitle":
								if( !xmlNode.HasChildNodes )
									break;
								aSubtitle = Misc.EntiteToText( xmlNode.FirstChild.Value );
								break;

							case "entry":
								// Every entry starts from cleared fields, so values never carry
								// over from the previous entry.
								Uri uri = null; //url page
								string data = null;
								string dateString = null;
								string title = null;
								List<string> categoryPageList = new List<string>();

								string guid = null; //url rss

								foreach( XmlNode xmlSubNode in xmlNode.ChildNodes )
								{
									switch( xmlSubNode.Name )
									{
										case "title":
											if( !xmlSubNode.HasChildNodes )
												break;
											title = Misc.EntiteToText( xmlSubNode.FirstChild.Value );
											break;
										case "link":
											// Only rel="alternate" links (the default when rel is
											// missing) of HTML or XHTML type, or of no type, become
											// the page address; with several matches the last one wins.
											if( (xmlSubNode.Attributes["rel"] == null || xmlSubNode.Attributes["rel"].Value == "alternate")
												&& (xmlSubNode.Attributes["type"] == null || xmlSubNode.Attributes["type"].Value == "application/xhtml+xml" || xmlSubNode.Attributes["type"].Value == "text/html" ) )
											{
												// A relative href is resolved against the feed
												// address, e.g. "/post/1" on a feed at host h
												// becomes h/post/1. A missing href throws here.
												if( xmlSubNode.Attributes["href"].Value.StartsWith( "/" ) || !Uri.IsWellFormedUriString( xmlSubNode.Attributes["href"].Value, UriKind.Absolute ) )
												{
													uri = new Uri(feedUrl, xmlSubNode.Attributes["href"].Value);
												}
												else
												{
													uri = new Uri( xmlSubNode.Attributes["href"].Value );
												}
											}
											break;
										case "id":
											if( !xmlSubNode.HasChildNodes )
												break;
											guid = xmlSubNode.FirstChild.Value;
											break;
										case "published":
											if( !xmlSubNode.HasChildNodes )
												break;
											dateString = xmlSubNode.FirstChild.Value;
											break;
										case "summary":
										// Summary and content share one field, so whichever
										// appears later in the entry wins.
										case "content":
											if( xmlSubNode.HasChildNodes )
												data = Misc.HtmlToText( xmlSubNode.FirstChild.Value );
											break;
										// Matched by its prefixed name, so a different prefix for
										// the same namespace is ignored.
										case "dc:subject":
											if (!xmlSubNode.HasChildNodes)
												break;
											categoryPageList.Add( xmlSubNode.FirstChild.Value );
											break;
										case "category":
											if (xmlSubNode.Attributes["term"] != null && xmlSubNode.Attributes["term"].Value != string.Empty )
											{
												categoryPageList.Add( Misc.EntiteToText( xmlSubNode.Attributes["term"].Value ) );
											}
											break;
									}
								}


								// An entry needs the feed title, a page link and a non-empty
								// title; id, date and content are optional.
								if( feedUrl != null && sTitle != null && sTitle != string.Empty && uri != null && title != null && title != string.Empty )
								{
									foreach( string category in categoryPageList )
									{
										// The feed-wide list is kept free of duplicates, while
										// each headline keeps its own category list as read.
										if( !categoryList.Contains( category ) )
											categoryList.Add( category );
									}


									outList.Add( new Headline(
										uri,
										title,
										null,
										null,
										feedUrl,
										sTitle,
										dateString,
										data,
										categoryPageList,
										guid
										) );

								}

								break;
						}
					}
					// Categories are reported once per parse, even when the list is empty.
					Subscription.Instance.AddFeedCategories( feedUrl, categoryList );

					if( sTitle != string.Empty )
					{
						Subscription.Instance.UpdateFeedTitle( feedUrl, sTitle );
						WindowsPlatform.Instance.UpdateFeedTitle( feedUrl, sTitle );
					}
				}
				//RSS verze

				else if( xmlFeed.DocumentElement.Name == "rss" || xmlFeed.DocumentElement.Name == "rdf:RDF" ) // RSS or RDF
				{
					// Only a channel element as the root's first child is handled. Anything else
					// first, such as a comment node, makes the document yield no headlines.
					if( xmlFeed.DocumentElement.FirstChild.Name == "channel" ) // RSS is fine, decide what to do with it
					{
						string title = null; //title feedu
						List<string> categoryList = new List<string>();
						bool isEmpty = false;
						string guid = null; //guid stránky


						// A channel marked isEmpty="true" still supplies its title, but all of its
						// items are skipped.
						if( xmlFeed.DocumentElement.FirstChild.Attributes["isEmpty"] != null
							&& xmlFeed.DocumentElement.FirstChild.Attributes["isEmpty"].Value == "true" )
						{
							isEmpty = true;
						}


						// RSS 1.0 (RDF) puts each item beside channel, under the root.
						foreach( XmlNode xmlNode in xmlFeed.DocumentElement.Name == "rdf:RDF" ? xmlFeed.DocumentElement.SelectNodes( "*[name()='channel']/node() | *[name()='item']" ) : xmlFeed.DocumentElement.FirstChild.ChildNodes )
						{
							// For RSS 2.0 these are the channel's children. For RDF they are the
							// channel's children together with the items placed under the root.
							switch( xmlNode.Name )
							{
								case "title":
									if( !xmlNode.HasChildNodes )
										break;
									title = Misc.EntiteToText( xmlNode.FirstChild.Value );
									break;
								case "description":
									if( !xmlNode.HasChildNodes )
										break;
									Misc.EntiteToText( xmlNode.FirstChild.Value );
									break;
								case "item":
									if( isEmpty )
										break;
									string name = string.Empty; //Titulek příspěvku
									string description = string.Empty; //description stránky
									Uri uri = null; //url stránky
									string dateString = string.Empty;
									List<string> categoryPageList = new List<string>();
									guid = null; // an item without guid has none

									foreach( XmlNode xmlSubNode in xmlNode.ChildNodes )
									{
										switch( xmlSubNode.Name )
										{
											case "title":
												if( !xmlSubNode.HasChildNodes )
													break;
												string sTitle = Misc.EntiteToText( xmlSubNode.FirstChild.Value );
												// Item titles are cut to 100 characters, e.g. a
												// 150-character title keeps its first 100.
												if( sTitle.Length > 100 )
													sTitle = sTitle.Substring( 0, 100 ); //clip 
												name = sTitle;
												break;
											case "link":
												if( !xmlSubNode.HasChildNodes )
													break;
												string sUri = xmlSubNode.FirstChild.Value;
												// Only absolute http, https or ftp links are
												// accepted (case-sensitive prefix). A relative link
												// leaves uri null, so the item is dropped.
												if( sUri.StartsWith( "http://" ) || sUri.StartsWith( "https://" ) || sUri.StartsWith( "ftp://" ) )
												{
													uri = new Uri( sUri );
												}
												break;
											case "guid":
												if( !xmlSubNode.HasChildNodes )
													break;
												guid = xmlSubNode.FirstChild.Value;
												break;
											case "pubDate":
												if( !xmlSubNode.HasChildNodes )
													break;
												dateString = xmlSubNode.FirstChild.Value;
												break;
											case "description":
												if( !xmlSubNode.HasChildNodes )
													break;
												description = Misc.HtmlToText( xmlSubNode.FirstChild.Value );
												break;
											case "category":
												if( xmlSubNode.HasChildNodes )
													// musim separovat tokeny
													categoryPageList.AddRange( Misc.EntiteToText( xmlSubNode.FirstChild.Value.Split( new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries ) ) );
												break;
										}
									}
									// Items are accepted only after a non-empty channel title has
									// been read, so items before the channel's title element are
									// dropped.
									if( feedUrl != null && title != null && title != string.Empty && uri != null && name != null && name != string.Empty )
									{
										foreach( string category in categoryPageList )
										{
											if( !categoryList.Contains( category ) )
												categoryList.Add( category );
										}

										outList.Add( new Headline( uri, name, null, null, feedUrl, title, dateString, description, categoryPageList, guid ) );
									}
									break;
							}
						}

						Subscription.Instance.AddFeedCategories( feedUrl, categoryList );

						if( title != string.Empty )
						{
							Subscription.Instance.UpdateFeedTitle( feedUrl, title );
							WindowsPlatform.Instance.UpdateFeedTitle( feedUrl, title );
						}
					}

				}

				//Windows CHANNEL verze
				else if( xmlFeed.DocumentElement.Name == "CHANNEL" ) // Windows Internet Explorer 6-7 Channel File
				{
					// Channel files are not parsed; the user only gets a warning, and the result
					// stays empty.
					if( Warning != null )
						Warning( NotifyLevel.Warning, Misc.Text( 5 ), Misc.Text( 6 ) );

				}
			}

			for( int i = 0; i < outList.Count; i++ )
			{
				if( outList[i].URL == null || outList[i].FeedURL == null )
				{
					outList.RemoveAt( i );
					if( i > 0 ) { i--; } // level down
				}
			}
			return outList;
		}


		/// <summary>
		/// Runs lazily because of yield: nothing is read until enumeration starts, so the stream
		/// must stay open until then. Only link elements directly under head, directly under html,
		/// at the document's top level are examined.
		/// </summary>
		internal IEnumerable<FeedLink> ExtractFeedUrls( Uri baseUri, Encoding encoding, Stream responseStream )
		{
			HtmlDocument doc = new HtmlDocument();
			doc.Load( responseStream, encoding );
			foreach( HtmlNode html in doc.DocumentNode.ChildNodes )
			{
				if( html.Name == "html")
				{
					foreach( HtmlNode head in html.ChildNodes )
					{
						if( head.Name == "head" )
						{
							foreach( HtmlNode link in head.ChildNodes )
							{
								string url = null;
								string title = null;

								if( link.Name == "link" && link.Attributes["href"] != null )
								{
									// The type is lowercased before the check. Links without a
									// feed type are skipped even if they carry an href, and the
									// title is optional.
									if( link.Attributes["type"] != null &&  IsFeedContentType( link.Attributes["type"].Value.ToString().ToLower() ) )
									{
										url = link.Attributes["href"].Value;
									}

									if( link.Attributes["title"] != null )
									{
										title = link.Attributes["title"].Value;
									}
								}
								if( url != null )
									yield return new FeedLink( baseUri, url, title );
							}
						}
					}
				}	
			}
		}

	}


	/// <summary>
	/// Feedlink nalezený na html stránce
	/// </summary>
	internal class FeedLink
	{
		internal FeedLink( Uri baseUri, string href, string name )
		{
			Uri url = null;
			if( !Uri.TryCreate( href, UriKind.Absolute, out url ) )
			{
				url = new Uri( baseUri, href );
			}
			this.Url = url;
			this.Name = name;
		}

		internal Uri Url { get; private set; }
		internal string Name { get; private set; }

	}
}
