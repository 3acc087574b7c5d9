/*
 * Two enums for layout windows: WindowActionType names the action taken on a window or tab, and
 * LayoutWindowType names the kind of window acted on.
 */
using Common.Logging;
using Common.Logging.Simple;
using BrariVan.Toolbar.Foundation.Processes;


namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout.LayoutWindows
{
    public enum WindowActionType
    {
        Save,
        CloseAndSave,
        Open,
        CloseAndDiscard,
        Delete,
        BulkDelete,
        TabClosed,
        TabOpened,
        DropIn,
        DropOut
    }


    public enum LayoutWindowType
    {
        Running,
        Saved,
        SavedLayout,
        NewWindow
    }
}
