/*
 * Raises OnPackageVerificationFailed with the package identifier and a VarificationError. Handlers
 * run synchronously on the thread that raises the event.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.Verification;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Events
{
    public interface IPackageVerificationNotifier
    {
        event Action<PackageIdentifier, VarificationError> OnPackageVerificationFailed;
    }
}
