/*
 * Declares one asynchronous step that readies automation from a given toolbar context.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System.Threading.Tasks;

namespace BrariVan.Magneto.Automation.Contracts.Services
{
    public interface IMagnetoAutomationWarmUpService
    {
        Task InitializeAutomation(IToolbarContext toolbarContext);
    }
}
