/*
 * Chooses how many app launches may run at once from an optional command-line value. The value is
 * read and normalized once in the constructor, which also builds one limited and one unlimited
 * strategy; GetStrategy returns one of those same two instances on every call and logs the choice.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;

[ManualRegistration]
internal class LaunchQueueStrategyProvider : ILaunchQueueStrategyProvider
{
    /// <summary>
    /// Zero stands for no concurrency cap and selects the unlimited strategy.
    /// </summary>
    private const int INFINITY = 0;
    private const int DefaultMaxConcurrency = 2;
    private const int MaxParallelAppsLaunchLimit = 64;

    private readonly ICommandLineArguments _commandLineArguments;
    private readonly IFeatureFlagManager _featureFlagManager;
    private readonly int? _maxParallelAppsLaunchCmdLine;
    private readonly ILaunchQueueStrategy _unlimitedStrategy;
    private readonly ILaunchQueueStrategy _limitedStrategy;

    private static readonly ILog Log = LogManager.GetLogger<LaunchQueueStrategyProvider>();

    public LaunchQueueStrategyProvider(ICommandLineArguments commandLineArguments,
        IFeatureFlagManager featureFlagManager)
    {
        _commandLineArguments = commandLineArguments;
        _featureFlagManager = featureFlagManager;

        // Must run before the limited strategy is built, since GetFixedConcurrencyLimitWhenEnabled
        // reads this field.
        _maxParallelAppsLaunchCmdLine = GetMaxConcurrencyCmdLine();
        _limitedStrategy = new LimitedLaunchQueueStrategy(GetFixedConcurrencyLimitWhenEnabled());
        _unlimitedStrategy = new UnlimitedLaunchQueueStrategy();
    }

    public ILaunchQueueStrategy GetStrategy()
    {
        int maxConcurrency = GetMaxConcurrency();

        ILaunchQueueStrategy strategy = maxConcurrency == INFINITY ? _unlimitedStrategy : _limitedStrategy;

        Log.Info($"Selected '{strategy.GetType().Name}' launch queue strategy with concurrencyCap = '{(maxConcurrency == INFINITY ? "INFINITY" : maxConcurrency.ToString())}'");

        return strategy;
    }

    /// <summary>
    /// Normalizes the argument: absent gives null, zero or negative gives 0 (unlimited), above 64
    /// such as 100 also gives 0, and 1 to 64 such as 8 pass through unchanged.
    /// </summary>
    private int? GetMaxConcurrencyCmdLine()
    {
        int? maxParallelAppsLaunchCmdLine = _commandLineArguments.MaxParallelAppsLaunch;
        if (maxParallelAppsLaunchCmdLine.HasValue)
        {
            Log.Info($"Found MaxParallelAppsLaunch parameter in cmd arguments with value '{maxParallelAppsLaunchCmdLine.Value}'");
            if (maxParallelAppsLaunchCmdLine.Value <= INFINITY)
            {
                return INFINITY;
            }

            if (maxParallelAppsLaunchCmdLine.Value > MaxParallelAppsLaunchLimit)
            {
                return INFINITY;
            }

            return maxParallelAppsLaunchCmdLine.Value;
        }

        return null;
    }

    /// <summary>
    /// Cap for the limited strategy: a normalized value of 8 yields 8, while absent or 0 yields the
    /// default 2; for 0 the limited strategy still holds 2, but GetStrategy picks the unlimited
    /// one.
    /// </summary>
    private int GetFixedConcurrencyLimitWhenEnabled()
    {
        // If command line argument is set - return it
        if (_maxParallelAppsLaunchCmdLine is not null && _maxParallelAppsLaunchCmdLine != INFINITY)
        {
            return _maxParallelAppsLaunchCmdLine.Value;
        }

        return DefaultMaxConcurrency;
    }

    /// <summary>
    /// An absent argument falls back to 2, so without one the limited strategy is chosen.
    /// </summary>
    private int GetMaxConcurrency()
    {
        if (_maxParallelAppsLaunchCmdLine is not null)
        {
            return _maxParallelAppsLaunchCmdLine.Value;
        }

        return DefaultMaxConcurrency;
    }
}
