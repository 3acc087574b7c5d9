/*
 * Splits an environment name such as "UATSG" into the pieces the toolbar uses: the name without a
 * leading PROD, a region taken from a UK, US or SG ending, and the bare environment with INT, EXT
 * and the region removed. All values are computed once in the constructor.
 */
namespace BrariVan.Toolbar.Foundation.Configuration
{
    public class ConnectedLocation : IConnectedLocation
    {
        public const string RegionUk = "UK";
        public const string RegionSg = "SG";
        public const string RegionUs = "US";
         
        public ConnectedLocation(string connectedLocationName)
        {
            Name = connectedLocationName;
            // PROD is stripped only as a prefix, so "PRODUK" gives "UK".
            LocationSubfolder = GetNameWithoutProdPrefix(connectedLocationName);
            Region = GetRegion(connectedLocationName);

            // For "UATSGEXT" the EXT and INT text is removed first, giving "UATSG". The region
            // found on that result, SG, is then cut off, leaving "UAT".
            var envNameWithoutIntExtSuffix = ToolbarLocations.GetNameWithoutExtIntSuffix(connectedLocationName);
            var regionString = GetRegion(envNameWithoutIntExtSuffix);
            // When GetRegion fell back to UK for a name with no region, such as "SIT", this test
            // fails and the name is kept whole.
            if (envNameWithoutIntExtSuffix.EndsWith(regionString))
            {
                envNameWithoutIntExtSuffix = envNameWithoutIntExtSuffix.Substring(0, 
                    envNameWithoutIntExtSuffix.Length - regionString.Length);
            }
            EnvironmentNameWithoutIntExtSuffix = envNameWithoutIntExtSuffix;
        }

        public string LocationSubfolder { get; }
        public string Region { get; }
        public string Name { get; }
        public string EnvironmentNameWithoutIntExtSuffix { get; }
        

        private static string GetNameWithoutProdPrefix(string name)
        {	
            return name.StartsWith(ToolbarLocations.Prod) ? name.Substring(ToolbarLocations.Prod.Length) : name;
        }

        private static string GetRegion(string name)
        {
            // Tried in the order UK, US, SG, and the first ending that matches wins.
            System.Func<string, string> func =
                region => name.EndsWith(region) ? region : null;

            return func(RegionUk) ?? func(RegionUs) ?? func(RegionSg) ?? RegionUk; //sets uk as default if no other region matches
        }
    }
}
