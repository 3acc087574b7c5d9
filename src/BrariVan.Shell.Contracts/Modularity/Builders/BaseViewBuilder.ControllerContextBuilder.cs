using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	/// <summary>
	/// Base class for a view content component.
	/// </summary>
	/// <typeparam name="TController">The type of the controller.</typeparam>
	/// <typeparam name="TContext">The type of the context.</typeparam>
	/// <typeparam name="TBuilder">The type of the builder.</typeparam>
	/// <seealso cref="BaseViewBuilder{TController, TBuilder}" />
	public abstract class BaseViewBuilder<TController, TContext, TBuilder> : BaseViewBuilder<TController, TBuilder>
		where TController : IController
	{
		private readonly IPrerequisiteProviderMetadataBuilder _contentBuilder;

		internal BaseViewBuilder(ViewBuilderImplementation viewBuilderImplementation, IPrerequisiteProviderMetadataBuilder contentBuilder)
			: base(viewBuilderImplementation)
		{
			// The content builder is stored unchecked, so ContentBuilder can return null if null
			// was passed in.
			_contentBuilder = contentBuilder;
		}

		/// <summary>
		/// Gets the content builder.
		/// </summary>
		public IPrerequisiteProviderMetadataBuilder ContentBuilder
		{
			get { return _contentBuilder; }
		}

		/// <summary>
		/// Sets a prerequisite for the content view.
		/// <para>
		/// The prerequisite is expected to create the content view based on the provided dataContext (controller or its part) and optionally a custom parameter object.
		/// </para>
		/// </summary>
		/// <typeparam name="TView">The type of the content view.</typeparam>
		/// <typeparam name="TParam">The type of parameter for the content view.</typeparam>
		/// <param name="prerequisite">The prerequisite to be called before initializing dependent components.</param>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder WithContentView<TView, TParam>(Prerequisite<IFactory<TParam, TView>> prerequisite) where TView : FrameworkElement
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The factory is adapted to an object parameter; a parameter not of TParam throws
			// InvalidCastException when the view is created.
			return WithContentViewPrerequisite(new ConverterPrerequisite<IFactory<TParam, TView>, IFactory<object, FrameworkElement>>(prerequisite,
				factory => new DelegateFactory<object, FrameworkElement>(param => factory.Create((TParam)param))));
		}

		/// <summary>
		/// Sets the name of the View type that should be used when ViewLocator is used.
		/// </summary>
		/// <typeparam name="TView">The type of the view.</typeparam>
		/// <param name="prerequisite">The view prerequisite.</param>
		public TBuilder WithContentView<TView>(Prerequisite<IFactory<TView>> prerequisite) where TView : FrameworkElement
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The parameterless factory is widened to FrameworkElement and then given an object
			// parameter that it ignores.
			return WithContentViewPrerequisite(new FactoryConverterPrerequisite<object, FrameworkElement>(new ConverterPrerequisite<IFactory<TView>, IFactory<FrameworkElement>>(prerequisite)));
		}

		/// <summary>
		/// Sets the name of the View type that should be used when ViewLocator is used.
		/// </summary>
		/// <typeparam name="TView">The type of the view.</typeparam>
		/// <param name="prerequisite">The prerequisite.</param>
		public TBuilder WithContentView<TView>(Prerequisite<TView> prerequisite) where TView : FrameworkElement
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The plain view prerequisite is wrapped as a parameterless factory so that it goes
			// through the overload above.
			return WithContentView(new FactoryConverterPrerequisite<TView>(prerequisite));
		}

		/// <summary>
		/// Sets the views used to display this content using resource keys.
		/// </summary>
		/// <param name="resourceKey">The resource key.</param>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder WithContentViewResourceKey(object resourceKey)
		{
			Guard.ArgumentIsNotNull(resourceKey, nameof(resourceKey));

			// The key is resolved as a WPF resource when the view is created, not now.
			return WithContentView(new ResourceFrameworkElementPrerequisite(resourceKey));
		}

		/// <summary>
		/// Sets the views used to display this content using component resource keys.
		/// </summary>
		/// <param name="typeInTargetAssembly">The type used to determine the source assembly.</param>
		/// <param name="resourceId">The resource id.</param>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder WithContentViewComponentResourceKey(System.Type typeInTargetAssembly, object resourceId)
		{
			Guard.ArgumentIsNotNull(typeInTargetAssembly, nameof(typeInTargetAssembly));
			Guard.ArgumentIsNotNull(resourceId, nameof(resourceId));

			// A ComponentResourceKey lets the resource be found through the assembly of
			// typeInTargetAssembly, not only through the local resource lookup.
			var resourceKey = new ComponentResourceKey(typeInTargetAssembly, resourceId);
			return WithContentView(new ResourceFrameworkElementPrerequisite(resourceKey));
		}
	}
}
