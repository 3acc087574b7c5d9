using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// The menu a remote view shows in its tab header: the remote side's element, reached through
    /// its native handle contract and hosted here on the UI thread. The hosted element is the
    /// menu whatever its format (menuVersion), so the version is not read here.
    /// </summary>
    internal sealed class RemoteMenuViewVm : NotificationModel, IRemoteMenuViewVm
    {
        private readonly INativeHandleContract _contract;
        private readonly TaskFactory _uiTaskFactory;
        private FrameworkElement _view;
        private bool _isVisible = true;

        public RemoteMenuViewVm(INativeHandleContract contract, int menuVersion, TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(contract, nameof(contract));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));

            _contract = contract;
            _uiTaskFactory = uiTaskFactory;
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (UpdateProperty(() => IsVisible, ref _isVisible, value) && _view != null)
                {
                    _uiTaskFactory.StartNew(() => _view.Visibility = value ? Visibility.Visible : Visibility.Collapsed);
                }
            }
        }

        public double ViewWidth => _view?.ActualWidth ?? 0D;

        public double ViewHeight => _view?.ActualHeight ?? 0D;

        /// <summary>
        /// Made on first read, which comes from the UI thread (the header's binding).
        /// </summary>
        public FrameworkElement View
        {
            get
            {
                if (_view == null)
                {
                    _view = FrameworkElementAdapters.ContractToViewAdapter(_contract);
                    _view.Visibility = _isVisible ? Visibility.Visible : Visibility.Collapsed;
                }

                return _view;
            }
        }

        public void Dispose()
        {
            var view = _view as IDisposable;
            _view = null;
            if (view != null)
            {
                _uiTaskFactory.StartNew(view.Dispose);
            }
        }
    }
}
