/*
 * Persists the selected theme through a preference storage and sends failures to an injected
 * exception strategy instead of surfacing them to callers. Save writes without waiting for the
 * result. Load passes the default theme as the fallback for the stored value and also returns it
 * when reading fails.
 */
namespace GarlaTro.Preferences.Storages;

using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Shell.Contracts;
using GarlaTro.Contracts;
using GarlaTro.Preferences.Contracts;
using System.Reactive.Threading.Tasks;

internal sealed class ThemeStorage : IThemeStorage
{
    private readonly IPreferenceStorage<InstalledTheme> _storage;
    private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
    private readonly InstalledTheme _defaultTheme;
    /// <summary>
    /// Built on the injected scheduler and handed to the fault continuation in Save.
    /// </summary>
    private readonly TaskFactory _taskFactory;

    public ThemeStorage(
        InstalledTheme defaultTheme,
        IPreferenceStorage<InstalledTheme> storage,
        IExceptionHandlingStrategy exceptionHandlingStrategy,
        TaskScheduler scheduler)
    {
        Guard.ArgumentIsNotNull(storage, nameof(storage));
        Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
        Guard.ArgumentIsNotNull(exceptionHandlingStrategy, nameof(exceptionHandlingStrategy));
        
        _storage = storage;
        _exceptionHandlingStrategy = exceptionHandlingStrategy;
        _defaultTheme = defaultTheme;
        _taskFactory = new TaskFactory(scheduler);
    }

    public bool Enabled => true;

    /// <summary>
    /// The caller gets no task back, so a faulted write is seen only by the exception strategy.
    /// </summary>
    public void Save(InstalledTheme theme) =>
        _storage
            .WriteAsync(theme)
            .ContinueWhenFaulted(task => _exceptionHandlingStrategy.HandleOrRethrow(task.Exception), _taskFactory);

    public IObservable<InstalledTheme> Load() => _storage
        .GetValueAsync()
        .ToObservable()
        .Select(preference => preference.GetValueOrDefault(_defaultTheme))
        .Catch((Exception error) =>
        {
            // If the strategy returns instead of rethrowing, the load still yields the default
            // theme.
            _exceptionHandlingStrategy.HandleOrRethrow(error);
            return Observable.Return(_defaultTheme);
        });
}
