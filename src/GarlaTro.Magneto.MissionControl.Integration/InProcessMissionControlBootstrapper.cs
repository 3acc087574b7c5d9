/*
 * Boots mission control inside the current process and returns a task for the facade that the
 * toolbar uses to talk to it. Boot checks that a configuration file sits in the execution
 * directory, then builds a prerequisite repository from that file plus fixed metadata and the
 * caller's emulated command line. It waits until the repository both reports the synapse client
 * prerequisite as permitted and resolves the facade. The facade is then wrapped in a decorator
 * whose shutdown also closes the repository. The nested classes supply a strategy that logs and
 * throws, and command line settings read from the supplied dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts;
using GarlaTro.Application.Error;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core;
using GarlaTro.Core.Configuration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Integration.MetadataProviders;

namespace GarlaTro.Magneto.MissionControl.Integration
{
    /// <summary>
    /// Responsible for automated bootstrapping of mission control process
    /// </summary>
    public class InProcessMissionControlBootstrapper
    {
        private const string InProcMcConfigurationFileName = "InProcApp.config";
        private static readonly ILog Logger =
            LogManager.GetLogger<InProcessMissionControlBootstrapper>();

        /// <summary>
        /// Boots mission control process 
        /// </summary>
        /// <param name="executionDir">Directory from which the process starts</param>
        /// <param name="emulatedCommandLine">Emulated command line of mission control process</param>
        /// <param name="toolbarForMissionControlServiceFacade">Toolbar side WidgetRegistry facade used to register the MC forward service</param>
        /// <returns>Facade used for MC to Toolbar communication</returns>
        public Task<IMissionControlForToolbarServiceFacade> Boot(string executionDir,
            Dictionary<string, string> emulatedCommandLine, IDesktopShellServiceProvider toolbarForMissionControlServiceFacade)
        {
            // Boot is not async, so a missing file throws straight to the caller instead of
            // faulting the returned task.
            string inProcMcConfigPath = Path.Combine(executionDir, InProcMcConfigurationFileName);
            if (!File.Exists(inProcMcConfigPath))
            {
                throw new InvalidOperationException(
                    "In process mission control WADK configuration file is not found");
            }

            // The suppressed strategy only logs, while the rethrow strategy logs and throws an
            // ApplicationException. Both are handed to the bootstrapper and the metadata provider
            // below.
            IExceptionHandlingStrategy suppressedStrategy = new LogExceptionHandlingStrategy(Logger);
            IExceptionHandlingStrategy rethrowStrategy = new RethrowHandlingStrategy();

            // The application configuration comes from a delegate that captures the file path,
            // rather than being built here.
            PrerequisiteRepositoryBootstrapper repositoryBootstrapper =
                new PrerequisiteRepositoryBootstrapper(rethrowStrategy, suppressedStrategy,
                    TaskScheduler.Default,
                    new DelegateFactory<IApplicationConfiguration>(
                        () => new ApplicationConfigurationFactory().Create(inProcMcConfigPath)));
            // The identifier and title values match the ones that MissionControlApplication
            // returns. The Uri prerequisite is supplied as null.
            IMetadataProvider metadataProvider =
                new ApplicationConfigurationMetadataProvider(new ValuePrerequisite<string>("DesktopShell"),
                    new ValuePrerequisite<string>("Autobahn"),
                    new ValuePrerequisite<Uri>(null), new ValuePrerequisite<string>("Day"),
                    new InProcCommandLineSettings(emulatedCommandLine),
                    new ValuePrerequisite<IExceptionHandlingStrategy>(suppressedStrategy),
                    new ValuePrerequisite<IExceptionHandlingStrategy>(
                        new LogRethrowExceptionHandlingStrategy(Logger)),
                    new ValuePrerequisite<IExceptionHandlingStrategy>(rethrowStrategy),
                    toolbarForMissionControlServiceFacade);

            // Reading repoTask.Result rethrows any RunAsync failure as an AggregateException,
            // which faults the returned task. ContinueWhenAll then yields a Task of Task, and
            // Unwrap flattens it so the final step receives the combined result.
            return repositoryBootstrapper
                .RunAsync(metadataProvider)
                .ContinueWith(repoTask =>
                {
                    // The facade task is stored whole rather than as its Result, so a failed
                    // resolution can be inspected below instead of throwing inside this lambda.
                    // Reading the permission Result does throw if that task faulted.
                    IPrerequisiteRepositoryController repoController = repoTask.Result;
                    return new TaskFactory(TaskScheduler.Default)
                        .ContinueWhenAll(
                            repoController.GetIsPermittedAsync(
                                WellKnownMissionControlPrerequisites
                                    .MissionControlForAmbassadorSynapseClientInitialized),
                            repoController.GetValueAsync(
                                new Prerequisite<IMissionControlForToolbarServiceFacade>()),
                            (synapsePermissionTask, facadeTask) => new
                            {
                                repoController,
                                IsPermitted = synapsePermissionTask.Result,
                                MissionControlFacade = facadeTask
                            });
                }, TaskScheduler.Default)
                .Unwrap(TaskScheduler.Default)
                .ContinueSynchronouslyWith(initTask =>
                {
                    // Throwing inside the continuation faults the task returned by Boot, so
                    // callers see this error when they await it.
                    if (!initTask.Result.IsPermitted)
                    {
                        throw new InvalidOperationException("Mission control initialization failed. Synapse is not connected");
                    }

                    // Exception here is the facade task's AggregateException, kept as the inner
                    // exception of the new error.
                    if (initTask.Result.MissionControlFacade.Exception != null)
                    {
                        throw new InvalidOperationException(
                            "Mission control initialization failed. Facade can not be resolved",
                            initTask.Result.MissionControlFacade.Exception);
                    }

                    // The cast makes the lambda's inferred type the interface, so the chain yields
                    // Task<IMissionControlForToolbarServiceFacade> and not the private decorator
                    // type.
                    return (IMissionControlForToolbarServiceFacade)
                        new MissionControlFacadeShutDownDecorator(
                            initTask.Result.MissionControlFacade.Result,
                            initTask.Result.repoController);
                }, TaskScheduler.Default);
        }

        /// <summary>
        /// Forwards every facade member to the wrapped target except ShutDownService. That member
        /// returns the decorator itself, so a caller's shutdown also closes the repository that
        /// owns mission control.
        /// </summary>
        private class MissionControlFacadeShutDownDecorator : IMissionControlForToolbarServiceFacade, IMissionControlShutDownService
        {
            private readonly IMissionControlForToolbarServiceFacade _target;
            private readonly IPrerequisiteRepositoryController _repoController;

            public MissionControlFacadeShutDownDecorator(
                IMissionControlForToolbarServiceFacade target, IPrerequisiteRepositoryController repoController)
            {
                _target = target;
                _repoController = repoController;
            }

            public IMissionControl MissionControl => _target.MissionControl;

            public IMissionControlShutDownService ShutDownService => this;

            public IMultiProcessHostCallback MultiProcessHost => _target.MultiProcessHost;

            public IMissionControlForAmbassador1ActionHost SynapseActionHost => _target.SynapseActionHost;

            public async Task Shutdown()
            {
                Logger.Info(
                    "Starting mission control layout save and shutting down mission control's  ambassadors");
                // The order matters: the wrapped facade shuts down its ambassadors and saves the
                // layout first, and only then is the repository closed.
                await _target.ShutDownService.Shutdown().ConfigureAwait(false);

                Logger.Info("Starting to close mission control's  IoC");
                await _repoController.CloseAsync();
                Logger.Info("MC completed shutdown");
            }
        }

        /// <summary>
        /// Both methods always end in an exception, so HandleError never actually reaches its
        /// return of true.
        /// </summary>
        private sealed class RethrowHandlingStrategy : IExceptionHandlingStrategy
        {
            public bool HandleError(Exception error)
            {
#pragma warning disable SS002 // Missing SharedLogger Debug statement
                LogAndThrow(error);
#pragma warning restore SS002 // Missing SharedLogger Debug statement
                return true;
            }

            public void HandleOrRethrow(Exception error)
            {
#pragma warning disable SS002 // Missing SharedLogger Debug statement
                LogAndThrow(error);
#pragma warning restore SS002 // Missing SharedLogger Debug statement
            }

            private static void LogAndThrow(Exception error)
            {
                Logger.Error("Error running mission control", error);
                // The original error is kept as the inner exception, and the same message is both
                // logged and thrown.
                throw new ApplicationException("Error running mission control", error);
            }
        }

        /// <summary>
        /// Serves the caller's dictionary as if it were parsed process arguments. Lookups use that
        /// dictionary's own key comparer.
        /// </summary>
        private class InProcCommandLineSettings : ICommandLineSettings
        {
            private readonly Dictionary<string, string> _emulatedCommandLine;

            public InProcCommandLineSettings(Dictionary<string, string> emulatedCommandLine)
            {
                _emulatedCommandLine = emulatedCommandLine;
            }

            public bool TryGetParameterValue(string key, out string value)
            {
                return _emulatedCommandLine.TryGetValue(key, out value);
            }

            public IDictionary<string, string> GetParameterValues()
            {
                // Returns the caller's dictionary instance itself, so any later change the caller
                // makes to it is visible through these settings.
                return _emulatedCommandLine;
            }

            public string GetStdInInput()
            {
                // There is no standard input in process, so callers always receive an empty
                // string.
                return string.Empty;
            }
        }
    }
}
