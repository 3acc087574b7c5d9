/*
 * Turns progress reports into step-started, step-updated and step-finished notifications for one
 * observer. Report and Dispose only post actions to the scheduler, and those actions compare each
 * incoming step with the remembered one. A change of step finishes the previous step before
 * starting the new one. Dispose posts a last finish for any step still open.
 */
using System;
using System.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Synchronization;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellProgress : IDesktopShellProgress
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellProgress>();

        private readonly IDesktopShellProgressScheduler _scheduler;
        private readonly IConverter<ProgressStep, string> _progressStepConverter;
        /// <summary>
        /// Converted name of the open step, or null when none is open; touched only inside posted
        /// actions.
        /// </summary>
        private string _currentStep;
        private int? _currentStepPercentage;
        /// <summary>
        /// Becomes 1 on the first Dispose; Report returns early after that.
        /// </summary>
        private int _disposed;

        public DesktopShellProgress(IDesktopShellProgressScheduler scheduler, IConverter<ProgressStep, string> progressStepConverter)
        {
            _scheduler = scheduler;
            _progressStepConverter = progressStepConverter;
        }

        public void Report(IProgressStatus value)
        {
            if (_disposed == 1)
            {
                return;
            }

            _scheduler.Post(observer =>
            {
                ReportProgressStatus(observer, value);
            });
        }

        public void Dispose()
        {
            // Exchange lets only the first Dispose post the final finish notification.
            if (Interlocked.Exchange(ref _disposed, 1) == 1)
            {
                return;
            }

            Log.Trace("Disposing");

            _scheduler.Post(observer =>
            {
                var finishCurrentStepNotification = GetFinishCurrentStepNotification();
                if (finishCurrentStepNotification != null)
                {
                    observer.OnNext(finishCurrentStepNotification);
                }
            });
        }

        private void ReportProgressStatus(IObserver<DesktopShellProgressDto> observer, IProgressStatus status)
        {
            var progressStep = _progressStepConverter.Convert(status.CurrentStep);
            var percentage = status.ProgressPercentage;

            if (progressStep == _currentStep)
            {
                // Just report percentage to observer if needed
                if (percentage.HasValue && percentage.Value > _currentStepPercentage.GetValueOrDefault(-1))
                {
                    // Only a rise is reported: with no earlier percentage the floor is -1, so 0 is
                    // sent; after 40, a 30 sends nothing.
                    observer.OnNext(new DesktopShellProgressDto(progressStep, DesktopShellProgressKind.StepUpdated, percentage));
                }
            }
            else
            {
                var finishCurrentStepNotification = GetFinishCurrentStepNotification();
                if (finishCurrentStepNotification != null)
                {
                    observer.OnNext(finishCurrentStepNotification);
                }

                observer.OnNext(new DesktopShellProgressDto(progressStep, DesktopShellProgressKind.StepStarted, percentage));
            }

            // Runs on both branches, so an unreported lower value still becomes the floor: after
            // 40 then 30, a 35 is reported.
            _currentStep = progressStep;
            _currentStepPercentage = percentage;
        }

        /// <summary>
        /// Returns null when no step is open; otherwise returns a finish carrying 100, or a null
        /// percentage if the step never reported one. The finally block clears the state so a step
        /// is never finished twice.
        /// </summary>
        private DesktopShellProgressDto GetFinishCurrentStepNotification()
        {
            try
            {
                return _currentStep == null
                    ? null
                    : new DesktopShellProgressDto(_currentStep, DesktopShellProgressKind.StepFinished, _currentStepPercentage == null ? (int?)null : 100);
            }
            finally
            {
                _currentStep = null;
                _currentStepPercentage = null;
            }
        }
    }
}
