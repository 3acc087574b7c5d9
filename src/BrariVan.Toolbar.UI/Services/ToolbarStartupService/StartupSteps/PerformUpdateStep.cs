/*
 * Runs the startup step that checks for a toolbar update and applies it. It first rejects a
 * command-line target version that does not match the running build. It then asks the updater
 * service for an auto-update, passing the progress reporter, update details and last settings held
 * in the startup context. If the updater fails, the toolbar goes into safe mode and startup
 * continues; a low-disk result only shows a message. A result that needs a restart records the
 * update time and hands over to the restart service, which may rewrite the command line.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    class PerformUpdateStep : IStartupStep
    {
        private readonly Lazy<IToolbarUpdaterService> _toolbarUpdaterService;
        private readonly Lazy<IRestartToolbarService> _restartToolbarService;
        private readonly Lazy<IToolbarStatisticsRecorder> _toolbarStatisticsRecorder;
        private readonly IUserMessageService _userMessageService;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly ICommandLineArguments _arguments;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        private static readonly ILog Log = LogManager.GetLogger<PerformUpdateStep>();

        public PerformUpdateStep(
            Lazy<IToolbarUpdaterService> toolbarUpdaterService
            , Lazy<IRestartToolbarService> restartToolbarService
            , Lazy<IToolbarStatisticsRecorder> toolbarStatisticsRecorder
            , IToolbarContextWriter toolbarContextWriter
            ,ICommandLineArguments arguments
            ,IToolbarVersionProvider toolbarVersionProvider
            ,IUserMessageService userMessageService)
        {
            _toolbarUpdaterService = toolbarUpdaterService;
            _restartToolbarService = restartToolbarService;
            _toolbarStatisticsRecorder = toolbarStatisticsRecorder;
            _toolbarContextWriter = toolbarContextWriter;
            _arguments = arguments;
            _toolbarVersionProvider = toolbarVersionProvider;
            _userMessageService = userMessageService;
        }

        public async Task Perform(StartupContext startupContext)
        {
            string targetVersion = _arguments.TargetVersion;
            string current = _toolbarVersionProvider.Version;
            // A null target version skips the check; otherwise the normalized value must equal the
            // running version string exactly, and a mismatch throws before any update work starts,
            // failing this step.
            if (targetVersion != null && targetVersion.NormalizeVersion() != current)
            {
                throw new InvalidOperationException($"Target version '{targetVersion}' (in Publish portal) doesn't match Toolbar version '{current}' (.exe). Please ensure that a correct version is active in Publish portal.");
            }
            // Started before the update call so the recorded duration covers the update and runs
            // until the restart branch reads it.
            var stopwatch = Stopwatch.StartNew();

            IUpdateResult updateResult;
            try
            {
                updateResult = await _toolbarUpdaterService.Value.AutoUpdateAsync(startupContext.Progress, startupContext.AutoUpdateDetails, startupContext.LastToolbarSettings);
            }
            catch (Exception ex)
            {
                Log.Warn("SAFE MODE: An error occurred while checking for Toolbar update, Toolbar will not be updated and is continuing startup sequence.", ex);
                var userMessage = _userMessageService.GetMessage(UserMessageType.ErrorToolbarNotUpdated);
                _userMessageService.Show(userMessage).IgnoreAwait();
                _toolbarContextWriter.NotifyToolbarSafeModeOn();
                updateResult = UpdateResult.UpdateNotRequired;
            }

            // Checked independently of the restart flag, so one result can both warn about disk
            // space and still lead to a restart.
            if (updateResult.InsufficientDiskSpace)
            {
                var userMessage = _userMessageService.GetMessage(UserMessageType.ErrorOnUpdateInsufficientDiskSpace, updateResult.Drive, updateResult.MinDiskSpaceRequiredInGB, updateResult.DriveDiskSpaceInGB);
                Log.Warn(userMessage.Message);
                _userMessageService.Show(userMessage).IgnoreAwait();
            }

            if (updateResult.RestartRequired)
            {
                Log.InfoFormat("Toolbar was updated, shutting down current instance and starting new version...");

                _toolbarStatisticsRecorder.Value.RecordToolbarUpdateDuration(stopwatch.Elapsed);

                startupContext.ReportProgress(ProgressStatus.Restarting);

                // Left null unless the last settings carry a feature branch key; the restart
                // service receives it either way.
                Func<List<string>, List<string>> modifyCommandLine = null;
                if (startupContext.LastToolbarSettings.FeatureBranchKey != null)
                {
                    // Remove the old version specified.
                    modifyCommandLine = arguments => arguments.RemoveArgument("SpecificVersion");
                }

                // Hands the updater's target version and a shutdown method that skips the health
                // check to the restart service, with no confirmation callback.
                await _restartToolbarService.Value.RestartAsync(ShutdownReason.RestartWithNewRequiredToolbarVersion, true, updateResult.TargetVersion, ShutdownMethod.RestartWithoutHealthCheck, shutdownConfirmedAction: null, modifyCommandLine);
            }
        }

        public string Description { get { return "Check for Toolbar update and update Toolbar"; } }
    }
}
