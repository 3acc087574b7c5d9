/*
 * Wraps another content part so its Content and ContentTemplate can be set from any thread. Each
 * setter stores the value locally, then forwards it to the wrapped part by running a task on the
 * given scheduler and waiting for it. Getters return the local copy, not the wrapped part's value.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class ContentComponentPartThreadSafeDecorator : IContentComponentPart
	{
		private readonly IContentComponentPart _contentComponentPart;
		private readonly TaskScheduler _uiTaskScheduler;
		private volatile object _content = null;
		private volatile DataTemplate _contentTemplate = null;
		private volatile int _contentVersion = 0;
		private volatile int _contentTemplateVersion = 0;

		public ContentComponentPartThreadSafeDecorator(IContentComponentPart contentComponentPart, TaskScheduler uiTaskScheduler)
		{
			Guard.ArgumentIsNotNull(contentComponentPart, "contentComponentPart");

			_contentComponentPart = contentComponentPart;
			_uiTaskScheduler = uiTaskScheduler;
		}

		public object Content
		{
			get
			{
				return _content;
			}
			set
			{
				// The version drops stale forwards: if two sets take versions 1 and 2 and the
				// forward for 1 runs after 2 was taken, its check fails and only the later value
				// reaches the wrapped part.
				var version = Interlocked.Increment(ref _contentVersion);
				_content = value;
				SafeExecute(() =>
				{
					if (_contentVersion == version)
					{
						_contentComponentPart.Content = value;
					}
				});
			}
		}

		public DataTemplate ContentTemplate
		{
			get
			{
				return _contentTemplate;
			}
			set
			{
				var version = Interlocked.Increment(ref _contentTemplateVersion);
				_contentTemplate = value;
				SafeExecute(() =>
				{
					if (_contentTemplateVersion == version)
					{
						_contentComponentPart.ContentTemplate = value;
					}
				});
			}
		}

		/// <summary>
		/// RunSynchronously waits for the action to finish; a failure is rethrown as the task's
		/// first inner exception rather than as the AggregateException.
		/// </summary>
		private void SafeExecute(Action action)
		{
			var task = new Task(action);
			task.RunSynchronously(_uiTaskScheduler);
			if (task.Exception != null)
			{
				throw task.Exception.InnerException;
			}
		}
	}
}
