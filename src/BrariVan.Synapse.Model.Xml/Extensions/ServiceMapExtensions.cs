/*
 * Converts a service map in both directions between the aggregation model (IServiceMap and its
 * entries) and the XML serialization classes under ServiceMap. The two public extension methods
 * pass their argument to a private ConvertServiceMap overload, and C# overload resolution on the
 * parameter type picks the direction. Each direction then walks map, entries and imported action
 * entries through matching ConvertEntry and ConvertActionEntry overloads, and
 * ServiceMapNameHelper.Convert turns the individual application and action references. When
 * reading XML, failures are rewrapped with the names of the action and application involved. The
 * application type is mapped by matching enum member names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Xml.Helpers;
using BrariVan.Synapse.Model.Xml.Serialization;
using BrariVan.Synapse.Model.Xml.ServiceMap;

namespace BrariVan.Synapse.Model.Xml.Extensions
{
    public static class ServiceMapExtensions
    {
        /// <summary>
        /// Builds the XML form of the model map, converting every entry at once.
        /// </summary>
        public static ServiceMap.ServiceMap ConvertToDto(this IServiceMap serviceMap)
        {
            return ConvertServiceMap(serviceMap);
        }

        /// <summary>
        /// Builds the model map from deserialized XML; see ConvertServiceMap for when the entries
        /// are actually converted.
        /// </summary>
        public static IServiceMap ConvertToModel(this ServiceMap.ServiceMap serviceMap)
        {
            return ConvertServiceMap(serviceMap);
        }

        /// <summary>
        /// Assumes Item and Items are non-null. The entries are converted lazily.
        /// </summary>
        private static IServiceMap ConvertServiceMap(ServiceMap.ServiceMap map)
        {
            return new Aggregation.ServiceMap(map.Item.Items.Select(ConvertEntry));
        }

        private static ServiceMap.ServiceMap ConvertServiceMap(IServiceMap map)
        {
            // ToArray runs every entry conversion inside this call, so any exception from
            // ConvertEntry or the name helper is raised here, not later.
            return new ServiceMap.ServiceMap()
                       {
                           Item = new ServiceMapEntries()
                                      {
                                          Items = map.Entries.Select(ConvertEntry).ToArray()
                                      }
                       };
        }

        /// <summary>
        /// Each failing action reference is rethrown with the action and owning application named,
        /// so bad input can be located.
        /// </summary>
        private static IServiceMapEntry ConvertEntry(ServiceMapEntriesServiceMapEntry entry)
        {
            // A null ExportedActions array becomes an empty list instead of an error.
            var exportedActions = new List<IActionReference>();

            if (entry.ExportedActions != null)
            {
                foreach (var action in entry.ExportedActions)
                {
                    try
                    {
                        exportedActions.Add(ServiceMapNameHelper.Convert(action));
                    }
                    catch (Exception ex)
                    {
                        // Names are written as FullName, a dot and Version, so "Shop.Orders" at
                        // version "2" appears as "Shop.Orders.2".
                        var actionName = action.FullName + "." + action.Version;
                        var appName = entry.ApplicationReference.FullName + "." + entry.ApplicationReference.Version;
                        // The original exception is kept as the inner exception, so the underlying
                        // cause is not lost.
                        throw new InvalidOperationException("Error while converting exported action " + actionName + " for applicaiton " + appName, ex);
                    }
                }
            }

            var importedActions = new List<IServiceActionEntry>();

            // A null ImportedActions array also becomes an empty list.
            if (entry.ImportedActions != null)
            {
                foreach (var actionEntry in entry.ImportedActions)
                {
                    try
                    {
                        importedActions.Add(ConvertActionEntry(actionEntry));
                    }
                    catch (Exception ex)
                    {
                        // Only the source application is known here; ConvertActionEntry already
                        // names the failing action in the inner exception.
                        var actionName = actionEntry.ApplicationReference.FullName + "." + actionEntry.ApplicationReference.Version;
                        var appName = entry.ApplicationReference.FullName + "." + entry.ApplicationReference.Version;
                        throw new InvalidOperationException("Error while converting imported action from " + actionName + " for applicaiton " + appName, ex);
                    }
                }
            }

            // A missing type attribute defaults to DesktopApp.
            var appType = ApplicationType.DesktopApp;
            // When ApplicationTypeSpecified is false, the ApplicationType value is ignored and the
            // DesktopApp default stays.
            if (entry.ApplicationTypeSpecified)
            {
                switch (entry.ApplicationType)
                {
                    case ServiceMapEntriesServiceMapEntryApplicationType.DesktopApp:
                        appType = ApplicationType.DesktopApp;
                        break;
                    case ServiceMapEntriesServiceMapEntryApplicationType.DesktopService:
                        appType = ApplicationType.DesktopService;
                        break;
                    case ServiceMapEntriesServiceMapEntryApplicationType.BackendService:
                        appType = ApplicationType.BackendService;
                        break;
                    // Reached only for values outside the three known schema members, such as a
                    // cast integer.
                    default:
                        var appName = entry.ApplicationReference.FullName + "." + entry.ApplicationReference.Version;
                        throw new System.NotSupportedException(String.Format("Unknown application type '{0}' for {1}", entry.ApplicationType, appName));
                }
            }

            // Converting the entry's own application reference sits outside any try/catch, so an
            // error from it propagates without added context.
            return new Aggregation.ServiceMapEntry(ServiceMapNameHelper.Convert(entry.ApplicationReference), appType, exportedActions, importedActions);
        }

        /// <summary>
        /// Writes the application type so that DesktopApp, DesktopService and BackendService are preserved on read-back.
        /// </summary>
        private static ServiceMapEntriesServiceMapEntry ConvertEntry(IServiceMapEntry entry)
        {
            // ConvertApplicationType returns null for a model value with no schema member.
            // GetValueOrDefault then stores the enum default with ApplicationTypeSpecified false,
            // and reading the entry back yields DesktopApp.
            var appType = ConvertApplicationType(entry.ApplicationType);
            return new ServiceMapEntriesServiceMapEntry
                       {
                           ApplicationReference = ServiceMapNameHelper.Convert(entry.ApplicationReference),
                           ApplicationType = appType.GetValueOrDefault(),
                           ApplicationTypeSpecified = appType.HasValue,
                           ExportedActions = entry.ExportedActions.Select(ServiceMapNameHelper.Convert).ToArray(),
                           ImportedActions = entry.ImportedActions.Select(ConvertActionEntry).ToArray()
                       };
        }

        /// <summary>
        /// Maps each of the three known model types to the schema member with the same name and
        /// returns null for any other value, so the caller can leave the attribute unset.
        /// </summary>
        private static ServiceMapEntriesServiceMapEntryApplicationType? ConvertApplicationType(ApplicationType appType)
        {
            switch (appType)
            {
                case ApplicationType.DesktopApp:
                    return ServiceMapEntriesServiceMapEntryApplicationType.DesktopApp;
                case ApplicationType.DesktopService:
                    return ServiceMapEntriesServiceMapEntryApplicationType.DesktopService;
                case ApplicationType.BackendService:
                    return ServiceMapEntriesServiceMapEntryApplicationType.BackendService;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Write direction for an imported action entry. It has no try/catch, so a conversion error
        /// propagates unchanged to the ConvertServiceMap call.
        /// </summary>
        private static ServiceMap.ServiceActionEntry ConvertActionEntry(IServiceActionEntry entry)
        {
            return new ServiceMap.ServiceActionEntry
                       {
                           ApplicationReference = ServiceMapNameHelper.Convert(entry.Application),
                           Actions = entry.Actions.Select(ServiceMapNameHelper.Convert).ToArray()
                       };
        }

        /// <summary>
        /// Read direction for one imported action entry: every action is converted first, then the
        /// source application reference.
        /// </summary>
        private static IServiceActionEntry ConvertActionEntry(ServiceMap.ServiceActionEntry entry)
        {
            var actions = new List<IActionReference>();

            // Unlike the entry's own lists, a null Actions array is not guarded here and throws.
            foreach (var action in entry.Actions)
            {
                try
                {
                    actions.Add(ServiceMapNameHelper.Convert(action));
                }
                catch (Exception ex)
                {
                    // This message names the failing action and its source application.
                    // ConvertEntry then wraps it again with the importing application, giving two
                    // layers of context.
                    var actionName = action.FullName + "." + action.Version;
                    var appName = entry.ApplicationReference.FullName + "." + entry.ApplicationReference.Version;
                    throw new InvalidOperationException("Error while converting action " + actionName + " from applicaiton " + appName, ex);
                }
            }

            // As in ConvertEntry, a failure converting the source application reference is not
            // wrapped here. The calling ConvertEntry still catches it and adds both application
            // names.
            return new Aggregation.ServiceActionEntry(ServiceMapNameHelper.Convert(entry.ApplicationReference), actions);
        }
    }
}
