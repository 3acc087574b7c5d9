/*
 * Fluent builder that collects region, command and command-group children and an optional region
 * style into a RegionBuilderImplementation. Each method returns TBuilder from GetBuilder so that
 * calls can chain.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Constants;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public class RegionBuilder<T, TBuilder> : BaseComponentBuilder<T, TBuilder>
		where T : IController
	{
		public RegionBuilder()
			: base(new RegionBuilderImplementation())
		{

		}

		private RegionBuilderImplementation RegionBuilderImplementation
		{
			// The constructor hands the base a new RegionBuilderImplementation, and this cast
			// relies on BuilderImplementation still returning that instance.
			get { return (RegionBuilderImplementation)BuilderImplementation; }
		}

		public TBuilder AddRegion
		(
			RegionBuilder itemBuilder
		)
		{
			Guard.ArgumentIsNotNull
			(
				itemBuilder, nameof(itemBuilder)
			);

			// The child builder is built at the moment it is added. Its metadata is stored in call
			// order, so the order of Add calls sets the order of children.
			RegionBuilderImplementation.Add(itemBuilder.Build());
			return GetBuilder();
		}


		public TBuilder AddCommand
		(
			CommandBuilder itemBuilder
		)
		{
			Guard.ArgumentIsNotNull
			(
				itemBuilder, nameof(itemBuilder)
			);

			RegionBuilderImplementation.Add(itemBuilder.Build());
			return GetBuilder();
		}

		public TBuilder AddCommandGroup
		(
			CommandGroupBuilder itemBuilder
		)
		{
			Guard.ArgumentIsNotNull
			(
				itemBuilder, nameof(itemBuilder)
			);

			RegionBuilderImplementation.Add(itemBuilder.Build());
			return GetBuilder();
		}

		/// <summary>
		/// There is no guard here. A later call replaces the style set by an earlier one.
		/// </summary>
		public TBuilder WithStyle(RegionStyle style)
		{
			RegionBuilderImplementation.SetStyle(style);
			return GetBuilder();
		}
	}
}
