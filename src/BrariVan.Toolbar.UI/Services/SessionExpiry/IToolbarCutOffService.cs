/*
 * Performs a toolbar cut-off asynchronously and raises CutOffHappened for subscribers.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    public interface IToolbarCutOffService
    {
        event Action CutOffHappened;
        Task PerformCutOff();
    }
    
}
