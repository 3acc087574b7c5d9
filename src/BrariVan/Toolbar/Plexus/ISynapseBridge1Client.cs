using System;  
using System.CodeDom.Compiler;  
using System.Threading.Tasks;  
using BrariVan.Synapse.Client;
using BrariVan.Synapse;
  
namespace BrariVan.Toolbar.Plexus  
{  
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[BrariVan.Synapse.Client.Application("BrariVan.Toolbar.Plexus.SynapseBridge.1")]
	[BrariVan.Synapse.Client.Implementation(typeof(BrariVan.Toolbar.Plexus.SynapseBridge1Client))]
    public interface ISynapseBridge1Client : ISynapseClient, IDisposable
    {  
        global::DB.IMarketColor1Proxy MarketColor1 { get; }
        BrariVan.IToolbar1Proxy Toolbar1 { get; }
        BrariVan.Synapse.IHost1Proxy Host1 { get; }
        
        Task<global::DB.IMarketColor1Proxy[]> DiscoverOnlineMarketColor1Instances();
        Task<BrariVan.IToolbar1Proxy[]> DiscoverOnlineToolbar1Instances();
        Task<BrariVan.Synapse.IHost1Proxy[]> DiscoverOnlineHost1Instances();

        global::DB.IMarketColor1Proxy CreateMarketColor1Proxy(int instanceId);
        BrariVan.IToolbar1Proxy CreateToolbar1Proxy(int instanceId);
        BrariVan.Synapse.IHost1Proxy CreateHost1Proxy(int instanceId);
    }  
}  
