/*
 * Event argument types that carry a headline, URL, category, feed or count to event handlers. Each
 * value is set once in a constructor and exposed through properties with private setters, so
 * handlers cannot change what they receive.
 */
using System;
using System.Windows.Forms;


namespace Wellara.FeedViewer
{
	/// <summary>
	/// Argumenty událostí
	/// </summary>
	public class HeadlineEventArgs:EventArgs
	{

		/// <summary>
		/// Used when no mouse button is involved, so Button reads None.
		/// </summary>
		internal HeadlineEventArgs( Headline poHeadline )
			:base()
		{
			this.Headline = poHeadline;
			this.Button = MouseButtons.None;
		}

		internal HeadlineEventArgs( Headline poHeadline, MouseButtons poButton )
			:base()
		{
			this.Headline = poHeadline;
			this.Button = poButton;
		}

		

		public Headline Headline { get; private set; }
		public MouseButtons Button { get; private set; }
	}


	internal class UrlEventArgs : EventArgs
	{
		internal UrlEventArgs( Uri poUrl )
			: base()
		{
			this.Url = poUrl;
		}


		public Uri Url { get; private set; }

	}

	internal class CategoryEventArgs : EventArgs
	{
		internal CategoryEventArgs( Uri poUrl, string psName, bool pbSubscrobed )
			: base()
		{
			this.Url = poUrl;
			this.Name = psName;
			this.Subscrobed = pbSubscrobed;
		}


		public Uri Url { get; private set; }
		public string Name { get; private set; }
		public bool Subscrobed { get; private set; }

	}

	internal class FeedEventArgs : EventArgs
	{
		internal FeedEventArgs( Uri poUrl, string psName )
			:base()
		{
			this.Url = poUrl;
			this.Name = psName;
		}

		/// <summary>
		/// The string is parsed with the Uri constructor, which throws UriFormatException for a
		/// relative or malformed address.
		/// </summary>
		internal FeedEventArgs( string psUrl, string psName )
			: base()
		{
			this.Url = new Uri(psUrl);
			this.Name = psName;
		}
		

		public Uri Url { get; private set; }
		public string Name { get; private set; }
	}

	/// <summary>
	/// Full is true only when a headline is supplied. The parameterless form carries no headline
	/// and sets Full to false.
	/// </summary>
	internal class HeadlineViewEventArgs : EventArgs
	{
		internal HeadlineViewEventArgs( Headline headline )
			: base()
		{
			this.Full = true;
			this.Headline = headline;
		}

		internal HeadlineViewEventArgs()
			: base()
		{
			this.Full = false;
			this.Headline = null;
		}


		public bool Full { get; private set; }
		public Headline Headline { get; private set; }
	}

	internal class SpacesUploadEventArgs : EventArgs
	{
		public SpacesUploadEventArgs( int count )
			:base()
		{
			this.Count = count;
		}

		public int Count { get; private set; }
	}
}
