using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Modularity.Components
{
	/// <summary>
	/// The well known component.
	/// </summary>
	public sealed class WellKnownComponent : IUiComponent, IControllerProvider
	{
		#region Fields

		private readonly UiKey _componentKey;
		private readonly UiKey _regionKey;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="WellKnownComponent"/> class.
		/// </summary>
		/// <param name="componentKey">The component key.</param>
		public WellKnownComponent(UiKey componentKey)
			: this(componentKey, UiKey.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WellKnownComponent"/> class.
		/// </summary>
		/// <param name="componentKey">The component key.</param>
		/// <param name="regionKey">The region key.</param>
		public WellKnownComponent(UiKey componentKey, UiKey regionKey)
		{
			// Only the component key is required. The region key may be UiKey.Empty, which is what
			// the one-argument constructor passes.
			Guard.ArgumentIsNotNull(componentKey, "componentKey");

			_componentKey = componentKey;
			_regionKey = regionKey;
		}

		#endregion

		#region IComponent Implementation

		/// <summary>
		/// Occurs when the component is destroyed.
		/// </summary>
		public event System.EventHandler Destroyed
		{
			// Handlers are accepted and dropped. Nothing in this type destroys the component or
			// changes its region, so these events would never fire.
			add { }
			remove { }
		}
		
		/// <summary>
		/// Occurs when the region key changed.
		/// </summary>
		public event System.EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Gets the component key.
		/// </summary>
		/// <value>The component key.</value>
		public UiKey ComponentKey
		{
			get
			{
				return _componentKey;
			}
		}

		/// <summary>
		/// Gets the region key.
		/// </summary>
		/// <value>The region key.</value>
		public UiKey RegionKey
		{
			get
			{
				return _regionKey;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the component was destroyed.
		/// </summary>
		/// <value><c>true</c> if the component is destroyed; otherwise, <c>false</c>.</value>
		public bool IsDestroyed
		{
			get
			{
				// Always false, because nothing in this type marks it destroyed.
				return false;
			}
		}

		#endregion

		#region IController Implementation

		/// <summary>
		/// Tries to get the controller of the specified type.
		/// </summary>
		/// <typeparam name="TController">The type of the controller.</typeparam>
		/// <param name="controller">The controller.</param>
		/// <returns>
		/// True if found, otherwise, false.
		/// </returns>
		public bool TryGetController<TController>(out TController controller)
			where TController : class
		{
			// The only controllers offered are the interfaces this instance implements. Any other
			// type yields null and false.
			controller = this as TController;
			return (controller != null);
		}

		#endregion
	}
}
