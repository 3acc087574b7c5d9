/*
 * Adapts an untyped IActionProxy to the strongly typed IActionProxy<TInputMessage, TOutputMessage>
 * interface. It fixes the two message types once and passes them as generic arguments on each
 * call. Metadata, host, timeout, availability checks and the string form all come from the wrapped
 * proxy.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Internal
{
	internal sealed class ActionProxy<TInputMessage, TOutputMessage> : IActionProxy<TInputMessage, TOutputMessage>
	{
		/// <summary>
		/// Shared by every call, so Action, Host and DefaultTimeout are read from it on each access
		/// rather than stored here.
		/// </summary>
		private readonly IActionProxy _wrappedActionProxy;

		public ActionProxy(IActionProxy wrappedActionProxy) {
			_wrappedActionProxy = wrappedActionProxy;
		}

		public ActionMetadata Action => _wrappedActionProxy.Action;

		public ApplicationInstanceReference Host => _wrappedActionProxy.Host;

		public TimeSpan? DefaultTimeout => _wrappedActionProxy.DefaultTimeout;

		public Task<bool> CanInvoke() {
			return _wrappedActionProxy.CanInvoke();
		}

		public Task<TOutputMessage> Invoke(TInputMessage inputMessage) {
			return _wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage);
		}

		public Task<TOutputMessage> Invoke(TInputMessage inputMessage, CancellationToken cancellationToken) {
			return _wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage, cancellationToken);
		}

		public Task<TOutputMessage> Invoke(TInputMessage inputMessage, TimeSpan timeout) {
			return _wrappedActionProxy.Invoke<TInputMessage, TOutputMessage>(inputMessage, timeout);
		}

		public override string ToString() {
			return _wrappedActionProxy.ToString();
		}
	}
}
