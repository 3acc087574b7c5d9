/*
 * Base lifecycle contract: an Id, a CommunicationState, Open and Close, plus Dispose through
 * IDisposable.
 */
using System;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport
{
	[Contracts.ContractClass(typeof(ContractClasses.BaseCommunicationObjectContract))]
	public interface ICommunicationObject : IDisposable
	{
		long Id { get; }
		CommunicationState State { get; }

		void Open();
		void Close();
	}
}
