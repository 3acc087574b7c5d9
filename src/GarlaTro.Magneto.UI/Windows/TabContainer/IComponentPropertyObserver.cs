/*
 * Observes component properties once the awaited Subscribe has run; it is also IDisposable.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.Magneto.UI.Windows.TabContainer;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal interface IComponentPropertyObserver:IDisposable
    {
        Task Subscribe();
    }
}
