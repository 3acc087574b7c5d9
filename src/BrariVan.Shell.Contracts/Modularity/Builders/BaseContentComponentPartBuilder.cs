using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	/// <summary>
	/// Base class for components that have a content part.
	/// </summary>
	/// <seealso cref="BaseComponentPartBuilder{TBuilder}" />
	public abstract class BaseContentComponentPartBuilder<TBuilder> : BaseComponentPartBuilder<TBuilder>
		where TBuilder : BaseComponentPartBuilder<TBuilder>
	{
		/// <summary>
		/// Sets the content type that represents the dataContext or a view-model needed to view the content.
		/// </summary>
		/// <typeparam name="TContent">The type of the content.</typeparam>
		/// <returns>the instance of the type that called this method.</returns>
		public TBuilder WithContent<TContent>()
		{
			// With no explicit prerequisite, a default one for the content type is wrapped and
			// passed to the overload below.
			return WithContent<TContent>(new Prerequisite<TContent>());
		}

		/// <summary>
		/// Sets the content type that represents the dataContext or a view-model needed to view the content.
		/// </summary>
		/// <typeparam name="TContent">The type of the content.</typeparam>
		/// <param name="prerequisite">The prerequisite that should run before dependent components are initialized.</param>
		/// <returns>the instance of the type that called this method.</returns>
		public TBuilder WithContent<TContent>(Prerequisite<TContent> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The content is first widened to object so that it fits the untyped content slot
			// shared by every builder.
			var converterPrerequisite = new ConverterPrerequisite<TContent, object>(prerequisite);
			// The two appended parameters give the factory the (controller, parameter) shape that
			// WithContentPrerequisite expects; the content factory itself takes neither.
			var fcPrerequisite = new FactoryConverterPrerequisite<object>(converterPrerequisite)
				.AppendParameter<IController>()
				.AppendParameter<object>();
			return WithContentPrerequisite(fcPrerequisite);
		}

		/// <summary>
		/// Sets the content to a prerequisite that constructs a content object based on some parameters.
		/// </summary>
		/// <typeparam name="TParameter">The type of the parameter.</typeparam>
		/// <typeparam name="TContent">The type of the content.</typeparam>
		/// <param name="prerequisite">The prerequisite.</param>
		/// <returns>the instance of the type that called this method.</returns>
		public TBuilder WithContent<TParameter, TContent>(
			Prerequisite<IFactory<TParameter, TContent>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The parameter type is recorded here because the cast inside the factory delegate
			// below depends on it.
			BuilderImplementation.SetParameterType(typeof(TParameter));

			// The typed factory is adapted to the untyped (controller, parameter) factory; the
			// controller is dropped, and a parameter not of TParameter throws InvalidCastException
			// when the content is created.
			var converterPrerequisite = new ConverterPrerequisite<IFactory<TParameter, TContent>, IFactory<IController, object, object>>(prerequisite,
				factory => new DelegateFactory<IController, object, object>((controller, param) => factory.Create((TParameter)param)));
			return WithContentPrerequisite(converterPrerequisite);
		}

		/// <summary>
		/// Sets the content to a prerequisite that constructs a content implementing <see cref="IStateOriginator{T}"/> object based on some parameters and a serializer is registered.
		/// </summary>
		/// <typeparam name="TContent">The type of the content.</typeparam>
		/// <typeparam name="TState">The type of the state.</typeparam>
		/// <param name="prerequisite">The prerequisite.</param>
		/// <param name="stateKey">The state key.</param>
		/// <returns>the instance of the type that called this method.</returns>
		public TBuilder WithContent<TContent, TState>(Prerequisite<TContent> prerequisite, StateKey<TState> stateKey)
			where TContent : IStateOriginator<TState>
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The state handler is registered before delegating, so the content is both created
			// and tied to its state key by one call.
			BuilderImplementation.SetComponentStateHandler(stateKey);
			return WithContent(prerequisite);
		}

		/// <summary>
		/// Sets the name of the View type that should be used when ViewLocator is used.
		/// </summary>
		/// <typeparam name="TView">The type of the view.</typeparam>
		public TBuilder WithContentView<TView>() where TView : FrameworkElement
		{
			// With no explicit prerequisite, a default one for the view type is wrapped and passed
			// to the overload below.
			return WithContentView(new Prerequisite<TView>());
		}

		/// <summary>
		/// Sets the name of the View type that should be used when ViewLocator is used.
		/// </summary>
		/// <typeparam name="TView">The type of the view.</typeparam>
		/// <param name="prerequisite">The prerequisite.</param>
		public TBuilder WithContentView<TView>(Prerequisite<TView> prerequisite) where TView : FrameworkElement
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The view is widened to FrameworkElement and given a single object parameter,
			// matching the factory shape used by WithContentViewPrerequisite.
			var converterPrerequisite = new ConverterPrerequisite<TView, FrameworkElement>(prerequisite);
			BuilderImplementation.SetContentView(new FactoryConverterPrerequisite<FrameworkElement>(converterPrerequisite).AppendParameter<object>());
			return GetBuilder();
		}
	}
}
