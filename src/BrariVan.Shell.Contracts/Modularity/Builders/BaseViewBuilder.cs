using System;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	/// <summary>
	/// Base class for a view content component.
	/// </summary>
	/// <typeparam name="TController">The type of the controller.</typeparam>
	/// <typeparam name="TBuilder">The type of the builder.</typeparam>
	/// <seealso cref="BaseComponentBuilder{TController, TBuilder}" />
	public abstract class BaseViewBuilder<TController, TBuilder> : BaseComponentBuilder<TController, TBuilder>
		where TController : IController
	{
		/// <summary>
		/// The same instance is passed to the base constructor, so view settings and base component
		/// settings accumulate in one object.
		/// </summary>
		private readonly ViewBuilderImplementation _viewBuilderImplementation;

		internal BaseViewBuilder(ViewBuilderImplementation viewBuilderImplementation)
			: base(viewBuilderImplementation)
		{
			_viewBuilderImplementation = viewBuilderImplementation;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseViewBuilder{TController, TBuilder}"/> class.
		/// </summary>
		protected BaseViewBuilder()
			: this(new ViewBuilderImplementation())
		{
		}

		internal ViewBuilderImplementation ViewBuilderImplementation
		{
			get { return _viewBuilderImplementation; }
		}

		/// <summary>
		/// Sets the placement.
		/// </summary>
		/// <param name="placement">The windows placement.</param>
		public TBuilder WithPlacement(WindowPlacement placement)
		{
			ViewBuilderImplementation.SetPlacement(placement);
			return GetBuilder();
		}

		/// <summary>
		/// Sets owner of the window.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder WithOwner(WindowOwnerOption owner)
		{
			ViewBuilderImplementation.SetOwner(owner);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the size, including the window's caption bar and borders.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public TBuilder WithSize(double width, double height)
		{
			// Both overloads write to the same setting, so the last WithSize call wins whichever
			// form is used.
			ViewBuilderImplementation.SetSize(new Size(width, height));
			return GetBuilder();
		}

		/// <summary>
		/// Sets the maximum size.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public TBuilder WithMaximumSize(double width, double height)
		{
			ViewBuilderImplementation.SetMaxSize(new Size(width, height));
			return GetBuilder();
		}

		/// <summary>
		/// Sets the minimum size.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public TBuilder WithMinimumSize(double width, double height)
		{
			ViewBuilderImplementation.SetMinSize(new Size(width, height));
			return GetBuilder();
		}

		/// <summary>
		/// Sets the size, including the window's caption bar and borders.
		/// </summary>
		/// <param name="size">The size.</param>
		public TBuilder WithSize(Size size)
		{
			ViewBuilderImplementation.SetSize(size);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the minimum size.
		/// </summary>
		/// <param name="size">The size.</param>
		public TBuilder WithMinimumSize(Size size)
		{
			ViewBuilderImplementation.SetMinSize(size);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the style.
		/// </summary>
		/// <param name="style">The style.</param>
		public TBuilder WithStyle(ViewStyle style)
		{
			ViewBuilderImplementation.SetStyle(style);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the maximum size.
		/// </summary>
		/// <param name="size">The size.</param>
		public TBuilder WithMaximumSize(Size size)
		{
			ViewBuilderImplementation.SetMaxSize(size);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the size mode.
		/// </summary>
		/// <param name="sizeMode">The size mode.</param>
		public TBuilder WithSizeMode(SizingMode sizeMode)
		{
			ViewBuilderImplementation.SetSizeMode(sizeMode);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the buttons.
		/// </summary>
		/// <param name="buttons">The buttons.</param>
		public TBuilder WithButtons(ViewButtons buttons)
		{
			ViewBuilderImplementation.SetButtons(buttons);
			return GetBuilder();
		}

		/// <summary>
		/// Marks as maximized.
		/// </summary>
		public TBuilder AsMaximized()
		{
			ViewBuilderImplementation.SetMaximizedWindowState(true);
			return GetBuilder();
		}

		/// <summary>
		/// Marks as topmost.
		/// </summary>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder AsTopmost()
		{
			ViewBuilderImplementation.SetIsTopmost(true);
			return GetBuilder();
		}

		/// <summary>
		/// Marks does not activate when show.
		/// </summary>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder DoesNotActivateWhenShow()
		{
			// Only false is ever passed here; without this call the setter is left at its default.
			ViewBuilderImplementation.SetIsActivated(false);
			return GetBuilder();
		}

		/// <summary>
		/// Marks that this component should only be displayed when it is explicitly requested to be shown.
		/// </summary>
		public TBuilder WithExplicitShowRequest()
		{
			ViewBuilderImplementation.SetNeedsExplicitShowRequest();
			return GetBuilder();
		}

		/// <summary>
		/// Marks as modal.
		/// </summary>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder AsModal()
		{
			ViewBuilderImplementation.SetIsModal(true);
			return GetBuilder();
		}

		/// <summary>
		/// Sets a key of a region to display this component in.
		/// </summary>
		/// <param name="viewRegionFactoryKey">The view region factory key.</param>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder WithViewRegionFactoryKey(UiKey viewRegionFactoryKey)
		{
			ViewBuilderImplementation.SetViewRegionFactoryKey(viewRegionFactoryKey);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the component title to show when loading or when not available.
		/// </summary>
		/// <param name="title">The unavailable text.</param>
		/// <returns>
		/// the instance of the type that called this method.
		/// </returns>
		public TBuilder WithUnavailableText(string title)
		{
			// Only null is rejected here; an empty title passes through.
			Guard.ArgumentIsNotNull(title, nameof(title));

			ViewBuilderImplementation.SetUnavailableText(title);
			return GetBuilder();
		}

		/// <summary>
		/// Sets a prerequisite for the content.
		/// <para>
		/// The prerequisite is expected to create the content based on the provided dataContext (controller) and optionally a custom parameter object.
		/// </para>
		/// </summary>
		/// <param name="prerequisite">The prerequisite to be called before initializing dependent components.</param>
		/// <returns>the instance of the type that called this method.</returns>
		protected TBuilder WithContentPrerequisite(Prerequisite<IFactory<IController, object, object>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// A later content call replaces this one, because the WithContent overloads all end
			// here.
			ViewBuilderImplementation.SetContent(prerequisite);
			return GetBuilder();
		}

		/// <summary>
		/// Sets a prerequisite for the content view.
		/// <para>
		/// The prerequisite is expected to create the content view based on the provided dataContext (controller) and optionally a custom parameter object.
		/// </para>
		/// </summary>
		/// <param name="prerequisite">The prerequisite to be called before initializing dependent components.</param>
		/// <returns>the instance of the type that called this method.</returns>
		protected TBuilder WithContentViewPrerequisite(Prerequisite<IFactory<object, FrameworkElement>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			ViewBuilderImplementation.SetContentView(prerequisite);
			return GetBuilder();
		}

		/// <summary>
		/// Sets a serializer that embeds the content state, stored under the given state key, into the content state container.
		/// </summary>
		/// <typeparam name="TContent">The type of the content.</typeparam>
		/// <typeparam name="TState">The type of the state.</typeparam>
		/// <param name="stateKey">The state of the content.</param>
		/// <returns>the instance of the type that called this method.</returns>
		protected TBuilder WithSerializer<TContent, TState>(StateKey<TState> stateKey) where TContent : IStateOriginator<TState>
		{
			// The content state is nested inside a ContentStateContainer stored under a fixed key,
			// not under stateKey directly; stateKey is used only inside that container.
			return WithSerializer<TContent, ContentStateContainer>(WellKnownStateKeys.ContentStateContainerKeyV1, new ContentEmbeddedStateSerializerPrerequisite<TContent, TState>(stateKey));
		}

		/// <summary>
		/// Sets the serializer using the `stateKey` and a prerequisite for a serializer object.
		/// </summary>
		/// <typeparam name="TContent">The type of the content.</typeparam>
		/// <typeparam name="TState">The type of the state.</typeparam>
		/// <param name="stateKey">The state.</param>
		/// <param name="prerequisite">The prerequisite.</param>
		/// <returns>the instance of the type that called this method.</returns>
		protected TBuilder WithSerializer<TContent, TState>(StateKey<TState> stateKey, Prerequisite<IComponentStateSerializer<TContent, TState>> prerequisite)
		{
			Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

			// The serializer is registered under stateKey; stateKey is not null-checked here.
			ViewBuilderImplementation.SetComponentSerializer(stateKey, prerequisite);
			return GetBuilder();
		}

		/// <summary>
		/// Sets the type of the parameter that was not defined automatically when WithContent or WithContentView was called.
		/// </summary>
		/// <param name="parameterType">Type of the parameter.</param>
		/// <returns>the instance of the type that called this method.</returns>
		protected TBuilder WithParameterType(Type parameterType)
		{
			Guard.ArgumentIsNotNull(parameterType, nameof(parameterType));

			// This call is needed only where no WithContent overload has set the parameter type
			// already, such as for a factory with no parameter.
			ViewBuilderImplementation.SetParameterType(parameterType);
			return GetBuilder();
		}
	}
}
