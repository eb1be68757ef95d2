/*
 * Base control for preference pages: it sets a fixed size and offset, holds a Main reference
 * supplied after construction, and passes closing notices on to ControlClosing subscribers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Wellara.FeedViewer.Main;

namespace Wellara.FeedViewer.Preferences
{
	class PreferencesControl : UserControl
	{
		internal PreferencesControl()
		{
			Size = new Size(508, 230);
			Location = new Point(0, 43);
		}
		private Main.Main _main;
		/// <summary>
		/// Until this runs, the main property returns null.
		/// </summary>
		internal void SetPointers(Main.Main main)
		{
			_main = main;
		}
		protected Main.Main main
		{
			get
			{
				return _main;
			}
		}
		
		public event FormClosingEventHandler ControlClosing;
		internal void OnControlClosing(Object sender, FormClosingEventArgs e)
		{
			// With no subscribers the event is null, so this check skips the call instead of
			// throwing.
			if (ControlClosing != null)
				ControlClosing(sender, e);
		}
	}
}
