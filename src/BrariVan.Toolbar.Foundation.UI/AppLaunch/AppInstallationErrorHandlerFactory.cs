/*
 * Reports application launch and download failures to the user. HandleError queues a
 * feature-failure analytics event for an app's exit code and then shows a
 * possible-installation-error message. InsufficientDiskSpaceError checks a download's size against
 * the target drive and shows a formatted disk-space message only when the file does not fit. Both
 * methods use the message service and the analytics client passed to the constructor.
 */
using System.IO;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.AppLaunch
{
    class AppInstallationErrorHandlerFactory : IAppInstallationErrorHandlerFactory
    {
        private readonly IUserMessageService _userMessageService;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        public AppInstallationErrorHandlerFactory(IUserMessageService userMessageService,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _userMessageService = userMessageService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        /// <summary>
        /// The event is queued for analytics before the message is shown, and the exit code is sent
        /// as its decimal text.
        /// </summary>
        public void HandleError(string appKey, string appName, int exitCode, string appInstanceId)
        {          
            _autopushAnalyticServiceClient.EnqueueEventPublish(
                FeatureFailureEvent.Create(FeatureCategories.ApplicationManagement, "Exit", appKey, exitCode.ToString(), null, appInstanceId)
            );
            _userMessageService.ShowAndForget(UserMessageType.PossibleAppInstallationError, appName);
        }

        public bool InsufficientDiskSpaceError(string fileName, string targetFilePath, long? totalBytes)
        {
            var drive = new DriveInfo(targetFilePath);
            var driveName = Path.GetPathRoot(targetFilePath);

            // An unknown size returns false with no message. A size equal to or above the
            // available space counts as not fitting: for example, 500 bytes against 400 free
            // returns true.
            if (!totalBytes.HasValue || totalBytes.Value < drive.AvailableFreeSpace)
                return false;

            var fileSize = FileSizeHelper.GetFileSizeRepresentation(totalBytes.Value);
            var diskFreeSpace = FileSizeHelper.GetFileSizeRepresentation(drive.TotalFreeSpace);

            var userMessage = _userMessageService.GetMessage(UserMessageType.ErrorOnFileDownloadInsufficientDiskSpace,
                driveName.Substring(0,2), fileSize, diskFreeSpace, fileName);

            // The Show task is not awaited, so the method returns true without waiting for the
            // message.
            TaskHelper.IgnoreAwait(_userMessageService.Show(userMessage));

            return true;
        }
    }
}
