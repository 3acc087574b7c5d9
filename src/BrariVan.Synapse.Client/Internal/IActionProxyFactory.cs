/*
 * Declares how proxies for remote actions are built, each bound to a messaging connection and a
 * host instance, with an optional default timeout that is null when omitted. Untyped proxies are
 * built from full action metadata, and typed proxies from an action reference with their input and
 * output types given as type arguments. Request-response and streaming proxies each get both
 * forms.
 */
using System;
using BrariVan.Synapse.Client.Protocol;

namespace BrariVan.Synapse.Client.Internal
{
    internal interface IActionProxyFactory
    {
        IActionProxy CreateActionProxy(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionMetadata action,
            TimeSpan? defaultTimeout = null);

        IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionReference targetAction,
            TimeSpan? defaultTimeout = null);

        IStreamingActionProxy CreateStreamingActionProxy(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionMetadata action,
            TimeSpan? defaultTimeout = null);

        IStreamingActionProxy<TIn, TOut> CreateStreamingActionProxy<TIn, TOut>(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionReference targetAction,
            TimeSpan? defaultTimeout = null);

        /// <summary>
        /// Returns a proxy of type T for the referenced action; SynapseClient passes the timeout
        /// taken from the type's action mapping as defaultTimeout.
        /// </summary>
        T CreateActionProxy<T>(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionReference actionReference,
            TimeSpan? defaultTimeout = null)
            where T : class, IActionProxyBase, IStrongTypedActionProxy;
    }
}
