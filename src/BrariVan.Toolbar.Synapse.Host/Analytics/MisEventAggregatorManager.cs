/*
 * Sends request-completion events to one of two MisEventAggregator instances, picked by whether
 * both source and target carry the app key "TBNG", and keeps their flush settings in step with a
 * JSON preference. The constructor starts Initialize on the thread pool, which loads the settings,
 * builds both aggregators and then starts a polling loop that reloads the preference every
 * RefreshInterval. OnNext and Flush block on that initialization task before they touch _settings
 * or the aggregators. The polling loop and the public calls share _settings, which UpdateSettings
 * replaces only after pushing changed flush settings to each aggregator.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Synapse.Host.Analytics
{
    internal class MisEventAggregatorManager : IMisEventAggregator, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<MisEventAggregatorManager>();

        private readonly IHostSynapseClient _hostSynapseClient;
        /// <summary>
        /// Cancelled by Dispose to end the polling loop that Initialize starts.
        /// </summary>
        private readonly CancellationTokenSource _checkPrefsCancellation = new CancellationTokenSource();

        /// <summary>
        /// Receives events whose source and target both map to "TBNG"; _externalAggregator takes
        /// every other event.
        /// </summary>
        private MisEventAggregator _internalAggregator;
        private MisEventAggregator _externalAggregator;
        /// <summary>
        /// Null until Initialize has loaded it; replaced by UpdateSettings on each poll after that.
        /// </summary>
        private SynapseAggregationSettings _settings;
        private const string PreferencePath = "Toolbar/Configuration/Analytics/Synapse";

        private readonly MisEventAggregatorHelper _helper;
        /// <summary>
        /// OnNext and Flush wait on this task, so they never read the fields Initialize sets while
        /// those are still null; if initialization threw, the Wait rethrows.
        /// </summary>
        private readonly Task _initTask;

        public MisEventAggregatorManager(IHostSynapseClient hostSynapseClient, IInteropConfigurationProvider interopConfigurationProvider)
        {
            _hostSynapseClient = hostSynapseClient;
            _helper = new MisEventAggregatorHelper(interopConfigurationProvider);
            // Initialization runs off the caller's thread, and its failures are only logged here
            // until OnNext or Flush waits on _initTask.
            _initTask = TaskHelper.ScheduleOnThreadPool(Initialize);
            TaskHelper.IgnoreAwait(_initTask, Log, "Error during initialization");
        }

        public void OnNext(RequestType requestType, IActionReference action, IApplicationInstanceReference source,
            string sourceAppInstanceId, IApplicationInstanceReference target, string targetAppInstanceId,
            RequestExecutionResult result, TimeSpan elapsedTime)
        {
            // The first events can block the caller while preferences are still loading.
            _initTask.Wait();

            // When disabled, the event is dropped, not buffered.
            if (!_settings.IsEnabled)
            {
                return;
            }

            // An event counts as internal only when both ends map to "TBNG"; if just one end does,
            // it goes to the external aggregator.
            var relevantAggregator = _helper.GetAppKey(source) == "TBNG" && _helper.GetAppKey(target) == "TBNG"
                ? _internalAggregator
                : _externalAggregator;

            relevantAggregator.OnNext(requestType, action, source, sourceAppInstanceId, target, targetAppInstanceId, result, elapsedTime);
        }

        public Task Flush()
        {
            _initTask.Wait();
            // IsEnabled is not checked here, so both aggregators flush whatever they hold even
            // when analytics is switched off.
            return Task.WhenAll(_internalAggregator.Flush(), _externalAggregator.Flush());
        }

        public void Dispose()
        {
            // Cancelling first ends the polling loop's delay before the aggregators are disposed.
            _checkPrefsCancellation.Cancel();

            _helper?.Dispose();
            // The aggregators are still null if Initialize has not finished or failed, hence the
            // null-conditional calls.
            _internalAggregator?.Dispose();
            _externalAggregator?.Dispose();
        }

        private async Task Initialize()
        {
            Log.Info("Initializing");
            _settings = await GetSettings();

            // Both aggregators share the client and helper but get separate flush settings.
            _internalAggregator = new MisEventAggregator(_hostSynapseClient, _helper, _settings.InternalBufferFlushSettings);
            _externalAggregator = new MisEventAggregator(_hostSynapseClient, _helper, _settings.ExternalBufferFlushSettings);

            // The polling loop starts only once both aggregators exist, because UpdateSettings
            // reads their FlushSettings.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => CheckPrefsContinually(_checkPrefsCancellation.Token)));
            Log.Info("Initialized");
        }

        private async Task CheckPrefsContinually(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // RefreshInterval is read again on each pass, so a changed interval takes
                    // effect from the next wait.
                    await Task.Delay(_settings.RefreshInterval, cancellationToken);
                    await UpdateSettings();
                }
                catch (Exception e)
                {
                    // Every failure is logged as a warning, including the cancellation exception
                    // Delay throws on Dispose. The loop exits only when cancellation was
                    // requested; otherwise it waits again and retries.
                    Log.Warn(e);
                }
            }
        }

        private async Task UpdateSettings()
        {
            Log.Debug("Checking preferences");
            // A failed load returns Default, so an unreadable preference resets every setting to
            // its default on this poll.
            var newSettings = await GetSettings();

            if (_settings.IsEnabled != newSettings.IsEnabled)
            {
                Log.Info($"'Enabled' setting changed. Was: {_settings.IsEnabled}, now: {newSettings.IsEnabled}");
            }

            if (_settings.RefreshInterval != newSettings.RefreshInterval)
            {
                Log.Info($"'{nameof(_settings.RefreshInterval)}' setting changed. Was: {_settings.RefreshInterval}, now: {newSettings.RefreshInterval}");
            }

            // Flush settings are compared with each aggregator's current value, not with
            // _settings.
            if (newSettings.InternalBufferFlushSettings != _internalAggregator.FlushSettings)
            {
                Log.Info($"Internal Flush Preferences changed. Was: ({_internalAggregator.FlushSettings}), now: ({newSettings.InternalBufferFlushSettings})");
                await _internalAggregator.ChangeFlushSettings(newSettings.InternalBufferFlushSettings);
            }

            if (newSettings.ExternalBufferFlushSettings != _externalAggregator.FlushSettings)
            {
                Log.Info($"External Flush Preferences changed. Was: ({_externalAggregator.FlushSettings}), now: ({newSettings.ExternalBufferFlushSettings})");
                await _externalAggregator.ChangeFlushSettings(newSettings.ExternalBufferFlushSettings);
            }

            // Replaced last, so the checks and log lines above still see the old values.
            _settings = newSettings;
        }

        private async Task<SynapseAggregationSettings> GetSettings()
        {
            try
            {
                // Any exception returns Default. That covers a failed load, malformed JSON, or a
                // JSON null that deserializes to a null DTO, which the settings constructor then
                // dereferences.
                var json = await _hostSynapseClient.LoadFromPreferences(PreferencePath);
                var settingsDto = JsonConvert.DeserializeObject<SynapseAggregationSettingsDto>(json);
                return new SynapseAggregationSettings(settingsDto);
            }
            catch (Exception exception)
            {
                Log.Warn($"Error getting settings from '{PreferencePath}'. Using default settings: {SynapseAggregationSettings.Default}", exception);
                return SynapseAggregationSettings.Default;
            }
        }

        /// <summary>
        /// Every property is nullable, so keys missing from the JSON stay null and get their
        /// default in SynapseAggregationSettings.
        /// </summary>
        private class SynapseAggregationSettingsDto
        {
            public bool? IsEnabled { get; set; }
            public int? RefreshIntervalMinutes { get; set; }
            public int? InternalAggregationThreshold { get; set; }
            public int? InternalAggregationTimeoutMinutes { get; set; }
            public int? ExternalAggregationThreshold { get; set; }
            public int? ExternalAggregationTimeoutMinutes { get; set; }
        }

        private class SynapseAggregationSettings
        {
            /// <summary>
            /// Built with all arguments null, so it holds only the Default constants.
            /// </summary>
            public static SynapseAggregationSettings Default { get; } = new SynapseAggregationSettings(null, null, null, null, null, null);

            private const bool DefaultIsEnabled = true;
            private const int DefaultRefreshIntervalMinutes = 1;
            private const int DefaultInternalAggregationThreshold = 2000;
            private const int DefaultInternalAggregationTimeoutMinutes = 240;
            private const int DefaultExternalAggregationThreshold = 500;
            private const int DefaultExternalAggregationTimeoutMinutes = 15;

            public SynapseAggregationSettings(SynapseAggregationSettingsDto dto)
                : this(dto.IsEnabled, dto.RefreshIntervalMinutes, dto.InternalAggregationThreshold, dto.InternalAggregationTimeoutMinutes, dto.ExternalAggregationThreshold, dto.ExternalAggregationTimeoutMinutes)
            {
            }

            private SynapseAggregationSettings(bool? isEnabled, int? refreshIntervalMinutes,
                int? internalAggregationThreshold, int? internalAggregationTimeoutMinutes, int? externalAggregationThreshold,
                int? externalAggregationTimeoutMinutes)
            {
                // Each null argument falls back to its constant. For example, a DTO holding only
                // InternalAggregationThreshold = 100 gives IsEnabled true, RefreshInterval 1
                // minute, internal flush settings (100, 240 minutes) and external flush settings
                // (500, 15 minutes).
                IsEnabled = isEnabled ?? DefaultIsEnabled;
                RefreshInterval = TimeSpan.FromMinutes(refreshIntervalMinutes ?? DefaultRefreshIntervalMinutes);
                InternalBufferFlushSettings = new BufferFlushSettings(internalAggregationThreshold ?? DefaultInternalAggregationThreshold,
                    TimeSpan.FromMinutes(internalAggregationTimeoutMinutes ?? DefaultInternalAggregationTimeoutMinutes));
                ExternalBufferFlushSettings = new BufferFlushSettings(externalAggregationThreshold ?? DefaultExternalAggregationThreshold,
                    TimeSpan.FromMinutes(externalAggregationTimeoutMinutes ?? DefaultExternalAggregationTimeoutMinutes));
            }

            public bool IsEnabled { get; set; }
            public TimeSpan RefreshInterval { get; set; }
            public BufferFlushSettings InternalBufferFlushSettings { get; set; }
            public BufferFlushSettings ExternalBufferFlushSettings { get; set; }

            public override string ToString()
            {
                // Doubled braces print literal braces around each nested flush setting.
                return $"{nameof(IsEnabled)}: {IsEnabled}, " +
                       $"{nameof(RefreshInterval)}: {RefreshInterval}, " +
                       $"{nameof(InternalBufferFlushSettings)}: {{{InternalBufferFlushSettings}}}, " +
                       $"{nameof(ExternalBufferFlushSettings)}: {{{ExternalBufferFlushSettings}}}.";
            }
        }
    }
}
