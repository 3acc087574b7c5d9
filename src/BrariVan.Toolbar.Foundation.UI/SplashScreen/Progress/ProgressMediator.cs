/*
 * Turns launch progress reports into a splash-screen percentage and status text. Each known step
 * owns a slice of the bar, its Percentage, placed after the slices of the steps listed before it.
 * A report with a percentage jumps the bar within that slice. A report without one starts a
 * dispatcher timer that moves the bar across the slice over the step's Milliseconds. Errors are
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    internal class ProgressMediator : ILaunchProgress
    {
        private static readonly ILog Log = LogManager.GetLogger<ProgressMediator>();

        private readonly ISplashScreenProgressViewModel _splashScreenViewModel;
        private readonly IConverter<IProgressStatus, string> _progressStatusConverter;

        /// <summary>
        /// Copied once from the constructor argument; the order of this array sets where each
        /// step's slice starts.
        /// </summary>
        private readonly PlannedStep[] _plannedSteps;

        private DispatcherTimer _simulationTimer;

        public ProgressMediator(ISplashScreenProgressViewModel splashScreenViewModel,
            IConverter<IProgressStatus, string> progressStatusConverter,
            IEnumerable<PlannedStep> steps)
        {
            Argument.RequireNotNull(splashScreenViewModel, nameof(splashScreenViewModel));
            Argument.RequireNotNull(progressStatusConverter, nameof(progressStatusConverter));
            Argument.RequireNotNull(steps, nameof(steps));

            _splashScreenViewModel = splashScreenViewModel;
            _progressStatusConverter = progressStatusConverter;
            _plannedSteps = steps.ToArray();
        }

        public void Report(IProgressStatus progressStatus)
        {
            try
            {
                var message = _progressStatusConverter.Convert(progressStatus);

                // An unlisted step is thrown and then caught below, so it only logs and leaves the
                // bar and status unchanged.
                var currentStep = _plannedSteps.FirstOrDefault(x => x.ProgressStep == progressStatus.CurrentStep);

                if (currentStep == null)
                {
                    throw new ArgumentOutOfRangeException("Unexpected progress step " + progressStatus.CurrentStep);
                }

                // Example: slices of 20, 30 and 50 with a report for the second step give a sum of
                // 20 and a slice of 30.
                var sumOfPreviousSteps = _plannedSteps.TakeWhile(x => x != currentStep).Sum(x => x.Percentage);

                var stepProgressPercentage = currentStep.Percentage;

                // Stopped before either branch so that an earlier simulation cannot keep
                // overwriting the new value.
                _simulationTimer?.Stop();

                if (progressStatus.ProgressPercentage == null)
                {
                    var startPercentage = sumOfPreviousSteps;
                    var endPercentage = sumOfPreviousSteps + stepProgressPercentage;

                    SimulateProgress(startPercentage, endPercentage, currentStep.Milliseconds);
                }
                else
                {
                    // With 40 reported for that step, 30 * 40 / 100 = 12, so the bar shows 20 + 12
                    // = 32.
                    var actualStepPercentage = (stepProgressPercentage * progressStatus.ProgressPercentage.Value) / 100;
                    var actualPercentage = sumOfPreviousSteps + actualStepPercentage;
                    _splashScreenViewModel.ProgressPercentage = actualPercentage;
                }

                _splashScreenViewModel.Status = message;

            }
            catch (Exception ex)
            {
                Log.Error("Splash screen progress update error", ex);
            }
        }

        /// <summary>
        /// Sets the start value at once, then ticks on the application's dispatcher. The first tick
        /// has a zero interval and later ticks come every 100 ms. Example: from 20 to 50 over 2000
        /// ms, a tick at 1000 ms shows 20 + 30 * 1000 / 2000 = 35.
        /// </summary>
        private void SimulateProgress(int startPercentage, int endPercentage, int durationMillis)
        {
            _splashScreenViewModel.ProgressPercentage = startPercentage;

            var sw = Stopwatch.StartNew();
            DispatcherTimer dispatcherTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(0), DispatcherPriority.Normal, (sender, args) =>
            {
                var timer = (DispatcherTimer)sender;
                try
                {
                    timer.Interval = TimeSpan.FromMilliseconds(100);

                    var elapsedMillis = sw.ElapsedMilliseconds;

                    // A duration of zero or less ends on the first tick with the end value.
                    if (elapsedMillis >= durationMillis)
                    {
                        _splashScreenViewModel.ProgressPercentage = endPercentage;
                        timer.Stop();
                        return;
                    }

                    double progressMillis = startPercentage + ((double)(endPercentage - startPercentage) * elapsedMillis / durationMillis);
                    _splashScreenViewModel.ProgressPercentage = (int)progressMillis;
                }
                catch (Exception ex)
                {
                    Log.Error("Splash screen progress update error", ex);
                    timer.Stop();
                }
            }, Application.Current.Dispatcher);

            _simulationTimer = dispatcherTimer;
            dispatcherTimer.Start();
        }
    }
}
