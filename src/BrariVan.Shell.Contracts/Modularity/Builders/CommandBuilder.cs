/*
 * Collects the settings of one UI command through chained calls and passes each one to the
 * CommandBuilderImplementation created in the constructor, which turns them into metadata when the
 * builder is built. The WithHandler overloads adapt a ready command, a callback, or a factory of
 * any arity into one command-factory form that takes a controller and an object parameter. The
 * InvokeFactory overloads instead fill a separate factory slot, optionally pairing a factory with
 * a parameter. A builder needs exactly one of the two, because building rejects both and neither.
 * Tool tips pass down a chain of overloads, each wrapping its input one level further until the
 * most general form is stored.
 */
using System;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class CommandBuilder : BaseComponentBuilder<IUiCommandController, CommandBuilder>
	{
		public CommandBuilder() : base(new CommandBuilderImplementation())
		{
		}

		/// <summary>
		/// The downcast holds because the constructor always passes a CommandBuilderImplementation
		/// to the base. It gives access to the command-only setters.
		/// </summary>
		private CommandBuilderImplementation CommandBuilderImplementation => (CommandBuilderImplementation)BuilderImplementation;

		public CommandBuilder WithHotKey(InputGesture hotKey)
		{
			Guard.ArgumentIsNotNull(hotKey, nameof(hotKey));

			// The implementation keeps a single gesture, so a later call replaces the earlier one.
			CommandBuilderImplementation.SetInputGesture(hotKey);

			return GetBuilder();
		}

		/// <summary>
		/// Takes a factory already in the stored form and passes it through unchanged. Any later
		/// WithHandler call replaces the stored handler, because the implementation keeps only one.
		/// </summary>
		public CommandBuilder WithHandler(Prerequisite<IFactory<IController, object, ICommand>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			CommandBuilderImplementation.SetCommand(prerequisite);

			return GetBuilder();
		}

		public CommandBuilder WithHandler<TParam>(Prerequisite<IFactory<IController, TParam, ICommand>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// Select maps each resolved typed factory into a CommandFactory<TParam>, which casts
			// the object parameter back to TParam on every Create call.
			var converter = prerequisite.Select<IFactory<IController, TParam, ICommand>, IFactory<IController, object, ICommand>>(commandFactory => new CommandFactory<TParam>(commandFactory));

			// The parameter type is recorded next to the handler. For WithHandler<int>,
			// typeof(int) is stored.
			CommandBuilderImplementation.SetParameterType(typeof(TParam));
			CommandBuilderImplementation.SetCommand(converter);

			return GetBuilder();
		}

		public CommandBuilder WithHandler(Prerequisite<IFactory<IController, ICommand>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// A factory that takes only the controller is widened by FactoryConverterPrerequisite
			// to also accept the object parameter, so it fits the same handler slot.
			CommandBuilderImplementation.SetCommand(new FactoryConverterPrerequisite<IController, object, ICommand>(prerequisite));

			return GetBuilder();
		}

		public CommandBuilder WithHandler(Prerequisite<ICommand> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The ready command is wrapped as a factory with no arguments. AppendParameter then
			// adds the controller and after it the object parameter, in the order the stored
			// factory form lists them.
			CommandBuilderImplementation.SetCommand(new FactoryConverterPrerequisite<ICommand>(prerequisite).AppendParameter<IController>().AppendParameter<object>());

			return GetBuilder();
		}

		public CommandBuilder WithHandler(Func<ICommand> commandFunc)
		{
			Guard.ArgumentIsNotNull(commandFunc, nameof(commandFunc));

			// The callback context supplied by FunctionPrerequisite is discarded, because
			// commandFunc takes no arguments.
			Prerequisite<ICommand> prerequisite = new FunctionPrerequisite<ICommand>(PrerequisiteMetadata.Empty, _ => commandFunc());

			CommandBuilderImplementation.SetCommand(new FactoryConverterPrerequisite<ICommand>(prerequisite).AppendParameter<IController>().AppendParameter<object>());

			return GetBuilder();
		}

		public CommandBuilder WithHandler(Func<IPrerequisiteCallbackContext, ICommand> commandFunc)
		{
			Guard.ArgumentIsNotNull(commandFunc, nameof(commandFunc));

			// Unlike the overload above, this callback receives the prerequisite callback context
			// directly.
			Prerequisite<ICommand> prerequisite = new FunctionPrerequisite<ICommand>(PrerequisiteMetadata.Empty, commandFunc);

			CommandBuilderImplementation.SetCommand(new FactoryConverterPrerequisite<ICommand>(prerequisite).AppendParameter<IController>().AppendParameter<object>());

			return GetBuilder();
		}

		/// <summary>
		/// The InvokeFactory overloads fill the factory slot instead of the handler slot. Combining
		/// them with a WithHandler call on the same builder makes the build guard fail.
		/// </summary>
		public CommandBuilder InvokeFactory(UiKey factoryKey)
		{
			CommandBuilderImplementation.SetCommand(new UiFactoryPrerequisite(factoryKey));

			return GetBuilder();
		}

		public CommandBuilder InvokeFactory(Prerequisite<IUiFactory> factoryPrerequisite)
		{
			CommandBuilderImplementation.SetCommand(factoryPrerequisite);

			return GetBuilder();
		}

		/// <summary>
		/// The parameterized overloads pair a factory with its parameter and wrap both in
		/// ParameterizedUiFactoryPrerequisite&lt;TParam&gt;. The factory is given either by key or
		/// as a prerequisite. The parameter is given as a fixed value, a prerequisite or a
		/// function.
		/// </summary>
		public CommandBuilder InvokeFactory<TParam>(UiKey factoryKey, TParam parameter)
		{
			CommandBuilderImplementation.SetCommand(new ParameterizedUiFactoryPrerequisite<TParam>(new UiFactoryPrerequisite<IController, TParam>(factoryKey), new ValuePrerequisite<TParam>(parameter)));

			return GetBuilder();
		}

		public CommandBuilder InvokeFactory<TParam>(Prerequisite<IUiFactory<IController, TParam>> factoryPrerequisite, TParam parameter)
		{
			CommandBuilderImplementation.SetCommand(new ParameterizedUiFactoryPrerequisite<TParam>(factoryPrerequisite, new ValuePrerequisite<TParam>(parameter)));

			return GetBuilder();
		}

		public CommandBuilder InvokeFactory<TParam>(UiKey factoryKey, Prerequisite<TParam> parameterPrerequisite)
		{
			CommandBuilderImplementation.SetCommand(new ParameterizedUiFactoryPrerequisite<TParam>(new UiFactoryPrerequisite<IController, TParam>(factoryKey), parameterPrerequisite));

			return GetBuilder();
		}

		public CommandBuilder InvokeFactory<TParam>(Prerequisite<IUiFactory<IController, TParam>> factoryPrerequisite, Prerequisite<TParam> parameterPrerequisite)
		{
			CommandBuilderImplementation.SetCommand(new ParameterizedUiFactoryPrerequisite<TParam>(factoryPrerequisite, parameterPrerequisite));

			return GetBuilder();
		}

		public CommandBuilder InvokeFactory<TParam>(UiKey factoryKey, Func<TParam> parameterFunc)
		{
			// parameterFunc is wrapped in a FunctionPrerequisite that ignores its callback
			// context, so the value comes from calling the function rather than from a value
			// captured by InvokeFactory.
			CommandBuilderImplementation.SetCommand(new ParameterizedUiFactoryPrerequisite<TParam>(new UiFactoryPrerequisite<IController, TParam>(factoryKey), new FunctionPrerequisite<TParam>(PrerequisiteMetadata.Empty, _ => parameterFunc())));

			return GetBuilder();
		}

		public CommandBuilder InvokeFactory<TParam>(Prerequisite<IUiFactory<IController, TParam>> factoryPrerequisite, Func<TParam> parameterFunc)
		{
			CommandBuilderImplementation.SetCommand(new ParameterizedUiFactoryPrerequisite<TParam>(factoryPrerequisite, new FunctionPrerequisite<TParam>(PrerequisiteMetadata.Empty, _ => parameterFunc())));

			return GetBuilder();
		}

		/// <summary>
		/// This is the end of the tool tip chain and the only overload that stores anything. It
		/// calls SetToolTip on the base-typed BuilderImplementation.
		/// </summary>
		public CommandBuilder WithToolTip(Prerequisite<IFactory<IController, object, object>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			BuilderImplementation.SetToolTip(prerequisite);

			return GetBuilder();
		}

		public CommandBuilder WithToolTip(Prerequisite<IFactory<IController, object>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			return WithToolTip((Prerequisite<IFactory<IController, object, object>>)new FactoryConverterPrerequisite<IController, object, object>(prerequisite));
		}

		public CommandBuilder WithToolTip(Prerequisite<IFactory<object>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			return WithToolTip((Prerequisite<IFactory<IController, object>>)new FactoryConverterPrerequisite<IController, object>(prerequisite));
		}

		public CommandBuilder WithToolTip(Prerequisite<object> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			return WithToolTip((Prerequisite<IFactory<object>>)new FactoryConverterPrerequisite<object>(prerequisite));
		}

		/// <summary>
		/// Trace for WithToolTip("Save"): the string becomes a ValuePrerequisite&lt;object&gt;. It
		/// then passes through the Prerequisite&lt;object&gt;, IFactory&lt;object&gt; and
		/// IFactory&lt;IController, object&gt; overloads, each adding one factory layer, before the
		/// three-argument form is stored. The explicit casts choose the next overload at compile
		/// time.
		/// </summary>
		public CommandBuilder WithToolTip(object tooltip)
		{
			Guard.ArgumentIsNotNull(tooltip, nameof(tooltip));

			return WithToolTip((Prerequisite<object>)new ValuePrerequisite<object>(tooltip));
		}

		public CommandBuilder AsDefault()
		{
			// Sets the selected flag on the shared implementation. Nothing in this builder sets it
			// back to false.
			BuilderImplementation.SetIsSelected(true);

			return GetBuilder();
		}

		/// <summary>
		/// Adapts a TParam-typed factory to the object-parameter form. Create casts the parameter,
		/// so it throws when the argument is not a TParam, or when it is null and TParam is a value
		/// type.
		/// </summary>
		private sealed class CommandFactory<TParam> : IFactory<IController, object, ICommand>
		{
			private readonly IFactory<IController, TParam, ICommand> _commandFactory;

			public CommandFactory(IFactory<IController, TParam, ICommand> commandFactory)
			{
				_commandFactory = commandFactory;
			}

			public ICommand Create(IController controller, object parameter)
			{
				return _commandFactory.Create(controller, (TParam)parameter);
			}
		}
	}
}
