/*
 * Turns an ILaunchMessage into a value by double dispatch instead of type checks. Each method
 * wraps the caller's ten handlers, one per message kind, in a fresh LaunchMessageVisitor, passes
 * it to the message's Accept, and then reads the visitor's Result. The message's Accept picks
 * which Visit overload runs, and that overload runs the matching handler and stores its return
 * value. The async forms reuse the same visitor with a Task as its result type, so the handler's
 * Task is created inside Accept and awaited only after Accept returns.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using System;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model
{
	public static class LaunchMessageExtensions
	{
		/// <summary>
		/// Synchronous form: the handler chosen for the message's kind runs inside Accept and its
		/// return value is handed straight back. If Accept calls no Visit overload, Result keeps
		/// default(T) and that value is returned.
		/// </summary>
		public static T Dispatch<T>(
			this ILaunchMessage launchMessage,
			Func<IWebAppLaunchMessage, T> webAppVisitorFunc,
			Func<IDotNetAppLaunchMessage, T> dotNetAppVisitorFunc,
			Func<IJavaAppLaunchMessage, T> javaAppVisitorFunc,
			Func<IExeAppLaunchMessage, T> exeAppVisitorFunc,
			Func<IDesktopShellAppLaunchMessage, T> desktopShellAppVisitorFunc,
			Func<Applications.Contracts.AppLaunch.Magneto.Web.IMagnetoWebAppLaunchMessage, T> desktopShellWebAppVisitorFunc,
			Func<IMagnetoAppLaunchMessage, T> magnetoAppVisitorFunc,
			Func<IMagnetoBundleAppLaunchMessage, T> magnetoBundleAppVisitorFunc,
			Func<IPackagedJavaAppLaunchMessage, T> packagedJavaAppVisitorFunc,
            Func<IElectronAppLaunchMessage, T> electronAppVisitorFunc)
		{
			// Arguments go to the visitor constructor in the same positional order as this
			// method's parameters; desktopShellWebAppVisitorFunc is the handler used for
			// IMagnetoWebAppLaunchMessage.
			var launchMessageVisitor = new LaunchMessageVisitor<T>(
				webAppVisitorFunc,
				dotNetAppVisitorFunc,
				javaAppVisitorFunc,
				exeAppVisitorFunc,
				desktopShellAppVisitorFunc,
				desktopShellWebAppVisitorFunc,
				magnetoAppVisitorFunc,
				magnetoBundleAppVisitorFunc,
				packagedJavaAppVisitorFunc,
                electronAppVisitorFunc);

			// Accept must run before Result is read, because Result is only written by the Visit
			// overload it calls.
			launchMessage.Accept(launchMessageVisitor);
			return launchMessageVisitor.Result;
		}
		/// <summary>
		/// The visitor's result type is Task&lt;T&gt;, so the chosen handler starts its work during
		/// Accept and the returned task is awaited here. A handler that throws before returning its
		/// task throws out of Accept, and the async method turns that into a faulted Task&lt;T&gt;
		/// for the caller.
		/// </summary>
		public static async Task<T> DispatchAsync<T>(
			this ILaunchMessage launchMessage,
			Func<IWebAppLaunchMessage, Task<T>> webAppVisitorFunc,
			Func<IDotNetAppLaunchMessage, Task<T>> dotNetAppVisitorFunc,
			Func<IJavaAppLaunchMessage, Task<T>> javaAppVisitorFunc,
			Func<IExeAppLaunchMessage, Task<T>> exeAppVisitorFunc,
			Func<IDesktopShellAppLaunchMessage, Task<T>> desktopShellAppVisitorFunc,
			Func<Applications.Contracts.AppLaunch.Magneto.Web.IMagnetoWebAppLaunchMessage, Task<T>> desktopShellWebAppVisitorFunc,
			Func<IMagnetoAppLaunchMessage, Task<T>> magnetoAppVisitorFunc,
			Func<IMagnetoBundleAppLaunchMessage, Task<T>> magnetoBundleAppVisitorFunc,
			Func<IPackagedJavaAppLaunchMessage, Task<T>> packagedJavaAppVisitorFunc,
            Func<IElectronAppLaunchMessage, Task<T>> electronAppVisitorFunc)
		{
			var launchMessageVisitor = new LaunchMessageVisitor<Task<T>>(webAppVisitorFunc,
				dotNetAppVisitorFunc,
				javaAppVisitorFunc,
				exeAppVisitorFunc,
				desktopShellAppVisitorFunc,
				desktopShellWebAppVisitorFunc,
				magnetoAppVisitorFunc,
				magnetoBundleAppVisitorFunc,
				packagedJavaAppVisitorFunc,
                electronAppVisitorFunc);

			launchMessage.Accept(launchMessageVisitor);
			// ConfigureAwait(false) lets the code after the await resume without returning to the
			// caller's synchronization context.
			return await launchMessageVisitor.Result.ConfigureAwait(false);
		}
		/// <summary>
		/// Same flow for handlers that return a plain Task with no value; the method completes when
		/// the chosen handler's task completes and carries that task's exception, if any, to the
		/// caller.
		/// </summary>
		public static async Task DispatchAsync(
			this ILaunchMessage launchMessage,
			Func<IWebAppLaunchMessage, Task> webAppVisitorFunc,
			Func<IDotNetAppLaunchMessage, Task> dotNetAppVisitorFunc,
			Func<IJavaAppLaunchMessage, Task> javaAppVisitorFunc,
			Func<IExeAppLaunchMessage, Task> exeAppVisitorFunc,
			Func<IDesktopShellAppLaunchMessage, Task> desktopShellAppVisitorFunc,
			Func<Applications.Contracts.AppLaunch.Magneto.Web.IMagnetoWebAppLaunchMessage, Task> desktopShellWebAppVisitorFunc,
			Func<IMagnetoAppLaunchMessage, Task> magnetoAppVisitorFunc,
			Func<IMagnetoBundleAppLaunchMessage, Task> magnetoBundleAppVisitorFunc,
			Func<IPackagedJavaAppLaunchMessage, Task> packagedJavaAppVisitorFunc,
            Func<IElectronAppLaunchMessage, Task> electronAppVisitorFunc)
		{
			var launchMessageVisitor = new LaunchMessageVisitor<Task>(webAppVisitorFunc,
				dotNetAppVisitorFunc,
				javaAppVisitorFunc,
				exeAppVisitorFunc,
				desktopShellAppVisitorFunc,
				desktopShellWebAppVisitorFunc,
				magnetoAppVisitorFunc,
				magnetoBundleAppVisitorFunc,
				packagedJavaAppVisitorFunc,
                electronAppVisitorFunc);

			// Result holds the handler's Task once Accept returns; if no Visit overload ran, it is
			// null and awaiting it throws NullReferenceException.
			launchMessage.Accept(launchMessageVisitor);
			await launchMessageVisitor.Result.ConfigureAwait(false);
		}
	}
}
