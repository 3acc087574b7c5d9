namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Marks every element of the docking manager's layout model; the layout interfaces derive
    /// from it and nothing reads members through it.
    /// </summary>
    public interface IDockingMangerLayoutElement
    {
    }
}
