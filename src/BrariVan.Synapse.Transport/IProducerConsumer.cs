/*
 * Accepts items through AddItem and reports ItemsCount; TItem is contravariant, so an
 * IProducerConsumer<object> can stand in for an IProducerConsumer<string>.
 */
using System;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport
{
	[Contracts.ContractClass(typeof(ContractClasses.BaseProducerConsumerContract<>))]
	public interface IProducerConsumer<in TItem> : IDisposable
	{
		int ItemsCount { get; }

		void AddItem(TItem item);
	}
}
