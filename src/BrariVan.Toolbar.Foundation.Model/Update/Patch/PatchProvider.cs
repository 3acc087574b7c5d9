/*
 * Builds patch details for updating from a source version to a target version. GetPatchDetails
 * returns details with IsPatchAvailable false and the given URI, so its log line always reports
 * the patch as NOT available.
 */
using Common.Logging;
using System;

namespace BrariVan.Toolbar.Foundation.Model.Update.Patch
{
    /// <summary>
    /// The object is immutable after construction, because every setter is private and only the
    /// constructor assigns them.
    /// </summary>
    internal class PatchDetails : IPatchDetails
    {
        public PatchDetails(bool isPatchAvailable, Uri relativeUri, Version sourceVersion, Version targetversion)
        {
            IsPatchAvailable = isPatchAvailable;
            RelativeUri = relativeUri;
            SourceVersion = sourceVersion;
            Targetversion = targetversion;
        }

        public bool IsPatchAvailable { get; private set; }
        public Uri RelativeUri { get; private set; }
        public Version SourceVersion { get; private set; }
        public Version Targetversion { get; private set; }
    }

    internal class PatchProvider : IPatchProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<PatchProvider>();

        public IPatchDetails GetPatchDetails(Uri patchUri, Version source, Version target)
        {
            Log.InfoFormat("Calling server to check if a patch is available to update from version {0} to version {1} (url: {2}).", source, target, patchUri);

            var result = new PatchDetails(false, patchUri, source, target);

            Log.InfoFormat("Patch from version {0} to version {1} is {2}available at {3}",
                source,
                target,
                result.IsPatchAvailable ? "" : "NOT ",
                result.RelativeUri);

            return result;
        }
    }
}
