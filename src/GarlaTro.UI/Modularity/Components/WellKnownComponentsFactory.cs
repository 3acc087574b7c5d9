using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Modularity.ComponentFactories;

namespace GarlaTro.UI.Modularity.Components
{
	/// <summary>
	/// The well known components factory
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal sealed class WellKnownComponentsFactory : IUiComponentFactory
	{
		/// <summary>
		/// One completed task with a null result is created once and shared by every layout
		/// request.
		/// </summary>
		private static readonly Task<ComponentState> NullComponentLayoutTask = ThreadingExtensions.FromValue<ComponentState>(null);

		#region IUiComponentFactory Members

		/// <summary>
		/// Determines whether this factory can create a component.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns> True if this instance can create the specified context; otherwise, false.</returns>
		/// <exception cref="NotSupportedException"> Not supported in the current implementation.</exception>
		public bool IsApplicable(ComponentContext context)
		{
			// Every member except GetComponentLayoutAsync throws NotSupportedException. This
			// factory can neither decide on, key, create nor restore components.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Gets the component key from its context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>The component key</returns>
		/// <exception cref="NotSupportedException"> Not supported in the current implementation.</exception>
		public UiKey GetComponentKey(ComponentContext context)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Creates a component based on the context.
		/// </summary>
		/// <param name="context">The context indicating how to create a component.</param>
		/// <returns>The created component</returns> 
		public Task<IUiComponent> CreateAsync(ComponentContext context)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Temporarily used API to restore components after serialization.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="component">The component.</param>
		/// <returns>The restored component.</returns>
		public Task<IUiComponent> InitializeAsync(ComponentContext context, IUiComponent component)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Gets the component layout based on the context.
		/// </summary>
		/// <param name="component">The component.</param>
		/// <returns>The component state</returns>
		/// <exception cref="ArgumentNullException"> The component is null.</exception>
		public Task<ComponentState> GetComponentLayoutAsync(IUiComponent component)
		{
			// A null component throws even though the result does not depend on it.
			Guard.ArgumentIsNotNull(component, "component");

			// No layout is kept for well-known components, so the task's result is always null.
			return NullComponentLayoutTask;
		}

		#endregion
	}
}
