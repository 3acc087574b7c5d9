#pragma warning disable 0169, 1591

namespace BrariVan
{
    using System;
    using System.Threading.Tasks;
    using BrariVan.Synapse;
    using BrariVan.Synapse.Client;
    using BrariVan.Toolbar;
    using DB;

    [Synapse.Client.ApplicationAttribute("BrariVan.Toolbar.1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [ImplementationAttribute(typeof(Toolbar1Client))]
    public interface IToolbar1Client : ISynapseClient, IDisposable
    {
        ISampleDotNetApplication1Proxy SampleDotNetApplication1
        {
            get;
        }
        ISampleJavaApplication1Proxy SampleJavaApplication1
        {
            get;
        }
        IUserMon1Proxy UserMon1
        {
            get;
        }
        IHost1Proxy Host1
        {
            get;
        }
        IAces1Proxy Aces1
        {
            get;
        }
        ISynapseStudioService1Proxy SynapseStudioService1
        {
            get;
        }
        IMeteor1Proxy Meteor1
        {
            get;
        }
        IChatInteropService1Proxy ChatInteropService1
        {
            get;
        }
        ITradeGate1Proxy TradeGate1
        {
            get;
        }
        Task<ISampleDotNetApplication1Proxy[]> DiscoverOnlineSampleDotNetApplication1Instances();
        Task<ISampleJavaApplication1Proxy[]> DiscoverOnlineSampleJavaApplication1Instances();
        Task<IUserMon1Proxy[]> DiscoverOnlineUserMon1Instances();
        Task<IHost1Proxy[]> DiscoverOnlineHost1Instances();
        Task<IAces1Proxy[]> DiscoverOnlineAces1Instances();
        Task<ISynapseStudioService1Proxy[]> DiscoverOnlineSynapseStudioService1Instances();
        Task<IMeteor1Proxy[]> DiscoverOnlineMeteor1Instances();
        Task<IChatInteropService1Proxy[]> DiscoverOnlineChatInteropService1Instances();
        Task<ITradeGate1Proxy[]> DiscoverOnlineTradeGate1Instances();
        ISampleDotNetApplication1Proxy CreateSampleDotNetApplication1Proxy(int instanceId);
        ISampleJavaApplication1Proxy CreateSampleJavaApplication1Proxy(int instanceId);
        IUserMon1Proxy CreateUserMon1Proxy(int instanceId);
        IHost1Proxy CreateHost1Proxy(int instanceId);
        IAces1Proxy CreateAces1Proxy(int instanceId);
        ISynapseStudioService1Proxy CreateSynapseStudioService1Proxy(int instanceId);
        IMeteor1Proxy CreateMeteor1Proxy(int instanceId);
        IChatInteropService1Proxy CreateChatInteropService1Proxy(int instanceId);
        ITradeGate1Proxy CreateTradeGate1Proxy(int instanceId);
    }
}

#pragma warning restore 0169, 1591
