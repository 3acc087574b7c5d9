/*
 * Closed form of the view builder in which the builder type is the class itself, so chained calls
 * return this type. WithControlledSize keeps the content and context types, swaps the controller
 * type to IResizingViewController, and shares the existing implementation and content builder.
 */
using GarlaTro.Contracts.Builders;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public class ViewBuilderWithContent<TContent, TController, TContext> : ViewBuilderWithContent<TContent, TController, TContext, ViewBuilderWithContent<TContent, TController, TContext>>
		where TController : IController
	{
		internal ViewBuilderWithContent
		(
			ViewBuilderImplementation viewBuilderImplementation,
			IPrerequisiteProviderMetadataBuilder contentBuilder
		)
			: base(viewBuilderImplementation, contentBuilder)
		{
		}

		public ViewBuilderWithContent<TContent, IResizingViewController, TContext> WithControlledSize()
		{
			// The new builder wraps the same state, so the settings made before the switch carry
			// over.
			return new ViewBuilderWithContent<TContent, IResizingViewController, TContext>(ViewBuilderImplementation, ContentBuilder);
		}
	}
}
