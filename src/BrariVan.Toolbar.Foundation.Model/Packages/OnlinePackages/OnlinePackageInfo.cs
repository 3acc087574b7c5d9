/*
 * Describes one package to download: its identity, whether its checksum must be verified, and
 * where to fetch it from, which defaults to a server path built from the identity.
 */
using BrariVan.Toolbar.Foundation.Model.Download;
using System;

namespace BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages
{
    public class OnlinePackageInfo
    {
        public FileDownloadSourceInfo Source { get; }

        public PackageIdentifier PackageIdentifier { get; }

        public bool IsChecksumVerificationNecessary { get; }

        public OnlinePackageInfo(PackageIdentifier packageIdentifier, bool isChecksumVerificationNecessary, FileDownloadSourceInfo source = null)
        {
            PackageIdentifier = packageIdentifier;
            IsChecksumVerificationNecessary = isChecksumVerificationNecessary;
            // With no source given, the URI is relative, with no host, size or hash; app "notes",
            // location "GLOBAL" and version "1.2" give /tbws/api/download/notes/GLOBAL/1.2.zip.
            Source = source ??
                     new FileDownloadSourceInfo(
                         new Uri(
                             $"/tbws/api/download/{packageIdentifier.AppKey}/{packageIdentifier.LocationName}/{packageIdentifier.Version}.zip",
                             UriKind.Relative));
        }

        public OnlinePackageInfo(string appKey, string location, string version,
            bool needsChecksumVerification, FileDownloadSourceInfo source = null)
            : this(new PackageIdentifier(appKey, location, version), needsChecksumVerification, source)
        {

        }

        public override string ToString()
        {
            // Text form used when the installer logs this value.
            return $"{nameof(PackageIdentifier)}: [{PackageIdentifier}], {nameof(Source)}: [{Source}], {nameof(IsChecksumVerificationNecessary)}: {IsChecksumVerificationNecessary}";
        }
    }
}
