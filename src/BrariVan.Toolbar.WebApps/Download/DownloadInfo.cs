/*
 * Holds the state of one browser download as a serializable record that also notifies listeners
 * when it changes. The identity fields (key, browser, download id, URI, suggested name, group and
 * action) are plain properties. Size, paths, status and progress raise PropertyChanged through
 * OnPropertyChanged, but only when the new value differs from the old one. The constructor copies
 * the identity data and the initial size from a DownloadInfoDto. TargetFileName is computed from
 * TargetPath and is not itself a data member.
 */
using System;
using JetBrains.Annotations;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps.Download
{
    [DataContract]
    public class DownloadInfo : INotifyPropertyChanged
    {
        private int _progressPercent;
        private DownloadStatus _status;
        private string _targetPath;
        private string _tempPath;
        private long? _totalBytes;

        [DataMember]
        public ulong Key { get; set; }

        [DataMember]
        public int BrowserId { get; set; }

        [DataMember]
        public uint DownloadId { get; set; }

        [DataMember]
        public string DownloadUri { get; set; }

        [DataMember]
        public string SuggestedFileName { get; set; }

        [DataMember]
        public int? GroupId { get; set; }

        [DataMember]
        public DownloadAction Action { get; set; }

        [DataMember]
        public long? TotalBytes
        {
            get { return _totalBytes; }
            set
            {
                // Setting the same size again returns early and raises no event, so bound
                // listeners refresh only on real changes.
                if (value == _totalBytes)
                {
                    return;
                }

                _totalBytes = value;
                OnPropertyChanged(nameof(TotalBytes));
            }
        }

        [DataMember]
        public string TempPath
        {
            get { return _tempPath; }
            set
            {
                if (value == _tempPath)
                {
                    return;
                }

                _tempPath = value;
                OnPropertyChanged(nameof(TempPath));
            }
        }

        [DataMember]
        public string TargetPath
        {
            get { return _targetPath; }
            set
            {
                if (value == _targetPath)
                {
                    return;
                }

                _targetPath = value;
                OnPropertyChanged(nameof(TargetPath));
                // TargetFileName has no backing field, so listeners are also told it changed
                // whenever the path it is computed from changes.
                OnPropertyChanged(nameof(TargetFileName));
            }
        }

        /// <summary>
        /// Path.GetFileName takes the last path segment, so a target path of
        /// C:\Downloads\report.pdf gives report.pdf, and a null path gives null.
        /// </summary>
        public string TargetFileName => System.IO.Path.GetFileName(TargetPath);

        [DataMember]
        public DownloadStatus Status
        {
            get { return _status; }
            set
            {
                if (value == _status)
                {
                    return;
                }

                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        [DataMember]
        public int ProgressPercent
        {
            get { return _progressPercent; }
            set
            {
                if (value == _progressPercent)
                {
                    return;
                }

                _progressPercent = value;
                OnPropertyChanged(nameof(ProgressPercent));
            }
        }

        public DownloadInfo(
            ulong key,
            int browserId,
            uint downloadId,
            [NotNull] DownloadInfoDto dto)
        {
            Key = key;
            BrowserId = browserId;
            DownloadId = downloadId;
            DownloadUri = dto.DownloadUri;
            SuggestedFileName = dto.SuggestedFileName;
            // A reported size of zero is stored as null, meaning the size is unknown rather than
            // an empty file; 0 becomes null, while 2048 stays 2048.
            TotalBytes = dto.TotalBytes == 0 ? (long?)null : dto.TotalBytes;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising the event when nobody has subscribed, as is
            // the case during construction.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
