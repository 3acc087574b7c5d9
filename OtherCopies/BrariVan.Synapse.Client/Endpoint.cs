/*
 * Wraps an endpoint id string and converts implicitly to and from plain strings, so either form
 * can be passed where the other is expected. ToString returns the id, so log formats print it.
 */
using System;
using Common.Logging;
using BrariVan.Synapse.Client.Internal;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	internal sealed class Endpoint
	{
		private static readonly ILog Log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// A null id is rejected but an empty one is accepted; only the command-line factories
		/// below treat an empty value as missing.
		/// </summary>
		public Endpoint(string id)
		{
			if (id == null) throw new ArgumentNullException("id", "[NullGuard] id is null.");
			ID = id;
		}

		[NotNull]
		public string ID { get; private set; }

		public static implicit operator Endpoint( string endpointId)
		{
			return new Endpoint(endpointId ?? throw new ArgumentNullException("endpointId", "[NullGuard] endpointId is null."));
		}

		public static implicit operator string ( Endpoint endpoint)
		{
			if (endpoint == null) throw new ArgumentNullException("endpoint", "[NullGuard] endpoint is null.");
			return endpoint.ID;
		}

		public static Endpoint Create( string id)
		{
			if (id == null) throw new ArgumentNullException("id", "[NullGuard] id is null.");
			return new Endpoint(id);				
		}

		/// <summary>
		/// Throws when the argument is absent or empty, whereas FromCommandLineOrDefault falls back
		/// to the given id and logs that it did.
		/// </summary>
		public static Endpoint FromCommandLine()
		{
			var endpointId = CommandLine.ReadEndpointArgumentValue();
			if (string.IsNullOrEmpty(endpointId))
			{
				throw new InvalidOperationException("Command line argument 'synapse.endpoint' not found");
			}

			return new Endpoint( endpointId );
		}

		public static Endpoint FromCommandLineOrDefault([NotNull] string defaultEndpointId)
		{
			if (defaultEndpointId == null) throw new ArgumentNullException("defaultEndpointId", "[NullGuard] defaultEndpointId is null.");
			var endpointId = CommandLine.ReadEndpointArgumentValue();
			if (string.IsNullOrEmpty(endpointId))
			{
				Log.DebugFormat("Using default endpoint \"{0}\" because endpoint was not provided in command line", defaultEndpointId);
				return new Endpoint( defaultEndpointId );
			}

			return new Endpoint( endpointId );
		}

		public override string ToString()
		{
			return ID;
		}
	}
}
