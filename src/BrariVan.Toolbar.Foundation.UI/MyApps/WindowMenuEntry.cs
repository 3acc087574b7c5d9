using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.UI.MyApps
{
    /// <summary>
    /// One view of an app in the window menu, as given.
    /// </summary>
    public class WindowMenuEntry : IWindowMenuEntry
    {
        public WindowMenuEntry(UiKey windowId, string title, bool isRunning)
        {
            WindowId = windowId;
            Title = title;
            IsRunning = isRunning;
        }

        public UiKey WindowId { get; }
        public string Title { get; }
        public bool IsRunning { get; }
    }
}
