/*
 * Disposal that returns a Task, distinct from System.IAsyncDisposable, whose DisposeAsync returns
 * ValueTask.
 */
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal interface IAsyncDisposable
    {
        Task DisposeAsync();
    }
}
