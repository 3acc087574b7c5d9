/*
 * Creates flyout windows and keeps at most one of them active. Each new flyout closes the previous
 * one, and a lock guards the shared reference that ActiveFlyout returns.
 */
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutFactory : IFlyoutFactory
    {
        private readonly object _activeFlyoutAccess = new object();
        private Flyout _activeFlyout;

        public IFlyout Create(IFlyoutViewModel viewModel)
        {
            // The window width comes from the view model, so a null viewModel throws here before
            // the lock is taken.
            var flyout = new Flyout {DataContext = viewModel, Width = viewModel.WindowWidth};

            lock (_activeFlyoutAccess)
            {
                if (_activeFlyout != null)
                {
                    // The old flyout is unsubscribed before it is closed, so its Closed event does
                    // not run FlyoutOnClosed; it still completes its own task with Cancel.
                    _activeFlyout.Closed -= FlyoutOnClosed;
                    _activeFlyout.Close();
                }

                flyout.Closed += FlyoutOnClosed;
                _activeFlyout = flyout;
            }
            
            return flyout;
        }

        /// <summary>
        /// Only the current flyout is still subscribed, so clearing the reference without comparing
        /// the sender is enough. The handler then detaches itself from that window.
        /// </summary>
        private void FlyoutOnClosed(object sender, System.EventArgs e)
        {
            lock (_activeFlyoutAccess)
            {
                _activeFlyout = null;
            }

            ((System.Windows.Window) sender).Closed -= FlyoutOnClosed;
        }

        public IFlyout ActiveFlyout
        {
            get
            {
                lock (_activeFlyoutAccess)
                {
                    return _activeFlyout;
                }
            }
        }
    }
}
