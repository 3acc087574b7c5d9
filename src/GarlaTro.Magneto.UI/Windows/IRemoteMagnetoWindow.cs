/*
 * Describes a window reached through a native handle contract. Its layout is fetched
 * asynchronously. Attention flashing starts and stops as a pair, and state flags are pushed in.
 * Closing happens in two calls: one returns a before-close warning, the other performs the close.
 */
using BrariVan.Shell.Contracts.Modularity;
using System.AddIn.Contract;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IRemoteMagnetoWindow:INativeHandleContractOwner
    {
        Task<RemoteAreaLayout> GetLayout();
        void StartAttractingAttention();
        void StopAttractingAttention();

        void SetIsSingleComponent(bool isSingle);

        void SetIsTitleOverriden(bool overriden);

        void SetHostAreaId(UiKey hostAreaId);

        OnBeforeCloseWarningDto RaiseOnBeforeClose();

        void RaisePerformClosingAction();

        void SetIsSelected(bool isSelected);
    }
}
