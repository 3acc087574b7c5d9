/*
 * Reports the no-layout flag from command-line arguments; it is true when either the no-layout
 * argument or the hide-from-taskbar argument is set.
 */
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

[ManualRegistration]
internal class NoLayoutFlagProvider : INoLayoutFlagProvider
{
    private readonly ICommandLineArguments _commandLineArguments;

    public NoLayoutFlagProvider(ICommandLineArguments commandLineArguments)
    {
        _commandLineArguments = commandLineArguments;
    }

    public bool NoLayout => _commandLineArguments.NoLayout || _commandLineArguments.HideFromTaskbar;
}
