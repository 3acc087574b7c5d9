/*
 * Loads the simulator plugin assembly from the execution directory and registers the Autofac
 * module it contains with the given builder.
 */
using Autofac;
using Autofac.Core;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using System;
using System.IO;
using System.Reflection;

namespace BrariVan.Toolbar.Lite
{
    public static class SimulatorLoader
    {
        public static void LoadSimulators(ContainerBuilder builder, Assembly entryAssembly)
        {
            var assembly = LoadAssembly(entryAssembly);
            // The module type is looked up by its full name and created with its parameterless
            // constructor.
            var type = assembly.GetType("BrariVan.Toolbar.Simulator.Plugin.Registration");
            builder.RegisterModule((IModule)Activator.CreateInstance(type));
        }

        private static Assembly LoadAssembly(Assembly entryAssembly)
        {
            var pathService = new PathService(new EntryAssemblyProvider(entryAssembly));
            var executionDirectoryPath = pathService.GetExecutionDirectoryPath();
            var toolbarSimultatorPluginPath = Path.Combine(executionDirectoryPath, "BrariVan.Toolbar.Simulator.Plugin.dll");
            // Throws before any load attempt when the plugin file is absent, and names the path it
            // checked.
            if (!File.Exists(toolbarSimultatorPluginPath))
            {
                throw new Exception("Could not locate simulators at " + toolbarSimultatorPluginPath);
            }
            // Loads the assembly from that file path.
            return Assembly.LoadFrom(toolbarSimultatorPluginPath);
        }
    }
}
