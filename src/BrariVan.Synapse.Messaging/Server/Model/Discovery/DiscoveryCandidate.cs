/*
 * Immutable record of one place where an action can be served: broker, machine, application,
 * action, input and output messages, stream flag, timeout and instance numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal sealed class DiscoveryCandidate : IDiscoveryCandidate
    {
        public DiscoveryCandidate(IBrokerReference broker,
            string machineName,
            IApplicationReference application,
            IActionReference action,
            IMessageReference input,
            IMessageReference output,
            bool isStream,
            TimeSpan timeout,
            IEnumerable<int> instances)
        {
            Broker = broker;
            MachineName = machineName;
            Application = application;
            Action = action;
            InputMessage = input;
            OutputMessage = output;
            IsStream = isStream;
            ActionTimeout = timeout;
            // Copying to an array evaluates the caller's sequence once, so later reads of
            // Instances and the check below see the same values. A null sequence makes ToArray
            // throw.
            Instances = instances.ToArray();
            // Any non-zero entry counts as online. {0, 0} or an empty list gives false; {0, 7}
            // gives true.
            HasOnlineInstances = Instances.Any(x => x != 0);
        }
        
        public IBrokerReference Broker { get; private set; }
        
        public string MachineName { get; private set; }
        
        public IApplicationReference Application { get; private set; }
        
        public IActionReference Action { get; private set; }
        
        public IMessageReference InputMessage { get; private set; }
        
        public IMessageReference OutputMessage { get; private set; }
        
        public bool IsStream { get; private set; }
        
        public TimeSpan ActionTimeout { get; private set; }
        
        public IEnumerable<int> Instances { get; private set; }
        
        public bool HasOnlineInstances { get; private set; }
    }
}
