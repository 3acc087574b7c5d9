/*
 * Lists .NET Framework updates recorded under HKLM\SOFTWARE\Microsoft\Updates in the 32-bit
 * registry view. The registry is scanned at most once per instance, through a Lazy, on the first
 * call to GetUpdates or GetInterestingUpdates, and later calls reuse that list.
 * GetInterestingUpdates narrows the cached list to a fixed set of update names. Scan failures are
 * logged and give an empty or partial list, never an exception.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation;
using Common.Logging;
using Microsoft.Win32;

namespace BrariVan.Toolbar.Model.Monitoring.ComputerSpec
{
    internal sealed class DotNetUpdatesReceiverService : IDotNetUpdatesReceiverService
    {
        private static readonly ILog Log = LogManager.GetLogger<DotNetUpdatesReceiverService>();

        /// <summary>
        /// Only updates whose Name exactly matches one of these entries pass GetInterestingUpdates.
        /// The match is case-sensitive, because the HashSet uses the default string comparer.
        /// </summary>
        private readonly HashSet<string> InterestingUpdateNames = new HashSet<string>
        {
            "KB2468871", "KB2468871v2" 
        };
        
        /// <summary>
        /// Lazy's default thread-safe mode runs GetUpdatesCore once, even under concurrent first
        /// calls. The result is cached for the instance's lifetime, so updates installed later are
        /// not seen.
        /// </summary>
        private readonly System.Lazy<IEnumerable<DotNetUpdateInformation>> updates;

        public DotNetUpdatesReceiverService()
        {
            updates = new System.Lazy<IEnumerable<DotNetUpdateInformation>>(GetUpdatesCore);
        }

        

        public IEnumerable<DotNetUpdateInformation> GetUpdates()
        {
            return updates.Value;
        }

        public IEnumerable<DotNetUpdateInformation> GetInterestingUpdates()
        {
            // The filter is deferred: it runs over the cached list each time the result is
            // enumerated.
            return updates.Value.Where(x => InterestingUpdateNames.Contains(x.Name));
        }

        private static IEnumerable<DotNetUpdateInformation> GetUpdatesCore()
        {
            var result = new List<DotNetUpdateInformation>();
            try
            {
                // RegistryView.Registry32 reads the 32-bit view, which on a 64-bit OS maps to
                // Wow6432Node.
                using (var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var updatesKey = localMachineKey.OpenSubKey(@"SOFTWARE\Microsoft\Updates"))
                {
                    if (updatesKey == null)
                    {
                        Log.WarnFormat(@"Cannot gather .Net updates: registry 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Updates' is not available");
                        return result;
                    }

                    
                    // Only top-level keys named like a framework or a KB article are walked. For
                    // example, "Microsoft .NET Framework 4 Client Profile" and "KB2468871" both
                    // match.
                    foreach (string keyName in updatesKey.GetSubKeyNames().Where(IsDotNetFrameworkUpdateKey))
                    {
                        using (RegistryKey nameKey = updatesKey.OpenSubKey(keyName))
                        {
                            // Two spaces separate the key name from its PackageName, for example
                            // "KB123  Foo" when PackageName is "Foo". PackageName defaults to
                            // empty when the value is absent.
                            string frameworkDescription = string.Format("{0}  {1}", keyName, nameKey.GetValue("PackageName", ""));

                            string[] subNames = nameKey.GetSubKeyNames();
                            foreach (string subKeyName in subNames)
                            {

                                using (RegistryKey subKey = nameKey.OpenSubKey(subKeyName))
                                {
                                    // Each child of a framework key becomes one entry, named by
                                    // its key name.
                                    result.Add(new DotNetUpdateInformation(frameworkDescription, subKeyName, (string)subKey.GetValue("PackageName", "")));

                                    // Grandchildren become entries too, with the same
                                    // frameworkDescription. Each uses its PackageName, or its
                                    // Description when PackageName is empty.
                                    if (subKey.SubKeyCount > 0)
                                    {
                                        var valueNames = subKey.GetSubKeyNames();
                                        foreach (var valueName in valueNames)
                                        {
                                            using (var value = subKey.OpenSubKey(valueName))
                                            {
                                                string packageName = (string)value.GetValue("PackageName", "");
                                                string valueStr = string.IsNullOrEmpty(packageName)
                                                    ? (string)value.GetValue("Description", "")
                                                    : packageName;
                                                result.Add(new DotNetUpdateInformation(frameworkDescription, valueName, valueStr));
                                            }
                                        }

                                    }
                                    
                                }
                            }
                        }
                    }


                }
            }
            catch (System.Exception e)
            {
                // Entries added before the exception stay in the list, so a failure midway returns
                // a partial list.
                Log.WarnFormat("Exception happened during receiving dotNet updates", e);
            }

            return result;
        }

        private static bool IsDotNetFrameworkUpdateKey(string key)
        {
            return key.Contains(".NET Framework") || key.StartsWith("KB") || key.Contains(".NETFramework");
        }


    }
}
