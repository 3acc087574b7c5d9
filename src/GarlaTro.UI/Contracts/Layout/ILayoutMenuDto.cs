/*
 * Menu data for a layout: a title, the active window and workspace, running and own windows, and
 * the available layouts.
 */
namespace GarlaTro.UI.Contracts.Layout
{
    using BrariVan.Shell.Contracts.Modularity;

    public interface ILayoutMenuDto
    {
        string Title { get; }

        UiKey ActiveWindowId { get; }

        string ActiveWindowTitle { get; }

        string WorkspaceName { get; }

        IWindowMenuEntryDto[] RunningWindows { get; }

        IWindowMenuEntryDto[] MyWindows { get; }
        
        /// <summary>
        /// Only ActiveLayoutId and Layouts are writable through this interface.
        /// </summary>
        UiKey ActiveLayoutId { get; set; }

        ILayoutMenuEntryDto[] Layouts { get; set; }
    }
}
