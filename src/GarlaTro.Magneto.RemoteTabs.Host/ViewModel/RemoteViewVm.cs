/*
 * Turns a stream of view parameters from another process into a WPF element. Each parameter on the
 * promise's sink is queued on the UI task factory. There ShowView adapts the parameter's native
 * handle contract and swaps the result in as View. Dispose ends the subscription and disposes the
 * current view on that same factory.
 */
using System;
using System.AddIn.Pipeline;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Host.Model;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// The content of a remote tab: each parameter the promise produces (the first, then one per
    /// change of the client's view) replaces the hosted element, made on the UI thread from the
    /// view's native handle contract.
    /// </summary>
    internal sealed class RemoteViewVm : NotificationModel, IRemoteViewVm
    {
        private readonly TaskFactory _uiTaskFactory;
        private readonly IDisposable _subscription;
        private FrameworkElement _view;
        private IRemoteViewModelParameter _viewOpenParameters;

        public RemoteViewVm(IRemoteViewModelPromise promise, ILoadingProgressViewModel progressViewModel, TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(promise, nameof(promise));
            Guard.ArgumentIsNotNull(progressViewModel, nameof(progressViewModel));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));

            ProgressViewModel = progressViewModel;
            _uiTaskFactory = uiTaskFactory;
            // Parameters may arrive on any thread. Only work queued on the UI factory touches
            // View, because the adapter creates a WPF element.
            _subscription = promise.ViewModelParameterSink.Subscribe(parameter => _uiTaskFactory.StartNew(() => ShowView(parameter)));
        }

        public FrameworkElement View
        {
            get { return _view; }
            private set { UpdateProperty(() => View, ref _view, value); }
        }

        public IRemoteViewModelParameter ViewOpenParameters
        {
            get { return _viewOpenParameters; }
            private set { UpdateProperty(() => ViewOpenParameters, ref _viewOpenParameters, value); }
        }

        public ILoadingProgressViewModel ProgressViewModel { get; }

        public void Dispose()
        {
            _subscription.Dispose();
            // The view is disposed on the UI factory, like its creation, and Dispose returns
            // without waiting for that to finish.
            _uiTaskFactory.StartNew(() => (View as IDisposable)?.Dispose());
        }

        private void ShowView(IRemoteViewModelParameter parameter)
        {
            // The old view is captured before the swap and disposed only after the new one is set,
            // so View never holds an element that has already been disposed.
            var previous = View as IDisposable;
            ViewOpenParameters = parameter;
            // A parameter without a contract clears the view but still updates ViewOpenParameters.
            View = parameter.ViewNativeHandleContract == null ? null : FrameworkElementAdapters.ContractToViewAdapter(parameter.ViewNativeHandleContract);
            previous?.Dispose();
        }
    }
}
