using System;  
using System.CodeDom.Compiler;  
using System.Threading;  
using System.Threading.Tasks;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
  
namespace BrariVan.Synapse  
{  
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]  
    public enum EventType1
    {  
	AppConnected = 1,
	AppDisconnected = 2,
    }  
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]  
    public interface IHost1Proxy  
    {  
        int InstanceId { get; }
		IObservable<EventMessage1> GetEventStream1();
		IObservable<EventMessage1> GetEventStream1(TimeSpan timeout);
		IObservable<EventMessage1> GetEventStream1(CancellationToken cancellationToken);
		Task<bool> CanInvokeGetEventStream1();
    }  
}  
