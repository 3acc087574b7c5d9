namespace BrariVan.Toolbar.Synapse.Client
{
    using System;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using BrariVan;
    using BrariVan.Synapse.Client;
    using BrariVan.Toolbar.Synapse.Client.Provide;
    using BrariVan.UserInactivity;

    /// <summary>
    /// An action host to handle requests from applications interested in user inactivity.
    /// </summary>
    public partial class UserInactivityServiceActionHost : IUserInactivityService1ActionHost
    {
        private readonly Func<IInactivityServiceProvider> _inactivityServiceProviderFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInactivityServiceActionHost"/> class
        /// with the given inactivity provider factory.
        /// </summary>
        /// <param name="inactivityServiceProviderFactory">
        /// A factory function which returns a new instance of an <see cref="IInactivityServiceProvider"/>
        /// </param>
        public UserInactivityServiceActionHost(Func<IInactivityServiceProvider> inactivityServiceProviderFactory)
        {
            _inactivityServiceProviderFactory = inactivityServiceProviderFactory;
        }

        /// <inheritdoc />
        public IObservable<InactivityMessage1> GetInactivityStreaming1(
            ProcessIdMessage1 message,
            IInvocationContext invocationContext)
        {
            // A fresh provider is obtained from the factory on every call, so each request works
            // with its own instance.
            return this._inactivityServiceProviderFactory().GetInactivityStreaming(message.Value)
                .Select(
                    x => InactivityMessage1.NewBuilder().SetAction(this.ConvertAction(x)).Build());
        }

        /// <summary>
        /// Converts between an <see cref="InactivityActionType"/> value and an <see cref="InactivityAction1"/> value.
        /// </summary>
        private InactivityAction1 ConvertAction(InactivityActionType inactivityActionType)
        {
            // Every InactivityActionType value must have a case here; adding an enum member
            // without one makes the stream fail when that value is emitted.
            switch (inactivityActionType)
            {
                case InactivityActionType.Lock:
                    return InactivityAction1.Lock;
                case InactivityActionType.Unlock:
                    return InactivityAction1.Unlock;
                case InactivityActionType.ActivationCanceled:
                    return InactivityAction1.ActivationCanceled;
                default:
                    throw new ArgumentOutOfRangeException(nameof(inactivityActionType));
            }
        }

        /// <inheritdoc />
        public async Task<VoidMessage1> ActivateLockedApp1(
            ProcessIdMessage1 message,
            IInvocationContext invocationContext)
        {
            // The reply is sent only after activation completes, so callers see activation
            // failures as a failed invocation.
            await this._inactivityServiceProviderFactory().ActivateLockedApp(message.Value);
            return VoidMessage1.Instance;
        }
    }
}
