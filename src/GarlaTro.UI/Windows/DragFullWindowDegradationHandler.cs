/*
 * Turns off the Windows setting for showing window contents while dragging, for as long as any
 * caller holds a handle from Degrade. The setting is restored when the last handle is disposed,
 * when the handler is disposed, or on an unhandled exception. A reference-counted Token tracks the
 * handles under the shared _sync lock. The first handle disables the setting only if it is on and
 * a lock file can be created. The lock file marks that this process changed the system setting. If
 * the file already exists at construction, it is deleted and the setting is enabled again.
 */
namespace GarlaTro.UI.Windows
{
    using System;
    using System.IO;
    using System.Reactive.Disposables;

    using Common.Logging;

    using BrariVan.Common;
    using BrariVan.Common.Threading;

    using GarlaTro.UI.Contracts.Windows;
    using GarlaTro.UI.WinAPI;

    using IDisposable = System.IDisposable;
    using Path = System.IO.Path;
    using SystemParameters = System.Windows.SystemParameters;

    internal sealed class DragFullWindowDegradationHandler : IDisposable, IDragFullWindowDegradationHandler
    {
        private const int SpiSetDragFullWindows = 37;

        private static readonly ILog Log = LogManager.GetLogger<DragFullWindowDegradationHandler>();

        /// <summary>
        /// A fixed name, so every instance and process checks the same lock file.
        /// </summary>
        private static readonly string DegradationLockName = "DegradeFullWindows222306ADBFA54A37BC08A7542B16380E.lock";

        private readonly IWindowsApi _windowsApi;
        private readonly ILockFileService _lockFileService;

        private readonly System.Windows.Threading.Dispatcher _applicationDispatcher;

        private readonly object _sync = new object();

        /// <summary>
        /// Null while no handles are outstanding; reset to null when the count drops to zero.
        /// </summary>
        private Token _token;

        /// <summary>
        /// Dispose enters it once. DegradeShowWindowContentState only degrades while IsOpen is
        /// true.
        /// </summary>
        private readonly Latch _disposeLatch = new Latch();

        public DragFullWindowDegradationHandler(
            IWindowsApi windowsApi,
            ILockFileService lockFileService)
        {
            Guard.ArgumentIsNotNull(windowsApi, "windowsApi");

            _windowsApi = windowsApi;
            _lockFileService = lockFileService;

            _applicationDispatcher = System.Windows.Application.Current.Dispatcher;
            _applicationDispatcher.UnhandledException += CurrentOnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            // Unlock returns true only when the file existed. In that case the setting is switched
            // back on before any new degradation.
            if (_lockFileService.Unlock(DegradationLockName))
            {
                EnableDragFullWindows();
            }
            Log.DebugFormat("DragFullWindowDegradationHandler - SystemParameters.DragFullWindows {0}", SystemParameters.DragFullWindows);
        }

        public IDisposable Degrade()
        {
            lock (_sync)
            {
                // A token is created lazily for the first handle; later calls share it and only
                // raise its count.
                if (_token == null)
                {
                    _token = new Token(this);
                }

                return _token.AddRef();
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposeLatch.TryEnter())
                {
                    // The setting is restored before unsubscribing, so a crash during disposal
                    // still leaves the restore path hooked.
                    RestoreShowWindowContentState();
                    AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
                    _applicationDispatcher.UnhandledException -= CurrentOnDispatcherUnhandledException;
                }
            }
        }

        private void CurrentOnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            RestoreShowWindowContentState();
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            RestoreShowWindowContentState();
        }

        private void RestoreShowWindowContentState()
        {
            lock (_sync)
            {
                if (_token != null)
                {
                    _token.RestoreShowWindowContentState();
                    _token.AddRef();
                }
            }
        }

        private void EnableDragFullWindows()
        {
            _windowsApi.SetSystemParametersInfo(SpiSetDragFullWindows, 1, 0, 0);
        }

        private void DisableDragFullWindows()
        {
            _windowsApi.SetSystemParametersInfo(SpiSetDragFullWindows, 0, 0, 0);
        }

        /// <summary>
        /// Holds the handle count and, while the setting is disabled, the anchor whose disposal
        /// enables it again and releases the lock file.
        /// </summary>
        private sealed class Token
        {
            private readonly DragFullWindowDegradationHandler _owner;

            private int _refCount;

            private IDisposable _degradationAnchor;

            public Token(DragFullWindowDegradationHandler owner)
            {
                _owner = owner;
            }

            public IDisposable AddRef()
            {
                lock (_owner._sync)
                {
                    _refCount++;

                    // Only the change from 0 to 1 tries to degrade. For example, two Degrade calls
                    // give counts 1 and 2 and disable once; disposing both brings the count back
                    // to 0, clears the owner's token and restores.
                    if (_refCount == 1)
                    {
                        Log.DebugFormat("SystemParameters.DragFullWindows {0}", SystemParameters.DragFullWindows);
                        if (SystemParameters.DragFullWindows)
                        {
                            DegradeShowWindowContentState();
                        }
                    }
                }

                return Disposable.Create(() => {
                    lock (_owner._sync)
                    {
                        _refCount--;

                        if (_refCount == 0)
                        {
                            // Clearing the owner's reference makes the next Degrade start a fresh
                            // Token with a count of 0.
                            _owner._token = null;
                            RestoreShowWindowContentState();
                        }
                    }
                });
            }

            private void DegradeShowWindowContentState()
            {
                // Monitor locks are reentrant, so taking _sync again while AddRef already holds it
                // does not deadlock.
                lock (_owner._sync)
                {
                    if (_degradationAnchor == null && _owner._disposeLatch.IsOpen)
                    {
                        IDisposable lockToken;
                        // TryLock fails when the file already exists or cannot be created; the
                        // system setting is then left unchanged.
                        if (_owner._lockFileService.TryLock(DegradationLockName, out lockToken))
                        {
                            Log.Debug("Disabling SystemParameters.DragFullWindows.");
                            _owner.DisableDragFullWindows();
                            // The anchor enables the setting first and then releases the lock
                            // file, which deletes it.
                            _degradationAnchor = Disposable.Create(() => {
                                Log.Debug("Enabling SystemParameters.DragFullWindows back");
                                _owner.EnableDragFullWindows();
                                lockToken.Dispose();
                            });
                            return;
                        }

                        Log.Debug("Disabling SystemParameters.DragFullWindows. Was not able to create lock file");
                    }
                }
            }

            public void RestoreShowWindowContentState()
            {
                lock (_owner._sync)
                {
                    if (_degradationAnchor != null)
                    {
                        _degradationAnchor.Dispose();
                        // Nulling the anchor makes a second restore a no-op.
                        _degradationAnchor = null;
                    }
                }
            }
        }
    }
}
