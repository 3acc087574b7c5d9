/*
 * Bundles what a splash screen needs to describe one launch: the name, version, icon, progress
 * type and an optional extra progress sink, which defaults to null. All values are set once in the
 * constructor without checks, and the properties are get-only, so nothing changes after
 * construction.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    public class ProgressInfo : NotifyPropertyChanged
    {
        public ProgressInfo(string applicationName, string version, AppImageViewModel applicationIcon,
            ProgressType progressType, IProgress<IProgressStatus> additionalProgress = null)
        {
            ProgressType = progressType;
            AdditionalProgress = additionalProgress;
            ApplicationName = applicationName;
            Version = version;
            ApplicationIcon = applicationIcon;
        }

        public string ApplicationName { get; }

        public string Version { get; }

        public AppImageViewModel ApplicationIcon { get; }
        
        public ProgressType ProgressType { get; }

        public IProgress<IProgressStatus> AdditionalProgress { get; }
    }
}
