/*
 * Drives the two-step sharing flow as one flyout content whose Step property the view displays.
 * Next on step 1 marks that step as loading and passes the checked windows' layout data to the
 * handler set by SetNextStepHandler. The outcome is shown by calling ShowSecondStep with the link,
 * or ShowFirstStep to return. Both show methods and Close queue their work on the UI task factory,
 * so callers need not be on the UI thread, and both show methods clear the loading flag. Step 1 is
 * created once and reused, while step 2 is rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    /// <summary>
    /// The layout-sharing wizard: step 1 chooses the windows, whose layouts go to the next-step
    /// handler; step 2 shows the link it made. Step changes and closing run on the UI task factory.
    /// </summary>
    internal sealed class ShareLayoutWizardVm : NotificationModel, IShareLayoutWizardVm
    {
        private readonly IUserEmailProvider _userEmailProvider;
        private readonly TaskFactory _uiTaskFactory;
        private readonly ShareLayoutWizardStep1Vm _firstStep;
        /// <summary>
        /// If no handler is set, Next only sets Loading, and step 1 stays disabled until one of the
        /// show methods runs.
        /// </summary>
        private Action<WindowLayoutData[]> _nextStepHandler;
        private object _step;

        public event Action<FlyoutResult> FlyoutContentComplete;

        public ShareLayoutWizardVm(LayoutWindowCheckBoxViewModel[] windows, string dataHash, IUserEmailProvider userEmailProvider,
            bool usePreselectedViews, TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(userEmailProvider, nameof(userEmailProvider));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));

            DataHash = dataHash;
            _userEmailProvider = userEmailProvider;
            _uiTaskFactory = uiTaskFactory;
            // The wizard's own methods become step 1's Next and Cancel actions, so the step never
            // references the wizard.
            _firstStep = new ShareLayoutWizardStep1Vm(windows, GoToNextStep, () => Close(FlyoutResult.Cancel));
            _step = _firstStep;
        }

        public object Step
        {
            get { return _step; }
            private set { UpdateProperty(() => Step, ref _step, value); }
        }

        public string DataHash { get; }

        public void SetNextStepHandler(Action<WindowLayoutData[]> handler)
        {
            _nextStepHandler = handler;
        }

        public void Close(FlyoutResult result)
        {
            // The event is raised from the UI factory, and Close returns without waiting for it.
            _uiTaskFactory.StartNew(() => FlyoutContentComplete?.Invoke(result));
        }

        public void ShowFirstStep()
        {
            _uiTaskFactory.StartNew(() =>
            {
                _firstStep.Loading = false;
                Step = _firstStep;
            });
        }

        public void ShowSecondStep(string sharedLayoutUrl, Dictionary<UiKey, byte[]> areaIcons, IEnumerable<WindowDto> selectedWindow, Action onError)
        {
            _uiTaskFactory.StartNew(() =>
            {
                // The sequence is enumerated once, inside the queued task, so it is read after
                // ShowSecondStep has already returned.
                WindowDto[] windows = selectedWindow.ToArray();
                // Back on step 2 calls ShowFirstStep, which brings back the same step 1 object
                // with its checks as they were.
                var secondStep = new ShareLayoutWizardStep2Vm(_userEmailProvider.UserEmail, ShowFirstStep, () => Close(ShareLayoutFlyoutResult.Finish))
                {
                    LinkUrl = sharedLayoutUrl,
                    SelectedWindowKeys = new HashSet<UiKey>(windows.Select(w => w.WindowId)),
                    SelectedWindows = windows.Select(w => (ISelectedWindowInfo)SelectedWindowInfo.Create(w, areaIcons)).ToList()
                };
                secondStep.AddErrorHandler(onError);
                // Cleared so that step 1 is usable again if the user goes Back.
                _firstStep.Loading = false;
                Step = secondStep;
            });
        }

        public void SetHandle(IntPtr handle)
        {
        }

        private void GoToNextStep()
        {
            _firstStep.Loading = true;
            // Passes the data of the checked windows only, in array order; Next is disabled when
            // none are checked.
            _nextStepHandler?.Invoke(_firstStep.RunningWindows.Where(w => w.IsChecked).Select(w => w.Data).ToArray());
        }
    }
}
