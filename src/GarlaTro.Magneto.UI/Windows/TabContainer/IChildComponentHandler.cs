using System;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Handles component addition for Window childreng config, like a window set to PopupType 
    /// when SDI window contains more than a single child. When a child is added, before it's added, IAsyncDisposable
    /// is returned, to dispose after additino, and especially
    /// This coordinated additon and removal (at the end of this scoped additions).
    /// </summary>
    internal interface IChildComponentHandler : IDisposable
    {
        // a task is provided of the whole additon handling to await, to dispose is only presiding over the initial conditions, not the whole process
        IAsyncDisposable OnComponentAdded(IMagnetoTabComponent component, out Task additionHandlingTask);

        /// <summary>
        /// Called after the component has been initialized, later than OnComponentAdded.
        /// </summary>
        Task OnComponentInitialized(IMagnetoTabComponent component);

    }
}
