/*
 * Describes a process to start: its file, arguments, working directory, text for standard input,
 * job-object and no-window flags, and extra environment variables. It also carries a callback that
 * receives two StreamReader instances.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher
{
	public interface IProcessLaunchRequest
	{
		string FileName { get; }
		string Arguments { get; }
		string WorkingDirectory { get; }
		string StandardInput { get; }
		bool RunUnderToolbarJobObject { get; }
		Action<StreamReader, StreamReader> StandardOutputAction { get; }
		bool CreateNoWindow { get; }
		IEnumerable<KeyValuePair<string, string>> EnvironmentVariables { get; }
	}
}
