/*
 * Creates IStopwatch instances for measuring elapsed time.
 */
namespace BrariVan.Toolbar.Foundation.Time
{
    public interface ITimerFactory
    {
        IStopwatch CreateStopwatch();
    }
}
