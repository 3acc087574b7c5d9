/*
 * Publishes desktop-shell metadata as an observable stream rather than as a single value.
 */
using System;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellMetadataProvider
    {
        IObservable<DesktopShellMetadataDto> MetadataObservable { get; }
    }
}
