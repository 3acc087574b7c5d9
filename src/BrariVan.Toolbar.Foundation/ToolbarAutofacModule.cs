using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Scheduler;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Base module that scans the types of the subclass's own part and registers them by name
    /// suffix, skipping any type marked for manual registration.
    /// </summary>
    public abstract class ToolbarAutofacModule : Autofac.Module
    {
        /// <summary>
        /// Static, so every module instance shares the first resolved registry; it is resolved
        /// lazily on the first activation because it may not exist yet while the container is being
        /// built.
        /// </summary>
        private static IObjectRegistrations _objectRegistrations;
        private static readonly Type ManualRegistrationType = typeof(ManualRegistrationAttribute);
        private static readonly Dictionary<Assembly, Type[]> LoadableTypes = new Dictionary<Assembly, Type[]>();
        private static readonly Dictionary<Assembly, ILookup<string, Type>> TypesByModuleNamespace = new Dictionary<Assembly, ILookup<string, Type>>();
        /// <summary>
        /// Per-module cache so each type is checked by reflection only once across the three scans
        /// below.
        /// </summary>
        private readonly Dictionary<Type, bool> _manualRegistrationCache = new Dictionary<Type, bool>();

        protected override void Load(ContainerBuilder builder)
        {
            var types = OwnTypes(GetType().Assembly, builder);

            // These types are externally owned, so the container never disposes them; every
            // activated instance is reported to the object registry under "Services".
            builder.RegisterTypes(types)
                .OnActivated(a =>
                {
                    if (_objectRegistrations == null)
                    {
                        _objectRegistrations = a.Context.Resolve<IObjectRegistrations>();
                    }

                    _objectRegistrations.Register(a.Instance, "Services");
                })
                .Where(t => t.Name.EndsWith("Service") || t.Name.EndsWith("Provider") || t.Name.EndsWith("Step"))
                .Where(t => !IsManuallyRegistered(t))
                .AsImplementedInterfaces()
                .ExternallyOwned();

            // Caches and factories are singletons, so all consumers share one instance.
            builder.RegisterTypes(types)
                .Where(t => t.Name.EndsWith("Cache") || t.Name.EndsWith("Factory"))
                .Where(t => !IsManuallyRegistered(t))
                .AsImplementedInterfaces()
                .SingleInstance();

            // Jobs get one instance per lifetime scope and are exposed only as IJob, not under
            // their other interfaces.
            builder.RegisterTypes(types)
                .AssignableTo<IJob>()
                .Where(t => !IsManuallyRegistered(t))
                .As<IJob>()
                .InstancePerLifetimeScope();
        }

        /// <summary>
        /// The types of the assembly that belong to this module's part. A module alone in its
        /// assembly (a program's) takes all of them. The library builds many parts into one
        /// assembly: there a type belongs to the module whose namespace is the longest one holding
        /// the type's namespace. Of modules sharing a namespace (092's and 031's foundation
        /// modules), the first loaded into the container takes the types; a module marked for
        /// manual registration registers by hand and leaves its namespace to the module around it.
        /// </summary>
        protected Type[] OwnTypes(Assembly assembly, ContainerBuilder builder)
        {
            var types = GetLoadableTypes(assembly);
            var typesByModuleNamespace = GetTypesByModuleNamespace(assembly, types);
            if (typesByModuleNamespace == null)
            {
                return types;
            }

            var key = typeof(ToolbarAutofacModule).FullName + " scan of " + GetType().Namespace;
            if (!builder.Properties.TryGetValue(key, out var first))
            {
                builder.Properties[key] = first = GetType();
            }

            return !Equals(first, GetType()) ? new Type[0] : typesByModuleNamespace[GetType().Namespace].ToArray();
        }

        /// <summary>
        /// The assembly's types by the module namespace they belong to, the longest one holding
        /// the type's namespace, worked out once per assembly; null where one module namespace
        /// takes them all.
        /// </summary>
        private static ILookup<string, Type> GetTypesByModuleNamespace(Assembly assembly, Type[] types)
        {
            lock (TypesByModuleNamespace)
            {
                if (!TypesByModuleNamespace.TryGetValue(assembly, out var typesByModuleNamespace))
                {
                    var namespaces = types
                        .Where(t => !t.IsAbstract && typeof(ToolbarAutofacModule).IsAssignableFrom(t) && !t.IsDefined(ManualRegistrationType, false))
                        .Select(t => t.Namespace)
                        .Distinct()
                        .ToArray();
                    typesByModuleNamespace = namespaces.Length == 1
                        ? null
                        : types.ToLookup(t => namespaces.Where(n => t.Namespace == n || t.Namespace?.StartsWith(n + ".") == true).OrderByDescending(n => n.Length).FirstOrDefault());
                    TypesByModuleNamespace.Add(assembly, typesByModuleNamespace);
                }

                return typesByModuleNamespace;
            }
        }

        /// <summary>
        /// The types of the assembly that load; where the platform lacks an assembly that some
        /// types build on, those types are left out of the scan. Each assembly is
        /// read once, by one thread at a time: every module of the library scans the same one.
        /// </summary>
        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            lock (LoadableTypes)
            {
                if (!LoadableTypes.TryGetValue(assembly, out var types))
                {
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null && Loads(t)).ToArray();
                    }

                    LoadableTypes.Add(assembly, types);
                }

                return types;
            }
        }

        /// <summary>
        /// A type given back by a partial load can still fail once its fields are laid out.
        /// </summary>
        private static bool Loads(Type type)
        {
            try
            {
                return typeof(object).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// A type counts as manual when it carries the attribute itself (not inherited) or when any
        /// interface it implements carries it.
        /// </summary>
        protected bool IsManuallyRegistered(Type typeToCheck)
        {
            if (!_manualRegistrationCache.ContainsKey(typeToCheck))
            {
                if (typeToCheck.GetCustomAttributes(ManualRegistrationType, false).Any())
                {
                    _manualRegistrationCache.Add(typeToCheck, true);
                }
                else
                {
                    _manualRegistrationCache.Add(typeToCheck, typeToCheck.GetInterfaces().Any(interfaceType => interfaceType.GetCustomAttributes(ManualRegistrationType, true).Any()));
                }
            }

            return _manualRegistrationCache[typeToCheck];
        }
    }
}
