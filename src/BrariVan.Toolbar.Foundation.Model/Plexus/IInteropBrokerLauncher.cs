/*
 * Declares a broker-running flag and an async launch that reports progress.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IInteropBrokerLauncher
{
    bool IsBrokerRunning { get; }

    Task Launch(IProgress<IProgressStatus> progress);
}
