/*
 * Declares registration of processes, either as an IProcess or as a toolbar Process, each tagged
 * with an app key and instance id.
 */
using System.Management;
using System.Reactive;
using System.Reactive.Linq;
using System.Diagnostics;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation
{
    public interface IProcessRamWatcher
    {   
        void RegisterProcess(IProcess process, string appKey, string appInstanceId);
        void RegisterToolbarProcess(Process process, string appKey, string appInstanceId);
    }
}
