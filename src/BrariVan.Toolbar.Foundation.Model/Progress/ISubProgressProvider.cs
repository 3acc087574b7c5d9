/*
 * Splits one int progress into sub-progresses covering 0 to 100 by default, either as one per task
 * or as a single range.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Progress;

public interface ISubProgressProvider
{
    IProgress<int>[] CreateSubProgresses(IProgress<int> mainProgress, int numberOfTasks, int startProgress = 0, int endProgress = 100);
    IProgress<int> CreateSubProgress(IProgress<int> mainProgress, int startProgress = 0, int endProgress = 100);
}
