using System;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

using GarlaTro.UI.Contracts.Modularity.Controllers;


namespace GarlaTro.UI.Contracts
{
	/// <summary>
	/// Common extensions to support the lifetimes of various Façade objects and <see cref="IUiController"/>.
	/// </summary>
	public static class UiComponentExtensions
	{
		/// <summary>
		/// Gets the family key to check  for an existing view, otherwise uses the component key.
		/// </summary>
		/// <param name="componentMetadata"></param>
		/// <param name="controller">Optional controller to provide the component key.</param>
		/// <returns></returns>
		public static UiKey GetFamilyKey( this ComponentMetadata componentMetadata, IController controller )
		{
			Guard.ArgumentIsNotNull( componentMetadata, nameof( componentMetadata ) );

			// A non-empty factory key always wins; the controller is consulted only when it is
			// empty.
			if( !componentMetadata.FactoryKey.IsEmpty )
			{
				return componentMetadata.FactoryKey;
			}

			// Null controller falls back to the metadata's own component key, which may itself be
			// empty.
			return controller != null ? controller.ComponentKey : componentMetadata.ComponentKey;
		}


		/// <summary>
		/// Registers for the controller's Destroyed event. If the component has already been destroyed, the action will execute immediately.
		/// </summary>
		/// <param name="controller">The controller.</param>
		/// <param name="action">The action.</param>
		/// <returns>Closure to ungeristry controller.</returns>
		public static IDisposable WhenDestroyed( this IController controller, Action action )
		{
			Guard.ArgumentIsNotNull( controller, 	nameof( controller ) );
			Guard.ArgumentIsNotNull( action, 		nameof( action ) );
			
			// Discards the controller argument so the parameterless action can be wrapped.
			return EventExtensions.OnFirstEvent<IController>( controller, c => c.IsDestroyed, ( c, h ) => c.Destroyed += h, ( c, h ) => c.Destroyed -= h, _ => action() );
		}


		public static IDisposable WhenDestroyed<TController>( this TController controller, Action<TController> action )
			where TController : class, IController
		{
			Guard.ArgumentIsNotNull( controller, 	nameof( controller ) );
			Guard.ArgumentIsNotNull( action, 		nameof( action ) );

			// Disposing the returned object before destruction cancels the action.
			return EventExtensions.OnFirstEvent( controller, c => c.IsDestroyed, ( c, h ) => c.Destroyed += h, ( c, h ) => c.Destroyed -= h, action );
		}


		public static IDisposable WhenFrozen( this IUiComponent component, Action<IUiComponent> action )
		{
			Guard.ArgumentIsNotNull( component, 	nameof( component ) );
			Guard.ArgumentIsNotNull( action, 		nameof( action ) );

			IFreezableController controller;
			// The cast throws InvalidCastException if the component is not an IControllerProvider;
			// with no freezable controller the action never runs and a no-op disposable is
			// returned.
			return component.TryGetController( out controller ) ? EventExtensions.OnFirstEvent<IFreezableController, EventArgs>( controller, c => c.IsFrozen, ( c, h ) => c.Frozen += h, ( c, h ) => c.Frozen -= h, _ => action( component ) ) : EmptyDisposable.Instance;
		}


		#region Local Classes 
		
		private class EmptyDisposable : IDisposable
		{
			private EmptyDisposable()
			{
			}

			/// <summary>
			/// Shared because Dispose has no state to release.
			/// </summary>
			public static readonly IDisposable Instance = new EmptyDisposable();

			#region IDisposable Members

			public void Dispose()
			{
			}

			#endregion
		}

		#endregion
	}
}
