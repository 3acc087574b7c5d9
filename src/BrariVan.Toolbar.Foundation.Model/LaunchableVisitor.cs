/*
 * Public ILaunchableVisitor that maps each app kind to one of nine caller-supplied functions and
 * keeps the last function's return value in Result. LaunchableExtensions builds one per dispatch,
 * hands it to the app's Accept, and reads Result after Accept returns. The web, .NET, Java, exe
 * and desktop-shell overloads are explicit interface implementations, so they can only be called
 * through an ILaunchableVisitor reference. The Electron, magneto, magneto bundle and packaged Java
 * overloads are public and can also be called on the class directly.
 */
using System;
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

namespace BrariVan.Toolbar.Foundation.Model
{
	public sealed class LaunchableVisitor<T> : ILaunchableVisitor
	{
		private readonly Func<IWebApp, T> _webAppVisitorFunc;
		private readonly Func<IDotNetApp, T> _dotNetAppVisitorFunc;
		private readonly Func<IJavaApp, T> _javaAppVisitorFunc;
		private readonly Func<IExeApp, T> _exeAppVisitorFunc;
		private readonly Func<IDesktopShellApp, T> _desktopShellAppVisitorFunc;
		private readonly Func<IMagnetoApp, T> _magnetoAppVisitorFunc;
		private readonly Func<IMagnetoBundleApp, T> _magnetoBundleAppVisitorFunc;
		private readonly Func<IPackagedJavaApp, T> _packagedJavaAppVisitorFunc;
		private readonly Func<IElectronApp, T> _electronAppVisitorFunc;

		/// <summary>
		/// Handlers are stored without null checks; a null one fails with NullReferenceException
		/// only when an app of that kind is visited.
		/// </summary>
		public LaunchableVisitor(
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
			_webAppVisitorFunc = webAppVisitorFunc;
			_dotNetAppVisitorFunc = dotNetAppVisitorFunc;
			_javaAppVisitorFunc = javaAppVisitorFunc;
			_exeAppVisitorFunc = exeAppVisitorFunc;
			_desktopShellAppVisitorFunc = desktopShellAppVisitorFunc;
			_magnetoAppVisitorFunc = magnetoAppVisitorFunc;
			_magnetoBundleAppVisitorFunc = magnetoBundleAppVisitorFunc;
			_packagedJavaAppVisitorFunc = packagedJavaAppVisitorFunc;
			_electronAppVisitorFunc = electronAppVisitorFunc;
		}

		/// <summary>
		/// Stays default(T) until a Visit runs; each later Visit overwrites the value, so only the
		/// latest one is kept.
		/// </summary>
		public T Result { get; private set; }

		/// <summary>
		/// Explicit implementation: callers holding the concrete LaunchableVisitor type cannot call
		/// this overload without casting to ILaunchableVisitor.
		/// </summary>
		void ILaunchableVisitor.Visit(IWebApp webApp)
		{
			Result = _webAppVisitorFunc.Invoke(webApp);
		}

		void ILaunchableVisitor.Visit(IDotNetApp dotNetApp)
		{
			Result = _dotNetAppVisitorFunc.Invoke(dotNetApp);
		}

		/// <summary>
		/// Public overload: it can be called directly on the class, and it also implements the
		/// interface member implicitly.
		/// </summary>
		public void Visit(IElectronApp electronApp)
		{
			Result = _electronAppVisitorFunc.Invoke(electronApp);
		}

		void ILaunchableVisitor.Visit(IJavaApp javaApp)
		{
			Result = _javaAppVisitorFunc.Invoke(javaApp);
		}

		void ILaunchableVisitor.Visit(IExeApp exeApp)
		{
			Result = _exeAppVisitorFunc.Invoke(exeApp);
		}

		void ILaunchableVisitor.Visit(IDesktopShellApp desktopShellApp)
		{
			Result = _desktopShellAppVisitorFunc.Invoke(desktopShellApp);
		}

		public void Visit(IMagnetoApp magnetoApp)
		{
			Result = _magnetoAppVisitorFunc.Invoke(magnetoApp);
		}

		public void Visit(IMagnetoBundleApp magnetoBundleApp)
		{
			Result = _magnetoBundleAppVisitorFunc.Invoke(magnetoBundleApp);
		}

		public void Visit(IPackagedJavaApp packagedJavaApp)
		{
			Result = _packagedJavaAppVisitorFunc.Invoke(packagedJavaApp);
		}
	}
}
