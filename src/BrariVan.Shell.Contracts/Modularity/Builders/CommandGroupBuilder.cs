/*
 * Builds a group of commands. Each added CommandBuilder is built at once and its result kept as a
 * child, while hotkey and style are optional settings stored in a
 * CommandGroupBuilderImplementation.
 */
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class CommandGroupBuilder : BaseComponentBuilder<IUiCommandController, CommandGroupBuilder>
	{
		public CommandGroupBuilder() : base(new CommandGroupBuilderImplementation())
		{
		}

		private CommandGroupBuilderImplementation CommandGroupBuilderImplementation => (CommandGroupBuilderImplementation)BuilderImplementation;

		public CommandGroupBuilder Add(CommandBuilder itemBuilder)
		{
			Guard.ArgumentIsNotNull(itemBuilder, nameof(itemBuilder));

			// The child is built at the moment of the call. Children keep the order of the Add
			// calls.
			CommandGroupBuilderImplementation.Add(itemBuilder.Build());

			return GetBuilder();
		}

		public CommandGroupBuilder WithHotKey(InputGesture hotKey)
		{
			Guard.ArgumentIsNotNull(hotKey, nameof(hotKey));

			CommandGroupBuilderImplementation.SetInputGesture(hotKey);

			return GetBuilder();
		}

		public CommandGroupBuilder WithStyle(CommandGroupStyle style)
		{
			CommandGroupBuilderImplementation.SetStyle(style);

			return GetBuilder();
		}
	}
}
