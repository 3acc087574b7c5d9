using BrariVan;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;

namespace GarlaTro
{
    /// <summary>
    /// This interface is the main entry point for accessing a system based on the GarlaTro.PreferencesService interface.
    /// 
    /// A GarlaTro.PreferencesService.1 application allows to save or load preferences instances for both a specific system version as well as for a specific application or account.
    /// </summary>
    [ImplementationAttribute(typeof(PreferencesService1Client))]
    [ApplicationAttribute("GarlaTro.PreferencesService.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.2.0")]
    public interface IPreferencesService1Client : ISynapseClient, IDisposable
    {
        /// <summary>
        /// Gets the default proxy implementation to communicate with an instance of the Toolbar.1 application
        /// </summary>
        IToolbar1Proxy Toolbar1 { get; }

        /// <summary>
        /// Retrieve all available proxy instances to communicate with all online instances of the Toolbar.1 application
        /// </summary>
        Task<IToolbar1Proxy[]> DiscoverOnlineToolbar1Instances();

        /// <summary>
        /// Retrieve a proxy instance to communicate with the specific Toolbar.1 application identified by the instanceId argument
        /// </summary>
        IToolbar1Proxy CreateToolbar1Proxy(Int32 instanceId);
    }

    /// <summary>
    /// This interface is the main entry point for accessing a system based on the GarlaTro.PreferencesService interface.
    /// 
    /// A GarlaTro.PreferencesService.1 application allows to save or load preferences instances for both a specific system version as well as for a specific application or account.
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.2.0")]
    public class PreferencesService1Client : ClientBase, IPreferencesService1Client
    {
        private readonly ISynapseClient _synapseClient;
		
		/// <param name="client">The underlying synapse client to use for sending and receiving messages over the wire</param>
        public PreferencesService1Client(ISynapseClient client) : base(client)
        {
            _synapseClient = client;
            Toolbar1 = new Toolbar1Proxy(_synapseClient, new ApplicationInstanceReference(_toolbar1ProxyReference, 0));
        }
		
		[Obsolete("Will be removed in the next major version. Please use class ConnectionFactory from assembly " +
		             "BrariVan.Synapse.Client assembly to create connections to Synapse")]
        public static IConcreteClientFactory<IPreferencesService1Client> Factory
        {
            get
            {
                return new ConcreteFactory<IPreferencesService1Client>(new ApplicationReference("GarlaTro.PreferencesService.1"), (ISynapseClient c) => new PreferencesService1Client(c));
			}
		}
		
		
        #region Application facade operation proxies

        /// <summary>
        /// Gets the default proxy implementation to communicate with an instance of the Toolbar.1 application
        /// </summary>
        public IToolbar1Proxy Toolbar1 { get; private set; }
       
        /// <summary>
        /// Retrieve all available proxy instances to communicate with all online instances of the Toolbar.1 application
        /// </summary>
        public Task<IToolbar1Proxy[]> DiscoverOnlineToolbar1Instances()
        {
            return DiscoverOnlineInstances<IToolbar1Proxy>(_toolbar1ProxyReference, x => new Toolbar1Proxy(_synapseClient, x));
        }
        
        /// <summary>
        /// Retrieve a proxy instance to communicate with the specific Toolbar.1 application identified by the instanceId argument
        /// </summary>
        public IToolbar1Proxy CreateToolbar1Proxy(Int32 instanceId)
        {
             return new Toolbar1Proxy(_synapseClient, new ApplicationInstanceReference(new ApplicationReference("BrariVan.Toolbar.1"), instanceId));
        }
        #endregion

        private readonly ApplicationReference _toolbar1ProxyReference = new ApplicationReference("BrariVan.Toolbar.1");
    }
}
