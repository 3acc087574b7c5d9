/*
 * Lets a controller report whether it is frozen and raise an event named Frozen.
 */
using System;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    public interface IFreezableController
    {
        event EventHandler<EventArgs> Frozen;
        bool IsFrozen { get; }
    }
}
