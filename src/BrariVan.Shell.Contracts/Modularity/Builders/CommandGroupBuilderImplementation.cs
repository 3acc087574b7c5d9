/*
 * Accumulates a command group's children, hotkey and style, and emits them as metadata items in
 * BuildMetadata.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	internal class CommandGroupBuilderImplementation : BaseComponentBuilderImplementation
	{
		private readonly List<ComponentMetadata> _children = new List<ComponentMetadata>();
		private InputGesture _inputGesture;
		/// <summary>
		/// Nullable, so an unset style is told apart from every enum value, including the default
		/// one.
		/// </summary>
		private CommandGroupStyle? _style;

		internal void Add(ComponentMetadata item)
		{
			Guard.ArgumentIsNotNull(item, nameof(item));

			_children.Add(item);
		}

		internal void SetInputGesture(InputGesture inputGesture)
		{
			Guard.ArgumentIsNotNull(inputGesture, nameof(inputGesture));

			_inputGesture = inputGesture;
		}

		internal void SetStyle(CommandGroupStyle style)
		{
			_style = style;
		}

		protected override void BuildMetadata(ICollection<BaseComponentItemMetadata> metadata)
		{
			// Children metadata is always added, so a group with zero commands still produces it
			// with an empty list.
			metadata.Add(new ChildrenMetadata(_children));

			if (_inputGesture != null)
			{
				metadata.Add(new HotkeyMetadata(_inputGesture));
			}

			if (_style.HasValue)
			{
				metadata.Add(new ComponentStyleMetadata<CommandGroupStyle>(_style.Value));
			}
		}
	}
}
