/*
 * Holds the main form's preferences window, startup arguments and side menu.
 */
using System.Windows.Forms;

namespace Wellara.FeedViewer.Main
{
    public sealed partial class Main : SmoothForm
    {
        private Preferences.Preferences preferences;
        /// <summary>
        /// Read once in Main_Load, then set to null.
        /// </summary>
        internal string[] Args;
        private Menu menu;
    }
}
