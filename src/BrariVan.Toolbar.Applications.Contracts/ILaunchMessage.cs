/*
 * Describes one app launch request: its parameters, environment, identity, location and progress
 * reporting, plus flags that skip tracking, reporting, the terms check, the splash screen or
 * waiting for the UI. Through IVisitable, each message is tied to ILaunchMessageVisitor, whose ten
 * Visit overloads (one per message kind) let handlers branch on the concrete kind without casts.
 * Most members are read-only. StartupToken, LocationName, LocationUrl, SkipSplashScreen and
 * AdditionalLaunchProgress can be set, so a launch step can adjust them after the message is
 * created.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Applications.Contracts
{
	public interface ILaunchMessage :
		IVisitable<ILaunchMessageVisitor>
	{
		IDictionary<string, string> Parameters { get; }

		IDictionary<string, string> EnvironmentVariables { get; }

		string StartupToken { get; set; }

		string Title { get; }

		string Name { get; }

		string AppKey { get; }

		string AppInstanceId { get; }

		string InteropAppInstanceId { get; }

		string AppVersion { get; }

		int AppId { get; }

		bool IsSingleWindow { get; }

		string LogDirectory { get; }

		string LocationName { get; set; }

		/// <summary>
		/// Get-only here, while LocationUrl can be set.
		/// </summary>
		string OriginalLocationUrl { get; }

		string LocationUrl { get; set; }

		ProgressType ProgressType { get; }

		bool SkipAppTracking { get; }

		bool SkipMisReporting { get; }

		bool SkipTermsCheck { get; }

		bool SkipSplashScreen { get; set; }

		string DirectLinkAppParams { get; }

		LaunchReferrer Referer { get; }

		string RefererAppKey { get; }

		ILaunchable Launchable { get; }

		IPerformanceMonitor PerformanceMonitor { get; }

		bool CanRunWithoutWebSso { get; }

		string EntitlementDomainName { get; }

		IProgress<IProgressStatus> AdditionalLaunchProgress { get; set; }

		bool SkipWaitingForUI { get; }

		bool SkipAddingToolbarCommandLineArguments { get; }

		bool LaunchInPreparedArea { get; }

		bool NeedsActivation { get; }

		string BackwardCompatibleRefererAppKey { get; }
	}

	/// <summary>
	/// Adding a message kind means adding an overload here, which every implementation of this
	/// visitor must then provide.
	/// </summary>
	public interface ILaunchMessageVisitor
	{
		void Visit(IWebAppLaunchMessage webAppLaunchMessage);

		void Visit(IDotNetAppLaunchMessage dotNetAppLaunchMessage);

		void Visit(IElectronAppLaunchMessage electronAppLaunchMessage);

		void Visit(IJavaAppLaunchMessage javaAppLaunchMessage);

		void Visit(IExeAppLaunchMessage exeAppLaunchMessage);

		void Visit(IDesktopShellAppLaunchMessage desktopShellAppLaunchMessage);

		void Visit(IMagnetoWebAppLaunchMessage magnetoWebAppLaunchMessage);

		void Visit(IPackagedJavaAppLaunchMessage packagedJavaAppLaunchMessage);

		void Visit(IMagnetoAppLaunchMessage magnetoAppLaunchMessage);

		void Visit(IMagnetoBundleAppLaunchMessage magnetoBundleAppLaunchMessage);
	}
}
