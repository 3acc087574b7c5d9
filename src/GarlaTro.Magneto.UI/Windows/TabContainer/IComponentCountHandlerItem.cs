using System;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal interface IComponentCountHandlerItem : IDisposable
    {
        // a task is provided of the whole additon handling to await, to dispose is only presiding over the initial conditions, not the whole process
        IAsyncDisposable OnComponentAdded(IMagnetoTabComponent component, out Task additionHandlingTask);
    }
}
