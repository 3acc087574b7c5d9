/*
 * Publishes metadata sets to observers and also exposes the most recent one.
 */
using System;
using BrariVan.Synapse.Model.Aggregation;

namespace BrariVan.Synapse.Environment.Metadata
{
	public interface IMetadataSetProvider : IObservable<IMetadataSet>, IDisposable
	{
		IMetadataSet LatestMetadataSet { get; }
	}
}
