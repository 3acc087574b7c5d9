/*
 * Wraps a started process and its launch message in a running-application object, picking a
 * dedicated type for one app key.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using BrariVan.Toolbar.Applications.Contracts;
	using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
	using BrariVan.Toolbar.Foundation.Model.RunningApplication;
	using BrariVan.Toolbar.Foundation.Processes;

	/// <summary>
	/// Creates instances of <seealso cref="IRunningApplication"/>
	/// </summary>
	internal sealed class OutProcRunningApplicationFactory : IOutProcRunningApplicationFactory
	{
		private readonly IToolbarClientProvider _toolbarClientProvider;

		public OutProcRunningApplicationFactory(IToolbarClientProvider toolbarClientProvider)
		{
			_toolbarClientProvider = toolbarClientProvider;
		}

		public IRunningApplication Create(IProcess process, ILaunchMessage launchMessage)
		{
            // Only the key "Pandora", compared case-sensitively, gets the type that also receives
            // the toolbar client provider; every other app gets the plain out-of-process wrapper,
            // which takes no client provider.
            if (launchMessage.AppKey == "Pandora")
            {
                return new PandoraRunningApplication(process, launchMessage, _toolbarClientProvider);
            }
            return new OutProcRunningApplication(process, launchMessage);
		}
	}
}
