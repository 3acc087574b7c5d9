/*
 * Exposes one event that carries a ComponentCrashInfo when an internal component crashes.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IInternalComponentCrashReporter
    {
        event Action<ComponentCrashInfo> InternalComponentCrashed;
    }
}
