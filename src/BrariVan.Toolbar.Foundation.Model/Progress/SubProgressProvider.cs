/*
 * Splits one main progress reporter into per-task reporters, each mapping its own 0–100 percent
 * onto an equal share of a start–end range. Both create methods build a MultiProgress and hand out
 * its TaskProgresses. With a null main reporter they return an array of null entries or null
 * instead. Each sub-reporter remembers its last percent and adds only the scaled change to a
 * shared locked total, which is then reported to the main reporter as an int.
 */
using System;
using BrariVan.Toolbar.Foundation.Progress;

namespace BrariVan.Toolbar.Foundation.Model.Progress;

// we need IProgress in order to provide sub-progresses to third-party items which declared progress as IProgress
internal class SubProgressProvider: ISubProgressProvider
{
    public IProgress<int>[] CreateSubProgresses(IProgress<int> mainProgress, int numberOfTasks, int startProgress = 0, int endProgress = 100)
    {
        if (mainProgress == null)
        {
            // The array still has numberOfTasks entries, all null, so callers can index it by task
            // without a length check.
            return new IProgress<int>[numberOfTasks];
        }

        var progress = new MultiProgress(mainProgress, numberOfTasks, startProgress, endProgress);
        return progress.TaskProgresses;
    }

    public IProgress<int> CreateSubProgress(IProgress<int> mainProgress, int startProgress = 0, int endProgress = 100)
    {
        if (mainProgress == null)
        {
            return null;
        }

        var progress = new MultiProgress(mainProgress, 1, startProgress, endProgress);
        return progress.TaskProgresses[0];
    }

    internal class MultiProgress
    {
        private readonly IProgress<int> _mainProgress;
        private readonly object _syncObject;
        private double _totalProgress;

        public IProgress<int>[] TaskProgresses { get; private set; }

        public MultiProgress(IProgress<int> mainProgress, int numberOfTasks, int startProgress, int endProgress)
        {
            _syncObject = new object();
            _mainProgress = mainProgress;
            _totalProgress = startProgress;
                
            TaskProgresses = new IProgress<int>[numberOfTasks];
            // Each task owns an equal slice of the range, e.g. start 0, end 100 and 4 tasks give
            // 25 per task, so a task moving from 0 to 40 percent adds 25*40/100 = 10.
            var taskPiece = ((double)endProgress - startProgress)/numberOfTasks;
            for (var i = 0; i < numberOfTasks; i++)
            {
                // Each loop pass gets its own fileProgress captured by the lambda, so every task
                // tracks its last reported percent separately and sends only the difference.
                var fileProgress = 0;
                TaskProgresses[i] = new InlineProgress<int>(percent =>
                {
                    // A repeated percent adds nothing, so no duplicate report reaches the main
                    // reporter.
                    if (percent == fileProgress)
                        return;

                    var delta = taskPiece*(percent - fileProgress)/100;
                    fileProgress = percent;
                    AddProgressDelta(delta);
                });
            }
        }

        private void AddProgressDelta(double delta)
        {
            lock (_syncObject)
            {
                _totalProgress += delta;
            }

            // The cast truncates, so a total of 12.9 is reported as 12.
            _mainProgress.Report((int)_totalProgress);
        }
    }
}
