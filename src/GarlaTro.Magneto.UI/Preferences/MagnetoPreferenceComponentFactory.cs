/*
 * Builds a preference component in two halves and joins them. CreateViewPart clones the incoming
 * metadata into the desktop region to make a view factory. The command half reuses that view
 * factory inside new command metadata and is placed in a command region. That region is created
 * once per factory instance and its task is shared by later calls. The final component is built on
 * the context's scheduler after the command half finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Metadata;
using GarlaTro.Magneto.UI.Menu.Components;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ValidationRules;

using ThreadingTask = System.Threading.Tasks.Task;
using ThreadingTaskScheduler = System.Threading.Tasks.TaskScheduler;

namespace GarlaTro.Magneto.UI.Preferences
{
	internal sealed class MagnetoPreferenceComponentFactory : BaseUiComponentFactory
	{
		/// <summary>
		/// Item types that belong only to the view; CreateCommandPartMetadata drops these from the
		/// command metadata.
		/// </summary>
		private readonly HashSet<Type> _viewMetadataSet = new HashSet<Type>
		{
			typeof(SizeMetadata),
			typeof(ContentMetadata),
			typeof(ViewComponentMetadata),
			typeof(ParameterValueMetadata),
			typeof(ParameterTypeMetadata),
			typeof(ControllerMetadata)
		};

		private readonly MetadataOrder _commandRegionPosition;
		private readonly IViewRegionKeyMetadataProcessor _viewRegionKeyMetadataProcessor;

		private readonly ComponentMetadata _commandRegionMetadata;
		private readonly ThreadingTaskScheduler _backgrounTaskScheduler;
		/// <summary>
		/// Cached on first use under a lock, so every component from this factory shares one
		/// command region.
		/// </summary>
		private System.Threading.Tasks.Task<UiKey> _commandRegionKeyTask;

		/// <summary>
		/// Applicability contexts start empty here and are extended per call with the incoming
		/// metadata's context.
		/// </summary>
		private readonly CompositeMetadataContext _viewApplicabilityContext = new RegionBuilder()
			.ClearApplicabilityContexts()
			.Build()
			.Context;

		public MagnetoPreferenceComponentFactory(IViewRegionKeyMetadataProcessor viewRegionKeyMetadataProcessor, ComponentMetadata commandRegionMetadata, long commandRegionPosition, ThreadingTaskScheduler backgrounTaskScheduler)
			: base(CreateRules())
		{
			Guard.ArgumentIsNotNull(viewRegionKeyMetadataProcessor, "viewRegionKeyMetadataProcessor");
			_viewRegionKeyMetadataProcessor = viewRegionKeyMetadataProcessor;
			_commandRegionMetadata = commandRegionMetadata;
			_backgrounTaskScheduler = backgrounTaskScheduler;
			// The raw long is cast straight to MetadataOrder without any range check.
			_commandRegionPosition = (MetadataOrder)commandRegionPosition;
		}

		protected override System.Threading.Tasks.Task<IUiComponent> CreateComponentAsync(ComponentContext context)
		{
			// Built first because the view part is also the IUiFactory handed to the command
			// metadata.
			var viewPart = CreateViewPart(context);

			return CreateCommandPartAsync(context, viewPart)
				.ContinueWith(task =>
				{
					// Reading task.Result rethrows any failure from command creation, so the
					// returned task faults instead of building a partial component.
					return (IUiComponent)(new MagnetoPreferenceComponent(context.GetOrCreateComponentKey(), context.RegionKey, task.Result, viewPart));
				},
				context.TaskFactory.Scheduler);
		}

		private static IEnumerable<IMetadataValidationRule> CreateRules()
		{
			yield return new ControllerValidationRule<IResizingViewController>();
			yield return new RegionValidationRule<IUiComponent>(PreferencesRegionBuilder.Key);

			// The incoming metadata must carry size, content and view-component items.
			yield return new MetadataValidationRule(new[]
			{
				typeof(SizeMetadata), typeof(ContentMetadata), typeof(ViewComponentMetadata)
			});
		}

		private IMagnetoPreferenceViewPart CreateViewPart(ComponentContext context)
		{
			var applicabilityContext = _viewApplicabilityContext.Append(context.Metadata.Context);
			// The clone goes to the desktop region under a fresh key, so it never collides with
			// the preference component's own key.
			var preferenceViewMetadata = context.Metadata.Clone(DesktopRegionBuilder.Key, UiKey.Create(), UiKey.Empty, applicabilityContext);
			preferenceViewMetadata = _viewRegionKeyMetadataProcessor.StripDocking(preferenceViewMetadata);

			return new MagnetoPreferenceViewPart(new UiFactoryAdapter<IViewController>(context.Constructor, preferenceViewMetadata, (MetadataOrder)context.Position,
				_backgrounTaskScheduler), context.TaskFactory);
		}

		private ComponentMetadata CreateCommandPartMetadata(ComponentMetadata viewMetadata, UiKey commandRegionKey, IUiFactory viewFactory)
		{
			var items = new List<BaseComponentItemMetadata>();

			// For example, items of size, content, A and controller keep only A, which is then
			// joined by the factory item and the command controller item.
			foreach (var item in viewMetadata.Items)
			{
				if (_viewMetadataSet.Contains(item.GetType()))
				{
					continue;
				}

				items.Add(item);
			}

			var desktopFactoryMetadata = new UiFactoryCommandMetadata(new ValuePrerequisite<IUiFactory>(viewFactory));
			items.Add(desktopFactoryMetadata);

			// Stands in for the view's ControllerMetadata, which was filtered out above.
			var controllerMetadata = new ControllerMetadata(typeof(IUiCommandController));
			items.Add(controllerMetadata);

			return new ComponentMetadata(items, commandRegionKey, UiKey.Empty, UiKey.Empty, viewMetadata.Context);
		}

		private System.Threading.Tasks.Task<IMagnetoMenuCommandComponent> CreateCommandPartAsync(ComponentContext context, IUiFactory viewFactory)
		{
			var regionTask = GetCommandRegionKeyAsync(context);

			// An already finished region task is used directly, which skips a continuation hop
			// onto the scheduler.
			if (regionTask.IsCompleted)
			{
				return CreateCommandPartAsync(context, regionTask.Result, viewFactory);
			}

			// The continuation returns a task, so Unwrap flattens it into a single task for the
			// command component.
			return regionTask.ContinueWith(completedRegionTask => CreateCommandPartAsync(context, completedRegionTask.Result, viewFactory), context.TaskFactory.Scheduler)
				.Unwrap(context.TaskFactory.Scheduler);
		}

		private System.Threading.Tasks.Task<IMagnetoMenuCommandComponent> CreateCommandPartAsync(ComponentContext context, UiKey commandRegionKey, IUiFactory viewFactory)
		{
			var commandMetadata = CreateCommandPartMetadata(context.Metadata, commandRegionKey, viewFactory);
			var constructor = context.Constructor;

			return constructor.CreateComponentAsync<IMagnetoMenuCommandComponent>(commandMetadata, (MetadataOrder)context.Position);
		}

		private System.Threading.Tasks.Task<UiKey> GetCommandRegionKeyAsync(ComponentContext context)
		{
			// The lock makes sure concurrent callers start region creation only once. Whatever
			// outcome the first task has is handed to every later call.
			lock (_viewMetadataSet)
			{
				if (_commandRegionKeyTask == null)
				{
					_commandRegionKeyTask = context.Constructor.CreateComponentAsync(_commandRegionMetadata, _commandRegionPosition);
				}

				return _commandRegionKeyTask;
			}
		}
	}
}
