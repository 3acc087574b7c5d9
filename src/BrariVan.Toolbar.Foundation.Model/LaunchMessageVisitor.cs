/*
 * Adapts ten caller-supplied functions into an ILaunchMessageVisitor so that the kind of a launch
 * message selects which function runs. The constructor stores one function per message kind. Each
 * Visit overload invokes the function for its parameter type and writes the return value into
 * Result. LaunchMessageExtensions creates a fresh instance for each dispatch, calls the message's
 * Accept with it, and reads Result straight afterwards. Result is the only mutable state; every
 * Visit call overwrites it, so an instance reused across several messages keeps only the latest
 * value.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;

namespace BrariVan.Toolbar.Foundation.Model
{
	internal sealed class LaunchMessageVisitor<T> : ILaunchMessageVisitor
	{
		private readonly Func<IWebAppLaunchMessage, T> _webAppVisitorFunc;
		private readonly Func<IDotNetAppLaunchMessage, T> _dotNetAppVisitorFunc;
		private readonly Func<IJavaAppLaunchMessage, T> _javaAppVisitorFunc;
		private readonly Func<IExeAppLaunchMessage, T> _exeAppVisitorFunc;
		private readonly Func<IDesktopShellAppLaunchMessage, T> _desktopShellAppVisitorFunc;
		/// <summary>
		/// Holds the handler for IMagnetoWebAppLaunchMessage, despite its field name; the Visit
		/// overload for that interface invokes it.
		/// </summary>
		private readonly Func<Applications.Contracts.AppLaunch.Magneto.Web.IMagnetoWebAppLaunchMessage, T>
			_desktopShellWebAppVisitorFunc;
		private readonly Func<IMagnetoAppLaunchMessage, T> _magnetoAppVisitorFunc;
		private readonly Func<IMagnetoBundleAppLaunchMessage, T> _magnetoBundleAppVisitorFunc;
		/// <summary>
		/// Holds the handler for IPackagedJavaAppLaunchMessage; it is assigned from
		/// packageJavaAppAppVisitorFunc and invoked by the last Visit overload.
		/// </summary>
		private readonly Func<IPackagedJavaAppLaunchMessage, T> _packageJavaAppAppVisitorFunc;
        private readonly Func<IElectronAppLaunchMessage, T> _electronAppVisitorFunc;

		/// <summary>
		/// Handlers are stored as given, with no null checks; a null handler only fails, with
		/// NullReferenceException from Invoke, when a message of its kind is visited.
		/// </summary>
		public LaunchMessageVisitor(
			Func<IWebAppLaunchMessage, T> webAppVisitorFunc,
			Func<IDotNetAppLaunchMessage, T> dotNetAppVisitorFunc,
			Func<IJavaAppLaunchMessage, T> javaAppVisitorFunc,
			Func<IExeAppLaunchMessage, T> exeAppVisitorFunc,
			Func<IDesktopShellAppLaunchMessage, T> desktopShellAppVisitorFunc,
			Func<Applications.Contracts.AppLaunch.Magneto.Web.IMagnetoWebAppLaunchMessage, T> desktopShellWebAppVisitorFunc,
			Func<IMagnetoAppLaunchMessage, T> magnetoAppVisitorFunc,
			Func<IMagnetoBundleAppLaunchMessage, T> magnetoBundleAppVisitorFunc,
			Func<IPackagedJavaAppLaunchMessage, T> packageJavaAppAppVisitorFunc,
            Func<IElectronAppLaunchMessage, T> electronAppVisitorFunc)
		{
			_webAppVisitorFunc = webAppVisitorFunc;
			_dotNetAppVisitorFunc = dotNetAppVisitorFunc;
			_javaAppVisitorFunc = javaAppVisitorFunc;
			_exeAppVisitorFunc = exeAppVisitorFunc;
			_desktopShellAppVisitorFunc = desktopShellAppVisitorFunc;
			_desktopShellWebAppVisitorFunc = desktopShellWebAppVisitorFunc;
			_magnetoAppVisitorFunc = magnetoAppVisitorFunc;
			_magnetoBundleAppVisitorFunc = magnetoBundleAppVisitorFunc;
            _packageJavaAppAppVisitorFunc = packageJavaAppAppVisitorFunc;
			_electronAppVisitorFunc = electronAppVisitorFunc;
		}

		/// <summary>
		/// Holds default(T) until a Visit overload runs; the private setter means only the Visit
		/// methods change it.
		/// </summary>
		public T Result { get; private set; }

		/// <summary>
		/// The Visit overloads are public implicit interface implementations. The compiler picks an
		/// overload from the static type of the argument at the call site, so the message's Accept
		/// has to pass itself typed as its own interface.
		/// </summary>
		public void Visit(IDotNetAppLaunchMessage dotNetAppLaunchMessage)
		{
			Result = _dotNetAppVisitorFunc.Invoke(dotNetAppLaunchMessage);
		}

		public void Visit(IElectronAppLaunchMessage electronAppLaunchMessage)
		{
			Result = _electronAppVisitorFunc.Invoke(electronAppLaunchMessage);
		}

		public void Visit(IWebAppLaunchMessage webAppLaunchMessage)
		{
			Result = _webAppVisitorFunc.Invoke(webAppLaunchMessage);
		}

		public void Visit(IJavaAppLaunchMessage javaAppLaunchMessage)
		{
			Result = _javaAppVisitorFunc.Invoke(javaAppLaunchMessage);
		}

		public void Visit(IExeAppLaunchMessage exeAppLaunchMessage)
		{
			Result = _exeAppVisitorFunc.Invoke(exeAppLaunchMessage);
		}

		public void Visit(IDesktopShellAppLaunchMessage desktopShellAppLaunchMessage)
		{
			Result = _desktopShellAppVisitorFunc.Invoke(desktopShellAppLaunchMessage);
		}

		/// <summary>
		/// Routes magneto web launch messages to _desktopShellWebAppVisitorFunc, matching the
		/// parameter order used by LaunchMessageExtensions.
		/// </summary>
		public void Visit(Applications.Contracts.AppLaunch.Magneto.Web.IMagnetoWebAppLaunchMessage magnetoWebAppLaunchMessage)
		{
			Result = _desktopShellWebAppVisitorFunc.Invoke(magnetoWebAppLaunchMessage);
		}

		public void Visit(IMagnetoAppLaunchMessage magnetoAppLaunchMessage)
		{
			Result = _magnetoAppVisitorFunc.Invoke(magnetoAppLaunchMessage);
		}

		public void Visit(IMagnetoBundleAppLaunchMessage magnetoBundleAppLaunchMessage)
		{
			Result = _magnetoBundleAppVisitorFunc.Invoke(magnetoBundleAppLaunchMessage);
		}

		public void Visit(IPackagedJavaAppLaunchMessage packagedJavaAppLaunchMessage)
		{
			// Uses _packageJavaAppAppVisitorFunc, the handler for packaged Java messages.
			Result = _packageJavaAppAppVisitorFunc.Invoke(packagedJavaAppLaunchMessage);
		}
	}
}
