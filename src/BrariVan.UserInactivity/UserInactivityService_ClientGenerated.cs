using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Threading.Tasks;

using BrariVan.Synapse.Client;
namespace BrariVan.UserInactivity
{
    [MessageAttribute("BrariVan.UserInactivity.ProcessId.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
    public class ProcessIdMessage1
    {
        private ProcessIdMessage1()
        {
        }
        [MessageFieldAttribute("Value", 0)]
        public int Value { get; private set; }
        
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
        public class Builder
        {
            private int _value;
            
            public Builder()
            {
            }
            
            public ProcessIdMessage1 Build()
            {
                return new ProcessIdMessage1 { Value = _value };
            }
            
            public Builder SetValue(int value)
            {
                _value = value;
                return this;
            }
        }
    }
}
// VoidMessage1 (BrariVan.Void.1) builds from src/BrariVan/BrariVan.Synapse.BrokerService.Generated.cs

namespace BrariVan.UserInactivity
{
    [MessageAttribute("BrariVan.UserInactivity.Inactivity.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
    public class InactivityMessage1
    {
        private InactivityMessage1()
        {
        }
        [MessageFieldAttribute("Action", 0)]
        public BrariVan.UserInactivity.InactivityAction1 Action { get; private set; }
        
        public static Builder NewBuilder()
        {
            return new Builder();
        }
        
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
        public class Builder
        {
            private BrariVan.UserInactivity.InactivityAction1 _action;
            
            public Builder()
            {
            }
            
            public InactivityMessage1 Build()
            {
                return new InactivityMessage1 { Action = _action };
            }
            
            public Builder SetAction(BrariVan.UserInactivity.InactivityAction1 value)
            {
                _action = value;
                return this;
            }
        }
    }
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
    public sealed class UserInactivityService1ClientConfig : ClientConfig<IUserInactivityService1Client, UserInactivityService1ClientConfig>
    {
        public UserInactivityService1ClientConfig(IUserInactivityService1ActionHost actionHost) : base(actionHost)
        {
        }
        
        internal UserInactivityService1ClientConfig(ClientOptions clientOptions) : base(clientOptions)
        {
        }
    }
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
    public class UserInactivityService1Client : ClientBase, IUserInactivityService1Client
    {
        private readonly BrariVan.Synapse.Client.ISynapseClient _synapseClient;

        public UserInactivityService1Client(BrariVan.Synapse.Client.ISynapseClient client) : base(client)
        {
            _synapseClient = client;
        }
        
        [Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly BrariVan.Synapse.Client assembly to create connections to Synapse")]
        public static IConcreteClientFactory<BrariVan.UserInactivity.IUserInactivityService1Client, BrariVan.UserInactivity.IUserInactivityService1ActionHost> Factory
        {
            get
            {
                return new ConcreteFactory<BrariVan.UserInactivity.IUserInactivityService1Client, BrariVan.UserInactivity.IUserInactivityService1ActionHost>(new ApplicationReference("BrariVan.UserInactivity.UserInactivityService.1"), c => new UserInactivityService1Client(c));
            }
        }
    }
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
    public interface IUserInactivityService1ActionHost
    {
        [ActionAttribute("BrariVan.UserInactivity.ActivateLockedApp.1")]
        Task<VoidMessage1> ActivateLockedApp1(BrariVan.UserInactivity.ProcessIdMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.UserInactivity.GetInactivityStreaming.1")]
        IObservable<BrariVan.UserInactivity.InactivityMessage1> GetInactivityStreaming1(BrariVan.UserInactivity.ProcessIdMessage1 message, IInvocationContext invocationContext);

    }
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
    public enum InactivityAction1
    {
        Lock = 1,
        Unlock = 2,
        ActivationCanceled = 3,
    }
}
