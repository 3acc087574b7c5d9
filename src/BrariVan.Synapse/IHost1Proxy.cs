#pragma warning disable 0169, 1591

namespace BrariVan.Synapse
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public interface IHost1Proxy
    {
        Int32 InstanceId
        {
            get;
        }
        Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message);
        Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message, TimeSpan timeout);
        Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message, CancellationToken cancellationToken);
        Task<Boolean> CanInvokeHandleMultiMachineCall1();
        Task<VoidMessage1> PrepareToShutdown1();
        Task<VoidMessage1> PrepareToShutdown1(TimeSpan timeout);
        Task<VoidMessage1> PrepareToShutdown1(CancellationToken cancellationToken);
        Task<Boolean> CanInvokePrepareToShutdown1();
        Task<VoidMessage1> FlushEvents1();
        Task<VoidMessage1> FlushEvents1(TimeSpan timeout);
        Task<VoidMessage1> FlushEvents1(CancellationToken cancellationToken);
        Task<Boolean> CanInvokeFlushEvents1();
        IObservable<ApplicationMapMessage1> GetApplicationMapStream1();
        IObservable<ApplicationMapMessage1> GetApplicationMapStream1(TimeSpan timeout);
        IObservable<ApplicationMapMessage1> GetApplicationMapStream1(CancellationToken cancellationToken);
        Task<Boolean> CanInvokeGetApplicationMapStream1();
        IObservable<EventMessage1> GetEventStream1();
        IObservable<EventMessage1> GetEventStream1(TimeSpan timeout);
        IObservable<EventMessage1> GetEventStream1(CancellationToken cancellationToken);
        Task<Boolean> CanInvokeGetEventStream1();
    }
}

#pragma warning restore 0169, 1591
