/*
 * Starts every wrapped handler for the same theme at once, and returns one task that completes
 * when all of them have finished. Each failed handler's exception is passed to the
 * exception-handling strategy.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using JetBrains.Annotations;

using GarlaTro.Contracts;
using GarlaTro.UI.Contracts.Themes;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls.ThemeSupport;

namespace GarlaTro.UI.Themes
{
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Uses to aggregate multiple objects as one object.")]
	internal sealed class AggregateThemeLoadHandler: IThemeLoadHandler
	{
		readonly IThemeLoadHandler[] _handlers;
		readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
		readonly TaskFactory _taskFactory;
		
		public AggregateThemeLoadHandler([NotNull] IThemeLoadHandler[] handlers,
			[NotNull] IExceptionHandlingStrategy exceptionHandlingStrategy,
			[NotNull] TaskFactory taskFactory)
		{
			handlers.ArgumentIsNotNull("handlers");
			taskFactory.ArgumentIsNotNull("taskFactory");
			exceptionHandlingStrategy.ArgumentIsNotNull("exceptionHandlingStrategy");

			_handlers = handlers;
			_taskFactory = taskFactory;
			_exceptionHandlingStrategy = exceptionHandlingStrategy;
		}

		public Task HandleAsync(InstalledTheme theme)
		{
			// ContinueWhenAll rejects an empty task array, so an empty handler set returns an
			// already-finished task instead.
			if (_handlers.Length == 0)
			{
				return ThreadingExtensions.TrueTask;
			}

			Task[] loadTasks = new Task[_handlers.Length];

			for (int index = 0; index < _handlers.Length; index++)
			{
				loadTasks[index] = _handlers[index].HandleAsync(theme);
			}
			
			// The continuation runs even when some tasks faulted. Every fault is offered to the
			// strategy in turn; a rethrow faults the returned task and stops the checks on any
			// remaining tasks.
			return _taskFactory.ContinueWhenAll(loadTasks, tasks =>
				{
					foreach (Task task in tasks)
					{
						if (task.Exception != null)
						{
							_exceptionHandlingStrategy.HandleOrRethrow(task.Exception);
						}
					}
				});
		}
	}
}
