/*
 * Holds one current main-window strategy, with a lock that a strategy can take and release, and a
 * task to await until it is released.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    public interface IMainWindowStrategyContext
    {
        bool TrySetStrategy(IMainWindowStrategy strategy, bool ignoreLock = false);
        
        IMainWindowStrategy GetCurrentStrategy();

        bool TryLockContext(IMainWindowStrategy strategy);

        void UnlockContext();

        Task WaitUnlock();
    }
}
