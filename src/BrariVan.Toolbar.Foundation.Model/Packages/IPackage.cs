/*
 * Describes an installed package by its app key, location name, version and install directory. It
 * can start a process from the package, report whether it is installed, and uninstall itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.Packages;

public interface IPackage
{
    string AppKey { get; }
    string LocationName { get; }
    string Version { get; }
    string InstallationDirectory { get; }
    /// <summary>
    /// Only entryPoint is required; every other option defaults to null or false, and the started
    /// process comes back as an IProcess.
    /// </summary>
    Task<IProcess> StartAsync(string entryPoint, string parameters = null, string workingDir = null,
        IEnumerable<KeyValuePair<string, string>> environmentVariables = null, string standardInput = null,
        bool runUnderToolbarJobObject = false, 
        Action<StreamReader, StreamReader> standardOutputAction = null, bool createNoWindow = false);
    bool IsInstalled();
    void Uninstall();
}
