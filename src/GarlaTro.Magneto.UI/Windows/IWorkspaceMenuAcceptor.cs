/*
 * Receives a LayoutMenuDto describing the workspace menu to apply.
 */
using System.Windows;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
    public interface IWorkspaceMenuAcceptor
    {
        void AcceptWorkspaceMenu(LayoutMenuDto layoutMenuDto);
    }
}
