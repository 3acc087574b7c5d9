/*
 * Adds user-input pauses to progress reporting. The pause is returned as an IDisposable, so it
 * fits a using block.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IPausableProgress : IProgress<IProgressStatus>
    {
        IDisposable PauseForUserInput(string notificationText, string hintButtonText, System.Action hintButtonAction);
    }
}
