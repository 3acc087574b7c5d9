/*
 * Writes a per-user Windows registry entry that makes the environment's URI scheme start the
 * toolbar executable with the clicked URI as its UriAction argument. Registration is skipped when
 * this process was itself started by a URI. Otherwise it happens when forced, when running from
 * the recorded install location, or when no handler key exists yet.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.WinRegistry;
using System;
using System.IO;

namespace BrariVan.Toolbar.UI.Services.UriHandling
{
	internal class UriHandlerRegistrationService : IUriHandlerRegistrationService
	{
		private static readonly ILog Log = LogManager.GetLogger<UriHandlerRegistrationService>();

		private readonly IWinRegistryService _winRegistryService;
		private readonly IToolbarContext _toolbarContext;
		private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
		private readonly ICommandLineArguments _commandLineArguments;

		private const string UriHandlerRegistrationRegistryPath = @"Software\Classes";
		private const string UseOriginalUrlEncodingPropertyName = "UseOriginalUrlEncoding";

		public UriHandlerRegistrationService(IWinRegistryService winRegistryService, IToolbarContext toolbarContext, IToolbarDirectoriesProvider toolbarDirectoriesProvider,
			ICommandLineArguments commandLineArguments)
		{
			_winRegistryService = winRegistryService;
			_toolbarContext = toolbarContext;
			_toolbarDirectoriesProvider = toolbarDirectoriesProvider;
			_commandLineArguments = commandLineArguments;
		}

		public void RegisterUriHandler()
		{
			if (!string.IsNullOrEmpty(_commandLineArguments.UriAction))
			{
				Log.DebugFormat("Skipping registration of uri handler because Toolbar is started by uri handler.");
				return;
			}

			if (!ShouldRegisterUriHandler())
			{
				Log.DebugFormat("Skipping registration of uri handler because it is already registered, or Toolbar is started not from the default installation directory");
				return;
			}

			var uriSchemaName = _toolbarContext.Location.Environment.UriSchemaName;
			Log.Info("Registering uri handler " + uriSchemaName);

			var exePath = Path.Combine(_toolbarDirectoriesProvider.DefaultExecutionDirectory, _toolbarDirectoriesProvider.ExecutableFileName);

			// The shell replaces %1 with the clicked URI, and the quotes keep it as a single
			// argument. Location, DisableIWA and DisableUpdate are copied from the current process
			// so that URI launches start with the same settings.
			var args = "\"/UriAction=%1\" " + "/Location=" + _commandLineArguments.Location;
			if (_commandLineArguments.DisableIWA)
			{
				args += " /DisableIWA";
			}
			if (_commandLineArguments.DisableUpdate)
			{
				args += " /DisableUpdate";
			}

			var command = "\"" + exePath + "\" " + args;

			Log.InfoFormat("Registering handler for uri scheme '{0}' with command '{1}'", uriSchemaName, command);

			// register  uri handler
			var uriSchemaRegKey = _winRegistryService.OpenUserRegistryKey(UriHandlerRegistrationRegistryPath, writable: true)
				.CreateSubKey(uriSchemaName);

			uriSchemaRegKey.SetValue("", "URL: Autobahn Protocol");
			// An empty URL Protocol value is what marks the key as a URI scheme handler for
			// Windows.
			uriSchemaRegKey.SetValue("URL Protocol", "");
			uriSchemaRegKey.SetValue(UseOriginalUrlEncodingPropertyName, 1);

			// The default value of shell\open\command is the command line that runs for each link.
			var regKey = uriSchemaRegKey
				.CreateSubKey("shell")
				.CreateSubKey("open")
				.CreateSubKey("command");

			regKey.SetValue("", command);


			Log.InfoFormat("Scheme '{0}' with command '{1}' successfully registered", uriSchemaName, command);
		}

		private bool ShouldRegisterUriHandler()
		{
			// The forced case returns before any registry read, so it also overwrites an existing
			// handler.
			if (_commandLineArguments.ForceRegisterUriHandler)
			{
				Log.DebugFormat("ForceRegisterUriHandler was specified.");
				return true;
			}

			try
			{
				// check uninstall registry key
				var subKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + _toolbarContext.Location.Environment.RegistryFolderName;

				var key = _winRegistryService.OpenUserRegistryKey(subKey, writable: false);

				if (key == null)
				{
					Log.DebugFormat("Registry key `{0}` was not found.", subKey);
					// Without an uninstall entry, a handler is written only when none exists yet,
					// so an existing registration is left alone.
					return !IsUriHandlerRegistered();
				}

				// Quotes around the stored install path are trimmed before the case-insensitive
				// comparison.
				var installLocation = key.GetValue("InstallLocation").Trim('"');

				if (string.Equals(_toolbarDirectoriesProvider.InstallationDirectory, installLocation, StringComparison.InvariantCultureIgnoreCase))
				{
					Log.DebugFormat("Toolbar is running from it's installation directory");
					// Running from the installed location always re-registers, which refreshes the
					// command even when a handler is already present.
					return true;
				}

				return !IsUriHandlerRegistered();
			}
			catch (Exception e)
			{
				Log.WarnFormat("Exception during checking installation registry key", e);
				// Any registry error makes this check return false, so registration is skipped
				// rather than attempted.
				return false;
			}
		}

		private bool IsUriHandlerRegistered()
		{
			var subKey = @"Software\Classes\" + _toolbarContext.Location.Environment.UriSchemaName;

			// Only the existence of the key is checked; its command is not compared with the one
			// that would be written.
			var isUriHandlerRegistered = _winRegistryService.OpenUserRegistryKey(subKey, writable: false) != null;

			return isUriHandlerRegistered;
		}
	}
}
