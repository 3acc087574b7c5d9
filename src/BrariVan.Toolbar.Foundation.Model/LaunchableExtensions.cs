/*
 * Applies the same double dispatch to ILaunchable apps instead of launch messages, using nine
 * handlers, one per app kind, and a LaunchableVisitor built fresh for each call. Each Dispatch
 * form passes the visitor to the app's Accept and then returns or awaits the visitor's Result. The
 * async forms store the handler's Task as Result and await it after Accept returns.
 * ShouldRestartOnSessionTimeout stands apart: it checks the app's type directly and never builds a
 * visitor.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model
{
	public static class LaunchableExtensions
	{
		/// <summary>
		/// Returns whatever the handler for the app's kind produced during Accept; if Accept calls
		/// no Visit method, the result is default(T).
		/// </summary>
		public static T Dispatch<T>(
			this ILaunchable launchable,
			Func<IWebApp, T> webAppVisitorFunc,
			Func<IDotNetApp, T> dotNetAppVisitorFunc,
			Func<IJavaApp, T> javaAppVisitorFunc,
			Func<IExeApp, T> exeAppVisitorFunc,
			Func<IDesktopShellApp, T> desktopShellAppVisitorFunc,
			Func<IMagnetoApp, T> magnetoAppVisitorFunc,
			Func<IMagnetoBundleApp, T> magnetoBundleAppVisitorFunc,
			Func<IPackagedJavaApp, T> packagedJavaAppVisitorFunc,
			Func<IElectronApp, T> electronAppVisitorFunc)
		{
			var launchableVisitor = new LaunchableVisitor<T>(
				webAppVisitorFunc,
				dotNetAppVisitorFunc,
				javaAppVisitorFunc,
				exeAppVisitorFunc,
				desktopShellAppVisitorFunc,
				magnetoAppVisitorFunc,
				magnetoBundleAppVisitorFunc,
				packagedJavaAppVisitorFunc,
				electronAppVisitorFunc);

			// Result is written only during Accept, so this order must be kept.
			launchable.Accept(launchableVisitor);
			return launchableVisitor.Result;
		}

		/// <summary>
		/// The parameter packagedJavaApp is the packaged Java handler, even though it lacks the
		/// VisitorFunc suffix the others carry. A handler that throws before returning its task
		/// throws out of Accept, and the exception ends up in the returned faulted task.
		/// </summary>
		public static async Task<T> DispatchAsync<T>(
			this ILaunchable launchable,
			Func<IWebApp, Task<T>> webAppVisitorFunc,
			Func<IDotNetApp, Task<T>> dotNetAppVisitorFunc,
			Func<IJavaApp, Task<T>> javaAppVisitorFunc,
			Func<IExeApp, Task<T>> exeAppVisitorFunc,
			Func<IDesktopShellApp, Task<T>> desktopShellAppVisitorFunc,
			Func<IMagnetoApp, Task<T>> magnetoAppVisitorFunc,
			Func<IMagnetoBundleApp, Task<T>> magnetoBundleAppVisitorFunc,
			Func<IPackagedJavaApp, Task<T>> packagedJavaApp,
            Func<IElectronApp, Task<T>> electronAppVisitorFunc)
		{
			var launchableVisitor = new LaunchableVisitor<Task<T>>(
				webAppVisitorFunc,
				dotNetAppVisitorFunc,
				javaAppVisitorFunc,
				exeAppVisitorFunc,
				desktopShellAppVisitorFunc,
				magnetoAppVisitorFunc,
				magnetoBundleAppVisitorFunc,
				packagedJavaApp,
				electronAppVisitorFunc);

			launchable.Accept(launchableVisitor);
			// ConfigureAwait(false) lets the code after the await resume without returning to the
			// caller's synchronization context.
			return await launchableVisitor.Result.ConfigureAwait(false);
		}

		/// <summary>
		/// Value-less form: completes when the chosen handler's Task completes, and passes on that
		/// task's exception.
		/// </summary>
		public static async Task DispatchAsync(
			this ILaunchable launchable,
			Func<IWebApp, Task> webAppVisitorFunc,
			Func<IDotNetApp, Task> dotNetAppVisitorFunc,
			Func<IJavaApp, Task> javaAppVisitorFunc,
			Func<IExeApp, Task> exeAppVisitorFunc,
			Func<IDesktopShellApp, Task> desktopShellAppVisitorFunc,
			Func<IMagnetoApp, Task> magnetoAppVisitorFunc,
			Func<IMagnetoBundleApp, Task> magnetoBundleAppVisitorFunc,
			Func<IPackagedJavaApp, Task> packagedJavaApp,
            Func<IElectronApp, Task> electronAppVisitorFunc)
		{
			var launchableVisitor = new LaunchableVisitor<Task>(
				webAppVisitorFunc,
				dotNetAppVisitorFunc,
				javaAppVisitorFunc,
				exeAppVisitorFunc,
				desktopShellAppVisitorFunc,
				magnetoAppVisitorFunc,
				magnetoBundleAppVisitorFunc,
				packagedJavaApp,
				electronAppVisitorFunc);

			launchable.Accept(launchableVisitor);
			// If no Visit method ran, Result is null and awaiting it throws
			// NullReferenceException.
			await launchableVisitor.Result.ConfigureAwait(false);
		}

		/// <summary>
		/// Only web apps whose strategy is RestartApp qualify. Every other app kind, and a web
		/// app with null details, returns false.
		/// </summary>
		public static bool ShouldRestartOnSessionTimeout(this ILaunchable launchable)
		{
			// The type pattern avoids building a visitor just to test a single kind. The
			// null-conditional access gives a null enum value when details are missing, and that
			// never equals RestartApp.
			return launchable is IWebApp webApp &&
				   webApp.WebAppDetails?.ExpiredSsoCookieStrategy == ExpiredSsoCookieStrategy.RestartApp;
		}
	}
}
