/*
 * Holds every setting of one view. The setters only store values, and most fields are nullable, so
 * settings that were never made reach the metadata as null. BuildMetadata requires a content
 * prerequisite. It emits the content-view, disabled-title, style and factory-key items only when
 * they were set, and then always emits content, size, view-component and explicit-show items.
 */
using System.Collections.Generic;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.Constants;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	internal class ViewBuilderImplementation : BaseComponentBuilderImplementation
	{
		internal ViewBuilderImplementation()
		{
			// Activation defaults to true, while the other nullable flags start as null.
			_isActivated = true;
		}

		internal void SetSize(System.Windows.Size size)
		{
			_size = size;
		}

		internal void SetMinSize(System.Windows.Size minSize)
		{
			_minSize = minSize;
		}

		internal void SetMaxSize(System.Windows.Size maxSize)
		{
			_maxSize = maxSize;
		}

		internal void SetIsModal(bool isModal)
		{
			_isModal = isModal;
		}

		internal void SetIsActivated(bool isActivated)
		{
			_isActivated = isActivated;
		}

		internal void SetNeedsExplicitShowRequest()
		{
			// This is one-way: nothing here sets the flag back to false.
			_needsExplicitShowRequest = true;
		}

		internal void SetIsTopmost(bool isTopmost)
		{
			_isTopmost = isTopmost;
		}

		public void SetMaximizedWindowState(bool isMaximized)
		{
			_isMaximized = isMaximized;
		}

		internal void SetSizeMode(SizingMode sizeMode)
		{
			_sizeMode = sizeMode;
		}

		internal void SetPlacement(WindowPlacement placement)
		{
			_placement = placement;
		}

		internal void SetOwner(WindowOwnerOption owner)
		{
			_owner = owner;
		}

		internal void SetStyle(ViewStyle style)
		{
			_style = style;
		}

		internal void SetButtons(ViewButtons buttons)
		{
			_buttons = buttons;
		}

		internal void SetUnavailableText(string unavailableViewText)
		{
			// Only null is rejected. An empty string still produces a disabled-state title.
			Guard.ArgumentIsNotNull(unavailableViewText, nameof(unavailableViewText));

			_unavailableViewText = unavailableViewText;
		}

		internal void SetContent(Prerequisite<IFactory<IController, object, object>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			_contentPrerequisite = prerequisite;
		}

		internal void SetContentView(Prerequisite<IFactory<object, System.Windows.FrameworkElement>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			_contentViewPrerequisite = prerequisite;
		}

		internal void SetViewRegionFactoryKey(UiKey viewRegionFactoryKey)
		{
			_viewRegionFactoryKey = viewRegionFactoryKey;
		}

		protected override void BuildMetadata
		(
			ICollection<BaseComponentItemMetadata> metadata
		)
		{
			// A view cannot be built until content has been set. The message is passed as a
			// lambda, so it is only formed when the check fails.
			Guard.IsNotNull(_contentPrerequisite, () => $"The content metadata of a view is missed.");
			if (_contentViewPrerequisite != null)
			{
				metadata.Add(new ContentViewMetadata(_contentViewPrerequisite));
			}
			if (_unavailableViewText != null)
			{
				// The unavailable text becomes the title shown in the Disabled component state.
				metadata.Add
				(
					new ComponentStateMetadata
					(
						WellKnownComponentStates.Disabled,
						new TitleMetadata(_unavailableViewText)
					)
				);
			}
			if (_style.HasValue)
			{
				metadata.Add(new ComponentStyleMetadata<ViewStyle>(_style.Value));
			}
			if (_viewRegionFactoryKey.HasValue)
			{
				metadata.Add(new ViewRegionFactoryKeyMetadata(_viewRegionFactoryKey.Value));
			}
			metadata.Add(new ContentMetadata(_contentPrerequisite));
			// Sizes that were never set are passed on as null, so each bound is optional.
			metadata.Add(new SizeMetadata(_size, _minSize, _maxSize));
			// The flags, modes, placement, buttons and maximized state are passed on as stored,
			// with null for any setting that was not made.
			metadata.Add
			(
				new ViewComponentMetadata
				(
					_isModal, _isActivated,	_isTopmost, _sizeMode, _placement, _buttons, _owner, 
					_isMaximized
				)
			);

			// This item is always added and carries false unless SetNeedsExplicitShowRequest was
			// called.
			metadata.Add(new ExplicitShowRequestComponentMetadata(_needsExplicitShowRequest));
		}

		private Size? _size;

		private Size? _minSize;

		private Size? _maxSize;

		private bool? _isModal;

		private bool? _isActivated;

		private bool _needsExplicitShowRequest;

		private bool? _isTopmost;

		private bool? _isMaximized;

		private ViewStyle? _style;

		private SizingMode? _sizeMode;

		private WindowPlacement? _placement;

		/// <summary>
		/// This field is not nullable, so it holds the default value of its type until SetOwner is
		/// called.
		/// </summary>
		private WindowOwnerOption _owner;

		private ViewButtons? _buttons;

		private string _unavailableViewText;

		private Prerequisite<IFactory<IController, object, object>> _contentPrerequisite;

		private Prerequisite<IFactory<object, FrameworkElement>> _contentViewPrerequisite;

		private UiKey? _viewRegionFactoryKey;
	}
}
