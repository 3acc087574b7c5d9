/*
 * Entry point of the fluent view configuration. The constructor creates a fresh
 * ViewBuilderImplementation and PrerequisiteProviderMetadataBuilder. Each With method records its
 * setting on those shared objects and then returns a new builder typed for the next step: context,
 * controller or content. Because every returned builder wraps the same two objects, settings from
 * earlier steps are still present when the final builder is built.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class ViewBuilder : ViewBuilder<IViewController, IPrerequisiteCallbackContext, ViewBuilder>
	{
		public ViewBuilder()
			: base(new ViewBuilderImplementation(), new PrerequisiteProviderMetadataBuilder())
		{
		}

		public ViewBuilder<IViewController, TContext> WithContext<TContext>(System.Func<IPrerequisiteCallbackContext, TContext> contextFunc)
		{
			Guard.ArgumentIsNotNull(contextFunc, nameof(contextFunc));

			// The context function is registered on the shared content builder before the typed
			// builder is returned. That way the TContext of the returned builder matches what the
			// function produces.
			ContentBuilder.WithContext(context => contextFunc(context));
			return new ViewBuilder<IViewController, TContext>(ViewBuilderImplementation, ContentBuilder);
		}

		/// <summary>
		/// This keeps IPrerequisiteCallbackContext as the context type and switches the controller
		/// type to IResizingViewController.
		/// </summary>
		public ViewBuilder<IResizingViewController, IPrerequisiteCallbackContext> WithControlledSize()
		{
			return new ViewBuilder<IResizingViewController, IPrerequisiteCallbackContext>(ViewBuilderImplementation, ContentBuilder);
		}

		/// <summary>
		/// Each WithContent overload checks its argument for null and records it through
		/// SetContent. It then returns a ViewBuilder&lt;TContent&gt; over the same shared state, so
		/// the content type is fixed from this point on.
		/// </summary>
		public ViewBuilder<TContent> WithContent<TContent>(System.Func<IPrerequisiteCallbackContext, TContent> viewModelFunc)
		{
			Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

			SetContent(viewModelFunc);
			return GetBuilderWithContent<TContent>();
		}

		public ViewBuilder<TContent> WithContent<TContent>(System.Func<IPrerequisiteCallbackContext, IViewController, TContent> viewModelFunc)
		{
			Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

			SetContent(viewModelFunc);
			return GetBuilderWithContent<TContent>();
		}

		public ViewBuilder<TContent> WithContent<TParam, TContent>(System.Func<IPrerequisiteCallbackContext, IViewController, TParam, TContent> viewModelFunc)
		{
			Guard.ArgumentIsNotNull(viewModelFunc, nameof(viewModelFunc));

			SetContent(viewModelFunc);
			return GetBuilderWithContent<TContent>();
		}

		public ViewBuilder<TContent> WithContent<TContent>(Prerequisite<TContent> contentPrerequisite)
		{
			Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

			SetContent(contentPrerequisite);
			return GetBuilderWithContent<TContent>();
		}

		/// <summary>
		/// These prerequisite overloads supply factories for the content, not the content itself.
		/// Some of them require TContent to be a reference type.
		/// </summary>
		public ViewBuilder<TContent> WithContent<TContent>(Prerequisite<IFactory<TContent>> contentPrerequisite) 
			where TContent : class
		{
			Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

			SetContent(contentPrerequisite);
			return GetBuilderWithContent<TContent>();
		}

		public ViewBuilder<TContent> WithContent<TContent>(Prerequisite<IFactory<IViewController, TContent>> contentPrerequisite)
		{
			Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

			SetContent<TContent>(contentPrerequisite);
			return GetBuilderWithContent<TContent>();
		}

		public ViewBuilder<TContent> WithContent<TParam, TContent>(Prerequisite<IFactory<TParam, TContent>> contentPrerequisite)
		{
			Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

			SetContent(contentPrerequisite);
			return GetBuilderWithContent<TContent>();
		}

		public ViewBuilder<TContent> WithContent<TParam, TContent>(Prerequisite<IFactory<IViewController, TParam, TContent>> contentPrerequisite) 
			where TContent : class
		{
			Guard.ArgumentIsNotNull(contentPrerequisite, nameof(contentPrerequisite));

			SetContent(contentPrerequisite);
			return GetBuilderWithContent<TContent>();
		}

		/// <summary>
		/// The new builder shares the implementation and the content builder, so it creates no new
		/// state.
		/// </summary>
		private ViewBuilder<TContent> GetBuilderWithContent<TContent>()
		{
			return new ViewBuilder<TContent>(ViewBuilderImplementation, ContentBuilder);
		}

	}
}
