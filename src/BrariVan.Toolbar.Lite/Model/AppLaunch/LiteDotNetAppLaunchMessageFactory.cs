/*
 * Builds launch messages for .NET apps by delegating to the standard factory. Then, for ordinary
 * launches, it parses key=value pairs from the package-arguments string and assigns them by key
 * into the message parameters. The package arguments are read from the provider on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Model.AppLaunch
{
	internal class LiteDotNetAppLaunchMessageFactory : IDotNetAppLaunchMessageFactory
	{
		private static readonly ILog Log = LogManager.GetLogger<LiteDotNetAppLaunchMessageFactory>();
		private readonly IDotNetAppLaunchMessageFactory _baseLaunchMessageFactory;
		private readonly ILiteCommandLineArgumentsProvider _liteCommandLineParametersProvider;
		public LiteDotNetAppLaunchMessageFactory(ILiteCommandLineArgumentsProvider liteCommandLineParametersProvider)
		{
			_liteCommandLineParametersProvider = liteCommandLineParametersProvider;
			// The base factory is constructed here, so the constructor needs only the arguments
			// provider.
			_baseLaunchMessageFactory = new DotNetAppLaunchMessageFactory();
		}

		public IDotNetAppLaunchMessage Create(IDotNetApp dotNetApp, LaunchParameters launchParameters)
		{
			Log.InfoFormat("Creating launch message for {0}", dotNetApp.AppKey);
			var launchMessage = _baseLaunchMessageFactory.Create(dotNetApp, launchParameters);

			// Arguments are added only for .NET-type apps launched normally: no direct link, and
			// adding toolbar arguments not suppressed.
			var isUrlLaunchType = dotNetApp.Type == AppType.DotNet;
			// A non-null DirectLinkParameters marks a direct-link launch, which skips the merge.
			var isLaunchingForNormalAppLaunch = launchParameters.DirectLinkParameters == null;
			if (isUrlLaunchType && isLaunchingForNormalAppLaunch && launchParameters.SkipAddingToolbarCommandLineArguments == false)
			{
				Log.InfoFormat("Adding NGLite parameters to launch message for {0}", dotNetApp.AppKey);
				var parameters = ParseParameters(_liteCommandLineParametersProvider.LiteCommandLineArguments.PackageArguments);
				// ToDictionary throws ArgumentException when a key repeats, for example "a=1 a=2".
				// In that case Create fails instead of assigning any parameter.
				var dictionary = parameters.ToDictionary(x => x.Key, x => x.Value);
				foreach (var parameter in dictionary)
				{
					launchMessage.Parameters[parameter.Key] = parameter.Value;
				}
			}
			
			return launchMessage;
		}

		/// <summary>
		/// Splits on spaces, then splits each token on '='. A pair is kept only if both the key and
		/// the quote-trimmed value are non-empty. Example: `mode="fast" debug x=1=2` yields
		/// mode→fast and x→1; debug is dropped, and so is the text after the second '='. A quoted
		/// value with spaces such as `a="b c"` yields only a→b. Null input yields nothing.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, string>> ParseParameters(string parametersString)
		{
			return (parametersString ?? "")
				.Trim()
				.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(argument => new { argument, keyValue = argument.Split('=') })
				.Select(e => new { e, key = e.keyValue.Length > 0 ? e.keyValue[0] : null })
				.Select(e => new { e, value = e.e.keyValue.Length > 1 ? e.e.keyValue[1].Trim('"') : null })
				.Where(e => !string.IsNullOrEmpty(e.e.key) && !string.IsNullOrEmpty(e.value))
				.Select(e => new KeyValuePair<string, string>(e.e.key, e.value));
		}
	}
}
