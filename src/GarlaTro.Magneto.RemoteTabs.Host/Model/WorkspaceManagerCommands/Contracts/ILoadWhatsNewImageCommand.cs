/*
 * Contract that loads a What's New image from the given argument object.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    interface ILoadWhatsNewImageCommand
    {
        void Execute(GarlaTro.Magneto.UI.WhatsNew.LoadImageArgs args);
    }
}
