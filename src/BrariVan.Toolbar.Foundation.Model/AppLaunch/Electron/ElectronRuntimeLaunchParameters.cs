/*
 * Immutable bundle of what the Electron runtime needs to start an app's process: the command line,
 * working directory, text for standard input, whether to run under the toolbar job object, extra
 * environment variables and a callback receiving the output and error readers.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public sealed class ElectronRuntimeLaunchParameters
    {

        public ElectronRuntimeLaunchParameters(string arguments,
            string workingDirectory = null,
            string standardInput = null,
            bool runUnderToolbarJobObject = false,
            IEnumerable<KeyValuePair<string, string>> environmentVariables = null,
            Action<StreamReader, StreamReader> standardOutputAction = null
        )
        {
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
            StandardInput = standardInput;
            RunUnderToolbarJobObject = runUnderToolbarJobObject;
            // A null set becomes an empty dictionary, so readers can enumerate it without a null
            // check, while the other optional values stay null.
            EnvironmentVariables = environmentVariables ?? new Dictionary<string, string>();
            StandardOutputAction = standardOutputAction;
        }

        public string Arguments { get; }
        public string WorkingDirectory { get; }
        public string StandardInput { get; }
        public bool RunUnderToolbarJobObject { get; }
        public IEnumerable<KeyValuePair<string, string>> EnvironmentVariables { get; }
        public Action<StreamReader, StreamReader> StandardOutputAction { get; }
    }
}
