namespace Wellara.FeedViewer 
{
    /// <summary>
    /// Represents the method that will handle an event that has no event data.
    /// </summary>
    internal delegate void Action();
}
