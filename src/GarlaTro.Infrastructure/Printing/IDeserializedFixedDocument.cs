/*
 * A document exposed for pagination that owns resources released by Dispose.
 */
using System;
using System.Windows.Documents;

namespace GarlaTro.Infrastructure.Printing
{
	interface IDeserializedFixedDocument : IDisposable
	{
		IDocumentPaginatorSource Document
		{
			get;
		}
	}
}
