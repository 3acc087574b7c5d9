/*
 * A record of one application: its state, launch message and running instance.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Collections.Immutable;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;

internal interface IApplicationRecord
{
    ApplicationState State { get; }
    ILaunchMessage LaunchMessage { get; }
    IRunningApplication RunningApplication { get; }
}
