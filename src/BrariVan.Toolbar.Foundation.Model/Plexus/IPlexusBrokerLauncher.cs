/*
 * Declares launching the broker with progress reports for a toolbar instance id, returning the
 * launched IRunningApplication.
 */
using BrariVan.Toolbar.Applications.Contracts;
using Plexus;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IPlexusBrokerLauncher
{
    Task<IRunningApplication> Launch(IProgress<IProgressStatus> progress, UniqueId toolbarPlexusInstanceId);
}
