/*
 * Command contracts for listing What's New items and marking them read, each taking a single
 * argument object.
 */
using GarlaTro.Magneto.UI.WhatsNew;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    public interface IGetWhatsNewListCommand
    {
        void Execute(GetListArgs args);
    }

    public interface IMarkWhatsNewAsReadCommand
    {
        void Execute(MarkAsReadArgs args);
    }
}
