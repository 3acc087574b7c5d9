/*
 * Turns toolbar start-at-sign-in on and off by writing or deleting values under the current user's
 * Run registry key. The key is opened lazily on first use. The current state is pushed into a
 * one-item replay subject, which IsAutostartEnabled exposes with repeats removed. Refresh fills
 * the subject by scanning for values whose command starts with this install's executable path.
 * SetAutostart changes the registry and then publishes the new state. IsAutostartEnabledAsync runs
 * Initialize first if no refresh has finished, then reads the replayed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.WinRegistry;

namespace BrariVan.Toolbar.Model.Autostart
{
    [ManualRegistration]
    internal sealed class AutostartService : IAutostartService
    {
        private static readonly ILog Log = LogManager.GetLogger<AutostartService>();

        /// <summary>
        /// Windows runs the commands stored as values under this Run key when the user signs in.
        /// </summary>
        private const string StartupRootKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// Base value name; further free names add a numeric suffix.
        /// </summary>
        private const string ToolbarAutostartKeyPrefix = @"LanriTia";

        private readonly IToolbarDirectoriesProvider _directoriesProvider;
        private readonly ICommandLineArguments _commandLineArguments;
        /// <summary>
        /// Defers opening the key until the first registry access, which Refresh and SetAutostart
        /// perform on the thread pool.
        /// </summary>
        private readonly Lazy<IWinRegistryKey> _startupKey;
        /// <summary>
        /// A buffer of one replays the latest state to late subscribers and to FirstAsync; before
        /// the first OnNext, FirstAsync waits.
        /// </summary>
        private readonly ReplaySubject<bool> _isAutostartEnabled;

        private bool _initialized;

        public AutostartService(IWinRegistryService winRegistryService, IToolbarDirectoriesProvider directoriesProvider, ICommandLineArguments commandLineArguments)
        {
            _directoriesProvider = directoriesProvider;
            _commandLineArguments = commandLineArguments;
            _startupKey = new Lazy<IWinRegistryKey>(() => winRegistryService.OpenUserRegistryKey(StartupRootKey, true));
            _isAutostartEnabled = new ReplaySubject<bool>(1);
            // DistinctUntilChanged keeps subscribers from being notified again when the same state
            // is published twice.
            IsAutostartEnabled = _isAutostartEnabled.DistinctUntilChanged();
        }

        public Task Initialize()
        {
            return Refresh();
        }

        private async Task Refresh()
        {
            Log.InfoFormat("Checking if Autostart Toolbar enabled");

            // The registry scan runs on the thread pool, and any matching value counts as enabled.
            bool isEnabled = await TaskHelper.ScheduleOnThreadPool(() => GetKeyRelatedToCurrentToolbarInstance().Any());

            _isAutostartEnabled.OnNext(isEnabled);

            // Set after OnNext, so a later IsAutostartEnabledAsync that skips Initialize finds a
            // buffered value.
            _initialized = true;
        }

        public Task SetAutostart(bool enable)
        {
            return TaskHelper.ScheduleOnThreadPool(async () =>
            {
                if (enable)
                {
                    // This check may itself run Initialize when no refresh has happened yet.
                    if (await IsAutostartEnabledAsync())
                    {
                        Log.InfoFormat("Current instance of LanriTia has already been added to autostart");
                    }
                    else
                    {
                        Log.InfoFormat("Adding LanriTia to autostart");

                        // Tries LanriTia, then LanriTia1, LanriTia2 and so
                        // on, taking the first free name so values owned by other installs are not
                        // overwritten.
                        IEnumerable<string> keyNames = new[] { ToolbarAutostartKeyPrefix }.Concat(Enumerable.Range(1, int.MaxValue).Select(x => $@"{ToolbarAutostartKeyPrefix}{x}"));
                        // First stops at the first free name. For example, if LanriTia and
                        // LanriTia1 already hold values, this writes LanriTia2.
                        string keyName = keyNames.First(name => _startupKey.Value.GetValue(name) == null);
                        _startupKey.Value.SetValue(keyName, CreateExecutionCommand());
                    }
                }
                else
                {
                    Log.InfoFormat("Removing LanriTia from autostart");

                    // Deletes every value pointing at this install's executable, including
                    // duplicates, and leaves values for other paths in place.
                    foreach (string keyToDelete in GetKeyRelatedToCurrentToolbarInstance())
                    {
                        _startupKey.Value.DeleteValue(keyToDelete);
                    }
                }

                // Published even on the already-enabled path; DistinctUntilChanged then suppresses
                // the repeated true.
                _isAutostartEnabled.OnNext(enable);
            });
        }

        public IObservable<bool> IsAutostartEnabled { get; }

        public async Task<bool> IsAutostartEnabledAsync()
        {
            if (!_initialized)
            {
                await Initialize();
            }

            return await _isAutostartEnabled.FirstAsync();
        }

        private string CreateExecutionCommand()
        {
            var arguments = new Queue<string>();
            arguments.Enqueue($@"/Location={_commandLineArguments.Location}");

            if (!String.IsNullOrEmpty(_commandLineArguments.ToolbarServerUri))
            {
                arguments.Enqueue($@"/ToolbarServerUri={_commandLineArguments.ToolbarServerUri}");
            }

            if (_commandLineArguments.MinimizedToTray)
            {
                arguments.Enqueue(@"/MinimizedToTray");
            }

            if (!String.IsNullOrEmpty(_commandLineArguments.SearchServerUri))
            {
                arguments.Enqueue($@"/SearchServerUri={_commandLineArguments.SearchServerUri}");
            }

            // The path is quoted so that a path containing spaces stays one argument.
            var builder = new StringBuilder($@"""{GetStartupPath()}""");

            // Arguments are appended in queue order. The loop stops at the first argument that
            // would not fit, so later, shorter ones are dropped too. Because the sum must be below
            // 255 before a space is added, the result never exceeds 255 characters. For example, a
            // 202-character quoted path plus a 40-character /Location fits (243); a following
            // 20-character argument gives 263 and stops the loop.
            while (arguments.Count > 0 && 255 > builder.Length + arguments.Peek().Length)
            {
                // The limit to the maximum length of a command line key.
                builder.Append(' ').Append(arguments.Dequeue());
            }

            return builder.ToString();
        }

        private string GetStartupPath()
        {
            // This same path is both written into the command and used as the match prefix when
            // scanning.
            return System.IO.Path.Combine(_directoriesProvider.DefaultExecutionDirectory, _directoriesProvider.ExecutableFileName);
        }

        private string[] GetKeyRelatedToCurrentToolbarInstance()
        {
            string executionPath = GetStartupPath();

            IWinRegistryKey key = _startupKey.Value;

            // Trim strips quote characters from both ends, so a command written by
            // CreateExecutionCommand begins with the bare path. StartsWith rather than equality is
            // used because arguments follow the path. Null values are treated as empty strings.
            return key.GetValueNames().Where(valueName => (key.GetValue(valueName) ?? "").Trim(new[] { '"' }).StartsWith(executionPath)).ToArray();
        }
    }
}
