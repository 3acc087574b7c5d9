/*
 * Holds the target host, action metadata and optional default timeout that an action proxy is
 * built around, and answers whether that action can currently be invoked. CanInvoke asks the
 * messaging connection to discover every candidate that offers the action, at all discovery
 * locations. It answers true as soon as one candidate passes CheckDiscoveryCandidate against the
 * stored host. Any failure is logged and rethrown as a MessagingException.
 */
namespace BrariVan.Synapse.Client.Internal
{
    #region Using Directives

    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Common.Logging;

    using BrariVan.Synapse.Client.Protocol;
    using BrariVan.Synapse.Model;

    #endregion

    /// <summary>
    /// Base implementation of action proxy.
    /// </summary>
    internal abstract class ActionProxyBase : IActionProxyBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// A null defaultTimeout is accepted and only a negative value is rejected, so
        /// TimeSpan.Zero passes while minus one second throws ArgumentException before any field is
        /// set.
        /// </summary>
        protected ActionProxyBase(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionMetadata action,
            TimeSpan? defaultTimeout)
        {
            if (defaultTimeout.HasValue && defaultTimeout.Value < TimeSpan.Zero)
            {
                throw new ArgumentException("Non-negative value expected", "defaultTimeout");
            }

            this._messagingConnection = messagingConnection;
            this.Host = host;
            this.DefaultTimeout = defaultTimeout;
            this.Action = action;
        }

        #endregion

        #region Public Properties

        public ApplicationInstanceReference Host { get; private set; }

        public ActionMetadata Action { get; private set; }

        public TimeSpan? DefaultTimeout { get; private set; }

        #endregion

        #region Public Methods and Operators

        public Task<bool> CanInvoke()
        {
            return Task.Factory.RunOnThreadPool(
                async () =>
                    {
                        try
                        {
                            Log.InfoFormat(
                                "Checking if action {0} hosted in {1} can be invoked", this.Action.Reference, this.Host);

                            var candidates =
                                await
                                this._messagingConnection.DiscoveryByAction(this.Action.Reference, DiscoveryLocation.All);
                            // Any over an empty candidate list yields false, so an action that
                            // nobody offers is reported as not invokable rather than as an error.
                            return candidates.Any(x => this.CheckDiscoveryCandidate(x));
                        }
                        catch (Exception ex)
                        {
                            // Every exception raised inside the try, whether from discovery or
                            // from a candidate check, reaches the caller as a MessagingException
                            // with the original kept as the inner exception.
                            var magicException = new MessagingException(
                                string.Format(
                                    "Exception while checking if action {0} hosted by {1} can be invoked",
                                    this.Action.Reference,
                                    this.Host),
                                ex);
                            Log.Error("Rethrowing exception to the client", magicException);
                            throw magicException;
                        }
                    });
        }

        #endregion

        #region Static Fields

        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        private readonly IMessagingConnection _messagingConnection;

        #endregion

        #region Methods

        /// <summary>
        /// A candidate matches when its application equals the host's and the host is either the
        /// default instance or listed among the candidate's instances. The broker must then agree:
        /// a remote host needs an equal broker, and a local host needs a candidate with no broker.
        /// For example, a local default host against a same-application candidate that has a broker
        /// gives false.
        /// </summary>
        private bool CheckDiscoveryCandidate(IDiscoveryCandidate x)
        {
            if (x.Application == this.Host.Application
                && (this.Host.IsDefaultInstance || x.Instances.Contains(this.Host.Instance)))
            {
                return (this.Host.IsRemoteInstance && Equals(this.Host.Broker, x.Broker))
                       || (!this.Host.IsRemoteInstance && x.Broker == null);
            }

            return false;
        }

        #endregion
    }
}
