using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime
{
	/// <summary>A java virtual machine (JVM) executor.</summary>
	public interface IJavaRuntime
	{
		/// <summary>Launches a java application in automatic scene.</summary>
		/// <param name="appKey">An unique appllication identifier (for the runtime it identifies just a process); libraries are shared across all instances of the process having the same appId.</param>
		/// <param name="javaPackage">A Java application package which containes dependencies and executables.</param>
		/// <param name="parameters">A set of arguments for the application which could be passed as command line arguments or as requests.</param>
		/// <param name="environmentVariables">A set of environment variables.</param>
		/// <param name="standardInput">Inputs to application's stdin.</param>
		/// <param name="progress">An object to report progress.</param>
		/// <param name="cancellationToken">An object which allows user to cancel launching.</param>
		/// <param name="perfMonitor">An object which allows performance logging.</param>
		/// <param name="additionalParameters">JVM's arguments.</param>
		/// <param name="customParameters">Custom parameters</param>
		/// <returns>A launch task.</returns>
		Task<IProcess> LaunchApp(
			string appKey,
			IJavaPackage javaPackage,
			IEnumerable<KeyValuePair<string, string>> parameters,
			IEnumerable<KeyValuePair<string, string>> environmentVariables,
			string standardInput,
			IProgress<IProgressStatus> progress,
			CancellationToken cancellationToken,
			IPerformanceMonitor perfMonitor,
			string additionalParameters = null,
			string customParameters = null);

		/// <summary>
		/// True for a 64-bit JVM; this tells x64 resources apart from x86 ones when a package is
		/// downloaded for this runtime.
		/// </summary>
		bool IsX64 { get; }
	}
}
