/*
 * Generic contract class for IProducerConsumer<TItem>; ContractClassFor names the open generic
 * typeof(IProducerConsumer<>) to pair it with the interface.
 */
using System.Diagnostics.CodeAnalysis;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport.ContractClasses
{
	[ExcludeFromCodeCoverage]
	[Contracts.ContractClassFor(typeof(IProducerConsumer<>))]
	internal abstract class BaseProducerConsumerContract<TItem> : IProducerConsumer<TItem>
	{
		/// <summary>
		/// Public rather than explicit, yet it still satisfies the interface's ItemsCount.
		/// </summary>
		public int ItemsCount => 0;

		#region Implementation of IProducerConsumer<TItem>

		void IProducerConsumer<TItem>.AddItem(TItem item) { }

		#endregion

		#region Implementation of IDisposable

		void System.IDisposable.Dispose() { }

		#endregion
	}
}
