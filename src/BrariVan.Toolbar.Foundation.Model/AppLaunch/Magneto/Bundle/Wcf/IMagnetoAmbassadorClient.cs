/*
 * Client to a bundle ambassador: it can report whether it is available and launch an entry point
 * from keys and serialized inner state.
 */
using BrariVan.Shell.Contracts.Modularity;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf
{
    public interface IMagnetoAmbassadorClient
    {
        bool IsAvailable();

        Task<UiKey> LaunchEntryPoint(
            UiKey entryPointKey,
            UiKey entryPointInstanceId,
            string serializedInnerState);
    }
}
