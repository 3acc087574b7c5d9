/*
 * Outcome of a launch step; only the two factory methods create instances: a success with no
 * reason, or a cancellation carrying the supplied failure reason.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public class StepResult
    {
        private StepResult()
        {
        }

        public static StepResult Successful()
        {
            return new StepResult {Success = true};
        }

        public static StepResult Cancelled(string reason)
        {
            return new StepResult {Success = false, FailureReason = reason};
        }

        public bool Success { get; private set; }
        public string FailureReason { get; private set; }
    }
}
