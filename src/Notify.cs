namespace Wellara.FeedViewer 
{
    /// <summary>
    /// Represents the method that will handle an event that has no event data.
    /// </summary>
    internal delegate void Notify(NotifyLevel level, string caption, string message);

    /// <summary>
    /// Notify level.
    /// </summary>
    internal enum NotifyLevel 
    {
        ///<summary>Notify</summary>
        Notify = 0,

        ///<summary>Warning</summary>
        Warning = 1,

        ///<summary>Error</summary>
        Error = 2,
    }
}
