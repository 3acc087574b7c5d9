/*
 * A read-only snapshot of packages, copied into a list when built, with lookup by exact version
 * string.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages
{
    public sealed class InstalledPackageCollection : ReadOnlyCollection<IPackage>
    {
        public InstalledPackageCollection(System.Collections.Generic.IEnumerable<IPackage> source) : base(source.ToList())
        {
        }
        public bool TryToGetPackageWithVersion(string version, out IPackage result)
        {
            // Plain string equality decides a match and the first match wins; with no match,
            // result stays null and the method returns false.
            result = this.FirstOrDefault(package => package.Version == version);
            return result != null;
        }
    }
}
