/*
 * Builds the loader components for applications, modules, metadata providers and extensions, and
 * hands each one the same task factory built on the scheduler passed in. Application components
 * draw their order from a sequence owned by this factory, while module and provider components
 * take the order their caller gives. Application and module components also receive this factory
 * itself as an argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Descriptors;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Core.Metadata;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Core.MetadataLoaders
{
	internal sealed class MetadataLoaderComponentFactory :
		IFactory<ExtensionMetadata, IMetadataLoaderComponent>,
		IFactory<IApplicationDescriptor, IMetadataLoaderComponent>,
		IFactory<IModuleDescriptor, CompositeMetadataContext, IEnumerable<IMetadataInterceptor>, MetadataOrder, IMetadataLoaderComponent>,
		IFactory<IMetadataProviderDescriptor, CompositeMetadataContext, IEnumerable<IMetadataInterceptor>, MetadataOrder, IMetadataLoaderComponent>
	{
		/// <summary>
		/// Created once from the constructor's scheduler and shared by every component made here.
		/// </summary>
		private readonly TaskFactory _taskFactory;
		/// <summary>
		/// Every application gets the next order from one sequence starting at 10000, so
		/// applications are ordered by creation.
		/// </summary>
		private readonly MetadataOrderSource _orderSource = new MetadataOrderSource(10000);

		public MetadataLoaderComponentFactory(TaskScheduler scheduler)
		{
			Guard.ArgumentIsNotNull(scheduler, "scheduler");

			_taskFactory = new TaskFactory(scheduler);
		}
		
		/// <summary>
		/// Only application components are numbered here; modules and providers receive an order
		/// from their caller.
		/// </summary>
		public IMetadataLoaderComponent Create(IApplicationDescriptor descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");

			// Each call draws a fresh value from the shared sequence, so the same descriptor
			// passed twice gets two different orders.
			return new ApplicationLoaderComponent(descriptor, this, _orderSource.Next(), _taskFactory);
		}

		public IMetadataLoaderComponent Create(IModuleDescriptor descriptor, CompositeMetadataContext context, IEnumerable<IMetadataInterceptor> interceptors, MetadataOrder order)
		{
			return new ModuleLoaderComponent(descriptor, context, interceptors, this, order, _taskFactory);
		}

		public IMetadataLoaderComponent Create(IMetadataProviderDescriptor descriptor, CompositeMetadataContext context, IEnumerable<IMetadataInterceptor> interceptors, MetadataOrder order)
		{
			// Unlike application and module components, a provider component is given no factory
			// reference.
			return new MetadataProviderLoaderComponent(descriptor, context, interceptors, order, _taskFactory);
		}

		public IMetadataLoaderComponent Create(ExtensionMetadata extensionMetadata)
		{
			// Extension components get only the shared task factory, with no order and no factory
			// reference.
			return new ExtensionMetadataLoaderComponent(extensionMetadata, _taskFactory);
		}
	}
}
