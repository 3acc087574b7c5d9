/*
 * Wraps the ISynapseClient handed to the constructor and forwards every event, property and method
 * to it, so a derived client gets the full ISynapseClient surface without holding any other state.
 * Most forwarding members check the inner client's return value and throw
 * InvalidOperationException instead of passing on null. DiscoverOnlineInstances is a helper for
 * derived classes: it asks for online proxies of one application, reduces them to distinct hosts
 * ordered by instance, and builds one T per host. The nested ConcreteFactory types connect with a
 * fixed login through an ISynapseClientFactory and then wrap the connected client with a
 * caller-supplied function.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Internal;
using JetBrains.Annotations;
using NullGuard;

namespace BrariVan.Synapse.Client
{
	public abstract class ClientBase : ISynapseClient
	{
		/// <summary>
		/// One shared placeholder passed as the host by the host-less
		/// ConcreteFactory&lt;TClient&gt;.Connect overloads, where THost is object, so any non-null
		/// object fits.
		/// </summary>
		private static readonly object EmptyHost = new object();

		/// <summary>
		/// The inner client that every member delegates to; its lifetime ends through Dispose or
		/// DisposeAsync on this wrapper.
		/// </summary>
		private readonly ISynapseClient _synapseClient;

		protected ClientBase([NotNull] ISynapseClient synapseClient)
		{
			_synapseClient = synapseClient;
		}

		/// <summary>
		/// Handlers are attached straight to the inner client's event, so the inner client raises
		/// them, and removal needs the same delegate instance; a null handler is rejected.
		/// </summary>
		public event Action<Exception> Disconnected
		{
			[NullGuard(ValidationFlags.Arguments)]
			add { _synapseClient.Disconnected += value; }
			[NullGuard(ValidationFlags.Arguments)]
			remove { _synapseClient.Disconnected -= value; }
		}

		/// <summary>
		/// Throws InvalidOperationException rather than return null if the inner client has no
		/// reference.
		/// </summary>
		[NotNull]
		public ApplicationReference ApplicationReference { get { return _synapseClient.ApplicationReference ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ApplicationReference BrariVan.Synapse.Client.ClientBase::ApplicationReference()' is null."); } }

		/// <summary>
		/// Only the inner client is disposed; the wrapper itself owns nothing else.
		/// </summary>
		public void Dispose()
		{
			_synapseClient.Dispose();
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference actionReference)
		{
			return _synapseClient.CreateActionProxy<TInputMessage, TOutputMessage>(targetApp, actionReference) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.IActionProxy`2<TInputMessage,TOutputMessage> BrariVan.Synapse.Client.ClientBase::CreateActionProxy(BrariVan.Synapse.Client.ApplicationInstanceReference,BrariVan.Synapse.Client.ActionReference)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference actionReference, TimeSpan defaultTimeout)
		{
			return _synapseClient.CreateActionProxy<TInputMessage, TOutputMessage>(targetApp, actionReference, defaultTimeout) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.IActionProxy`2<TInputMessage,TOutputMessage> BrariVan.Synapse.Client.ClientBase::CreateActionProxy(BrariVan.Synapse.Client.ApplicationInstanceReference,BrariVan.Synapse.Client.ActionReference,System.TimeSpan)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference actionReference)
		{
			return _synapseClient.CreateStreamingActionProxy<TInputMessage, TOutputMessage>(targetApp, actionReference) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.IStreamingActionProxy`2<TInputMessage,TOutputMessage> BrariVan.Synapse.Client.ClientBase::CreateStreamingActionProxy(BrariVan.Synapse.Client.ApplicationInstanceReference,BrariVan.Synapse.Client.ActionReference)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(ApplicationInstanceReference targetApp, ActionReference actionReference, TimeSpan defaultTimeout)
		{
			return _synapseClient.CreateStreamingActionProxy<TInputMessage, TOutputMessage>(targetApp, actionReference, defaultTimeout) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.IStreamingActionProxy`2<TInputMessage,TOutputMessage> BrariVan.Synapse.Client.ClientBase::CreateStreamingActionProxy(BrariVan.Synapse.Client.ApplicationInstanceReference,BrariVan.Synapse.Client.ActionReference,System.TimeSpan)' is null.");
		}

		/// <summary>
		/// Unlike the other overloads, this one declares its null check on the result through the
		/// ReturnValue flag rather than an explicit throw.
		/// </summary>
		[NotNull]
		[NullGuard(ValidationFlags.Arguments | ValidationFlags.ReturnValue | ValidationFlags.NonPublic)]
		public T CreateActionProxy<T>(ApplicationInstanceReference targetApp) where T : class, IActionProxyBase, IConcreteActionProxy
		{
			return _synapseClient.CreateActionProxy<T>(targetApp);
		}

		/// <summary>
		/// No argument check is requested here because the only parameter is an enum.
		/// </summary>
		[NotNull]
		public Task<T[]> Discover<T>(DiscoveryMode discoveryMode = DiscoveryMode.Default) where T : class, IActionProxyBase, IStrongTypedActionProxy
		{
			return _synapseClient.Discover<T>(discoveryMode) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T[]> BrariVan.Synapse.Client.ClientBase::Discover(BrariVan.Synapse.Client.DiscoveryMode)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public Task<T[]> Discover<T>(DiscoveryOptions discoveryOptions) where T : class, IActionProxyBase, IStrongTypedActionProxy
		{
			return _synapseClient.Discover<T>(discoveryOptions) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<T[]> BrariVan.Synapse.Client.ClientBase::Discover(BrariVan.Synapse.Client.DiscoveryOptions)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryMode discoveryMode = DiscoveryMode.Default)
		{
			return _synapseClient.Discover(query, discoveryMode) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<BrariVan.Synapse.Client.IActionProxyBase[]> BrariVan.Synapse.Client.ClientBase::Discover(BrariVan.Synapse.Client.DiscoveryQuery,BrariVan.Synapse.Client.DiscoveryMode)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryOptions discoveryOptions)
		{
			return _synapseClient.Discover(query, discoveryOptions) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task`1<BrariVan.Synapse.Client.IActionProxyBase[]> BrariVan.Synapse.Client.ClientBase::Discover(BrariVan.Synapse.Client.DiscoveryQuery,BrariVan.Synapse.Client.DiscoveryOptions)' is null.");
		}

		[NotNull]
		public Task DisposeAsync()
		{
			return _synapseClient.DisposeAsync() ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Threading.Tasks.Task BrariVan.Synapse.Client.ClientBase::DisposeAsync()' is null.");
		}

		/// <summary>
		/// Queries by application in Online mode and reduces proxies to hosts: proxies on hosts
		/// A(instance 2), A(2) and B(1) sort to B, A, A, Distinct keeps the first of each, giving B
		/// then A, so factory runs twice. The continuation reads the result through
		/// WaitAndUnwrapException, so a failed discovery surfaces there. CancellationToken.None and
		/// ExecuteSynchronously make it always run, on the thread that completed discovery.
		/// </summary>
		protected Task<T[]> DiscoverOnlineInstances<T>(ApplicationReference applicationReference, Func<ApplicationInstanceReference, T> factory)
		{
			return Discover(DiscoveryQuery.ByApplication(applicationReference), DiscoveryMode.Online).ContinueWith(t => t.WaitAndUnwrapException().Select(x => x.Host).OrderBy(x => x.Instance).Distinct().Select(factory).ToArray(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
		}

		/// <summary>
		/// Keeps a login and a wrapping function; Connect connects through the given factory with
		/// that login, then passes the connected ISynapseClient to FactoryFunc to build TClient.
		/// </summary>
		[Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
		protected class ConcreteFactory<TClient, THost> : IConcreteClientFactory<TClient, THost>
			where TClient : ISynapseClient
		{
			public ConcreteFactory([NotNull] [InstantHandle] ApplicationReference login, [NotNull] [InstantHandle] Func<ISynapseClient, TClient> factoryFunc)
			{
				Login = login;
				FactoryFunc = factoryFunc;
			}

			protected ApplicationReference Login { get; private set; }
			protected Func<ISynapseClient, TClient> FactoryFunc { get; private set; }

			/// <summary>
			/// No null checks run here despite the annotations: a null factory throws
			/// NullReferenceException on the call, while host may be null and goes to
			/// factory.Connect as is.
			/// </summary>
			[NotNull]
			[NullGuard(ValidationFlags.None)]
			public Task<TClient> Connect([NotNull] [InstantHandle] ISynapseClientFactory factory, [CanBeNull] [InstantHandle] THost host)
			{
				return factory.Connect(Login, host).ContinueWith(x => FactoryFunc(x.WaitAndUnwrapException()), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}

			/// <summary>
			/// The token is also given to ContinueWith, so if it is cancelled before the connect
			/// finishes, the returned task is cancelled and FactoryFunc is not called.
			/// </summary>
			[NotNull]
			[NullGuard(ValidationFlags.None)]
			public Task<TClient> Connect([NotNull] [InstantHandle] ISynapseClientFactory factory, [CanBeNull] [InstantHandle] THost host, CancellationToken cancellationToken)
			{
				return factory.Connect(Login, host, cancellationToken).ContinueWith(x => FactoryFunc(x.WaitAndUnwrapException()), cancellationToken, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}
		}

		/// <summary>
		/// Fixes the host type to object and supplies EmptyHost, for clients that need no host.
		/// </summary>
		[Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
		protected class ConcreteFactory<TClient> : ConcreteFactory<TClient, object>, IConcreteClientFactory<TClient>
			where TClient : ISynapseClient
		{
			public ConcreteFactory([NotNull] [InstantHandle] ApplicationReference login, [NotNull] [InstantHandle] Func<ISynapseClient, TClient> factoryFunc) : base(login, factoryFunc)
			{
			}

			[NotNull]
			public Task<TClient> Connect([NotNull] [InstantHandle] ISynapseClientFactory factory)
			{
				return Connect(factory, EmptyHost);
			}

			[NotNull]
			public Task<TClient> Connect([NotNull] [InstantHandle] ISynapseClientFactory factory, CancellationToken cancellationToken)
			{
				return Connect(factory, EmptyHost, cancellationToken);
			}
		}
	}
}
