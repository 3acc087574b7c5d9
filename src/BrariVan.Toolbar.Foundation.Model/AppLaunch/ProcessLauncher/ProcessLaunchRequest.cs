/*
 * Holds a process launch request as read-only values set once by the constructor.
 * AppProcessLauncher reads a null StandardInput as no input redirection and a null
 * StandardOutputAction as neither output nor error redirected. Null EnvironmentVariables leave the
 * inherited environment unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher
{
	/// <summary>
	/// Everything needed to start a process, as a package gives it to the process launcher.
	/// </summary>
	internal sealed class ProcessLaunchRequest : IProcessLaunchRequest
	{
		/// <summary>
		/// Arguments are positional, and standardInput comes before workingDirectory. Both are
		/// strings, so swapping them still compiles.
		/// </summary>
		public ProcessLaunchRequest(string fileName, string arguments, IEnumerable<KeyValuePair<string, string>> environmentVariables,
			string standardInput, string workingDirectory, bool runUnderToolbarJobObject,
			Action<StreamReader, StreamReader> standardOutputAction, bool createNoWindow)
		{
			FileName = fileName;
			Arguments = arguments;
			EnvironmentVariables = environmentVariables;
			StandardInput = standardInput;
			WorkingDirectory = workingDirectory;
			RunUnderToolbarJobObject = runUnderToolbarJobObject;
			StandardOutputAction = standardOutputAction;
			CreateNoWindow = createNoWindow;
		}

		public string FileName { get; }
		public string Arguments { get; }
		public string WorkingDirectory { get; }
		public string StandardInput { get; }
		public bool RunUnderToolbarJobObject { get; }
		public Action<StreamReader, StreamReader> StandardOutputAction { get; }
		public bool CreateNoWindow { get; }
		public IEnumerable<KeyValuePair<string, string>> EnvironmentVariables { get; }
	}
}
