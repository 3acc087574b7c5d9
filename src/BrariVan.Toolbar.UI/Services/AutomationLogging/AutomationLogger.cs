/*
 * Writes selected application events to a log only when automation is enabled on the command line,
 * so the automation tool named in the summary can check later that they fired. Initialize must be
 * called once; only when the flag is set does it create the logger and subscribe one handler to
 * main window initialization and one to preaccepted terms events. Otherwise, or before that call,
 * _log stays null and both handlers write nothing.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using System;

namespace BrariVan.Toolbar.UI.Services.AutomationLogging
{
    internal class AutomationLogger : IAutomationLogger
    {
        private readonly ICommandLineArguments _commandLineArguments;
        /// <summary>
        /// Lazy, and Value is read only inside the automation branch of Initialize, so the service
        /// is resolved only when automation is enabled.
        /// </summary>
        private readonly Lazy<ITermConfirmationService> _termConfirmationService;

        /// <summary>
        /// Set only by Initialize with automation enabled; the handlers use the null-conditional
        /// call because it may stay null.
        /// </summary>
        private ILog _log;

        public AutomationLogger(ICommandLineArguments commandLineArguments, Lazy<ITermConfirmationService> termConfirmationService)
        {
            _commandLineArguments = commandLineArguments;
            _termConfirmationService = termConfirmationService;
        }

        /// <summary>
        /// Listen to events which Magneto may be interested in, so that he can
        /// later check if the events have been fired when he believes they should have.
        /// </summary>
        /// <param name="mainWindowEventsService"></param>
        public void Initialize(IMainWindowEventsService mainWindowEventsService)
        {
            if (_commandLineArguments.EnableMagnetoAutomation)
            {
                _log = LogManager.GetLogger<AutomationLogger>();

                mainWindowEventsService.MainWindowInitialized += MainWindowInitialized;
                _termConfirmationService.Value.TermPreacceptedEvents.Subscribe(TermsPreselected);
            }
        }

        private void MainWindowInitialized()
        {
            _log?.Info("MainWindow initialized");
        }

        private void TermsPreselected(AppTermsPreacceptedEvent appTermsPreacceptedEvent)
        {
            var termDoc = appTermsPreacceptedEvent.TermDoc;
            var accepted = appTermsPreacceptedEvent.Accepted;
            var appName = appTermsPreacceptedEvent.ApplicationName;
            // For example, a rejected preacceptance logs "T&C {termDoc} rejected as preselected
            // via CMD arguments for application {appName}".
            _log?.Info($"T&C {termDoc} {(accepted ? "accepted" : "rejected")} as preselected via CMD arguments for application {appName}");
        }
    }
}
