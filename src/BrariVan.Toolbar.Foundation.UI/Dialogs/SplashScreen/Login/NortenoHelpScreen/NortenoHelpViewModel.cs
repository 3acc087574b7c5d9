/*
 * Hosts a chain of help steps and exposes the one now on screen. It listens to Navigated on the
 * current step. When that step raises the event, the target step becomes current, the old step is
 * unsubscribed and the new one is subscribed, so a step that has been left can no longer change
 * the screen.
 */
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen
{
    internal class NortenoHelpViewModel : NotifyPropertyChanged, INortenoHelpViewModel
    {
        private INortenoHelpStep _currentStep;

        public NortenoHelpViewModel(INortenoHelpStep firstStep)
        {
            SubscribeStep(firstStep);
            CurrentStep = firstStep;
        }

        public INortenoHelpStep CurrentStep
        {
            get => _currentStep;
            private set
            {
                // Setting the same instance again does nothing, so there is no extra subscription
                // and no needless change notification.
                if (ReferenceEquals(value, _currentStep)) return;

                if (_currentStep != null) UnsubscribeStep(_currentStep);

                _currentStep = value;

                if (_currentStep != null) SubscribeStep(_currentStep);

                OnPropertyChanged();
            }
        }

        private void SubscribeStep(INortenoHelpStep step)
        {
            step.Navigated += OnNextStepNavigatedNavigated;
        }

        private void OnNextStepNavigatedNavigated(INortenoHelpStep step)
        {
            CurrentStep = step;
        }

        private void UnsubscribeStep(INortenoHelpStep step)
        {
            step.Navigated -= OnNextStepNavigatedNavigated;
        }
    }
}
