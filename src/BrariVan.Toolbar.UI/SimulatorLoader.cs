/*
 * Registers a plugin module: it loads a fixed-name assembly from the entry assembly's execution
 * directory and adds a named module type from it to the Autofac builder.
 */
using System;
using System.IO;
using System.Reflection;
using Autofac;
using Autofac.Core;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.UI
{
    public static class SimulatorLoader
    {
        public static void LoadSimulators(ContainerBuilder builder, Assembly entryAssembly)
        {
            var assembly = LoadAssembly(entryAssembly);
            var simulatorRegistration = assembly.GetType("BrariVan.Toolbar.Simulator.Plugin.Registration");
            // The type needs a parameterless constructor and must implement IModule; a missing
            // type makes CreateInstance throw.
            builder.RegisterModule((IModule) Activator.CreateInstance(simulatorRegistration));
        }

        private static Assembly LoadAssembly(Assembly entryAssembly)
        {
            var entryAssemblyProvider = new EntryAssemblyProvider(entryAssembly);
            var path = new PathService(entryAssemblyProvider).GetExecutionDirectoryPath();
            var dbSimulatorLocation = Path.Combine(path, "BrariVan.Toolbar.Simulator.Plugin.dll");
            // A missing file throws, which fails the container build and therefore startup.
            if (!File.Exists(dbSimulatorLocation))
            {
                throw new Exception("Could not locate simulators at " + dbSimulatorLocation);
            }
            return Assembly.LoadFrom(dbSimulatorLocation);
        }
    }
}
