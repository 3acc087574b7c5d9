/*
 * Typed per-invocation state stored in BaseMachineContext's string-keyed bag, with each property
 * reading or writing one fixed key. The constructor writes Source and ApplicationStartCount, so
 * those two can be read at once. Every other property throws KeyNotFoundException until it has
 * been set. Dispose releases the timeout subscription if one was stored, and FaultState calls it.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{
    internal class InvocationMachineContext : BaseMachineContext, IInvocationMachineContext
    {
        /// <summary>
        /// Bag keys, one per property. Note that TargetReference uses the key "Target" and Target
        /// uses the ApplicationConnection key.
        /// </summary>
        private const string RequestName = "Request";
        private const string ResponseName = "Response";
        private const string IdName = "Id";
        private const string SourceName = "Source";
        private const string TimeoutName = "Timeout";
        private const string TimeoutSubscriptionName = "TimeoutSubscription";
        private const string TargetName = "Target";
        private const string ApplicationConnectionName = "ApplicationConnection";
        private const string ApplicationStartCountName = "ApplicationStartCount";
        private const string InitialRequestName = "InitialRequest";

        public InvocationMachineContext(IApplicationConnection source)
        {
            Source = source;
            // Starts at 0. StreamingSubscriptionResponseState retries an application start only
            // while this is still 0.
            ApplicationStartCount = 0;
        }

        public Guid Id
        {
            get { return Get<Guid>(IdName); }
            set { Set(IdName, value);}
        }
        
        public IApplicationConnection Source
        {
            get { return Get<IApplicationConnection>(SourceName); }
            private set { Set(SourceName, value);}
        }

        /// <summary>
        /// Holds the first request so a retry can replay it, while Request is replaced on each
        /// processed message.
        /// </summary>
        public Request.Request InitialRequest
        {
            get { return Get<Request.Request>(InitialRequestName); }
            set { Set(InitialRequestName, value);}
        }

        public int ApplicationStartCount
        {
            get { return Get<int>(ApplicationStartCountName); }
            set { Set(ApplicationStartCountName, value);}
        }

        public Request.Request Request
        {
            get { return Get<Request.Request>(RequestName); }
            set { Set(RequestName, value);}
        }

        /// <summary>
        /// RequestStateMachine resets this to null before each request, and its loop ends once a
        /// state sets it.
        /// </summary>
        public Response Response
        {
            get { return Get<Response>(ResponseName); }
            set { Set(ResponseName, value);}
        }

        public TimeSpan Timeout
        {
            get { return Get<TimeSpan>(TimeoutName); }
            set { Set(TimeoutName, value);}
        }

        public IDisposable TimeoutSubscription
        {
            get { return Get<IDisposable>(TimeoutSubscriptionName); }
            set { Set(TimeoutSubscriptionName, value);}
        }

        /// <summary>
        /// StreamingSubscriptionResponseState reads this reference's IsDefault flag when deciding
        /// whether to retry.
        /// </summary>
        public IApplicationInstanceReference TargetReference
        {
            get { return Get<IApplicationInstanceReference>(TargetName); }
            set { Set(TargetName, value);}
        }
        
        public IApplicationConnection Target
        {
            get { return Get<IApplicationConnection>(ApplicationConnectionName); }
            set { Set(ApplicationConnectionName, value);}
        }

        public void Dispose()
        {
            IDisposable subscription;
            // Uses TryGet instead of the property getter, so disposing before any subscription was
            // set does nothing instead of throwing.
            if (TryGet(TimeoutSubscriptionName, out subscription) && subscription != null)
            {
                subscription.Dispose();    
            }
        }
    }
}
