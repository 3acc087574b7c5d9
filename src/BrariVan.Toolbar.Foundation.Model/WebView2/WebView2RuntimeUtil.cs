/*
 * Detects the WebView2 runtime and configures WebView2 controls with browser arguments. When the
 * detected runtime is missing or older than DefaultRuntimeVersion, it installs a fixed-version
 * runtime package. The check is serialized by a semaphore. A successful install stores the
 * runtime's folder in the WEBVIEW2_BROWSER_EXECUTABLE_FOLDER process variable, which
 * InitializeWebView reads when it builds a control's creation properties.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.WebBrowsers.Common;
using Microsoft.Web.WebView2.Core;

namespace BrariVan.Toolbar.Foundation.Model.WebView2
{
	public static class WebView2RuntimeUtil
	{
		/// <summary>
		/// Serves both as the minimum acceptable installed version and as the version of the
		/// package installed when that minimum is not met.
		/// </summary>
		private const string DefaultRuntimeVersion = "138.0.3351.83";

		private static readonly ILog Log = LogManager.GetLogger(typeof(WebView2RuntimeUtil));

		/// <summary>
		/// Has one permit, so concurrent checks run one at a time.
		/// </summary>
		private static readonly SemaphoreSlim _checkRuntimeLock = new SemaphoreSlim(1, 1);

		public static bool IsVersionCompatible(string version, string minVersion)
		{
			Version v, mv;
			
			// If either string fails to parse, the result is false. The comparison uses
			// System.Version, so "138.0" ranks below "138.0.3351.83" because an absent build
			// number ranks lower, while an equal version passes.
			return System.Version.TryParse(version, out v) && System.Version.TryParse(minVersion, out mv) && (v >= mv);
		}

		public static async Task CheckWebView2RuntimeInstalled(IPackageManager packageManager)
		{
			// Serialize WebView2 runtime accquire to avoid parallel usage.
			await _checkRuntimeLock.WaitAsync().ConfigureAwait(false);
			try
			{
				string version = SafeGetRuntimeVersion();
				// A version that fails to parse or is older is treated like a missing runtime and
				// triggers the packaged install.
				if (string.IsNullOrEmpty(version) || !IsVersionCompatible(version, DefaultRuntimeVersion))
				{
					Log.Info("WebView2 Runtime not detected (empty version string). Attempting packaged installation.");
					version = await EnsureWebView2RuntimeInstalled(packageManager).ConfigureAwait(false);
				}
				else
				{
					Log.InfoFormat("WebView2 Runtime detected. Version: {0}", version);
				}
			}
			finally
			{
				// Released in finally, so a failed install does not leave later checks waiting
				// forever.
				_checkRuntimeLock.Release();
			}
		}

		public static async Task InitializeWebView(Microsoft.Web.WebView2.Wpf.WebView2 webView, WebBrowserHostSettings webBrowserHostSettings = null)
		{
			string executableFolder = System.Environment.GetEnvironmentVariable("WEBVIEW2_BROWSER_EXECUTABLE_FOLDER");
			// An unset variable becomes an empty folder string for the creation properties.
			if (executableFolder == null)
			{
				executableFolder = "";
			}

			Log.Info("WebView2 browserExecutableFolder = " + executableFolder);
			
			var cwvCreationProperties = new Microsoft.Web.WebView2.Wpf.CoreWebView2CreationProperties()
			{
				BrowserExecutableFolder = executableFolder,
				AdditionalBrowserArguments = ""
			};
			
			webView.CreationProperties = cwvCreationProperties;

			string additionalBrowserArguments = "--allow-insecure-localhost --enable-npapi --autoplay-policy=no-user-gesture-required --plugin-policy=allow --disable-gpu-compositing";
			
			// Without settings, only the fixed arguments and the forwarded command-line switches
			// are used: no debugging port, proxy bypass list or proxy mode is added.
			if (webBrowserHostSettings != null)
			{
				// A port of 0 means no remote debugging port is added.
				if (webBrowserHostSettings.AutomationPort != 0)
				{
					additionalBrowserArguments += $" --remote-debugging-port={webBrowserHostSettings.AutomationPort}";
				}

				if (webBrowserHostSettings.DisableIWA)
				{
					additionalBrowserArguments += " --auth-server-whitelist=_";
				}

				// Add proxy bypass list to exclude local and localhost addresses from proxy
				var bypassList = "<-loopback>,<local>,*.localhost,localhost,127.0.0.1,[:1]";
				additionalBrowserArguments += $" --proxy-bypass-list=\"{bypassList}\"";

				// The proxy type adds at most one proxy flag; the System type and unknown types
				// add none.
				switch (webBrowserHostSettings.ProxySettings.Type)
				{
					case ProxySettingsType.System:
						Log.Info("WebView2 system proxy settings will be used as proxy configured with ProxySettingsType.System.");
						break;
					case ProxySettingsType.None:
						// This will cause the broadcast to switch to zero proxy mode which ignores
						// both PAC and WinHTTP and uses no proxy server.
						additionalBrowserArguments += " --no-proxy-server";
						Log.Info("WebView2 proxy configured --no-proxy-server as proxy configured with ProxySettingsType.None");
						break;
					case ProxySettingsType.Manual:
						// Authority gives the host and port, leaving out the port when it is the
						// scheme's default. A missing address or missing details falls back to
						// --no-proxy-server.
						string url = webBrowserHostSettings.ProxySettings.Details?.Address?.Authority;
						if (!string.IsNullOrEmpty(url))
						{
							additionalBrowserArguments += " --proxy-server=" + url;
							Log.Info("WebView2 proxy server set to: " + url);
						}
						else
						{
							additionalBrowserArguments += " --no-proxy-server";
							Log.Warn("WebView2 proxy configured --no-proxy-server as proxyAddress is not set");
						}
						break;
					default:
						Log.Warn($"WebView2 system proxy settings will be used as proxy configured with unknown ProxySettingsType: {webBrowserHostSettings.ProxySettings.Type}.");
						break;
				}
			}
			// Every process argument starting with -- is appended after the settings-derived
			// flags, so a switch repeated on the command line comes after the earlier one in the
			// string.
			foreach (var arg in System.Environment.GetCommandLineArgs())
			{
				if (arg.StartsWith("--"))
				{
					additionalBrowserArguments += " " + arg;
				}
			}

			Log.Info("AdditionalBrowserArguments:" + additionalBrowserArguments);
			// The initializer overrides the constructor's false single sign-on flag and its null
			// argument string; the language and target version stay null.
			var webView2EnvironmentOptions = new CoreWebView2EnvironmentOptions(null, null, null, false, null)
			{
				AllowSingleSignOnUsingOSPrimaryAccount = true,
				AdditionalBrowserArguments = additionalBrowserArguments
			};
			
			CoreWebView2Environment cwvenv = await CoreWebView2Environment.CreateAsync(
				null, null, webView2EnvironmentOptions
			);
			
			await webView.EnsureCoreWebView2Async(cwvenv);
		}

		public static string SafeGetRuntimeVersion()
		{
			try
			{
				// Every exception type is caught here, not only the one for a missing runtime.
				return CoreWebView2Environment.GetAvailableBrowserVersionString();
			}
			catch (Exception)
			{
				// WebView2 runtime not installed, return null
				Log.Debug("Unable to get WebView2 runtime");
				return null;
			}
		}

		private static async Task<string> EnsureWebView2RuntimeInstalled(IPackageManager packageManager)
		{
			try
			{
				// Use fixed version WebView2 runtime package
				string runtimeVersion = DefaultRuntimeVersion;
				// The version gets an architecture suffix, so a 64-bit OS installs
				// DefaultRuntimeVersion plus ".x64". The folder name below uses the same suffixed
				// string.
				runtimeVersion += Environment.Is64BitOperatingSystem ? ".x64" : ".x86";

				const string region = "GLOBAL";


				var package = new OnlinePackageInfo("WebView2Runtime", region, runtimeVersion, false, null);
				Log.InfoFormat("Installing WebView2 runtime package: {0}", package);

				// No progress is reported and the install cannot be cancelled.
				IPackage installedPackage = await packageManager.InstallOrUpdatePackage(package, NoOpLaunchProgress.Instance, CancellationToken.None).ConfigureAwait(false);

				if (installedPackage != null && installedPackage.IsInstalled())
				{
					string extractedDir = Path.Combine(installedPackage.InstallationDirectory, "Microsoft.WebView2.FixedVersionRuntime." + runtimeVersion);
					// The variable is set for this process only. It points at the folder extracted
					// inside the package's installation directory.
					Environment.SetEnvironmentVariable("WEBVIEW2_BROWSER_EXECUTABLE_FOLDER", extractedDir);
					Log.Info("WebView2 runtime package installed successfully. dir=" + extractedDir);
				}
				else
				{
					Log.Warn("WebView2 runtime package installation returned without installed state.");
				}

				// The suffixed version is returned whether or not the package reports itself
				// installed; only an exception yields an empty string.
				return runtimeVersion;
			}
			catch (Exception ex)
			{
				Log.Warn("Failed to install packaged WebView2 runtime", ex);
				return string.Empty;
			}
		}
	}
}
