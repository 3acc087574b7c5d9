/*
 * Supplies the installed theme as a prerequisite and applies it to the shared theme dictionary.
 * The constructor starts loading from storage at once, and a continuation on the UI scheduler
 * applies the result. GetValueAsync returns that one cached task for any prerequisite, so loading
 * runs only once. If storage fails, the configured default name is used, or Day.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

using JetBrains.Annotations;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

using Common.Logging;

using BrariVan.Common;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts;

namespace GarlaTro.UI.Themes
{
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Its _value field contains only a task.")]
	internal sealed class ThemeProvider: IPrerequisiteProvider<InstalledTheme>
	{
		private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

		readonly Task<InstalledTheme> _valueTask;

		public ThemeProvider(
			[NotNull] IThemeStorage storage,
			[NotNull] IExceptionHandlingStrategy exceptionHandlingStrategy,
			[NotNull] TaskScheduler uiScheduler,
			[CanBeNull] string defaultThemeValue)
		{
			storage.ArgumentIsNotNull("storage");
			exceptionHandlingStrategy.ArgumentIsNotNull("exceptionHandlingStrategy");
			uiScheduler.ArgumentIsNotNull("uiScheduler");

			// ToTask yields the last value the observable emits. An observable that completes
			// without a value faults the task, which then takes the error path below.
			_valueTask = storage
				.Load()
				.ToTask()
				.ContinueWith(themeTask => LoadTheme(defaultThemeValue, exceptionHandlingStrategy, themeTask), uiScheduler);
		}

		public Task<InstalledTheme> GetValueAsync(IPrerequisite prerequisite)
		{
			return _valueTask;
		}

		InstalledTheme LoadTheme([CanBeNull] string defaultThemeValue,
			[NotNull] IExceptionHandlingStrategy exceptionHandlingStrategy,
			Task<InstalledTheme> themeTask)
		{
			// Result is read only when Exception is null, because reading Result on a faulted task
			// would throw again.
			if (themeTask.Exception != null)
			{
				// If the strategy rethrows, the default theme is not loaded and the prerequisite
				// task faults.
				exceptionHandlingStrategy.HandleOrRethrow(themeTask.Exception);
				Logger.ErrorFormat("Theme {0} loading started, exception: {1}.", defaultThemeValue, themeTask.Exception.CreateLogMessage());

				InstalledTheme defaultTheme = LoadTheme(defaultThemeValue);
				Logger.ErrorFormat("Theme {0} loading started, completed: {1}.", defaultTheme, themeTask.Exception.CreateLogMessage());

				return defaultTheme;
			}

			InstalledTheme theme = themeTask.Result;

			Logger.InfoFormat("Theme {0} loading started.", theme);
			LoadTheme(theme);
			Logger.InfoFormat("Theme {0} loading completed.", theme);

			return theme;
		}

		InstalledTheme LoadTheme(string themeValue)
		{
			InstalledTheme theme;
			// Unlike DummyThemeStorage, this parse is case-sensitive; a null, empty or unknown
			// name gives Day.
			if (string.IsNullOrEmpty(themeValue) || !System.Enum.TryParse(themeValue, out theme))
			{
				theme = InstalledTheme.Day;
			}

			LoadTheme(theme);

			return theme;
		}

		/// <summary>
		/// Both error and success paths end here, inside the continuation on the UI scheduler, so
		/// the theme the task returns is the one applied to the shared dictionary.
		/// </summary>
		void LoadTheme(InstalledTheme theme)
		{
			CommonThemeResourceDictionary.Instance.Load(theme);
		}
	}
}
