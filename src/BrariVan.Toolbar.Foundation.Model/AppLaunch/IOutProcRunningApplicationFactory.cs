/*
 * Wraps a process that the caller already holds, together with its launch message, into a running
 * application object.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IOutProcRunningApplicationFactory
    {
        IRunningApplication Create(IProcess process, ILaunchMessage launchMessage);
    }
}
