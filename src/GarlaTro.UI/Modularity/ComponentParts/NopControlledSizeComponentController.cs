/*
 * A do-nothing size controller shared as one instance: it reports that size is not controlled,
 * returns fixed sizing values, ignores every assignment, and drops event handlers so that no
 * change event ever fires.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Windows;
	using BrariVan.Common;
	using BrariVan.Shell.Contracts;
	using BrariVan.Shell.Contracts.Modularity.Controllers;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class NopControlledSizeComponentController : IControlledSizeComponentController
	{
		/// <summary>
		/// The constructor is private, so this field holds the only instance.
		/// </summary>
		public static readonly NopControlledSizeComponentController Instance = new NopControlledSizeComponentController();

		private NopControlledSizeComponentController()
		{}

		/// <summary>
		/// Handlers are discarded, so these events are never raised and subscribing keeps no
		/// references.
		/// </summary>
		public event EventHandler<ResizedEventArgs> Resized { add { } remove { } }

		public event EventHandler<PropertyChangedEventArgs<SizingMode>> SizingModeChanged { add { } remove { } }

		public event EventHandler<PropertyChangedEventArgs<bool>> IsSizeControlledChanged { add { } remove { } }

		public event EventHandler<PropertyChangedEventArgs<SizeToContent>> SizeToContentChanged { add { } remove { } }

		public bool IsSizeControlled
		{
			get
			{
				return false;
			}
			set
			{}
		}

		/// <summary>
		/// The getter always returns SizeToContent, while the SizeToContent property always returns
		/// Manual, and setters leave both unchanged.
		/// </summary>
		public SizingMode SizingMode
		{
			get
			{
				return SizingMode.SizeToContent;
			}
			set
			{}
		}

		public SizeToContent SizeToContent
		{
			get
			{
				return SizeToContent.Manual;
			}
			set
			{}
		}
	}
}
