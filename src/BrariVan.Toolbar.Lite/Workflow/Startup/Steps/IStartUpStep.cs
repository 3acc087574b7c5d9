/*
 * Describes one startup unit with a description and a progress report, performed asynchronously
 * against toolbar and window contexts and marked ManualRegistration.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    [ManualRegistration]
    public interface IStartUpStep
    {
        Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext);
        string Description { get; }
        IProgressStatus Report { get; }
    }
}
