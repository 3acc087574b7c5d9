/*
 * Applies a fixed set of standard-control style overrides whenever a theme is loaded, by adding
 * one override dictionary to the shared resource holder. The work is started through the injected
 * task factory, so the factory's scheduler decides which thread touches the resources.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using JetBrains.Annotations;

using GarlaTro.UI.Contracts.Themes;

using BrariVan.Common;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Shell.Contracts;

namespace GarlaTro.UI.Themes
{
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Overrides popular interface.")]
	internal sealed class OverrideStandardControlStyles: IThemeLoadHandler
	{
		readonly IResourcesHolder _resourcesHolder;
		readonly TaskFactory _taskFactory;
		
		public OverrideStandardControlStyles([NotNull] IResourcesHolder resourcesHolder, [NotNull] TaskFactory taskFactory)
		{
			taskFactory.ArgumentIsNotNull("taskFactory");
			resourcesHolder.ArgumentIsNotNull("resourcesHolder");

			_resourcesHolder = resourcesHolder;
			_taskFactory = taskFactory;
		}

		/// <summary>
		/// The returned task completes once AddResource returns, or faults with whatever it throws,
		/// so callers awaiting it see the overrides already added.
		/// </summary>
		public Task HandleAsync(InstalledTheme theme)
		{
			// Adds the same override dictionary whatever theme is passed, so the theme argument
			// does not change the result.
			return _taskFactory.StartNew(() =>
				{
					_resourcesHolder.AddResource(new Uri("BrariVan;component/Themes/StandardControlStyleOverrides.xaml", UriKind.Relative));
				});
		}
	}
}
