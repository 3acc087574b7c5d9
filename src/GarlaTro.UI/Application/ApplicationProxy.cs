/*
 * Wraps the WPF Application.Current singleton behind IApplicationProxy and attaches to it lazily.
 * Members that reach the application first call EnsureInitialized, which captures
 * Application.Current on first use. Initialize stores it atomically, and only the call that found
 * the field empty schedules BindApplication on the application's dispatcher. BindApplication hooks
 * the WPF SessionEnding event and forwards it to subscribers of this wrapper's SessionEnding.
 * IsRunning and Shutdown read Application.Current directly, so they work before anything has been
 * captured.
 */
namespace GarlaTro.UI.Application
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Threading;
    using BrariVan.Common;
    using GarlaTro.UI.Contracts.Application;
    using GarlaTro.UI.Utility;

    /// <summary>
    /// An <see cref="IApplicationProxy"/> interface wrapper around <see cref="Application.Current"/> static property.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ApplicationProxy : IApplicationProxy
    {
        /// <summary>
        /// See <see cref="Application"/>.
        /// </summary>
        private System.Windows.Application _application;

        /// <inheritdoc />
        public event EventHandler<CancelEventArgs> SessionEnding
        {
            add
            {
                // Subscribing forces initialization so that the WPF SessionEnding event gets bound
                // and later reaches this handler; removing needs no application.
                this.EnsureInitialized();
                this.SessionEndingInternal += value;
            }

            remove
            {
                this.SessionEndingInternal -= value;
            }
        }

        /// <inheritdoc />
        public event EventHandler ShutdownRequested;

        /// <summary>
        /// An internal <see cref="SessionEnding"/> event.
        /// </summary>
        private event EventHandler<CancelEventArgs> SessionEndingInternal;

        /// <inheritdoc />
        public bool IsRunning => Application.Current != null;

        /// <inheritdoc />
        public bool HasShutdownStarted { get; private set; }

        /// <inheritdoc />
        public Window MainWindow
        {
            get
            {
                this.EnsureInitialized();
                return this._application.MainWindow;
            }

            set
            {
                this.EnsureInitialized();
                this._application.MainWindow = value;
            }
        }

        /// <inheritdoc />
        public WindowCollection Windows
        {
            get
            {
                this.EnsureInitialized();
                return this._application.Windows;
            }
        }

        /// <inheritdoc />
        public Dispatcher Dispatcher
        {
            get
            {
                this.EnsureInitialized();
                return this._application.Dispatcher;
            }
        }

        /// <inheritdoc />
        public ResourceDictionary Resources
        {
            get
            {
                this.EnsureInitialized();
                return this._application.Resources;
            }
        }

        /// <inheritdoc />
        public void Shutdown()
        {
            if (Application.Current != null)
            {
                // The flag is set before the event is raised, so ShutdownRequested handlers
                // already see HasShutdownStarted as true; without a running application neither
                // happens.
                this.HasShutdownStarted = true;
                this.RaiseEvent(ShutdownRequested, EventArgs.Empty);
                Application.Current.Shutdown();
            }
        }

        /// <inheritdoc />
        public void VerifyAccess()
        {
            this.EnsureInitialized();
            this._application.VerifyAccess();
        }

        /// <inheritdoc />
        public object FindResource(object resourceKey)
        {
            this.EnsureInitialized();
            return this._application.FindResource(resourceKey);
        }

        /// <inheritdoc />
        public object TryFindResource(object resourceKey)
        {
            this.EnsureInitialized();
            return this._application.TryFindResource(resourceKey);
        }

        /// <summary>
        /// Ensures the instance is properly initialized.
        /// </summary>
        private void EnsureInitialized()
        {
            if (this._application == null)
            {
                // A null Application.Current is passed on to Initialize, where the guard checks
                // it.
                this.Initialize(Application.Current);
            }
        }

        /// <summary>
        /// Initializes the instance in a thread safe manner.
        /// </summary>
        /// <param name="application">
        /// A application instance to be wrapped. 
        /// </param>
        private void Initialize(System.Windows.Application application)
        {
            Guard.ArgumentIsNotNull(application, nameof(application));
            // Exchange returns the previous value, so if two threads race, both store the same
            // instance but only the one that saw null binds the event, and the handler is attached
            // once.
            if (System.Threading.Interlocked.Exchange(ref this._application, application) == null)
            {
                // Binding is queued on the application's dispatcher instead of running inline, so
                // it happens on that dispatcher's thread whichever thread triggered
                // initialization; subscribers added before it runs are kept and receive later
                // events.
                application.Dispatcher.BeginInvoke(new Action(this.BindApplication));
            }
        }

        /// <summary>
        /// Bind event source (in UI thread).
        /// </summary>
        private void BindApplication()
        {
            this._application.SessionEnding += this.OnSessionEnding;
        }

        /// <summary>
        /// Callback method for <see cref="System.Windows.Application.SessionEnding"/> event.
        /// </summary>
        private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // The cast passes the same argument object along, so a handler that sets Cancel sets
            // it on the WPF session-ending arguments themselves.
            this.RaiseEvent(this.SessionEndingInternal, (CancelEventArgs)e);
        }
    }
}
