/*
 * Forwards main-window calls to a swappable IMainWindowStrategy, with a lock flag that lets one
 * strategy hold the slot. TrySetStrategy replaces the strategy unless the context is locked or
 * ignoreLock is true. TryLockContext succeeds only for the current strategy while unlocked, and
 * creates a task that UnlockContext completes and WaitUnlock returns. Each forwarded member throws
 * InvalidOperationException when no strategy is set, and logs a warning while locked.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.UI.Screens.MainWindow;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    [ManualRegistration]
    public class MainWindowServiceProxy : IMainWindowService, IMainWindowStrategyContext
    {
        private static readonly ILog Log = LogManager.GetLogger<MainWindowServiceProxy>();

        /// <summary>
        /// Guards _strategy and _locked inside TrySetStrategy and TryLockContext. UnlockContext,
        /// GetCurrentStrategy and WaitUnlock read the fields without taking it.
        /// </summary>
        private readonly object _lockContextSync = new object();

        private IMainWindowStrategy _strategy;

        /// <summary>
        /// A new source is created for each lock and stays completed after unlock. It is null
        /// before the first lock.
        /// </summary>
        private TaskCompletionSource _unlockTask;
        private bool _locked;

        public bool TrySetStrategy(IMainWindowStrategy strategy, bool ignoreLock = false)
        {
            lock (_lockContextSync)
            {
                if (ignoreLock || _locked == false)
                {
                    Log.Info($"Setting type '{strategy.GetType().Name}' as new IMainWindowStrategy");
                    _strategy = strategy;
                    return true;
                }

                Log.Info("Context locked at this moment setting strategy skipped");
                return false;
            }
        }

        public IMainWindowStrategy GetCurrentStrategy()
        {
            return _strategy;
        }

        public bool TryLockContext(IMainWindowStrategy strategy)
        {
            lock (_lockContextSync)
            {
                if (_locked)
                {
                    return false;
                }

                // Only the installed instance can lock. For example, a strategy already replaced
                // through TrySetStrategy gets false.
                if (!ReferenceEquals(_strategy, strategy))
                {
                    return false;
                }

                _locked       = true;
                _unlockTask = new TaskCompletionSource();
                return true;
            }
        }

        public void UnlockContext()
        {
            if (_locked == false)
            {
                return;
            }

            Log.Info("Context unlocked");
            _locked     = false;
            _unlockTask.TryComplete();
        }

        public Task WaitUnlock()
            => _unlockTask?.Task ?? TaskHelper.CompletedTask;

        private void AssertStrategyInitialized()
        {
            // Access during a lock is only logged; the call still goes on to the strategy.
            if (_locked)
            {
                Log.Warn("Access context during lock");
            }

            if (_strategy == null)
            {
                string exceptionText = "Trying to use MainWindowStrategy but IMainWindowStrategyContext is not initialized";
                Log.Error(exceptionText);
                throw new InvalidOperationException(exceptionText);
            }
        }

        #region IMainWindowStrategy
        public Task InitializeDeactivated()
        {
            AssertStrategyInitialized();
            return _strategy.InitializeDeactivated();
        }

        public Task Initialize()
        {
            AssertStrategyInitialized();
            return _strategy.Initialize();
        }
        #endregion

        #region IMainWindowStrategyContext
        public Task ShowMainWindow(bool minimized = false)
        {
            AssertStrategyInitialized();
            return _strategy.ShowMainWindow(minimized);
        }
        #endregion

        #region IMainWindowService

        public bool IsMainWindowEnabled
        {
            get
            {
                AssertStrategyInitialized();
                return _strategy.IsMainWindowEnabled;
            }

            set
            {
                AssertStrategyInitialized();
                _strategy.IsMainWindowEnabled = value;
            }
        }

        #endregion
    }
}
