/*
 * Provides one shared instance, through a private constructor, that reports empty keys and is
 * never destroyed. Its events ignore handlers, and TryGetController succeeds only for types this
 * instance implements.
 */
using System;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;

using GarlaTro.UI.Contracts.Modularity.Controllers;


namespace GarlaTro.UI.Modularity.Components
{
	/// <summary>
	/// Sample Empty <see cref="IUiComponent"/> to indicate nothing should get loaded.
	/// </summary>
	public sealed class NullUiComponent : IUiComponent, IController, IControllerProvider
	{
		private NullUiComponent()
		{
		}

		public static readonly NullUiComponent Value = new NullUiComponent();


		#region IUiComponent Members

		/// <summary>
		/// Add and remove do nothing. With WhenDestroyed, the handler is dropped and IsDestroyed
		/// stays false, so the action never runs.
		/// </summary>
		public event EventHandler Destroyed			{ add { } remove { } }
		public event EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged	{ add { } remove { } }


		public Boolean IsDestroyed
		{
			get { return false; }
		}

		public UiKey ComponentKey
		{
			get { return UiKey.Empty; }
		}

		public UiKey RegionKey
		{
			get { return UiKey.Empty; }
		}

		#endregion

		public Boolean TryGetController<TController>( out TController controller ) where TController : class
		{
			// The as cast returns this instance for IController or IControllerProvider; an
			// unrelated type gives null, so the method returns false.
			controller = this as TController;
			return controller != null;
		}
	}
}
