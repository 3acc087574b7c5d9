namespace GarlaTro.Magneto {
    using BrariVan;
    using BrariVan.Synapse.Client;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using GarlaTro.Magneto.MissionControl;

    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
    public interface IMissionControl1ActionHost {
        [Action("GarlaTro.Magneto.MissionControl.LoadLayout.1")]
        Task<VoidMessage1> LoadLayout1(MissionControlComponentLayoutItemCollectiionMessage1 message, IInvocationContext invocationContext);
        [Action("GarlaTro.Magneto.MissionControl.GetLayout.1")]
        Task<MissionControlComponentLayoutItemCollectiionMessage1> GetLayout1(VoidMessage1 message, IInvocationContext invocationContext);
        [Action("GarlaTro.Magneto.MissionControl.BringToFront.1")]
        Task<BooleanMessage1> BringToFront1(UiKeyMessage1 message, IInvocationContext invocationContext);
        [Action("BrariVan.Toolbar.PrepareToShutdown.1")]
        Task<VoidMessage1> PrepareToShutdown1(VoidMessage1 message, IInvocationContext invocationContext);
    }
}
