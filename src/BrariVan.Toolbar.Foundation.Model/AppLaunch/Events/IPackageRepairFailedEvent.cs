/*
 * Raises OnPackageRepairFailed with the package identifier and a RegisterAsyncOperation<bool>
 * argument.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Packages;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Events
{
    public interface IPackageRepairFailedEvent
    {
        event Action<PackageIdentifier, RegisterAsyncOperation<bool>> OnPackageRepairFailed;
    }
}
