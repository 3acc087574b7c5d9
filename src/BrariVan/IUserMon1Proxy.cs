#pragma warning disable 0169, 1591

namespace BrariVan
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public interface IUserMon1Proxy
    {
        Int32 InstanceId
        {
            get;
        }
        Task<VoidMessage1> PrepareToShutdown1();
        Task<VoidMessage1> PrepareToShutdown1(TimeSpan timeout);
        Task<VoidMessage1> PrepareToShutdown1(CancellationToken cancellationToken);
        Task<Boolean> CanInvokePrepareToShutdown1();
    }
}

#pragma warning restore 0169, 1591
