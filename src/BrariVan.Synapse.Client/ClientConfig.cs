/*
 * Holds an immutable ClientOptions for a client type. The two-parameter subclass takes its own
 * derived type as TWrapper, so OverrideLogin can hand back a new config of that exact type, built
 * by reflection from the options with the login replaced.
 */
using System;
using System.Reflection;
using JetBrains.Annotations;
using NullGuard;

namespace BrariVan.Synapse.Client
{
	public abstract class ClientConfig<TClient, TWrapper> : ClientConfig<TClient> where TClient : ISynapseClient where TWrapper : ClientConfig<TClient, TWrapper>
	{
		protected ClientConfig(ClientOptions options) : base(options)
		{
		}

		/// <summary>
		/// Options carry typeof(TClient) and no action host; the action-host overload below differs
		/// only in the last argument.
		/// </summary>
		protected ClientConfig() : this(new ClientOptions(typeof(TClient), null, null, null))
		{
		}

		protected ClientConfig(object actionHost) : this(new ClientOptions(typeof(TClient), null, null, actionHost))
		{
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public TWrapper OverrideLogin(ApplicationReference newLogin)
		{
			return CreateWrapper(Options.OverrideLogin(newLogin)) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'TWrapper BrariVan.Synapse.Client.ClientConfig`2::OverrideLogin(BrariVan.Synapse.Client.ApplicationReference)' is null.");
		}

		/// <summary>
		/// Activator searches only non-public instance constructors here, so TWrapper must declare
		/// a non-public constructor taking one ClientOptions; a public-only constructor is not
		/// found and Activator throws.
		/// </summary>
		private static TWrapper CreateWrapper(ClientOptions options)
		{
			return (TWrapper) Activator.CreateInstance(typeof(TWrapper), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] {options}, null);
		}
	}

	public abstract class ClientConfig<TClient> where TClient : ISynapseClient
	{
		[NotNull]
		private readonly ClientOptions _options;

		protected ClientConfig(ClientOptions options)
		{
			_options = options;
		}

		[NotNull]
		[NullGuard(ValidationFlags.None)]
		public ClientOptions Options { get { return _options ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ClientOptions BrariVan.Synapse.Client.ClientConfig`1::Options()' is null."); } }

		public override string ToString()
		{
			// string.Format embeds Options through its own ToString.
			return string.Format("Options: {0}", Options) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.ClientConfig`1::ToString()' is null.");
		}
	}
}
