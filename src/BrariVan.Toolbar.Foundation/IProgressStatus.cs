/*
 * Reports the current progress step and a percentage that may be null.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface IProgressStatus
    {
        ProgressStep CurrentStep { get; }

        int? ProgressPercentage { get; }
    }
}
