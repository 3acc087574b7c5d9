/*
 * Contract class paired with ICommunicationObject through the ContractClass and ContractClassFor
 * attributes. It implements every member explicitly, including Dispose inherited from IDisposable,
 * with empty bodies or default results such as 0 and Created.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport.ContractClasses
{
	[ExcludeFromCodeCoverage]
	[Contracts.ContractClassFor(typeof(ICommunicationObject))]
	internal abstract class BaseCommunicationObjectContract : ICommunicationObject
	{
		#region Implementation of ICommunicationObject

		long ICommunicationObject.Id
		{
			get { return 0L; }
		}

		CommunicationState ICommunicationObject.State
		{
			get { return CommunicationState.Created; }
		}

		void ICommunicationObject.Open() { }

		void ICommunicationObject.Close() { }

		#endregion

		#region Implementation of IDisposable

		void IDisposable.Dispose() { }

		#endregion
	}
}
