/*
 * Extends the name flyout into an exit prompt with three outcomes. Discard and Save & Exit each
 * record the exit choice they stand for and then complete; Apply completes without recording one.
 * "Don't ask again" is a single flag that the check and uncheck commands set. DontAskExitChoice
 * combines that flag with the recorded choice when the caller reads it after completion. The base
 * class's name validation gates only Save & Exit here.
 */
using System;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// The shutdown prompt: save the layout under the entered name and exit (once the name is
    /// valid), exit without saving, or, for an empty layout, just shut down (Apply). With
    /// RememberChoice set, the exit choice taken is reported as the one not to ask again.
    /// </summary>
    internal class CloseLayoutFlyoutVm : ChangeLayoutNameFlyoutVm, ICloseLayoutFlyoutVm
    {
        private DontAskExitChoice _choice;
        private bool _rememberChoice;
        private string _description;

        public CloseLayoutFlyoutVm(string title, string layoutName, string description, Func<string, bool> validateNameFunc,
            string discardText, string saveAndExitText, string applyText, IFlyoutContent additionalContent,
            bool isEmptyLayout, DontAskExitChoice dontAskChoice)
            : base(title, layoutName, validateNameFunc)
        {
            _description = description;
            AdditionalContent = additionalContent;
            IsEmptyLayout = isEmptyLayout;
            _choice = dontAskChoice;
            // Any stored choice other than None starts the box checked. If no button records a new
            // choice, that same stored choice is what gets reported.
            _rememberChoice = dontAskChoice != DontAskExitChoice.None;

            DiscardCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.DiscardAndExit.Key, discardText,
                new DelegateCommand(() => Complete(WorkspaceFlyoutResult.DiscardAndExit, DontAskExitChoice.ExitWithoutSave)));
            SaveAndExitCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.SaveAndExit.Key, saveAndExitText,
                new DelegateCommand(() => Complete(WorkspaceFlyoutResult.SaveAndExit, DontAskExitChoice.ExitWithSave), () => Validate().IsValid), true);
            // Replaces the base Apply command, which required a valid name. This one is always
            // enabled and records no exit choice.
            ApplyCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.Apply.Key, applyText,
                new DelegateCommand(() => OnContentCompletion(WorkspaceFlyoutResult.Apply)), true);
            // Check and uncheck are separate commands that each set a fixed value instead of
            // toggling, so clicking either one twice changes nothing.
            CheckMyChoiceCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.CheckMyChoice.Key, DontAskText,
                new DelegateCommand(() => RememberChoice = true));
            UnCheckMyChoiceCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.UnCheckMyChoice.Key, DontAskText,
                new DelegateCommand(() => RememberChoice = false));
        }

        /// <summary>
        /// Hides the name validation for an empty layout; DontAskVisibility hides the don't-ask
        /// option in the same case.
        /// </summary>
        public bool ValidationVisiable => !IsEmptyLayout;

        public bool IsEmptyLayout { get; }

        public bool RememberChoice
        {
            get { return _rememberChoice; }
            set { UpdateProperty(() => RememberChoice, ref _rememberChoice, value); }
        }

        public bool DontAskVisibility => !IsEmptyLayout;

        public string DontAskText => "Don't ask me again";

        /// <summary>
        /// Read after completion. For example, clicking Discard with the box checked gives
        /// ExitWithoutSave, and with it unchecked gives None, whatever choice was passed in.
        /// </summary>
        public DontAskExitChoice DontAskExitChoice => RememberChoice ? _choice : DontAskExitChoice.None;

        public string Description
        {
            get { return _description; }
            set { UpdateProperty(() => Description, ref _description, value); }
        }

        public IFlyoutGenericContentAction DiscardCommand { get; }

        public IFlyoutGenericContentAction SaveAndExitCommand { get; }

        public IFlyoutGenericContentAction CheckMyChoiceCommand { get; }

        public IFlyoutGenericContentAction UnCheckMyChoiceCommand { get; }

        public IFlyoutContent AdditionalContent { get; }

        /// <summary>
        /// Here Save &amp; Exit is the action that needs a valid name.
        /// </summary>
        protected override void OnLayoutNameChanged()
        {
            (SaveAndExitCommand?.Command as DelegateCommand)?.RaiseCanExecuteChanged();
        }

        private void Complete(FlyoutResult result, DontAskExitChoice choice)
        {
            // The choice is stored before completing, so that a FlyoutContentComplete handler
            // reading DontAskExitChoice sees the button just clicked.
            _choice = choice;
            OnContentCompletion(result);
        }
    }
}
