/*
 * Bundles one download request: the source URI, a writable target stream, an optional progress
 * reporter, content metadata and options. It also carries a numeric Id taken from a counter shared
 * by all instances.
 */
using BrariVan.Toolbar.Foundation;
using System;
using System.IO;
using System.Threading;

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public class DownloadContext
    {
        private static long _downloadId;

        public DownloadContext(Uri sourceUri, Stream targetStream, IProgress<int> progress = null, DownloadContentMetadata contentMetadata = null, DownloadOptions options = null)
        {
            Argument.RequireNotNull(sourceUri, nameof(sourceUri));
            Argument.RequireNotNull(targetStream, nameof(targetStream));

            // Checked at construction, so a read-only stream fails when the context is built.
            if (!targetStream.CanWrite)
            {
                throw new ArgumentException($"Target stream should support writing.", nameof(targetStream));
            }

            // The static counter is incremented atomically for each construction. When contexts
            // are built one after another, the first gets Id 1 and the next gets 2.
            Interlocked.Increment(ref _downloadId);
            Id = _downloadId;
            TargetStream = targetStream;
            SourceUri = sourceUri;
            Progress = progress;
            // Missing metadata and options are replaced by defaults, so these two properties are
            // never null.
            ContentMetadata = contentMetadata ?? new DownloadContentMetadata();
            Options = options ?? new DownloadOptions();
        }

        public long Id { get; private set; }

        public Uri SourceUri { get; private set; }

        public Stream TargetStream { get; private set; }

        public IProgress<int> Progress { get; private set; }

        public DownloadContentMetadata ContentMetadata { get; private set; }

        public DownloadOptions Options { get; private set; }

        public override string ToString()
        {
            return $"[Id: {Id}, SourceUri: {SourceUri}, TargetStream: {TargetStream}, Progress: {Progress}, ContentMetadata: {ContentMetadata}, Options: {Options}]";
        }
    }
}
