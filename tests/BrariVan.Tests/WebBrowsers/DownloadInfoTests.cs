/*
 * Checks how DownloadInfo copies a browser host's DownloadInfoDto. It treats a total size of zero
 * as unknown, and it raises PropertyChanged for the file name that TargetPath implies.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.WebApps.Download;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // A download that a browser host reports to the toolbar, as the toolbar keeps it.
    public class DownloadInfoTests
    {
        [Fact]
        public void A_host_download_of_unknown_size_is_kept_without_a_size()
        {
            // TotalBytes 0 in the dto comes out as null, while 2048 is kept. The third constructor
            // argument becomes DownloadId.
            var unknown = new DownloadInfo(7, 3, 11, new DownloadInfoDto { DownloadUri = "https://127.0.0.1/f.zip", SuggestedFileName = "f.zip", TotalBytes = 0 });
            var known = new DownloadInfo(8, 3, 12, new DownloadInfoDto { TotalBytes = 2048 });

            Assert.Null(unknown.TotalBytes);
            Assert.Equal("f.zip", unknown.SuggestedFileName);
            Assert.Equal(11u, unknown.DownloadId);
            Assert.Equal(2048, known.TotalBytes);
        }

        [Fact]
        public void Choosing_a_target_path_also_announces_the_new_file_name_once()
        {
            var download = new DownloadInfo(1, 1, 1, new DownloadInfoDto { TotalBytes = 10 });
            var changed = new List<string>();
            download.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The same path is set twice. The second set changes nothing, so the expected list has
            // a single TargetPath and TargetFileName pair.
            download.TargetPath = System.IO.Path.Combine("downloads", "report.pdf");
            download.TargetPath = System.IO.Path.Combine("downloads", "report.pdf");

            // TargetFileName has no setter call here; its notification follows TargetPath, and its
            // value is the last part of the path.
            Assert.Equal(new[] { nameof(DownloadInfo.TargetPath), nameof(DownloadInfo.TargetFileName) }, changed);
            Assert.Equal("report.pdf", download.TargetFileName);
        }
    }
}
