/*
 * Adds the options that need the content type to be known: layout-state serialization and a
 * content component part decorator. Each method stores its argument through
 * ViewBuilderImplementation and returns GetBuilder(), so the concrete builder type continues the
 * chain.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Builders;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using BrariVan.Shell.Core.Modularity;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public class ViewBuilderWithContent<TContent, TController, TContext, TBuilder> : BaseViewBuilder<TController, TContext, TBuilder>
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

		/// <summary>
		/// The serializer is typed to TContent and TState, so it has to fit the content type fixed
		/// earlier in the chain.
		/// </summary>
		public TBuilder WithLayout<TState>(StateKey<TState> stateKey, Prerequisite<IComponentStateSerializer<TContent, TState>> serializerPrerequisite)
		{
			ViewBuilderImplementation.SetComponentSerializer(stateKey, serializerPrerequisite);
			return GetBuilder();
		}

		/// <summary>
		/// This variant keeps the concrete serializer type TSerializer and passes it on explicitly.
		/// </summary>
		public TBuilder WithLayout<TState, TSerializer>(StateKey<TState> stateKey, Prerequisite<TSerializer> serializerPrerequisite)
			where TSerializer : IComponentStateSerializer<TContent, TState>
		{
			ViewBuilderImplementation.SetComponentSerializer<TSerializer, TContent, TState>(stateKey, serializerPrerequisite);
			return GetBuilder();
		}

		/// <summary>
		/// With no arguments, the layout is stored under ParameterStateContainerKeyV1 with the
		/// default serializer for TContent. This differs from the ContentStateContainerKeyV1 used
		/// by the state-key extension method.
		/// </summary>
		public TBuilder WithLayout()
		{
			ViewBuilderImplementation.SetComponentSerializer
			(
				WellKnownStateKeys.ParameterStateContainerKeyV1,
				new DefaultContentStateSerializerPrerequisite<TContent>()
			);
			return GetBuilder();
		}

		/// <summary>
		/// The decorator factory takes the UI component and its existing content part and
		/// asynchronously yields the content part to use. There is no null guard here.
		/// </summary>
		public TBuilder WithContentComponentPartDecorator(Prerequisite<IFactory<IUiComponent, IContentComponentPart, System.Threading.Tasks.Task<IContentComponentPart>>> contentComponentPartDecoratorFactoryPrerequisite)
		{
			ViewBuilderImplementation.SetContentComponentPartDecorator(contentComponentPartDecoratorFactoryPrerequisite);
			return GetBuilder();
		}
	}
}
