namespace Wellara.FeedViewer 
{
    /// <summary>
    /// Status of downloader.
    /// </summary>
    internal enum DownloadStatus 
    {
        Idle,
        /// <summary>
        /// Set while a download is still running; Finished once it completes.
        /// </summary>
        InProgress, 
        Finished 
    }
}
