/*
 * Holds the command-specific state captured by CommandBuilder and turns it into metadata items in
 * BuildMetadata. Each setter rejects null and overwrites the previous value, so the last call
 * wins.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	internal class CommandBuilderImplementation : BaseComponentBuilderImplementation
	{
		private InputGesture _inputGesture;
		private Prerequisite<IUiFactory> _factoryPrerequisite;
		private Prerequisite<IFactory<IController, object, ICommand>> _commandPrerequisite;

		internal void SetCommand(Prerequisite<IUiFactory> factoryPrerequisite)
		{
			Guard.ArgumentIsNotNull(factoryPrerequisite, nameof(factoryPrerequisite));

			_factoryPrerequisite = factoryPrerequisite;
		}

		internal void SetCommand(Prerequisite<IFactory<IController, object, ICommand>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			_commandPrerequisite = prerequisite;
		}

		internal void SetInputGesture(InputGesture inputGesture)
		{
			Guard.ArgumentIsNotNull(inputGesture, nameof(inputGesture));

			_inputGesture = inputGesture;
		}

		protected override void BuildMetadata(ICollection<BaseComponentItemMetadata> metadata)
		{
			// Exactly one of handler and factory must be set. With neither, false ^ false is
			// false; with both, true ^ true is false; so only a single source passes.
			Guard.IsTrue((_commandPrerequisite != null) ^ (_factoryPrerequisite != null), () => "There should be set command function or factory key.");

			if (_commandPrerequisite != null)
			{
				metadata.Add(new CommandMetadata(_commandPrerequisite));
			}

			if (_factoryPrerequisite != null)
			{
				metadata.Add(new UiFactoryCommandMetadata(_factoryPrerequisite));
			}

			// The hotkey is optional and is added after the command or factory entry.
			if (_inputGesture != null)
			{
				metadata.Add(new HotkeyMetadata(_inputGesture));
			}
		}
	}
}
