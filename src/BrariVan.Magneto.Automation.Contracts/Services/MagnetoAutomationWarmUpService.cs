/*
 * Starts automation only when the settings enable it. On a thread pool task it installs or updates
 * the automation package, then launches the automation server executable from the install
 * directory unless the toolbar is an NgLite instance, and finally loads the plugin assembly from
 * that directory and starts its entry point. One cancellation token, cancelled on toolbar
 * shutdown, covers both the scheduled run and the package install. A failed plugin start kills any
 * server already started; after a successful start, a shutdown handler stops the entry point and
 * kills the server. The plugin receives a user id only in NgLite instances.
 */
using Autofac;
using Common.Logging;
using BrariVan.Magneto.Automation.Contracts.Models;
using BrariVan.Magneto.Automation.Contracts.Plugin;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.JobObject;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Download;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.FeatureBranchService;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Magneto.Automation.Contracts.Services
{
	public class MagnetoAutomationWarmUpService : IMagnetoAutomationWarmUpService
	{
		private readonly MagnetoAutomationSettings _settings;
		/// <summary>
		/// Passed unchanged to the plugin entry point's Initialize.
		/// </summary>
		private readonly IComponentContext _container;
		private readonly IPackageManager _packageManager;
		private readonly ICommandLineArguments _commandLineArguments;
		/// <summary>
		/// Used for the package location and logging, whereas InitializeAutomation works with the
		/// context passed to it.
		/// </summary>
		private readonly IToolbarContext _toolbarContext;
		private readonly IToolbarVersionProvider _toolbarVersionProvider;
		private readonly IFeatureBranchService _featureBranchService;

		private static readonly ILog Log = LogManager.GetLogger(typeof(MagnetoAutomationWarmUpService));

		public MagnetoAutomationWarmUpService(IComponentContext container,
			IPackageManager packageManager,
			ICommandLineArguments commandLineArguments,
			MagnetoAutomationSettings settings,
			IToolbarContext toolbarContext,
			IToolbarVersionProvider toolbarVersionProvider,
			IFeatureBranchService featureBranchService)
		{
			_container = container;
			_packageManager = packageManager;
			_commandLineArguments = commandLineArguments;
			_settings = settings;
			_toolbarContext = toolbarContext;
			_toolbarVersionProvider = toolbarVersionProvider;
			_featureBranchService = featureBranchService;
		}

		public Task InitializeAutomation(IToolbarContext toolbarContext)
		{
			// Null settings and a false Enabled flag both return at once without scheduling
			// anything.
			if (_settings?.Enabled != true)
			{
				return TaskHelper.CompletedTask;
			}

			var cancellationTokenSource = new CancellationTokenSource();
			// Cancelling on shutdown stops a scheduled run or a package install that is still in
			// progress.
			toolbarContext.ToolbarShutdown += _ => cancellationTokenSource.Cancel();

			// Exceptions from the whole sequence go to TaskHelper.LogAndIgnoreExceptions together
			// with this class's Log and a failure message.
			return TaskHelper.LogAndIgnoreExceptions(TaskHelper.ScheduleOnThreadPool(async () => 
			{
				string automationAppDir = (await InstallAutomationPackage(cancellationTokenSource)).InstallationDirectory;

				IProcess magnetoAutomationServer = null;

				// NgLite instances skip the server process, so magnetoAutomationServer stays null
				// and only the plugin starts; a server that fails to start ends the run before the
				// plugin is loaded.
				if (!toolbarContext.IsNgLiteInstance)
				{
					magnetoAutomationServer = StartMagnetoAutomationServer(automationAppDir, _settings.ServerPort);
					if (magnetoAutomationServer == null)
					{
						return;
					}
				}

				// In NgLite instances the plugin gets the user name from after the first
				// authentication; in all other instances it gets null.
				string userId = toolbarContext.IsNgLiteInstance ? toolbarContext.UserNameAfterFirstAuthentication : null;
				var automationEntryPoint = StartMagnetoAutomationPlugin(automationAppDir, userId, _container);
				if (automationEntryPoint == null)
				{
					// The shutdown handler is registered only later, so nothing else would stop a
					// server that was already started; it is killed here instead.
					magnetoAutomationServer?.Kill();
					return;
				}

				// Registered only after both parts have started; on shutdown it stops the entry
				// point first and then kills the server, if there is one.
				toolbarContext.ToolbarShutdown += _ =>
				{
					automationEntryPoint?.Stop();
					magnetoAutomationServer?.Kill();
				};
			}, cancellationTokenSource.Token), Log, "Failed to run Magneto automation");
		}

		private async Task<IPackage> InstallAutomationPackage(CancellationTokenSource cancellationTokenSource)
		{
			string version = GetVersion();
			string location = GetLocation();

			Log.Info($"Installing automation package. \r\n" +
				$"	/Location={_toolbarContext.Location}. \r\n" +
				$"	/SpecificVersion={_commandLineArguments.SpecificVersion ?? "<not specified>"}, \r\n" +
				$"	/UseLocalMagnetoAutomation={_commandLineArguments.UseLocalMagnetoAutomation}, \r\n" +
				$"	Toolbar location: {location}. \r\n" +
				$"	Computed package location: {location}, computed package version: {version}");

			// The package id, the computed location and the computed version identify what
			// InstallOrUpdatePackage installs, and the shutdown token can cancel that install.
			var magnetoAutomationPackageInfo = new OnlinePackageInfo(
				"TBNG-MAGNETO-AUTOMATION",
				location,
				version,
				true);
			var package = await _packageManager.InstallOrUpdatePackage(magnetoAutomationPackageInfo,
				NoOpLaunchProgress.Instance,
				cancellationTokenSource.Token);

			Log.Info($"Successfully installed {magnetoAutomationPackageInfo}");
			return package;
		}

		private string GetVersion()
		{
			// Local mode takes precedence even when a specific version is also supplied.
			if (_commandLineArguments.UseLocalMagnetoAutomation)
			{
				return "1.0.0";
			}

			if (!string.IsNullOrEmpty(_commandLineArguments.SpecificVersion))
			{
				return _commandLineArguments.SpecificVersion;
			}

			if (_toolbarVersionProvider.AssemblyVersion.Revision == 0)
			{
				return "active";
			}

			string version = _toolbarVersionProvider.AssemblyVersion.ToString();

			if (!string.IsNullOrEmpty(_featureBranchService.CurrentFeatureBranch))
			{
				version = version + "." + _featureBranchService.CurrentFeatureBranch.ToUpper();
			}

			return version;
		}

		/// <summary>
		/// Local mode gives "LOCAL"; otherwise only a toolbar package location named exactly "EXT"
		/// gives "EXT", and every other value falls back to "INT".
		/// </summary>
		private string GetLocation()
		{
			if (_commandLineArguments.UseLocalMagnetoAutomation)
			{
				return "LOCAL";
			}

			return _toolbarContext.Location.ToolbarPackageLocationName == "EXT" ? "EXT" : "INT";
		}

		/// <summary>
		/// Launches the server executable from the install directory with no window and without
		/// shell execute. When a port is set it is the only argument, so port 9000 gives the
		/// argument "9000". Any exception is logged and becomes null, which makes
		/// InitializeAutomation stop the run.
		/// </summary>
		private static IProcess StartMagnetoAutomationServer(string automationAppDir, int? port)
		{
			try
			{
				string automationServerPath = Path.Combine(automationAppDir, "BrariVan.Magneto.Automation.exe");
				var processStarter = new ProcessStarter();
				var startInfo = new ProcessStartInfo(automationServerPath)
				{
					CreateNoWindow = true,
					UseShellExecute = false,
				};

				if (port != null)
				{
					startInfo.Arguments = port.ToString();
				}
				
				processStarter.Start(startInfo, true);
				return processStarter.Process;
			}
			catch (Exception ex)
			{
				Log.Warn("Unable to initialize Magneto Automation", ex);
				return null;
			}
		}

        /// <summary>
        /// Loads the plugin DLL from the ToolbarPlugin subfolder, takes the first type assignable
        /// to IAutomationEntryPoint and creates it through its parameterless constructor. It calls
        /// Initialize with the container and then Start with the user id. It returns null when no
        /// such type exists or when anything throws.
        /// </summary>
        private static IAutomationEntryPoint StartMagnetoAutomationPlugin(string automationAppDir, string userId, IComponentContext container)
        {
			try
			{
				string toolbarPluginPath = Path.Combine(automationAppDir, "ToolbarPlugin", "BrariVan.Magneto.Automation.Toolbar.Plugin.dll");
				var automationToolbarPluginType = Assembly.LoadFrom(toolbarPluginPath).GetTypes()
					.FirstOrDefault(t => typeof(IAutomationEntryPoint).IsAssignableFrom(t));

				if (automationToolbarPluginType == null)
				{
					Log.Warn("No automation entry point is found");
					return null;
				}

				var entryPoint = Activator.CreateInstance(automationToolbarPluginType) as IAutomationEntryPoint;
				// Initialize runs before Start, so the entry point has the container before it
				// starts.
				entryPoint?.Initialize(container);
				entryPoint?.Start(userId);
                
				return entryPoint;
			}
			catch (Exception ex)
            {
				Log.Warn("Unable to initialize Magneto Automation Plugin", ex);
				// GetTypes throws ReflectionTypeLoadException when some types cannot load; each
				// loader exception is logged separately because the outer exception alone does not
				// show which type failed.
				if (ex is ReflectionTypeLoadException reftypEx)
				{
					foreach (var loaderException in reftypEx.LoaderExceptions)
					{
						Log.Warn("Loader exception", loaderException);
					}
				}
				return null;
			}
		}
	}
}
