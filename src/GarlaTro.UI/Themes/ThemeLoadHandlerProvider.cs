/*
 * Runs the theme handler once at construction. It exposes a task that yields the same theme after
 * handling ends, for every prerequisite that asks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using JetBrains.Annotations;

using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Themes;

using BrariVan.Common;
using BrariVan.Controls.ThemeSupport;

namespace GarlaTro.UI.Themes
{
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Its _value field contains only a task.")]
	internal sealed class ThemeLoadHandlerProvider: IPrerequisiteProvider<InstalledTheme>
	{
		readonly Task<InstalledTheme> _valueTask;

		public ThemeLoadHandlerProvider(
			InstalledTheme theme,
			[NotNull] IThemeLoadHandler handler,
			[NotNull] TaskFactory taskFactory)
		{
			taskFactory.ArgumentIsNotNull("taskFactory");
			handler.ArgumentIsNotNull("handler");

			// With no continuation options, this runs whether the handler succeeded or faulted. A
			// handler failure therefore still yields the theme and is not passed on here.
			_valueTask = handler.HandleAsync(theme).ContinueWith(_ => theme, taskFactory.Scheduler);
		}

		public Task<InstalledTheme> GetValueAsync(IPrerequisite prerequisite)
		{
			return _valueTask;
		}
	}
}
