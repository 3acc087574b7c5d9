using System;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Receives notifications as the child count changes between one and many.
    /// </summary>
    internal interface IComponentCountObserver : IDisposable
    {
        /// <summary>
        /// Only a single component is getting added in SDI
        /// </summary>
        // complete change notification will be issued based on this and version that
        Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent);

        // will be issued when more than a single child is added
        Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components);
    }
}
