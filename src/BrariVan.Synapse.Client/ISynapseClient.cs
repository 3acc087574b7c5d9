using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Default Synapse client, that exposes the full range of Synapse communication and interaction capabilities
    /// </summary>
    /// <remarks>
    ///     Contains CreateActionProxy- and Discover methods
    /// </remarks>
    public interface ISynapseClient : IDisposable
    {
        /// <summary>
        ///     Raised when this client gets disconnected, specifying an exception for the reason
        /// </summary>
        event Action<Exception> Disconnected;

        /// <summary>
        ///     The application reference, which identifies the application log-in of this client
        /// </summary>
        ApplicationReference ApplicationReference { get; }

        /// <summary>
        ///     Creates a proxy for an action defined by the parameters, using the client's default timeout
        /// </summary>
        /// <typeparam name="TInputMessage">The type of the action's input message</typeparam>
        /// <typeparam name="TOutputMessage">The type of the action's output message</typeparam>
        /// <param name="targetApp">Reference to the target application, casting its interface</param>
        /// <param name="actionReference">Reference to the target action, that is about to be invoked</param>
        /// <returns>Action proxy object</returns>
        IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(
            ApplicationInstanceReference targetApp, ActionReference actionReference);

        /// <summary>
        ///     Creates a proxy for an action defined by the params
        /// </summary>
        /// <param name="targetApp">Reference to the target application, casting its interface</param>
        /// <param name="actionReference">Reference to the target action, that is about to be invoked</param>
        /// <param name="defaultTimeout">Default timeout</param>
        IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(
            ApplicationInstanceReference targetApp, ActionReference actionReference, TimeSpan defaultTimeout);

        /// <summary>
        /// Creates a streaming proxy for the action, using the client's default timeout. Each
        /// Invoke on the returned proxy gets its own correlation id, and disposing the returned
        /// observable releases it, so a subscriber that never disposes keeps its id in use. Unlike
        /// CreateActionProxy, which yields one response per call, the returned observable may
        /// deliver several responses for a single input message. TInputMessage and TOutputMessage
        /// must match the action's own message types.
        /// </summary>
        IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(
            ApplicationInstanceReference targetApp, ActionReference actionReference);

        /// <summary>
        /// Same as the overload above, but defaultTimeout replaces the client's default for every
        /// Invoke on this proxy that gives no timeout or token of its own. An Invoke that passes
        /// its own timeout uses that value for that call instead, and the proxy's default applies
        /// again on the next call without one. Only the proxy created here is affected: other
        /// proxies from this client keep the client's default. The target application and action
        /// are fixed at creation, so calling a different action or application needs a new proxy.
        /// </summary>
        IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>
            (ApplicationInstanceReference targetApp, ActionReference actionReference, TimeSpan defaultTimeout);

        /// <summary>
        ///     Creates a concrete  proxy for the targeted action
        /// </summary>
        T CreateActionProxy<T>(ApplicationInstanceReference targetApp)
            where T : class, IActionProxyBase, IConcreteActionProxy;

        /// <summary>
        ///     Discovers action proxy instances for the given application, using the action filter query to limit the results
        /// </summary>
        /// <remarks>
        ///     Will only return actions that accept the typed fixture of <see cref="IConnectingNode" />, to achieve minimum
        ///     payload traffic
        /// </remarks>
        /// <typeparam name="TAction">Type of the action Proxy</typeparam>
        /// <returns>Non null array of type Proxy</returns>
        Task<TAction[]> Discover<TAction>(DiscoveryMode discoveryMode = DiscoveryMode.Default)
            where TAction : class, IActionProxyBase, IStrongTypedActionProxy;

        /// <summary>
        ///     Discovers action proxy instances for the given application, using the action filter query to limit the results
        /// </summary>
        /// <remarks>
        ///     Will return all actions available
        /// </remarks>
        Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryMode discoveryMode = DiscoveryMode.Default);

        /// <summary>
        ///     Discovers action proxy instances for the given application, using the action filter query to limit the results
        /// </summary>
        /// <remarks>
        ///     Will only return actions that accept the typed fixture of <see cref="IConnectingNode" />, to achieve minimum
        ///     payload traffic
        /// </remarks>
        /// <typeparam name="TAction">Type of the action Proxy</typeparam>
        /// <returns>Non null array of type Proxy</returns>
        Task<TAction[]> Discover<TAction>(DiscoveryOptions discoveryOptions)
            where TAction : class, IActionProxyBase, IStrongTypedActionProxy;

        /// <summary>
        ///     Discovers action proxy instances for the given application, using the action filter query to limit the results
        /// </summary>
        /// <remarks>
        ///     Will return all actions available
        /// </remarks>
        Task<IActionProxyBase[]> Discover(DiscoveryQuery query, DiscoveryOptions discoveryOptions);

        /// <summary>
        ///     Disposes the client and all underlying resources, closing all connections and releasing used memory
        /// </summary>
        Task DisposeAsync();
    }
}
