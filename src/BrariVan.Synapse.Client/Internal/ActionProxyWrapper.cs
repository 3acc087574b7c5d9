/*
 * Forwards every member of IActionProxy<TInput, TOutput> unchanged to an inner proxy. The factory
 * uses it as the base for a generated type that also implements a user interface derived from
 * IActionProxy<TInput, TOutput>, and passes the typed proxy to this constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Internal
{
	internal class ActionProxyWrapper<TInput, TOutput> : IActionProxy<TInput, TOutput>
	{
		private readonly IActionProxy<TInput, TOutput> _inner;

		public ActionProxyWrapper(IActionProxy<TInput, TOutput> inner) {
			_inner = inner;
		}

		public ActionMetadata Action => _inner.Action;

		public ApplicationInstanceReference Host => _inner.Host;

		public TimeSpan? DefaultTimeout => _inner.DefaultTimeout;

		public Task<bool> CanInvoke() {
			return _inner.CanInvoke();
		}

		public Task<TOutput> Invoke(TInput inputMessage) {
			return _inner.Invoke(inputMessage);
		}

		public Task<TOutput> Invoke(TInput inputMessage, CancellationToken cancellationToken) {
			return _inner.Invoke(inputMessage, cancellationToken);
		}

		public Task<TOutput> Invoke(TInput inputMessage, TimeSpan timeout) {
			return _inner.Invoke(inputMessage, timeout);
		}
	}
}
