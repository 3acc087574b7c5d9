/*
 * View builder for the stage after the content type is fixed. WithControlledSize switches the
 * controller type to IResizingViewController while passing on the same implementation and content
 * builder, so the settings made so far carry over.
 */
using GarlaTro.Contracts.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public class ViewBuilder<TContent> : ViewBuilderWithContent<TContent, IViewController, IPrerequisiteCallbackContext, ViewBuilder<TContent>>
	{
		internal ViewBuilder
		(
			ViewBuilderImplementation viewBuilderImplementation,
			IPrerequisiteProviderMetadataBuilder contentBuilder
		)
			: base(viewBuilderImplementation, contentBuilder)
		{
		}

		/// <summary>
		/// The content and context types stay as they are. Only the controller type changes.
		/// </summary>
		public ViewBuilderWithContent<TContent, IResizingViewController, IPrerequisiteCallbackContext> WithControlledSize()
		{
			return new ViewBuilderWithContent<TContent, IResizingViewController, IPrerequisiteCallbackContext>(ViewBuilderImplementation, ContentBuilder);
		}
	}
}
