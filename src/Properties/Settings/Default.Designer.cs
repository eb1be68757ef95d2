namespace Wellara.FeedViewer.Properties.Settings
{
    /// <summary>
    /// Serves to define default value for spaces address.
    /// </summary>
    internal static class Default
    {
        /// <summary>
        /// Gets an URL of server services.
        /// </summary>
        internal static string Feed_Viewer_Sync_FeedViewerSync
        {
            get
            {
                return "http://sync-service.example/sync/v1.svc";
            }
        }
    }
}
