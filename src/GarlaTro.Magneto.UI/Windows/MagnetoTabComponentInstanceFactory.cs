/*
 * Builds a MagnetoTabComponent for pop-out content from a ComponentContext. Create runs a
 * ViewMetadataReader over the context metadata and constructs the component with the context's
 * services. It then copies each metadata value the reader found onto the component, keeping the
 * component's own value where a nullable setting is absent. GetSizeToContent derives the sizing
 * mode from whichever of width and height are still NaN. Group moving depends on both the
 * magnetism flag given at construction and the resulting view style.
 */
using System;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.Components;

namespace GarlaTro.Magneto.UI.Windows
{
	/// <summary>
	/// A factory to create instances of <see cref="MagnetoTabComponent"/> for pop out content.
	/// </summary>
	internal sealed class MagnetoTabComponentInstanceFactory : IFactory<ComponentContext,
		IMagnetoTabParentComponent,IMagnetoWindowTabComponentView,IMagnetoTabComponent>
	{
		readonly IWindowNavigationStatusService _windowNavigationStatusService;
		private readonly bool _isMagnetismEnabled;

		public MagnetoTabComponentInstanceFactory(bool isMagnetismEnabled, IWindowNavigationStatusService windowNavigationStatusService)
		{
			_isMagnetismEnabled = isMagnetismEnabled;
			_windowNavigationStatusService = windowNavigationStatusService;
		}

		/// <summary>
		/// The default minimum size for a component.
		/// </summary>
		static readonly Size DefaultComponentMinSize = new Size(275, 140);

		public IMagnetoTabComponent Create(ComponentContext context, IMagnetoTabParentComponent componentContainer, IMagnetoWindowTabComponentView componentView)
		{
			// Read view metadata.
			var reader = new ViewMetadataReader();
			// The reader is filled by visiting the metadata, so this must run before any reader
			// property is read below, including NeedsExplicitShowRequest passed to the
			// constructor.
			context.Metadata.Accept(reader);

			// Create the tabcomponent instance.
			MagnetoTabComponent viewComponent =
				new MagnetoTabComponent(context.GetOrCreateComponentKey(), context.Repository, componentContainer,
					componentView,
					context.RegionAdapter, context.UiTaskFactory, context.TaskFactory, _windowNavigationStatusService, reader.NeedsExplicitShowRequest);
			viewComponent.OriginalContentState = context.PayloadState;

			// Configure the viewComponent with the data from context.
			viewComponent.Metadata = context.Metadata;
			viewComponent.CorrelationId = context.CorrelationId;

			// Merge with available metadata.
			if (reader.IsModal.HasValue)
			{
				viewComponent.IsModal = reader.IsModal.Value;
			}

			viewComponent.Owner = reader.Owner;
			viewComponent.Placement = reader.Placement;

			// Minimum size always gets a value: when the metadata gives no minimum, the component
			// gets 275 by 140.
			var minSize = reader.MinimumSize.HasValue ? reader.MinimumSize.Value : DefaultComponentMinSize;
			viewComponent.MinWidth = minSize.Width;
			viewComponent.MinHeight = minSize.Height;

			if (reader.MaximumSize.HasValue)
			{
				viewComponent.MaxWidth = reader.MaximumSize.Value.Width;
				viewComponent.MaxHeight = reader.MaximumSize.Value.Height;
			}

			if (reader.SizeMode.HasValue)
			{
				viewComponent.SizingMode = reader.SizeMode.Value;
			}

			if (reader.Size.HasValue)
			{
				viewComponent.Width = reader.Size.Value.Width;
				viewComponent.Height = reader.Size.Value.Height;
			}

			// Uses the component's current Width and Height, so it reflects the metadata size when
			// one was set; for example, width 400 with height NaN gives SizeToContent.Height.
			viewComponent.SizeToContent = GetSizeToContent(viewComponent.Width, viewComponent.Height);

			if (reader.Buttons.HasValue)
			{
				viewComponent.ViewButtons = reader.Buttons.Value;
			}

			if (reader.IsActivated.HasValue)
			{
				viewComponent.ShowActivated = reader.IsActivated.Value;
			}

			// This is an exact type comparison, so a controller type derived from
			// IResizingViewController does not match.
			if (reader.ControllerType == typeof(IResizingViewController))
			{
				viewComponent.IsSizeControlled = true;
			}

			// A null or empty title leaves the component's title as it was.
			if (!String.IsNullOrEmpty(reader.Title))
			{
				viewComponent.Title = reader.Title;
			}

			viewComponent.ShowMaximized = reader.IsMaximized;

			viewComponent.ViewStyle = reader.Style.GetValueOrDefault(); // ViewStyle = Fixed by default.
			// Group moving is on only when magnetism is enabled and the style is Fixed, so any
			// other style turns it off whatever the flag.
			viewComponent.IsGroupMovingEnabled = _isMagnetismEnabled && viewComponent.ViewStyle == ViewStyle.Fixed;

			return viewComponent;
		}

		private SizeToContent GetSizeToContent(double initialWidth, double initialHeight)
		{
			var isWidthNaN = Double.IsNaN(initialWidth);
			var isHeightNaN = Double.IsNaN(initialHeight);

			SizeToContent parameterSizeToContent;
			// A NaN dimension means no explicit size on that axis, so that axis follows the
			// content; with both dimensions set, sizing is manual.
			if (isWidthNaN && isHeightNaN)
			{
				parameterSizeToContent = SizeToContent.WidthAndHeight;
			}
			else if (isHeightNaN)
			{
				parameterSizeToContent = SizeToContent.Height;
			}
			else if (isWidthNaN)
			{
				parameterSizeToContent = SizeToContent.Width;
			}
			else
			{
				parameterSizeToContent = SizeToContent.Manual;
			}

			return parameterSizeToContent;
		}
	}
}
