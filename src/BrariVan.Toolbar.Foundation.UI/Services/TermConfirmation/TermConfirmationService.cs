/*
 * Asks the user to accept terms and conditions, either for an app being launched or the general
 * terms, and records each answer through the term service. Both public entry points go through
 * ConfirmTerms, which chains every request onto one shared task, so confirmation flows run one at
 * a time in request order. ConfirmTermsCore fetches the unaccepted terms and confirms them in
 * turn, stopping at the first rejection. App terms pause the splash tracker and publish an event
 * before their dialog, while general terms may be preselected from the command line and are asked
 * again after a rejection.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.TermConfirmationDialog;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation;
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.UI.Services.TermConfirmation
{
    [ManualRegistration]
    internal class TermConfirmationService : ITermConfirmationService
    {
        private static readonly ILog Log = LogManager.GetLogger<TermConfirmationService>();

        /// <summary>
        /// Receives one event per app term, before its dialog is shown, carrying the launch
        /// message, the term and the view model id.
        /// </summary>
        private readonly Subject<AppTermsConfirmingEvent> _appTermsConfirmingEvents = new Subject<AppTermsConfirmingEvent>();

        /// <summary>
        /// Receives an event when a term is answered from a preselected value without a dialog; in
        /// this class only general terms can be preselected, because app terms pass null.
        /// </summary>
        private readonly Subject<AppTermsPreacceptedEvent> _termPreacceptedEvents = new Subject<AppTermsPreacceptedEvent>();

        private readonly IDialogService _dialogService;
        private readonly Func<IUserMessageService> _userMessageServiceFactory;
        private readonly Func<ITermService> _termServiceFactory;
        private readonly ITermConfirmationDialogViewModelFactory _termAcceptDialogViewModelFactory;
        private readonly Lazy<ICommandLineArguments> _commandLineArguments;

        private readonly object _confirmationQueueSync = new object();
        /// <summary>
        /// Tail of the chain of confirmation flows; it starts as a completed task so the first
        /// request runs at once, and it is only replaced while holding _confirmationQueueSync.
        /// </summary>
        private Task<bool> _confirmationQueue = Task.FromResult(false);

        public TermConfirmationService(
            ITermConfirmationDialogViewModelFactory termAcceptDialogViewModelFactory, IDialogService dialogService,
            Func<IUserMessageService> userMessageServiceFactory, Func<ITermService> termServiceFactory, Lazy<ICommandLineArguments> commandLineArguments)
        {
            _termAcceptDialogViewModelFactory = termAcceptDialogViewModelFactory;
            _dialogService = dialogService;
            _userMessageServiceFactory = userMessageServiceFactory;
            _termServiceFactory = termServiceFactory;
            _commandLineArguments = commandLineArguments;
        }

        public async Task<bool> AskConfirmationForUnacceptedAppTerms(
           ILaunchMessage launchMessage,
            ISplashScreenProgressTracker progressTracker)
        {
            var termsService = _termServiceFactory.Invoke();
            var appKey = launchMessage.AppKey;

            // Fast path: when the app's terms are already accepted, nothing is queued, shown or
            // recorded on the performance monitor.
            if (termsService.IsTermsAccepted(appKey))
            {
                return true;
            }

            var performanceMonitor = launchMessage.PerformanceMonitor;

            var accepted = await ConfirmTerms(appKey,
                () => termsService.GetUnacceptedTerms(appKey), 
                term => ConfirmAppTerm(term, null, progressTracker, launchMessage),
                performanceMonitor);

            // Recorded after confirmation finishes, on both the accept and the reject path.
            performanceMonitor.RecordStep("Getting unaccepted terms", StepReference.GetUnacceptedTermsEnd);
            return accepted;
        }

        public async Task<bool> AskConfirmationForUnacceptedGeneralTerms(IPerformanceMonitor performanceMonitor, IWindowContextReference windowContext)
        {
            // Command-line switches preselect the answer; if both are set, AcceptGeneralTerms wins
            // because it is checked last. With neither set, preselected stays null and a dialog is
            // shown.
            bool? preselected = null;
            if (_commandLineArguments.Value.RejectGeneralTerms)
            {
                preselected = false;
            }

            if (_commandLineArguments.Value.AcceptGeneralTerms)
            {
                preselected = true;
            }

            // The name is used only in this service's log messages.
            return await ConfirmTerms("LanriTia",
                () => _termServiceFactory.Invoke().GetUnacceptedGeneralTerms(),
                term => ConfirmGeneralTerm(term, preselected, windowContext),
                performanceMonitor);
        }

        public IObservable<AppTermsConfirmingEvent> AppTermsConfirmingEvents => _appTermsConfirmingEvents;

        public IObservable<AppTermsPreacceptedEvent> TermPreacceptedEvents => _termPreacceptedEvents;

        private async Task<bool> ConfirmTerms(string appName, Func<Task<IReadOnlyArray<ITermDoc>>> termsExtractor, Func<ITermDoc, Task<bool>> confirmFunc, IPerformanceMonitor performanceMonitor)
        {
            // The ExtractWaiting scope covers the whole wait, including time spent queued behind
            // earlier flows.
            using (performanceMonitor.ExtractWaiting()) {
                Log.DebugFormat("Checking terms for app {0}", appName);
                Task<bool> output;

                lock (_confirmationQueueSync) {
                    // ContinueWith runs whether the previous flow succeeded, faulted or was
                    // cancelled, so one failing flow does not block the next. Unwrap turns the
                    // Task<Task<bool>> into this flow's Task<bool>, and storing it in
                    // _confirmationQueue makes the next caller wait for this one.
                    output = _confirmationQueue = _confirmationQueue.ContinueWith(_ => ConfirmTermsCore(termsExtractor, confirmFunc)).Unwrap();
                }

                Log.DebugFormat("Waiting for terms for app {0}", appName);
                // An exception from ConfirmTermsCore is rethrown here to this caller only; later
                // queued flows still run.
                var accepted = await output;
                Log.InfoFormat("Terms result for app {0}: {1}", appName, accepted);
                return accepted;
            }
        }

        private static async Task<bool> ConfirmTermsCore(Func<Task<IReadOnlyArray<ITermDoc>>> termsExtractor, Func<ITermDoc, Task<bool>> confirmFunc)
        {
            // For an empty list the loop is skipped and the result is true.
            var unacceptedTerms = await termsExtractor();

            foreach (var unacceptedTerm in unacceptedTerms)
            {
                // Stops at the first rejection, so later terms are neither shown nor recorded; for
                // example, with three terms and the second rejected, the third is never asked.
                if (!await confirmFunc(unacceptedTerm))
                {
                    return false;
                }
            }

            return true;
        }

        private async Task<bool> ConfirmAppTerm(ITermDoc termDoc, bool? preselected, ISplashScreenProgressTracker progressTracker, ILaunchMessage launchMessage)
        {
            Log.InfoFormat("Showing T&C for user: {0}.", termDoc);

            // Each term gets its own view model, and the event below carries that view model's id.
            var viewModel = _termAcceptDialogViewModelFactory.Create(termDoc, launchMessage.Name, launchMessage.AppInstanceId);

            _appTermsConfirmingEvents.OnNext(new AppTermsConfirmingEvent(launchMessage, termDoc, viewModel.ViewModelId));

            // The tracker stays paused while the dialog is open and resumes when the using block
            // ends; its action brings the dialog to the front.
            using (progressTracker.PauseForUserInput(
                "Please accept Terms & Conditions to continue",
                "Show Terms & Conditions",
                () => viewModel.WindowContext.BringToFrontAndCenterOnActiveScreen()))
            {
                return await ConfirmAppTerm(
                    termDoc, progressTracker.WindowContext, viewModel, preselected);
            }
        }

        private async Task<bool> ConfirmAppTerm(
            ITermDoc termDoc,
            IWindowContextReference windowContext,
            ITermConfirmationDialogViewModel viewModel, bool? preselected)
        {
            bool accepted;

            // A preselected answer skips the dialog entirely and publishes a preaccepted event
            // instead.
            if (preselected.HasValue)
            {
                accepted = preselected.Value;
                Log.Info($"{(accepted ? "Accepting" : "Rejecting")} T&C {termDoc} as preselected");
                _termPreacceptedEvents.OnNext(new AppTermsPreacceptedEvent(termDoc, accepted, viewModel.ApplicationName));
            }
            else
            {
                await _dialogService.Show(viewModel, windowContext);
                // Read after the dialog closes, so it reflects the user's final choice.
                accepted = viewModel.IsAccepted;
            }

            // Failures while recording the answer are logged and swallowed, so the returned result
            // still reflects the answer even if storing it fails.
            try
            {
                if (accepted)
                {
                    _termServiceFactory.Invoke().AcceptTermSafe(termDoc);
                }
                else
                {
                    _termServiceFactory.Invoke().RejectTermSafe(termDoc);
                }

            }
            catch (Exception e)
            {
                Log.Error("Unexpected exception while accepting/rejecting term", e);
            }

            Log.InfoFormat("User {0} T&C: {1}.", accepted ? "accepted" : "rejected", termDoc);
            return accepted;
        }

        private async Task<bool> ConfirmGeneralTerm(ITermDoc termDoc, bool? preselected, IWindowContextReference windowContext)
        {
            // Each attempt builds a new view model. After a rejection with a preselection it
            // returns false at once, since the same preselected answer would repeat forever.
            // Otherwise a rejection message is shown: the secondary button ends with false, and
            // any other result shows the dialog again.
            while (!await ConfirmAppTerm(
                termDoc, windowContext, _termAcceptDialogViewModelFactory.Create(termDoc, "General TC", null), preselected))
            {
                if (preselected.HasValue)
                {
                    return false;
                }

                var messageResult = await _userMessageServiceFactory.Invoke().Show(UserMessageType.GeneralTermsConditionsRejected);
                if (messageResult == PopupResult.SecondaryButton)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
