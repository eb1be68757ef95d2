namespace Wellara.FeedViewer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Orders addresses by their full escaped form (fragment included), ordinally.
    /// </summary>
    internal sealed class UrlComparer : IComparer<Uri>
    {
        public int Compare(Uri x, Uri y)
        {
            return Uri.Compare(x, y, UriComponents.AbsoluteUri, UriFormat.UriEscaped, StringComparison.Ordinal);
        }
    }
}
