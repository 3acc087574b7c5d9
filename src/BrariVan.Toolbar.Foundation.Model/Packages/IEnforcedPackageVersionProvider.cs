/*
 * Declares queries about enforced package versions and aliases for each app key, an Initialize
 * call, and a bool check of whether an app is enforced.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.Packages;

public interface IEnforcedPackageVersionProvider
{
    void Initialize();
    string GetEnforcedVersion(string appKey);
    IEnumerable<string> GetEnforcedAliases(string appKey, string version, IEnumerable<string> aliases = null);
    IEnumerable<string> GetEnforcedVersions(string appKey);
    bool Enforced(string appKey);
}
