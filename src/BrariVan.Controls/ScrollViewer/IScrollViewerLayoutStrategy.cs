namespace BrariVan.Controls.ScrollViewer
{
    /// <summary>
    /// Works out where the viewport stands after the content's width changes.
    /// </summary>
    public interface IScrollViewerLayoutStrategy
    {
        double GetViewportXPosition(double oldContentWidth, double newContentWidth, double viewportWidth, double viewportXPosition);
    }
}
