/*
 * Loads metadata from the single metadata provider described by a descriptor. ProcessAsync, run on
 * the given task factory, builds a provider snapshot by calling the descriptor's provider inside
 * the parent context scope and this component's own context scope. It passes the result through
 * the descriptor's interceptors and then the parent's, and hands it to the loader context to read.
 * GetContexts supplies the contexts this component adds: the provider's name, its order, and one
 * from each context provider on the descriptor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Descriptors;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Core.Metadata;

namespace GarlaTro.Core.MetadataLoaders
{
	internal sealed class MetadataProviderLoaderComponent : BaseMetadataLoaderComponent
	{
		private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");
		private readonly IMetadataProviderDescriptor _descriptor;
		private readonly CompositeMetadataContext _parentContext;
		private readonly IEnumerable<IMetadataInterceptor> _parentInterceptors;
		private readonly MetadataOrder _order;
		private readonly TaskFactory _taskFactory;

		public MetadataProviderLoaderComponent(IMetadataProviderDescriptor descriptor, CompositeMetadataContext parentContext, IEnumerable<IMetadataInterceptor> parentInterceptors, MetadataOrder order, TaskFactory taskFactory)
		{			
			_descriptor = descriptor;
			_parentContext = parentContext;
			_parentInterceptors = parentInterceptors;
			_order = order;
			_taskFactory = taskFactory;
		}

		/// <summary>
		/// The loader context is passed as the StartNew state. Unwrap makes the returned task
		/// finish only when the context's read of the metadata finishes, and fault if that read
		/// faults.
		/// </summary>
		public override Task ProcessAsync(IMetadataLoaderContext metadataLoaderContext)
		{
			return _taskFactory.StartNew(
				state =>
				{
					Logger.DebugFormat("Requesting metadata from {0} and applying contexts", this);

					IMetadataProvider provider = GetMetadataProvider();
					IMetadataLoaderContext context = (IMetadataLoaderContext)state;

					Logger.DebugFormat("Processing metadata from {0}", this);
					return context.ReadMetadataProvider(provider, this);
				},
				metadataLoaderContext)
				.Unwrap(_taskFactory.Scheduler);
		}

		public override string ToString()
		{
			return string.Format("Metadata provider [{0}]", _descriptor.MetadataProvider);
		}

		protected override IEnumerable<BaseMetadataContext> GetContexts()
		{
			List<BaseMetadataContext> contexts = new List<BaseMetadataContext>();

			ProviderMetadataContext providerMetadataContext = new ProviderMetadataContext(_descriptor.MetadataProvider.ToString());
			contexts.Add(providerMetadataContext);

			// The order is stored in its long form.
			OrderMetadataContext orderMetadataContext = new OrderMetadataContext(_order.ToLong());
			contexts.Add(orderMetadataContext);

			foreach (IMetadataContextProvider contextProvider in _descriptor.MetadataContextProviders)
			{
				contexts.Add(contextProvider.GetMetadataContext());
			}

			return contexts;
		}

		/// <summary>
		/// Scopes are nested with the parent first. ToArray runs inside both, so any deferred
		/// sequence from the provider or interceptors is evaluated while both scopes are still
		/// open. Each interceptor receives the previous one's output.
		/// </summary>
		private IMetadataProvider GetMetadataProvider()
		{
			using (new MetadataContextScope(_parentContext))
			{
				using (new MetadataContextScope(Context))
				{
					IEnumerable<BaseMetadata> metadataList = _descriptor.MetadataProvider.GetMetadata();
					foreach (IMetadataInterceptor interceptor in _descriptor.MetadataInterceptors)
					{
						metadataList = interceptor.Intercept(metadataList);
					}

					foreach (IMetadataInterceptor interceptor in _parentInterceptors)
					{
						metadataList = interceptor.Intercept(metadataList);
					}

					return new MetadataProvider(metadataList.ToArray());
				}
			}
		}
	}
}
