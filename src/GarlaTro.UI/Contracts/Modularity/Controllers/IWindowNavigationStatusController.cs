/*
 * Reports whether window navigation is enabled, and raises an event that carries the new flag when
 * the status changes.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;
using System;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    public interface IWindowNavigationStatusController : IController
    {
        bool IsWindowNavigationEnabled { get; }

        event Action<bool> IsWindowNavigationStatusChanged;
    }
}
